/*
 * Declares asynchronous retrieval of one phone contact by phone number, or of all contacts.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Crowd.Alerting.Models;

namespace Crowd.Alerting.Interface
{
    public interface IUserContactsService
    {
        Task<PhoneContact> GetContact(string currentPhone);
        Task<List<PhoneContact>> GetAllContact();
    }
}

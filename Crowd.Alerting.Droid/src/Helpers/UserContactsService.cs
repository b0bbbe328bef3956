/*
 * Reads phone rows from the Android contacts provider on a worker thread and maps each one to a
 * PhoneContact with id, display name and number. GetAllContact returns all rows, keeping the first
 * contact for each distinct number string. GetContact scans the same rows and returns the first
 * whose number matches the given phone, or a PhoneContact with nothing set when none does.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Net;
using Android.Provider;
using Android.Util;
using System.Collections.Generic;
using Java.Lang;
using Java.Util;
using Xamarin.Forms;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Droid.Helpers;
using System.Threading.Tasks;
using Android.Database;

[assembly: Xamarin.Forms.Dependency(typeof(Crowd.Alerting.Droid.Helpers.UserContactsService))]
namespace Crowd.Alerting.Droid.Helpers
{
    public class UserContactsService : Crowd.Alerting.Interface.IUserContactsService
    {
        public async Task<List<PhoneContact>> GetAllContact()
        {
            var contactList = new List<PhoneContact>();

            Android.Net.Uri uri = ContactsContract.CommonDataKinds.Phone.ContentUri;
            // For a Phone row, Data1 holds the number. projection[0], [1] and [2] are read as id,
            // name and number.
            string[] projection = new string[] { ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Id, ContactsContract.CommonDataKinds.Phone.InterfaceConsts.DisplayName, ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Data1, ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Data1, ContactsContract.CommonDataKinds.Phone.InterfaceConsts.PhotoThumbUri };

            await Task.Run(() =>
            {
                // With no selection, the query returns every phone row. Id is the phone data row's
                // id, so a contact with two numbers yields two entries with different ids.
                var phoneCursor = Android.App.Application.Context.ContentResolver.Query(uri, projection, null, null, null);

                // MoveToFirst returns false when there are no rows, which leaves the list empty.
                if (phoneCursor.MoveToFirst())
                {
                    do
                    {
                        string number = phoneCursor.GetString(phoneCursor.GetColumnIndex(projection[2]));

                       var current = new PhoneContact()
                        {
                            Number = number,
                            Id = phoneCursor.GetString(phoneCursor.GetColumnIndex(projection[0])),
                            Name = phoneCursor.GetString(phoneCursor.GetColumnIndex(projection[1]))
                        };

                        contactList.Add(current);
                    }
                    while (phoneCursor.MoveToNext());
                }
            });

            // Grouping is by the exact number string, spaces included: "333 1234" and "3331234"
            // remain two entries, and each group keeps the first row the cursor gave.
            contactList = contactList.GroupBy(x => x.Number).Select(x => x.FirstOrDefault()).ToList();

            return contactList;

        }

        public async Task<PhoneContact> GetContact(string currentPhone)
        {
            // Returned with nothing set when no row matches.
            var contactList = new PhoneContact();

            Android.Net.Uri uri = ContactsContract.CommonDataKinds.Phone.ContentUri;
            string[] projection = new string[] { ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Id, ContactsContract.CommonDataKinds.Phone.InterfaceConsts.DisplayName, ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Data1, ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Data1, ContactsContract.CommonDataKinds.Phone.InterfaceConsts.PhotoThumbUri };

            await Task.Run(() =>
            {
                var phoneCursor = Android.App.Application.Context.ContentResolver.Query(uri, projection, null, null, null);

                if (phoneCursor.MoveToFirst())
                {
                    do
                    {
                        string number = phoneCursor.GetString(phoneCursor.GetColumnIndex(projection[2]));

                        // Spaces are stripped from the stored number before matching. It matches the
                        // whole number, or the number without its international prefix ("+" and up to
                        // three digits): "333 1234" matches "+393331234", but "1234" or "" does not.
                        string storedNumber = number.Replace(" ", "");
                        // currentPhone must be non-null and free of spaces, since only the stored
                        // number is stripped: "+39 333 1234" does not end with "3331234", so it
                        // doesn't match.
                        if (storedNumber.Length > 0 && currentPhone.EndsWith(storedNumber) && currentPhone.Length - storedNumber.Length <= 4)
                        {
                            // The number is kept as the provider stored it, spaces included.
                            contactList.Number = number;
                            contactList.Id = phoneCursor.GetString(phoneCursor.GetColumnIndex(projection[0]));
                            contactList.Name = phoneCursor.GetString(phoneCursor.GetColumnIndex(projection[1]));
                            // break leaves the do-while at the first match, so rows earlier in the
                            // cursor win over later ones.
                            break;
                        }
                    }
                    while (phoneCursor.MoveToNext());
                }
            });

            return contactList;
        }
    }
}

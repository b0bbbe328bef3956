/*
 * Keeps bindable lists of followed links, follower links and monitoring cert users, plus one
 * pending link request, and wraps the server calls that list, add, remove, refuse and approve
 * links and add or remove user typologies. Each call opens its own RestService in a using block,
 * awaits one request and turns an error result into null or false instead of throwing. Calls that
 * need the current user first check Settings.IsLoggedIn and parse Settings.UserLoggedIn.ID as a
 * Guid; if either fails, no request is sent and null is returned. None of these methods fills the
 * collections; callers assign them.
 */
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Models.Monitoring;
using Crowd.Alerting.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Crowd.Alerting.ViewModels
{
    public class SafenetLinksViewModel : BaseViewModel
    {
        private ObservableCollection<SafeNetLink> safeNetLinkFollowed;
        public ObservableCollection<SafeNetLink> SafeNetLinkFollowed
        {
            get { return safeNetLinkFollowed; }
            set
            {
                SetPropertyChanged(ref safeNetLinkFollowed, value);
            }
        }

        private ObservableCollection<MonitoringConfigCertUser> monitoringConfigCertUsers;
        public ObservableCollection<MonitoringConfigCertUser> MonitoringConfigCertUsers
        {
            get { return monitoringConfigCertUsers; }
            set
            {
                SetPropertyChanged(ref monitoringConfigCertUsers, value);
            }
        }

        private ObservableCollection<SafeNetLink> safeNetLinkFollower;
        public ObservableCollection<SafeNetLink> SafeNetLinkFollower
        {
            get { return safeNetLinkFollower; }
            set
            {
                SetPropertyChanged(ref safeNetLinkFollower, value);
            }
        }

        private SafeNetLink linkRequest;
        public SafeNetLink LinkRequest
        {
            get { return linkRequest; }
            set
            {
                SetPropertyChanged(ref linkRequest, value);
            }
        }

        /// <summary>
        /// Forwards a bare property name to the base class, so a caller can have one binding
        /// re-read, for example after changing a collection in place, without assigning a new
        /// value.
        /// </summary>
        public void ReloadProperty(string property)
        {
            SetPropertyChanged(property);
        }

        public async Task<List<SafeNetLink>> GetSafenetLinks()
        {
            using (var service = new RestService())
            {
                var idUser = Guid.Empty;
                // The && short-circuits, so UserLoggedIn.ID is read only when IsLoggedIn is true;
                // an ID that is not a Guid gives the same null result as being logged out.
                if (Settings.IsLoggedIn && Guid.TryParse(Settings.UserLoggedIn.ID, out idUser))
                {
                    var result = await service.GetSafenetLinks(idUser);
                    // Null here means the server reported an error, but the null at the end of the
                    // method means no usable user, so callers cannot tell the two apart.
                    if (result.Error) return null;
                    return result.DataObject;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns whatever string the server sends back for the phone number, or null on error or
        /// with no usable logged-in user.
        /// </summary>
        public async Task<string> AddSafeNetLinks(string userPhone)
        {
            using (var service = new RestService())
            {
                var idUser = Guid.Empty;
                if (Settings.IsLoggedIn && Guid.TryParse(Settings.UserLoggedIn.ID, out idUser))
                {
                    var result = await service.AddSafeNetLinks(idUser, userPhone);
                    if (result.Error) return null;
                    return result.DataObject;
                }
            }
            return null;
        }

        /// <summary>
        /// Remove, refuse and approve act on the link id alone and do no login check; false covers
        /// both a server error and a server reply of false.
        /// </summary>
        public async Task<bool> RemoveSafeNetLink(Guid id)
        {
            using (var service = new RestService())
            {
                var result = await service.RemoveSafenetLinks(id);
                if (result.Error) return false;
                return result.DataObject;
            }
        }

        public async Task<bool> RefuseSafenetLinks(Guid id)
        {
            using (var service = new RestService())
            {
                var result = await service.RefuseSafenetLinks(id);
                if (result.Error) return false;
                return result.DataObject;
            }
        }

        public async Task<bool> ApproveSafeNetLink(Guid id)
        {
            using (var service = new RestService())
            {
                var result = await service.ApproveSafenetLinks(id);
                if (result.Error) return false;
                return result.DataObject;
            }
        }

        /// <summary>
        /// Same login gate as the link methods, but only the config id, name and request time are
        /// sent; the result is the typology list the server returns.
        /// </summary>
        public async Task<List<MonitoringConfigUserTypologyApp>> AddUserTypology(int idMonitoringConfig, string name, int requestTime)
        {
            using (var service = new RestService())
            {
                var idUser = Guid.Empty;
                if (Settings.IsLoggedIn && Guid.TryParse(Settings.UserLoggedIn.ID, out idUser))
                {
                    var result = await service.AddUserTypology(idMonitoringConfig, name, requestTime);
                    if (result.Error) return null;
                    return result.DataObject;
                }
            }
            return null;
        }

        /// <summary>
        /// False on error or when the server reports failure, otherwise the server's own boolean.
        /// </summary>
        public async Task<bool> RemoveUserTypology(int idMonitoringUserTypology)
        {
            using (var service = new RestService())
            {
                var result = await service.RemoveUserTypology(idMonitoringUserTypology);
                if (result.Error) return false;
                return result.DataObject;
            }
        }

        public enum ErrorAddLink
        {
            EXCEPTION_ERROR,
            SAME_USER,
            ALREADY_LINKED,
            USER_NOT_FOUND,
            MULTIPLE_USERS_MATCH
        }

    }
}

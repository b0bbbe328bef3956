/*
 * Loads the reference data the app needs at start-up: resources, categories, translated labels,
 * app parameters, languages and phone prefixes. Each download stores its list in a static App
 * property and also writes it as JSON through ISaveLoadFileShared.SaveFile under a fixed name; the
 * Reload methods rebuild the same App lists from a JSON string without any network call. Resources
 * and categories skip the request when App already holds a non-empty list, while the other
 * downloads always run. After a successful download of resources, translations or parameters, the
 * matching Settings.NeedDownload flag is cleared and, if a user is logged in, the server is told
 * the same.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Crowd.Alerting.Services;
using System.Net.Http;
using Newtonsoft.Json;
using Crowd.Alerting.Models;
using Crowd.Alerting.Interface;
using Crowd.Alerting.Helpers;

namespace Crowd.Alerting.ViewModels
{
    public class SplashViewModel : BaseViewModel
    {
        /// <summary>
        /// Carica le resources
        /// </summary>
        public async Task<bool> GetAllResources()
        {
            bool response = false;
            var needDownload = false;
            // Both null and an empty list trigger a download; a non-empty list, for instance one
            // set by ReloadResources, returns true without contacting the server.
            if (App.AllResources == null) needDownload = true;
            else if (App.AllResources.Count == 0) needDownload = true;

            if (needDownload)
            {
                using (var service = new RestService())
                {
                    var resLabels = await service.GetAllResources();
                    if (!resLabels.Error)
                    {
                        // The list written to the file is the same one assigned to
                        // App.AllResources, so the saved JSON matches memory and has the
                        // List<Resources> shape ReloadResources deserializes.
                        var returnedjsonarr = JsonConvert.SerializeObject(resLabels.DataObject);
                        ISaveLoadFileShared.SaveFile("1SafeResources", returnedjsonarr);
                        
                        App.AllResources = resLabels.DataObject;

                        //SALVIAMO STATO del DOWNLOAD
                        Settings.NeedDownloadResources = false;
                        // The local flag is cleared even with no user; the server update is only
                        // sent for a logged-in user and its result is not inspected, so it does
                        // not affect the return value.
                        if (Settings.UserLoggedIn != null)
                        {
                            await service.UpdateUserDownloadResources(Settings.UserLoggedIn.ID, false);
                        }
                    }
                    // True only when the download succeeded; on error App.AllResources and the
                    // download flag are left as they were.
                    return !resLabels.Error;
                }
            }
            else response = true;

            return response;
        }

        /// <summary>
        /// Carica le category
        /// </summary>
        public async Task<bool> GetAllCategoryInsert()
        {
            var response = false;
            var needDownload = false;
            if (App.Categories == null) needDownload = true;
            else if (App.Categories.Count == 0) needDownload = true;

            if (needDownload)
            {
                using (var service = new RestService())
                {
                    var resCategory = await service.GetAllCategory();
                    if (!resCategory.Error)
                    {
                        foreach (var c in resCategory.DataObject)
                        {
                            // Each category's pin image is composed before serializing, so the
                            // image string is stored in the saved JSON and is already present
                            // after ReloadCategory.
                            c.PinImage64String_ImageCategory = ImageComposer.GetFromResources(c.ID, "CATEGORY_IMAGE", 0, true);
                        }

                        var returnedjsonarr = JsonConvert.SerializeObject(resCategory.DataObject);
                        ISaveLoadFileShared.SaveFile("1SafeCategories", returnedjsonarr);
                        App.Categories = resCategory.DataObject;
                    }
                    return !resCategory.Error;
                }
            }
            else response = true;

            return response;
        }

        /// <summary>
        /// Carica le labels tradotte
        /// </summary>
        public async Task<bool> GetAllLabelsByLanguageDescr()
        {
            // Unlike resources and categories, translations have no in-memory check and are
            // fetched on every call.
            using (var service = new RestService())
            {
                var resLabels = await service.GetAllLabelsByLanguageDescr();
                if (!resLabels.Error)
                {
                    var returnedjsonarr = JsonConvert.SerializeObject(resLabels.DataObject);
                    ISaveLoadFileShared.SaveFile("1SafeTranslations", returnedjsonarr);
                    App.Translations = resLabels.DataObject;

                    //SALVIAMO STATO del DOWNLOAD
                    Settings.NeedDownloadTranslations = false;
                    if (Settings.UserLoggedIn != null)
                    {
                        await service.UpdateUserDownloadTranslations(Settings.UserLoggedIn.ID, false);
                    }
                }

                return !resLabels.Error;
            }
        }

        public async Task<string> GetNumberRegistered()
        {
            using (var service = new RestService())
            {
                var resProcedureCEMP = await service.GetNumberRegistered();
                // An empty string stands for an error, so callers cannot tell it apart from an
                // empty count sent by the server.
                if (resProcedureCEMP.Error) return "";
                else return resProcedureCEMP.DataObject;
            }
        }

        /// <summary>
        /// These Reload methods contain no await, so they finish synchronously and always return
        /// true; malformed JSON makes JsonConvert throw, and the exception reaches the caller.
        /// </summary>
        public async Task<bool> ReloadResources(string returneJson)
        {
            App.AllResources = JsonConvert.DeserializeObject<List<Models.Resources>>(returneJson);
            return true;
        }

        public async Task<bool> ReloadCategory(string returneJson)
        {
            App.Categories = JsonConvert.DeserializeObject<List<Models.AlertCategory>>(returneJson);
            return true;
        }

        public async Task<bool> ReloadLanguages(string returneJson)
        {
            App.AllLanguages = JsonConvert.DeserializeObject<List<Models.Languages>>(returneJson);
            return true;
        }

        public async Task<bool> ReloadPhonePrefixes(string returneJson)
        {
            App.AllPhonePrefixes = JsonConvert.DeserializeObject<List<Models.PhonePrefix>>(returneJson);
            return true;
        }

        public async Task<bool> ReloadTranslations(string returneJson)
        {
            App.Translations = JsonConvert.DeserializeObject<List<Models.LanguageLabel>>(returneJson);
            return true;
        }

        public async Task<bool> ReloadPararameters(string returneJson)
        {
            App.Parameters = JsonConvert.DeserializeObject<List<Models.Parameter>>(returneJson);
            return true;
        }

        public async Task<bool> GetAPPParameters()
        {
            using (var service = new RestService())
            {
                var resProcedureCEMP = await service.GetAPPParameters();
                if (!resProcedureCEMP.Error)
                {
                    var returnedjsonarr = JsonConvert.SerializeObject(resProcedureCEMP.DataObject);
                    ISaveLoadFileShared.SaveFile("1SafeParameters", returnedjsonarr);
                    App.Parameters = resProcedureCEMP.DataObject;

                    //SALVIAMO STATO del DOWNLOAD
                    Settings.NeedDownloadAppParameters = false;
                    if (Settings.UserLoggedIn != null)
                    {
                        await service.UpdateUserDownloadParameters(Settings.UserLoggedIn.ID, false);
                    }
                }
                return !resProcedureCEMP.Error;
            }
        }

        /// <summary>
        /// Passes the OS name and version to the server and returns its string, or an empty string
        /// on error.
        /// </summary>
        public async Task<string> CheckVersion(string OS, string VERSION)
        {
            using (var service = new RestService())
            {
                var resCheckVersion = await service.CheckVersion(OS, VERSION);
                if (!resCheckVersion.Error)
                {
                    return resCheckVersion.DataObject;
                }
                return "";
            }
        }

        public async Task<bool> GetAllLanguages()
        {
            using (var service = new RestService())
            {
                var resLan = await service.GetAllLanguages();
                // Success is judged by a non-null DataObject rather than the Error flag, and the
                // method returns true even when nothing arrived, so callers cannot detect a failed
                // download.
                if (resLan.DataObject != null)
                {
                    foreach (var l in resLan.DataObject)
                    {
                        // Comparison ignores case by upper-casing both sides, so "italiano" and
                        // "ITALIANO" match and that language is flagged as current before the list
                        // is saved.
                        l.CurrentLanguage = l.Description.ToUpper() == Settings.LanguageDesc.ToUpper();
                    }
                    var returnedjsonarr = JsonConvert.SerializeObject(resLan.DataObject);
                    ISaveLoadFileShared.SaveFile("1SafeLanguages", returnedjsonarr);
                    App.AllLanguages = resLan.DataObject;
                }
            }

            return true;
        }

        public async Task<bool> GetAllPhonePrefixes()
        {
            using (var service = new RestService())
            {
                var resPhonePrefixes = await service.GetAllPhonePrefix();
                // Same pattern as languages: a null DataObject leaves App.AllPhonePrefixes
                // unchanged, and true is still returned.
                if (resPhonePrefixes.DataObject != null)
                {
                    var returnedjsonarr = JsonConvert.SerializeObject(resPhonePrefixes.DataObject);
                    ISaveLoadFileShared.SaveFile("1SafePhonePrefix", returnedjsonarr);
                    App.AllPhonePrefixes = resPhonePrefixes.DataObject;
                }
            }

            return true;
        }

    }
}

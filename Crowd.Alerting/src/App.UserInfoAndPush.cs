/*
 * Handles three jobs for the App class: refreshing the stored user at startup, acting on a push
 * notification saved before the app was opened, and looking up localized labels for download steps
 * and device warnings. CheckUserInfoStartUp calls the REST service and copies the returned user
 * and resource flags into Settings, or starts the login flow when no user comes back and none is
 * stored. CheckPushOnPushOpen reads Settings.LastPush and queues a navigation helper on the main
 * thread according to the push type. LanguageDownload chooses its strings by
 * Settings.LanguageDesc, which CheckUserInfoStartUp can overwrite, so its output depends on
 * whether the startup refresh has already run.
 */
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Services;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using HtmlLabel.Forms.Plugin.Abstractions;
using System.Net.Http;
using Newtonsoft.Json;
using Plugin.StoreReview;
using System.Net.Http.Headers;

namespace Crowd.Alerting
{
    public partial class App : Application
    {
        /// <summary>
        /// Returns an empty string on every path, so callers get only the side effects: updated
        /// Settings, the AlreadyRateApp value, and possibly the login flow.
        /// </summary>
        public static async Task<string> CheckUserInfoStartUp()
        {
            // Without a stored telephone number the server is not contacted and nothing in
            // Settings changes.
            if(string.IsNullOrEmpty(Settings.TelephoneNumber)) return "";
            // The using block disposes the service after the single request, including when the
            // awaited call throws.
            using (RestService service = new RestService())
            {
                DateTime current = DateTime.Now;
                BaseResponse<UserInfoStartUp> x = await service.GetUserInfoStratUp();
                // A null DataObject skips all branches, so Settings stays as it was and login is
                // not triggered.
                if (x.DataObject != null)
                {
                    // Login is forced only when no usable user came back and none is stored. If
                    // the call fails but a user is already stored, the cached profile is kept
                    // unchanged.
                    if ((x.Error || x.DataObject.UserInfo == null) && Settings.UserLoggedIn == null)
                    {
                        DoLogin(true);
                    }
                    else if(!x.Error && x.DataObject.UserInfo != null)
                    {
                        // The language is stored together with the user, so later LanguageDownload
                        // calls use the server's language code.
                        Settings.LanguageDesc = x.DataObject.UserInfo.Lang;
                        Settings.UserLoggedIn = x.DataObject.UserInfo;

                        // Resource data is optional. When UserResource is null, the previous
                        // values of these flags stay in Settings.
                        if(x.DataObject.UserResource != null)
                        {
                            // These flags record whether resources, app parameters and
                            // translations must be downloaded again.
                            Settings.NeedDownloadResources = x.DataObject.UserResource.DownloadResources;

                            Settings.NeedDownloadAppParameters = x.DataObject.UserResource.DownloadParameters;
                            Settings.NeedDownloadTranslations = x.DataObject.UserResource.DownloadTranslations;
                            Settings.BackgroundGPS = x.DataObject.UserResource.BackgroundGPS;
                            Settings.AlertShowLimit = x.DataObject.UserResource.AlertShowLimit;

                            // The three agreement flags are copied as received, with no check
                            // against their previous values.
                            Settings.FlagPersonalDataProtection = x.DataObject.UserResource.FlagPersonalDataProtection;
                            Settings.FlagLicenseRestriction = x.DataObject.UserResource.FlagLicenseRestriction;
                            Settings.FlagTermsOfUse = x.DataObject.UserResource.FlagTermsOfUse;

                            // A null AlreadyRateApp from the server becomes false through
                            // GetValueOrDefault.
                            AlreadyRateApp = x.DataObject.UserResource.AlreadyRateApp.GetValueOrDefault();
                        }
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Does nothing unless a user is logged in and a push is stored in Settings.LastPush.
        /// </summary>
        public static void CheckPushOnPushOpen()
        {
            if (Settings.IsLoggedIn && Settings.LastPush != null)
            {
                // Type() maps the stored push to a PushType, and each case group below picks which
                // navigation helper runs.
                switch (Settings.LastPush.Type())
                {
                    case PushObject.PushType.NEWS:
                    case PushObject.PushType.ALERT:
                    case PushObject.PushType.MONITORING_ALL:
                    case PushObject.PushType.MONITORING_ERROR:
                    case PushObject.PushType.SAFENETLINK:
                    case PushObject.PushType.REQUESTSERVICE:
                    case PushObject.PushType.WEBINAR:
                    case PushObject.PushType.COMMUNICATION:
                    case PushObject.PushType.GAME:
                        // BeginInvokeOnMainThread queues the work, so navigation runs on the UI
                        // thread after this method has returned. The lambda reads
                        // Settings.LastPush when it executes, not when it is queued.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DoHomeFromPushIOSResume(Settings.LastPush);
                        });
                        break;
                    // Monitoring alerts open the monitoring page instead of the home page.
                    case PushObject.PushType.MONITORING_ALERT:
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DoMonitoringPageFromPush(Settings.LastPush);
                        });
                        break;
                    // GENERIC and VEHICLE pushes go through DoHomeFromPush instead of the resume
                    // variant used for the types above.
                    case PushObject.PushType.GENERIC:
                    case PushObject.PushType.VEHICLE:
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DoHomeFromPush(Settings.LastPush);
                        });
                        break;
                    // Position and empty pushes have no page to open, so the stored push is
                    // cleared here and will not be handled again.
                    case PushObject.PushType.POSITION:
                    case PushObject.PushType.EMPTY:
                        Settings.LastPush = null;
                        break;
                    // LOGOUT and any type not listed leave LastPush stored and do nothing.
                    case PushObject.PushType.LOGOUT:
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a label from an action word Mex and an object key refObj in the current language.
        /// For example, with LanguageDesc "it-IT", ("Download", "Parameters") returns "Scarico
        /// Parametri". An unknown refObj returns "", and a Mex other than "Download" or "Reload" is
        /// used as given.
        /// </summary>
        public static string LanguageDownload(string Mex, string refObj)
        {
            // Matching on the culture code is exact and case-sensitive. Any other code, including
            // null, falls through to the English default.
            switch (Settings.LanguageDesc)
            {
                // French. The verb is translated first, so the concatenation below uses the
                // localized word.
                case "fr-FR":
                    if (Mex == "Download")
                        Mex = "Décharge";
                    if (Mex == "Reload")
                        Mex = "Recharge";
                    // The "Attention" key returns a title, and the three device keys return a full
                    // warning sentence. All four ignore Mex.
                    if (refObj == "Parameters")
                        return Mex + " Paramètres";
                    else if (refObj == "Languages")
                        return Mex + " Langues";
                    else if (refObj == "Labels")
                        return Mex + " Étiquettes";
                    else if (refObj == "Resources")
                        return Mex + " Ressources";
                    else if (refObj == "Categories")
                        return Mex + " Catégories";
                    else if (refObj == "PhonePrefix")
                        return Mex + " Préfixe téléphonique";
                    else if (refObj == "Attention")
                        return "Attention";
                    else if (refObj == "RootedAndroid")
                        return "Vous travaillez sur un téléphone Android rooté. Veuillez supprimer ces paramètres avant d'utiliser 1SAFE";
                    else if (refObj == "JailbreakIOS")
                        return "Vous travaillez sur un iPhone Jailbreaké. Veuillez supprimer ces paramètres avant d'utiliser 1SAFE";
                    else if (refObj == "DeveloperSetting")
                        return "Vous travaillez sur un téléphone avec les paramètres de développeur activés. Veuillez supprimer ce paramètre avant d'utiliser 1SAFE";
                    else
                        return "";
                // Italian, with the same key order as French, so new keys must be added to every
                // language block.
                case "it-IT":
                    if (Mex == "Download")
                        Mex = "Scarico";
                    if (Mex == "Reload")
                        Mex = "Ricarico";
                    // For example, ("Reload", "Languages") becomes "Ricarico Lingue".
                    if (refObj == "Parameters")
                        return Mex + " Parametri";
                    else if (refObj == "Languages")
                        return Mex + " Lingue";
                    else if (refObj == "Labels")
                        return Mex + " Etichette";
                    else if (refObj == "Resources")
                        return Mex + " Risorse";
                    else if (refObj == "Categories")
                        return Mex + " Categorie";
                    else if (refObj == "PhonePrefix")
                        return Mex + " Prefissi Telefonici";
                    else if (refObj == "Attention")
                        return "Attenzione";
                    else if (refObj == "RootedAndroid")
                        return "Stai lavorando su un telefono Android Rooted. Per favore, disattiva le impostazioni prima di usare 1SAFE";
                    else if (refObj == "JailbreakIOS")
                        return "Stai lavorando su un iPhone in stato Jail Broken. Per favore, disattiva queste impostazioni prima di utilizzare 1SAFE";
                    else if (refObj == "DeveloperSetting")
                        return "Stai lavorando su un telefono con le Impostazioni Sviluppatore abilitate. Per favore, spegni questa impostazione prima di usare 1SAFE";
                    else
                        return "";
                // Portuguese (Brazil). This block follows the same key structure as the other
                // languages.
                case "pt-BR":
                    if (Mex == "Download")
                        Mex = "Descarrego";
                    if (Mex == "Reload")
                        Mex = "Recarrego";
                    // For example, ("Download", "Categories") becomes "Descarrego Categorias".
                    if (refObj == "Parameters")
                        return Mex + " Parâmetros";
                    else if (refObj == "Languages")
                        return Mex + " Línguas";
                    else if (refObj == "Labels")
                        return Mex + " Rótulos";
                    else if (refObj == "Resources")
                        return Mex + " Recursos";
                    else if (refObj == "Categories")
                        return Mex + " Categorias";
                    else if (refObj == "PhonePrefix")
                        return Mex + " Prefixo de telefone";
                    else if (refObj == "Attention")
                        return "Atenção";
                    else if (refObj == "RootedAndroid")
                        return "Você está trabalhando em um telefone Android com raiz. Por favor, remova estas configurações antes de usar o 1SAFE";
                    else if (refObj == "JailbreakIOS")
                        return "Você está trabalhando em um iPhone com jailbreak. Por favor, remova essas configurações antes de usar o 1SAFE";
                    else if (refObj == "DeveloperSetting")
                        return "Você está trabalhando em um telefone com as configurações do desenvolvedor ativadas. Por favor, remova essa configuração antes de usar o 1SAFE";
                    else
                        return "";
                // German. The Reload verb is two words, so the result has three words, for example
                // "Tanke auf Parameter".
                case "de-DE":
                    if (Mex == "Download")
                        Mex = "Entlade";
                    if (Mex == "Reload")
                        Mex = "Tanke auf";
                    if (refObj == "Parameters")
                        return Mex + " Parameter";
                    else if (refObj == "Languages")
                        return Mex + " Sprachen";
                    else if (refObj == "Labels")
                        return Mex + " Etiketten";
                    else if (refObj == "Resources")
                        return Mex + " Ressourcen";
                    else if (refObj == "Categories")
                        return Mex + " Kategorien";
                    else if (refObj == "PhonePrefix")
                        return Mex + " Telefonvorwahl";
                    else if (refObj == "Attention")
                        return "Achtung";
                    else if (refObj == "RootedAndroid")
                        return "Du arbeitest an einem Rooted Android Telefon. Bitte entfernen Sie diese Einstellungen, bevor Sie 1SAFE verwenden";
                    else if (refObj == "JailbreakIOS")
                        return "Du arbeitest an einem Jailbroken iPhone. Bitte entfernen Sie diese Einstellungen, bevor Sie 1SAFE verwenden";
                    else if (refObj == "DeveloperSetting")
                        return "Sie arbeiten an einem Telefon mit aktivierten Entwicklereinstellungen. Bitte entfernen Sie diese Einstellung, bevor Sie 1SAFE verwenden";
                    else
                        return "";
                // Spanish. This block follows the same key structure as the other languages.
                case "es-ES":
                    if (Mex == "Download")
                        Mex = "Descargo";
                    if (Mex == "Reload")
                        Mex = "Recargo";
                    // For example, ("Download", "Resources") becomes "Descargo Recursos".
                    if (refObj == "Parameters")
                        return Mex + " Parámetros";
                    else if (refObj == "Languages")
                        return Mex + " Idiomas";
                    else if (refObj == "Labels")
                        return Mex + " Etiquetas";
                    else if (refObj == "Resources")
                        return Mex + " Recursos";
                    else if (refObj == "Categories")
                        return Mex + " Categorías";
                    else if (refObj == "PhonePrefix")
                        return Mex + " Prefijo telefónico";
                    else if (refObj == "Attention")
                        return "Atención";
                    else if (refObj == "RootedAndroid")
                        return "Estás trabajando en un teléfono Android rooteado. Por favor, elimine estas configuraciones antes de usar 1SAFE";
                    else if (refObj == "JailbreakIOS")
                        return "Estás trabajando en un iPhone Jailbroken. Por favor, elimine esta configuración antes de usar 1SAFE";
                    else if (refObj == "DeveloperSetting")
                        return "Estás trabajando en un teléfono con la Configuración del desarrollador habilitada. Por favor, elimine esta configuración antes de usar 1SAFE";
                    else
                        return "";
                // English fallback. The Download and Reload checks assign the same value, so Mex
                // passes through unchanged.
                default:
                    if (Mex == "Download")
                        Mex = "Download";
                    if (Mex == "Reload")
                        Mex = "Reload";
                    // For example, ("Reload", "PhonePrefix") becomes "Reload Telephone prefix",
                    // and an unknown key still returns "".
                    if (refObj == "Parameters")
                        return Mex + " Parameters";
                    else if (refObj == "Languages")
                        return Mex + " Languages";
                    else if (refObj == "Labels")
                        return Mex + " Labels";
                    else if (refObj == "Resources")
                        return Mex + " Resources";
                    else if (refObj == "Categories")
                        return Mex + " Categories";
                    else if (refObj == "PhonePrefix")
                        return Mex + " Telephone prefix";
                    else if (refObj == "Attention")
                        return "Attention";
                    else if (refObj == "RootedAndroid")
                        return "You're working on a Rooted Android telephone. Please, remove theese settings before using 1SAFE";
                    else if (refObj == "JailbreakIOS")
                        return "You're working on a Jail Broken iPhone. Please, remove theese settings before using 1SAFE";
                    else if (refObj == "DeveloperSetting")
                        return "You're working on a telephone with Developer Settings enabled. Please, remove this setting before using 1SAFE";
                    else
                        return "";

            }
        }
    }
}

using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Plugin.Geolocator;
using System.Web;
using Newtonsoft.Json;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using Crowd.Alerting.Services;
using System.ComponentModel;
using Crowd.Alerting.Request;

namespace Crowd.Alerting.Helpers
{
    public class GPSHelper
    {        
        private double px, py, pz;
       
        /// <summary>
        /// Returns a position from the plugin. On any error it falls back to the last known
        /// location, then to (0,0), which callers treat as no fix.
        /// </summary>
        public static async Task<Position> Position(bool forceGetRealPosition, bool recheckPosition)
        {
            try
            {
                var locator = CrossGeolocator.Current;
                // Desired accuracy is in metres.
                locator.DesiredAccuracy = 100;

                Plugin.Geolocator.Abstractions.Position pos;

                // A fresh fix is taken only when the locator is not listening or a real position
                // is forced; otherwise the cached location is tried first.
                if (!locator.IsListening || forceGetRealPosition)
                {
                    // The 2.5-second timeout keeps the caller from waiting long; recheckPosition
                    // prefers the cached location instead.
                    if (!recheckPosition)
                        pos = await locator.GetPositionAsync(TimeSpan.FromSeconds(2.5));
                    else
                    {
                        pos = await locator.GetLastKnownLocationAsync();
                        if (pos == null)
                        {
                            bool gpsEnabled = CrossGeolocator.Current.IsGeolocationEnabled;
                            bool gpsAvailable = CrossGeolocator.Current.IsGeolocationAvailable;

                            if (gpsEnabled && gpsAvailable)
                                pos = await locator.GetPositionAsync(TimeSpan.FromSeconds(2.5));
                        }
                    }
                }
                else
                {
                    pos = await locator.GetLastKnownLocationAsync();
                    if (pos == null)
                    {
                        bool gpsEnabled = CrossGeolocator.Current.IsGeolocationEnabled;
                        bool gpsAvailable = CrossGeolocator.Current.IsGeolocationAvailable;

                        if (gpsEnabled && gpsAvailable)
                            pos = await locator.GetPositionAsync(TimeSpan.FromSeconds(2.5));
                    }
                }

                return pos;
            }
            catch (Exception ex)
            {
                Logger.Debug(ex.Message);
                try
                {
                    var locator = CrossGeolocator.Current;
                    locator.DesiredAccuracy = 100;
                    return await locator.GetLastKnownLocationAsync();
                }
                catch (Exception ex2)
                { }

                // A (0,0) point signals that no position was obtained; GetPhonePosition tests
                // Latitude != 0 for this.
                return new Position { Latitude = 0, Longitude = 0 };
            }
        }

        /// <summary>
        /// Updates Settings.LastValidLatitude/Longitude and App.NoPositionRetrieved. It always
        /// returns false, so callers have to read Settings instead.
        /// </summary>
        public static async Task<bool> GetPhonePosition(bool forceGetRealPosition = false, bool recheckPosition = false)
        {
            bool GoCountry = false;
            App.ForceLog("START GET PHONE POSITION", "GPSHELPER", "GetPhonePosition");
            if (await GPSHelper.IsLocationAvailable(Plugin.Permissions.Abstractions.Permission.Location, true))
            {
                App.ForceLog("LOCATION AVAILABLE", "GPSHELPER", "GetPhonePosition");
                Position pos = null;
                pos = await GPSHelper.Position(forceGetRealPosition, recheckPosition);

                // On the emulator a fixed point replaces whatever the locator returned.
                if (Crowd.Alerting.Services.Constants.OnEmulator)
                {
                    Settings.LastValidLatitude = 45.710327;
                    Settings.LastValidLongitude = 9.634432;
                    App.NoPositionRetrieved = false;
                }
                else if (pos != null)
                {
                    // Only the latitude is tested, so a real fix on the equator is treated as no
                    // fix.
                    if (pos.Latitude != 0)
                    {
                        Settings.LastValidLatitude = pos.Latitude;
                        Settings.LastValidLongitude = pos.Longitude;
                        App.NoPositionRetrieved = false;
                        Settings.NoPositionRetrievedGoCountry = false;
                        App.ForceLog("LOCATION AVAILABLE POSITION FOUNDED", "GPSHELPER", "GetPhonePosition");
                    }
                    else
                    {
                        // Defaults are stored as "lat,lon" under GPSPOINT_<language>, e.g.
                        // GPSPOINT_en-GB. A value with no comma makes IndexOf return -1 and
                        // Substring throw.
                        if (string.IsNullOrEmpty(Settings.LanguageDesc)) Settings.LanguageDesc = "en-GB";
                        var GPSpoint = Settings.GetParameterValue("GPSPOINT_" + Settings.LanguageDesc);
                        var latitude = GPSpoint.Substring(0, GPSpoint.IndexOf(','));
                        var longitude = GPSpoint.Substring(GPSpoint.IndexOf(',') + 1);
                        // Dots become commas so the parse works under a comma-decimal culture. If
                        // the result is a whole number, the comma was read as a group separator,
                        // so the value is parsed again with dots; e.g. "45,71" under an en culture
                        // gives 4571, which triggers the reparse.
                        latitude = latitude.Trim().Replace(".", ",");
                        longitude = longitude.Trim().Replace(".", ",");

                        double defLat = 0;
                        double defLon = 0;
                        try
                        {
                            defLat = Convert.ToDouble(latitude);
                            defLon = Convert.ToDouble(longitude);
                            if (Math.Truncate(defLat) == defLat)
                            {
                                defLat = Convert.ToDouble(latitude.Replace(",", "."));
                                defLon = Convert.ToDouble(longitude.Replace(",", "."));
                            }
                        }
                        catch
                        {
                            defLat = Convert.ToDouble(latitude.Replace(",", "."));
                            defLon = Convert.ToDouble(longitude.Replace(",", "."));
                            if (Math.Truncate(defLat) == defLat)
                            {
                                defLat = Convert.ToDouble(latitude.Replace(".", ","));
                                defLon = Convert.ToDouble(longitude.Replace(".", ","));
                            }
                        }

                        // The default point is used only when nothing valid is stored, or when the
                        // stored value is already that default, so a real earlier fix survives a
                        // failed read.
                        if (Settings.LastValidLatitude == 0.0 && Settings.LastValidLongitude == 0.0 ||
                                 Settings.LastValidLatitude == defLat && Settings.LastValidLongitude == defLon)
                                GoCountry = true;

                        App.NoPositionRetrieved = true;

                        App.ForceLog("GPS ENABLE BUT NOT AVAILABLE GO TO COUNTRY", "GPSHELPER", "GetPhonePosition");
                    }
                }
            }
            else
            {
                App.ForceLog("LOCATION NOT AVAILABLE GO TO COUNTRY", "GPSHELPER", "GetPhonePosition");
                // Without permission or location services, the default point is applied when no
                // position is stored or a default was already in use.
                if (Settings.LastValidLatitude == 0.0 && Settings.LastValidLongitude == 0.0 || Settings.NoPositionRetrievedGoCountry)
                    GoCountry = true;

                App.NoPositionRetrieved = true;
            }

            // Once GoCountry is set, the flag stays set until a real fix is stored, and the parsed
            // default point overwrites the stored position.
            if(GoCountry)
            {
                Settings.NoPositionRetrievedGoCountry = true;
                if (string.IsNullOrEmpty(Settings.LanguageDesc)) Settings.LanguageDesc = "en-GB";
                var GPSpoint = Settings.GetParameterValue("GPSPOINT_" + Settings.LanguageDesc);
                var latitude = GPSpoint.Substring(0, GPSpoint.IndexOf(','));
                var longitude = GPSpoint.Substring(GPSpoint.IndexOf(',') + 1);
                latitude = latitude.Trim().Replace(".", ",");
                longitude = longitude.Trim().Replace(".", ",");

                double countryLat = 0;
                double countryLon = 0;
                try
                {
                    countryLat = Convert.ToDouble(latitude);
                    countryLon = Convert.ToDouble(longitude);
                    if (Math.Truncate(countryLat) == countryLat)
                    {
                        countryLat = Convert.ToDouble(latitude.Replace(",", "."));
                        countryLon = Convert.ToDouble(longitude.Replace(",", "."));
                    }
                }
                catch
                {
                    countryLat = Convert.ToDouble(latitude.Replace(",", "."));
                    countryLon = Convert.ToDouble(longitude.Replace(",", "."));
                    if (Math.Truncate(countryLat) == countryLat)
                    {
                        countryLat = Convert.ToDouble(latitude.Replace(".", ","));
                        countryLon = Convert.ToDouble(longitude.Replace(".", ","));
                    }
                }

                Settings.LastValidLatitude = countryLat;
                Settings.LastValidLongitude = countryLon;
            }

            return false;
        }

        /// Set User position on change
        public static async Task<bool> SetUserPositionOnPositionChange(Plugin.Geolocator.Abstractions.Position p, bool SetPosition)
        {
            try
            {
                if (Settings.UserLoggedIn != null && Settings.IsLoggedIn && p != null)
                {
                    using (var service = new RestService())
                    {
                        var addressServiceRequest = new ServiceRequest_AddressGeoloc();
                        var Adddresses = await CrossGeolocator.Current.GetAddressesForPositionAsync(p);
                        if (Adddresses != null)
                        {
                            var LastAddress = Adddresses.FirstOrDefault();

                            if (LastAddress != null)
                            {
                                // Builds text like "Thoroughfare, SubThoroughfare, PostalCode
                                // Locality, CountryName", leaving out any empty part.
                                App.LASTAddressText = LastAddress.Thoroughfare + (!string.IsNullOrEmpty(LastAddress.SubThoroughfare) ? ", " + LastAddress.SubThoroughfare : "")
                                + (!string.IsNullOrEmpty(LastAddress.PostalCode) ? ", " + LastAddress.PostalCode : "")
                                +
                                (!string.IsNullOrEmpty(LastAddress.Locality) ? " " + LastAddress.Locality : "")
                                + (!string.IsNullOrEmpty(LastAddress.CountryName) ? ", " + LastAddress.CountryName : "");

                                addressServiceRequest.AdminArea = LastAddress.AdminArea;
                                addressServiceRequest.CountryCode = LastAddress.CountryCode;
                                addressServiceRequest.CountryName = LastAddress.CountryName;
                                addressServiceRequest.FeatureName = LastAddress.FeatureName;
                                addressServiceRequest.PostalCode = LastAddress.PostalCode;
                                addressServiceRequest.SubLocality = LastAddress.SubLocality;
                                addressServiceRequest.Thoroughfare = LastAddress.Thoroughfare;
                                addressServiceRequest.SubThoroughfare = LastAddress.SubThoroughfare;
                                addressServiceRequest.Locality = LastAddress.Locality;
                                addressServiceRequest.SubAdminArea = LastAddress.SubAdminArea;

                                App.LASTCountryCodeUSER = LastAddress.CountryCode;

                                // Locality is compared without case; a change sets the reload
                                // flag. A null App.LASTLocalityUSER would throw here, and the
                                // catch below returns false.
                                if (App.LASTLocalityUSER.ToUpper() != (addressServiceRequest.Locality ?? "").ToUpper())
                                {
                                    App.ReloadLASTLocalityUSER = true;
                                    App.LASTLocalityUSER = addressServiceRequest.Locality;
                                }
                            }
                            

                            if (SetPosition)
                            {
                                var response = await service.SetPosition(Settings.LastValidLatitude.ToString() ?? "", Settings.LastValidLongitude.ToString() ?? "", addressServiceRequest);
                                if (response.Error == false)
                                {
                                    return response.DataObject;
                                }
                            }
                        }

                        return false;
                    }
                }
            }
            catch { }

            return false;
        }

        /// Checks location is avaiable
        public static async Task<bool> IsLocationAvailable(Plugin.Permissions.Abstractions.Permission permission, bool forcePermissions)
        {
            try
            {
                if (!CrossGeolocator.IsSupported)
                {
                    return false;
                }

                if (await CheckPermissions(permission, forcePermissions))
                {
                    bool gpsEnabled = CrossGeolocator.Current.IsGeolocationEnabled;
                    bool gpsAvailable = CrossGeolocator.Current.IsGeolocationAvailable;

                    // This is true whenever geolocation is enabled; availability does not matter.
                    // Compare IsLocationAvailableListener, which needs both.
                    return (gpsEnabled && gpsAvailable) || (gpsEnabled && !gpsAvailable);
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// Check is location avaiable
        public static async Task<bool> IsLocationAvailableListener(Plugin.Permissions.Abstractions.Permission permission, bool forcePermissions)
        {
            try
            {
                if (!CrossGeolocator.IsSupported)
                {
                    return false;
                }

                if (await CheckPermissions(permission, forcePermissions))
                {
                    bool gpsEnabled = CrossGeolocator.Current.IsGeolocationEnabled;
                    bool gpsAvailable = CrossGeolocator.Current.IsGeolocationAvailable;

                    return (gpsEnabled && gpsAvailable);
                }
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }

        /// Check permissions
        public static async Task<bool> CheckPermissions(Plugin.Permissions.Abstractions.Permission permission, bool forcePermissions)
        {
            // Denied on iOS cannot be asked for again, so the user is sent to Settings instead.
            // When forcePermissions is false, true is returned even though access is denied.
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
            bool makeRequest = false;
            if (status == PermissionStatus.Denied)
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (forcePermissions)
                    {
                        var title = string.Format("{0} Permission", permission);
                        var question = string.Format("To use this plugin the {0} permission is required. Please go into Settings and turn on {1} for the app.", permission, permission);
                        string positive = "Settings";
                        string negative = "Maybe Later";

                        // If there is no main page, no dialog can be shown and the method returns
                        // false.
                        var task2 = Application.Current?.MainPage?.DisplayAlert(title, question, positive, negative);
                        if (task2 == null)
                            return false;
                        if (await task2)
                        {
                            Plugin.Permissions.CrossPermissions.Current.OpenAppSettings();
                        }
                        return false;
                    }
                    return true;
                }
                
                makeRequest = true;
            }

            // Any status other than Granted leads to a request. A refusal returns false only on
            // iOS; on other platforms the method falls through to true.
            if (makeRequest || status != PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { permission });
                if (results.ContainsKey(permission) && results[permission] != PermissionStatus.Granted && Device.RuntimePlatform == Device.iOS)
                {
                    if (forcePermissions)
                    {
                        var title = string.Format("{0} Permission", permission);
                        var question = string.Format("To use the plugin the {0} permission is required.", permission);
                        string positive = "Settings";
                        string negative = "Maybe Later";

                        var task2 = Application.Current?.MainPage?.DisplayAlert(title, question, positive, negative);
                        if (task2 == null)
                            return false;
                        if (await task2)
                        {
                            Plugin.Permissions.CrossPermissions.Current.OpenAppSettings();
                        }
                        return false;
                    }
                    return false;
                }
            }

            return true;
        }
    }
}

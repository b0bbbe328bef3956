/*
 * Builds the "my zones" panel inside the left-menu overlay, lists the signed-in user's areas from
 * the REST service, and offers a form for adding a new zone to non-anonymous users whose position
 * is known. Adding a zone geocodes the typed address into pipe-separated strings and parses them
 * into zoneAddresses. Depending on the match types it then inserts directly, rejects the address,
 * or asks the user to pick one, after which AddZoneForcedAddress inserts the chosen entry. The
 * entries, zoneAddresses, pkAddresses, preselectedAddressForZone and ZoneFromSearch are shared
 * state across these methods. After a successful insert or a delete, OpenMenuZone runs again to
 * rebuild the panel from fresh server data.
 */
using Plugin.Connectivity;
using Plugin.Media;
using Crowd.Alerting.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Crowd.Alerting.Services;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Controls;
using static Crowd.Alerting.App;
using Plugin.Geolocator;
using Xamarin.Forms.Internals;
using Crowd.Alerting.Renderers;

namespace Crowd.Alerting.Pages
{
    public partial class BasePage<T> : MainBaseContentPage where T : BaseViewModel, new()
    {
        #region [Leftmenu]
        /// <summary>
        /// Rebuilds the whole panel on every call, so it doubles as the refresh after an insert or
        /// delete; newZoneAddress only pre-fills the address entry.
        /// </summary>
        public async void OpenMenuZone(string newZoneAddress = "")
        {
            BackgroundColor = Color.FromHex("#0c94a2");
            // With App.CloseAllMenu reset to false here, CloseMenuZone returns to the left menu
            // unless something sets the flag to true in between.
            CloseLeft = false;
            App.CloseAllMenu = false;
            // The loader is shown before the sign-in and connectivity checks; those early returns
            // hide it again.
            ShowLoader();
            // Any address preselected by an earlier open is dropped.
            preselectedAddressForZone = string.Empty;
            App.CurrentPage = Constants.PageType.MENUZONE;

            // Both early returns leave MenuContentView as it was, hidden or showing its previous
            // content.
            if (!Helpers.Settings.IsLoggedIn) { HideLoader(); return; }
            if (!CrossConnectivity.Current.IsConnected)
            {
                HideLoader();
                return;
            }

            MenuContentView.IsVisible = true;
            MenuContentView.VerticalOptions = LayoutOptions.FillAndExpand;
            MenuContentView.HorizontalOptions = LayoutOptions.FillAndExpand;

            var parentScrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Constants.White
            };
            // Assigning a new ScrollView discards the panel built by any previous call.
            MenuContentView.Content = parentScrollView;
            MenuContentView.Style = (Style)Xamarin.Forms.Application.Current.Resources["InternalPageFull"];

            var MainContainerLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            parentScrollView.Content = MainContainerLayout;

            // The info icon appears only when onboarding steps exist; tapping it opens the
            // onboarding for this section, while the left arrow closes the panel.
            var TopBar_0 = new TopBar
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["InternalPageFull"],
                LeftImage = "frecciabiancosx",
                TitleTopBar = Language.GetStringByKey("MENU_MyZone"),
                RightImageSVG = "info.svg",
                RightImageVisible = App.OnBoardingSteps != null && App.OnBoardingSteps.Any()

            };
            TopBar_0.OnLeftItemClicked += TopBar_OnLeftItemClicked;
            TopBar_0.OnRightItemClicked += TopBar_OnRightItemClicked;
            MainContainerLayout.Children.Add(TopBar_0);

            StackLayout st = new StackLayout
            {
                BackgroundColor = Constants.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(15, 15, 0, 15)
            };
            MainContainerLayout.Children.Add(st);

            // The content starts one page width to the left and slides in before GetUserArea is
            // awaited, so the panel appears empty until the areas arrive.
            MenuContentView.Content.TranslationX = -Content.Width;
            await MenuContentView.Content.TranslateTo(0, 0, Constants.SPEED_ANIMATION, Easing.Linear);

            var ret = await GetUserArea(Helpers.Settings.UserLoggedIn.ID);
            // App.UserAreas receives the raw result, which is null when the service reports an
            // error.
            App.UserAreas = ret;
            // A null result becomes an empty list, and an entry whose ID equals the empty Guid
            // string gets no cell.
            foreach (var item in ret ?? new List<UserArea>())
            {
                if (item.ID != Guid.Empty.ToString())
                {
                    var stItem = CellArea(item, new Command(() =>
                    {
                        // Tapping a cell passes that area's ID and coordinates (as strings) to
                        // ClickOnLeftMenu.
                        ClickOnLeftMenu(item.ID ?? "", item.Latitude.ToString() ?? "", item.Longitude.ToString() ?? "", true);

                    }));
                    st.Children.Add(stItem);
                }
            }
            // The "no zones" message is shown for a null or empty list, or for a list whose single
            // entry has the empty Guid ID; for example, [Guid.Empty] adds no cells and shows the
            // message.
            var NoAreaAttached = false;
            if (ret == null || ret.Count == 0)
            {
                NoAreaAttached = true;
            }
            else
            {
                //controllo lenght
                if (ret.Count == 1)
                {
                    if (ret[0].ID == Guid.Empty.ToString())
                    {
                        NoAreaAttached = true;
                    }
                }
            }
            if (NoAreaAttached)
            {
                Label lblMEX_NoArea = new Label
                {
                    Style = AppStyles.Label_Gray_MEDIUM_Left,
                    Margin = new Thickness(0, 10, 0, 10),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = App.ScreenWidth - 20,
                    FormattedText = Language.GetFormattedStringByKey("MENU_MyZoneNoData")
                };
                st.Children.Add(lblMEX_NoArea);
            }

            // Anonymous users, and users without a retrieved position, see only the list and never
            // get the add form.
            if (!Helpers.Settings.UserLoggedIn.IsAnonimous && !App.NoPositionRetrieved)
            {
                var BoxLine = new BoxView
                {
                    BackgroundColor = Constants.LightGray,
                    Margin = new Thickness(0, 5),
                    HeightRequest = 0.5
                };
                st.Children.Add(BoxLine);


                Label lblMEX_AddNewZone = new Label
                {
                    Style = AppStyles.Label_Blue_SMALL_Center,
                    Margin = new Thickness(0, 10, 20, 10),

                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = App.ScreenWidth - 20,
                    FormattedText = Language.GetFormattedStringByString(Language.GetStringByKey("MEX_AddNewZone"), false)
                };
                st.Children.Add(lblMEX_AddNewZone);

                BoxLine = new BoxView
                {
                    Margin = new Thickness(0, 5),
                    BackgroundColor = Constants.LightGray,
                    HeightRequest = 0.5
                };
                st.Children.Add(BoxLine);

                // Rows alternate a 15-unit label row with an auto-height entry row: name label,
                // name entry, address label, address entry.
                var MainNewArea = new Grid
                {
                    Padding = new Thickness(2),
                    BackgroundColor = Constants.Transparent,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowDefinitions = {
                        new RowDefinition {Height=15},
                        new RowDefinition { Height = GridLength.Auto},
                        new RowDefinition{Height=15},
                        new RowDefinition { Height = GridLength.Auto}
                    },
                    ColumnDefinitions = {
                        new ColumnDefinition { Width=new GridLength(100,GridUnitType.Star)}
                    }
                };

                var lblZoneName = new Label
                {
                    Style = AppStyles.Label_Gray_MEDIUM_Left,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = App.ScreenWidth - 20,
                    HeightRequest = 15,
                    Text = Language.GetFormattedStringByKey("PROFILO_AddZoneName") + ""
                };
                MainNewArea.Children.Add(lblZoneName, 0, 0);


                // The entries are reused controls rather than new ones, because AddZone and
                // AddZoneForcedAddress read their Text; the name is cleared on every open.
                txtNewZoneName.Text = "";
                txtNewZoneName.Style = AppStyles.Entry_White_MEDIUM_Left;
                txtNewZoneName.HeightRequest = 40;
                txtNewZoneName.HorizontalOptions = LayoutOptions.FillAndExpand;
                txtNewZoneName.VerticalOptions = LayoutOptions.FillAndExpand;
                txtNewZoneName.WidthRequest = App.ScreenWidth - 20;
                txtNewZoneName.Keyboard = Keyboard.Text;
                txtNewZoneName.Placeholder = Language.GetStringByKey("MAP_EntryNewZonePlaceHolder");
                MainNewArea.Children.Add(txtNewZoneName, 0, 1);

                var lblZoneAddress = new Label
                {
                    Style = AppStyles.Label_Gray_MEDIUM_Left,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = App.ScreenWidth - 20,
                    HeightRequest = 15,
                    Text = Language.GetFormattedStringByKey("PROFILO_AddZoneAddress") + ""
                };
                MainNewArea.Children.Add(lblZoneAddress, 0, 2);

                // The address entry takes the caller's value, which is empty on a plain reopen.
                txtNewZoneAddress.Text = newZoneAddress;
                txtNewZoneAddress.Style = AppStyles.Entry_White_MEDIUM_Left;
                txtNewZoneAddress.HeightRequest = 40;
                txtNewZoneAddress.HorizontalOptions = LayoutOptions.FillAndExpand;
                txtNewZoneAddress.VerticalOptions = LayoutOptions.FillAndExpand;
                txtNewZoneAddress.WidthRequest = App.ScreenWidth - 20;
                txtNewZoneAddress.Keyboard = Keyboard.Text;
                txtNewZoneAddress.Placeholder = Language.GetStringByKey("MAP_EntryNewZoneAddressPlaceHolder");
                MainNewArea.Children.Add(txtNewZoneAddress, 0, 3);

                st.Children.Add(MainNewArea);

                BoxLine = new BoxView
                {
                    Margin = new Thickness(0, 5),
                    BackgroundColor = Constants.LightGray,
                    HeightRequest = 0.5
                };
                st.Children.Add(BoxLine);

                var btnAddZone = new Button
                {
                    Style = AppStyles.Button_BIG_Green_White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Text = Language.GetStringByKey("PROFILO_salva"),
                    Margin = new Thickness(0, 15, 20, 15),
                    WidthRequest = App.ScreenWidth - 20,
                };
                btnAddZone.Clicked += BtnAddZone_Clicked;
                st.Children.Add(btnAddZone);

            }
            // The overlay is dimmed to 80% black before the loader is hidden.
            MenuContentView.BackgroundColor = Constants.Black.MultiplyAlpha(0.8f);
            HideLoader();

        }

        private void TopBar_OnRightItemClicked(object sender, EventArgs e)
        {
            App.DoOnboaringPage(Language.GetStringByKey("MENU_MyZone"), "MY_ZONE");
        }

        private void TopBar_OnLeftItemClicked(object sender, EventArgs e)
        {
            CloseMenuZone();
        }

        /// <summary>
        /// AddZone is async void, so ZoneFromSearch is reset as soon as AddZone reaches its first
        /// await, not after the zone is saved.
        /// </summary>
        private void BtnAddZone_Clicked(object sender, EventArgs e)
        {
            AddZone();
            ZoneFromSearch = false;
        }

        /// <summary>
        /// Geocodes the typed address and picks a path: a single ROOFTOP match is inserted
        /// directly, any APPROXIMATE match is rejected, and other results go to a selection alert.
        /// </summary>
        private async void AddZone()
        {
            ShowLoader();
            var UserID = Helpers.Settings.UserLoggedIn.ID;
            var ZoneName = txtNewZoneName.Text;
            var ZoneAddress = txtNewZoneAddress.Text;
            var lat = 0.0;
            var lon = 0.0;
            // An empty list here means a service error or exception, which ends in the "no valid
            // address" error.
            var ZoneLocation = await GetCoordinateFromAddressZone(ZoneAddress);

            if (ZoneLocation != null && ZoneLocation.Count > 0)
            {

                // zoneAddresses is replaced on every attempt so the selection alert and
                // AddZoneForcedAddress see only this geocoding's results.
                zoneAddresses = new List<ZoneAddress>();
                foreach (var item in ZoneLocation)
                {
                    // Each entry is "type|address|lat|lon"; anything without exactly four parts is
                    // dropped. For example, "ROOFTOP|Main St 1|45.46|9.19" becomes type ROOFTOP,
                    // Lat "45,46" and Lon "9,19", with dots turned into commas.
                    var split = item.Split('|');
                    if (split != null && split.Length > 0)
                    {
                        if (split.Length == 4)
                        {
                            zoneAddresses.Add(new ZoneAddress { Address = split[1], GeolocType = split[0], Lat = split[2].Replace(".", ","), Lon = split[3].Replace(".", ",") });
                        }
                    }

                }

                // With several matches, a single APPROXIMATE among them rejects the address;
                // otherwise the user picks from the list in zoneAddresses order.
                if (zoneAddresses.Count() > 1)
                {
                    if (zoneAddresses.Count(x => x.GeolocType == "APPROXIMATE") > 0)
                    {
                        ShowError(Language.GetStringByKey("MAP_NewZone_NoValidAddressFound"));
                        HideLoader();
                    }
                    else
                    {
                        // The alert's confirm handler runs AddZoneForcedAddress, which depends on
                        // the picker index matching this list's order.
                        ShowCustomAlertAddressSelectionConfirmCancel(zoneAddresses.Select(j => j.Address).ToList(), Language.GetStringWithCharByString("MEX_SelectZoneAddressFromList"), (senderr, ee) =>
                        {
                            AddZoneForcedAddress();
                        });
                        HideLoader();
                    }
                }
                else
                {

                    // Reached with exactly one match, or with none when every entry was malformed.
                    if (zoneAddresses != null && zoneAddresses.Count() > 0)
                    {
                        if (zoneAddresses[0].GeolocType == "ROOFTOP")
                        {

                            // Lat and Lon already hold commas from parsing, so this replace
                            // changes nothing further.
                            var latString = zoneAddresses[0].Lat.Replace(".", ",");
                            var lonString = zoneAddresses[0].Lon.Replace(".", ",");

                            // A coordinate written exactly as "0" counts as no location.
                            if (latString != "0" && lonString != "0")
                            {

                                try
                                {
                                    lat = Convert.ToDouble(latString);
                                    lon = Convert.ToDouble(lonString);
                                    if (Math.Truncate(lat) == lat)
                                    {
                                        lat = Convert.ToDouble(latString.Replace(",", "."));
                                        lon = Convert.ToDouble(lonString.Replace(",", "."));
                                    }
                                }
                                catch
                                {
                                    // If the comma form throws, the dot form is tried, and a
                                    // whole-number result is re-read with commas, mirroring the
                                    // try block.
                                    lat = Convert.ToDouble(latString.Replace(",", "."));
                                    lon = Convert.ToDouble(lonString.Replace(",", "."));
                                    if (Math.Truncate(lat) == lat)
                                    {
                                        lat = Convert.ToDouble(latString.Replace(".", ","));
                                        lon = Convert.ToDouble(lonString.Replace(".", ","));
                                    }
                                }



                                // An empty name shows an error; the loader is still hidden by the
                                // final HideLoader.
                                if (string.IsNullOrEmpty(ZoneName))
                                {
                                    ShowError(Language.GetStringByKey("MAP_NewZone_NoValidName"));
                                }
                                else
                                {
                                    var ret = await InsertNewArea(ZoneName, zoneAddresses[0].Address, UserID, lat, lon);
                                    if (ret)
                                    {
                                        // On success the panel is rebuilt, and that rebuild shows
                                        // and hides the loader itself.
                                        OpenMenuZone();
                                    }

                                    //re-pulizia box
                                    preselectedAddressForZone = string.Empty;
                                    txtNewZoneName.Text = string.Empty;
                                    txtNewZoneAddress.Text = string.Empty;
                                    ZoneFromSearch = false;
                                    zoneAddresses = new List<ZoneAddress>();
                                    pkAddresses = new Picker();
                                }
                            }
                            else
                            {
                                ShowError(Language.GetStringByKey("MAP_NewZone_NoValidAddressFound"));
                                HideLoader();
                            }

                        }
                        else if (zoneAddresses[0].GeolocType == "APPROXIMATE")
                        {
                            //messaggio
                        
                            ShowError(Language.GetStringByKey("MAP_NewZone_NoValidAddressFound"));
                        }
                        else
                        {
                            // A single match that is neither ROOFTOP nor APPROXIMATE still needs
                            // the user's confirmation through the selection alert.
                            ShowCustomAlertAddressSelectionConfirmCancel(zoneAddresses.Select(j => j.Address).ToList(), Language.GetStringWithCharByString("MEX_SelectZoneAddressFromList"), (senderr, ee) =>
                            {
                                AddZoneForcedAddress();
                            });
                            HideLoader();
                        }


                    }
                    else
                    {
                        // Every geocoded entry was malformed, so nothing is left to choose from.
                        ShowError(Language.GetStringByKey("MAP_NewZone_NoValidAddressFound"));
                    }
                }
            }
            else
            {
                ShowError(Language.GetStringByKey("MAP_NewZone_NoValidAddressFound"));
            }
            // Runs on every path, including after the selection alert is shown, so the loader is
            // off while the user chooses.
            HideLoader();
        }

        /// <summary>
        /// Inserts the address chosen in the selection alert, using the comma-form coordinates that
        /// AddZone stored in zoneAddresses.
        /// </summary>
        private async void AddZoneForcedAddress()
        {
            try
            {
                ShowLoader();
                // SelectedIndex is -1 when nothing is picked; the indexer then throws and the
                // catch below shows an error and hides the loader.
                var newZoneAddress = zoneAddresses[pkAddresses.SelectedIndex];

                var UserID = Helpers.Settings.UserLoggedIn.ID;
                var ZoneName = txtNewZoneName.Text;
                var ZoneAddress = newZoneAddress.Address;
                var lat = 0.0;
                var lon = 0.0;


                // Uses the same culture-dependent parse-and-retry as AddZone: comma form first,
                // then the dot form when the latitude comes out whole or parsing throws.
                try
                {
                    lat = Convert.ToDouble(newZoneAddress.Lat);
                    lon = Convert.ToDouble(newZoneAddress.Lon);
                    if (Math.Truncate(lat) == lat)
                    {
                        lat = Convert.ToDouble(newZoneAddress.Lat.Replace(",", "."));
                        lon = Convert.ToDouble(newZoneAddress.Lon.Replace(",", "."));
                    }
                }
                catch
                {
                    lat = Convert.ToDouble(newZoneAddress.Lat.Replace(",", "."));
                    lon = Convert.ToDouble(newZoneAddress.Lon.Replace(",", "."));
                    if (Math.Truncate(lat) == lat)
                    {
                        lat = Convert.ToDouble(newZoneAddress.Lat.Replace(".", ","));
                        lon = Convert.ToDouble(newZoneAddress.Lon.Replace(".", ","));
                    }
                }


                // On an empty name the alert stays open so the user can fill in the entry and
                // confirm again.
                if (string.IsNullOrEmpty(ZoneName))
                {
                    ShowError(Language.GetStringByKey("MAP_NewZone_NoValidName"));
                }
                else
                {
                    // Only a successful insert closes the alert, rebuilds the panel and clears the
                    // form; on failure the user's choice and entries are kept for a retry.
                    var ret = await InsertNewArea(ZoneName, ZoneAddress, UserID, lat, lon);
                    if (ret)
                    {
                        HideCustomAlert();
                        OpenMenuZone();

                        //re-pulizia box
                        preselectedAddressForZone = string.Empty;
                        txtNewZoneName.Text = string.Empty;
                        txtNewZoneAddress.Text = string.Empty;
                        ZoneFromSearch = false;
                        zoneAddresses = new List<ZoneAddress>();
                        pkAddresses = new Picker();
                    }
                    HideLoader();
                }
            }
            catch (Exception)
            {
                ShowError(Language.GetStringByKey("MAP_NewZone_NoValidAddressFound"));
                HideLoader();
            }
        }

        /// <summary>
        /// True only when the service reports no error and its payload is true.
        /// </summary>
        public async Task<bool> InsertNewArea(string area, string address, string iduser, double lat, double lon)
        {
            using (var service = new RestService())
            {
                var response = await service.InsertNewArea(area, address, iduser, lat, lon);
                return (!response.Error && response.DataObject);
            }
        }

        /// <summary>
        /// Restores the page background and marks the menu as closed. When App.CloseAllMenu is set
        /// the left menu is hidden too; otherwise DoMenuLeft(true) returns to it.
        /// </summary>
        async void CloseMenuZone()
        {
            BackgroundColor = Constants.LightBlue;
            CloseLeft = true;
            if (App.CloseAllMenu)
            {
                HideMenuLeft();

            }
            else
            {
                DoMenuLeft(true);
            }
        }

        /// <summary>
        /// The result of DeleteZone is not checked, so the local list, the map pins and the panel
        /// are refreshed even if the server call failed.
        /// </summary>
        public async void DeleteZoneAndReload(string idzone)
        {
            ShowLoader();
            await DeleteZone(idzone);
            // The area is removed from the cached App.UserAreas by ID, without fetching the list
            // again.
            App.UserAreas.Remove(App.UserAreas.FirstOrDefault(x => x.ID == idzone));
            // Map pins are reloaded around the last map centre and radius so the deleted zone
            // disappears from the map.
            await App.customMapPage.LoadPinForMap(App.LastLATCenterPoint.ToString() ?? "", App.LastLONCenterPoint.ToString() ?? "", App.myKMRadius, "");
            OpenMenuZone();

            HideLoader();
            // Hides the message box, presumably the one that asked for the delete, once the reload
            // is done.
            MessageBoxContentView.IsVisible = false;
        }

        /// <summary>
        /// True only when the service reports no error and its payload is true.
        /// </summary>
        public async Task<bool> DeleteZone(string idzone)
        {
            using (var service = new RestService())
            {
                var response = await service.DeleteZone(idzone);
                return (!response.Error && response.DataObject);
            }
        }

        /// <summary>
        /// Returns null on a service error, which OpenMenuZone treats the same as having no areas.
        /// </summary>
        public async Task<List<UserArea>> GetUserArea(string iduser)
        {
            using (var service = new RestService())
            {
                var response = await service.GetUserArea(iduser);
                if (!response.Error)
                {
                    return response.DataObject;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns the raw "type|address|lat|lon" strings, or an empty list when the service
        /// reports an error or the call throws.
        /// </summary>
        public async Task<List<string>> GetCoordinateFromAddressZone(string address)
        {
            try
            {
                var list_latLon = new List<string>();
                using (var service = new RestService())
                {
                    var response = await service.GetCoordinateFromAddressZone(address);
                    if (!response.Error)
                    {
                        list_latLon = response.DataObject;
                    }
                }

                return list_latLon;
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }
        #endregion
    }
}

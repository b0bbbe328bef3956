/*
 * Builds the page's side menu and top toolbars in code each time they are shown, and keeps the
 * notification badges in step with the unread count. DoMenuLeft fills MenuContentView with a new
 * menu, slides it in from the left and puts a tap handler on the dimmed background that calls
 * HideMenuLeft. HideMenuLeft slides the menu out and clears it, and runs only while CloseLeft is
 * true. ShowSearchToolbar and ShowToolbar each replace BarContentView.Content. ShowSearchToolbar
 * also stores svgNotificationIcon, which UpdateIconAlert later updates, while SetBadge sets the
 * badge on the app icon.
 */
using Crowd.Alerting.Services;
using Crowd.Alerting.Controls;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.ViewModels;
using Plugin.Media.Abstractions;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Plugin.Media;
using Plugin.Connectivity;
using Newtonsoft.Json;
using Crowd.Alerting.Models;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Plugin.Settings;
using Crowd.Alerting.Interface;
using Plugin.Share;
using FFImageLoading.Forms;

namespace Crowd.Alerting.Pages
{
    public partial class BasePage<T> : MainBaseContentPage where T : BaseViewModel, new()
    {
        /// <summary>
        /// Builds the side menu from scratch on every open and slides it in from the left. It
        /// returns early, after hiding the loader, when no user is logged in or there is no
        /// connection.
        /// </summary>
        public async void DoMenuLeft(bool fullpageopen)
        {
            // HideMenuLeft returns at once while this flag is false, so it is raised before any
            // check that could end the method early.
            CloseLeft = true;
            App.ForceLog("Show loader", "MENU", "DoMenuLeft");
            ShowLoader();
            // Set before the login and connection checks, so the current page stays MENUSX even
            // when the method returns early.
            App.CurrentPage = Constants.PageType.MENUSX;
            App.ForceLog("Check user logged in", "MENU", "DoMenuLeft");
            if (!Settings.IsLoggedIn) { HideLoader(); return; }
            App.ForceLog("Check connection internet", "MENU", "DoMenuLeft");
            if (!CrossConnectivity.Current.IsConnected) { HideLoader(); return; }
            App.ForceLog("GET USER PROFILE", "MENU", "DoMenuLeft");
            // Read only after IsLoggedIn passed; the user's fields below are used without a null
            // check.
            User user = Settings.UserLoggedIn;
            App.ForceLog("GET CERTIFIED ROLE", "MENU", "DoMenuLeft");
            // Copies the role image URL onto this page; a non-empty value is later passed to new
            // Uri, so it must be an absolute URI.
            this.ProfileCertifiedRoleImage = App.ProfileCertifiedRoleImage;
            App.ForceLog("DRAW INTERFACE", "MENU", "DoMenuLeft");
            MenuContentView.IsVisible = true;
            MenuContentView.VerticalOptions = LayoutOptions.FillAndExpand;
            MenuContentView.HorizontalOptions = LayoutOptions.FillAndExpand;
            // The right margin of 80 leaves a strip of MenuContentView uncovered by the white
            // scroll view, where the dimmed background set after the slide-in stays visible.
            ScrollView scrollview = new ScrollView()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 80, 0),
                BackgroundColor = Constants.White
            };
            // This scroll view is the content that is moved by TranslateTo, and HideMenuLeft sets
            // it back to null.
            MenuContentView.Content = scrollview;
            StackLayout MainMenuStack = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            scrollview.Content = MainMenuStack;            
            // A fixed 120-unit blue header that holds the banner grid built below.
            StackLayout TopLayout = new StackLayout()
            {
                Padding = new Thickness(0, 0, 0, 0),
                Spacing = 0,
                HeightRequest = 120,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Constants.Blue
            };
            MainMenuStack.Children.Add(TopLayout);
            Image image = new Image()
            {
                Aspect = Aspect.AspectFill,
                Source = "SfondoProfilo",
            };
            // Anonymous users see a localized placeholder here instead of their user name, and
            // lblphone below does the same in place of the phone number.
            Label lblotherinfo = new Label()
            {
                Style = AppStyles.Label_White_MEDIUM_Center_Bold,
                FontSize = 16,
                TextColor = Constants.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = user.IsAnonimous ? Language.GetStringByKey("MENU_Anonimo") : user.UserName
            };
            StackLayout username = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 25,
                Spacing = 5
            };
            App.ForceLog("DRAW IMAGE CERTIFIED ROLE", "MENU", "DoMenuLeft");
            // The role badge appears only for a registered user whose role image URL is non-empty.
            if (!user.IsAnonimous)
            {
                if(!String.IsNullOrEmpty(ProfileCertifiedRoleImage))
                {
                    // FFImageLoading keeps this image in its cache for ten minutes.
                    CachedImage their_photo = new CachedImage()
                    {
                        Source = ImageSource.FromUri(new Uri(ProfileCertifiedRoleImage)),
                        CacheDuration = new TimeSpan(0, 10, 0),
                        HeightRequest = 20,
                        WidthRequest = 20,
                        Aspect = Aspect.AspectFill,
                    };
                    username.Children.Add(their_photo);
                }                
            }            
            // Added after the badge, so the badge sits to the left of the name.
            username.Children.Add(lblotherinfo);
            Label lblphone = new Label()
            {
                Style = AppStyles.Label_Gray_SMALL_Center,
                TextColor = Constants.White,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = user.IsAnonimous ? Language.GetStringByKey("MENU_Registrati") : user.Phone
            };
            // Two equal star rows split the 120-unit header in half. The background image spans
            // both rows, the name row gets a top margin of 30 and the phone row a bottom margin of
            // 30, so both texts are drawn toward the middle.
            Grid banner = new Grid()
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                   new ColumnDefinition {Width = GridLength.Star },
                },
                RowDefinitions = new RowDefinitionCollection
                {
                   new RowDefinition { Height = new GridLength(50, GridUnitType.Star) },
                   new RowDefinition { Height = new GridLength(50, GridUnitType.Star) }
                }
            };
            banner.Children.Add(image, 0, 0);
            Grid.SetRowSpan(image, 2);
            username.Margin = new Thickness(0, 30, 0, 0);
            banner.Children.Add(username, 0, 0);
            lblphone.Margin = new Thickness(0, 0, 0, 30);
            banner.Children.Add(lblphone, 0, 1);
            TopLayout.Children.Add(banner);
            App.ForceLog("DRAW VOICES MENU", "MENU", "DoMenuLeft");
            StackLayout MenuStack = new StackLayout()
            {
                BackgroundColor = Constants.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(15, 15, 0, 15)
            };
            MainMenuStack.Children.Add(MenuStack);
            // My profile, events and my alerts appear only for registered users, and events only
            // when App.EventsAvailable is non-null with at least one entry.
            if (!user.IsAnonimous)
            {
                StackLayout miocontoStack = Cell(Language.GetStringByKey("MENU_MyProfile"), "impostazioni", new Command(() =>
                {
                    App.DoProfile(false);
                }));
                MenuStack.Children.Add(miocontoStack);
                if (App.EventsAvailable != null && App.EventsAvailable.Any())
                {
                    StackLayout eventsStack = Cell(Language.GetStringByKey("MENU_1SAFEEvents"), "menu_events", new Command(() =>
                    {
                        App.DoSafeEventsPage();
                    }));
                    MenuStack.Children.Add(eventsStack);
                }
                StackLayout alertstack = Cell(Language.GetStringByKey("MENU_MyAlert"), "list", new Command(() =>
                {
                    App.DoMyAlert();
                }));
                MenuStack.Children.Add(alertstack);
            }
            // The entries from here on appear for every user, except Share, which needs
            // CrossShare.IsSupported.
            StackLayout CyberEmergencyStack = Cell(Language.GetStringByKey("MENU_CYBER_EMERGENCY_SERVICE"), "emergency_cyber", new Command(() =>
            {
                App.DoCyberServicePage();
            }));
            MenuStack.Children.Add(CyberEmergencyStack);
            App.ForceLog("CHECK SHARE SUPPORTED", "MENU", "DoMenuLeft");
            if (CrossShare.IsSupported)
            {
                StackLayout ShareStack = Cell(Language.GetStringByKey("MENU_Share"), "share", new Command(() =>
                {
                    ShareApp();
                }));
                MenuStack.Children.Add(ShareStack);
            }
            StackLayout OnBoardingStack = Cell(Language.GetStringByKey("MENU_Tutorial"), "tutorial", new Command(() =>
            {
                App.DoGeneralOnBoarding();
            }));
            MenuStack.Children.Add(OnBoardingStack);
            StackLayout RichiediAlertStack = Cell(Language.GetStringByKey("MENU_Request1SAFE"), "request", new Command(() =>
            {
                CheckFor1SAFERequest();
            }));
            MenuStack.Children.Add(RichiediAlertStack);
            StackLayout LogOutStack = Cell(Language.GetStringByKey("MENU_LogOut"), "logout", new Command(() =>
            {
                App.DoLogout();
            }));
            MenuStack.Children.Add(LogOutStack);            
            // The version row gets the "noimg" icon and no command.
            StackLayout VersionStack = Cell(Language.GetStringByKey("MENU_Version") + " " + IDeviceShared.Version(), "noimg", null, false);
            MenuStack.Children.Add(VersionStack);
            // Both branches run the same two steps: the content is placed one page width to the
            // left, then moved to x = 0 over SPEED_ANIMATION. So the slide-in is the same whatever
            // fullpageopen is.
            if (!fullpageopen)
            {
                MenuContentView.Content.TranslationX = -Content.Width;
                await MenuContentView.Content.TranslateTo(0, 0, Constants.SPEED_ANIMATION);
            }
            else
            {
                MenuContentView.Content.TranslationX = -Content.Width;
                await MenuContentView.Content.TranslateTo(0, 0, Constants.SPEED_ANIMATION);
            }
            // The background is darkened only after the slide-in animation has finished.
            MenuContentView.BackgroundColor = Constants.Black.MultiplyAlpha(0.80f);
            TapGestureRecognizer TapBackgoundMenu = new TapGestureRecognizer();
            TapBackgoundMenu = new TapGestureRecognizer();
            TapBackgoundMenu.Tapped += (s, e) =>
            {
                HideMenuLeft();
            };
            // Clearing first leaves a single close handler on the view, even after the menu has
            // been opened many times.
            MenuContentView.GestureRecognizers.Clear();
            MenuContentView.GestureRecognizers.Add(TapBackgoundMenu);
            HideLoader();
            App.ForceLog("HIDE LOADER", "MENU", "DoMenuLeft");
        }
        /// <summary>
        /// Moves the menu content one page width to the left, waits a further 260 ms, then removes
        /// the tap handler, background, content and visibility set up by DoMenuLeft. When
        /// App.ForceReloadMapOnSLChange is set, it then reloads the map pins around the last centre
        /// point within App.myKMRadius.
        /// </summary>
        private async void HideMenuLeft()
        {
            // Returns without any change when CloseLeft is false.
            if (!CloseLeft)
            {
                return;
            }
            await MenuContentView.Content.TranslateTo(-Content.Width, 0, Constants.SPEED_ANIMATION);            
            await Task.Delay(260);
            MenuContentView.GestureRecognizers.Clear();
            MenuContentView.BackgroundColor = Constants.Transparent;
            // Dropping the content means the next DoMenuLeft builds the whole menu again.
            MenuContentView.Content = null;
            MenuContentView.IsVisible = false;
            if (App.ForceReloadMapOnSLChange)
            {
                await App.customMapPage.LoadPinForMap(App.LastLATCenterPoint.ToString(), App.LastLONCenterPoint.ToString(), App.myKMRadius, "");
            }
        }
        /// <summary>
        /// svgNotificationIcon exists only after ShowSearchToolbar has run with outerMap false;
        /// before that this call does nothing.
        /// </summary>
        public void UpdateIconAlert()
        {
            if (svgNotificationIcon!=null)
            {
                svgNotificationIcon.BadgeNumber = App.UnreadedNotification;
            }
        }
        /// <summary>
        /// With outerMap true it shows an empty light-blue bar 60 high. With outerMap false it adds
        /// the menu button, logo, notification icon and an address row, and makes the bar 80 high.
        /// </summary>
        public void ShowSearchToolbar(bool outerMap, string title, bool backSingleCommunication = false)
        {
            StackLayout stack = new StackLayout
            {
                Padding = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Constants.LightBlue
            };
            // The star widths 16/16/46/16/16 add up to 100, so the columns take those percentages
            // of the width. The menu icon goes in column 0, the logo in column 2 and the
            // notification icon in column 4. Row 0 is fixed at 50 and row 1 sizes itself to the
            // address label.
            GridHeader = new Grid
            {
                Padding = 2,
                BackgroundColor = Constants.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = GridLength.Auto },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(16, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(16, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(46, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(16, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(16, GridUnitType.Star) },
                }
            };
            if (!outerMap)
            {
                TapGestureRecognizer gridmenuButton = new TapGestureRecognizer();
                gridmenuButton.Tapped += (se, e) =>
                {
                    ToggleFlyout();
                };
                StackLayout slmenu = new StackLayout();
                SearchMenu = new IconSVG()
                {
                    ResourceId = "menu_icon.svg",
                    HeightRequest = 20,
                    WidthRequest = 20,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                };
                slmenu.VerticalOptions = LayoutOptions.CenterAndExpand;
                slmenu.Children.Add(SearchMenu);
                slmenu.GestureRecognizers.Add(gridmenuButton);
                GridHeader.Children.Add(slmenu, 0, 0);
                StackLayout slheader = new StackLayout();
                slheader.Orientation = StackOrientation.Horizontal;
                slheader.VerticalOptions = LayoutOptions.FillAndExpand;
                slheader.HorizontalOptions = LayoutOptions.CenterAndExpand;
                slheader.BackgroundColor = Constants.Transparent;
                slheader.Margin = new Thickness(0, 5, 8, 5);
                // On a 400-unit-wide screen this makes the logo strip 300 units wide.
                slheader.WidthRequest = App.ScreenWidth - 100;
                Image img = new Image()
                {
                    Source = "header",
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    WidthRequest = 100,
                    HeightRequest = 35
                };
                slheader.Children.Add(img);
                GridHeader.Children.Add(slheader, 2, 0);
                // Stored in a field so UpdateIconAlert can change BadgeNumber later; it starts at
                // 0 whatever the unread count is.
                svgNotificationIcon = new IconSVG()
                {
                    ColorSVG = Color.White,
                    ResourceId = "notification.svg",
                    Margin=10,
                    WidthRequest = 20,
                    HeightRequest =20,
                    BadgeNumber = 0,
                };
                TapGestureRecognizer gridhelpButton = new TapGestureRecognizer();
                gridhelpButton.Tapped += (se, e) =>
                {
                    App.DoNotificationPage();
                };
                svgNotificationIcon.GestureRecognizers.Add(gridhelpButton);
                GridHeader.Children.Add(svgNotificationIcon, 4, 0);
                // Created with no text and placed in row 1, spanning all five columns.
                lblCurrentAddress = new Label
                {
                    Style = AppStyles.Label_Blue_SMALL_Center,
                    TextColor = Color.White,
                    WidthRequest = App.ScreenWidth,
                    HeightRequest = 20,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 5, 0, 0),

                };
                // Builds "dd/MM HH:mm:ss" with zero-padded parts, with the hour on a 24-hour
                // clock. For example, 3 March at 9:05:07 gives "03/03 09:05:07".
                string dt = DateTime.Now.Day.ToString().PadLeft(2, '0') + "/" + DateTime.Now.Month.ToString().PadLeft(2, '0');
                dt += " " + DateTime.Now.Hour.ToString().PadLeft(2, '0') + ":" + DateTime.Now.Minute.ToString().PadLeft(2, '0') + ":" + DateTime.Now.Second.ToString().PadLeft(2, '0');
                // When no position has been found, the localized no-position message is passed to
                // ShowGenericNoPosition.
                if (App.NoPositionRetrieved)
                {
                    ShowGenericNoPosition(Language.GetStringWithCharByString("MEX_NoPositionRetrievedLabel"));
                }
                // Black at 10% opacity gives the address row a faint dark band over the light-blue
                // bar.
                lblCurrentAddress.BackgroundColor = Constants.Black.MultiplyAlpha(0.100f);
                GridHeader.Children.Add(lblCurrentAddress, 0, 1);
                Grid.SetColumnSpan(lblCurrentAddress, 5);
            }
            stack.Children.Add(GridHeader);
            BarContentView.Content = stack;
            // The 80-unit height leaves room below the 50-unit header row for the address row.
            if (outerMap)
            {
                BarContentView.HeightRequest = 60;
                BarContentView.MinimumHeightRequest = 60;
            }
            if (!outerMap)
            {
                BarContentView.HeightRequest = 80;
                BarContentView.MinimumHeightRequest = 80;
            }
        }
        /// <summary>
        /// A positive unread count is set on the app icon badge. Zero or a negative count clears
        /// the badge, and any exception from ClearBadge is caught and ignored, while SetBadge is
        /// not wrapped.
        /// </summary>
        public void SetBadge()
        {
            if (App.UnreadedNotification > 0)
            {
                Plugin.Badge.CrossBadge.Current.SetBadge(App.UnreadedNotification);
            }
            else
            {
                try
                {
                    Plugin.Badge.CrossBadge.Current.ClearBadge();
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Replaces whatever toolbar was shown with an empty blue bar 60 units high.
        /// </summary>
        public void ShowToolbar(string title, bool backButton, bool disableCalendarButton, Command backClicked)
        {
            StackLayout stack = new StackLayout
            {
                Padding = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Constants.Blue
            };
            BarContentView.Content = stack;
            BarContentView.HeightRequest = 60;
            BarContentView.MinimumHeightRequest = 60;
        }
        private bool IsHome() { return false; }
        /// <summary>
        /// Does nothing unless the app is in the foreground, and then waits 100 ms before checking.
        /// </summary>
        private async void CheckUnsolved()
        {
            if (!App.IsFourground)
            {
                return;
            }
            await Task.Delay(100);
            // The check runs only when IsHome is true and the GPS alert flag has not yet been set.
            if (IsHome() && !Settings.AlertNoAuthGps)
            {                
                bool hasgps = IDeviceShared.PositionAuthenticated();                
                // The flag is set before the result is looked at, so the alert shows at most once.
                // The call to CheckUnsolved from the alert's handler then finds the flag set and
                // shows nothing more.
                Settings.AlertNoAuthGps = true;
                if (!hasgps)
                {
                    ShowCustomAlert("XXXCheckUnsolved", "XXXCheckUnsolved", "XXXCheckUnsolved", new EventHandler((senderr, ee) =>
                    {
                        HideCustomAlert();
                        CheckUnsolved();
                    }), Constants.LightRed, Constants.White, "");
                }
            }
        }
        /// <summary>
        /// Opens the platform share sheet with localized text and title and the download URL read
        /// from the settings parameter SHARE_PUBLIC_DOWNLOAD_URL; the returned task is not awaited.
        /// </summary>
        public void ShareApp()
        {
            CrossShare.Current.Share(new Plugin.Share.Abstractions.ShareMessage
            {
                Text = Language.GetStringByKey("SHARE_1SAFE_Text"),
                Title = Language.GetStringByKey("SHARE_1SAFE_Title"),
                Url = Settings.GetParameterValue("SHARE_PUBLIC_DOWNLOAD_URL")
            });
        }
    }
}

/*
 * Handles the hardware back button as a walk up the app's screen hierarchy, keyed on the shared
 * App.CurrentPage value, and builds three full-screen overlays in code: a consent request for
 * privacy, disclaimer and licence terms, an embedded web page viewer, and a prompt to rate the
 * app. Each back branch closes the panel on screen and then moves App.CurrentPage to the parent
 * screen, so the value must match what is actually visible for the next press to pick the right
 * branch. Each overlay is rebuilt from scratch on every call and assigned as the content of
 * FlagsContentView or MessageBoxContentView. The overlay is shown by setting that view's IsVisible
 * and hidden by clearing it from the button handlers.
 */
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Renderers;
using Crowd.Alerting.ViewModels;
using FFImageLoading.Forms;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using status = Crowd.Alerting.Services.Constants.LocationStatus;
using types = Crowd.Alerting.Services.Constants.LocationType;
using category = Crowd.Alerting.Services.Constants.CategoryType;
using pageType = Crowd.Alerting.Services.Constants.PageType;
using Crowd.Alerting.Services;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin;
using Xamarin.Forms.PlatformConfiguration;
using AlertLocation = Crowd.Alerting.Models.Location;
using Plugin.Badge.Abstractions;
using Plugin.Badge;
using Plugin.Connectivity;
using Plugin.Battery.Abstractions;
using Plugin.Battery;

namespace Crowd.Alerting.Pages
{
    public partial class BasePage<T> : MainBaseContentPage where T : BaseViewModel, new()
    {
        /// <summary>
        /// In Xamarin.Forms, returning false lets the platform run its default back action and
        /// returning true swallows the press. So splash, login and map fall through to the system,
        /// and every other known screen is unwound one level inside the app.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            try
            {

                // This defaults to true, so a CurrentPage value with no case below consumes the
                // press and nothing changes.
                bool response = true;

                switch (App.CurrentPage)
                {
                    case pageType.SPLASHPAGE:
                    case pageType.LOGIN:
                    case pageType.MAP:
                        response = false;
                        break;
                    // The four menu sub-screens all return to the left menu. The zone draft state
                    // (search flag, preselected address and both text fields) is cleared so the
                    // zone form opens empty next time.
                    case pageType.MENUPROFILE:
                    case pageType.MENUZONE:
                    case pageType.MENUMYALERT:
                    case pageType.MENUSTAR:
                        CloseMenuZone();
                        ZoneFromSearch = false;
                        preselectedAddressForZone = string.Empty;
                        txtNewZoneAddress.Text = string.Empty;
                        txtNewZoneName.Text = string.Empty;
                        App.CurrentPage = pageType.MENUSX;
                        break;
                    // Left menu to map: HideMenuLeft closes the panel, and CurrentPage is updated
                    // so the next back press reaches the map case and exits to the system.
                    case pageType.MENUSX:
                        HideMenuLeft();
                        App.CurrentPage = pageType.MAP;
                        break;
                    // The right menu and its options screen share one exit. The arguments passed
                    // to HideMenuRight are fixed here for both cases.
                    case pageType.MENUDX:
                    case pageType.MENUOPTIONS:
                        HideMenuRight(false, true);
                        App.CurrentPage = pageType.MAP;
                        break;
                    // Closing alert details also clears App.AlreadyTappedMapPinPage before
                    // returning to the map.
                    case pageType.ALERTDETAILS:
                        HideCustomAlert();
                        App.AlreadyTappedMapPinPage = false;
                        App.CurrentPage = pageType.MAP;
                        break;
                    // Search results and communications go back to the map. GenerateMap is called
                    // on the shared map page instance, and the zone search state is reset as in
                    // the menu case.
                    case pageType.SEARCHRESULTS:
                    case pageType.COMMUNICATION:
                        App.CurrentPage = pageType.MAP;
                        App.customMapPage.GenerateMap();
                        preselectedAddressForZone = string.Empty;
                        ZoneFromSearch = false;
                        break;
                    case pageType.NEWALERT:
                        App.CurrentPage = pageType.MAP;
                        preselectedAddressForZone = string.Empty;
                        ZoneFromSearch = false;
                        break;
                    // The subcategory step only rewinds CurrentPage to the new-alert step. It does
                    // not go to the map, so two presses are needed to leave alert creation.
                    case pageType.SUBCATEGORY:
                        App.CurrentPage = pageType.NEWALERT;
                        break;
                    // Login step 1 goes back by re-running the login flow through
                    // App.DoLogin(false) once CurrentPage already reads LOGIN.
                    case pageType.LOGINSTEP1:
                        App.CurrentPage = pageType.LOGIN;
                        App.DoLogin(false);
                        break;
                    // Communication details go back to the list by setting CurrentPage first and
                    // then calling App.DoInfo.
                    case pageType.COMMUNICATIONDETAILS:
                        App.CurrentPage = pageType.COMMUNICATION;
                        App.DoInfo();
                        break;
                }

                return response;
            }
            catch(Exception ex)
            {

            }
            // This is reached only when a branch above throws, and the press is then reported as
            // handled.
            return true;            
        }

        /// <summary>
        /// Builds the consent overlay. It removes the loader first so the popup is not covered, and
        /// it replaces FlagsContentView's content, so calling it again discards the previous
        /// overlay along with its handlers.
        /// </summary>
        public void ShowFlagRequest()
        {
            HideLoader();

            FlagsContentView.IsVisible = true;

            var contentView = new StackLayout
            {
                Padding = new Thickness(0, 0, 0, 0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Services.Constants.Black.MultiplyAlpha(0.80),
                Spacing = 0,
            };

            // Bounds of (0,0,1,1) with SizeProportional mean a width and height of 100% of the
            // parent at an absolute origin of 0,0. The 80% black backdrop therefore covers the
            // whole overlay.
            AbsoluteLayout.SetLayoutBounds(contentView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(contentView, AbsoluteLayoutFlags.SizeProportional);

            var column1 = new StackLayout
            {
                Margin = new Thickness(20, 0, 20, 0),
                Padding = new Thickness(10, 10, 10, 10),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 5,
                HeightRequest = 250,
                BackgroundColor = Services.Constants.LightBlue
            };

            Label lbl1Description1 = new Label
            {
                Style = AppStyles.Label_White_MEDIUM_Center_Normal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                FormattedText = Language.GetFormattedStringByKey("POPUP_FLAGREQUEST_DESCRIPTION1")
            };

            column1.Children.Add(lbl1Description1);

            // The grid has three auto-height rows, one per tappable link: privacy in row 0,
            // disclaimer in row 1 and licence in row 2.
            var column2 = new Grid()
            {
                Padding = 0,
                RowSpacing = 0,
                Margin = new Thickness(5, 5, 5, 5),
                BackgroundColor = Services.Constants.Transparent,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition{ Height = GridLength.Auto},
                    new RowDefinition{ Height = GridLength.Auto},
                    new RowDefinition{ Height = GridLength.Auto}
                }
            };

            #region lblPrivacy

            var lblPrivacy = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            var lblPrivacyText = new Label
            {
                Style = AppStyles.Label_White_MEDIUM_Center_Bold,
                HorizontalOptions = LayoutOptions.Center,
                FormattedText = Language.GetFormattedStringByKey("POPUP_FLAGREQUEST_PRIVACY")
            };

            // On iOS only, each link label gets a 5-unit top margin.
            if (Device.RuntimePlatform == Device.iOS)
            {
                lblPrivacyText.Margin = new Thickness(0, 5, 0, 0);
            }
            
            var gestureRecognizerLblPrivacy = new TapGestureRecognizer();
            // Tapping a link opens the full localized text in the scrolling message box. It does
            // not close the consent overlay.
            gestureRecognizerLblPrivacy.Tapped += (se, e1) =>
            {
                ShowMessageScroll(Language.GetStringByKey("PRIVACY_Message_Conditions"));
                return;
            };

            lblPrivacyText.GestureRecognizers.Add(gestureRecognizerLblPrivacy);
            column2.Children.Add(lblPrivacyText, 0, 0);

            #endregion

            #region lblDisclaimer

            var lblDisclaimer = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            var lblDisclaimerText = new Label
            {
                Style = AppStyles.Label_White_MEDIUM_Center_Bold,
                HorizontalOptions = LayoutOptions.Center,
                FormattedText = Language.GetFormattedStringByKey("POPUP_FLAGREQUEST_DISCLAIMER")
            };

            if (Device.RuntimePlatform == Device.iOS)
            {
                lblDisclaimerText.Margin = new Thickness(0, 5, 0, 0);
            }

            var gestureRecognizerlblDisclaimerText = new TapGestureRecognizer();
            gestureRecognizerlblDisclaimerText.Tapped += (se, e1) =>
            {
                ShowMessageScroll(Language.GetStringByKey("DISCLAIMER_Message_Conditions"));
                return;
            };
            lblDisclaimerText.GestureRecognizers.Add(gestureRecognizerlblDisclaimerText);
            column2.Children.Add(lblDisclaimerText, 0, 1);

            #endregion

            #region lblLicenseRestriction

            var lblLicenseRestriction = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            var lblLicenseRestrictionText = new Label
            {
                Style = AppStyles.Label_White_MEDIUM_Center_Bold,
                HorizontalOptions = LayoutOptions.Center,
                FormattedText = Language.GetFormattedStringByKey("POPUP_FLAGREQUEST_LICENSE")
            };

            if (Device.RuntimePlatform == Device.iOS)
            {
                lblLicenseRestrictionText.Margin = new Thickness(0, 5, 0, 0);
            }

            var gestureRecognizerLicenseRestrictionText = new TapGestureRecognizer();
            gestureRecognizerLicenseRestrictionText.Tapped += (se, e1) =>
            {
                ShowMessageScroll(Language.GetStringByKey("LicenseRestriction_Message_Conditions"));
                return;
            };
            lblLicenseRestrictionText.GestureRecognizers.Add(gestureRecognizerLicenseRestrictionText);
            column2.Children.Add(lblLicenseRestrictionText, 0, 2);

            #endregion

            column1.Children.Add(column2);

            var lbl2Description1 = new Label
            {
                Style = AppStyles.Label_White_MEDIUM_Center_Normal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                FormattedText = Language.GetFormattedStringByKey("POPUP_FLAGREQUEST_DESCRIPTION2")
            };

            column1.Children.Add(lbl2Description1);

            var btnOK = new Button()
            {
                Style = AppStyles.Button_MEDIUM_White_LightBlue,
                Text = Language.GetStringWithCharByString("POPUP_FLAGREQUEST_OK"),
                WidthRequest = 150,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            // Accepting sends one timestamp for all three consents. The local Settings copies are
            // written only when UpdateUserFlag returns true.
            btnOK.Clicked += async (object sender, EventArgs args) =>
            {
                ShowLoader();

                // DateTime.Now is local time, and the same value is reused for all three consents,
                // so the server and Settings receive identical timestamps.
                var datetimeNow = DateTime.Now;
                if (await ViewModel.UpdateUserFlag(datetimeNow, datetimeNow, datetimeNow))
                {
                    Settings.FlagLicenseRestriction = datetimeNow;
                    Settings.FlagPersonalDataProtection = datetimeNow;
                    Settings.FlagTermsOfUse = datetimeNow;
                }

                // The loader is removed and the overlay closed whatever the server returned. On a
                // false result the three Settings values keep their earlier contents.
                HideLoader();
                FlagsContentView.IsVisible = false;
                return;
            };

            column1.Children.Add(btnOK);

            
            contentView.Children.Add(column1);

            FlagsContentView.Content = contentView;
        }

        /// <summary>
        /// Shows the page at url inside a WebView that requests 340 by 500 units, with a close
        /// button under it. The loader is hidden first.
        /// </summary>
        public void ShowURL(string url)
        {
            HideLoader();
            MessageBoxContentView.IsVisible = true;

            var contentView = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Fill, BackgroundColor = Services.Constants.Black.MultiplyAlpha(0.9), Spacing = 0 };
            AbsoluteLayout.SetLayoutBounds(contentView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(contentView, AbsoluteLayoutFlags.SizeProportional);
            var column1 = new StackLayout
            {
                Padding = new Thickness(2, 2, 2, 2),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Spacing = 5,
                BackgroundColor = Services.Constants.White,
            };

            // Source is given the url string directly.
            var webUrl = new WebView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 340,
                HeightRequest = 500,
                BackgroundColor = Services.Constants.LightGray,
                Source = url
            };

            column1.Children.Add(webUrl);

            var btnOk = new Button
            {
                Style = AppStyles.Button_MEDIUM_Transparent_Blue,
                Text = Language.GetStringWithCharByString("MEX_AlertButtonClose"),
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 100
            };

            // Close only hides MessageBoxContentView. The WebView stays as its content until
            // another popup replaces it.
            btnOk.Clicked += (object sender, EventArgs args) =>
            {
                MessageBoxContentView.IsVisible = false;
                return;
            };
            
            column1.Children.Add(btnOk);

            contentView.Children.Add(column1);
            
            MessageBoxContentView.Content = column1;
        }

        

        /// <summary>
        /// Builds a Yes/No prompt asking the user to rate the app. Unlike the other two overlays,
        /// it does not hide the loader first.
        /// </summary>
        public void ShowRateAppAndroid()
        {
            MessageBoxContentView.IsVisible = true;

            // The 40-unit side padding on the translucent backdrop insets the blue card from the
            // screen edges.
            var contentView = new StackLayout
            {
                Padding = new Thickness(40, 0, 40, 0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Services.Constants.Black.MultiplyAlpha(0.7),
                Spacing = 0,
            };

            AbsoluteLayout.SetLayoutBounds(contentView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(contentView, AbsoluteLayoutFlags.SizeProportional);

            var column1 = new StackLayout
            {
                Padding = new Thickness(10, 10, 10, 10),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Services.Constants.LightBlue.MultiplyAlpha(0.9),
                Spacing = 5
            };

            var imgHeader = new Image
            {
                Source = "header",
                HeightRequest = 70,
                WidthRequest = 100,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            column1.Children.Add(imgHeader);

            var boxSpace = new BoxView
            {
                HeightRequest = 5
            };

            column1.Children.Add(boxSpace);

            var lblAlertTitle = new Label
            {
                Style = AppStyles.Label_White_BIG_Center_Bold,
                Text = Language.GetStringByKey("RateAPP_Title").ToUpper()
            };

            column1.Children.Add(lblAlertTitle);

            var boxSpace2 = new BoxView
            {
                HeightRequest = 10
            };

            column1.Children.Add(boxSpace2);

            // Two columns of 0.5 star each split the row evenly, so No and Yes each get half the
            // card's width.
            var row2 = new Grid()
            {
                Padding = 0,
                RowSpacing = 0,
                Margin = 0,
                BackgroundColor = Services.Constants.Transparent,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition{ Height = GridLength.Auto}
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width = new GridLength(0.5, GridUnitType.Star)},
                    new ColumnDefinition{ Width = new GridLength(0.5, GridUnitType.Star)}
                }
            };

            var btnNo = new Button
            {
                Margin = new Thickness(10, 5, 10, 5),
                Style = AppStyles.Button_MEDIUM_Transparent_White,
                BackgroundColor = Services.Constants.Gray,
                Text = Language.GetStringByKey("BTN_NO"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 100
            };

            // Declining closes the prompt through HideCustomAlert and records, through
            // SetAlreadyRateApp, that the rating question was answered.
            btnNo.Clicked += (object sender, EventArgs e) =>
            {
                HideCustomAlert();
                // The call runs on the thread pool and is not awaited, so the prompt closes at
                // once and the bool it returns is never read.
                Task.Run(async () =>
                {
                    var result = await ViewModel.SetAlreadyRateApp();
                    return result;
                });
                return;
            };

            row2.Children.Add(btnNo, 0, 0);

            var btnYes = new Button
            {
                Margin = new Thickness(10, 5, 10, 5),
                Style = AppStyles.Button_MEDIUM_Transparent_White,
                BackgroundColor = Services.Constants.Blue,
                Text = Language.GetStringByKey("BTN_YES"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 100
            };

            // Yes acts only when the store-review plugin reports support and the platform is
            // Android. In every other case the click does nothing and the prompt stays up.
            btnYes.Clicked += (object sender, EventArgs e) =>
            {
                if (Plugin.StoreReview.CrossStoreReview.IsSupported)
                {
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        HideCustomAlert();

                        // The rated state is recorded on the thread pool, as in the No handler,
                        // before the store page is opened.
                        Task.Run(async () =>
                        {
                            var result = await ViewModel.SetAlreadyRateApp();
                            return result;
                        });

                        // App.AppID identifies the app whose store review page is opened.
                        Plugin.StoreReview.CrossStoreReview.Current.OpenStoreReviewPage(App.AppID);
                    }
                }
                return;
            };

            row2.Children.Add(btnYes, 1, 0);

            column1.Children.Add(row2);

            contentView.Children.Add(column1);

            MessageBoxContentView.Content = contentView;
        }
    }
}

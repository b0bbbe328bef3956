/*
 * Builds Xamarin.Forms popup views through static factory methods. Most of them lay a dimmed
 * full-screen StackLayout (black at 0.9 alpha, with bounds that fill an AbsoluteLayout parent)
 * around a centered colored card that holds a title, a message and buttons, and return it for the
 * caller to insert and later remove. Button clicks go straight to handlers or a Command supplied
 * by the caller, and no popup removes itself. ShowMessage and the short
 * ShowCustomAlertConfirmCancel overload fill in localized defaults and delegate to the full
 * builders. ShowAdditionalRequestService builds a form from an action's additional fields. Through
 * EntryChanged and PickerChanged it writes their values into the caller's infoValues list and
 * highlights invalid fields.
 */
using Crowd.Alerting.Helpers;
using static Crowd.Alerting.Helpers.PushObject;
using Crowd.Alerting.Models;
using Crowd.Alerting.Services;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Crowd.Alerting.Pages.Monitoring {
    /// <summary>
    /// The class has no fields, so each call builds a fresh view tree and no controls are shared
    /// between popups.
    /// </summary>
    public static class PopupView {

        /// <summary>
        /// Generic one-button alert. The title is upper-cased, the message is passed through
        /// Language.GetFormattedStringByString, and the button raises the caller's Clicked handler.
        /// A null title throws NullReferenceException at ToUpper. A null Clicked leaves the button
        /// without a handler, because adding a null delegate to an event changes nothing.
        /// </summary>
        public static View ShowAlarmMonitoring(string title, string message, string titleButton, System.EventHandler Clicked, Color colorBackground, Color colorButton) {
            // Backdrop that fills the parent. Its color is Constants.Black with the alpha
            // multiplied by 0.9, so an opaque 1.0 becomes 0.9 and the screen below stays faintly
            // visible. The 40-unit side padding keeps the card off the screen edges.
            var stackMain = new StackLayout() {
                Padding = new Thickness(40, 0, 40, 0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Constants.Black.MultiplyAlpha(0.9f),
                Spacing = 0
            };

            // Rectangle(0, 0, 1, 1) with SizeProportional puts the backdrop at absolute position
            // 0,0 and sizes it to 100% of the parent's width and height. These attached values
            // only take effect when the caller adds the view to an AbsoluteLayout.
            AbsoluteLayout.SetLayoutBounds(stackMain, new Rectangle(0, 0, 1.0, 1.0));
            AbsoluteLayout.SetLayoutFlags(stackMain, AbsoluteLayoutFlags.SizeProportional);

            // With CenterAndExpand the card claims the free vertical space in the backdrop and
            // centers itself in it. Fill stretches it across the width the padding leaves.
            var stack3 = new StackLayout() {
                Padding = new Thickness(10, 10, 10, 10),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = colorBackground,
                Spacing = 5
            };

            var monitoringLabelTitle = new Label() {
                Style = AppStyles.Label_White_BIG_Center_Bold,
                Text = title.ToUpper(),
            };

            stack3.Children.Add(monitoringLabelTitle);

            // Blank 10-unit spacer. With the card's Spacing of 5 on each side of it, title and
            // message end up 5 + 10 + 5 = 20 units apart.
            var separator = new BoxView() {
                HeightRequest = 10
            };

            stack3.Children.Add(separator);


            // HorizontalTextAlignment is set locally, and a local value takes precedence over one
            // from the Style. The message is centered here, while ShowCustomAlert keeps whatever
            // alignment the style gives.
            var monitoringLabelMessage = new Label() {
                Style = AppStyles.Label_White_MEDIUM_Left_Normal,
                HorizontalTextAlignment = TextAlignment.Center,
                FormattedText = Language.GetFormattedStringByString(message)
            };
            stack3.Children.Add(monitoringLabelMessage);

            separator = new BoxView() {
                HeightRequest = 10
            };

            stack3.Children.Add(separator);

            var buttonOngoing = new Button() {
                Style = AppStyles.Button_MEDIUM_Transparent_Gray,
                BackgroundColor = colorButton,
                Text = titleButton
            };
            stack3.Children.Add(buttonOngoing);
            // The click only reaches the caller's handler, so taking the popup off the screen is
            // left to that handler.
            buttonOngoing.Clicked += Clicked;

            stackMain.Children.Add(stack3);

            return stackMain;
        }

        /// <summary>
        /// Follow/unfollow prompt for a monitoring. Type MONITORING_ALL picks the Blue card and the
        /// MONITORING_POPUP_TITLE_ALL text; any other PushType picks LightRed and
        /// MONITORING_POPUP_TITLE_ERROR. Yes and No both execute eventHandler, with (idMonitoring,
        /// true) or (idMonitoring, false), so a single Command receives both answers. A null
        /// eventHandler only fails when a button is clicked, not while the popup is built.
        /// </summary>
        public static StackLayout ShowRequest1SafeNetFollow(int idMonitoring, string username, Command<(int, bool)> eventHandler, PushObject.PushType type) {
            var stackMain = new StackLayout() {
                Padding = new Thickness(40, 0, 40, 0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Constants.Black.MultiplyAlpha(0.9f),
                Spacing = 0
            };

            AbsoluteLayout.SetLayoutBounds(stackMain, new Rectangle(0, 0, 1.0, 1.0));
            AbsoluteLayout.SetLayoutFlags(stackMain, AbsoluteLayoutFlags.SizeProportional);

            var stack3 = new StackLayout() {
                Padding = new Thickness(10, 10, 10, 10),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = type == PushObject.PushType.MONITORING_ALL ? Constants.Blue : Constants.LightRed,
                Spacing = 5
            };

            var imgButton = new ImageButton() {
                Margin = new Thickness(10, 10, 10, 30),
                Source = "safenet_icon",
                WidthRequest = 30,
                HeightRequest = 30,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            stack3.Children.Add(imgButton);

            var monitoringLabelTitle = new Label() {
                Style = AppStyles.Label_White_BIG_Center_Bold,
                Margin = new Thickness(15, 15),
                FormattedText = Language.GetFormattedStringByKey("1SAFENET_POPUP_TITLE_BIG")
            };

            stack3.Children.Add(monitoringLabelTitle);

            // The localized template receives username as argument {0}. For example, a template
            // such as "{0} is monitored" with username "user42" gives "user42 is monitored". A
            // template that refers to more than one argument makes string.Format throw
            // FormatException.
            var monitoringLabelMessage = new Label() {
                Style = AppStyles.Label_White_MEDIUM_Center_Bold,
                FormattedText = type == PushObject.PushType.MONITORING_ALL ? Language.GetFormattedStringByString(string.Format(Language.GetStringByKey("MONITORING_POPUP_TITLE_ALL"), username)) : Language.GetFormattedStringByString(string.Format(Language.GetStringByKey("MONITORING_POPUP_TITLE_ERROR"), username))
            };
            stack3.Children.Add(monitoringLabelMessage);

            // One auto-height row and two columns of 0.5 star each. Star widths are relative, so
            // the columns split the width 1:1, with Yes in column 0 and No in column 1.
            var grid = new Grid {
                Padding = 0,
                RowSpacing = 0,
                Margin = 0,
                BackgroundColor = Constants.Transparent,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.5, GridUnitType.Star) });

            var FollowButton = new Button {
                Style = AppStyles.Button_BIG_LightBlue_White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = Language.GetStringByKey("BTN_YES"),
                Margin = new Thickness(5, 20, 5, 10),
                BorderColor = Constants.LightBlue,
                BorderWidth = 1
            };
            // The lambda captures idMonitoring, so each popup reports the id it was built with,
            // even when several are created.
            FollowButton.Clicked += (sender, e) => {
                eventHandler.Execute((idMonitoring, true));
            };
            grid.Children.Add(FollowButton, 0, 0);

            var UnFollowButton = new Button {
                Style = AppStyles.Button_BIG_Transparent_LightBlue,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = Language.GetStringByKey("BTN_NO"),
                Margin = new Thickness(5, 20, 5, 10),
                BorderColor = Constants.LightBlue,
                BorderWidth = 1
            };
            UnFollowButton.Clicked += (sender, e) => {
                eventHandler.Execute((idMonitoring, false));
            };
            grid.Children.Add(UnFollowButton, 1, 0);

            stack3.Children.Add(grid);

            stackMain.Children.Add(stack3);

            return stackMain;
        }


        /// <summary>
        /// Shows url in a WebView inside a white frame over the dimmed backdrop, with a close
        /// button wired to close. Unlike the card popups, this backdrop has no side padding, and
        /// the frame uses FillAndExpand to take the full height.
        /// </summary>
        public static StackLayout ShowURL(string url, System.EventHandler close) {
            var stackBG = new StackLayout() {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Constants.Black.MultiplyAlpha(0.9f),
                Spacing = 0
            };

            AbsoluteLayout.SetLayoutBounds(stackBG, new Rectangle(0, 0, 1.0, 1.0));
            AbsoluteLayout.SetLayoutFlags(stackBG, AbsoluteLayoutFlags.SizeProportional);

            var stack2 = new StackLayout() {
                Padding = new Thickness(2, 2, 2, 2),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Spacing = 5,
                BackgroundColor = Constants.White
            };

            // The url string converts implicitly to a URL WebViewSource. WidthRequest 340 and
            // HeightRequest 500 are only size requests; FillAndExpand lets the view grow beyond
            // them when the frame is larger.
            var googleMapsWV = new WebView() {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 340,
                HeightRequest = 500,
                BackgroundColor = Constants.LightGray,
                Source = url
            };

            stack2.Children.Add(googleMapsWV);

            var closeButton = new Button() {
                Style = AppStyles.Button_MEDIUM_Transparent_Blue,
                Text = Language.GetStringWithCharByString("MEX_AlertButtonClose"),
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 100
            };

            // Like the other popups, close only raises the handler, and the handler decides how
            // the view is removed.
            closeButton.Clicked += close;
            stack2.Children.Add(closeButton);

            stackBG.Children.Add(stack2);
            return stackBG;
        }

        /// <summary>
        /// No-coverage alert. It uses the ShowCustomAlert card layout with a fixed LightBlue
        /// background and a localized title, plus an underlined label that acts as a link.
        /// ClickedLink fires when that label is tapped, and ClickedClose fires on the OK button.
        /// The two are independent, so tapping the link does not close the popup by itself.
        /// </summary>
        public static View ShowPopUpAlertNoCoverage(string message, System.EventHandler ClickedClose, System.EventHandler ClickedLink) {
            var stackMain = new StackLayout() {
                Padding = new Thickness(40, 0, 40, 0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Constants.Black.MultiplyAlpha(0.9f),
                Spacing = 0
            };

            AbsoluteLayout.SetLayoutBounds(stackMain, new Rectangle(0, 0, 1.0, 1.0));
            AbsoluteLayout.SetLayoutFlags(stackMain, AbsoluteLayoutFlags.SizeProportional);

            var stack3 = new StackLayout() {
                Padding = new Thickness(10, 10, 10, 10),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Constants.LightBlue,
                Spacing = 5
            };

            var monitoringLabelTitle = new Label() {
                Style = AppStyles.Label_White_BIG_Center_Bold,
                Text = Language.GetStringByKey("MEX_AlertTitle").ToUpper()
            };

            stack3.Children.Add(monitoringLabelTitle);

            var separator = new BoxView() {
                HeightRequest = 10
            };

            stack3.Children.Add(separator);


            var monitoringLabelMessage = new Label() {
                Style = AppStyles.Label_White_MEDIUM_Left_Normal,
                FormattedText = Language.GetFormattedStringByString(message)
            };
            stack3.Children.Add(monitoringLabelMessage);

            var linkRequest1Safe = new Label() {
                Margin = 10,
                Style = AppStyles.Label_White_MEDIUM_Center_Bold,
                Text = Language.GetStringByKey("MENU_Request1SAFE"),
                TextDecorations = TextDecorations.Underline,
            };

            // A Label has no Clicked event, so a TapGestureRecognizer turns taps on its text into
            // the ClickedLink callback.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += ClickedLink;
            linkRequest1Safe.GestureRecognizers.Add(tapGestureRecognizer);

            stack3.Children.Add(linkRequest1Safe);

            separator = new BoxView() {
                HeightRequest = 10
            };

            stack3.Children.Add(separator);

            // BackgroundColor is set locally, so it overrides any background the button style
            // supplies.
            var buttonOngoing = new Button() {
                Style = AppStyles.Button_MEDIUM_Transparent_Gray,
                BackgroundColor = Color.White,
                Text = Language.GetStringByKey("MEX_AlertConfirmOK")
            };
            stack3.Children.Add(buttonOngoing);
            buttonOngoing.Clicked += ClickedClose;

            stackMain.Children.Add(stack3);

            return stackMain;
        }

        /// <summary>
        /// Shortcut for an informational alert: localized title and OK text, a LightBlue card and a
        /// White button. numberToCall is passed through, so a non-empty number adds a call button
        /// in ShowCustomAlert.
        /// </summary>
        public static StackLayout ShowMessage(string message, System.EventHandler ClickedClose, bool checkForceTutorial = false, string numberToCall = "") {
            return ShowCustomAlert(Language.GetStringByKey("MEX_AlertTitle"), message, Language.GetStringByKey("MEX_AlertConfirmOK"), ClickedClose, Constants.LightBlue, Constants.White, numberToCall);
        }

        /// <summary>
        /// Scrollable variant for messages taller than the screen. It returns a white ScrollView
        /// without AbsoluteLayout bounds, so the caller decides where to place it. The nesting is:
        /// outer ScrollView, column stack, dimmed padded stack, inner ScrollView colored
        /// colorBackground, and finally the content stack with title, message and button.
        /// </summary>
        public static ScrollView ShowCustomAlertScroll(string title, string message, string titleButton, System.EventHandler Clicked, Color colorBackground, Color colorButton) {
            ScrollView sv = new ScrollView() {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Constants.White
            };

            var stackMain = new StackLayout() {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            sv.Content = stackMain;

            var stack3 = new StackLayout() {
                Padding = new Thickness(20, 20, 20, 20),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Constants.Black.MultiplyAlpha(0.9f),
                Spacing = 0
            };
            stackMain.Children.Add(stack3);

            // The inner ScrollView uses CenterAndExpand to center the colored card in the dimmed
            // area. The card scrolls on its own when its content is taller than the space it
            // receives.
            var sv2 = new ScrollView() {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = colorBackground,
            };
            stack3.Children.Add(sv2);

            // stack3 is reassigned here. The dimmed outer stack is already in the tree, and every
            // later Children.Add goes into this new inner stack, which becomes the content of the
            // inner ScrollView.
            stack3 = new StackLayout() {
                Padding = new Thickness(10, 10, 10, 10),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Spacing = 5
            };

            sv2.Content = stack3;

            // The title is upper-cased, so a null title throws NullReferenceException here.
            var monitoringLabelTitle = new Label() {
                Style = AppStyles.Label_White_BIG_Center_Bold,
                Text = title.ToUpper(),
            };

            stack3.Children.Add(monitoringLabelTitle);

            var separator = new BoxView() {
                HeightRequest = 10
            };

            stack3.Children.Add(separator);

            var monitoringLabelMessage = new Label() {
                Style = AppStyles.Label_White_MEDIUM_Center_Normal,
                FormattedText = Language.GetFormattedStringByString(message)
            };
            stack3.Children.Add(monitoringLabelMessage);

            separator = new BoxView() {
                HeightRequest = 10
            };

            stack3.Children.Add(separator);

            var buttonOngoing = new Button() {
                Style = AppStyles.Button_MEDIUM_Transparent_Gray,
                BackgroundColor = colorButton,
                Text = titleButton
            };
            stack3.Children.Add(buttonOngoing);
            buttonOngoing.Clicked += Clicked;

            return sv;
        }

        /// <summary>
        /// Main one- or two-button alert. If numberToCall is null or empty, it adds one button
        /// colored colorButton. Otherwise it adds a grid with a call button and the confirm button.
        /// In that branch colorButton is not used: the confirm button gets Constants.Blue and the
        /// White style variant.
        /// </summary>
        public static StackLayout ShowCustomAlert(string title, string message, string titleButton, System.EventHandler Clicked, Color colorBackground, Color colorButton, string numberToCall = "") {
            var stackMain = new StackLayout() {
                Padding = new Thickness(40, 0, 40, 0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Constants.Black.MultiplyAlpha(0.9f),
                Spacing = 0
            };

            AbsoluteLayout.SetLayoutBounds(stackMain, new Rectangle(0, 0, 1.0, 1.0));
            AbsoluteLayout.SetLayoutFlags(stackMain, AbsoluteLayoutFlags.SizeProportional);

            var stack3 = new StackLayout() {
                Padding = new Thickness(10, 10, 10, 10),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = colorBackground,
                Spacing = 5
            };

            var monitoringLabelTitle = new Label() {
                Style = AppStyles.Label_White_BIG_Center_Bold,
                Text = title.ToUpper(),
            };

            stack3.Children.Add(monitoringLabelTitle);

            var separator = new BoxView() {
                HeightRequest = 10
            };

            stack3.Children.Add(separator);

            var monitoringLabelMessage = new Label() {
                Style = AppStyles.Label_White_MEDIUM_Left_Normal,
                FormattedText = Language.GetFormattedStringByString(message)
            };
            stack3.Children.Add(monitoringLabelMessage);

            separator = new BoxView() {
                HeightRequest = 10
            };

            stack3.Children.Add(separator);
            if (!string.IsNullOrEmpty(numberToCall)) {
                // Two equal star columns split the row 1:1, with the call button in column 0 and
                // the confirm button in column 1.
                var grid = new Grid {
                    Padding = 0,
                    RowSpacing = 0,
                    Margin = 0,
                    BackgroundColor = Constants.Transparent,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });

                // The button text is the localized TXT_Call text, a space, then the number. For
                // example, numberToCall "5551234" shows that text followed by " 5551234".
                var buttonCall = new Button() {
                    Margin = new Thickness(10, 5, 10, 5),
                    Style = AppStyles.Button_MEDIUM_Transparent_Blue,
                    BackgroundColor = Constants.White,
                    Text = Language.GetStringByKey("TXT_Call") + " " + numberToCall,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // Device.OpenUri hands a tel: URI such as "tel:5551234" to the platform; the popup
                // stays open and Clicked is not raised. If the number does not form a valid URI,
                // the Uri constructor throws UriFormatException when the button is clicked, not
                // when the popup is built.
                buttonCall.Clicked += (o, e) => {
                    Device.OpenUri(new System.Uri($"tel:{numberToCall}"));
                };
                // Both buttons request a width of 100. With FillAndExpand in equal star columns,
                // each one still takes half of the row.
                buttonCall.WidthRequest = 100;
                grid.Children.Add(buttonCall, 0, 0);

                var buttonOngoing = new Button() {
                    Margin = new Thickness(10, 5, 10, 5),
                    Style = AppStyles.Button_MEDIUM_Transparent_White,
                    BackgroundColor = Constants.Blue,
                    Text = titleButton,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                buttonOngoing.Clicked += Clicked;
                buttonOngoing.WidthRequest = 100;
                grid.Children.Add(buttonOngoing, 1, 0);

                stack3.Children.Add(grid);
            }
            else {
                var buttonOngoing = new Button() {
                    Style = AppStyles.Button_MEDIUM_Transparent_Gray,
                    BackgroundColor = colorButton,
                    Text = titleButton
                };
                stack3.Children.Add(buttonOngoing);
                buttonOngoing.Clicked += Clicked;
            }

            stackMain.Children.Add(stack3);

            return stackMain;
        }

        /// <summary>
        /// Form popup for the additional fields of a service action. Each entry in item.Additional
        /// becomes a labeled Entry, Editor or Picker, chosen by its TypeInput. Input goes into the
        /// caller's infoValues list as the user types or selects, so the caller reads the collected
        /// values from that list when eHConfirm runs. A null item.Additional throws
        /// NullReferenceException in the foreach.
        /// </summary>
        public static StackLayout ShowAdditionalRequestService(MRequestServiceActionAvailable item, VoidEventHandler eHConfirm, VoidEventHandler eHCancel, List<KeyValue<string, string>> infoValues) {
            var stackMain = new StackLayout() {
                Padding = new Thickness(40, 0, 40, 0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Constants.Black.MultiplyAlpha(0.9f),
                Spacing = 0
            };
            AbsoluteLayout.SetLayoutBounds(stackMain, new Rectangle(0, 0, 1.0, 1.0));
            AbsoluteLayout.SetLayoutFlags(stackMain, AbsoluteLayoutFlags.SizeProportional);

            var stack3 = new StackLayout() {
                Padding = new Thickness(10, 10, 10, 10),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Constants.Blue,
                Spacing = 5
            };

            var monitoringLabelTitle = new Label() {
                Style = AppStyles.Label_White_BIG_Center_Bold,
                Margin = new Thickness(15, 15),
                FormattedText = Language.GetFormattedStringByKey("REQUESTSERVICE_ADDITIONAL_TITLE")
            };

            stack3.Children.Add(monitoringLabelTitle);
            // One tuple per field. It holds whichever control was created, leaves the other two
            // null, and carries the field definition, so the Confirm handler can re-check every
            // field in order.
            var mappingEntry = new List<(Entry, Editor, Picker, MRequestServiceActionAvailableAdditional)>();
            foreach (var aiItem in item.Additional) {
                var sl = new StackLayout() {
                    Margin = new Thickness(0, 20),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                // The label text is looked up under "RS_" plus the field key; for example, key
                // "PLATE" reads "RS_PLATE".
                var lbl = new Label() {
                    Margin = new Thickness(0, 0, 0, 5),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Style = AppStyles.Label_Gray_MEDIUM_Left,
                    TextColor = Color.White,
                    FormattedText = Language.GetFormattedStringByKey("RS_" + aiItem.Key),
                };

                sl.Children.Add(lbl);

                Entry entryMain = null;
                Editor editorMain = null;
                Picker picker = null;

                // TypeInput is compared with the enum member names as strings. A value that
                // matches none of TEXT, TEXTAREA or COMBO gets only the label. Its tuple then
                // holds three nulls, so Confirm skips it and it never enters infoValues.
                if (aiItem.TypeInput == MRequestServiceActionAvailableAdditional.Type.TEXT.ToString()) {
                    // A null MaxChar falls back to int.MaxValue, which in effect leaves the entry
                    // unlimited.
                    entryMain = new Entry() {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        MaxLength = aiItem.MaxChar ?? int.MaxValue,
                    };
                    // Validation runs on every keystroke. Clearing a mandatory entry turns it
                    // LightRed at once, and each accepted change replaces the field's value in
                    // infoValues.
                    entryMain.TextChanged += (se, e) => {
                        EntryChanged(infoValues, se, aiItem);
                    };
                    sl.Children.Add(entryMain);
                }
                else if (aiItem.TypeInput == MRequestServiceActionAvailableAdditional.Type.TEXTAREA.ToString()) {
                    // Multi-line field. Unlike the Entry, it takes no MaxLength from MaxChar.
                    editorMain = new Editor() {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                    };
                    editorMain.TextChanged += (se, e) => {
                        EntryChanged(infoValues, se, aiItem);
                    };
                    // With AutoSize set to TextChanges, the editor grows with its text, starting
                    // from the 80-unit HeightRequest.
                    editorMain.AutoSize = EditorAutoSizeOption.TextChanges;
                    editorMain.HeightRequest = 80;
                    editorMain.BackgroundColor = Color.WhiteSmoke;
                    sl.Children.Add(editorMain);
                }
                else if (aiItem.TypeInput == MRequestServiceActionAvailableAdditional.Type.COMBO.ToString()) {
                    // ItemDisplayBinding "Name" shows each item's Name property. PickerChanged
                    // reads the selected item as KeyValue<int?, string>; an item of any other type
                    // counts as no selection.
                    picker = new Picker() {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        ItemDisplayBinding = new Binding("Name"),
                    };
                    picker.SelectedIndexChanged += (se, e) => {
                        PickerChanged(infoValues, se, aiItem);
                    };
                    // Until the user picks an item, this form adds no value for the field to
                    // infoValues.
                    picker.ItemsSource = aiItem.KeyComboValues;
                    sl.Children.Add(picker);
                }

                // The tuple is added even when no control was created (see the TypeInput check),
                // so the order in mappingEntry matches item.Additional.
                mappingEntry.Add((entryMain, editorMain, picker, aiItem));

                stack3.Children.Add(sl);
            }

            // Two equal star columns, with Confirm in column 0 and Cancel in column 1.
            var grid = new Grid {
                Padding = 0,
                RowSpacing = 0,
                Margin = 0,
                BackgroundColor = Constants.Transparent,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.5, GridUnitType.Star) });

            // FontSize is set locally from Constants.Medium cast to double, so it overrides the
            // style's font size.
            var ConfirmButton = new Button {
                Style = AppStyles.Button_BIG_LightBlue_White,
                FontSize = (double)Constants.Medium,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = Language.GetStringByKey("BTN_Confirm"),
                Margin = new Thickness(5, 20, 5, 10),
                BorderColor = Constants.LightBlue,
                BorderWidth = 1
            };
            // Every field is checked so that each failing one is highlighted. eHConfirm runs only
            // when no field fails.
            ConfirmButton.Clicked += (se, e) => {
                // confirm starts true and is only ever cleared. The loop therefore continues after
                // a failure, and every field is still checked and highlighted.
                bool confirm = true;
                foreach (var (aiEntry, aiEditor, aiPicker, aiItem2) in mappingEntry) {
                    if (aiEntry != null) {
                        // EntryChanged already takes MandatoryField into account, so any false
                        // from it blocks confirmation.
                        if (!EntryChanged(infoValues, aiEntry, aiItem2)) {
                            confirm = false;
                        }
                    }
                    if (aiEditor != null) {
                        if (!EntryChanged(infoValues, aiEditor, aiItem2)) {
                            confirm = false;
                        }
                    }
                    if (aiPicker != null) {
                        // For pickers, a failed check blocks confirmation only on mandatory
                        // fields. PickerChanged still colors an optional picker with no selection
                        // LightRed, but Confirm goes through.
                        if (!PickerChanged(infoValues, aiPicker, aiItem2) && aiItem2.MandatoryField) {
                            confirm = false;
                        }
                    }
                }
                if (confirm) {
                    eHConfirm();
                }
            };
            grid.Children.Add(ConfirmButton, 0, 0);

            var CancelButton = new Button {
                Style = AppStyles.Button_BIG_Transparent_LightBlue,
                FontSize = (double)Constants.Medium,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = Language.GetStringByKey("BTN_Cancel"),
                Margin = new Thickness(5, 20, 5, 10),
                BorderColor = Constants.LightBlue,
                BorderWidth = 1
            };
            // Cancel calls eHCancel without touching infoValues, so the values entered so far stay
            // in the caller's list.
            CancelButton.Clicked += (sender, e) => {
                eHCancel();
            };
            grid.Children.Add(CancelButton, 1, 0);

            stack3.Children.Add(grid);

            stackMain.Children.Add(stack3);

            return stackMain;
        }
        /// <summary>
        /// Validates and stores a text field's value. If an Entry or Editor is mandatory and empty,
        /// it colors the control LightRed and returns false without changing infoValues. Otherwise
        /// it replaces any item with the field's key by one item holding the current text, which
        /// may be empty for an optional field, and returns true.
        /// </summary>
        static bool EntryChanged(List<KeyValue<string, string>> infoValues, object se, MRequestServiceActionAvailableAdditional aiItem) {
            string result = string.Empty;
            if (se is Entry entry) {

                if (aiItem.MandatoryField && string.IsNullOrEmpty(entry.Text)) {
                    entry.BackgroundColor = Constants.LightRed;
                    return false;
                }
                result = entry.Text;
            }
            else if (se is Editor editor) {

                if (aiItem.MandatoryField && string.IsNullOrEmpty(editor.Text)) {
                    editor.BackgroundColor = Constants.LightRed;
                    return false;
                }
                result = editor.Text;
            }

            // Reached with non-empty text, or with an optional field whatever its text. The only
            // false from this point is a mandatory field when se is neither an Entry nor an
            // Editor, because result then stays empty.
            if (!string.IsNullOrEmpty(result) || !aiItem.MandatoryField) {
                // Removing before adding keeps one item per key in infoValues. Repeated keystrokes
                // overwrite rather than pile up: typing "A" then "AB" leaves a single item with
                // Name "AB".
                infoValues.RemoveAll(x => x.ID == aiItem.Key);
                infoValues.Add(new KeyValue<string, string>() { ID = aiItem.Key, Name = result });
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stores the selected combo value under the field key and returns true. With no selection
        /// (index -1) or a selected item that is not KeyValue&lt;int?, string&gt;, it colors the
        /// picker LightRed and returns false, and any item stored earlier for that key stays in the
        /// list. If se is not a Picker, it returns false without coloring anything.
        /// </summary>
        static bool PickerChanged(List<KeyValue<string, string>> infoValues, object se, MRequestServiceActionAvailableAdditional aiItem) {
            if (se is Picker picker) {
                if (picker.SelectedIndex >= 0) {
                    var item = picker.SelectedItem as KeyValue<int?, string>;
                    if (item != null) {
                        infoValues.RemoveAll(x => x.ID == aiItem.Key);
                        // The numeric ID is preferred and the Name is the fallback. An item {ID 3,
                        // Name "Car"} stores "3"; {ID null, Name "Other"} stores "Other".
                        string comboValue = item.ID.HasValue ? item.ID.Value.ToString() : item.Name;
                        infoValues.Add(new KeyValue<string, string>() { ID = aiItem.Key, Name = comboValue });
                        return true;
                    }
                }
                picker.BackgroundColor = Constants.LightRed;
                return false;
            }
            return false;
        }

        /// <summary>
        /// Short form: upper-cased localized MEX_AlertTitle, a LightBlue card, a White OK button, a
        /// Blue cancel button and the default OK text.
        /// </summary>
        public static StackLayout ShowCustomAlertConfirmCancel(string message, System.EventHandler Clicked, System.EventHandler CancelClicked) {
            return ShowCustomAlertConfirmCancel(Language.GetStringByKey("MEX_AlertTitle").ToUpper(), message, Clicked, CancelClicked, Constants.LightBlue, Constants.White, Constants.Blue);
        }

        /// <summary>
        /// Two-button confirm/cancel card. Unlike ShowCustomAlert, the title is shown exactly as
        /// given and not upper-cased, which is why the short overload upper-cases it first. A
        /// non-empty showLetter adds a large centered line under the message. Clicked is wired to
        /// the left button and CancelClicked to the right one, and neither closes the popup.
        /// </summary>
        public static StackLayout ShowCustomAlertConfirmCancel(string title, string message, System.EventHandler Clicked, System.EventHandler CancelClicked, Color colorBackground, Color colorButtonOK, Color colorButtonCancel, string showLetter = "", string okButton = "") {
            var stackMain = new StackLayout() {
                Padding = new Thickness(40, 0, 40, 0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Constants.Black.MultiplyAlpha(0.9f),
                Spacing = 0
            };

            AbsoluteLayout.SetLayoutBounds(stackMain, new Rectangle(0, 0, 1.0, 1.0));
            AbsoluteLayout.SetLayoutFlags(stackMain, AbsoluteLayoutFlags.SizeProportional);

            var stack3 = new StackLayout() {
                Padding = new Thickness(10, 10, 10, 10),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = colorBackground,
                Spacing = 5
            };

            var monitoringLabelTitle = new Label() {
                Style = AppStyles.Label_White_BIG_Center_Bold,
                Text = title,
            };

            stack3.Children.Add(monitoringLabelTitle);

            var separator = new BoxView() {
                HeightRequest = 10
            };

            stack3.Children.Add(separator);

            var monitoringLabelMessage = new Label() {
                Style = AppStyles.Label_White_MEDIUM_Left_Normal,
                FormattedText = Language.GetFormattedStringByString(message)
            };
            stack3.Children.Add(monitoringLabelMessage);

            if (!string.IsNullOrEmpty(showLetter)) {
                // The message variable is reused for this extra label. The message label is
                // already in the tree, so both are shown.
                monitoringLabelMessage = new Label() {
                    Style = AppStyles.Label_White_BIG_Center_Bold,
                    Margin = new Thickness(15, 15),
                    Text = showLetter,
                };

                stack3.Children.Add(monitoringLabelMessage);
            }

            separator = new BoxView() {
                HeightRequest = 10
            };

            stack3.Children.Add(separator);

            var grid = new Grid {
                Padding = 0,
                RowSpacing = 0,
                Margin = 0,
                BackgroundColor = Constants.Transparent,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });

            var buttonOngoing = new Button() {
                Margin = new Thickness(10, 5, 10, 5),
                Style = AppStyles.Button_MEDIUM_Transparent_Blue,
                BackgroundColor = colorButtonOK,
                Text = string.IsNullOrEmpty(okButton) ? Language.GetStringByKey("MEX_AlertConfirmOK") : okButton,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            buttonOngoing.Clicked += Clicked;
            buttonOngoing.WidthRequest = 100;
            grid.Children.Add(buttonOngoing, 0, 0);

            var buttonConcluded = new Button() {
                Margin = new Thickness(10, 5, 10, 5),
                Style = AppStyles.Button_MEDIUM_Transparent_White,
                BackgroundColor = colorButtonCancel,
                Text = Language.GetStringWithCharByString("MEX_AlertConfirmCancel"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            buttonConcluded.Clicked += CancelClicked;
            buttonConcluded.WidthRequest = 100;
            grid.Children.Add(buttonConcluded, 1, 0);

            stack3.Children.Add(grid);

            stackMain.Children.Add(stack3);

            return stackMain;
        }

    }
}

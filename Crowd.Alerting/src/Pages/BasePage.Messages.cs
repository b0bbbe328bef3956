/*
 * Shows the page's pop-up messages by replacing the content of the shared MessageBoxContentView
 * overlay and making it visible. The short entry points fill in localized titles, button texts and
 * colours, then hand off to the full builders. Those builders stack a dimmed backdrop, a coloured
 * card, a title, the message and one or two buttons. Because each message-box method writes the
 * same overlay, a new message replaces whatever was shown before, and dismissal happens by setting
 * IsVisible to false in a click handler or through HideCustomAlert. Most entry methods hide the
 * loader first, but the confirm/cancel, address and builder methods leave it alone. A separate
 * pair of methods shows or hides a red no-position text in lblCurrentAddress instead of using the
 * overlay.
 */
using System;
using System.Collections.Generic;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Pages.Popup;
using Crowd.Alerting.Services;
using Crowd.Alerting.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Crowd.Alerting.Pages
{
    public partial class BasePage<T> : MainBaseContentPage where T : BaseViewModel, new()
    {
        #region Methods
        /// <summary>
        /// Shows a one-button alert with the localized standard title and OK text. Its OK handler
        /// only sets the overlay invisible, so tapping OK dismisses the message. A non-empty
        /// numberToCall is passed through and adds a call button next to OK.
        /// </summary>
        public void ShowMessage(string message, bool checkForceTutorial = false, string numberToCall = "")
        {
            HideLoader();

            ShowCustomAlert(Language.GetStringByKey("MEX_AlertTitle"), message, Language.GetStringByKey("MEX_AlertConfirmOK"), (senderr, ee) =>
            {
                MessageBoxContentView.IsVisible = false;
            }, Constants.LightBlue, Constants.White,numberToCall);
        }

        /// <summary>
        /// Puts a PopupRequestInCity view in the overlay instead of a built alert. The callback
        /// handed to it hides the overlay, so that view decides when it is dismissed.
        /// </summary>
        public void ShowPopupRequestInCity(string message)
        {
            HideLoader();

            MessageBoxContentView.IsVisible = true;
            MessageBoxContentView.Content = new PopupRequestInCity(message, () =>
            {
                MessageBoxContentView.IsVisible = false;
            });
        }

        public void ShowPopupGetSomePoints(string notificationText)
        {
            HideLoader();

            MessageBoxContentView.IsVisible = true;

            // The plain notification text becomes a single-span FormattedString, because
            // PopupGamingInfo is given formatted text here.
            var formattedString = new FormattedString();
            formattedString.Spans.Add(new Span { Text = notificationText });

            // The first button opens the profile through App.DoProfile(true) without hiding the
            // overlay. The second button only hides the overlay.
            MessageBoxContentView.Content = new PopupGamingInfo(formattedString, null
                , new ButtonConfig()
                {
                    IsVisible = true,
                    Text = Language.GetStringByKey("VIEW_POINTS"),
                    BtnAction = () =>
                    {
                        App.DoProfile(true);
                    }
                },
                new ButtonConfig()
                {
                    IsVisible = true,
                    Text = Language.GetStringByKey("BTN_CLOSE"),
                    BtnAction = () =>
                    {
                        MessageBoxContentView.IsVisible = false;
                    }
                });
        }

        /// <summary>
        /// Writes the message in red into lblCurrentAddress rather than into the overlay. The
        /// string is assigned to FormattedText through its implicit conversion to a one-span
        /// FormattedString.
        /// </summary>
        public void ShowGenericNoPosition(string message)
        {
            HideLoader();

            lblCurrentAddress.TextColor = Color.Red;

            lblCurrentAddress.FormattedText = message; 

            lblCurrentAddress.IsVisible = true;
        }

        public void HideNoPositionMessage()
        {
            // Marshals the change to the main thread, so callers running on a background thread
            // can hide the label.
            Device.BeginInvokeOnMainThread(() => { lblCurrentAddress.IsVisible = false; });
        }

        /// <summary>
        /// Works like ShowMessage but goes through ShowCustomAlertScroll, and it offers no
        /// call-button option.
        /// </summary>
        public void ShowMessageScroll(string message)
        {
            HideLoader();

            ShowCustomAlertScroll(Language.GetStringByKey("MEX_AlertTitle"), message, Language.GetStringByKey("MEX_AlertConfirmOK"), (senderr, ee) =>
            {
                MessageBoxContentView.IsVisible = false;
            }, Constants.LightBlue, Constants.White);
        }

        public void ShowOffline()
        {
            HideLoader();
            // Uses the light red card and an offline-specific confirm text. The OK handler is
            // empty, so tapping it leaves the overlay visible until another method hides or
            // replaces it.
            ShowCustomAlert(Language.GetStringByKey("MEX_AlertTitle"), Language.GetStringByKey("MEX_AlertOffline"), Language.GetStringByKey("MEX_AlertConfirmOKOffline"), (senderr, ee) =>
            {
            }, Constants.LightRed, Constants.White,"");
        }

        /// <summary>
        /// Builds the one-button alert: a full-size black backdrop at 90% opacity with 40 units of
        /// side padding holds a vertically centred card in colorBackground. The caller's Clicked is
        /// the only handler on OK, so that handler must hide the overlay if the alert should close.
        /// The title must not be null, because it is upper-cased.
        /// </summary>
        public void ShowCustomAlert(string title, string message, string titleButton, EventHandler Clicked, Color colorBackground, Color colorButton,string numberToCall="")
        {
            //Reusable view for showing a message box
            MessageBoxContentView.IsVisible = true;

            StackLayout containerBG = new StackLayout
            {
                Padding = new Thickness(40, 0, 40, 0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Constants.Black.MultiplyAlpha(0.9),
                Spacing = 0
            };
            // When the backdrop sits in an AbsoluteLayout, it is placed at 0,0 with width and
            // height 1 read as proportions, so it covers the whole parent.
            AbsoluteLayout.SetLayoutBounds(containerBG, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(containerBG, AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.HeightProportional);

            StackLayout container = new StackLayout
            {
                Padding = new Thickness(10, 10, 10, 10),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = colorBackground,
                Spacing = 5,
            };


            //Title
            Label thirdLabel = new Label
            {
                Style = AppStyles.Label_White_BIG_Center_Bold,
                Text = title.ToUpper()
            };
            container.Children.Add(thirdLabel);

            // A 10-unit BoxView spaces the title from the message, on top of the stack's own
            // spacing of 5.
            var boxView = new BoxView()
            {
                HeightRequest = 10,
            };
            container.Children.Add(boxView);


            //Message
            Label secondLabel = new Label
            {
                Style = AppStyles.Label_White_MEDIUM_Left_Normal,
                FormattedText = Language.GetFormattedStringByString(message, false),
            };
            container.Children.Add(secondLabel);

            boxView = new BoxView()
            {
                HeightRequest = 10,
            };
            container.Children.Add(boxView);
            
            // With a number, OK and a call button share a two-column row. Without one, a single OK
            // button is added and takes colorButton as its background.
            if (!String.IsNullOrEmpty(numberToCall))
            {
                Grid btnGrid = new Grid()
                {
                    Padding = 0,
                    RowSpacing = 0,
                    Margin = 0,
                    BackgroundColor = Constants.Transparent,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowDefinitions = {
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    ColumnDefinitions = { new ColumnDefinition {
                        // Two columns of 0.5 star each split the row equally; for example, a
                        // 300-unit-wide row gives each button 150 units before its margins.
                        Width = new GridLength(.5, GridUnitType.Star) } ,
                        new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) }
                    }
                };

                //BTN CALL
                Button btn__call_number = new Button()
                {
                    Margin = new Thickness(10, 5, 10, 5),
                    Style = AppStyles.Button_MEDIUM_Transparent_Blue,
                    BackgroundColor = Constants.White,
                    Text = Language.GetStringByKey("TXT_Call")+" "+numberToCall,
                    HorizontalOptions =   LayoutOptions.FillAndExpand,
                    WidthRequest = 100
                };
                // The button label is the localized call text, a space and the number. Tapping it
                // opens a tel: URI built from the same number, which the platform handles as a
                // phone call request.
                btn__call_number.Clicked += (o, e) =>
                {
                    Device.OpenUri(new Uri(String.Format("tel:{0}", numberToCall)));
                };
                btnGrid.Children.Add(btn__call_number, 0, 0);


                //BTN OK
                Button btn__ok = new Button()
                {
                    Margin = new Thickness(10, 5, 10, 5),
                    Style = AppStyles.Button_MEDIUM_Transparent_White,
                    BackgroundColor = Constants.Blue,
                    Text = titleButton,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 100
                };
                // In this branch Clicked goes on the OK button in the right-hand column, and that
                // button's background is the fixed Constants.Blue rather than colorButton.
                btn__ok.Clicked += Clicked;
                btnGrid.Children.Add(btn__ok, 1, 0);

                container.Children.Add(btnGrid);
            }
            else
            {
                //BTN OK
                Button btn__ok = new Button()
                {
                    Style = AppStyles.Button_MEDIUM_Transparent_Gray,
                    BackgroundColor = colorButton,
                    Text = titleButton
                };
                container.Children.Add(btn__ok);

                btn__ok.Clicked += Clicked;
            }
            

            // Content is assigned only after the whole tree is built, which swaps the finished
            // alert in and replaces any previous one.
            containerBG.Children.Add(container);
            MessageBoxContentView.Content = containerBG;
            
        }

        public void ShowCustomAlertConfirmCancel(string message, EventHandler Clicked)
        {
            // The full overload shows the title exactly as given, so this wrapper upper-cases the
            // localized title itself to match the other alerts.
            ShowCustomAlertConfirmCancel(Language.GetStringByKey("MEX_AlertTitle").ToUpper(), message, Clicked, Constants.LightBlue, Constants.White, Constants.Blue);
        }

        public void ShowCustomAlertAddressSelectionConfirmCancel(List<string> Addresses, string message, EventHandler Clicked)
        {
            // No upper-casing is needed here, because the full address overload upper-cases the
            // title itself.
            ShowCustomAlertAddressSelectionConfirmCancel(Addresses, Language.GetStringByKey("MEX_AlertTitle"), message, Clicked, Constants.LightBlue, Constants.White, Constants.Blue);
        }

        /// <summary>
        /// Builds an OK/Cancel alert with an address picker between the message and the buttons. OK
        /// runs the caller's Clicked, and Cancel calls HideCustomAlert.
        /// </summary>
        public void ShowCustomAlertAddressSelectionConfirmCancel(List<string> Addresses, string title, string message, EventHandler Clicked, Color colorBackground, Color colorButtonOK, Color colorButtonCancel)
        {
            //Reusable view for showing a message box with an address selection
            MessageBoxContentView.IsVisible = true;

            StackLayout containerBG = new StackLayout
            {
                Padding = new Thickness(40, 0, 40, 0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Constants.Black.MultiplyAlpha(0.9),
                Spacing = 0
            };
            AbsoluteLayout.SetLayoutBounds(containerBG, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(containerBG, AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.HeightProportional);

            StackLayout container = new StackLayout
            {
                Padding = new Thickness(10, 10, 10, 10),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = colorBackground,
                Spacing = 5
            };

            //Title
            Label thirdLabel = new Label
            {
                Style = AppStyles.Label_White_BIG_Center_Bold,
                Text = title.ToUpper()
            };
            container.Children.Add(thirdLabel);

            var boxView = new BoxView()
            {
                HeightRequest = 10,
            };
            container.Children.Add(boxView);


            //Message
            Label secondLabel = new Label
            {
                Style = AppStyles.Label_White_MEDIUM_Left_Normal,
                FormattedText = Language.GetFormattedStringByString(message, false),
            };
            container.Children.Add(secondLabel);

            boxView = new BoxView()
            {
                HeightRequest = 10,
            };
            container.Children.Add(boxView);


            // A null list is replaced by an empty one so the picker gets a non-null ItemsSource.
            // Reassigning the parameter does not change the caller's variable.
            if (Addresses == null)
            {
                Addresses = new List<string>();
            }


            // The picker is stored in the pkAddresses field rather than in a local, so other
            // members of the page can reach the list the user is choosing from. Each call replaces
            // the previous picker.
            pkAddresses = new Picker();
            pkAddresses.ItemsSource = Addresses;
            pkAddresses.HorizontalOptions = LayoutOptions.FillAndExpand;
            // ItemsSource is set before SelectedIndex so that index 0 refers to the first address.
            // That address is preselected whenever the list is not empty.
            pkAddresses.SelectedIndex = 0;

            container.Children.Add(pkAddresses);

            boxView = new BoxView()
            {
                HeightRequest = 10,
            };
            container.Children.Add(boxView);

            Grid btnGrid = new Grid()
            {
                Padding = 0,
                RowSpacing = 0,
                Margin = 0,
                BackgroundColor = Constants.Transparent,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions = { new ColumnDefinition {
                        // Two equal columns again, with OK on the left and Cancel on the right.
                        Width = new GridLength(.5, GridUnitType.Star) } ,
                        new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) }
                }
            };

            //BTN OK
            Button btn__ok = new Button()
            {
                Margin = new Thickness(10, 5, 10, 5),
                Style = AppStyles.Button_MEDIUM_Transparent_Blue,
                BackgroundColor = colorButtonOK,
                Text = Language.GetStringByKey("MEX_AlertConfirmOK"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 100
            };
            // OK only runs the caller's handler, so closing the overlay after a confirmation is
            // left to that handler.
            btn__ok.Clicked += Clicked;

            btnGrid.Children.Add(btn__ok, 0, 0);

            //BTN CANCEL
            Button btn__cancel = new Button()
            {
                Margin = new Thickness(10, 5, 10, 5),
                Style = AppStyles.Button_MEDIUM_Transparent_White,
                BackgroundColor = colorButtonCancel,
                Text = Language.GetStringWithCharByString("MEX_AlertConfirmCancel"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 100
            };
            // Cancel needs no caller code, because it calls HideCustomAlert directly.
            btn__cancel.Clicked += (senderr, ee) =>
            {
                HideCustomAlert();
            };
            btnGrid.Children.Add(btn__cancel, 1, 0);
            container.Children.Add(btnGrid);

            containerBG.Children.Add(container);
            MessageBoxContentView.Content = containerBG;

        }


        /// <summary>
        /// Builds a two-button confirm alert like the address variant but without a picker. The
        /// title is shown exactly as passed. A non-empty showLetter adds an extra line under the
        /// message, and a non-empty okButton replaces the localized OK text.
        /// </summary>
        public void ShowCustomAlertConfirmCancel(string title, string message, EventHandler Clicked, Color colorBackground, Color colorButtonOK, Color colorButtonCancel, string showLetter = "", string okButton = "")
        {
            //Reusable view for showing a message box of type confirm or cancel
            MessageBoxContentView.IsVisible = true;

            StackLayout containerBG = new StackLayout
            {
                Padding = new Thickness(40, 0, 40, 0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Constants.Black.MultiplyAlpha(0.9),
                Spacing = 0
            };
            AbsoluteLayout.SetLayoutBounds(containerBG, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(containerBG, AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.HeightProportional);

            StackLayout container = new StackLayout
            {
                Padding = new Thickness(10, 10, 10, 10),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = colorBackground,
                Spacing = 5,

            };

            //Title
            Label thirdLabel = new Label
            {
                Style = AppStyles.Label_White_BIG_Center_Bold,
                Text = title
            };
            container.Children.Add(thirdLabel);

            var boxView = new BoxView()
            {
                HeightRequest = 10,
            };
            container.Children.Add(boxView);


            //Message
            Label secondLabel = new Label
            {
                Style = AppStyles.Label_White_MEDIUM_Left_Normal,
                FormattedText = Language.GetFormattedStringByString(message, false),
            };
            container.Children.Add(secondLabel);

            // The extra line is a larger, centred label with 15-unit margins. The secondLabel
            // variable is reused for it, while the message label already added stays in the stack.
            if (!String.IsNullOrEmpty(showLetter))
            {
                secondLabel = new Label
                {
                    Style = AppStyles.Label_White_BIG_Center_Bold,
                    Margin = new Thickness(15,15),
                    Text = showLetter,
                };
                container.Children.Add(secondLabel);
            }

            boxView = new BoxView()
            {
                HeightRequest = 10
            };
            container.Children.Add(boxView);


            Grid btnGrid = new Grid()
            {
                Padding = 0,
                RowSpacing = 0,
                Margin = 0,
                BackgroundColor = Constants.Transparent,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions = { new ColumnDefinition {
                        Width = new GridLength(.5, GridUnitType.Star) } ,
                        new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) }
                }
            };

            //BTN OK
            Button btn__ok = new Button()
            {
                Margin = new Thickness(10, 5, 10, 5),
                Style = AppStyles.Button_MEDIUM_Transparent_Blue,
                BackgroundColor = colorButtonOK,
                Text = string.IsNullOrEmpty(okButton)?Language.GetStringByKey("MEX_AlertConfirmOK"):okButton,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 100
            };
            // For example, okButton "Send" labels the left button "Send", while a null or empty
            // okButton falls back to the MEX_AlertConfirmOK text. Either way, only Clicked is
            // attached to that button.
            btn__ok.Clicked += Clicked;

            btnGrid.Children.Add(btn__ok, 0, 0);

            //BTN CANCEL
            Button btn__cancel = new Button()
            {
                Margin = new Thickness(10, 5, 10, 5),
                Style = AppStyles.Button_MEDIUM_Transparent_White,
                BackgroundColor = colorButtonCancel,
                Text = Language.GetStringWithCharByString("MEX_AlertConfirmCancel"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 100
            };
            // As in the address variant, Cancel hides the alert through HideCustomAlert without
            // involving the caller.
            btn__cancel.Clicked += (senderr, ee) =>
            {
                HideCustomAlert();
            };
            btnGrid.Children.Add(btn__cancel, 1, 0);
            container.Children.Add(btnGrid);

            containerBG.Children.Add(container);
            // As in the other builders, Content is assigned last, so the complete alert replaces
            // the overlay's previous content in one step.
            MessageBoxContentView.Content = containerBG;

        }
        #endregion Methods
    }
}

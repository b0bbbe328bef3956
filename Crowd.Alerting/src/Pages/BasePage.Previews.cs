/*
 * Builds modal popups over the page by filling the shared MessageBoxContentView overlay with newly
 * built Xamarin.Forms layouts: a scrolling text alert, a one-image or two-image preview, a
 * certified user's last position with a call button, a no-coverage notice, and a point-of-interest
 * card with a directions button. Most Show methods first make the overlay visible, then build a
 * dimmed container holding a coloured inner panel, and finally replace the overlay's Content, so
 * each call replaces any popup already shown. The text and image popups rely on a close handler
 * passed in by the caller. The user and POI cards close themselves by hiding the overlay and
 * clearing its content. Image arguments ending in .jpg or .png are loaded from the REST address,
 * and any other string is decoded as base64.
 */
using System;
using System.IO;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Pages.Monitoring;
using Crowd.Alerting.Services;
using Plugin.ExternalMaps;
using Plugin.ExternalMaps.Abstractions;
using Xamarin.Forms;

using static Crowd.Alerting.Helpers.AppStyles;

namespace Crowd.Alerting.Pages
{
    /// <summary>
    /// La base page è estesa da tutte le content page dell'app, mi permette di avere una 
    /// risorsa generale a livello di applicazione dove mettere i componenti quali popup.
    /// </summary>
    public partial class BasePage<T> : MainBaseContentPage where T : ViewModels.BaseViewModel, new()
    {
        /// <summary>
        /// mostro un alert da un titolo e un messaggio
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="titleButton"></param>
        /// <param name="Clicked"></param>
        /// <param name="colorBackground"></param>
        /// <param name="colorButton"></param>
        public void ShowCustomAlertScroll(String title, String message, String titleButton, EventHandler Clicked, Color colorBackground, Color colorButton)
        {
            // The overlay becomes visible before its new content is built; the content is swapped
            // in at the end of the method.
            MessageBoxContentView.IsVisible = true;

            // The outer scroll view fills the overlay, so a message taller than the screen can
            // still be scrolled.
            var container = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Constants.White
            };

            // A vertical stack with zero spacing holds the panel; StartAndExpand pins it to the
            // top of the scroll area.
            var container0 = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.StartAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 0 };
            container.Content = container0;


            // The dark panel is black at 0.9 alpha, drawn over the white scroll view, with 20
            // units of padding on every side.
            var skin = new StackLayout
            {
                Padding = new Thickness(20, 20, 20, 20),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Constants.Black.MultiplyAlpha(0.9f),
                Spacing = 0
            };
            container0.Children.Add(skin);

            // container per lo scorrimento
            var containerScroll = new ScrollView { VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand, BackgroundColor = colorBackground };
            // A nested scroll view inside the panel carries the caller's background colour and
            // centres the message box.
            skin.Children.Add(containerScroll);


            var skinMessageBox = new StackLayout
            {
                Padding = new Thickness(10, 10, 10, 10),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Spacing = 5
            };
            containerScroll.Content = skinMessageBox;

            // The title is upper-cased with ToUpper, so a null title throws a
            // NullReferenceException here.
            Label header = new Label { Style = Crowd.Alerting.Helpers.AppStyles.Label_White_BIG_Center_Bold, Text = title.ToUpper() };
            skinMessageBox.Children.Add(header);
            // Empty BoxViews 10 units high act as vertical spacers between the title, the message
            // and the button.
            skinMessageBox.Children.Add(new BoxView { HeightRequest = 10 });
            // The message is set through FormattedText built by the language helper, not as plain
            // Text.
            Label element = new Label { Style = AppStyles.Label_White_MEDIUM_Center_Normal, FormattedText = Language.GetFormattedStringByString(message, false) };
            skinMessageBox.Children.Add(element);
            skinMessageBox.Children.Add(new BoxView { HeightRequest = 10 });
            var btClose2 = new Button { Style = AppStyles.Button_MEDIUM_Transparent_Gray, BackgroundColor = colorButton, Text = titleButton };
            skinMessageBox.Children.Add(btClose2);

            // Only the caller's handler is attached, and this method never hides the overlay, so
            // the handler must dismiss the popup itself.
            btClose2.Clicked += Clicked;

            // Assigning Content last swaps in the whole tree in one step and replaces any earlier
            // popup.
            MessageBoxContentView.Content = container;
        }


        /// <summary>
        /// Shows a single image above a caller-styled button; the image comes either from the
        /// server or from base64 data, depending on the string's ending.
        /// </summary>
        public void ShowPreviewImage(String selectedFoto, String titleButton, EventHandler Clicked, Color colorBackground, Color colorButton)
        {
            MessageBoxContentView.IsVisible = true;

            var container = new StackLayout
            {
                Padding = new Thickness(40, 0, 40, 0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Constants.Black.MultiplyAlpha(0.9f),
                Spacing = 0
            };
            // Bounds of (0,0,1,1) with SizeProportional give absolute position 0,0 and a width and
            // height of 100% of an AbsoluteLayout parent.
            AbsoluteLayout.SetLayoutBounds(container, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(container, AbsoluteLayoutFlags.SizeProportional);


            var skin = new StackLayout
            {
                Padding = new Thickness(5, 5, 5, 5),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = colorBackground,
                Spacing = 5



            };
            // The height request is the screen height minus 150, which leaves room for the button
            // and padding; on a screen 800 units high the request is 650.
            var selfieImage = new Crowd.Alerting.Controls.ImageButton
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = App.ScreenHeight - 150,
                WidthRequest = App.ScreenWidth
            };
            // image
            if (selectedFoto.ToLower().EndsWith(".jpg") || selectedFoto.ToLower().EndsWith(".png"))
            {
                // The extension check is case-insensitive because of ToLower, so "A.JPG" also
                // matches; the name fills the {0} placeholder of Constants.RestUrl.
                selfieImage.Source = ImageSource.FromUri(new Uri(string.Format(Constants.RestUrl, selectedFoto)));
            }
            else
            {
                // Any other string is treated as base64, and an invalid one throws a
                // FormatException here.
                byte[] ImageFotoBase64 = Convert.FromBase64String(selectedFoto);

                // The factory returns a new MemoryStream over the same decoded bytes each time it
                // is invoked, so the source never hands out a stream that has already been read.
                selfieImage.Source = ImageSource.FromStream(() => { return new MemoryStream(ImageFotoBase64); });
            }



            skin.Children.Add(selfieImage);

            var btClose2 = new Button
            {
                Style = AppStyles.Button_MEDIUM_Transparent_White,
                BackgroundColor = colorButton,
                Text = titleButton
            };

            skin.Children.Add(btClose2);
            container.Children.Add(skin);

            // As in the other popups, the caller's handler is the only close logic.
            btClose2.Clicked += Clicked;

            MessageBoxContentView.Content = container;
        }

        /// <summary>
        /// Works like ShowPreviewImage but stacks two fixed-size images, the car photo and then the
        /// plate photo, each resolved by the same URL-or-base64 rule.
        /// </summary>
        public void ShowVehiclePreviewImage(String carFoto, String carplateFoto, String titleButton, EventHandler Clicked, Color colorBackground, Color colorButton)
        {
            MessageBoxContentView.IsVisible = true;

            var container = new StackLayout
            {
                Padding = new Thickness(40, 0, 40, 0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Constants.Black.MultiplyAlpha(0.9f),
                Spacing = 0
            };
            AbsoluteLayout.SetLayoutBounds(container, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(container, AbsoluteLayoutFlags.SizeProportional);



            var skin = new StackLayout
            {
                Padding = new Thickness(10, 10, 10, 10),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = colorBackground, 
                Spacing = 5
            };
            // Both images use a fixed 220 by 220 size with a 5-unit vertical margin, so they fit
            // one above the other with the button.
            var selfieImage = new Crowd.Alerting.Controls.ImageButton
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 5, 0, 5),
                HeightRequest = 220,
                WidthRequest = 220
            };
            // image
            if (carFoto.ToLower().EndsWith(".jpg") || carFoto.ToLower().EndsWith(".png"))
            {
                selfieImage.Source = ImageSource.FromUri(new Uri(string.Format(Constants.RestUrl, carFoto)));
            }
            else
            {
                // A car photo that is not a .jpg or .png name must be valid base64, or a
                // FormatException is thrown here.
                byte[] ImageFotoBase64 = Convert.FromBase64String(carFoto);

                selfieImage.Source = ImageSource.FromStream(() => { return new MemoryStream(ImageFotoBase64); });
            }

            skin.Children.Add(selfieImage);
            // The variable is reused for the plate image; the car image was already added to the
            // panel, so it stays in place.
            selfieImage = new Crowd.Alerting.Controls.ImageButton
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 5, 0, 5),
                HeightRequest = 220,
                WidthRequest = 220
            };
            // image
            if (carplateFoto.ToLower().EndsWith(".jpg") || carplateFoto.ToLower().EndsWith(".png"))
            {
                // The plate photo follows the same rule: a .jpg or .png name becomes a REST URL.
                selfieImage.Source = ImageSource.FromUri(new Uri(string.Format(Constants.RestUrl, carplateFoto)));
            }
            else
            {
                // Any other plate string is decoded as base64.
                byte[] ImageFotoBase64 = Convert.FromBase64String(carplateFoto);

                selfieImage.Source = ImageSource.FromStream(() => { return new MemoryStream(ImageFotoBase64); });
            }



            skin.Children.Add(selfieImage);

            var btClose2 = new Button
            {
                Style = AppStyles.Button_MEDIUM_Transparent_White,
                BackgroundColor = colorButton,
                Text = titleButton
            };

            skin.Children.Add(btClose2);
            container.Children.Add(skin);

            // Closing is again left to the caller's handler.
            btClose2.Clicked += Clicked;

            MessageBoxContentView.Content = container;
        }

        /// <summary>
        /// Shows a certified user's name, last position time and address, with buttons to close the
        /// card or phone the user.
        /// </summary>
        public void ShowCertifiedUserDetails(CertifiedUserPosition certifiedUserPosition)
        {
            // A null argument returns before the overlay is touched, so nothing is shown.
            if (certifiedUserPosition == null) return;
            MessageBoxContentView.IsVisible = true;

            var container = new StackLayout
            {
                Padding = new Thickness(40, 0, 40, 0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Constants.Black.MultiplyAlpha(0.9f),
                Spacing = 0
            };
            AbsoluteLayout.SetLayoutBounds(container, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(container, AbsoluteLayoutFlags.SizeProportional);


            var skin = new StackLayout
            {
                Padding = new Thickness(20, 20, 20, 20),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Constants.LightBlue,
                Spacing = 5
            };


            var elementName = new Label
            {
                Style = AppStyles.Label_White_MEDIUMBIG_Center_Normal

            };
            var formattedName = new FormattedString();
            // The username always appears first.
            formattedName.Spans.Add(new Span { Text = certifiedUserPosition.Username });
            // The full name is added in parentheses only when Name and Surname are both non-empty;
            // with Name "A" and an empty Surname, only the username is shown.
            if (!string.IsNullOrEmpty(certifiedUserPosition.Name) && !string.IsNullOrEmpty(certifiedUserPosition.Surname))
            {
                formattedName.Spans.Add(new Span { Text = Environment.NewLine });
                formattedName.Spans.Add(new Span { Text = "(" + certifiedUserPosition.Name + " " + certifiedUserPosition.Surname + ")" });
            }
            // Two line breaks leave a blank line before the last-position caption and its time.
            formattedName.Spans.Add(new Span { Text = Environment.NewLine });
            formattedName.Spans.Add(new Span { Text = Environment.NewLine });
            formattedName.Spans.Add(new Span { Text = Language.GetStringByKey("1SAFENET_TRIP_MONITORING_LASTPOSITION") });
            formattedName.Spans.Add(new Span { Text = Environment.NewLine });
            // The last-position date is rendered by the utility helper on its own line under the
            // caption.
            formattedName.Spans.Add(new Span { Text = Utility.TimeToTextLong(certifiedUserPosition.LastPositionDate) });

            elementName.FormattedText = formattedName;
            skin.Children.Add(elementName);

            // The address label is added only for a non-empty address, with 10 units of margin
            // above and below.
            if (!string.IsNullOrEmpty(certifiedUserPosition.Address))
            {
                var elementAddress = new Label
                {
                    Margin = new Thickness(0, 10, 0, 10),
                    Style = AppStyles.Label_White_MEDIUMBIG_Center_Normal,
                    Text = certifiedUserPosition.Address
                };
                skin.Children.Add(elementAddress);
            }

            // options
            var gridOptions = new Grid
            {
                Padding = 10,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions = new ColumnDefinitionCollection{
                    new ColumnDefinition{ Width = new GridLength(50,GridUnitType.Star)},
                    new ColumnDefinition{ Width = new GridLength(50,GridUnitType.Star) }
                }
            };

            // Styles are looked up by key in the application resources; the "as Style" cast gives
            // null when the entry is missing or of another type, which leaves the button with its
            // default look.
            var btOptClose = new Button
            {
                Style = Application.Current.Resources["Button_BIG_Gray_White"] as Style,
                Text = Language.GetStringByKey("MEX_AlertButtonClose")
            };
            // Closing hides the overlay and also clears its Content, so the card's view tree is
            // dropped.
            btOptClose.Clicked += (_, e2) =>
            {
                MessageBoxContentView.IsVisible = false;
                MessageBoxContentView.Content = null;
            };
            // Children.Add takes a column and then a row; the close button goes in column 0 and
            // the call button in column 1 of two equal 50-star columns.
            gridOptions.Children.Add(btOptClose, 0, 0);


            var btOptCall = new Button
            {
                Style = Application.Current.Resources["Button_BIG_Green_White"] as Style,
                Text = Language.GetStringByKey("TXT_Call")?.ToUpper()
            };
            btOptCall.Clicked += (_, e2) =>
            {
                // A tel: URI built from Phone is handed to Device.OpenUri, which passes it to the
                // platform dialer.
                Device.OpenUri(new Uri(string.Format("tel:{0}", certifiedUserPosition.Phone)));
            };
            gridOptions.Children.Add(btOptCall, 1, 0);

            skin.Children.Add(gridOptions);

            container.Children.Add(skin);

            MessageBoxContentView.Content = container;
        }

        /// <summary>
        /// mostro il popup di copertura assente
        /// </summary>
        public void ShowPopOPAlertNoCoverage()
        {
            HideLoader();

            MessageBoxContentView.IsVisible = true;

            // The popup view is built by PopupView; the first handler only hides the overlay and
            // leaves its content set, while the second calls CheckFor1SAFERequest without hiding
            // anything.
            MessageBoxContentView.Content = PopupView.ShowPopUpAlertNoCoverage(Language.GetStringByKey("POPUP_ALERTINSERT_NOCOVERAGE"),
                (se, e) =>
                {
                    MessageBoxContentView.IsVisible = false;
                },
                (se, e) =>
                {
                    CheckFor1SAFERequest();
                });
        }

        /// <summary>
        /// mostro i dettagli per POI
        /// </summary>
        /// <param name="poiOBJ"></param>
        public void ShowPOIDetails(POIMap poiOBJ)
        {
            // A null POI returns before the overlay is made visible.
            if (poiOBJ == null) return;
            MessageBoxContentView.IsVisible = true;

            var container = new StackLayout
            {
                Padding = new Thickness(40, 0, 40, 0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Constants.Black.MultiplyAlpha(0.9f),
                Spacing = 0
            };
            AbsoluteLayout.SetLayoutBounds(container, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(container, AbsoluteLayoutFlags.SizeProportional);


            var skin = new StackLayout
            {
                Padding = new Thickness(20, 20, 20, 20),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Constants.LightSugarBlue,

            };
            // The image is decoded at once, so a null ImageBase64 throws an ArgumentNullException
            // and invalid base64 throws a FormatException, both before any content is assigned.
            byte[] data = Convert.FromBase64String(poiOBJ.ImageBase64);
            // Each call of the factory wraps the decoded bytes in a new stream.
            var logoSource = ImageSource.FromStream(() => { return new MemoryStream(data); });
            var logo = new Image
            {
                HeightRequest = 70,
                WidthRequest = 100,
                Margin = new Thickness(5, 10),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Source = logoSource
            };

            skin.Children.Add(logo);

            // Imported POIs get an extra 60 by 40 image from a bundled source named by string,
            // below the logo.
            if (poiOBJ.Imported)
            {
                var importedfrom = new Image
                {
                    HeightRequest = 40,
                    WidthRequest = 60,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Source = "e015"
                };

                skin.Children.Add(importedfrom);
            }
            var element = new Label
            {
                Style = AppStyles.Label_White_MEDIUMBIG_Center_Normal,

            };
            var formattedText = new FormattedString();
            // The typology name appears first in bold at size 20; the description follows after a
            // blank line only when it is non-empty.
            formattedText.Spans.Add(new Span { Text = poiOBJ.NameTypology, FontSize = 20, FontAttributes = FontAttributes.Bold });
            if (!String.IsNullOrEmpty(poiOBJ.Description))
            {
                formattedText.Spans.Add(new Span { Text = Environment.NewLine });
                formattedText.Spans.Add(new Span { Text = Environment.NewLine });
                formattedText.Spans.Add(new Span { Text = poiOBJ.Description });
            }
            element.FormattedText = formattedText;
            skin.Children.Add(element);

            // options
            var gridOptions = new Grid
            {
                Padding = 10,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions = new ColumnDefinitionCollection{
                    new ColumnDefinition{ Width = new GridLength(50,GridUnitType.Star)},
                    new ColumnDefinition{ Width = new GridLength(50,GridUnitType.Star) }
                }
            };

            var btOptClose = new Button
            {
                Style = Application.Current.Resources["Button_BIG_Gray_White"] as Style,
                Text = Language.GetStringByKey("MEX_AlertButtonClose")
            };
            // Like the user card, closing hides the overlay and clears its Content.
            btOptClose.Clicked += (_, e2) =>
            {
                MessageBoxContentView.IsVisible = false;
                MessageBoxContentView.Content = null;
            };
            gridOptions.Children.Add(btOptClose, 0, 0);


            var btOptGo = new Button
            {
                Style = Application.Current.Resources["Button_BIG_Green_White"] as Style,
                Text = Language.GetStringByKey("MAP_GOPOI")
            };
            btOptGo.Clicked += (_, e2) =>
            {
                // The coordinates are turned into strings with the current culture and parsed back
                // in NavigateToexternalMap by Utility.GetDoubleFromStringPosition.
                NavigateToexternalMap(poiOBJ.Latitude.ToString(), poiOBJ.Longitude.ToString());
            };
            gridOptions.Children.Add(btOptGo, 1, 0);

            skin.Children.Add(gridOptions);

            container.Children.Add(skin);

            MessageBoxContentView.Content = container;
        }

        /// <summary>
        /// Parses both coordinate strings and asks the external maps plugin for driving directions
        /// to a point labelled "PointOfInterest", passing latitude before longitude. The empty
        /// catch swallows every exception, from parsing or from the plugin, so a failure leaves the
        /// popup open with no message.
        /// </summary>
        private void NavigateToexternalMap(string LAT, string LON)
        {
            try
            {
                var lonD = Utility.GetDoubleFromStringPosition(LON);
                var latD = Utility.GetDoubleFromStringPosition(LAT);
                CrossExternalMaps.Current.NavigateTo("PointOfInterest", latD, lonD, NavigationType.Driving);
            }
            catch
            {
            }
        }
    }
}

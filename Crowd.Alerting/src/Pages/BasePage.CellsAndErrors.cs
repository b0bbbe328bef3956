/*
 * Builds the row views for lists of user areas and alerts, and shows error, version-update and
 * request messages through the page's shared MessageBoxContentView. CellArea and CellAlert each
 * return a vertical StackLayout holding a one-row, three-column star-sized Grid followed by a
 * half-unit gray BoxView separator, so callers can stack rows directly. Row actions either run the
 * Command the caller passes in or open a confirmation or preview dialog. The error methods call
 * HideLoader first, so a pending loader never stays over the alert, and their OK handlers hide the
 * same message box that HideCustomAlert hides and empties.
 */
namespace Crowd.Alerting.Pages
{
    #region DLLIMPORT
    using System;
    using System.IO;
    using System.Net.Http;
    using System.Linq;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Plugin.Share;
    using Plugin.Media;
    using Plugin.Media.Abstractions;
    using Plugin.Geolocator;
    using Crowd.Alerting.Services;
    using Crowd.Alerting.Helpers;
    using Crowd.Alerting.Models;
    using Crowd.Alerting.Controls;
    using Crowd.Alerting.ViewModels;
    using PanCardView.Processors;
    using FFImageLoading.Transformations;
    #endregion

    public partial class BasePage<T> : Pages.MainBaseContentPage where T : BaseViewModel, new()
    {
        #region SHOW MESSAGE
        /// <summary>
        /// Builds one row for a UserArea: an icon button that runs cmd, the area name above its
        /// address, and a delete button. Deletion is indirect: the delete button only opens a
        /// confirmation alert, and DeleteZoneAndReload runs from that alert's handler.
        /// </summary>
        private StackLayout CellArea(UserArea area, Command cmd)
        {
            // The row width follows the device: on a 360-unit-wide screen WidthRequest is 340,
            // leaving 20 units of side space.
            StackLayout stackArea = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = App.ScreenWidth - 20,
            };
            Grid gridArea = new Grid
            {
                Padding = 0,
                BackgroundColor = Constants.Transparent,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        // Auto height makes the single row as tall as its tallest child, which is
                        // usually the two-line text stack rather than the 40-unit icon.
                        Height = GridLength.Auto
                    }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        // The columns take 15, 65 and 20 parts of the row width, holding the icon,
                        // the text and the delete button in that order.
                        Width = new GridLength(15, GridUnitType.Star),
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(65, GridUnitType.Star),
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(20, GridUnitType.Star),
                    },
                },
            };
            // IMAGE
            Controls.ImageButton image = new Controls.ImageButton
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Action = cmd,
                HeightRequest = 40,
                WidthRequest = 40,
                Source = "Centro"
            };
            // Children.Add(view, column, row): the icon goes in column 0 of the only row.
            gridArea.Children.Add(image, 0, 0);

            // TEXT
            StackLayout stackAreaText = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.FillAndExpand };
            Label labelAreaTitle = new Label { Style = AppStyles.Label_Gray_BIG_Left, Text = area.Area };
            stackAreaText.Children.Add(labelAreaTitle);
            Label labelAreaSubTitle = new Label { Style = AppStyles.Label_Gray_SMALL_Left, Text = area.Address };
            stackAreaText.Children.Add(labelAreaSubTitle);

            // Name and address share column 1, the 65-part middle column, stacked vertically.
            gridArea.Children.Add(stackAreaText, 1, 0);

            // DELETE IMAGE
            Controls.ImageButton imageDelete = new Controls.ImageButton
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 15, 15, 0),
                Action = new Command((o) =>
                {
                    // The message text comes from the localized key MEX_RemoveArea, and the lambda
                    // passed here is the only place this row triggers a delete.
                    ShowCustomAlertConfirmCancel(Language.GetStringWithCharByString("MEX_RemoveArea"), (senderr, ee) =>
                    {
                        // area is captured by the closure, so each row's handler deletes its own
                        // area ID even when many rows are built in a loop.
                        DeleteZoneAndReload(area.ID);
                    });
                }),
                HeightRequest = 25,
                WidthRequest = 25,
                Source = "elimina"
            };
            // The delete button sits in column 2, pushed to the right edge by LayoutOptions.End
            // with a 15-unit top and right margin.
            gridArea.Children.Add(imageDelete, 2, 0);

            // ADD GRID TO STACK
            stackArea.Children.Add(gridArea);

            // BOXVIEW - ROW SEPARATOR
            BoxView boxViewRowSeparator = new BoxView { BackgroundColor = Constants.Gray, HeightRequest = .5 };
            // The separator is added after the grid so it draws under the row content.
            stackArea.Children.Add(boxViewRowSeparator);
            return stackArea;
        }

        /// <summary>
        /// Builds one alert row: on the left an optional unread dot and the category pin image, in
        /// the middle the title, address and optional vehicle photos, on the right the time or end
        /// date and the confirm and reject counts. Only alerts whose State is exactly "ACTIVE"
        /// respond to a tap on the row.
        /// </summary>
        private StackLayout CellAlert(Alert alert, Command cmd, bool showUserVehicle = false, bool showIsViewed = false)
        {
            StackLayout stackAllert = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            Grid gridAlert = new Grid
            {
                Padding = 0,
                BackgroundColor = Constants.Transparent,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        Height = GridLength.Auto
                    },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        // The 15/60/25 split adds up to 100, so each value is a percentage of the
                        // row width; the right column is wider than in CellArea to fit the timer
                        // and counts.
                        Width = new GridLength(15, GridUnitType.Star),
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(60, GridUnitType.Star),
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(25, GridUnitType.Star),
                    },
                },
            };

            // LEFT IMAGE
            StackLayout stackImage = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.FillAndExpand };

            // The unread dot appears only when the caller asks for it with showIsViewed and the
            // alert has not been viewed; otherwise the pin image sits at the top.
            if (showIsViewed && !alert.IsView)
            {
                Image imageNotViewed = new Image { Source = "pinunreaded", HeightRequest = 10, WidthRequest = 10, Margin = new Thickness(2, 5, 2, 5), HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start };
                stackImage.Children.Add(imageNotViewed);
            }


            // The pin image arrives as base64 text. Convert.FromBase64String throws on null or
            // malformed input, so the whole row fails to build if this string is bad.
            byte[] imageCategory64 = Convert.FromBase64String(alert.PinImage64String_ImagePinPoint);
            // The decoded bytes are captured once, and the factory opens a fresh MemoryStream each
            // time the image source is read, so the image can be loaded again after its stream has
            // been consumed.
            Image imageCategory = new Image { HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start, HeightRequest = 60, WidthRequest = 60, Source = ImageSource.FromStream(() => new MemoryStream(imageCategory64)) };
            stackImage.Children.Add(imageCategory);

            gridAlert.Children.Add(stackImage, 0, 0);

            // MIDDLE TEXT
            StackLayout stackText = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.FillAndExpand };
            // Picks the first category description whose language matches Settings.LanguageDesc.
            // categoryDesc.Title is read without a null check, so every alert needs a description
            // in the current language.
            CategoryDescription categoryDesc = alert.CategoryDescription.Where(x => x.LanguageDescription == Helpers.Settings.LanguageDesc).FirstOrDefault();
            // The subcategory is optional: a null list, or no entry in the current language,
            // leaves subcategoryDesc null, and the title then shows only the category.
            SubCategoryDescription subcategoryDesc = alert.SubCategoryDescription != null ? alert.SubCategoryDescription.Where(x => x.LanguageDescription == Helpers.Settings.LanguageDesc).FirstOrDefault() : null;

            Label labelAlertTitle = new Label { Style = AppStyles.Label_Black_MEDIUM_Left };
            // The comparison is exact and case-sensitive, so any State other than "ACTIVE" gets
            // the light gray inactive look.
            if (alert.State != "ACTIVE")
                labelAlertTitle.TextColor = Constants.LightGray2;
            labelAlertTitle.Text = Language.GetStringWithoutCharByString(categoryDesc.Title);
            if (subcategoryDesc != null)
                labelAlertTitle.FormattedText = labelAlertTitle.Text + Language.GetFormattedStringByString("§" + Language.GetStringWithoutCharByString(subcategoryDesc.Title))?.ToString();
            labelAlertTitle.FontAttributes = FontAttributes.Bold;
            stackText.Children.Add(labelAlertTitle);

            Label labelAlertSubTitle = new Label { Style = AppStyles.Label_Gray_SMALL_Left };
            // The address is passed through the same formatter as the other texts, so any markup
            // it contains is rendered as formatted spans.
            labelAlertSubTitle.FormattedText = Language.GetFormattedStringByString(alert.Address);
            if (alert.State != "ACTIVE")
                labelAlertSubTitle.TextColor = Constants.LightGray2;
            stackText.Children.Add(labelAlertSubTitle);

            // Vehicle photos are shown only when the caller sets showUserVehicle and the alert has
            // a related vehicle ID that is neither empty nor the text of Guid.Empty.
            if (!String.IsNullOrEmpty(alert.IDRelatedVehicle) && Convert.ToString(alert.IDRelatedVehicle ?? "") != Guid.Empty.ToString() && showUserVehicle)
            {
                StackLayout stackImageFoto = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.CenterAndExpand, WidthRequest = App.ScreenWidth, Margin = new Thickness(0, 0, 0, 0) };
                Grid gridImageFoto = new Grid
                {
                    Padding = 0,
                    BackgroundColor = Constants.Transparent,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowDefinitions = { new RowDefinition { Height = GridLength.Auto }, },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute), },
                        new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute), },
                    },
                };

                StackLayout stackImageFotoVehicle = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(5, 0, 5, 0) };
                Controls.ImageButton imageFotoVehicle = new Controls.ImageButton { Margin = new Thickness(10, 10, 0, 10), HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.Center, HeightRequest = 80, WidthRequest = 80 };
                // A photo string ending in .jpg or .png (case-insensitive, because of ToLower) is
                // treated as a server path and inserted into Constants.RestUrl; any other value is
                // decoded as base64 image data. VehiclePhoto must not be null here.
                if (alert.VehiclePhoto.ToLower().EndsWith(".jpg") || alert.VehiclePhoto.ToLower().EndsWith(".png"))
                    imageFotoVehicle.Source = new UriImageSource { Uri = new Uri(string.Format(Constants.RestUrl, alert.VehiclePhoto)) };
                else
                {
                    byte[] ImageFotoBase64 = Convert.FromBase64String(alert.VehiclePhoto);
                    imageFotoVehicle.Source = ImageSource.FromStream(() => new MemoryStream(ImageFotoBase64));
                }
                imageFotoVehicle.Action = new Command((o) =>
                {
                    // The preview receives the raw VehiclePhoto string, whether it is a path or
                    // base64, and its OK button hides the message box.
                    ShowPreviewImage(alert.VehiclePhoto, Language.GetStringByKey("MEX_AlertConfirmOK"), (senderr, ee) => { MessageBoxContentView.IsVisible = false; }, Constants.White, Constants.LightBlue);
                });
                imageFotoVehicle.IsVisible = true;
                stackImageFotoVehicle.Children.Add(imageFotoVehicle);
                // The vehicle photo goes in column 0 of row 1, and the plate photo at 241 goes
                // beside it in column 1 of the same row.
                gridImageFoto.Children.Add(stackImageFotoVehicle, 0, 1);


                StackLayout stackImageFotoPlate = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(5, 0, 5, 0) };
                Controls.ImageButton imageFotoVehiclePlate = new Controls.ImageButton { Margin = new Thickness(10, 10, 0, 10), HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.Center, HeightRequest = 80, WidthRequest = 80 };
                // The plate photo follows the same path-or-base64 rule as the vehicle photo above.
                if (alert.VehiclePlatePhoto.ToLower().EndsWith(".jpg") || alert.VehiclePlatePhoto.ToLower().EndsWith(".png"))
                    imageFotoVehiclePlate.Source = new UriImageSource { Uri = new Uri(string.Format(Constants.RestUrl, alert.VehiclePlatePhoto)) };
                else
                {
                    byte[] ImageFotoBase64 = Convert.FromBase64String(alert.VehiclePlatePhoto);
                    imageFotoVehiclePlate.Source = ImageSource.FromStream(() => new MemoryStream(ImageFotoBase64));
                }
                imageFotoVehiclePlate.Action = new Command((o) =>
                {
                    ShowPreviewImage(alert.VehiclePlatePhoto, Language.GetStringByKey("MEX_AlertConfirmOK"), (senderr, ee) => { MessageBoxContentView.IsVisible = false; }, Constants.White, Constants.LightBlue);
                });
                imageFotoVehiclePlate.IsVisible = true;
                stackImageFotoPlate.Children.Add(imageFotoVehiclePlate);
                gridImageFoto.Children.Add(stackImageFotoPlate, 1, 1);
                stackImageFoto.Children.Add(gridImageFoto);

                // The photo pair is placed under the address in the middle column, so rows with
                // photos are taller.
                stackText.Children.Add(stackImageFoto);
            }
            gridAlert.Children.Add(stackText, 1, 0);

            // RIGHT TEXT
            StackLayout stackInfo = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0, 4, 10, 4) };

            // TIME
            StackLayout stackAlertTime = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.FillAndExpand };
            // Only active alerts get the timer icon in front of the time text.
            if (alert.State == "ACTIVE")
            {
                Image imageTimer = new Image { HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start, HeightRequest = 30, WidthRequest = 30, Source = "timer" };
                stackAlertTime.Children.Add(imageTimer);
            }
            Label labelAlertTime = new Label();
            // For active alerts the label shows TimeToOpen as formatted by Utility. For any other
            // state this text is replaced below with EndDate as two-digit day, two-digit month and
            // four-digit year, in the red style.
            string textTime = Utility.TimeToOpenTextSmall(alert.TimeToOpen);
            if (alert.State == "ACTIVE")
            {
                labelAlertTime.Style = AppStyles.Label_Gray_EXTRASMALL_Left;
            }
            else
            {
                textTime = alert.EndDate.ToString("dd/MM/yyyy");
                labelAlertTime.Style = AppStyles.Label_Red_EXTRASMALL_Left;
            }
            labelAlertTime.FormattedText = Language.GetFormattedStringByString(textTime);
            labelAlertTime.VerticalOptions = LayoutOptions.Center;
            stackAlertTime.Children.Add(labelAlertTime);
            stackInfo.Children.Add(stackAlertTime);

            //USER AND CONFIRM
            StackLayout stackAlertUser = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.Start };
            Controls.ImageButton imageUser = new Controls.ImageButton { Margin = new Thickness(0, 10, 0, 0), HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start, HeightRequest = 25, WidthRequest = 25, Source = "persona" };
            stackAlertUser.Children.Add(imageUser);

            Label labelAlert = new Label();
            labelAlert.Margin = new Thickness(0, 10, 0, 0);
            labelAlert.Style = AppStyles.Label_Gray_EXTRASMALL_Left;
            labelAlert.VerticalOptions = LayoutOptions.Center;

            FormattedString formattedString = new FormattedString();
            // The confirm count is shown in green, then a line break, then the reject count in
            // gray, all inside one label next to the person icon.
            formattedString.Spans.Add(new Span { ForegroundColor = Constants.LightGreen, Text = (alert.nConfirm.ToString() ?? "") });
            formattedString.Spans.Add(new Span { Text = Environment.NewLine });
            formattedString.Spans.Add(new Span { ForegroundColor = Constants.LightGray2, Text = (alert.nReject.ToString() ?? "") });
            labelAlert.FormattedText = formattedString;

            stackAlertUser.Children.Add(labelAlert);
            stackInfo.Children.Add(stackAlertUser);


            // Everything in the right column goes into grid column 2, the 25-part column.
            gridAlert.Children.Add(stackInfo, 2, 0);
            // ADD GRID TO GRID TO STACK
            stackAllert.Children.Add(gridAlert);
            // BOXVIEW - ROW SEPARATOR
            BoxView boxViewRowSeparator = new BoxView { BackgroundColor = Constants.Gray, HeightRequest = .5 };
            stackAllert.Children.Add(boxViewRowSeparator);
            // The tap handler is attached to the whole row stack and only for active alerts; a
            // null cmd makes the tap do nothing, and a non-null cmd is executed with 0 as its
            // parameter.
            if (alert.State == "ACTIVE")
            {
                // GESTURE - MANAGE CLICK ON GRID ROW CELL
                var gestureG = new TapGestureRecognizer();
                gestureG.Tapped += (s, e) =>
                {
                    // HANDLE THE TAP
                    if (cmd != null)
                        cmd.Execute(0);
                };
                stackAllert.GestureRecognizers.Add(gestureG);
            }

            return stackAllert;
        }
        #endregion

        /// <summary>
        /// Handles a request for monitoring in three cases, in this order: with no GPS position it
        /// shows a message and stops; when App.currentMonitored is already set it shows the
        /// already-monitored popup; otherwise it starts the activation request and shows the sent
        /// popup.
        /// </summary>
        public void CheckFor1SAFERequest()
        {
            if (App.NoPositionRetrieved)
            {
                ShowMessage(Language.GetStringWithCharByString("1SAFERequest_GPSNotActive"), false, "");
                return;
            }

            if (!string.IsNullOrWhiteSpace(App.currentMonitored))
                ShowPopupRequestInCity(Language.GetStringByKey("1SAFERequest_AlreadyMonitored"));
            else
            {
                // The request runs on a background task that is not awaited, so the sent popup at
                // 330 appears at once, before the request finishes, and any exception from the
                // request is not observed here.
                _ = Task.Run(async () => { await ViewModel.Request1SAFEActivation(); });
                ShowPopupRequestInCity(Language.GetStringByKey("1SAFERequest_SentActivation"));
            }
        }

        /// <summary>
        /// Hides the shared message box and also clears its Content, so the next alert builds its
        /// content from scratch.
        /// </summary>
        public void HideCustomAlert()
        {
            MessageBoxContentView.IsVisible = false;
            MessageBoxContentView.Content = null;
        }
        #region VERSION CHECK
        /// <summary>
        /// Shows an error alert whose only button opens the app store page for the current platform
        /// instead of just closing the alert.
        /// </summary>
        public void ShowErrorVERSIONUPDATE(String error, string IOSStore, string ANDROIDStore)
        {
            HideLoader();
            ShowCustomAlert(Language.GetStringByKey("MEX_AlertTitleError"), error, Language.GetStringByKey("MEX_DownloadStoreButton"), (senderr, ee) => { GoToStore(IOSStore, ANDROIDStore); }, Constants.LightRed, Constants.White, "");
        }

        public void GoToStore(string IOSStore, string ANDROIDStore)
        {
            // Device.OnPlatform selects the store link for iOS or Android; other platforms get an
            // empty string, which the Uri constructor rejects with an exception.
            Device.OpenUri(new Uri(Device.OnPlatform(iOS: IOSStore, Android: ANDROIDStore, WinPhone: "")));
        }

        #endregion

        #region ERRORS
        /// <summary>
        /// Standard error alert: it hides the loader first, uses the localized error title and an
        /// OK button that hides the message box, and passes LightRed and White as the two colors.
        /// </summary>
        public void ShowError(String error)
        {
            HideLoader();
            ShowCustomAlert(Language.GetStringByKey("MEX_AlertTitleError"), error, Language.GetStringByKey("MEX_AlertConfirmOK"), (senderr, ee) => { MessageBoxContentView.IsVisible = false; }, Constants.LightRed, Constants.White, "");

        }
        /// <summary>
        /// Same as ShowError, except that the title comes from the GPS error key MEX_AlertGPSError.
        /// </summary>
        public void ShowErrorGPSInsert(String error)
        {
            HideLoader();
            ShowCustomAlert(Language.GetStringByKey("MEX_AlertGPSError"), error, Language.GetStringByKey("MEX_AlertConfirmOK"),
                (senderr, ee) => { MessageBoxContentView.IsVisible = false; }, Constants.LightRed, Constants.White, "");
        }
        #endregion
    }
}

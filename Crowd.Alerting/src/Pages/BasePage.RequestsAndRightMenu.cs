/*
 * Builds and drives the page's modal popups and side-menu helpers for monitoring and link
 * requests. Each popup becomes visible through MessageBoxContentView and fills its Content with a
 * dimmed full-screen layout around a blue card; the buttons then call back into view-model methods
 * and close the popup through HideLoader and HideCustomAlert. Follow requests are fetched by id
 * first, and confirming one opens the monitoring page with the returned trips. A start-up check
 * opens the monitoring page for the active trip, passing along Settings.LastPush. The popups that
 * finish a push request reset Settings.LastPush to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Crowd.Alerting.Controls;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models.Monitoring;
using Crowd.Alerting.Services;
using Crowd.Alerting.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Crowd.Alerting.Pages
{
    public partial class BasePage<T> : MainBaseContentPage where T : BaseViewModel, new()
    {
        /// <summary>
        /// Shows a letter-picker popup in which every letter becomes a button wired to the same
        /// cmdConfirm handler, so that handler must read the sender Button's Text (upper-cased,
        /// with a null letter shown as an empty string) to know which letter was chosen. cmdCancel
        /// is attached only to the cancel button. The popup never hides itself; the supplied
        /// handlers are responsible for that.
        /// </summary>
        protected void ShowMonitoringCloseTRIP(EventHandler cmdConfirm, EventHandler cmdCancel, List<string> letters)
        {
            MessageBoxContentView.IsVisible = true;
            var layout = new StackLayout
            {
                Padding = new Thickness(40, 0, 40, 0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = (Constants.Black).MultiplyAlpha(0.9f),
                Spacing = 0
            };

            // With SizeProportional, a width and height of 1 mean full parent size, while the 0,0
            // position stays absolute, so the dimmed backdrop covers the whole host when that host
            // is an AbsoluteLayout.
            AbsoluteLayout.SetLayoutBounds(layout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(layout, (AbsoluteLayoutFlags.SizeProportional));

            var CoverPop = new StackLayout
            {
                Padding = new Thickness(10, 10, 10, 10),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Constants.Blue,
                Spacing = 5
            };

            var lblDescTitle = new Label()
            {
                Style = AppStyles.Label_White_MEDIUM_Center_Normal,
                Margin = new Thickness(5, 10, 5, 30),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                FormattedText = Language.GetFormattedStringByKey("MONITORING_CONFIRM_LETTER_DESCRITPION_CLOSE")
            };

            CoverPop.Children.Add(lblDescTitle);

            // Five columns at 14* each share the width equally, each getting one fifth of it.
            // Letters are placed left to right in row 0 by the running index y.
            var grid = new Grid
            {
                BackgroundColor = (Constants.Transparent),
                Padding = 0,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                RowDefinitions =
                    {
                        new RowDefinition
                        {
                            Height = GridLength.Auto
                        }
                    },
                ColumnDefinitions =
                    {
                        new ColumnDefinition
                        {
                            Width=new GridLength(14,GridUnitType.Star)
                        },
                         new ColumnDefinition
                        {
                            Width=new GridLength(14,GridUnitType.Star)
                        },
                          new ColumnDefinition
                        {
                            Width=new GridLength(14,GridUnitType.Star)
                        },
                          new ColumnDefinition
                        {
                            Width=new GridLength(14,GridUnitType.Star)
                        },
                            new ColumnDefinition
                        {
                            Width=new GridLength(14,GridUnitType.Star)
                        }
                    }
            };

            int y = 0;
            foreach (var letter in letters)
            {
                var SAFENET = new Button
                {
                    Style = AppStyles.Button_BIG_Transparent_White_Bold,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Text = (letter ?? "").ToUpper()
                };

                SAFENET.Clicked += cmdConfirm;
                grid.Children.Add(SAFENET, y, 0);
                y++;
            }
            CoverPop.Children.Add(grid);

            var cmdCanc = new Button
            {
                Style = AppStyles.Button_BIG_LightBlue_White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "ANNULLA",
                Margin = new Thickness(5, 20, 5, 10),
                BorderColor = Constants.LightBlue,
                BorderWidth = 1
            };
            cmdCanc.Clicked += cmdCancel;

            CoverPop.Children.Add(cmdCanc);
            layout.Children.Add(CoverPop);

            MessageBoxContentView.Content = layout;
        }

        /// <summary>
        /// Shows the loader, loads the monitoring by id, and only when it exists builds the
        /// follow-request popup through PopupView. If the lookup returns null, the loader is hidden
        /// and nothing else changes, which leaves Settings.LastPush set.
        /// </summary>
        public async void Show1SAFERequestFollow(int idMonitoring, PushObject push)
        {
            ShowLoader();
            var resultMonitoring = await MonitoringViewModel.GetMonitoringById(idMonitoring);
            if (resultMonitoring != null)
            {
                MessageBoxContentView.IsVisible = true;

                // The command receives a tuple of (monitoring id, approve flag), which PopupView
                // supplies according to the button pressed.
                Command<(int, bool)> cmdConfirm = new Command<(int, bool)>(async obj =>
                {
                    await ApproveRejectFollowingTrip(obj.Item1, obj.Item2);
                });
                var layout = Monitoring.PopupView.ShowRequest1SafeNetFollow(idMonitoring, resultMonitoring.Username, cmdConfirm, push.Type());

                MessageBoxContentView.Content = layout;

                // The push is cleared only after the popup has been built for an existing
                // monitoring.
                Settings.LastPush = null;
            }
            HideLoader();
        }

        /// <summary>
        /// Sends the approve or reject decision and always closes both the loader and the popup.
        /// Only an approval with a non-empty result navigates, opening the monitoring page with
        /// every returned item converted to its view form. A reject, or a null or empty result,
        /// just closes the popup.
        /// </summary>
        private async Task ApproveRejectFollowingTrip(int idMonitoring, bool confirm)
        {
            ShowLoader();
            var result = await MonitoringViewModel.SetFollowStatusByUser(idMonitoring, confirm);

            if (result != null && result.Any())
            {
                HideLoader();
                HideCustomAlert();

                if (confirm)
                {
                    App.DoMonitoringPage(result.Select(x => x.ConvertTOView()).ToList());
                }
            }
            else
            {
                HideCustomAlert();
                HideLoader();
            }
        }

        /// <summary>
        /// Shows the link-request popup with a yes button and a no button, each in one half of the
        /// grid because of the two 0.5* columns. The request id is captured by the click lambdas
        /// rather than taken from the buttons.
        /// </summary>
        public async void Show1SAFENETLINKRequest(Guid idRequestLink, string descriptionLink)
        {
            MessageBoxContentView.IsVisible = true;
            var layout = new StackLayout
            {
                Padding = new Thickness(40, 0, 40, 0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = (Constants.Black).MultiplyAlpha(0.9f),
                Spacing = 0
            };

            AbsoluteLayout.SetLayoutBounds(layout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(layout, (AbsoluteLayoutFlags.SizeProportional));

            var CoverPop = new StackLayout
            {
                Padding = new Thickness(10, 10, 10, 10),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Constants.Blue,
                Spacing = 5
            };

            //SafeNet LINK Icon
            var SAFELinkIcon = new Crowd.Alerting.Controls.ImageButton()
            {
                Margin = new Thickness(10, 10, 10, 30),
                Source = ImageSource.FromFile("safenet_icon"),
                WidthRequest = 30,
                HeightRequest = 30,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            CoverPop.Children.Add(SAFELinkIcon);

            //1SafeNet LINK Request
            var title = new Label
            {
                Style = AppStyles.Label_White_BIG_Center_Bold,
                Margin = new Thickness(15, 15),
                FormattedText = Language.GetFormattedStringByKey("1SAFENETLINK_POPUP_TITLE_BIG")
            };

            CoverPop.Children.Add(title);

            //Description
            var description = new Label
            {
                Style = AppStyles.Label_White_MEDIUM_Center_Bold,
                FormattedText = Language.GetFormattedStringByString(descriptionLink + "§§" + $"{Language.GetFormattedStringByKey("1SAFENETLINK_POPUP_DESC_ASSOCIATION")}")
            };

            CoverPop.Children.Add(description);

            //Buttons
            var grid = new Grid
            {
                BackgroundColor = Constants.Transparent,
                Padding = 0,
                RowSpacing = 0,
                Margin = 0,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                    {
                        new RowDefinition
                        {
                            Height = GridLength.Auto
                        }
                    },
                ColumnDefinitions =
                    {
                        new ColumnDefinition
                        {
                            Width=new GridLength(0.5,GridUnitType.Star)
                        },
                         new ColumnDefinition
                        {
                            Width=new GridLength(0.5,GridUnitType.Star)
                        }
                    }
            };

            var btnOK = new Button
            {
                Style = AppStyles.Button_BIG_LightBlue_White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = Language.GetStringByKey("BTN_YES"),
                Margin = new Thickness(5, 20, 5, 10),
                BorderColor = Constants.LightBlue,
                BorderWidth = 1
            };

            // The request Guid is passed in the sender slot, which the handler pattern-matches, so
            // the click arguments are forwarded while the real sender is dropped.
            btnOK.Clicked += (se, e) => this.BtnApproveLink_Clicked(idRequestLink, e);

            grid.Children.Add(btnOK, 0, 0);

            var cmdCanc = new Button
            {
                Style = AppStyles.Button_BIG_Transparent_LightBlue,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = Language.GetStringByKey("BTN_NO"),
                Margin = new Thickness(5, 20, 5, 10),
                BorderColor = Constants.LightBlue,
                BorderWidth = 1
            };
            cmdCanc.Clicked += (se, e) => this.BtnRefuseLink_Clicked(idRequestLink, e);

            grid.Children.Add(cmdCanc, 1, 0);

            CoverPop.Children.Add(grid);
            layout.Children.Add(CoverPop);

            MessageBoxContentView.Content = layout;

            Settings.LastPush = null;

            HideLoader();
        }

        /// <summary>
        /// Acts only when the sender is a boxed Guid, which the no button supplies. Any other
        /// sender leaves the popup open. After the refusal call returns, the loader and the popup
        /// are closed.
        /// </summary>
        private async void BtnRefuseLink_Clicked(object sender, EventArgs e)
        {
            if (sender is Guid _idRequestLink)
            {
                await ViewModel.RefuseSafenetLinks(_idRequestLink);
                HideLoader();
                HideCustomAlert();
            }
        }

        /// <summary>
        /// Mirrors the refuse handler: when the sender is a boxed Guid it approves the link, then
        /// closes the loader and the popup.
        /// </summary>
        private async void BtnApproveLink_Clicked(object sender, EventArgs e)
        {
            if (sender is Guid _idRequestLink)
            {
                await ViewModel.ApproveSafeNetLink(_idRequestLink);
                HideLoader();
                HideCustomAlert();
            }
        }

        /// <summary>
        /// The user's own active monitoring takes priority. Followed monitorings are opened only
        /// when there is no own monitoring and the list is non-empty, and in that case the whole
        /// list is converted and passed. A null response does nothing. Navigation is posted to the
        /// main thread because the code runs after an await.
        /// </summary>
        public async void CheckExistingTripOnAppStart()
        {
            var response = await MonitoringViewModel.GetActiveMonitoring();

            if (response != null)
            {
                if (response.Monitoring != null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        App.DoMonitoringPage(response.Monitoring.ConvertTOView(), Settings.LastPush);
                    });
                }
                else if (response.FollowedMonitoring != null && response.FollowedMonitoring.Any())
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        App.DoMonitoringPage(response.FollowedMonitoring.Select(arg => arg.ConvertTOView()).ToList(), Settings.LastPush);
                    });
                }
            }
        }


        /// <summary>
        /// Switches between the two alert panels: exactly one of stAlert and stAlertStolen is
        /// visible, and the label of the visible panel is bolded while the other's is reset.
        /// </summary>
        async void HideAlertStoleLayout(bool showStolen)
        {
            this.stAlert.IsVisible = !showStolen;
            this.stAlertStolen.IsVisible = showStolen;

            if (showStolen)
            {
                lblAlertBox.FontAttributes = FontAttributes.None;
                lblAlertStolenBox.FontAttributes = FontAttributes.Bold;
            }
            else
            {
                lblAlertBox.FontAttributes = FontAttributes.Bold;
                lblAlertStolenBox.FontAttributes = FontAttributes.None;
            }
        }

        /// <summary>
        /// Handles a left-menu choice: it sets CloseLeft before hiding the left menu, then centers
        /// the map on the parsed coordinates with a radius of a quarter of App.myKMRadius, so a 20
        /// km radius zooms to 5 km.
        /// </summary>
        public async void ClickOnLeftMenu(string ID, string LAT, string LON, bool iszone)
        {
            CloseLeft = true;
            HideMenuLeft();

            double userLat = Utility.ConvertStringToDouble(LAT);
            double userLon = Utility.ConvertStringToDouble(LON);

            App.customMapPage.customMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(userLat, userLon), Distance.FromKilometers(App.myKMRadius / 4)));
            // Pins are reloaded around the raw coordinate strings, with null replaced by an empty
            // string, before a pin is selected, so the selection can find the freshly loaded pin.
            await App.customMapPage.LoadPinForMap(LAT ?? "", LON ?? "", App.myKMRadius, ID);

            // An ordinary item selects its own pin with the detail panel collapsed. A zone instead
            // selects the user's own position pin before the click handler is simulated.
            if (!iszone)
            {
                App.customMapPage.customMap.SelectedIDPin = ID;
                App.customMapPage.isDetailExpanded = false;
                App.customMapPage.CustomMap_ClickedCustom();
            }
            else
            {
                App.customMapPage.customMap.SelectedIDPin = Constants.ID_MYPOS.ToString() ?? "";
                App.customMapPage.CustomMap_ClickedCustom();

            }
        }

        /// <summary>
        /// Does nothing unless CloseRight is set. Otherwise it slides the menu content off to the
        /// right by the page width, waits 260 ms, and then tears the menu down by clearing its
        /// gestures, background and content and hiding it.
        /// </summary>
        async void HideMenuRight(bool reloadMap, bool resetBadge = true)
        {
            if (!this.CloseRight)
            {
                return;
            }

            await MenuContentView.Content.TranslateTo(this.Content.Width, 0, Constants.SPEED_ANIMATION, Easing.Linear);
            await Task.Delay(260);
            MenuContentView.GestureRecognizers.Clear();
            MenuContentView.BackgroundColor = Constants.Transparent;
            MenuContentView.Content = null;
            MenuContentView.IsVisible = false;
            if (reloadMap)
            {
                // Recenters on the last valid position saved in Settings, using the same
                // quarter-radius zoom as the left-menu handler.
                App.customMapPage.customMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(Settings.LastValidLatitude, Settings.LastValidLongitude), Distance.FromKilometers(App.myKMRadius / 4)));
            }
            if (resetBadge)
            {
                // Any exception from refreshing the alert icon is swallowed, so the menu still
                // closes.
                try
                {
                    UpdateIconAlert();
                }
                catch { }
            }
        }

        /// <summary>
        /// Forwards with smallFont set to false. A four-argument call ending in a bool binds here
        /// rather than to the smallFont overload, because this overload needs no default value
        /// filled in, so Cell(t, i, c, true) sets showNotification, not smallFont.
        /// </summary>
        private StackLayout Cell(string text, string image, Command cmd, bool showNotification = false)
        {
            return Cell(text, image, cmd, false, showNotification);
        }

        /// <summary>
        /// Builds one tappable menu row: an icon next to a gray label when image is not the empty
        /// string, or the label alone otherwise. A thin separator follows, and a tap runs cmd with
        /// the parameter 0.
        /// </summary>
        private StackLayout Cell(string text, string image, Command cmd, bool smallFont, bool showNotification = false)
        {
            var stack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Only the exact empty string skips the icon, so a null image still takes the icon
            // branch.
            if (image != "")
            {
                var stm = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };


                var imagenotification = new Xamarin.Forms.Image
                {
                    Source = image,
                    WidthRequest = 20,
                    HeightRequest = 20,
                    Margin = new Thickness(0, 10)
                };
                stm.Children.Add(imagenotification);

                var stackInternal = new Label
                {
                    Style = AppStyles.Label_Gray_MEDIUM_Left,
                    Margin = new Thickness(0, 10),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Text = text
                };
                // smallFont swaps the medium gray style for the extra-small gray style. The same
                // check appears in both branches.
                if (smallFont)
                {
                    stackInternal.Style = AppStyles.Label_Gray_EXTRASMALL_Left;
                }
                stm.Children.Add(stackInternal);

                stack.Children.Add(stm);
            }
            else
            {
                var stackInternal = new Label
                {
                    Style = AppStyles.Label_Gray_MEDIUM_Left,
                    Margin = new Thickness(0, 10),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Text = text
                };
                if (smallFont)
                {
                    stackInternal.Style = AppStyles.Label_Gray_EXTRASMALL_Left;
                }
                stack.Children.Add(stackInternal);
            }

            // The 0.5-high gray BoxView draws the divider under each row.
            var seprartor = new BoxView
            {
                BackgroundColor = Constants.Gray,
                HeightRequest = 0.5
            };

            stack.Children.Add(seprartor);

            var tapGesture = new TapGestureRecognizer();
            // The null check lets rows be built without a command; tapping such a row does
            // nothing.
            tapGesture.Tapped += (s, e) =>
            {
                if (cmd != null)
                {
                    cmd.Execute(0);
                }
            };

            stack.GestureRecognizers.Add(tapGesture);
            return stack;
        }
    }
}

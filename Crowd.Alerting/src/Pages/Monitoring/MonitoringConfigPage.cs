/*
 * Builds a modal page where the user sets the parameters of one monitoring configuration and then
 * asks the server to start a monitoring session. The constructor wraps a vertical stack in a
 * scroll view, keeps that wrapper as viewMain, and immediately calls InizilizeConfig.
 * InizilizeConfig clears the stack and rebuilds it from the chosen configuration: an optional
 * letter grid, then a fixed time, a list of typology buttons or minute/second entries, and finally
 * confirm and cancel buttons. Selection handlers write the chosen letter and time into the shared
 * CreateMonitoringConf object, and the confirm handler checks those fields before sending the
 * request with the last valid coordinates. Popups replace the page Content for a while and are
 * dismissed by putting viewMain back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Models.Monitoring;
using Crowd.Alerting.Services;
using Crowd.Alerting.ViewModels;
using Plugin.Battery;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace Crowd.Alerting.Pages.Monitoring
{
    public class MonitoringConfigPage : BaseContentPage
    {
        /// <summary>
        /// Stack that every builder method clears or appends to. It lives inside the scroll view
        /// created by the constructor.
        /// </summary>
        private StackLayout MainLayoutConfig;
        /// <summary>
        /// viewMain holds the normal page content so popups can swap Content away and back.
        /// viewMessage holds whichever popup is currently shown.
        /// </summary>
        private ContentView viewMain, viewMessage;
        /// <summary>
        /// Request object filled in piece by piece. InizilizeConfig sets the config ID and possibly
        /// Time, letter buttons set Code, typology buttons set Time, and the confirm handler reads
        /// all of it. Nothing here resets Code or Time when the view is rebuilt, so earlier values
        /// carry over.
        /// </summary>
        private CreateMonitoring CreateMonitoringConf = new CreateMonitoring();
        /// <summary>
        /// Configuration currently displayed. The confirm handler checks its Code flag to decide
        /// whether a letter is mandatory.
        /// </summary>
        private MonitoringConfigApp SelectedConfigApp;
        /// <summary>
        /// Kept as fields so the confirm handler can restyle them red when the matching input is
        /// missing. Each stays null unless its section was built.
        /// </summary>
        private Label lblTimeDescription, lblLetterDescription, lblTypologyDescription;
        /// <summary>
        /// Read only by the confirm handler, and only when no Time was set another way. Both stay
        /// null if the free-time section was never shown.
        /// </summary>
        private Entry entryMinute, entrySeconds;
        /// <summary>
        /// Set while the async confirm handler is running so that repeated taps during the server
        /// call are ignored.
        /// </summary>
        private bool _alreadyConfirmClicked = false;

        /// <summary>
        /// Builds the outer shell once and renders the given configuration right away, so the page
        /// never shows an empty stack.
        /// </summary>
        public MonitoringConfigPage(MonitoringConfigApp monitoringConfigApp)
        {
            var mainSV = new ScrollView() { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(5) };
            mainSV.BackgroundColor = Constants.DarkGreen;
            MainLayoutConfig = new StackLayout() { Orientation = StackOrientation.Vertical,  VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Spacing=0 };
            mainSV.Content = MainLayoutConfig;

            // The scroll view is wrapped in its own ContentView so popups can replace Content and
            // later restore this same instance with its state intact.
            viewMain = new ContentView()
            {
                Content = mainSV,
            };
            Content = viewMain;

            // Must run after MainLayoutConfig exists, because it clears and refills that stack.
            InizilizeConfig(monitoringConfigApp);
        }

        [Obsolete("Not used because configuration is managed on home")]
        private void InizializeView()
        {
            // The three early returns leave the existing content untouched when the user is logged
            // out, the device is offline, or the configurations are not loaded.
            if (!Settings.IsLoggedIn)
                return;

            if (!CrossConnectivity.Current.IsConnected)
                return;

            if (App.MonitoringConfigs == null)
                return;

            // The list is rebuilt from scratch, so calling this again does not duplicate rows.
            MainLayoutConfig.Children.Clear();

            var layConfig = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };

            var lblTitle = new Label
            {
                Style = AppStyles.Label_White_BIG_Center_Bold,
                Margin = new Thickness(10, 25, 10, 10),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = (App.ScreenWidth / 2 - 10),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                FormattedText = Language.GetFormattedStringByKey("MONITORING_CONFIG_Title")
            };
            layConfig.Children.Add(lblTitle);
            var lblDescription = new Label
            {
                Style = AppStyles.Label_White_SMALL_Center_Normal,
                Margin = new Thickness(10, 5, 10, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                FormattedText = Language.GetFormattedStringByKey("MONITORING_CONFIG_DESCRITPION")
            };
            layConfig.Children.Add(lblDescription);

            // The battery warning is optional. Any exception while reading the setting or the
            // battery level is swallowed, so the configuration list still builds.
            try
            {
                // A threshold of 20 percent is used when the stored parameter is missing or not an
                // integer, because TryParse writes 0 on failure and the fallback overwrites it.
                // For example, "15" warns at 15% or below, while "abc" falls back to 20.
                int BatteryLevel = 20;
                if (!int.TryParse(Settings.GetParameterValue("1SAFENET_BATTERY_LEVEL"), out BatteryLevel))
                    BatteryLevel = 20;

                if (CrossBattery.Current.RemainingChargePercent <= BatteryLevel)
                {
                    lblDescription = new Label
                    {
                        Style = AppStyles.Label_Red_MEDIUM_Left_MyPosition,
                        Margin = new Thickness(10, 5, 10, 5),
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Start,
                        FormattedText = Language.GetFormattedStringByString(Language.GetStringWithCharByString("MONITORING_CONFIG_ALERT_BATTERY_LEVEL") + " " + BatteryLevel.ToString() + "%")
                    };
                    layConfig.Children.Add(lblDescription);
                }
            }
            catch (Exception) { }

            // The column of configuration buttons is three quarters of the screen width and
            // centred.
            var btnsLayout = new StackLayout { HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, WidthRequest = (App.ScreenWidth * 0.75) };

            // One row per configuration: a button that opens its parameter view, an optional info
            // icon, and an optional description beneath.
            foreach (var configApp in App.MonitoringConfigs)
            {
                // The 90/10 star split gives the button nine tenths of the row and the info icon
                // the remaining tenth.
                var lay = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection()
                    {
                        new ColumnDefinition() {Width = new GridLength(90, GridUnitType.Star)},
                        new ColumnDefinition() { Width = new GridLength(10, GridUnitType.Star) }
                    },
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var btnslay = new StackLayout { HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

                var buttonConfig = new Button
                {
                    Style = AppStyles.Button_BIG_Transparent_LightBlue,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Text = configApp.NameReal,
                    TextColor = Color.White,
                    Margin = new Thickness(5, 10, 5, 10),
                    BorderColor = Constants.LightBlue,
                    BorderWidth = 1
                };
                // Before switching to the parameter view, the handler runs two gating checks. If a
                // check fails it shows a red popup, and its OK action leads to the links screen
                // instead.
                buttonConfig.Clicked += (s, ev) =>
                {
                    // Typologies are required only when this config asks for them and
                    // certified-user configs exist. If any of those has an empty UserTypology
                    // list, the user is sent to define them first.
                    if (configApp.DefineUserTipology && App.MonitoringConfigsCertUser.Any())
                    {
                        if (App.MonitoringConfigsCertUser.Any(x => !x.UserTypology.Any()))
                        {
                            viewMessage = new ContentView()
                            {
                                Content = PopupView.ShowAlarmMonitoring(Language.GetStringByKey("MONITORING_CONFIG_TITLE_MSG_DEFINETYPOLOGIES"), Language.GetStringByKey("MONITORING_CONFIG_MSG_DEFINETYPOLOGIES"), "OK", delegate { OpenDefineTipologiesPage(); }, Constants.Red, Constants.White)
                            };
                            Content = viewMessage;
                            return;
                        }
                    }
                    // For link-notified configs without console, a user who has no MONITOR role
                    // needs at least one APPROVED link that follows the logged-in user.
                    if (configApp.NotifyTo == MonitoringConfigApp.NotifiyToValues.LINK.ToString() && !configApp.EnableConsole)
                    {
                        if (!(configApp.ConfigRoles?.Any(x => x.Typology == MonitoringConfigRoleApp.TipologyValues.MONITOR.ToString()) ?? false))
                        {
                            if (!App.MonitoringLinks.Any(x => x.Status == SafeNetLink.StatusValues.APPROVED.ToString() && x.UserIdFollowed.HasValue && x.UserIdFollowed.Value == Guid.Parse(Settings.UserLoggedIn.ID)))
                            {
                                viewMessage = new ContentView()
                                {
                                    Content = PopupView.ShowAlarmMonitoring(Language.GetStringByKey("MONITORING_CONFIG_TITLE_MSG_DEFINELINKS"), Language.GetStringByKey("MONITORING_CONFIG_MSG_DEFINELINKS"), "OK", delegate { OpenDefineTipologiesPage(); }, Constants.Red, Constants.White)
                                };
                                Content = viewMessage;
                                return;
                            }
                        }
                    }
                    // Replaces the list with the parameter view for this configuration.
                    InizilizeConfig(configApp);
                };
                lay.Children.Add(buttonConfig, 0, 0);

                // With an info link the icon takes column 1. Without one, the button spans both
                // columns so the row is filled.
                if (!string.IsNullOrEmpty(configApp.LinkInfo))
                {
                    var image = new Image()
                    {
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        WidthRequest = 40,
                        HeightRequest = 40,
                        Source = "info"
                    };
                    var TapInfo = new TapGestureRecognizer();
                    // The lambda captures this row's configApp, so each icon opens its own link in
                    // the URL popup.
                    TapInfo.Tapped += (s, e) => ViewInfoForConfig(configApp.LinkInfo);
                    image.GestureRecognizers.Add(TapInfo);
                    lay.Children.Add(image, 1, 0);
                }
                else
                {
                    Grid.SetColumnSpan(buttonConfig, 2);
                }

                btnslay.Children.Add(lay);

                if (!string.IsNullOrEmpty(configApp.DescriptionInfo))
                {
                    var lblDescriptionApp = new Label()
                    {
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Start,
                        Style = AppStyles.Label_White_SMALL_Center_Normal,
                        Text = configApp.DescriptionInfo
                    };
                    btnslay.Children.Add(lblDescriptionApp);
                }

                btnsLayout.Children.Add(btnslay);
            }
            layConfig.Children.Add(btnsLayout);

            MainLayoutConfig.Children.Add(layConfig);

            var button = new Button
            {
                Style = AppStyles.Button_BIG_White_Blue,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                Text = Language.GetStringByKey("MAP_CancelAlert"),
                Margin = new Thickness(5, 10, 5, 10),
                BorderWidth = 1
            };
            // Cancel closes the whole modal rather than returning to a previous view.
            button.Clicked += (se, e1) => ClosePage();

            MainLayoutConfig.Children.Add(button);
        }

        /// <summary>
        /// Shows the given URL in a popup in place of the page. The popup's close callback restores
        /// viewMain, so the previous content and its inputs come back unchanged.
        /// </summary>
        private void ViewInfoForConfig(String configUrl)
        {
            viewMessage = new ContentView()
            {
                Content = PopupView.ShowURL(configUrl, (sender, e) => { Content = viewMain; })
            };

            Content = viewMessage;
        }

        /// <summary>
        /// Rebuilds the page for one configuration and seeds the request. The time is chosen in
        /// this order: an explicit RequestTime on the config wins. Otherwise a single keep-alive
        /// typology fixes the time without showing any input. Otherwise any typologies give a
        /// choice list. With no typologies, the user types minutes and seconds.
        /// </summary>
        private void InizilizeConfig(MonitoringConfigApp selectedConfigApp)
        {
            // The ID is stored first so the request targets this config whichever branch follows.
            CreateMonitoringConf.IDMonitoringConfig = selectedConfigApp.ID;
            SelectedConfigApp = selectedConfigApp;

            MainLayoutConfig.Children.Clear();

            var lblTypeConfig = new Label
            {
                Style = AppStyles.Label_White_BIG_Center_Bold,
                Margin = new Thickness(5, 25, 5, 30),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = (App.ScreenWidth / 2 - 10),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                FormattedText = Language.GetFormattedStringByKey("MONITORING_CONFIG_TITLE_PARAM")
            };
            MainLayoutConfig.Children.Add(lblTypeConfig);

            // The letter grid appears only when the config requires a code. The confirm handler
            // enforces the same flag.
            if (selectedConfigApp.Code)
            {
                ViewSelectLetter();
            }

            if (!selectedConfigApp.RequestTime.HasValue)
            {
                // Exactly one keep-alive entry is required. For [KeepAlive, Other] the time is
                // fixed silently, for [Other1, Other2] a choice list appears, and two keep-alive
                // entries also fall through to the list.
                if (selectedConfigApp.UserTypology != null && selectedConfigApp.UserTypology.Count(x => x.Name == MonitoringConfigUserTypologyApp.ValueFixedKeepAlive) == 1)
                {
                    // FirstOrDefault cannot return null here, because the count just checked was
                    // exactly one.
                    CreateMonitoringConf.Time = selectedConfigApp.UserTypology.FirstOrDefault(x => x.Name == MonitoringConfigUserTypologyApp.ValueFixedKeepAlive).RequestTime;
                }
                else if (selectedConfigApp.UserTypology != null && selectedConfigApp.UserTypology.Count > 0)
                {
                    ViewRequestTimeTypologies(selectedConfigApp.UserTypology);
                }
                else
                {
                    ViewRequestTime();
                }
            }
            else
            {
                // With a fixed time no time input is built, so the time warning labels are never
                // created for this config.
                CreateMonitoringConf.Time = selectedConfigApp.RequestTime.Value;
            }

            var button = new Button
            {
                Style = AppStyles.Button_BIG_White_Blue,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                Text = Language.GetStringByKey("MONITORING_CONFIG_CONFRM"),
                Margin = new Thickness(5, 20, 5, 10),
                BorderWidth = 1
            };
            // All validation and the server call happen in this handler. The builders above only
            // collect values.
            button.Clicked += BtnCreateMonitoringAsync;
            MainLayoutConfig.Children.Add(button);

            var buttonClose = new Button
            {
                Style = AppStyles.Button_BIG_White_Blue,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                Text = Language.GetStringByKey("MAP_CancelAlert"),
                Margin = new Thickness(5, 10, 5, 10),
                BorderWidth = 1
            };
            buttonClose.Clicked += (se, e1) => ClosePage();
            MainLayoutConfig.Children.Add(buttonClose);
        }

        /// <summary>
        /// Adds a description and a six-column grid with one button per character of
        /// Constants.Alphabet, filled left to right and then downward.
        /// </summary>
        private void ViewSelectLetter()
        {
            lblLetterDescription = new Label
            {
                Style = AppStyles.Label_White_SMALL_Center_Normal,
                Margin = new Thickness(5, 5, 5, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                Text = Language.GetStringByKey("MONITORING_SELECTLETTERDESCRITPION")
            };
            MainLayoutConfig.Children.Add(lblLetterDescription);

            var grid1safeNetLetters = new Grid
            {
                Padding = 0,
                BackgroundColor = Constants.Transparent,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions = {
                    new ColumnDefinition {Width = new GridLength(16, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(16, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(16, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(16, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(16, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(16, GridUnitType.Star)}
                }
            };

            // x is the column and y the row. The letter at zero-based index n lands at column n %
            // 6, row n / 6, so index 13 goes to column 1, row 2.
            var x = 0;
            var y = 0;
            foreach (char letter in Constants.Alphabet)
            {
                var btnLetter = new Button
                {
                    Style = AppStyles.Button_BIG_Transparent_White_Bold,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Text = letter.ToString().ToUpper()
                };
                // Clears the highlight from every button in the grid first, so only one letter
                // looks selected, then highlights the tapped button and stores its text as the
                // Code.
                btnLetter.Clicked += (sender, e) =>
                {
                    var button = sender as Button;
                    if (button != null)
                    {
                        UnSelectAllLetter(grid1safeNetLetters);
                        button.Style = AppStyles.Button_BIG_Letter_Transparent_LightBlue_Bold;
                        button.BackgroundColor = Color.White;
                        button.TextColor = Constants.LightBlue;
                        // The text was uppercased when the button was created, so Code always
                        // holds the uppercase form. A later tap overwrites it.
                        CreateMonitoringConf.Code = button.Text;
                    }
                };
                grid1safeNetLetters.Children.Add(btnLetter, x, y);
                x += 1;
                if (x == 6)
                {
                    x = 0;
                    y += 1;
                }
            }

            MainLayoutConfig.Children.Add(grid1safeNetLetters);
        }

        /// <summary>
        /// Builds numeric entries for minutes and seconds with captions beneath. They are stored in
        /// fields because the confirm handler converts them into seconds.
        /// </summary>
        private void ViewRequestTime()
        {
            lblTimeDescription = new Label
            {
                Style = AppStyles.Label_White_SMALL_Center_Normal,
                Margin = new Thickness(5, 5, 5, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                Text = Language.GetStringByKey("MONITORING_SELECTTIME")
            };
            MainLayoutConfig.Children.Add(lblTimeDescription);

            // Three columns split 45/10/45: minutes on the left, a gap, seconds on the right. Row
            // 0 holds the entries and row 1 the captions.
            var gridContainer = new Grid
            {
                Padding = 0,
                BackgroundColor = Constants.Transparent,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 250,
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions = {
                    new ColumnDefinition {Width = new GridLength(45, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(10, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(45, GridUnitType.Star) }
                }
            };

            // The numeric keyboard is only a hint. Non-numeric text still reaches the confirm
            // handler, where a failed TryParse counts as 0.
            entryMinute = new Entry
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Placeholder = "00",
                PlaceholderColor = Color.Gray,
                TextColor = Color.Black,
                FontSize = Constants.Big,
                HorizontalTextAlignment = TextAlignment.Center,
                Keyboard = Keyboard.Numeric
            };
            gridContainer.Children.Add(entryMinute, 0, 0);

            var lblDescription1 = new Label
            {
                Style = AppStyles.Label_White_MEDIUMBIG_Center_Normal,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FormattedText = Language.GetFormattedStringByKey("MONITORING_CONFIG_MINUTE")
            };
            MainLayoutConfig.Children.Add(lblDescription1);

            gridContainer.Children.Add(lblDescription1, 0, 1);

            entrySeconds = new Entry
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Placeholder = "00",
                PlaceholderColor = Color.Gray,
                TextColor = Color.Black,
                FontSize = Constants.Big,
                HorizontalTextAlignment = TextAlignment.Center,
                Keyboard = Keyboard.Numeric
            };
            gridContainer.Children.Add(entrySeconds, 2, 0);

            var lblDescription2 = new Label
            {
                Style = AppStyles.Label_White_MEDIUMBIG_Center_Normal,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FormattedText = Language.GetFormattedStringByKey("MONITORING_CONFIG_SECONDS")
            };
            MainLayoutConfig.Children.Add(lblDescription2);

            gridContainer.Children.Add(lblDescription2, 2, 1);

            MainLayoutConfig.Children.Add(gridContainer);
        }

        /// <summary>
        /// Lists one button per typology. Choosing one stores that typology's RequestTime directly
        /// in the request, so no free-time entries are needed.
        /// </summary>
        private void ViewRequestTimeTypologies(List<MonitoringConfigUserTypologyApp> optionTypologies)
        {
            lblTypologyDescription = new Label
            {
                Style = AppStyles.Label_White_SMALL_Center_Normal,
                Margin = new Thickness(5, 5, 5, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                Text = Language.GetStringByKey("MONITORING_CONFIG_SELECTTYPE")
            };
            MainLayoutConfig.Children.Add(lblTypologyDescription);

            // The scroll view lets a long typology list scroll within the outer stack.
            var sv = new ScrollView();

            var optionList = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = (App.ScreenWidth * 0.8),
            };

            foreach (MonitoringConfigUserTypologyApp optionType in optionTypologies)
            {
                var btnOption = new Button
                {
                    Style = AppStyles.Button_BIG_Transparent_LightBlue,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Text = optionType.Name,
                    TextColor = Color.White,
                    Margin = new Thickness(5, 15, 5, 15),
                    BorderColor = Constants.LightBlue,
                    BorderWidth = 1
                };
                // Resets every button in the list, then highlights this one. The lambda captures
                // this iteration's optionType, so each button stores its own typology's time.
                btnOption.Clicked += (s, e) =>
                {
                    UnSelectOptions(optionList);
                    btnOption.BackgroundColor = Color.White;
                    btnOption.TextColor = Constants.LightBlue;
                    // Choosing another option overwrites Time, so the last tap wins.
                    CreateMonitoringConf.Time = optionType.RequestTime;
                };
                optionList.Children.Add(btnOption);
            }
            sv.Content = optionList;

            MainLayoutConfig.Children.Add(sv);
        }

        /// <summary>
        /// Restores the default style and colors of every Button in the grid. Other kinds of
        /// children are ignored.
        /// </summary>
        private void UnSelectAllLetter(Grid grid)
        {
            foreach (var child in grid.Children)
            {
                var button = child as Button;
                if (button != null)
                {
                    button.Style = AppStyles.Button_BIG_Transparent_White_Bold;
                    button.BackgroundColor = Color.Transparent;
                    button.TextColor = Constants.White;
                }
            }
        }

        /// <summary>
        /// Only colors are reset, because option buttons keep their original style while selected.
        /// </summary>
        private void UnSelectOptions(StackLayout sl)
        {
            foreach (var child in sl.Children)
            {
                var button = child as Button;
                if (button != null)
                {
                    button.BackgroundColor = Color.Transparent;
                    button.TextColor = Constants.White;
                }
            }
        }

        void BtnClose_Clicked(object sender, EventArgs e)
        {
            // Event-handler signature around ClosePage.
            ClosePage();
        }

        /// <summary>
        /// Confirm handler. A required letter that is missing turns the letter description red and
        /// stops here. Otherwise Time comes from an earlier selection or from the entries. If it is
        /// still empty, the time and typology descriptions turn red. If not, the request is sent,
        /// and a non-null result opens the monitoring page.
        /// </summary>
        private async void BtnCreateMonitoringAsync(object sender, EventArgs e)
        {
            if (!_alreadyConfirmClicked)
            {
                // The flag is raised before the await and lowered after it, so extra taps during
                // the server call do nothing.
                _alreadyConfirmClicked = true;
                if (string.IsNullOrEmpty(CreateMonitoringConf.Code) && SelectedConfigApp.Code)
                {
                    if (lblLetterDescription != null) lblLetterDescription.Style = AppStyles.Label_LightRed_SMALL_Center_Normal;
                }
                else
                {
                    // Resetting to white clears an earlier red letter warning once a letter has
                    // been chosen.
                    if (lblLetterDescription != null) lblLetterDescription.Style = AppStyles.Label_White_SMALL_Center_Normal;
                    if (!CreateMonitoringConf.Time.HasValue)
                    {
                        // Conversion happens only when at least one entry has text. With both
                        // empty, Time stays null and the warning path runs.
                        if ((entryMinute != null && !string.IsNullOrEmpty(entryMinute.Text)) || (entrySeconds != null && !string.IsNullOrEmpty(entrySeconds.Text)))
                        {
                            int.TryParse(entryMinute?.Text, out int minutes);
                            int.TryParse(entrySeconds?.Text, out int seconds);
                            // Worked values: "2" and empty gives 120, "1" and "30" gives 90, "x"
                            // and "5" gives 5. Once set, Time keeps its value, so a later confirm
                            // skips this conversion and ignores edits to the entries.
                            CreateMonitoringConf.Time = (minutes * 60) + seconds;
                        }
                    }

                    if (CreateMonitoringConf.Time != null)
                    {
                        // Uses the last valid latitude and longitude stored in Settings, converted
                        // to strings, together with the collected request.
                        var monitoringCreated = await MonitoringViewModel.CreateMonitoring(Settings.LastValidLatitude.ToString(), Settings.LastValidLongitude.ToString(), CreateMonitoringConf);
                        // A null result leaves the user on this page with the current inputs.
                        if (monitoringCreated != null)
                            App.DoMonitoringPage(monitoringCreated.ConvertTOView());
                    }
                    else
                    {
                        // Both labels are restyled because either section may be the visible one.
                        // The null checks cover the section that was not built.
                        if (lblTimeDescription != null) lblTimeDescription.Style = AppStyles.Label_LightRed_SMALL_Center_Normal;
                        if (lblTypologyDescription != null) lblTypologyDescription.Style = AppStyles.Label_LightRed_SMALL_Center_Normal;
                    }
                }
                // The flag is cleared whether validation passed or failed, so the user can confirm
                // again after correcting input.
                _alreadyConfirmClicked = false;
            }
        }

        private void TapOpenLink_Tapped(object sender, EventArgs e)
        {
        }

        private void ClosePage()
        {
            // Pops the top modal from the application's main page navigation. The returned task is
            // not awaited, so this method returns immediately.
            Application.Current.MainPage.Navigation.PopModalAsync(); 
        }

        private void OpenDefineTipologiesPage()
        {
            // Restores viewMain first so the popup is removed, then pops the modal and opens the
            // links screen with a null argument.
            Content = viewMain;
            App.Shared.MainPage.Navigation.PopModalAsync(); 
            App.DoSafeNetLinks(null);
        }
    }
}

/*
 * Builds the tiles of a bottom function panel and lets the user grow or shrink that panel by
 * dragging or tapping. ReloadFunctionInApp gathers fixed tiles and tiles gated by
 * App.MonitoringConfigs and App.GroupModule, reorders them from a settings string, and swaps the
 * view model's list only when keys or titles differ. Tile commands either call App helpers or
 * forward to a NewMapPage shown as the current page of a NavigationPage. The pan and tap handlers
 * set the shared direction field, which OpenClosePanel reads to animate the proportional height to
 * 0.70 or 0.30.
 */
namespace Crowd.Alerting.Controls
{
    using System.Collections.Generic;
    using System.Linq;
    using Crowd.Alerting.Helpers;
    using Crowd.Alerting.Models;
    using Crowd.Alerting.Models.Monitoring;
    using Crowd.Alerting.Pages;
    using Crowd.Alerting.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Function panel view.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FunctionPanelView : ContentView
    {
        /// <summary>
        /// Taken from the view's Height on the first pan event and kept from then on, because of
        /// the ?? assignment.
        /// </summary>
        double? layoutHeight;
        /// <summary>
        /// Proportional height read from the AbsoluteLayout bounds when a pan starts; it is the
        /// start value of both animations, so a tap toggle starts from the last pan's value, or 0
        /// before any pan.
        /// </summary>
        double layoutBoundsHeight;
        /// <summary>
        /// Target state: 1 is expanded and -1 is collapsed.
        /// </summary>
        int direction;
        /// <summary>
        /// Direction of the latest pan update: 1 for an upward drag, -1 otherwise.
        /// </summary>
        int directionPan;
        /// <summary>
        /// Proportional heights used as AbsoluteLayout bounds: 70% of the parent when expanded, 30%
        /// when collapsed.
        /// </summary>
        const double layoutPropHeightMax = 0.70;
        const double layoutPropHeightMin = 0.30;

        FunctionPanelViewModel ViewModel;
        
        /// <summary>
        /// Image height is 7% of the screen height, so 800 gives 56.
        /// </summary>
        public double HeigthFunctionImage => (App.ScreenHeight * 7) / 100;

        /// <summary>
        /// Top margin is 3% of the screen height, so 800 gives 24.
        /// </summary>
        public Thickness MarginTopFunctionImage => new Thickness(0, (App.ScreenHeight * 3) / 100, 0, 0);

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Crowd.Alerting.Controls.FunctionPanelView"/> class.
        /// </summary>
        public FunctionPanelView()
        {
            // Starting at -1 means the panel starts collapsed, so the first tap sets direction to
            // 1 and expands it.
            direction = -1;
            directionPan = -1;
            InitializeComponent();
            // The same instance is both the binding context and the field, so later changes to
            // FunctionList and CenterButtonVisible reach the XAML bindings.
            BindingContext = ViewModel = new FunctionPanelViewModel();

            ReloadFunctionInApp();

            ViewModel.CenterButtonVisible = true;
        }

        /// <summary>
        /// Reloads the function in app.
        /// </summary>
        public void ReloadFunctionInApp()
        {
            // These two tiles are always built and come first in the default order.
            var functionItems = new List<FunctionItem>()
            {
                //FUNZIONALITA' FISSE
                new FunctionItem()
                {
                    ImgSVGFunction = "faiSegnalazione.svg",
                    KeyFunction = "NEW_ALERT",
                    TitleFunction = Language.GetStringByKey("Title_NewAlert_Function"),
                    CommandFunction = new Command(OpenNewAlertFunction),
                    HeigthFunctionImg = HeigthFunctionImage,
                    MarginFunctionImg = MarginTopFunctionImage,
                },
                new FunctionItem()
                {
                    ImgSVGFunction = "mieZone.svg",
                    KeyFunction = "MY_ZONE",
                    TitleFunction = Language.GetStringByKey("Title_MyZone_Function"),
                    CommandFunction = new Command(OpenMyZonesFunction),
                    HeigthFunctionImg = HeigthFunctionImage,
                    MarginFunctionImg = MarginTopFunctionImage,
                },
            };

            if (App.MonitoringConfigs != null && App.MonitoringConfigs.Any())
            {
                // Configs with Code false and console disabled give the SEGUIMI tile. Configs with
                // Code true give SEGUIMI+ below, so both tiles appear when both kinds exist.
                if (App.MonitoringConfigs.Any(x => x.Code == false && x.EnableConsole == false))
                {
                    functionItems.Add(new FunctionItem()
                    {
                        ImgSVGFunction = "seguimi.svg",
                        KeyFunction = "SEGUIMI",
                        TitleFunction = Language.GetStringByKey("Title_Seguimi_Function"),
                        CommandFunction = new Command(OpenSeguimiFunction),
                        HeigthFunctionImg = HeigthFunctionImage,
                        MarginFunctionImg = MarginTopFunctionImage,
                    });
                }

                if (App.MonitoringConfigs.Any(x => x.Code == true && x.EnableConsole == false))
                {
                    functionItems.Add(new FunctionItem()
                    {
                        ImgSVGFunction = "seguimi.svg",
                        KeyFunction = "SEGUIMI+",
                        TitleFunction = Language.GetStringByKey("Title_SeguimiPlus_Function"),
                        CommandFunction = new Command(OpenSeguimiPlusFunction),
                        HeigthFunctionImg = HeigthFunctionImage,
                        MarginFunctionImg = MarginTopFunctionImage,
                    });
                }
            }

            //MODULI AIRPORT
            if (App.GroupModule?.Any(x => x.Name == "AIRPORT_SECURITY") == true)
            {
                // Added only when the module list contains this name; a null list skips it through
                // ?. compared with true.
                functionItems.Add(new FunctionItem()
                {
                    ImgSVGFunction = "airport_security.svg",
                    KeyFunction = "AIRPORT_SECURITY",
                    TitleFunction = Language.GetStringByKey("Title_AirportSecurity_Function"),
                    CommandFunction = new Command(() => OpenInformationPack("AIRPORT_SECURITY")),
                    HeigthFunctionImg = HeigthFunctionImage,
                    MarginFunctionImg = MarginTopFunctionImage,
                });
            }

            // Always built and placed last in the default order.
            functionItems.Add(new FunctionItem()
            {
                ImgSVGFunction = "cyber_function.svg",
                KeyFunction = "CYBERBULLYING",
                TitleFunction = Language.GetStringByKey("Title_Cyberbullying_Function"),
                CommandFunction = new Command(OpenCyberbullyingFunction),
                HeigthFunctionImg = HeigthFunctionImage,
                MarginFunctionImg = MarginTopFunctionImage,
            });

            // Pipe-separated keys: "MY_ZONE|NEW_ALERT" yields exactly those two tiles in that
            // order. Unknown keys are dropped, built tiles not named are left out, and a repeated
            // key puts the same instance in twice.
            var orderFunction = Settings.GetParameterValue("FunctionPanel_OrderFunction");

            var tmpOdb = new System.Collections.ObjectModel.ObservableCollection<FunctionItem>();
            if (!string.IsNullOrEmpty(orderFunction))
            {
                tmpOdb = new System.Collections.ObjectModel.ObservableCollection<FunctionItem>(orderFunction.Split('|').ToList().Select(x => functionItems.FirstOrDefault(z => z.KeyFunction == x)).ToList().Where(x => x != null).ToList());
            }
            else
            {
                tmpOdb = new System.Collections.ObjectModel.ObservableCollection<FunctionItem>(functionItems);
            }
            // With more than two tiles, the second tile gets a 10% image with no margin, so 800
            // gives 80; with two or fewer, no tile is enlarged.
            if (tmpOdb.Count > 2)
            {
                tmpOdb[1].HeigthFunctionImg = (App.ScreenHeight * 10) / 100;
                tmpOdb[1].MarginFunctionImg = new Thickness(0);
            }
            // The list is replaced when the item count, order, keys or titles change.
            if (ViewModel.FunctionList != null)
            {
                // Only key and title pairs are compared. When they match, the existing collection
                // and its items are kept and the newly computed image sizes and commands are
                // discarded.
                if (tmpOdb.Count != ViewModel.FunctionList.Count
                    || !tmpOdb.Select(x => new { x.KeyFunction, x.TitleFunction }).SequenceEqual(ViewModel.FunctionList.Select(x => new { x.KeyFunction, x.TitleFunction })))
                {
                    ViewModel.FunctionList = new System.Collections.ObjectModel.ObservableCollection<FunctionItem>(tmpOdb);
                }
            }
            else
            {
                ViewModel.FunctionList = new System.Collections.ObjectModel.ObservableCollection<FunctionItem>(tmpOdb);
            }
        }

        /// <summary>
        /// Open function New Alert
        /// </summary>
        void OpenNewAlertFunction()
        {
            // Acts only when the main page is a NavigationPage whose current page is a NewMapPage;
            // otherwise the tap does nothing.
            if (Application.Current.MainPage is NavigationPage)
            {
                var curPage = ((NavigationPage)Application.Current.MainPage).CurrentPage as NewMapPage;
                if (curPage != null)
                {
                    curPage.BtnNewAlertMoveToMyPosition_Clicked();
                }
            }
        }

        /// <summary>
        /// Open function My Alert
        /// </summary>
        void OpenMyAlertFunction()
        {
            App.DoMyAlert();
        }


        /// <summary>
        /// Open function Monitoring
        /// </summary>
        void OpenSeguimiFunction()
        {
            //Configurazione corretta
            var monitoringConfigApp = App.MonitoringConfigs.FirstOrDefault(x => x.Code == false && x.EnableConsole == false);
            // Uses the first config that matches the same filter that made this tile visible at
            // reload time.
            App.DoMonitoringStartPage(monitoringConfigApp, "SEGUIMI", Language.GetStringByKey("Title_Seguimi_Function"));
        }

        /// <summary>
        /// Open function Monitoring +
        /// </summary>
        void OpenSeguimiPlusFunction()
        {
            //Configurazione corretta
            var monitoringConfigApp = App.MonitoringConfigs.FirstOrDefault(x => x.Code == true && x.EnableConsole == false);
            // Same lookup as SEGUIMI, but for configs with Code true.
            App.DoMonitoringStartPage(monitoringConfigApp, "SEGUIMI+", Language.GetStringByKey("Title_SeguimiPlus_Function"));
        }


        /// <summary>
        /// Open function Cyberbullying
        /// </summary>
        void OpenCyberbullyingFunction()
        {
            App.DoCyberbullyingPage();
        }

        /// <summary>
        /// Open function Information Pack
        /// </summary>
        void OpenInformationPack(string type)
        {
            // Looks up the module by the fixed name AIRPORT_SECURITY rather than by the type
            // argument.
            var moduleSelect = App.GroupModule.FirstOrDefault(x => x.Name == "AIRPORT_SECURITY");
            if (moduleSelect != null)
            {
                var module = moduleSelect;
                if (module != null)
                {
                    App.DoInformationPackModulePage(module);
                }
            }
        }

        /// <summary>
        /// Open function My Zone
        /// </summary>
        void OpenMyZonesFunction()
        {
            // Same NavigationPage and NewMapPage check as the new-alert tile.
            if (Application.Current.MainPage is NavigationPage)
            {
                var curPage = ((NavigationPage)Application.Current.MainPage).CurrentPage as NewMapPage;
                if (curPage != null)
                {
                    curPage.BtnNewZone_Clicked();
                }
            }
        }

        /// <summary>
        /// Pan the specified sender and e.
        /// </summary>
        void PanGestureRecognizer_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // Casts the sender to FunctionPanelView, so this handler works only when attached to
            // this view.
            layoutHeight = layoutHeight ?? (sender as FunctionPanelView).Height;
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    // The animation sets proportional bounds, so this value lies between 0 and 1
                    // once the panel has animated.
                    layoutBoundsHeight = AbsoluteLayout.GetLayoutBounds((sender as FunctionPanelView)).Height;
                    break;

                case GestureStatus.Running:
                    // Each update overwrites the last, so only the final update before completion
                    // counts. A negative TotalY is an upward drag, which expands the panel.
                    directionPan = e.TotalY < 0 ? 1 : -1;

                    break;

                case GestureStatus.Completed:
                    // Both branches end with direction equal to the last pan direction and animate
                    // toward it, even if the panel is already there. A pan with no Running update
                    // reuses the previous directionPan.
                    if (direction != directionPan)
                    {
                        direction = directionPan;
                        OpenClosePanel();
                    }
                    else
                    {
                        OpenClosePanel();
                    }

                    break;
            }
        }

        /// <summary>
        /// Center icon tapped.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        void CenterIcon_Tapped(object sender, System.EventArgs e)
        {
            if (Application.Current.MainPage is NavigationPage)
            {
                var curPage = ((NavigationPage)Application.Current.MainPage).CurrentPage as NewMapPage;
                if (curPage != null)
                {
                    curPage.BtnCenter_Clicked(true);
                }
            }
        }

        /// <summary>
        /// Opens the close panel.
        /// </summary>
        void OpenClosePanel()
        {
            // With x 0.5 and y 1, the panel stays centred horizontally and pinned to the bottom
            // while the animation value i changes its proportional height.
            if (direction > 0)
            {
                var animation = new Animation(i => AbsoluteLayout.SetLayoutBounds(this, new Rectangle(0.5, 1, 1, i)), start: layoutBoundsHeight, end: layoutPropHeightMax);

                // The arrow rotates to 0 when expanded and 180 when collapsed, over the same 100
                // ms as the resize.
                arrow.RotateTo(0, 100);
                // The centre button is hidden while the panel is expanded and shown again when it
                // collapses.
                ViewModel.CenterButtonVisible = false;
                animation.Commit(this, "ExpandAnimantion", length: 100);
            }
            else
            {
                var animation = new Animation(i => AbsoluteLayout.SetLayoutBounds(this, new Rectangle(0.5, 1, 1, i)), start: layoutBoundsHeight, end: layoutPropHeightMin);

                arrow.RotateTo(180, 100);
                ViewModel.CenterButtonVisible = true;
                animation.Commit(this, "ReduceAnimation", length: 100);
            }
        }

        /// <summary>
        /// Clicks the on open close panel.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        void ClickOnOpenClosePanel(object sender, System.EventArgs e)
        {
            // Flips between the two states; values other than 1 and -1 are left as they are before
            // animating.
            if (direction == -1)
            {
                direction = 1;
            }
            else if (direction == 1)
            {
                direction = -1;
            }
            OpenClosePanel();
        }
    }
}

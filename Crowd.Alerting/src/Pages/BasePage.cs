/*
 * Builds a page whose full-size frame holds a stack of content regions and overlays, and slides
 * and shrinks that frame to reveal a side menu grid lying beneath it. Subclasses get a view model
 * created on first use and set as binding context, a set of hidden overlay views placed in an
 * absolute layout inside the frame, and helpers that show or hide two loading spinners. While the
 * page is visible it listens to app resume, push-setting changes and connectivity changes, calling
 * CheckUnsolved or switching the offline alert on and off. OnDisappearing removes every
 * subscription that OnAppearing adds.
 */
using System;
using System.Collections.Generic;
using Crowd.Alerting.Services;
using System.Linq;
using Xamarin.Forms;
using Plugin.Connectivity.Abstractions;
using Plugin.Connectivity;
using Crowd.Alerting.Models;
using Crowd.Alerting.ViewModels;
using Crowd.Alerting.Renderers;
using Plugin.Share;
using Plugin.Share.Abstractions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Controls;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using Plugin.Media;
using Plugin.Geolocator;
using Plugin.StoreReview;
using PanCardView;
using Plugin.Media.Abstractions;

namespace Crowd.Alerting.Pages
{
    public partial class BasePage<T> : MainBaseContentPage where T : BaseViewModel, new()
    {
        /// <summary>
        /// Backing field for ViewModel. It stays null until the getter first runs, and the
        /// finalizer disposes it.
        /// </summary>
        protected T _viewModel;
        public T ViewModel
        {
            get
            {
                // On the first read this creates a T through its parameterless constructor and
                // stores it. Later reads return that same instance. The constructor reads this
                // property to set BindingContext, so the model exists from construction on.
                T localReference = _viewModel;
                if (localReference == null)
                {
                    _viewModel = localReference = new T();
                }
                return localReference;
            }
        }

        public Label lblCurrentAddress = new Label();
        /// <summary>
        /// Corner radius given to MainContent while the menu is open. It is reset to 0 on close.
        /// </summary>
        private const float FlyoutCornerRadius = 25;
        /// <summary>
        /// Duration in milliseconds of both the scale animation and the slide animation in
        /// ToggleFlyout.
        /// </summary>
        uint _flyoutSpeed = 200;
        public bool CloseRight = true;
        public bool CloseLeft = true;
        /// <summary>
        /// Flipped by ToggleFlyout as soon as the animations start, so it holds the target state
        /// even while an animation is still running.
        /// </summary>
        private bool _isFlyoutOpen;
        /// <summary>
        /// Resting scale and X position of MainContent, captured in the constructor before any
        /// animation. Closing the menu animates back to these values.
        /// </summary>
        private double _scale;
        private double _pagePositionX;
        /// <summary>
        /// Horizontal distance MainContent slides when the menu opens. It stays 0 until the first
        /// SizeChanged of MainContent.
        /// </summary>
        private double _flyoutTranslationX;
        FlatEntry txtNewZoneName = new FlatEntry();
        FlatEntry txtNewZoneAddress = new FlatEntry();
        Picker pkAddresses = new Picker();
        public IconSVG SearchMenu;
        private Frame MainContent;
        private Grid Flyout;
        public string ProfileCertifiedRoleImage = string.Empty;
        public IconSVG svgNotificationIcon;
        public StackLayout letterLayout1SafeNet, filterLevelLAYOUT, filterLAYOUT;
        public string selectedUserVehiclePhoto = "";
        public string selectedUserVehiclePlatePhoto = "";

        public string preselectedAddressForZone = "";

        public int timerIntervallTotal = 10;

        public Controls.ImageButton safenetMenu;

        public readonly ContentView BarContentView, TitleContentView, FooterContentView, DetailContentView, DetailNEWView, MainContentView, MenuContentView, TutorialONAppContentView,FlagsContentView, MessageBoxContentView, LoaderView, LoaderViewMap, MonitoredAreaView, IsWorkingShiftsView;
        public ContentView SafeNetContentView;

        public readonly SnackBar SnackBarView;
        public readonly FunctionPanelView FunctionPanelView;
        public Grid GridHeader;

        public Alert alertFromPush;

        public Label labelMonitoredArea, labelIsWorkingShifts;
        private StackLayout layoutMonitoredArea, layoutIsWorkingShifts, layoutGroupService;
        public Grid BaseLayout;

        public Label lblAlertBox, lblAlertStolenBox;
        public StackLayout stAlert, stAlertStolen;

        public bool ZoneFromSearch;

        public List<ZoneAddress> zoneAddresses ;

        /// <summary>
        /// Disposes the lazily created view model when the page is finalized, then clears the
        /// field.
        /// </summary>
        ~BasePage()
        {
            if (_viewModel != null)
            {
                _viewModel.Dispose();
            }
            _viewModel = default;
        }
        /// <summary>
        /// Unsubscribes itself first, so it runs only once, on the first size change. Example: a
        /// MainContent width of 400 gives a slide distance of 300.
        /// </summary>
        private void OnMainContentSizeChanged(object sender, EventArgs e)
        {
            MainContent.SizeChanged -= OnMainContentSizeChanged;
            _flyoutTranslationX = MainContent.Width * .75;

            // Applies only when the flyout holds exactly one child and that child is a Layout. For
            // a flyout 400 wide, diff = 400 - 320 = 80 of right padding, so the menu content fills
            // the left 320.
            if (Flyout.Children.Count == 1 && Flyout.Children[0] is Layout)
            {
                var diff = Flyout.Width - Flyout.Width * .80;
                (Flyout.Children[0] as Layout).Padding = new Thickness(0, 0, diff, 0);
            }
        }

        private void OnToggleMenu(object sender, EventArgs e)
        {
            ToggleFlyout();
        }
 
        /// <summary>
        /// The guard makes a swipe toward the already-reached state do nothing, unlike
        /// OnToggleMenu, which always flips.
        /// </summary>
        private void FlyoutClose(object sender, SwipedEventArgs e)
        {
            if (_isFlyoutOpen)
            {
                ToggleFlyout();
                
            }
        }

        private void FlyoutOpen(object sender, SwipedEventArgs e)
        {
            if (!_isFlyoutOpen)
            {
                ToggleFlyout();

            }
        }
        
        /// <summary>
        /// ScaleTo and TranslateTo are started without being awaited, so both animations run
        /// together. SearchMenu must be assigned before the first toggle, because both branches set
        /// its icon.
        /// </summary>
        private void ToggleFlyout()
        {

            if (_isFlyoutOpen)
            {
                MainContent.ScaleTo(_scale, _flyoutSpeed);
                MainContent.TranslateTo(_pagePositionX, Flyout.TranslationY, _flyoutSpeed);
                MainContent.CornerRadius = 0;
                MainContent.Padding = 0;
                SearchMenu.ResourceId = "menu_icon.svg";

            }
            else
            {
                // With the default resting scale of 1, the frame shrinks to 0.9 and moves right by
                // _flyoutTranslationX, for example 300. This exposes the flyout grid beneath it.
                MainContent.ScaleTo(_scale * 0.9, _flyoutSpeed);
                MainContent.TranslateTo(Flyout.TranslationX + _flyoutTranslationX, Flyout.TranslationY, _flyoutSpeed);
                MainContent.CornerRadius = FlyoutCornerRadius;
                // Rounded corners and 25 of top and bottom padding set the shrunk frame apart from
                // the menu behind it.
                MainContent.Padding = new Thickness(0, 25, 0, 25);
                SearchMenu.ResourceId = "close_white.svg";

            }
            _isFlyoutOpen = !_isFlyoutOpen;

        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }
      
        /// <summary>
        /// Creates every region and overlay first, then nests them: rootLayout goes into the
        /// frame's absolute layout, and the frame goes over the flyout inside BaseLayout. The
        /// loader content is built before the loaders are added, and the offline check runs last,
        /// once the views it may touch exist.
        /// </summary>
        public BasePage()
        {
            BackgroundColor = Constants.LightBlue;
            BindingContext = ViewModel;

            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this.On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            // Vertical stack of regions. It is later placed to fill the frame's absolute layout.
            var rootLayout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0, 0, 0, 0),
                BackgroundColor = Constants.Transparent
            };
            // Replaced by BaseLayout further down, so the grid is the page's final content.
            Content = rootLayout;

            BarContentView = new ContentView();
            rootLayout.Children.Add(BarContentView);

            TitleContentView = new ContentView();
            rootLayout.Children.Add(TitleContentView);

            MainContentView = new ContentView();
            rootLayout.Children.Add(MainContentView);

            FunctionPanelView = new FunctionPanelView();
            FunctionPanelView.IsVisible = false;
            rootLayout.Children.Add(FunctionPanelView);

            FooterContentView = new ContentView();
            rootLayout.Children.Add(FooterContentView);
            FooterContentView.IsVisible = false;

            DetailContentView = new ContentView();
            rootLayout.Children.Add(DetailContentView);
            DetailContentView.IsVisible = false;

            DetailNEWView = new ContentView();
            rootLayout.Children.Add(DetailNEWView);
            DetailNEWView.IsVisible = false;

            MenuContentView = new ContentView();
            rootLayout.Children.Add(MenuContentView);
            MenuContentView.IsVisible = false;

            SafeNetContentView = new ContentView();
            rootLayout.Children.Add(SafeNetContentView);
            SafeNetContentView.IsVisible = false;

            TutorialONAppContentView = new ContentView();
            rootLayout.Children.Add(TutorialONAppContentView);
            TutorialONAppContentView.IsVisible = false;


            LoaderViewMap = new ContentView();
            rootLayout.Children.Add(LoaderViewMap);
            LoaderViewMap.IsVisible = false;

            MonitoredAreaView = new ContentView();
            rootLayout.Children.Add(MonitoredAreaView);
            MonitoredAreaView.IsVisible = false;

            IsWorkingShiftsView = new ContentView();
            rootLayout.Children.Add(IsWorkingShiftsView);
            IsWorkingShiftsView.IsVisible = false;

            LoaderView = new ContentView();
            rootLayout.Children.Add(LoaderView);
            LoaderView.IsVisible = false;


            FlagsContentView = new ContentView();
            rootLayout.Children.Add(FlagsContentView);
            FlagsContentView.IsVisible = false;


            MessageBoxContentView = new ContentView();
            rootLayout.Children.Add(MessageBoxContentView);
            MessageBoxContentView.IsVisible = false;

            SnackBarView = new SnackBar();
            rootLayout.Children.Add(SnackBarView);
            // The snack bar starts closed. Its bounds are set when it is placed in the absolute
            // layout.
            SnackBarView.IsOpen = false;


            BaseLayout = new Grid()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };


            // Menu layer. It sits in the same grid cell as MainContent and is seen only when
            // MainContent is shrunk and moved aside.
            Flyout = new Grid()
            {
                BackgroundColor = Color.Transparent,
                Margin = 0,
                Padding = 0
            };

            SwipeGestureRecognizer swipeGesture = new SwipeGestureRecognizer
            {
                Direction = SwipeDirection.Left
            };

            swipeGesture.Swiped += SwipeGestureMenu_Swiped;

            // The menu gets a callback that toggles the flyout, so a menu action can close it.
            var menuView = new MenuView(() => {
                ToggleFlyout();
            });
            Flyout.Children.Add(menuView);


            // Reads the colour from the application resources by key, so that key must exist when
            // the page is constructed.
            MainContent = new Frame()
            {
                BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["PELVATIX_BLUE"],
                CornerRadius = 0,
                Padding = 0,
                HasShadow = false,
                Margin = 0
            };

            SwipeGestureRecognizer swipeGestureMainContent = new SwipeGestureRecognizer
            {
                Direction = SwipeDirection.Right
            };

            swipeGestureMainContent.Swiped += SwipeMainContent_Swiped;

            var absoluteLayout = new AbsoluteLayout()
            {
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            MainContent.Content = absoluteLayout;




            // Both children share one grid cell. MainContent is added second, so it draws on top
            // of the flyout.
            BaseLayout.Children.Add(Flyout);
            BaseLayout.Children.Add(MainContent);
            Content = BaseLayout;


            // Captured before any animation, while the frame still has its untransformed scale and
            // position.
            _scale = MainContent.Scale;
            _pagePositionX = MainContent.TranslationX;

            MainContent.SizeChanged += OnMainContentSizeChanged;

            // SizeProportional with bounds (0,0,1,1) makes rootLayout fill the whole absolute
            // layout.
            AbsoluteLayout.SetLayoutFlags(rootLayout, AbsoluteLayoutFlags.SizeProportional);
            AbsoluteLayout.SetLayoutBounds(rootLayout, new Rectangle(0, 0, 1, 1));
            absoluteLayout.Children.Add(rootLayout);


            
            // Proportional X=0 and Y=1 pin the footer to the bottom-left corner. Its size is fixed
            // at 120 by 200.
            AbsoluteLayout.SetLayoutFlags(FooterContentView, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);
            AbsoluteLayout.SetLayoutBounds(FooterContentView, new Rectangle(0, 1, 120, 200));
            absoluteLayout.Children.Add(FooterContentView);
            

            // All bounds proportional: centred horizontally (X=0.5), at the bottom (Y=1), full
            // width and 30% of the height.
            AbsoluteLayout.SetLayoutFlags(FunctionPanelView, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(FunctionPanelView, new Rectangle(0.5, 1, 1, 0.3));
            absoluteLayout.Children.Add(FunctionPanelView);

            absoluteLayout.Children.Add(MonitoredAreaView);
            absoluteLayout.Children.Add(IsWorkingShiftsView);

            //ContentViews
            AbsoluteLayout.SetLayoutFlags(DetailContentView, AbsoluteLayoutFlags.SizeProportional);
            // Each of these overlays fills the frame. Children added later draw above earlier
            // ones, so MessageBoxContentView covers the detail, menu, tutorial and flags views.
            AbsoluteLayout.SetLayoutBounds(DetailContentView, new Rectangle(0, 0, 1, 1));
            absoluteLayout.Children.Add(DetailContentView);

            AbsoluteLayout.SetLayoutFlags(DetailNEWView, AbsoluteLayoutFlags.SizeProportional);
            AbsoluteLayout.SetLayoutBounds(DetailNEWView, new Rectangle(0, 0, 1, 1));
            absoluteLayout.Children.Add(DetailNEWView);

            AbsoluteLayout.SetLayoutFlags(MenuContentView, AbsoluteLayoutFlags.SizeProportional);
            AbsoluteLayout.SetLayoutBounds(MenuContentView, new Rectangle(0, 0, 1, 1));
            absoluteLayout.Children.Add(MenuContentView);

            AbsoluteLayout.SetLayoutFlags(SafeNetContentView, AbsoluteLayoutFlags.SizeProportional);
            AbsoluteLayout.SetLayoutBounds(SafeNetContentView, new Rectangle(0, 0, 1, 1));
            absoluteLayout.Children.Add(SafeNetContentView);

            AbsoluteLayout.SetLayoutFlags(TutorialONAppContentView, AbsoluteLayoutFlags.SizeProportional);
            AbsoluteLayout.SetLayoutBounds(TutorialONAppContentView, new Rectangle(0, 0, 1, 1));
            absoluteLayout.Children.Add(TutorialONAppContentView);

            AbsoluteLayout.SetLayoutFlags(FlagsContentView, AbsoluteLayoutFlags.SizeProportional);
            AbsoluteLayout.SetLayoutBounds(FlagsContentView, new Rectangle(0, 0, 1, 1));
            absoluteLayout.Children.Add(FlagsContentView);

            AbsoluteLayout.SetLayoutFlags(MessageBoxContentView, AbsoluteLayoutFlags.SizeProportional);
            AbsoluteLayout.SetLayoutBounds(MessageBoxContentView, new Rectangle(0, 0, 1, 1));
            absoluteLayout.Children.Add(MessageBoxContentView);

            AbsoluteLayout.SetLayoutFlags(SnackBarView, AbsoluteLayoutFlags.All);
            // The snack bar is centred at the bottom, 95% of the width and 10% of the height.
            AbsoluteLayout.SetLayoutBounds(SnackBarView, new Rectangle(0.5, 1, 0.95, 0.1));
            absoluteLayout.Children.Add(SnackBarView);

            // Fills each loader view with its spinner content and sets its bounds before the view
            // is added below.
            ManageLoaderAppereance();
            ManageLoaderMapAppereance();
            ManageMonitoredAreaAppereance();

            // The two loaders are added last, so when visible they draw above every other overlay
            // in the frame.
            absoluteLayout.Children.Add(LoaderView);
            absoluteLayout.Children.Add(LoaderViewMap);
            

            // Checked here because the ConnectivityChanged subscription starts only in
            // OnAppearing. A page built offline therefore shows the offline state at once.
            if (!CrossConnectivity.Current.IsConnected)
            {
                ShowOffline();
            }

        }

        private void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Returning connectivity hides the custom alert. Losing it shows the offline state
            // again.
            if (e.IsConnected)
            {
                HideCustomAlert();
            }
            else
            {
                ShowOffline();
            }
        }

        private void SwipeMainContent_Swiped(object sender, SwipedEventArgs e)
        {
            ToggleFlyout();
        }
        private void SwipeGestureMenu_Swiped(object sender, SwipedEventArgs e)
        {
            ToggleFlyout();
        }
       

        /// <summary>
        /// Mirrors each subscription made in OnAppearing, so handlers do not pile up across
        /// repeated appear and disappear cycles.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            App.OnSleepHandler -= OnSleep;
            App.OnResumeHandler -= OnResume;
            Settings.LastPushDidChange -= CheckUnsolved;
            CrossConnectivity.Current.ConnectivityChanged -= OnConnectivityChanged;
        }
        protected void OnSleep()
        {
        }

        /// <summary>
        /// After the app resumes, repeats the same CheckUnsolved pass that OnAppearing runs.
        /// </summary>
        protected void OnResume()
        {
            CheckUnsolved();
        }

        /// <summary>
        /// Subscribes to app lifecycle, push-setting and connectivity events, then runs
        /// CheckUnsolved at once, so the page is current without waiting for an event.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.OnSleepHandler += OnSleep;
            App.OnResumeHandler += OnResume;

            Settings.LastPushDidChange += CheckUnsolved;
            CrossConnectivity.Current.ConnectivityChanged += OnConnectivityChanged;

            CheckUnsolved();
        }

        /// <summary>
        /// Sets up a small spinner for the map. X and Y are proportional and the size is fixed,
        /// which places a 100 by 100 box in the top-right corner.
        /// </summary>
        public void ManageLoaderMapAppereance()
        {
            AbsoluteLayout.SetLayoutFlags(LoaderViewMap, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);
            AbsoluteLayout.SetLayoutBounds(LoaderViewMap, new Rectangle(1, 0, 100, 100));

            var layout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                BackgroundColor = Constants.Transparent,
                Spacing = 0,
                WidthRequest = 50,
                HeightRequest = 50
            };
            AbsoluteLayout.SetLayoutBounds(LoaderViewMap, new Rectangle(1, 0, 100, 100));
            
            AbsoluteLayout.SetLayoutFlags(layout, AbsoluteLayoutFlags.SizeProportional);
            var spinner = new ActivityIndicator
            {
                IsRunning = true,
                Color = Constants.LightRed,
            };
            layout.Children.Add(spinner);

            // Pushes the map spinner 65 down from the top and 5 in from the right edge.
            LoaderViewMap.Margin = new Thickness(0, 65, 5, 0);
            LoaderViewMap.BackgroundColor = Constants.Transparent;
            LoaderViewMap.Content = layout;
        }

        /// <summary>
        /// Sets up a full-size overlay with a centred spinner, which blocks the content beneath it
        /// while visible.
        /// </summary>
        public void ManageLoaderAppereance()
        {
            AbsoluteLayout.SetLayoutFlags(LoaderView, AbsoluteLayoutFlags.SizeProportional);
            AbsoluteLayout.SetLayoutBounds(LoaderView, new Rectangle(0, 0, 1, 1));

            var layout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0
            };
            AbsoluteLayout.SetLayoutBounds(layout, new Rectangle(0, 0, 1, 1));

            AbsoluteLayout.SetLayoutFlags(layout, AbsoluteLayoutFlags.SizeProportional);
            var spinner = new ActivityIndicator
            {
                IsRunning = true,
                Color = Constants.LightBlue,
            };
            layout.Children.Add(spinner);

            // Black at 60% alpha darkens the page behind the spinner.
            LoaderView.BackgroundColor = Constants.Black.MultiplyAlpha(0.6);
            LoaderView.Content = layout;
        }


        /// <summary>
        /// Shows the overlay immediately. These methods are async void, so callers cannot await
        /// them.
        /// </summary>
        public async void ShowLoader()
        {
            LoaderView.IsVisible = true;
        }

        public async void HideLoader()
        {
            // Keeps the overlay visible for another 260 ms. A ShowLoader call made during this
            // wait is still followed by the overlay being hidden when the delay ends.
            await Task.Delay(260);
            LoaderView.IsVisible = false;
        }

        /// <summary>
        /// Shows and hides only the top-right map spinner, leaving the full-screen loader
        /// untouched.
        /// </summary>
        public async void ShowLoaderMap()
        {
            LoaderViewMap.IsVisible = true;
        }

        public async void HideLoaderMap()
        {
            LoaderViewMap.IsVisible = false;
        }
    }
}

/*
 * Builds the whole visual tree of the subscription management page in code and makes it the page
 * content. Four full-size views are stacked in one AbsoluteLayout: the module list with its top
 * bar, a hidden subscribe panel, a hidden message box host and a hidden loading overlay. Text
 * comes mostly from bindings whose converter receives a translation key as parameter, while the
 * module data comes from binding paths on the BindingContext (AppModules and AppModuleSelected).
 * Taps are routed to page handlers for back, close, trial, subscribe, terms and privacy, and the
 * overlays start invisible so only the main list shows at first.
 */
using System;
using System.Net.Http;
using Crowd.Alerting.Controls;
using Crowd.Alerting.Converter;
using Crowd.Alerting.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Pages.Subscribe
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageSubscriptionPage : BaseContentPage
    {
        /// <summary>
        /// Overlay hosts are kept as fields, unlike the other local views, so they stay reachable
        /// after layout is built; each covers the full page.
        /// </summary>
        private ContentView MainView;
        private ContentView SubscribeContentView;
        private ContentView MessageBoxContentView;
        private ContentView LoaderView;
        /// <summary>
        /// Spinner inside LoaderView; created already running, so showing the loader only needs
        /// LoaderView made visible.
        /// </summary>
        private ActivityIndicator actIndicator;

        public ManageSubscriptionPage(AccountReader account)
        {
            // Loads the XAML-declared part of the page.
            this.InitializeComponent();
        }

        /// <summary>
        /// Builds the layout in a fixed order because AbsoluteLayout draws later children on top:
        /// main view, subscribe panel, message box, loader.
        /// </summary>
        private void InitializeLayout()
        {
            var keyToTString = new KeyToTranslationStringConverter();
            var keyToTFormattedString = new KeyToTranslationFormattedStringConverter();
            var base64ToImageConverter = new Base64ToImageConverter();

            var resources = Resources;
            // ResourceDictionary.Add rejects a key already present, so calling this method a
            // second time on the same page would fail here.
            resources.Add("keyToTString", keyToTString);
            resources.Add("keyToTFormattedString", keyToTFormattedString);
            resources.Add("base64ToImageConverter", base64ToImageConverter);
            this.Resources = resources;
            // On iOS this pads the content away from the notch and status bar areas.
            this.SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            // Styles and colors below are read from the application-wide dictionary; a missing key
            // or a value of another type makes the indexer or the cast throw.
            var appResources = Application.Current.Resources;

            var rootLayout = new AbsoluteLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Main view: top bar and list of modules
            MainView = new ContentView { StyleId = "MainView" };
            AbsoluteLayout.SetLayoutFlags(MainView, AbsoluteLayoutFlags.All);
            // With AbsoluteLayoutFlags.All the rectangle is proportional: x 0, y 0, width 1,
            // height 1 means the view fills the whole root layout.
            AbsoluteLayout.SetLayoutBounds(MainView, new Rectangle(0, 0, 1, 1));

            var mainStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var topBar = new TopBar();
            topBar.SetValue(TopBar.LeftImageProperty, ImageSource.FromFile("frecciabiancosx"));
            topBar.OnLeftItemClicked += BackButton_Tapped;
            // Path "." binds to the BindingContext itself; the converter gets the translation key
            // as its parameter, so the title updates when the context changes.
            topBar.SetBinding(TopBar.TitleTopBarProperty, new Binding(".", converter: keyToTString, converterParameter: "MANAGE_SUBSCRIPTION_TOP_TITLE"));
            mainStack.Children.Add(topBar);

            var contentStack = new StackLayout
            {
                Padding = new Thickness(10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White
            };

            var modulesLayout = new StackLayout { Margin = new Thickness(0, 20, 0, 0) };
            // Each item of AppModules is rendered with the page resource SubscriptionTemplate;
            // that key must already be in Resources or the lookup below throws.
            modulesLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("AppModules"));
            modulesLayout.SetValue(BindableLayout.ItemTemplateProperty, Resources["SubscriptionTemplate"]);
            // BindableLayout shows this template instead of items when AppModules is null or has
            // no elements.
            modulesLayout.SetValue(BindableLayout.EmptyViewTemplateProperty, CreateNoItemsTemplate());
            contentStack.Children.Add(modulesLayout);

            mainStack.Children.Add(contentStack);
            MainView.Content = mainStack;
            rootLayout.Children.Add(MainView);

            // Subscribe panel
            SubscribeContentView = new ContentView { StyleId = "SubscribeContentView", IsVisible = false };
            AbsoluteLayout.SetLayoutFlags(SubscribeContentView, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(SubscribeContentView, new Rectangle(0, 0, 1, 1));

            var subscribeGrid = new Grid();
            // First grid child sits behind the frame in the same cell and fills it with white at
            // 0.4 opacity, dimming the module list without hiding it.
            subscribeGrid.Children.Add(new StackLayout
            {
                BackgroundColor = Color.White,
                Opacity = 0.4,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            });

            // Frame is a sibling of the dimming layer, not its child, so its own Opacity of 1
            // keeps it fully opaque.
            var subscribeFrame = new Frame
            {
                Margin = new Thickness(20, 0, 20, 0),
                Padding = new Thickness(20),
                BackgroundColor = Color.White,
                Opacity = 1,
                BorderColor = (Color)appResources["PELVATIX_BLUE"],
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var panelStack = new StackLayout();

            var headerStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            // StartAndExpand lets the title take the spare width, which pushes the close icon to
            // the right edge.
            var titleLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = (Style)appResources["Title_BlueGreen_Bold"],
                Margin = new Thickness(0, 20, 0, 10)
            };
            titleLabel.SetBinding(Label.TextProperty, new Binding(".", converter: keyToTString, converterParameter: "SUBSCRIBE_MODAL_TITLTE"));
            headerStack.Children.Add(titleLabel);

            var closeIcon = new IconSVG
            {
                WidthRequest = 25,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start
            };
            closeIcon.SetValue(IconSVG.ResourceIdProperty, "close_bluegreen.svg");
            var closeTap = new TapGestureRecognizer();
            closeTap.Tapped += CloseSubscripePanel_Clicked;
            closeIcon.GestureRecognizers.Add(closeTap);
            headerStack.Children.Add(closeIcon);
            panelStack.Children.Add(headerStack);

            var whatGetLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)appResources["Big_Number_BlueGreen"],
                Margin = new Thickness(0, 10, 0, 0)
            };
            whatGetLabel.SetBinding(Label.TextProperty, new Binding(".", converter: keyToTString, converterParameter: "SUBSCRIBE_MODAL_WHATGET_TITLTE"));
            panelStack.Children.Add(whatGetLabel);

            var descriptionLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)appResources["Medium_Description_DarkGray"],
                Margin = new Thickness(0, 0, 0, 10)
            };
            // Resolves against the currently selected module; if AppModuleSelected is null the
            // label stays empty rather than failing.
            descriptionLabel.SetBinding(Label.TextProperty, new Binding("AppModuleSelected.ModuleDescription"));
            panelStack.Children.Add(descriptionLabel);

            var subscribeTitleLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)appResources["Big_Number_BlueGreen"],
                Margin = new Thickness(0, 10, 0, 0)
            };
            // Joins a translated prefix, a literal space and the module title into one label; for
            // a prefix "Subscribe to" and title "Sleep" it reads "Subscribe to Sleep".
            var subscribeTitleText = new FormattedString();
            var subscribePartSpan = new Span();
            subscribePartSpan.SetBinding(Span.TextProperty, new Binding(".", converter: keyToTString, converterParameter: "SUBSCRIBE_MODAL_BTN_SUBSCRIBE_PART1"));
            subscribeTitleText.Spans.Add(subscribePartSpan);
            subscribeTitleText.Spans.Add(new Span { Text = " " });
            var moduleTitleSpan = new Span();
            moduleTitleSpan.SetBinding(Span.TextProperty, new Binding("AppModuleSelected.Title"));
            subscribeTitleText.Spans.Add(moduleTitleSpan);
            subscribeTitleLabel.FormattedText = subscribeTitleText;
            panelStack.Children.Add(subscribeTitleLabel);

            var actionsStack = new StackLayout();

            var trialLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)appResources["MediumBig_Description_Blue"],
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 20, 0, 0)
            };
            trialLabel.SetBinding(Label.TextProperty, new Binding(".", converter: keyToTString, converterParameter: "SUBSCRIBE_MODAL_BTN_TRIAL"));
            // Trial link only shows for modules whose TrialEnabled is true, so its tap handler
            // cannot fire for other modules.
            trialLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("AppModuleSelected.TrialEnabled"));
            var trialTap = new TapGestureRecognizer();
            trialTap.Tapped += StartTrial_Clicked;
            trialLabel.GestureRecognizers.Add(trialTap);
            actionsStack.Children.Add(trialLabel);

            var subscribeButton = new OSIconButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 50,
                Margin = new Thickness(0, 10, 0, 0)
            };
            Grid.SetColumn(subscribeButton, 0);
            // Button caption comes from the selected module, not from a translation key, so each
            // module can carry its own text.
            subscribeButton.SetBinding(OSIconButton.TextButtonProperty, new Binding("AppModuleSelected.BtnSubscribeText"));
            subscribeButton.OnButtonClicked += Subscribe_Clicked;
            subscribeButton.BackColor = (Color)appResources["PELVATIX_BLUEGREEN"];
            actionsStack.Children.Add(subscribeButton);

            var termsLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)appResources["Medium_Description_DarkGray"],
                Margin = new Thickness(0, 10, 0, 10)
            };
            // Terms line is three bound spans joined by literal spaces; only the first and third
            // are styled as links and carry tap recognizers, so the middle connecting text does
            // nothing when tapped.
            var termsText = new FormattedString();

            var termsSpan = new Span
            {
                TextColor = (Color)appResources["PELVATIX_BLUEGREEN"],
                TextDecorations = TextDecorations.Underline
            };
            termsSpan.SetBinding(Span.TextProperty, new Binding(".", converter: keyToTString, converterParameter: "SUBSCRIBE_MODAL_PAYMENT_TERMS_P1"));
            var termsTap = new TapGestureRecognizer();
            termsTap.Tapped += OpenTerms_Tapped;
            // Recognizer is attached to the span itself so only that piece of text opens the
            // terms, not the whole label.
            termsSpan.GestureRecognizers.Add(termsTap);
            termsText.Spans.Add(termsSpan);
            termsText.Spans.Add(new Span { Text = " " });

            var andSpan = new Span();
            andSpan.SetBinding(Span.TextProperty, new Binding(".", converter: keyToTString, converterParameter: "SUBSCRIBE_MODAL_PAYMENT_TERMS_P2"));
            termsText.Spans.Add(andSpan);
            termsText.Spans.Add(new Span { Text = " " });

            var privacySpan = new Span
            {
                TextColor = (Color)appResources["PELVATIX_BLUEGREEN"],
                TextDecorations = TextDecorations.Underline
            };
            privacySpan.SetBinding(Span.TextProperty, new Binding(".", converter: keyToTString, converterParameter: "SUBSCRIBE_MODAL_PAYMENT_TERMS_P3"));
            var privacyTap = new TapGestureRecognizer();
            privacyTap.Tapped += OpenPrivacy_Tapped;
            privacySpan.GestureRecognizers.Add(privacyTap);
            termsText.Spans.Add(privacySpan);

            termsLabel.FormattedText = termsText;
            actionsStack.Children.Add(termsLabel);

            panelStack.Children.Add(actionsStack);
            subscribeFrame.Content = panelStack;
            subscribeGrid.Children.Add(subscribeFrame);
            SubscribeContentView.Content = subscribeGrid;
            // Added after MainView, so when visible it covers and intercepts touches on the list.
            rootLayout.Children.Add(SubscribeContentView);

            // Message box
            MessageBoxContentView = new ContentView { StyleId = "MessageBoxContentView", IsVisible = false };
            AbsoluteLayout.SetLayoutFlags(MessageBoxContentView, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(MessageBoxContentView, new Rectangle(0, 0, 1, 1));
            // Left empty here; whatever is later placed inside it draws above the subscribe panel.
            rootLayout.Children.Add(MessageBoxContentView);

            // Loader
            LoaderView = new ContentView { StyleId = "LoaderView", IsVisible = false };
            AbsoluteLayout.SetLayoutFlags(LoaderView, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(LoaderView, new Rectangle(0, 0, 1, 1));

            // Opacity on a parent multiplies into its children, so the white spinner inside
            // renders at 0.8 effective opacity over the black backdrop.
            var loaderBackground = new StackLayout
            {
                BackgroundColor = Color.Black,
                Opacity = 0.8,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var loaderCenter = new StackLayout
            {
                Padding = new Thickness(30),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            var loaderStack = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            var loaderGrid = new Grid
            {
                Padding = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // A fixed 5-unit top row with a star row below; the spinner goes in row 1, so it sits
            // just below a small gap.
            loaderGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5) });
            loaderGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            // With one column, the star weight of 100 still yields the full width.
            loaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100, GridUnitType.Star) });

            actIndicator = new ActivityIndicator
            {
                StyleId = "actIndicator",
                IsRunning = true,
                Color = Color.White
            };
            Grid.SetRow(actIndicator, 1);
            Grid.SetColumn(actIndicator, 0);
            loaderGrid.Children.Add(actIndicator);

            loaderStack.Children.Add(loaderGrid);
            loaderCenter.Children.Add(loaderStack);
            loaderBackground.Children.Add(loaderCenter);
            LoaderView.Content = loaderBackground;
            // Added last, so while visible the loader lies above every other view and blocks taps
            // on them.
            rootLayout.Children.Add(LoaderView);

            // Assigned only after the tree is complete, replacing any content the page had.
            this.Content = rootLayout;
        }
    }
}

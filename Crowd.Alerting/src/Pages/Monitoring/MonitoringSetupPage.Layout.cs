/*
 * Builds the monitoring setup page in code: a top bar, a scrolling body with minute, letter and
 * time-type sections, each shown or hidden by a bound flag, and a cancel/confirm button row. The
 * main view, a hidden message-box view and a hidden dimmed loader overlay are stacked full-size in
 * an absolute layout. Labels and button texts get their wording from a converter keyed by
 * translation key. Resources are registered first because the helpers look them up while building.
 */
using Crowd.Alerting.Controls;
using Crowd.Alerting.Converter;
using Crowd.Alerting.Models;
using Crowd.Alerting.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Pages.Monitoring
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MonitoringSetupPage : BaseContentPage
    {
        /// <summary>
        /// The message-box and loader views start hidden and, sharing the full-size bounds, cover
        /// the whole page when shown.
        /// </summary>
        private ContentView MainView, MessageBoxContentView, LoaderView;
        private ActivityIndicator actIndicator;
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "keyToTString", new KeyToTranslationStringConverter() },
                { "keyToTFormattedString", new KeyToTranslationFormattedStringConverter() },
                { "base64ToImageConverter", new Base64ToImageConverter() }
            };
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            var topBar = new TopBar();
            topBar.SetBinding(TopBar.TitleTopBarProperty, "TitleMonitoring");

            var titleLabel = CreateTranslatedLabel("MONITORING_CONFIG_TITLE_PARAM", "SubTitle_Blue_Bold");

            // Minutes to monitor
            var timeImage = new Image
            {
                Source = "timeparameter",
                Aspect = Aspect.AspectFit,
                WidthRequest = 200,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            var minuteEntry = new Entry
            {
                Keyboard = Keyboard.Numeric,
                FontSize = 24,
                TextColor = FindResource<Color>("PELVATIX_BLUE"),
                HorizontalTextAlignment = TextAlignment.Center
            };
            minuteEntry.SetBinding(Entry.TextProperty, "MonitoringMinute", BindingMode.TwoWay);

            var minuteFrame = new Frame
            {
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 100,
                HasShadow = false,
                CornerRadius = 10,
                Padding = new Thickness(0),
                BorderColor = FindResource<Color>("PELVATIX_BLUE"),
                Content = minuteEntry
            };

            var minuteLabel = CreateTranslatedLabel("MONITORING_CONFIG_MINUTE", "Description_Blue");
            minuteLabel.TextTransform = TextTransform.Uppercase;

            var insertTimeLayout = new StackLayout
            {
                Children =
                {
                    timeImage,
                    CreateTranslatedLabel("MONITORING_SELECTTIME", "Description_Blue", new Thickness(20, 0, 20, 0)),
                    CreateErrorFrame("ErrorInsertTime"),
                    minuteFrame,
                    minuteLabel
                }
            };
            insertTimeLayout.SetBinding(VisualElement.IsVisibleProperty, "ViewInsertTime");

            // Letter selection
            var letterFlexLayout = CreateChoiceFlexLayout("LetterToChoose");

            var letterListLayout = new StackLayout
            {
                BackgroundColor = FindResource<Color>("LIGHTEST_GRAY"),
                Margin = new Thickness(0, 10, 0, 0),
                Padding = new Thickness(5),
                Children = { letterFlexLayout }
            };

            var selectLetterLayout = new StackLayout
            {
                Margin = new Thickness(0, 20, 0, 0),
                Children =
                {
                    CreateTranslatedLabel("MONITORING_SELECTLETTERDESCRITPION", "Description_Blue", new Thickness(20, 0, 20, 0)),
                    CreateErrorFrame("ErrorSelectLetter"),
                    letterListLayout
                }
            };
            selectLetterLayout.SetBinding(VisualElement.IsVisibleProperty, "ViewSelectLetter");

            // Time type selection
            var timeTypologyFlexLayout = CreateChoiceFlexLayout("MonitoringTimeTypology");

            var configureTypologyLabel = CreateTranslatedLabel("MONITORING_CONFIG_INSERTTYPE", "Link_Blue", new Thickness(20, 10, 20, 0));
            var configureTypologyTap = new TapGestureRecognizer();
            configureTypologyTap.Tapped += ConfigureTypologyTime_Tapped;
            configureTypologyLabel.GestureRecognizers.Add(configureTypologyTap);

            var selectTimeTypeLayout = new StackLayout
            {
                Children =
                {
                    CreateTranslatedLabel("MONITORING_CONFIG_SELECTTYPE", "Description_Blue", new Thickness(20, 0, 20, 0)),
                    CreateErrorFrame("ErrorSelectTimeType"),
                    timeTypologyFlexLayout,
                    configureTypologyLabel
                }
            };
            selectTimeTypeLayout.SetBinding(VisualElement.IsVisibleProperty, "ViewSelectTimeType");

            var scrollContentLayout = new StackLayout
            {
                Children = { titleLabel, insertTimeLayout, selectLetterLayout, selectTimeTypeLayout }
            };

            var scrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = scrollContentLayout
            };

            // Bottom buttons
            var cancelButton = new OSIconButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackColor = FindResource<Color>("LIGHT_GRAY")
            };
            cancelButton.SetBinding(OSIconButton.TextButtonProperty, TranslationBinding("MAP_CancelAlert"));
            cancelButton.OnButtonClicked += BackButton_Tapped;

            var confirmButton = new OSIconButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackColor = FindResource<Color>("PELVATIX_BLUEGREEN")
            };
            confirmButton.SetBinding(OSIconButton.TextButtonProperty, TranslationBinding("MONITORING_CONFIG_CONFRM"));
            confirmButton.OnButtonClicked += OSIconButton_OnButtonClicked;

            var buttonsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(0, 0, 0, 5),
                Children = { cancelButton, confirmButton }
            };

            var bodyLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { scrollView, buttonsLayout }
            };

            var mainLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { topBar, bodyLayout }
            };

            MainView = new ContentView { Content = mainLayout };
            AbsoluteLayout.SetLayoutFlags(MainView, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(MainView, new Rectangle(0, 0, 1, 1));

            MessageBoxContentView = new ContentView { IsVisible = false };
            AbsoluteLayout.SetLayoutFlags(MessageBoxContentView, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(MessageBoxContentView, new Rectangle(0, 0, 1, 1));

            // Loading overlay
            actIndicator = new ActivityIndicator
            {
                IsRunning = true,
                Color = Color.White
            };
            Grid.SetRow(actIndicator, 1);
            Grid.SetColumn(actIndicator, 0);

            var loaderGrid = new Grid
            {
                Padding = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(5) },
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(100, GridUnitType.Star) }
                },
                Children = { actIndicator }
            };

            LoaderView = new ContentView
            {
                IsVisible = false,
                Content = new StackLayout
                {
                    BackgroundColor = Color.Black,
                    Opacity = 0.8,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        new StackLayout
                        {
                            Padding = new Thickness(30),
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            Children =
                            {
                                new StackLayout
                                {
                                    Spacing = 0,
                                    Padding = new Thickness(0),
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    Children = { loaderGrid }
                                }
                            }
                        }
                    }
                }
            };
            AbsoluteLayout.SetLayoutFlags(LoaderView, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(LoaderView, new Rectangle(0, 0, 1, 1));

            var rootLayout = new AbsoluteLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { MainView, MessageBoxContentView, LoaderView }
            };

            // Item templates of the choice lists
            BindableLayout.SetItemTemplate(letterFlexLayout, CreateLetterTemplate());

            BindableLayout.SetItemTemplate(timeTypologyFlexLayout, CreateTypologyTimeItemTemplate());

            Content = rootLayout;
        }

        private T FindResource<T>(string key)
        {
            // Page resources win; otherwise the application dictionary is read, and a key missing
            // there throws.
            if (Resources.TryGetValue(key, out var value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }

        private Binding TranslationBinding(string translationKey)
        {
            // Path "." hands the whole binding context to the converter, with the translation key
            // as its parameter.
            return new Binding(".", converter: FindResource<IValueConverter>("keyToTString"), converterParameter: translationKey);
        }

        private Label CreateTranslatedLabel(string translationKey, string styleKey, Thickness margin = default(Thickness))
        {
            var label = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = margin
            };
            label.SetBinding(Label.TextProperty, TranslationBinding(translationKey));
            label.Style = FindResource<Style>(styleKey);
            return label;
        }

        private Frame CreateErrorFrame(string visibilityPath)
        {
            var frame = new Frame
            {
                HasShadow = false,
                Margin = new Thickness(10),
                CornerRadius = 10,
                Padding = new Thickness(5),
                BackgroundColor = Color.IndianRed
            };
            // VisibleConverter is not in the page dictionary, so it must come from the application
            // resources.
            frame.SetBinding(VisualElement.IsVisibleProperty, new Binding(visibilityPath, converter: FindResource<IValueConverter>("VisibleConverter")));
            frame.Content = CreateTranslatedLabel("MONITORING_ERROR_SETPARAMETER", "Button_White_Bold", new Thickness(20, 0, 20, 0));
            return frame;
        }

        private static FlexLayout CreateChoiceFlexLayout(string itemsSourcePath)
        {
            var flexLayout = new FlexLayout
            {
                Wrap = FlexWrap.Wrap,
                Direction = FlexDirection.Row,
                JustifyContent = FlexJustify.Center,
                AlignItems = FlexAlignItems.Center,
                AlignContent = FlexAlignContent.Start
            };
            flexLayout.SetBinding(BindableLayout.ItemsSourceProperty, itemsSourcePath);
            return flexLayout;
        }
    }


}

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;

using Plugin.Media;
using Plugin.Media.Abstractions;
using Crowd.Alerting.Services;
using Crowd.Alerting.Controls;
using Crowd.Alerting.Converter;
using Xamarin.Essentials;

namespace Crowd.Alerting.Pages
{
    public partial class CreateAlertPage : BaseContentPage
    {
        int numRetry = 0;

        ContentView MainView;
        ContentView cvSelectAlertCategory;
        ContentView cvInsertAlert;
        StackLayout slAdditionalInfoPanel;
        Picker VehiclePicker;
        Entry eTxtDesc;
        ContentView MessageBoxContentView;
        ContentView LoaderView;
        ActivityIndicator actIndicator;

        public CreateAlertPage()
        {
            InitializeComponent();

            this.slAdditionalInfoPanel.BindingContext = UserService.CurrentUser;
        }

        #region Layout
        void InitializeComponent()
        {
            var keyToTString = new KeyToTranslationStringConverter();
            var keyToTFormattedString = new KeyToTranslationFormattedStringConverter();
            var base64ToImageConverter = new Base64ToImageConverter();

            this.Resources = new ResourceDictionary();
            this.Resources.Add("keyToTString", keyToTString);
            this.Resources.Add("keyToTFormattedString", keyToTFormattedString);
            this.Resources.Add("base64ToImageConverter", base64ToImageConverter);

            this.SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            // top bar
            var topBar = new TopBar();
            topBar.SetValue(TopBar.LeftImageProperty, ImageSource.FromFile("frecciabiancosx"));
            topBar.OnLeftItemClicked += this.BackButton_Tapped;
            topBar.SetValue(TopBar.RightImageSVGProperty, "info.svg");
            topBar.OnRightItemClicked += this.TopBar_OnRightItemClicked;
            topBar.SetBinding(TopBar.RightImageVisibleProperty, "OnboardingAvailable");
            topBar.SetBinding(TopBar.TitleTopBarProperty, new Binding(".", converter: keyToTString, converterParameter: "Title_CreateAlert"));

            // emergency number
            var emergencyLabel = new Label
            {
                FontSize = 10,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.DarkRed
            };
            emergencyLabel.SetBinding(Label.FormattedTextProperty, "EmergencyNumberLbl");
            emergencyLabel.SetDynamicResource(VisualElement.StyleProperty, "TabbarCaption");
            var emergencyTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            emergencyTap.Tapped += this.CallNationalEmergengyNumber;
            emergencyLabel.GestureRecognizers.Add(emergencyTap);

            // current position
            var positionGrid = new Grid();
            positionGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            positionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var mapBackground = new Image
            {
                Source = ImageSource.FromFile("backmap"),
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            positionGrid.Children.Add(mapBackground);

            var positionPanel = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(0, 14, 0, 14),
                Margin = new Thickness(0, 20, 0, 20)
            };

            var yourPositionLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
            yourPositionLabel.SetBinding(Label.TextProperty, new Binding(".", converter: keyToTString, converterParameter: "NEWALERT_VIEW_YOURPOS"));
            yourPositionLabel.SetDynamicResource(VisualElement.StyleProperty, "MediumBig_Description_Blue");
            yourPositionLabel.FontAttributes = FontAttributes.Bold;
            positionPanel.Children.Add(yourPositionLabel);

            var currentPositionLabel = new Label
            {
                Margin = new Thickness(0, 5, 0, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 14,
                TextColor = Color.Gray
            };
            currentPositionLabel.SetBinding(Label.TextProperty, "LblCurrentPosition");
            currentPositionLabel.SetDynamicResource(VisualElement.StyleProperty, "TabbarCaption");
            positionPanel.Children.Add(currentPositionLabel);

            positionGrid.Children.Add(positionPanel);

            // category selection
            var categoryGrid = new GridItemView { VerticalOptions = LayoutOptions.FillAndExpand };
            categoryGrid.SetValue(GridItemView.ItemForRowProperty, 3);
            categoryGrid.SetBinding(GridItemView.ItemsSourceProperty, "CategoryList");
            categoryGrid.SetValue(GridItemView.HeaderTemplateProperty, new DataTemplate(this.CreateCategoryHeader));
            categoryGrid.SetValue(GridItemView.ItemTemplateProperty, new DataTemplate(this.CreateCategoryItem));

            this.cvSelectAlertCategory = new ContentView
            {
                Padding = new Thickness(10, 0, 10, 20),
                Content = categoryGrid
            };

            // alert insertion
            var insertPanel = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };

            var categoryHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center
            };

            var categoryImage = new Image
            {
                HeightRequest = 60,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 60
            };
            Grid.SetColumn(categoryImage, 0);
            categoryImage.SetBinding(Image.SourceProperty, new Binding("AlertCategorySelected.PinImage64String_ImageCategory", converter: base64ToImageConverter));
            categoryHeader.Children.Add(categoryImage);

            var categoryTexts = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(categoryTexts, 1);

            var categoryCaption = new Label();
            categoryCaption.SetBinding(Label.TextProperty, new Binding(".", converter: keyToTString, converterParameter: "AlertCreation_Category"));
            categoryCaption.SetDynamicResource(VisualElement.StyleProperty, "MediumBig_Description_Blue");
            categoryTexts.Children.Add(categoryCaption);

            var categoryDescription = new Label();
            categoryDescription.SetBinding(Label.FormattedTextProperty, new Binding("AlertCategorySelected.ViewCategoryDescription", converter: keyToTFormattedString));
            categoryDescription.SetDynamicResource(VisualElement.StyleProperty, "Medium_Description_Blue");
            categoryTexts.Children.Add(categoryDescription);

            categoryHeader.Children.Add(categoryTexts);
            insertPanel.Children.Add(categoryHeader);

            // sub categories
            var subCategoryPanel = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            Grid.SetRow(subCategoryPanel, 0);
            Grid.SetColumn(subCategoryPanel, 1);
            subCategoryPanel.SetBinding(VisualElement.IsVisibleProperty, "CanSelectSubCategory");

            var subCategoryCaption = new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalTextAlignment = TextAlignment.Center
            };
            subCategoryCaption.SetBinding(Label.TextProperty, new Binding(".", converter: keyToTString, converterParameter: "MEX_ExplainSeletSubCategory"));
            subCategoryCaption.SetDynamicResource(VisualElement.StyleProperty, "SubTitle_Blue_Bold");
            subCategoryPanel.Children.Add(subCategoryCaption);

            var subCategoryLayout = new FlexLayout
            {
                Margin = new Thickness(5),
                Direction = FlexDirection.Row,
                Wrap = FlexWrap.Wrap,
                AlignItems = FlexAlignItems.Stretch,
                JustifyContent = FlexJustify.SpaceAround
            };
            subCategoryLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("AlertCategorySelected.SubCategories", converter: (IValueConverter)Application.Current.Resources["VisibleConverter"]));
            subCategoryLayout.SetBinding(BindableLayout.ItemsSourceProperty, "AlertCategorySelected.SubCategories");
            subCategoryLayout.SetDynamicResource(VisualElement.StyleProperty, "StackGray");
            BindableLayout.SetItemTemplate(subCategoryLayout, new DataTemplate(this.CreateSubCategoryItem));
            subCategoryPanel.Children.Add(subCategoryLayout);

            insertPanel.Children.Add(subCategoryPanel);

            // additional information
            this.slAdditionalInfoPanel = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            this.slAdditionalInfoPanel.SetBinding(VisualElement.IsVisibleProperty, "ViewAdditionalInfoPanel");
            insertPanel.Children.Add(this.slAdditionalInfoPanel);

            // vehicle selection
            var vehiclePanel = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            vehiclePanel.SetBinding(VisualElement.IsVisibleProperty, "StolenCategory");

            var vehicleCaption = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Gray
            };
            vehicleCaption.SetBinding(Label.TextProperty, new Binding(".", converter: keyToTString, converterParameter: "MAP_AlertLabelSelectVehicle"));
            vehicleCaption.SetBinding(VisualElement.IsVisibleProperty, "ViewUserVeicholSelect");
            vehicleCaption.SetDynamicResource(VisualElement.StyleProperty, "TabbarCaption");
            vehiclePanel.Children.Add(vehicleCaption);

            this.VehiclePicker = new Picker
            {
                ItemDisplayBinding = new Binding("VehicleName"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            this.VehiclePicker.SetBinding(Picker.ItemsSourceProperty, "UserVehicles");
            this.VehiclePicker.SetBinding(VisualElement.IsVisibleProperty, "ViewUserVeicholSelect");
            this.VehiclePicker.SelectedIndexChanged += this.UserVehiclesChanged;
            vehiclePanel.Children.Add(this.VehiclePicker);

            insertPanel.Children.Add(vehiclePanel);

            // description
            var detailCaption = new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalTextAlignment = TextAlignment.Center
            };
            detailCaption.SetBinding(Label.TextProperty, new Binding(".", converter: keyToTString, converterParameter: "MEX_ExplainDetail"));
            detailCaption.SetDynamicResource(VisualElement.StyleProperty, "SubTitle_Blue_Bold");
            insertPanel.Children.Add(detailCaption);

            this.eTxtDesc = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand };
            this.eTxtDesc.SetDynamicResource(VisualElement.StyleProperty, "Entry_White_MEDIUM_Left");
            this.eTxtDesc.HeightRequest = 80;
            this.eTxtDesc.Keyboard = Keyboard.Text;
            this.eTxtDesc.MaxLength = 199;
            this.eTxtDesc.SetBinding(Entry.PlaceholderProperty, new Binding(".", converter: keyToTString, converterParameter: "MAP_EntryEventPlaceHolder"));
            insertPanel.Children.Add(this.eTxtDesc);

            // photo
            var photoPanel = new StackLayout { Orientation = StackOrientation.Horizontal };

            var takePhotoIcon = new IconSVG
            {
                HeightRequest = 80,
                WidthRequest = 80
            };
            takePhotoIcon.SetValue(IconSVG.ResourceIdProperty, "take_photo.svg");
            var takePhotoTap = new TapGestureRecognizer();
            takePhotoTap.Tapped += this.ImageClickPhotoActionSheetClicked;
            takePhotoIcon.GestureRecognizers.Add(takePhotoTap);
            photoPanel.Children.Add(takePhotoIcon);

            var takePhotoCaption = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(0, 15, 0, 0),
                FontSize = 14
            };
            takePhotoCaption.SetBinding(Label.TextProperty, new Binding(".", converter: keyToTString, converterParameter: "MEX_ShootPhoto"));
            takePhotoCaption.TextColor = (Color)Application.Current.Resources["DARK_GRAY"];
            takePhotoCaption.SetDynamicResource(VisualElement.StyleProperty, "TabbarCaption");
            photoPanel.Children.Add(takePhotoCaption);

            insertPanel.Children.Add(photoPanel);

            var pickedPhotoContainer = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(5)
            };
            pickedPhotoContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            pickedPhotoContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var pickedPhotoGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(2)
            };
            Grid.SetRow(pickedPhotoGrid, 0);
            Grid.SetColumn(pickedPhotoGrid, 0);
            pickedPhotoGrid.SetBinding(VisualElement.IsVisibleProperty, "ViewPickedPhoto");
            pickedPhotoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            pickedPhotoGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            var deletePhotoTap = new TapGestureRecognizer();
            deletePhotoTap.Tapped += this.DeletePhotoPicked;
            pickedPhotoGrid.GestureRecognizers.Add(deletePhotoTap);

            var pickedPhoto = new Image
            {
                HeightRequest = 100,
                Opacity = 0.7,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                WidthRequest = 100
            };
            pickedPhoto.SetBinding(Image.SourceProperty, new Binding("SeletedPhoto", converter: base64ToImageConverter));
            Grid.SetRow(pickedPhoto, 0);
            Grid.SetColumn(pickedPhoto, 0);
            pickedPhotoGrid.Children.Add(pickedPhoto);

            var deletePhotoImage = new Image
            {
                Source = ImageSource.FromFile("cestinofoto"),
                HeightRequest = 60,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 60
            };
            Grid.SetRow(deletePhotoImage, 0);
            Grid.SetColumn(deletePhotoImage, 0);
            pickedPhotoGrid.Children.Add(deletePhotoImage);

            pickedPhotoContainer.Children.Add(pickedPhotoGrid);
            insertPanel.Children.Add(pickedPhotoContainer);

            // buttons
            var buttonsPanel = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HeightRequest = 60,
                Margin = new Thickness(0, 0, 0, 5)
            };

            var cancelButton = new OSIconButton { HorizontalOptions = LayoutOptions.FillAndExpand };
            cancelButton.SetBinding(OSIconButton.TextButtonProperty, new Binding(".", converter: keyToTString, converterParameter: "MAP_CancelAlert"));
            cancelButton.OnButtonClicked += this.CancelClicked;
            cancelButton.BackColor = (Color)Application.Current.Resources["LIGHT_GRAY"];
            buttonsPanel.Children.Add(cancelButton);

            var insertButton = new OSIconButton { HorizontalOptions = LayoutOptions.FillAndExpand };
            insertButton.SetBinding(OSIconButton.TextButtonProperty, new Binding(".", converter: keyToTString, converterParameter: "MAP_InsertAlert"));
            insertButton.OnButtonClicked += this.InsertClicked;
            insertButton.SetBinding(VisualElement.IsEnabledProperty, "EnableInsert");
            insertButton.BackColor = (Color)Application.Current.Resources["ONESAFE_BLUEGREEN"];
            buttonsPanel.Children.Add(insertButton);

            insertPanel.Children.Add(buttonsPanel);

            this.cvInsertAlert = new ContentView
            {
                Margin = new Thickness(0, 10, 0, 10),
                Padding = new Thickness(10, 0, 10, 0),
                IsVisible = false,
                Content = new ScrollView { Content = insertPanel }
            };

            // page body
            var bodyPanel = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(10),
                Margin = new Thickness(5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            bodyPanel.Children.Add(emergencyLabel);
            bodyPanel.Children.Add(positionGrid);
            bodyPanel.Children.Add(this.cvSelectAlertCategory);
            bodyPanel.Children.Add(this.cvInsertAlert);

            var mainPanel = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            mainPanel.Children.Add(topBar);
            mainPanel.Children.Add(bodyPanel);

            this.MainView = new ContentView { Content = mainPanel };
            AbsoluteLayout.SetLayoutFlags(this.MainView, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(this.MainView, new Rectangle(0, 0, 1, 1));

            // message box
            this.MessageBoxContentView = new ContentView { IsVisible = false };
            AbsoluteLayout.SetLayoutFlags(this.MessageBoxContentView, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(this.MessageBoxContentView, new Rectangle(0, 0, 1, 1));

            // loader
            this.actIndicator = new ActivityIndicator
            {
                IsRunning = true,
                Color = Color.White
            };
            Grid.SetRow(this.actIndicator, 1);
            Grid.SetColumn(this.actIndicator, 0);

            var loaderGrid = new Grid
            {
                Padding = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            loaderGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5) });
            loaderGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            loaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100, GridUnitType.Star) });
            loaderGrid.Children.Add(this.actIndicator);

            var loaderInner = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            loaderInner.Children.Add(loaderGrid);

            var loaderCenter = new StackLayout
            {
                Padding = new Thickness(30),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            loaderCenter.Children.Add(loaderInner);

            var loaderBackground = new StackLayout
            {
                BackgroundColor = Color.Black,
                Opacity = 0.8,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            loaderBackground.Children.Add(loaderCenter);

            this.LoaderView = new ContentView
            {
                IsVisible = false,
                Content = loaderBackground
            };
            AbsoluteLayout.SetLayoutFlags(this.LoaderView, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(this.LoaderView, new Rectangle(0, 0, 1, 1));

            var rootLayout = new AbsoluteLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            rootLayout.Children.Add(this.MainView);
            rootLayout.Children.Add(this.MessageBoxContentView);
            rootLayout.Children.Add(this.LoaderView);

            this.Content = rootLayout;
        }
        #endregion

        #region Methods

        protected override async void LoadControl()
        {
            await this.UpdateLabelCurrentPosition();
        }
        #endregion

        #region Buttons Events       
        public void CancelClicked()
        {
            OSAlertsHelper.ClearPage(AlertService.TemporaryAlert);
            Navigation.PopModalAsync();
        }

        public void InsertClicked()
        {
            this.ValidateData();
        }

        public void UserVehiclesChanged(object sender, EventArgs e)
        {
            //a user has selected another user vehicle... the content of the VEHICLE INFROMATION FORM must be updated
            AlertService.TemporaryAlert.Targa = ((UserVehicle)VehiclePicker.SelectedItem).TargaAlfanumerica;

            slAdditionalInfoPanel.BindingContext = null;
            slAdditionalInfoPanel.BindingContext = AlertService.TemporaryAlert;

            base.BindInformativa("", new InformativaModel
            {
                Platform = (int)Helpers.InformativePlatform.MOBILE,
                Lingua = CrowdResources.SelectedLanguage,
                Tipo = (int)Helpers.InformativeType.STOLEN_VEHICLE_DATA
            });

            pnlVehicleSelect.IsVisible = ((List<UserVehicle>)VehiclePicker.ItemsSource).Count > 1;
        }
        #endregion

        #region Miscellaneous       
        async Task UpdateLabelCurrentPosition()
        {

            if (Device.RuntimePlatform == Device.iOS && base.Body is OSBodyViewModel)
            {
                var osBody = (OSBodyViewModel)base.Body;
                ///58 è la barra di navigazione, 1 è un bordo di sopoortazione
                this.LoaderView.HeightRequest = base.MainView.Height - osBody.NavigationContainer.Height - 59;
                this.ContentScroll.HeightRequest = (base.MainView.Height - osBody.NavigationContainer.Height) * 0.4;
            }

            try
            {
                //get location
                await AlertService.GetLocation();

                if (AlertService.TemporaryAlert.VehicleLocation.GeoPosition != null)
                {
                    //find adress of the location
                    AlertService.TemporaryAlert.VehicleLocation.EnrichWithGeocoderInformation();

                    //adjust caption
                    this.GetDeviceLocationCaption();

                }

                this.InitializePage();

                this.MainView.BindingContext = null;
                this.MainView.BindingContext = AlertService.TemporaryAlert;

                /*** INIT DEVICE CAMERA ***/
                if (CrossMedia.Current.IsTakePhotoSupported)
                {
                    Console.WriteLine("No Camera available.");
                }
                else
                {
                    AlertService.TemporaryAlert.ViewCameraButton = false;
                }
                /***********/

            }
            catch (Exception)
            {
                /* retry */
                this.numRetry = this.numRetry + 1;
                //after 10 retries show Geopositionig alert and return
                if (this.numRetry >= 10)
                {
                    OSAlertsHelper.ShowAlertDialog(CrowdResources.GetTranslation("TITLE_ALERT_WIND"), CrowdResources.GetTranslation("AlertMessageAcquiringGeoposition"), "Azure_Crowd@");
                    return;
                }
                else
                {
                    await this.UpdateLabelCurrentPosition();
                }

            }

            // if we don't have a geoposition we inform the user
            if (AlertService.TemporaryAlert.VehicleLocation.GeoPosition == null)
            {
                this.LoaderView.IsVisible = false;
                this.MainView.Opacity = 0.3;
                return;
            }
            else
            {
                if (AlertService.TemporaryAlert.VehicleLocation.GeoPosition != null)
                {
                    this.CheckIsInParking();
                }
            }

            this.LoaderView.IsVisible = false;
            this.MainView.Opacity = 1;
        }
        void InitializePage()
        {
            base.ShowOverlay = true;

            AlertService.TemporaryAlert.MapUrl = "";

            //descrizione tipo evento
            base.BindInformativa("", new InformativaModel
            {
                Platform = (int)Helpers.InformativePlatform.MOBILE,
                Lingua = CrowdResources.SelectedLanguage,
                Tipo = (int)Helpers.InformativeType.CATEGORY
            });

            //descrizione dettaglio evento
            base.BindInformativa("", new InformativaModel
            {
                Platform = (int)Helpers.InformativePlatform.MOBILE,
                Lingua = CrowdResources.SelectedLanguage,
                Tipo = (int)Helpers.InformativeType.CATEGORY_DETAIL
            });

            //descrizione mappa
            base.BindInformativa("", new InformativaModel
            {
                Platform = (int)Helpers.InformativePlatform.MOBILE,
                Lingua = CrowdResources.SelectedLanguage,
                Tipo = (int)Helpers.InformativeType.MAP_HELP
            });

            base.BindInformativa("", new InformativaModel
            {
                Platform = (int)Helpers.InformativePlatform.MOBILE,
                Lingua = CrowdResources.SelectedLanguage,
                Tipo = (int)Helpers.InformativeType.STOLEN_VEHICLE_DATA
            });

        }
        void GetDeviceLocationCaption()
        {
            if (AlertService.TemporaryAlert.VehicleLocation.GeoPosition == null)
                AlertService.TemporaryAlert.LblCurrentPosition = "";
            else
            {
                AlertService.TemporaryAlert.GetIndirizzoFormatted();

                if (string.IsNullOrEmpty(AlertService.TemporaryAlert.LblCurrentPosition))
                    AlertService.TemporaryAlert.LblCurrentPosition =
                        $"{AlertService.TemporaryAlert.VehicleLocation.GeoPosition.Coordinates.Latitude}, {AlertService.TemporaryAlert.VehicleLocation.GeoPosition.Coordinates.Longitude}";


            }
        }
        void ValidateData()
        {
            if (AlertService.TemporaryAlert.VehicleLocation.GeoPosition == null)
            {
                this.ShowMessageFail(CrowdResources.GetTranslation("AlertMessageAcquiringGeoposition"), CrowdResources.GetTranslation("TITLE_ALERT_WIND"));
                return;
            }

            /**
             * if the selected category has sub categories we need to be sure to get a valid selection
             * where a valid selection is determined by the following rules:
             *  1) the user must select at least one of the sub categories
             *  2) the user can select a maximum of two of the subcategories and these two subcategories must not be excluding each other
             */
            if (AlertService.TemporaryAlert.AlertCategorySelected.HasSubCategories)
            {
                if (AlertService.TemporaryAlert.AlertCategorySelected.SearchDataRestoreFrontiera.Count == 0)
                {
                    this.ShowMessageFail(CrowdResources.GetTranslation("InvalidSubCategories"), CrowdResources.GetTranslation("INFO_ALERT_WIND"));
                    return;
                }
                else
                {
                    //there is at least 1 subcategorie in the list

                    if (AlertService.TemporaryAlert.AlertCategorySelected.SearchDataRestoreFrontiera.Count == 2)
                    {
                        if (AlertService.TemporaryAlert.AlertCategorySelected.SearchDataRestoreFrontiera[0].MacroCategoria == AlertService.TemporaryAlert.AlertCategorySelected.SearchDataRestoreFrontiera[1].MacroCategoria)
                        {
                            this.ShowMessageFail(CrowdResources.GetTranslation("InvalidSubCategories"), CrowdResources.GetTranslation("INFO_ALERT_WIND"));
                            return;
                        }
                    }
                }
            }

            if (AlertService.TemporaryAlert.AlertCategorySelected.Codice != "ALTRO")
            {
                if (string.IsNullOrEmpty(AlertService.TemporaryAlert.Targa))
                {
                    this.ShowMessageFail(CrowdResources.GetTranslation("PLATE_INVALID"));
                    return;
                }

                if (!CrowdNumbers.IsPlate(AlertService.TemporaryAlert.Targa))
                {
                    this.ShowMessageFail(CrowdResources.GetTranslation("PLATE_INVALID"));
                    return;
                }
            }

            /** codice speciale */
            if (AlertService.TemporaryAlert.SpecialTag == Helpers.CATEGORY_TAG_SPECIAL)
            {
                if (string.IsNullOrEmpty(AlertService.TemporaryAlert.ImagePicked1String64) &&
                    string.IsNullOrEmpty(AlertService.TemporaryAlert.ImagePicked2String64) &&
                    string.IsNullOrEmpty(AlertService.TemporaryAlert.ImagePicked3String64))
                {
                    this.ShowMessageFail(CrowdResources.GetTranslation("InvalidSpecialAlertPhoto"));
                    return;
                }
            }

            if (!AlertService.TemporaryAlert.IsSupervised && !AlertService.TemporaryAlert.IsPublic)
            {
                this.ShowMessageFail(CrowdResources.GetTranslation("AlertMessageNoPublicSupervised"));
            }
            else
            {
                // a user cannot create a public alert without having filled the chosen vehicle data
                if (AlertService.TemporaryAlert.IsPublic)
                {
                    if (!this.IsVehicleInformationCompleted())
                    {
                        OSAlertsHelper.ShowAlertDialogWithResult(
                            CrowdResources.GetTranslation("TitleIncompleteVehicleInfo"),
                            CrowdResources.GetTranslation("AskForForceInsertWithIncompleteInfo"),
                            CrowdResources.GetTranslation("AlertButtonYes"),
                            CrowdResources.GetTranslation("AlertButtonNo")).ContinueWith(x =>
                            {
                                if (x.Result == true) AlertService.InsertInServer();
                            });
                        return;
                    }
                    //multiple targa raccolto durante il lost&found, da inviare durante la insert in un array separato dalle alert standard
                    if (AlertService.TemporaryAlert.AlertCategorySelected.Codice == Constants.CATEGORY_LOSTANDFOUND)
                    {
                        AlertService.TemporaryAlert.RicercaDati = "true";
                        AlertService.TemporaryAlert.AdditionalInformation = AlertService.TemporaryAlert.Targa;
                    }
                    else
                    {
                        //se categoria stoviglie && !isRegistered allora invio  qualunque targa valida
                        if (AlertService.TemporaryAlert.AlertCategorySelected.Codice == "STOVIGLIE" && !AlertService.OneSafeIsRegistered)
                        {
                            //insert di eventi stoviglie da utenti non registrati
                            AlertService.InsertInServer();

                            return;
                        }

                        bool __IsCliente = AlertService.TemporaryAlert.AlertCategorySelected.Codice == "CLIENTE" ||
                                           AlertService.TemporaryAlert.AlertCategorySelected.Codice == "SMCLIENTE";

                        var __cond1 = UserService.CurrentUser.UserVehicles.FindAll(x => AlertService.CompareBetweenPlate(x.TargaAlfanumerica, AlertService.TemporaryAlert.Targa)).Count > 0;
                        var __cond2 = __IsCliente;

                        if (__cond1 && !__cond2)
                        {
                            this.ShowMessageFail(CrowdResources.GetTranslation("UserVehicle_IsYourPlate"));
                        }
                        else
                        {
                            AlertService.INS_ViaInfrazioniInviate(AlertService.TemporaryAlert);
                        }
                    }
                }
                else AlertService.InsertInServer();
            }
        }
        async void CheckIsInParking()
        {
            if (this.IsVehicleInParking())
            {
                var message = "";
                switch (AlertService.TemporaryAlert.CarsInSosta)
                {
                    case 0: message = CrowdResources.GetTranslation("AlertMessage_InParkNoCarsInIt"); break;
                    case 1: message = CrowdResources.GetTranslation("AlertMessage_InPark1Car"); break;
                    default: message = string.Format(CrowdResources.GetTranslation("AlertMessage_InParkCarsOn"), AlertService.TemporaryAlert.CarsInSosta); break;
                }
                await OSAlertsHelper.ShowAlertDialogWithResult(CrowdResources.GetTranslation("TITLE_INFO_WIND_ALERT"), message);
            }
            else
            {
                AlertService.TemporaryAlert.CarsInSosta = 0;
            }
        }

        #endregion     
        void ImageClickPhotoActionSheetClicked(object sender, EventArgs e)
        {
            AlertService.GetPhoto();
        }

        void DeletePhotoPicked(object sender, EventArgs e)
        {
            CrowdResources.KillAperturaCameraPermessoCamera = true;

            var alert = AlertService.TemporaryAlert;

            var id = ((Element)sender).StyleId;
            switch (id)
            {
                case "1":
                    alert.ImagePicked1 = null;
                    alert.ImagePicked1String64 = string.Empty;
                    break;
                case "2":
                    alert.ImagePicked2 = null;
                    alert.ImagePicked2String64 = string.Empty;
                    break;
                case "3":
                    alert.ImagePicked3 = null;
                    alert.ImagePicked3String64 = string.Empty;
                    break;
            }

            this.MainView.BindingContext = null;
            this.MainView.BindingContext = AlertService.TemporaryAlert;
        }

        async void CallNationalEmergengyNumber(object sender, EventArgs e)
        {
            string staImpostatoNumeroPoliziaLocale = UserService.CurrentUser.ProvinciaPolizia_Telefono == CrowdResources.GetTranslation("LblCurrentPosition_act") ? "110" : UserService.CurrentUser.ProvinciaPolizia_Telefono;
            string numeroPoliziaDaChiamare = Crowd.Alerting.Helpers.IsThereACallModule() ? staImpostatoNumeroPoliziaLocale : CrowdResources.GetTranslation("LblCurrentPosition_act");

            if (emergencyNumberLbl.Text != numeroPoliziaDaChiamare)
            {
                await Navigation.PushModalAsync(new CallPolice(emergencyNumberLbl.Text));
            }
            else
            {
                if (Crowd.Alerting.Helpers.IsThereACallModule())
                {
                    await Launcher.OpenAsync("tel:" + staImpostatoNumeroPoliziaLocale);
                }
                else
                {
                    OSAlertsHelper.ShowOKAlert(CrowdResources.GetTranslation("TXT_ERROR"), CrowdResources.GetTranslation("InvalidPhoneNumber"));
                }
            }
        }
    }
}

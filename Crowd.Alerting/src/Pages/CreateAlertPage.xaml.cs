/*
 * Builds a modal alert-creation screen in code and drives it through a CreateAlertViewModel. On
 * load it shows a loader, fills the position caption, loads the category data and the user's
 * vehicles, then warns when no coordinates are stored. Tapping a category swaps the category grid
 * for the insert form, which collects a sub category, a vehicle, a description and an optional
 * camera photo kept as base64. Insert validates the form, sends the alert with the stored
 * coordinates and closes the modal on success. Errors appear in a full-page message box drawn over
 * the main view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;

using Plugin.Media;
using Plugin.Media.Abstractions;
using Crowd.Alerting.Services;
using Crowd.Alerting.Controls;
using Crowd.Alerting.Converter;
using Xamarin.Essentials;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.ViewModels;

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
        /// <summary>
        /// Description text, capped at 199 characters; it is read straight from the control at
        /// insert time, not through a binding.
        /// </summary>
        Entry eTxtDesc;
        ContentView MessageBoxContentView;
        /// <summary>
        /// Dimmed full-page overlay shown while loading or inserting; it is added last to the root
        /// layout, so it also covers the message box.
        /// </summary>
        ContentView LoaderView;
        ActivityIndicator actIndicator;
        StackLayout pnlVehicleSelect;
        Label emergencyNumberLbl;
        Action<string> alertCreated;

        public CreateAlertPage()
        {
            InitializeComponent();

            // The bindings built in InitializeComponent have no source until this line assigns the
            // view model.
            BindingContext = ViewModel = new CreateAlertViewModel();
        }

        #region Layout
        /// <summary>
        /// Builds the whole tree in code: a root AbsoluteLayout holds the main view, message box
        /// and loader, each stretched over the page with proportional bounds (0,0,1,1); the insert
        /// form starts hidden until a category is picked.
        /// </summary>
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
            var emergencyLabel = this.emergencyNumberLbl = new Label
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
            categoryGrid.SetValue(GridItemView.HeaderTemplateProperty, this.CategoryHeaderTemplate());
            categoryGrid.SetValue(GridItemView.ItemTemplateProperty, new DataTemplate(new CategoryItemTemplate { root = this }.LoadDataTemplate));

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
            BindableLayout.SetItemTemplate(subCategoryLayout, this.CreateSubCategoryItemTemplate());
            subCategoryPanel.Children.Add(subCategoryLayout);

            insertPanel.Children.Add(subCategoryPanel);

            // additional information
            this.slAdditionalInfoPanel = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            this.slAdditionalInfoPanel.SetBinding(VisualElement.IsVisibleProperty, "ViewAdditionalInfoPanel");
            insertPanel.Children.Add(this.slAdditionalInfoPanel);

            // vehicle selection
            var vehiclePanel = this.pnlVehicleSelect = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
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

        /// <summary>
        /// Because the override is async void, exceptions from the update surface on the UI context
        /// rather than to the caller.
        /// </summary>
        protected override async void LoadControl()
        {
            await this.UpdateLabelCurrentPosition();
        }
        #endregion

        #region Buttons Events       
        /// <summary>
        /// Cancel and the back arrow both just close the modal, sending nothing.
        /// </summary>
        public void CancelClicked(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        public void InsertClicked(object sender, EventArgs e)
        {
            this.ValidateData();
        }

        /// <summary>
        /// After any selection the panel stays visible only when the user has more than one
        /// vehicle.
        /// </summary>
        public void UserVehiclesChanged(object sender, EventArgs e)
        {
            //a user has selected another user vehicle: it is sent as the alert's related vehicle on insert
            pnlVehicleSelect.IsVisible = ViewModel.UserVehicles.Count > 1;
        }

        void OnItemClick(object sender, EventArgs e)
        {
            // the tapped cell carries the category: the insert form is shown for it
            ViewModel.AlertCategorySelected = (sender as View)?.BindingContext as AlertCategory;
            ViewModel.EnableInsert = ViewModel.AlertCategorySelected != null;
            ViewModel.ReBindModel();
            // The grid and the form are mutually exclusive; a tap whose context is not an
            // AlertCategory keeps the grid and leaves insert disabled.
            this.cvSelectAlertCategory.IsVisible = ViewModel.AlertCategorySelected == null;
            this.cvInsertAlert.IsVisible = ViewModel.AlertCategorySelected != null;
        }

        void SelectSubCategory_Tapped(object sender, EventArgs e)
        {
            // one sub category is sent with the alert, so the tapped one replaces the previous choice
            var subCategory = (sender as View)?.BindingContext as AlertSubCategory;
            // Every sub category is reset so at most one stays selected; a tap without an
            // AlertSubCategory context clears them all.
            foreach (var item in ViewModel.AlertCategorySelected.SubCategories)
                item.IsSelected = item == subCategory;
        }

        void BackButton_Tapped(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        void TopBar_OnRightItemClicked(object sender, EventArgs e)
        {
            App.DoOnboaringPage(Language.GetStringByKey("Title_CreateAlert"), "NEW_ALERT");
        }
        #endregion

        #region Miscellaneous       
        async Task UpdateLabelCurrentPosition()
        {
            this.LoaderView.IsVisible = true;

            //adjust caption
            this.GetDeviceLocationCaption();

            await this.InitializePage();

            // if we don't have a geoposition we inform the user
            if (Settings.LastValidLatitude == 0 && Settings.LastValidLongitude == 0)
            {
                // Both coordinates at 0 count as no position: the loader hides, the main view dims
                // to 0.3 and the GPS error is shown.
                this.LoaderView.IsVisible = false;
                this.MainView.Opacity = 0.3;
                this.ShowMessageFail(Language.GetStringByKey("MEX_AlertGPSError"));
                return;
            }

            this.LoaderView.IsVisible = false;
            this.MainView.Opacity = 1;
        }
        async Task InitializePage()
        {
            //categories of the current position
            await this.cid();

            //vehicles of the user
            ViewModel.UserVehicles = new System.Collections.ObjectModel.ObservableCollection<UserVehicle>(await ViewModel.GetUserVehicle(Settings.UserLoggedIn.ID) ?? new List<UserVehicle>());
            // A null vehicle list became an empty collection above; ReBindModel gets the property
            // that the picker's visibility binds to.
            ViewModel.ReBindModel(nameof(ViewModel.ViewUserVeicholSelect));
        }
        void GetDeviceLocationCaption()
        {
            ViewModel.LblCurrentPosition = App.LASTAddressText;

            // With no stored address text, the raw coordinates are shown instead, e.g. "45.46,
            // 9.19".
            if (string.IsNullOrEmpty(ViewModel.LblCurrentPosition))
                ViewModel.LblCurrentPosition = $"{Settings.LastValidLatitude}, {Settings.LastValidLongitude}";
        }
        async void ValidateData()
        {
            if (ViewModel.AlertCategorySelected == null)
                return;

            // a category that has sub categories needs one of them
            var subCategory = ViewModel.AlertCategorySelected.SubCategories?.FirstOrDefault(x => x.IsSelected);
            // Count > 0 on a null list is false, so categories without sub categories pass; with
            // three sub categories and none selected, the insert stops here.
            if (ViewModel.AlertCategorySelected.SubCategories?.Count > 0 && subCategory == null)
            {
                this.ShowMessageFail(Language.GetStringByKey("InvalidSubCategories"));
                return;
            }

            LoaderView.IsVisible = true;
            // Insert is disabled during the call so repeated taps cannot send twice; both flags
            // are restored before the result is checked.
            ViewModel.EnableInsert = false;

            var vehicle = VehiclePicker.SelectedItem as UserVehicle;

            // A fresh GUID is passed with the user, category, sub category and vehicle IDs (empty
            // strings when absent), longitude before latitude, the description, the address
            // caption, the base64 photo and the extra info values.
            string idAlert = await ViewModel.InsertNewAlertItem(Guid.NewGuid().ToString(), Settings.UserLoggedIn.ID,
                ViewModel.AlertCategorySelected.ID, subCategory?.ID ?? "",
                Settings.LastValidLongitude, Settings.LastValidLatitude,
                eTxtDesc.Text ?? "", ViewModel.LblCurrentPosition, ViewModel.SeletedPhoto ?? "",
                ViewModel.AdditionalInfoValues, false, vehicle?.ID ?? "", ViewModel.PhotoFromCamera);

            LoaderView.IsVisible = false;
            ViewModel.EnableInsert = true;

            // An empty ID means the insert failed; the form stays open with the user's input.
            if (string.IsNullOrEmpty(idAlert))
            {
                this.ShowMessageFail(Language.GetStringByKey("MEX_AlertGPSError"));
                return;
            }

            // the group or zone that takes the alert is told to the caller
            var closeInfo = await ViewModel.CheckCloseOnAlertCreation(idAlert);

            // The modal closes before the callback runs, and the callback gets an empty group name
            // when no close info comes back.
            await Navigation.PopModalAsync();
            alertCreated?.Invoke(closeInfo?.GroupName ?? "");
        }
        void ShowMessageFail(string message, string title = null)
        {
            MessageBoxContentView.IsVisible = true;
            // The title defaults to the localized error title; the OK handler only hides the
            // overlay and leaves the page state as it was.
            MessageBoxContentView.Content = Monitoring.PopupView.ShowCustomAlert(title ?? Language.GetStringByKey("MEX_AlertTitleError"), message,
                Language.GetStringByKey("MEX_AlertConfirmOK"), (s, ee) => { MessageBoxContentView.IsVisible = false; }, Constants.LightRed, Constants.White);
        }

        #endregion     
        async void ImageClickPhotoActionSheetClicked(object sender, EventArgs e)
        {
            if (!CrossMedia.Current.IsTakePhotoSupported)
            {
                this.ShowMessageFail(Language.GetStringByKey("MEX_CameraNotAvailable"));
                return;
            }

            // Quality 50 compresses the capture before it is encoded; a null result means the user
            // cancelled.
            var photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions { CompressionQuality = 50 });
            if (photo == null)
                return;

            using (var stream = new System.IO.MemoryStream())
            {
                photo.GetStream().CopyTo(stream);
                // The whole photo is kept as one base64 string, which the thumbnail decodes
                // through the converter and the insert sends.
                ViewModel.SeletedPhoto = Convert.ToBase64String(stream.ToArray());
            }
            // PhotoFromCamera travels with the insert call; refreshing ViewPickedPhoto makes the
            // thumbnail appear.
            ViewModel.PhotoFromCamera = true;
            ViewModel.ReBindModel(nameof(ViewModel.ViewPickedPhoto));
        }

        /// <summary>
        /// Tapping the thumbnail or its trash icon clears both photo fields and hides the thumbnail
        /// again.
        /// </summary>
        void DeletePhotoPicked(object sender, EventArgs e)
        {
            ViewModel.SeletedPhoto = null;
            ViewModel.PhotoFromCamera = false;
            ViewModel.ReBindModel(nameof(ViewModel.ViewPickedPhoto));
        }

        async void CallNationalEmergengyNumber(object sender, EventArgs e)
        {
            // the number shown in the emergency label is dialled
            string number = string.Concat((emergencyNumberLbl.FormattedText?.ToString() ?? "").Where(char.IsDigit));

            // Only the digits of the label text are kept, so a caption such as "Call 1 1 2" gives
            // 112; with no digits nothing is dialled.
            if (!string.IsNullOrEmpty(number))
            {
                // The tel: URI hands the number to the platform dialler.
                await Launcher.OpenAsync("tel:" + number);
            }
        }
    }
}

/*
 * Builds the cell template for configuration items: each cell stacks the translated name, a nested
 * repeater of user typologies drawn by CreateSafeNetLinkCell, and an add button wired to
 * BtnAddUserTypology_Clicked. A separate helper shows the loader around LoadAllConfigs.
 */
using System;
using Crowd.Alerting.Controls;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Pages
{
    public partial class SafeNetLinksPage : BaseContentPage
    {
        /// <summary>
        /// Callers cannot await this method, and the loader is hidden only after LoadAllConfigs
        /// completes without throwing.
        /// </summary>
        private async void LoadAllConfigsWithLoader()
        {
            LoaderView.IsVisible = true;  // muestro el loader
            await LoadAllConfigs();
            LoaderView.IsVisible = false; // oculto el loader
        }

        private DataTemplate CreateConfigItemTemplate()
        {
            // The factory runs once per created cell, so each cell gets its own controls and its
            // own Clicked subscription.
            return new DataTemplate(() =>
            {
                var lblName = new Label
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                lblName.SetBinding(Label.FormattedTextProperty, "NameTranslated");
                lblName.SetDynamicResource(VisualElement.StyleProperty, "SubHeadBig_Black");

                var lstUserTypology = new RepeaterView();
                lstUserTypology.SetBinding(RepeaterView.ItemsSourceProperty, "UserTypology");
                lstUserTypology.SetDynamicResource(VisualElement.StyleProperty, "StackGray");
                // The nested template draws each typology row with CreateSafeNetLinkCell.
                lstUserTypology.SetValue(RepeaterView.ItemTemplateProperty, new DataTemplate(CreateSafeNetLinkCell));

                var btnAddUserTypology = new Button
                {
                    StyleId = "btnAddUserTypology",
                    Margin = new Thickness(10)
                };
                btnAddUserTypology.SetDynamicResource(VisualElement.StyleProperty, "Button_BIG_Green_White");
                object keyToTString;
                // The converter is looked up in page resources first, then application resources;
                // the indexer throws if neither has the key.
                if (!Resources.TryGetValue("keyToTString", out keyToTString))
                    keyToTString = Application.Current.Resources["keyToTString"];
                btnAddUserTypology.SetBinding(Button.TextProperty,
                    new Binding(".", converter: (IValueConverter)keyToTString, converterParameter: "SafenetLinks_btnADD"));
                // Every cell's button shares one handler, which gets the clicked button as sender.
                btnAddUserTypology.Clicked += BtnAddUserTypology_Clicked;

                var content = new StackLayout
                {
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                content.Children.Add(lblName);
                content.Children.Add(lstUserTypology);
                content.Children.Add(btnAddUserTypology);

                return new ViewCell { View = content };
            });
        }
    }
}

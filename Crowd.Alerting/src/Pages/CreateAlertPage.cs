/*
 * Sets up part of an alert-creation page: one constructor keeps a callback, cid loads alert
 * categories through the view model, and CategoryHeaderTemplate builds the header shown above each
 * category group.
 */
using System;
using System.Threading.Tasks;
using Crowd.Alerting.Services;
using Crowd.Alerting.ViewModels;
using Xamarin.Forms;

namespace Crowd.Alerting.Pages
{
    public partial class CreateAlertPage : BaseContentPage
    {
        CreateAlertViewModel ViewModel;

        /// <summary>
        /// Runs the parameterless constructor first, then keeps the callback in alertCreated.
        /// </summary>
        public CreateAlertPage(Action<string> onAlertCreated) : this() { alertCreated = onAlertCreated; }

        /// <summary>
        /// ViewModel must be set before this runs; any exception from loading the categories passes
        /// to the awaiting caller.
        /// </summary>
        async Task cid()
        {
            await ViewModel.GetAlertCategories();
        }

        DataTemplate CategoryHeaderTemplate()
        {
            // The factory runs for each header created, so every group gets its own label and
            // layout.
            return new DataTemplate(() =>
            {
                Label nameLabel = new Label
                {
                    TextColor = Constants.Blue,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                // A string path binds to the header's BindingContext, the category group, whose
                // Title is shown.
                nameLabel.SetBinding(Label.TextProperty, "Title");

                return new StackLayout
                {
                    Margin = new Thickness(10),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { nameLabel }
                };
            });
        }
    }
}

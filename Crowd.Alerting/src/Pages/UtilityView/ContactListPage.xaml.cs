/*
 * Shows a modal page listing the given phone contacts sorted by name, and passes the tapped
 * contact back through the ContactSelected callback before closing itself. The toolbar's top
 * margin depends on App.AppModel, and both back actions simply pop the modal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Crowd.Alerting.Models;
using Crowd.Alerting.Controls;

namespace Crowd.Alerting.Pages.UtilityView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactListPage : ContentPage
    {
        /// <summary>
        /// The caller sets this before showing the page; it receives the tapped contact.
        /// </summary>
        public EventHandler<PhoneContact> ContactSelected { get; set; }
        List<PhoneContact> ContactList { get; set; }

        public ContactListPage(List<PhoneContact> contactsList)
        {
            InitializeComponent();

            BindingContext = this;

            // Only the top margin differs between branches (35, 25, otherwise 5); the height is
            // always App.ToolbarHeight + 5.
            if (App.AppModel == "X")
            {
                toolbar.Margin = new Thickness(0, 35, 0, 0);
                toolbar.MinimumHeightRequest = App.ToolbarHeight + 5;
                toolbar.HeightRequest = App.ToolbarHeight + 5;
            }
            else if (App.AppModel == "I")
            {
                toolbar.Margin = new Thickness(0, 25, 0, 0);
                toolbar.MinimumHeightRequest = App.ToolbarHeight + 5;
                toolbar.HeightRequest = App.ToolbarHeight + 5;
            }
            else
            {
                toolbar.Margin = new Thickness(0, 5, 0, 0);
                toolbar.MinimumHeightRequest = App.ToolbarHeight + 5;
                toolbar.HeightRequest = App.ToolbarHeight + 5;
            }

            lblTitle.Text = Helpers.Language.GetStringByKey("ContactList_SelectUser");

            // Builds a sorted copy, so the caller's list keeps its own order.
            ContactList = contactsList.OrderBy(x => x.Name).ToList();
            lstContact.ItemsSource = ContactList;
        }

        private async void Contact_Tapped(object sender, EventArgs e)
        {
            // Each row's BindingContext is its PhoneContact; a tap from any other source does
            // nothing.
            var phoneContact = (sender as View)?.BindingContext as PhoneContact;
            if (phoneContact != null)
            {
                // passa i valori
                ContactSelected.Invoke(this, phoneContact);
                // Pops after the callback, so the caller already holds the contact.
                await Navigation.PopModalAsync();
            }
        }

        void BackButton_Tapped(System.Object sender, System.EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        protected override bool OnBackButtonPressed()
        {
            Navigation.PopModalAsync();
            // Returning true stops the default back handling.
            return true;
        }
    }
}

/*
 * A location test page that shows the last valid latitude and longitude saved in Settings, and
 * refreshes them every five seconds from a repeating timer. It also shows a scrolling list of
 * addresses bound to the view model's listPositions. The constructor builds the labels, starts the
 * timer and defines the list row template. UpdateLocation is the timer's action.
 */
using System;
using Xamarin.Forms;
using Crowd.Alerting;
using Crowd.Alerting.Controls;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.ViewModels;
using Crowd.Alerting.Services;

namespace Crowd.Alerting.Pages
{
    public class TestLocationPage : BasePage<BaseViewModel>
    {
        Label lblLatitude;
        Label lblLongitude;
        Label lblCompleteAddress;
        RepeaterView listPosition;
        /// <summary>
        /// Created and started in the constructor, and it calls UpdateLocation every five seconds.
        /// </summary>
        SAFENETTimer timerUpdateLocation;

        public TestLocationPage()
        {
            App.CurrentPage = Constants.PageType.TESTLOCATION;

            MainContentView.VerticalOptions = LayoutOptions.FillAndExpand;
            MainContentView.HorizontalOptions = LayoutOptions.FillAndExpand;

            StackLayout layout = new StackLayout();
            layout.HorizontalOptions = LayoutOptions.FillAndExpand;
            layout.VerticalOptions = LayoutOptions.FillAndExpand;
            layout.BackgroundColor = Color.Blue;

            Label labelLatitud = new Label();
            labelLatitud.Style = Crowd.Alerting.Helpers.AppStyles.Label_Gray_BIG_Left;
            labelLatitud.Text = "Latitudine: ";
            layout.Children.Add(labelLatitud);
            lblLatitude = new Label();
            lblLatitude.Style = Crowd.Alerting.Helpers.AppStyles.Label_White_EXTRABIG_Center_Bold;
            // Both coordinate labels show "0" until the timer's first UpdateLocation call replaces
            // them.
            lblLatitude.Text = "0";
            layout.Children.Add(lblLatitude);

            Label labelLongitude = new Label();
            labelLongitude.Style = Crowd.Alerting.Helpers.AppStyles.Label_Gray_BIG_Left;
            labelLongitude.Text = "Longitudine: ";
            layout.Children.Add(labelLongitude);
            lblLongitude = new Label();
            lblLongitude.Style = Crowd.Alerting.Helpers.AppStyles.Label_White_EXTRABIG_Center_Bold;
            lblLongitude.Text = "0";
            layout.Children.Add(lblLongitude);

            Label labelArdess = new Label();
            labelArdess.Style = Crowd.Alerting.Helpers.AppStyles.Label_Gray_BIG_Left;
            labelArdess.Text = "Indirizzo: ";
            layout.Children.Add(labelArdess);
            lblCompleteAddress = new Label();
            lblCompleteAddress.Style = Crowd.Alerting.Helpers.AppStyles.Label_White_EXTRABIG_Center_Bold;
            lblCompleteAddress.Text = "";
            layout.Children.Add(lblCompleteAddress);


            Action action_UpdateLocation = new Action(() =>
            {
                UpdateLocation();
            });
            // The period is five seconds, and UpdateLocation is the timer's only action.
            timerUpdateLocation = new SAFENETTimer(TimeSpan.FromSeconds(5), action_UpdateLocation, "");
            timerUpdateLocation.Start(true, true);

            ScrollView scrollView = new ScrollView();
            scrollView.HorizontalOptions = LayoutOptions.FillAndExpand;
            scrollView.VerticalOptions = LayoutOptions.FillAndExpand;
            scrollView.BackgroundColor = Color.Green;

            listPosition = new RepeaterView();
            // The binding uses the property name "listPositions" on ViewModel as a string path, so
            // a renamed property is not caught when the code compiles.
            listPosition.SetBinding(RepeaterView.ItemsSourceProperty, new Binding("listPositions", source: ViewModel));

            listPosition.ItemTemplate = new DataTemplate(() =>
            {
                StackLayout stackAddress = new StackLayout();
                // Each row is a 50-unit-high gray stack holding one label bound to the item's
                // CompleteAddressRes.
                stackAddress.HeightRequest = 50;

                Label label = new Label();
                stackAddress.BackgroundColor = Color.Gray;
                label.Style = Crowd.Alerting.Helpers.AppStyles.Label_Blue_MEDIUM_Left;

                label.SetBinding(Label.TextProperty, new Binding("CompleteAddressRes"));

                stackAddress.Children.Add(label);

                return stackAddress;
            });

            // The list is placed in a ScrollView, so a list taller than the screen can scroll.
            scrollView.Content = listPosition;
            layout.Children.Add(scrollView);

            MainContentView.Content = layout;
        }
        void UpdateLocation()
        {
            // Copies the saved coordinates as text, using the current culture's number format.
            lblLatitude.Text = Settings.LastValidLatitude.ToString() ?? "";
            lblLongitude.Text = Settings.LastValidLongitude.ToString() ?? "";
        }
    }
}

using Crowd.Alerting.Helpers;
using Crowd.Alerting.Services;
using Crowd.Alerting.ViewModels;
using Xamarin.Forms;

namespace Crowd.Alerting.Pages
{
    /// <summary>
    /// Root page of the communications (App.DoInfo): opens the communications list or goes back
    /// to the map. Built in code like the other BasePage screens.
    /// </summary>
    public class CommunicationPage : BasePage<CommunicationViewModel>
    {
        public CommunicationPage()
        {
            App.CurrentPage = Constants.PageType.COMMUNICATION;
            ShowToolbar(Language.GetStringByKey("Lbl_Notification_Tab_Communication"), false, false, null);

            var layout = new StackLayout
            {
                Margin = new Thickness(20, 20, 20, 0),
                Spacing = 15,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            layout.Children.Add(new Label
            {
                Style = AppStyles.Label_White_BIG_Center,
                Text = Language.GetStringByKey("Lbl_Notification_Tab_Communication")
            });

            var btnCommunications = new Button
            {
                Style = AppStyles.Button_BIG_Green_White,
                Text = Language.GetStringByKey("COMMUNICATION_Open")
            };
            btnCommunications.Clicked += (sender, e) => App.DoNotificationPage();
            layout.Children.Add(btnCommunications);

            var btnMap = new Button
            {
                Style = AppStyles.Button_BIG_White_Blue,
                Text = Language.GetStringByKey("COMMUNICATION_BackToMap")
            };
            btnMap.Clicked += (sender, e) =>
            {
                App.CurrentPage = Constants.PageType.MAP;
                App.DoHome();
            };
            layout.Children.Add(btnMap);

            MainContentView.Content = layout;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Crowd.Alerting.Converter;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationPage : BaseContentPage
    {
        public NotificationViewModel ViewModel;
        public NotificationPage()
        {

            InitializeComponent();

            BindingContext = ViewModel = new NotificationViewModel();

            ViewModel.TabOptions = new List<TabOption>
            {
                new TabOption {Name = Language.GetStringByKey("Lbl_Notification_Tab_Alert"), Key="ALERT",IsSelected = true},
                new TabOption {Name = Language.GetStringByKey("Lbl_Notification_Tab_Communication"), Key="COMMUNICATION"},
            };
            Task.Run(async () =>
            {
                await ViewModel.GetAlertNotificationPaged();
            });
            Task.Run(async () =>
            {
                await ViewModel.GetCommunicationNotificationPaged();
            });



        }

        void BackButton_Tapped(System.Object sender, System.EventArgs e)
        {

            Navigation.PopAsync();
       
        }

        void LoadOther_Tapped(System.Object sender, System.EventArgs e)
        {
            Task.Run(async () =>
            {

                await ViewModel.GetNotificationPaged(ViewModel.KeyTabSelected);
            });
        }

        async void SetNotificationAllRead_Tapped(System.Object sender, System.EventArgs e)
        {


            LoaderView.IsVisible = true;
            await ViewModel.SetOtherNotificationViewed();

            LoaderView.IsVisible = false;
        }
        async void SetAlertAllRead_Tapped(System.Object sender, System.EventArgs e)
        {


            LoaderView.IsVisible = true;

            await ViewModel.SetAlertNotificationViewed();

            LoaderView.IsVisible = false;
        }


        async void NotificationItem_Tapped(System.Object sender, System.EventArgs e)
        {

            var item = (sender as View)?.BindingContext;


            if (item is AppNotification && item != null)
            {
                var newItem = item as AppNotification;
                #region notif allerta
                if (newItem.Typology == NotificationsType.ALERT.ToString())
                {
                    App.PinForAbsolute = newItem.IdObject.ToString();
                    await App.Shared.MainPage.Navigation.PopAsync();
                    await App.Shared.MainPage.Navigation.PushModalAsync(new AlertPage());
                }
                #endregion
                #region notif comunicazione
                else if (newItem.Typology == NotificationsType.COMMUNICATION.ToString())
                {
                    newItem.IsView = true;
                    if (newItem.CommunicationTypology == "CM_Cyberbullismo")
                    {
                                                var InfoPill = new Models.AppInformationPill
                                                {
                                                    CommunicationAbstract = newItem.DescriptionCutted,
                                                    CommunicationBody = newItem.Description,
                                                    CommunicationAttachment = newItem.CommunicationAttachment,
                                                    CommunicationDate = newItem.Date,
                                                    CommunicationTitle = newItem.Title,
                                                    TypologyImage = newItem.CommunicationTypologyIcon,
                                                    TypologyKey = newItem.CommunicationTypology



                                                };

                                                await Navigation.PushModalAsync(new Cyberbullying.InfoPillDetailPage(null, InfoPill));

                    }
                    else
                    {
                        await Navigation.PushModalAsync(new InformationPage(newItem.Title, newItem.Description, newItem.CommunicationAttachment));

                    }



                }

                #endregion
                else if (newItem.Typology == NotificationsType.GENERIC.ToString())
                {
                    newItem.IsView = true;
                    await Navigation.PushModalAsync(new InformationPage(newItem.Title, newItem.Description, null));
                }
                else if (newItem.Typology == NotificationsType.GAME.ToString())
                {
                    newItem.IsView = true;
                    await Navigation.PopAsync();
                    App.customMapPage.ShowPopupGetSomePoints(newItem.Title);
                }
                else if (newItem.Typology == NotificationsType.REQUESTSERVICE.ToString())
                {
                    await Navigation.PushModalAsync(new ViewRequestServicePage(newItem.IdObject));
                }
                else if (newItem.Typology.Contains("WEBINAR"))
                {
                    await NotificationHelper.GetWebinarByUID(newItem.IdObject.ToString());
                }

            }
        }

        protected override void OnDisappearing()
        {



            Task.Run(async () =>
            {
                App.UnreadedNotification = await NotificationViewModel.GetNotificationNumberNotView();
                Device.BeginInvokeOnMainThread(
                delegate
                {


                    App.customMapPage.UpdateIconAlert();
                    App.customMapPage.SetBadge();


                });

            });


            base.OnDisappearing();
        }

        void OnScrolled(object sender, ScrolledEventArgs e)
        {
            var scrollView = sender as ScrollView;
            if (scrollView.ContentSize.Height - scrollView.Height <= e.ScrollY)
            {
                Task.Run(async () =>
                {

                    await ViewModel.GetNotificationPaged(ViewModel.KeyTabSelected);
                });

            }
        }






    }
}

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Plugin.CurrentActivity;
using Xamarin.Forms.Platform.Android;

namespace Crowd.Alerting.Droid
{
    /// <summary>
    /// Starts the Forms app. SingleTop: a tapped notification (ClearTop intent) reaches the running activity in
    /// OnNewIntent. Push extras go to App.NewNotification; an invitation link (intent data) to
    /// App.SaveInvitationCodeFromLink.
    /// </summary>
    [Activity(Label = "Crowd Alerting", MainLauncher = true, LaunchMode = LaunchMode.SingleTop)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            CrossCurrentActivity.Current.Init(this, savedInstanceState);

            App.ScreenWidth = Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density;
            App.ScreenHeight = Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density;

            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                NotificationManager.FromContext(this).CreateNotificationChannel(new NotificationChannel("IXRANO", "IXRANO", NotificationImportance.High));

            LoadApplication(new App());
            HandleIntent(Intent);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            HandleIntent(intent);
        }

        void HandleIntent(Intent intent)
        {
            if (intent.HasExtra("messageType"))
                App.Shared.NewNotification(intent.GetStringExtra("messageBody"), intent.GetStringExtra("messageTitle"), intent.GetStringExtra("messageType"), intent.GetStringExtra("messageIdObject"), intent.GetStringExtra("messageIdUser"));
            if (intent.DataString != null)
                App.Shared.SaveInvitationCodeFromLink(intent.DataString);
        }
    }
}

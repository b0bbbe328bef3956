/*
 * Handles Firebase Cloud Messaging for the app. Each incoming data message is read for five
 * fields: body, title, alert type, object id and user id. They are posted as a system notification
 * that reopens MainActivity with them as extras, and are also passed to the shared App through
 * NotifyClientNewMessage. A refreshed push token is handed to the running App instance to save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Crowd.Alerting;
using Crowd.Alerting.Droid;
using Crowd.Alerting.Helpers;
using Firebase.Messaging;
using Crowd.Alerting.Droid.Services;

[assembly: Xamarin.Forms.Dependency(typeof(FirebaseService))]
namespace Crowd.Alerting.Droid.Services
{

    /// <summary>
    /// Exported = false keeps other apps from starting the service, while Firebase reaches it
    /// through the MESSAGING_EVENT intent filter.
    /// </summary>
    [Service(Exported = false), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseService : FirebaseMessagingService
    {

        public override void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);

            string messageBody = string.Empty;
            string messageTitle = string.Empty;
            string messageType = string.Empty;
            string messageIdObject = string.Empty;
            string messageIdUser = string.Empty;

            var listParams = new List<KeyValuePair<string, string>>();

            var allEntries = message.Data.ToList();

            // Keys are compared after ToLower, so "Title" and "TITLE" both fill messageTitle. A
            // missing key yields a default pair whose null Value becomes "".
            messageBody = allEntries.FirstOrDefault(x => x.Key.ToLower() == "body").Value ?? "";
            messageTitle = allEntries.FirstOrDefault(x => x.Key.ToLower() == "title").Value ?? "";
            messageType = allEntries.FirstOrDefault(x => x.Key.ToLower() == "alerttype").Value ?? "";
            messageIdObject = allEntries.FirstOrDefault(x => x.Key.ToLower() == "idobject").Value ?? "";
            messageIdUser = allEntries.FirstOrDefault(x => x.Key.ToLower() == "iduser").Value ?? "";

            SendLocalNotification(messageBody, messageTitle, messageType, messageIdObject, messageIdUser);

            App.NotifyClientNewMessage(messageBody, messageTitle, messageType, messageIdObject, messageIdUser);

        }

        void SendLocalNotification(string messageBody, string messageTitle, string messageType, string messageIdObject, string messageIdUser)
        {
            // ClearTop reuses an existing MainActivity and closes the activities above it, rather
            // than stacking a new one on top.
            var intent = new Intent(this, typeof(MainActivity));
            intent.AddFlags(ActivityFlags.ClearTop);

            intent.PutExtra("messageBody", messageBody);
            intent.PutExtra("messageTitle", messageTitle);
            intent.PutExtra("messageType", messageType);
            intent.PutExtra("messageIdObject", messageIdObject);
            intent.PutExtra("messageIdUser", messageIdUser);

            // PendingIntents are matched on intent and request code but not on extras. A random
            // code keeps a later notification from replacing an earlier one's extras.
            var pendingIntentId = new Random().Next();

            PendingIntent pendingIntent = null;

            // From Android 12 (S) a PendingIntent must declare its mutability, so Immutable is
            // used there and OneShot on older versions.
            if ((int)Android.OS.Build.VERSION.SdkInt >= (int)Android.OS.BuildVersionCodes.S)
            {
                pendingIntent = PendingIntent.GetActivity(this, pendingIntentId, intent, PendingIntentFlags.Immutable);
            }
            else
            {
                pendingIntent = PendingIntent.GetActivity(this, pendingIntentId, intent, PendingIntentFlags.OneShot);
            }

            // On Android 8+ the "IXRANO" channel has to exist when notifying, or the
            // notification is not shown.
            Android.App.Notification.Builder notificationBuilder = new Android.App.Notification.Builder(this)
                .SetContentTitle(messageTitle)
                .SetSmallIcon(2131165405)
                .SetContentText(messageBody)
                .SetAutoCancel(true)
                .SetShowWhen(false)
                .SetContentIntent(pendingIntent);	// <-- Pending Intent

            if ((int)Android.OS.Build.VERSION.SdkInt >= (int)Android.OS.BuildVersionCodes.O)
            {
                notificationBuilder.SetChannelId("IXRANO");
            }

            var notificationManager = NotificationManager.FromContext(this);
            // A random id shows each message as its own notification rather than replacing the
            // previous one.
            notificationManager.Notify(new Random().Next(), notificationBuilder.Build());
        }

        public override void OnNewToken(string token)
        {
            // A token that arrives before the Forms App exists, or while it is another type, is
            // not saved.
            if (Xamarin.Forms.Application.Current != null)
            {
                var app = Xamarin.Forms.Application.Current as App;
                if (app != null)
                {
                    app.SavePushToken(token);
                }
            }
        }

    }

}

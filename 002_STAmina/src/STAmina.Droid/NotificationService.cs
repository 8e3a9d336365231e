/*
 * Schedules weekly reminder alarms and posts the reminder notification when one fires, acting both
 * as the core's INotificationService and as the broadcast receiver that the alarms target.
 * AddNotification turns a stored weekday and time into the next future moment and registers a
 * weekly repeating wake-up alarm. The alarm's PendingIntent is a broadcast back to this class,
 * with the notification Id as its request code. RecheckNotifications re-adds any stored
 * notification whose PendingIntent cannot be found, RemoveNotification cancels one, and OnReceive
 * builds and shows the notification.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Util;
using Java.Util;
using MvvmCross;
using STAmina.Core.Services;
using STAmina.Core2;
using STAmina.Droid.Views;
using Splat;
using System;
using System.Threading.Tasks;

namespace STAmina.Droid
{
    /// <summary>
    /// Besides the explicit alarm broadcasts, the receiver also accepts broadcasts whose action
    /// equals the package name, at the lowest priority.
    /// </summary>
    [BroadcastReceiver]
    [IntentFilter(new[] { packageName }, Priority = -1000)]
    public class NotificationService : BroadcastReceiver, INotificationService
    {
        private const string packageName = "com.teltavo.stamina";
        private const string logTag = "STA";

        // Any exception, including one from a stored notification without an Id, is logged and
        // ends the pass, so later notifications are not checked until the next call.
        public async Task RecheckNotifications(Context context)
        {
            Log.Info(logTag, $"{logTag}: In RecheckNotifications");
            try
            {
                var databaseService = Mvx.IoCProvider.Resolve<IDatabaseService>();
                var notifications = await databaseService.GetNotifications();
                foreach (var notification in notifications)
                {
                    Log.Info(logTag, $"{logTag}: Checking notification: {notification.Id.Value}");
                    if (!NotificationExists(context, notification.Id.Value))
                    {
                        Log.Info(logTag, $"{logTag}: Adding notification: {notification.Id.Value}");
                        AddNotification(notification, context);
                        Log.Info(logTag, $"{logTag}: Added notification: {notification.Id.Value}");
                    }
                    else
                    {
                        Log.Info(logTag, $"{logTag}: Notification exist: {notification.Id.Value}");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Info(logTag, $"{logTag}: Notification exception: " + ex.ToString());
            }
        }

        // Example: it is Wednesday 10:00 and the reminder is Monday 08:00; setting the fields
        // gives Monday of the current week at 08:00, which is before now, so seven days are added
        // and the first alarm falls on the next Monday.
        private void AddNotification(Core2.Notification notification, Context context)
        {
            var alarmManager = context.GetSystemService(Context.AlarmService) as AlarmManager;
            var calendar = Calendar.Instance;
            var now = calendar.TimeInMillis;
            calendar.Set(CalendarField.DayOfWeek, GetDayOfWeek(notification.DayOfWeek));
            calendar.Set(CalendarField.HourOfDay, notification.Time.Hours);
            calendar.Set(CalendarField.Minute, notification.Time.Minutes);
            calendar.Set(CalendarField.Second, 0);
            var calendarTime = calendar.TimeInMillis;
            // Setting calendar fields only moves within the current week, so a moment that has
            // already passed is pushed one week ahead to keep the first trigger in the future.
            if (calendarTime < now)
            {
                calendarTime += AlarmManager.IntervalDay * 7;
            }

            // CancelCurrent replaces any PendingIntent with the same request code, so adding an Id
            // again reschedules it rather than duplicating it.
            var pendingIntent = GetPendingIntent(context, notification.Id.Value, PendingIntentFlags.CancelCurrent);
            Log.Info(logTag, $"{logTag}: Adding notification: {calendarTime} / current: {now}");
            // RtcWakeup fires at wall-clock time even while the device sleeps, and the seven-day
            // interval repeats the reminder every week.
            alarmManager.SetRepeating(AlarmType.RtcWakeup, calendarTime, AlarmManager.IntervalDay * 7, pendingIntent);
        }

        public void AddNotification(Core2.Notification notification)
        {
            var globals = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidGlobals>();
            AddNotification(notification, globals.ApplicationContext);
        }

        // NoCreate returns null when no PendingIntent with this request code and intent exists, so
        // the check creates nothing.
        private bool NotificationExists(Context context, int notificationId)
        {
            return GetPendingIntent(context, notificationId, PendingIntentFlags.NoCreate) != null;
        }

        // The intent always targets this class with no extras, so the PendingIntents differ only
        // by request code, which is the notification Id.
        private PendingIntent GetPendingIntent(Context context, int notificationId, PendingIntentFlags flag)
        {
            return PendingIntent.GetBroadcast(context, notificationId, new Intent(context, typeof(NotificationService)), flag);
        }

        public void RemoveNotification(Core2.Notification notification)
        {
            var globals = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidGlobals>();
            var alarmManager = globals.ApplicationContext.GetSystemService(Context.AlarmService) as AlarmManager;
            // AlarmManager.Cancel removes the alarm only when this PendingIntent matches the
            // scheduled one in both request code and intent.
            var pendingIntent = GetPendingIntent(globals.ApplicationContext, notification.Id.Value, PendingIntentFlags.UpdateCurrent);

            if (pendingIntent != null)
            {
                alarmManager.Cancel(pendingIntent);
            }
        }

        // Maps the stored numbering, 1 = Monday through 7 = Sunday, to Java Calendar constants,
        // where Sunday is 1; for example 1 becomes Calendar.Monday (2) and 7 becomes
        // Calendar.Sunday (1). Any other value throws.
        private int GetDayOfWeek(int dayOfWeek)
        {
            switch (dayOfWeek)
            {
                case 1:
                    return Calendar.Monday;
                case 2:
                    return Calendar.Tuesday;
                case 3:
                    return Calendar.Wednesday;
                case 4:
                    return Calendar.Thursday;
                case 5:
                    return Calendar.Friday;
                case 6:
                    return Calendar.Saturday;
                case 7:
                    return Calendar.Sunday;
                default:
                    throw new InvalidOperationException();
            }
        }

        public override void OnReceive(Context context, Intent intent) //notification
        {
            var notificationManager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);

            var largeIcon = BitmapFactory.DecodeResource(context.Resources, Resource.Mipmap.icon);
            // Tapping the notification opens MainView with a reminder extra of 1; ReorderToFront
            // and ClearTop bring back an existing instance instead of stacking a new one.
            Intent resultIntent = new Intent(Android.App.Application.Context, typeof(MainView));
            resultIntent.SetFlags(ActivityFlags.ReorderToFront | ActivityFlags.ClearTop);
            resultIntent.PutExtra("reminder", 1);
            var notificationIntent = PendingIntent.GetActivity(Android.App.Application.Context, 0, resultIntent, PendingIntentFlags.UpdateCurrent);
            var sound = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

            const string channelId = "reminders";
            // Android 8.0 and later will not show a notification without a channel, so on those
            // versions the reminders channel is created first.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                const string channelName = "Reminders";
                CreateChannel(notificationManager, channelId, channelName);
            }

            var notification = new global::Android.Support.V4.App.NotificationCompat.Builder(Android.App.Application.Context, channelId)
                .SetContentTitle("STAmina")
                .SetContentText("notification_body".Translate())
                .SetSmallIcon(Resource.Drawable.notification_icon)
                .SetLargeIcon(largeIcon)
                .SetContentIntent(notificationIntent)
                .SetSound(sound)
                .Build();
            notification.Flags = NotificationFlags.AutoCancel;
            // Because the notification id is fixed at 0, a new reminder replaces any reminder
            // notification that is still shown.
            notificationManager.Notify(0, notification);
        }

        // Creating a channel whose id already exists keeps that channel's importance and
        // vibration, so calling this on every alarm does not reset the user's changes.
        private static void CreateChannel(NotificationManager notificationManager, string channelId, string chanName)
        {
            const NotificationImportance importance = NotificationImportance.High;
            var channel = new NotificationChannel(channelId, chanName, importance);
            channel.EnableVibration(true);
            channel.LockscreenVisibility = NotificationVisibility.Public;
            notificationManager.CreateNotificationChannel(channel);
        }
    }
}

/*
 * Runs an exercise timer inside an Android service, shows the current interval in a notification
 * and reacts to status messages. A client binds through OnBind, which returns a binder holding
 * this instance. The client then calls InitAndStart, which subscribes to
 * ExerciseStatusChangedMessage and starts a new TimerService. GoForeground posts the ongoing
 * notification and must come after InitAndStart, because its text is read from the timer's current
 * interval. IntervalStarted messages replace that notification while the service is in the
 * foreground. TableCompleted, Stop and MakeReadyForNextRun each end the run and release the
 * subscription, and of these only Stop saves history.
 */
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using STAmina.Core.Services;
using System.Collections.Generic;
using System;
using Android.Graphics;
using System.Threading.Tasks;
using STAmina.Core.Models;
using NotificationCompat = Android.Support.V4.App.NotificationCompat;
using PendingIntent = Android.App.PendingIntent;
using TaskStackBuilder = Android.App.TaskStackBuilder;
using Notification = Android.App.Notification;
using Java.Net;
using Android.App;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using STAmina.Core2;

namespace STAmina.Droid
{
    [global::Android.App.Service(Exported = false)]
    public class ExerciseService : global::Android.App.Service
    {
        NotificationManager _notificationManager;
        private Notification _ongoing;
        private PendingIntent _pendingIntent;
        /// <summary>
        /// Disposing this token ends the message subscription; the field is null whenever no
        /// subscription is held.
        /// </summary>
        MvxSubscriptionToken _token;
        const string _channelId = "exercise";
        /// <summary>
        /// StartForeground and Notify both use this id, so each update replaces the notification
        /// already shown instead of adding a second one.
        /// </summary>
        const int _notificationId = 64;

        private TimerService _timerService;

        /// <summary>
        /// True from GoForeground until NotForeground; it gates both notification updates and
        /// NotForeground's StopForeground call.
        /// </summary>
        bool _isForeground = false;
        public bool IsStarted { get; set; }
        public bool IsFinished { get; set; }
        /// <summary>
        /// Null when no table is loaded; InitAndStart sets it, and Stop and MakeReadyForNextRun
        /// clear it.
        /// </summary>
        public int? TableId { get; set; }

        public ExerciseService()
        {
        }

        /// <summary>
        /// Sticky asks the system to restart the service after it is killed; the intent is not read
        /// here, and the run is configured through InitAndStart on the binder.
        /// </summary>
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        /// <summary>
        /// Notification channels exist only from API 26, so callers must check the version first,
        /// as GoForeground does.
        /// </summary>
        static void CreateChannel(NotificationManager notificationManager, string channelId, string chanName)
        {
            var chan = new NotificationChannel(channelId, chanName, NotificationImportance.High);
            chan.EnableVibration(true);
            chan.LockscreenVisibility = NotificationVisibility.Public;
            notificationManager.CreateNotificationChannel(chan);
        }

        public void GoForeground(global::Android.App.TaskStackBuilder stackBuilder)
        {
            _notificationManager = (NotificationManager)GetSystemService(NotificationService);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                string name = "Exercise";
                CreateChannel(_notificationManager, _channelId, name);
            }

            // Tapping the notification opens ExerciseView; NewNotification reuses this intent so
            // updated notifications behave the same way.
            _pendingIntent = PendingIntent.GetActivity(this, 0, new Intent(this, typeof(ExerciseView)), PendingIntentFlags.UpdateCurrent);
           
            var icon = BitmapFactory.DecodeResource(this.Resources, Resource.Mipmap.staminaicon);

            _ongoing = new NotificationCompat.Builder(this, _channelId)
                .SetContentTitle("STAmina")
                .SetContentText(GetNotificationText())
                .SetSmallIcon(Resource.Drawable.icon_stamina)
                .SetLargeIcon(icon)
                .SetContentIntent(_pendingIntent)
                .Build();

            // OngoingEvent and NoClear stop the user from dismissing the notification while the
            // run lasts.
            _ongoing.Flags = NotificationFlags.OngoingEvent | NotificationFlags.NoClear;
            
            _isForeground = true;

            StartForeground(_notificationId, _ongoing);
        }
        
        /// <summary>
        /// The _isForeground guard makes a second call, or a call before GoForeground, do nothing.
        /// </summary>
        public void NotForeground()
        {
            if (_isForeground)
            {
                StopForeground(true);
                _isForeground = false;
            }
        }

        /// <summary>
        /// Builds the same content as GoForeground with new text but without the ongoing flags;
        /// _pendingIntent must already have been set by GoForeground.
        /// </summary>
        Notification NewNotification(string text)
        {
            var title = "STAmina";

            var icon = BitmapFactory.DecodeResource(this.Resources, Resource.Mipmap.staminaicon);

            return new NotificationCompat.Builder(this, _channelId)
                .SetContentTitle(title)
                .SetContentText(text)
                .SetSmallIcon(Resource.Drawable.icon_stamina)
                .SetLargeIcon(icon)
                .SetContentIntent(_pendingIntent)
                .Build();
        }

        /// <summary>
        /// Each bind returns a fresh binder pointing at this instance; with Exported false, only
        /// this app's components can bind.
        /// </summary>
        public override IBinder OnBind(Intent intent)
        {
            return new ExerciseServiceBinder(this);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Subscribes to the messenger first, then cleans and replaces any earlier timer and starts
        /// the new one; the timer arguments are passed through unchanged.
        /// </summary>
        public void InitAndStart(int tableId, IList<IInterval> intervals, TimeSpan initialTime, int initialIntervalIndex, bool isWonkaTable)
        {
            _token = Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<ExerciseStatusChangedMessage>((m) => StatusChangeHandler(m.Data), MvxReference.Weak);
            
            TableId = tableId;

            if (_timerService != null)
            {
                _timerService.Clean();
            }

            _timerService = new TimerService(tableId, intervals, initialTime, initialIntervalIndex, isWonkaTable);

            IsStarted = true;
            _timerService.Start();
        }

        private string GetNotificationText()
        {
            // Throws if InitAndStart has not run, since _timerService is still null at that point.
            return _timerService.CurrentInterval.HelpTextFull;
        }

        /// <summary>
        /// Called by the messenger subscription. After TableCompleted, IsFinished is true, which
        /// tells a finished table apart from one ended by Stop, which leaves it false.
        /// </summary>
        public void StatusChangeHandler(StatusChangedData data)
        {
            switch (data.StatusType)
            {
                case StatusChangedData.StatusTypeEnum.IntervalStarted:

                    if (_isForeground)
                    {
                        var notification = NewNotification(GetNotificationText());

                        _notificationManager.Notify(_notificationId, notification);
                    }

                    break;
                case StatusChangedData.StatusTypeEnum.TableCompleted:
                    
                    // Blocks the thread delivering the message for one second before teardown.
                    System.Threading.Thread.Sleep(1000);

                    _timerService.Stop();
                    _timerService.Dispose();
                    StopForeground(true);
                    
                    IsStarted = false;
                    IsFinished = true;

                    // Nulled after disposal so the null checks in Stop and MakeReadyForNextRun
                    // skip a second Dispose.
                    _token.Dispose();
                    _token = null;

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// History is saved after the timer stops but before it is disposed. Requires InitAndStart
        /// to have run; afterwards the service leaves the foreground and stops itself.
        /// </summary>
        public async Task Stop()
        {
            TableId = null;

            _timerService.Stop();
            await _timerService.SaveHistory();

            _timerService.Dispose();

            IsStarted = false;
            IsFinished = false;

            StopForeground(true);
            StopSelf();

            if (_token != null)
            {
                _token.Dispose();
                _token = null;
            }
        }

        /// <summary>
        /// Resets the run flags and stops the service without touching the timer or saving history.
        /// </summary>
        public void MakeReadyForNextRun()
        {
            IsStarted = false;
            IsFinished = false;
            TableId = null;
            StopSelf();

			if (_token != null)
			{
				_token.Dispose();
				_token = null;
			}
		}

        public void StopService()
        {
            StopSelf();
        }
    }
}

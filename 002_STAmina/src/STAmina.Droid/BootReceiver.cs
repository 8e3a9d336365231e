/*
 * Reschedules stored reminder alarms once the device finishes booting, since AlarmManager alarms
 * do not survive a restart.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using MvvmCross;
using STAmina.Core.Services;
using STAmina.Droid.Views;

namespace STAmina.Droid
{
    [BroadcastReceiver]
    [IntentFilter(new[] { Intent.ActionBootCompleted })]
    public class BootReceiver : BroadcastReceiver
    {
        public async override void OnReceive(Context context, Intent intent)
        {
            Log.Info("STA", "STA: boot completed received 1");
            if (intent.Action == Intent.ActionBootCompleted)
            {
                Log.Info("STA", "STA: boot completed received 2");
                var notificationService = new NotificationService();
                // GoAsync is called before the first await so the system keeps the broadcast alive
                // while the recheck runs; Finish then releases it.
                var pendingResult = GoAsync();
                await notificationService.RecheckNotifications(Application.Context);
                pendingResult.Finish();
            }
        }
    }
}

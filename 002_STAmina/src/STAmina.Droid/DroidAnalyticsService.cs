/*
 * Sends screen views and events from the shared core to Firebase Analytics, using the application
 * context that is resolved once from MvvmCross when the service is constructed.
 */
using Android.Content;
using Android.OS;
using I18NPortable;
using MvvmCross;
using MvvmCross.Platforms.Android;
using STAmina.Core2;

namespace STAmina.Droid
{
    public class DroidAnalyticsService : IAnalyticsService
    {
        private readonly Context _context;

        /// <summary>
        /// Because IMvxAndroidGlobals is resolved here, the service must be created after MvvmCross
        /// has registered its Android globals.
        /// </summary>
        public DroidAnalyticsService()
        {
            var globals = Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();
            _context = globals.ApplicationContext;
        }

        public void TrackScreen(string pageName, string className)
        {
            var firebaseAnalytics = Firebase.Analytics.FirebaseAnalytics.GetInstance(_context);
            firebaseAnalytics.SetCurrentScreen(null, pageName, className);
        }

        /// <summary>
        /// Every event is logged under the single name sta_event; for example ("table", "start",
        /// ("type", "co2")) yields a bundle of category=table, action=start, type=co2.
        /// </summary>
        public void TrackEvent(string category, string action, (string, string)? extra)
        {
            var firebaseAnalytics = Firebase.Analytics.FirebaseAnalytics.GetInstance(_context);
            Bundle bundle = new Bundle();
            bundle.PutString("category", category);
            bundle.PutString("action", action);
            if (extra != null)
            {
                bundle.PutString(extra.Value.Item1, extra.Value.Item2);
            }

            firebaseAnalytics.LogEvent("sta_event", bundle);
        }
    }
}

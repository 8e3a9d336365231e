using Android.Content;
using Android.Net;
using MvvmCross;
using MvvmCross.Platforms.Android;
using STAmina.Core2;

namespace STAmina.Droid
{
    public class DroidRatingService : IRatingService
    {
        public void Rate()
        {
            var globals = Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();
            var context = globals.ApplicationContext;

            Intent openMarket = new Intent(Intent.ActionView, Uri.Parse("market://details?id=" + context.PackageName));
            // NewTask is required because the activity is started from the application context,
            // not from an activity.
            openMarket.AddFlags(ActivityFlags.NewTask);
            context.StartActivity(openMarket);
        }
    }
}

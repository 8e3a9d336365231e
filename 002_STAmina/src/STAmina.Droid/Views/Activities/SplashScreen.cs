/*
 * Launcher activity shown in portrait with the splash theme and layout; NoHistory drops it from
 * the back stack once it leaves. OnCreate initializes user dialogs before the MvvmCross splash
 * startup, then starts App Center analytics and crash reporting.
 */
using Android.App;
using Android.Content.PM;

namespace STAmina.Droid
{
	[Activity(Label = "STAmina", MainLauncher = true, Icon = "@mipmap/ic_launcher", RoundIcon = "@mipmap/ic_launcher_round", Theme = "@style/Theme.Splash", NoHistory = true,
					ScreenOrientation = ScreenOrientation.Portrait)]
	public class SplashScreen : MvvmCross.Platforms.Android.Views.MvxSplashScreenActivity
	{
		public SplashScreen() : base(Resource.Layout.splash_screen)
		{
		}

		protected override void OnCreate(Android.OS.Bundle bundle)
		{
			Acr.UserDialogs.UserDialogs.Init(this);
			base.OnCreate(bundle);
            
			Microsoft.AppCenter.AppCenter.Start("{APPCENTER_APP_SECRET}",
                   typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Microsoft.AppCenter.Crashes.Crashes));
		}
	}
}

/*
 * Shows the license screen and restyles its text. After MvvmCross binds the layout to
 * LicenseViewModel, it loads one condensed font from assets and applies it to six labels and a
 * checkbox. The activity is portrait-only and single-top, and it is kept out of history, so
 * leaving it removes it from the back stack.
 */
using Android.App;
using Android.Content.PM;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using STAmina.Core.ViewModels.License;
using MvvmCross.Droid.Support.V7.AppCompat;
using STAmina.Droid.Views.Activities;
using Android.Graphics;

namespace STAmina.Droid
{
    [MvxActivityPresentation]
    [Activity(Label = "STAmina", Theme = "@style/StaminaAppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop, NoHistory = true)]
    
    public class LicenseView : MvxAppCompatActivity<LicenseViewModel>
    {
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            this.SetContentView(Resource.Layout.licence);
            // Each lookup result is used without a null check, so an id missing from the licence
            // layout throws here.
            Typeface tf = Typeface.CreateFromAsset(this.Assets, "RobotoCondensed-Light.ttf");
            FindViewById<Android.Widget.TextView>(Resource.Id.verticalTrustedTriathletes3).SetTypeface(tf, TypefaceStyle.Normal);
            FindViewById<Android.Widget.TextView>(Resource.Id.triathlonFocusAlpineClubLabel).SetTypeface(tf, TypefaceStyle.Normal);
            FindViewById<Android.Widget.TextView>(Resource.Id.italyStaminaCenterLabel).SetTypeface(tf, TypefaceStyle.Normal);
            FindViewById<Android.Widget.TextView>(Resource.Id.doYouGotAllThat).SetTypeface(tf, TypefaceStyle.Normal);
            FindViewById<Android.Widget.TextView>(Resource.Id.backendProvidedByLabel).SetTypeface(tf, TypefaceStyle.Normal);
            FindViewById<Android.Widget.TextView>(Resource.Id.stepToExcellence).SetTypeface(tf, TypefaceStyle.Normal);
            ((Android.Widget.TextView)FindViewById<Android.Widget.CheckBox>(Resource.Id.doYouGotAllThatCheckBox)).SetTypeface(tf, TypefaceStyle.Normal);
        }
    }
}

/*
 * Hosts a personal-best attempt: a full-screen timer that the user drives by tapping. OnCreate
 * builds the layout, fonts and toolbar, and keeps the screen on. OnResume wires the timer area's
 * taps and the view model's AttemptCompleted event, and OnPause unwires both and calls
 * TapAction(true). Back presses also go to TapAction(true) rather than leaving directly. OnDestroy
 * kills the view model through IKillable.
 */
using Android.App;
using Android.Content.PM;
using STAmina.Core.ViewModels.PersonalBest;
using STAmina.Droid;
using STAmina.Droid.Views.Activities;
using Android.Media;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Droid.Support.V7.AppCompat;
using Android.Graphics;
using STAmina.Core.Infrastructure;
using Android.Views;
using Android.Widget;
using Android.Support.Design.Widget;
using System;

namespace STAmina.Droid
{

    [Activity(Label = "STAmina", Theme = "@style/StaminaAppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class PersonalBestExerciseView : MvxAppCompatActivity<PersonalBestExerciseViewModel>
    {
        private global::Android.Support.V7.Widget.Toolbar _toolbar;
        LinearLayout _clickListener;
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            
            SetContentView(Resource.Layout.personalBestExercise);

            var btnMenu = FindViewById<Button>(Resource.Id.btnMenu);

            var straightLogo = Typeface.CreateFromAsset(Assets, "customfont.ttf");
            btnMenu.Typeface = straightLogo;

            // Hardware volume keys adjust the media stream while this screen is shown.
            this.VolumeControlStream = Stream.Music;

            // The menu spinner fragment is given this same view model so its bindings act on this
            // attempt; the cast throws if the fragment is of another type.
            var btnMenuFragment = (stamina.droid.SpinnerControl)this.SupportFragmentManager.FindFragmentById(Resource.Id.btnMenuFragment);
            btnMenuFragment.ViewModel = ViewModel;

            _toolbar = FindViewById<global::Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);

            if (_toolbar != null)
            {
                SetSupportActionBar(_toolbar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(false);
                SupportActionBar.SetHomeButtonEnabled(false);
            }

            // Keeps the display awake for as long as this window is shown.
            Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);

            Typeface tf = Typeface.CreateFromAsset(this.Assets, "RobotoCondensed-Light.ttf");
            FindViewById<TextView>(Resource.Id.intervalNameView).SetTypeface(tf, TypefaceStyle.Normal);
            FindViewById<TextView>(Resource.Id.timeView).SetTypeface(tf, TypefaceStyle.Normal);

            Typeface tf2 = Typeface.CreateFromAsset(this.Assets, "customfont.ttf");
            FindViewById<TextView>(Resource.Id.beatInfo).Typeface = tf2;

            var appbar = FindViewById<AppBarLayout>(Resource.Id.app_bar);
            // Top padding equal to the status bar height pushes the app bar below it; when the
            // height is not found it is 0 and no padding is added.
            appbar.SetPadding(0, GetStatusBarHeight(), 0, 0);
        }

        /// <summary>
        /// Looks up the platform dimension by name; GetIdentifier returns 0 when it is not found,
        /// so the result falls back to 0 px.
        /// </summary>
        public int GetStatusBarHeight()
        {
            int result = 0;
            int resourceId = Resources.GetIdentifier("status_bar_height", "dimen", "android");
            if (resourceId > 0)
            {
                result = Resources.GetDimensionPixelSize(resourceId);
            }
            return result;
        }
        
        protected override void OnResume()
        {
            base.OnResume();
            
            // Handlers are attached on resume and removed on pause, so a paused activity gets no
            // taps or attempt events and repeated resumes do not add handlers twice.
            _clickListener = (LinearLayout) FindViewById(Resource.Id.timerFramelayout);
            _clickListener.Click += TapEventHandler;

            ViewModel.AttemptCompleted += ViewModel_AttemptCompleted;
        }
        /// <summary>
        /// async void: base.OnPause and the unsubscribes finish synchronously, and the framework
        /// continues as soon as TapAction(true) first yields.
        /// </summary>
        protected override async void OnPause()
        {
            base.OnPause();

            _clickListener.Click -= TapEventHandler;
            _clickListener = null;
            ViewModel.AttemptCompleted -= ViewModel_AttemptCompleted;
            await ViewModel.TapAction(true);

        }

        public async void TapEventHandler(object sender, EventArgs e)
        {
            await ViewModel.TapAction();
        }
        /// <summary>
        /// The cast throws InvalidCastException if the view model does not implement IKillable.
        /// </summary>
        protected override void OnDestroy()
        {
            ((IKillable)ViewModel).Kill();
          
            base.OnDestroy();
        }

        /// <summary>
        /// base.OnBackPressed is not called, so back never finishes the activity here; what happens
        /// next is left to TapAction(true).
        /// </summary>
        public override async void OnBackPressed()
        {
            await ViewModel.TapAction(true);
        }

        /// <summary>
        /// Hides the toolbar once the attempt ends; nothing here shows it again.
        /// </summary>
        private void ViewModel_AttemptCompleted(object sender, EventArgs e)
        {
            _toolbar.Visibility = ViewStates.Gone;
        }
    }
}

/*
 * The single activity holding the toolbar, navigation drawer and content fragments. OnCreate
 * connects the toolbar to ManualActionBarDrawerToggle and subscribes to CloseMenuMessage. Each
 * fragment, when resumed, sets CurrentFragmentInfo and calls CheckIfMenuIsNeeded, which switches
 * the icon and locks or unlocks the drawer. Home taps use IsRoot to open the drawer or go back.
 * Back presses from the listed screens return to the tables screen instead of leaving.
 */
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using STAmina.Core.ViewModels;
using STAmina.Core2.Infrastructure.Messages;
using STAmina.Droid.Helpers;
using STAmina.Droid.Views.Fragments;
using Android.Views;
using Android.Widget;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using Android.Support.V4.Widget;
using Android.Support.Design.Widget;

namespace STAmina.Droid.Views
{
    [Activity(Label = "STAmina", Theme = "@style/StaminaAppTheme", ScreenOrientation =Android.Content.PM.ScreenOrientation.Portrait)]
    public class MainView : MvvmCross.Droid.Support.V7.AppCompat.MvxAppCompatActivity<MainViewModel>, Android.Views.View.IOnClickListener, Android.Support.V7.Widget.Toolbar.IOnMenuItemClickListener
    {
        public Toolbar Toolbar { get; private set; }
        public ManualActionBarDrawerToggle DrawerToggle { get; private set; }
        public DrawerLayout DrawerLayout;
        /// <summary>
        /// The token is kept in a field because MvvmCross messenger subscriptions are weak by
        /// default, and dropping the token would end the subscription.
        /// </summary>
        MvxSubscriptionToken _token;

        public IFragmentInfo CurrentFragmentInfo { get;  set; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);                                    

            SetContentView(Resource.Layout.MainView);
            Title = "Dashboard";
            DrawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);

            var messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            // The message is delivered on the UI thread, because CloseDrawers touches views.
            _token = messenger.SubscribeOnMainThread<CloseMenuMessage>(message => DrawerLayout.CloseDrawers());

            Toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            if (Toolbar != null)
            {
                SetSupportActionBar(Toolbar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                SupportActionBar.SetHomeButtonEnabled(true);
                DrawerToggle = new ManualActionBarDrawerToggle(this, DrawerLayout, Toolbar, Resource.String.drawer_open, Resource.String.drawer_close);
                // Toolbar navigation clicks passed on by the toggle reach OnClick and
                // HandleBackPressed, which skips OnBackPressed's drawer check.
                DrawerToggle.ToolbarNavigationClickListener = this;
                DrawerLayout.AddDrawerListener(DrawerToggle);
                DrawerToggle.DrawerIndicatorEnabled = true;
                // SyncState matches the icon to the drawer's current open or closed state.
                DrawerToggle.SyncState();
            }

            // Pads the app bar by the status bar height, or by 0 when that dimension isn't found.
            FindViewById<Android.Support.Design.Widget.AppBarLayout>(Resource.Id.appbar).SetPadding(0, GetStatusBarHeight(), 0, 0);

            // A fresh start shows the menu and first screen. After re-creation from saved state
            // the fragments are restored instead, unless the intent carries a "reminder" extra.
            if (bundle == null)
            {
                ViewModel.ShowMenuAndFirstViewModel();
            }
            else if (Intent.Extras?.ContainsKey("reminder") == true)
            {
                ViewModel.ShowMenuAndFirstViewModel();
            }
            
            Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);           
        }        

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
        }

        bool IsDestroyedSafe => Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1 && IsDestroyed;

        public void OnClick(View v)
        {           
            HandleBackPressed();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            if (id == Android.Resource.Id.Home)
            {
                // CurrentFragmentInfo is null until some fragment's OnResume sets it, so a home
                // tap before that throws.
                if (CurrentFragmentInfo.IsRoot)
                {
                    DrawerLayout.OpenDrawer((int)GravityFlags.Start);
                }
                else
                {
                    OnBackPressed();
                }
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public void CheckIfMenuIsNeeded(IFragmentInfo fragmentInfo)
        {
            // The drawer closes on every fragment change, before the icon is chosen.
            DrawerLayout.CloseDrawers();

            if (fragmentInfo.IsRoot)
            {
                ShowHamburgerMenu(DrawerToggle);
            }
            else
            {
                ShowBackButton(DrawerToggle);
            }
        }
        
        private void ShowBackButton(ManualActionBarDrawerToggle toggle)
        {
            toggle.AnimateToBackArrow();
            // Disable drawer
            DrawerLayout.SetDrawerLockMode(DrawerLayout.LockModeLockedClosed);
        }

        private void ShowHamburgerMenu(ManualActionBarDrawerToggle toggle)
        {
            toggle.AnimateToMenu();
            // Enable drawer
            DrawerLayout.SetDrawerLockMode(DrawerLayout.LockModeUnlocked);
        }

        public override void OnBackPressed()
        {
            // An open drawer takes the back press first, and only closes.
            if (DrawerLayout != null && DrawerLayout.IsDrawerOpen((int)GravityFlags.Start))
            {
                DrawerLayout.CloseDrawers();
            }
            else
            {
                HandleBackPressed();
            }            
        }

        private void HandleBackPressed()
        {
            var fragment = SupportFragmentManager.FindFragmentById(Resource.Id.content_frame);
            // These screens go back to the tables screen through the view model; any other
            // fragment gets the default back handling.
            if (fragment is PersonalBestFragment ||
                    fragment is GenerateTableFragment ||
                    fragment is NotificationsFragment ||
                    fragment is HistoryFragment ||
                    fragment is StatisticsFragment ||
                    fragment is SettingsFragment ||
                    fragment is AboutFragment)
            {
                ViewModel.ShowTablesCommand.Execute();
            }
            else
                base.OnBackPressed();
        }

        /// <summary>
        /// Every toolbar menu item is reported as handled without any action.
        /// </summary>
        public bool OnMenuItemClick(IMenuItem item)
        {
            return true;
        }

        public int GetStatusBarHeight()
        {
            int height = 0;
            // Looks up the platform dimension by name at runtime; an id of 0 means it wasn't
            // found.
            var resourceId = Resources.GetIdentifier("status_bar_height", "dimen", "android");
            if (resourceId > 0)
                height = Resources.GetDimensionPixelSize(resourceId);
            return height;
        }
    }
}

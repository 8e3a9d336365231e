/*
 * Base class for the fragments shown inside MainView. OnCreateView inflates the layout given by
 * FragmentId through MvvmCross binding and takes the activity's toolbar and drawer toggle.
 * OnResume then registers the fragment as MainView's current info, sets the title and lets
 * MainView pick hamburger or back arrow from IsRoot. Each cast to MainView throws if the host is a
 * different activity. The font is loaded lazily and disposed with the view.
 */
using Android.Graphics;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.ViewModels;
using STAmina.Droid.Helpers;

namespace STAmina.Droid.Views.Fragments
{
    public interface IFragmentInfo
    {
        bool IsRoot { get; }
    }

    public abstract class BaseFragment<TViewModel> : MvxFragment<TViewModel>, IFragmentInfo where TViewModel : class, IMvxViewModel
    {
        Toolbar _toolbar;
        Typeface _robotoCondensedLightFont;
        ManualActionBarDrawerToggle _drawerToggle;

        protected abstract int FragmentId { get; }

        public ManualActionBarDrawerToggle DrawerToggle => _drawerToggle;

        protected BaseFragment()
        {
            // A retained fragment survives activity re-creation, so _toolbar and _drawerToggle
            // point at the old activity until OnCreateView runs again.
            RetainInstance = true;
        }

        /// <summary>
        /// Null by default; a null or empty title leaves the activity title unchanged.
        /// </summary>
        protected virtual string Title { get; }

        /// <summary>
        /// Defaults to false, so subclasses that don't override it get the back arrow and a locked
        /// drawer.
        /// </summary>
        public virtual bool IsRoot { get; }

        public override void OnResume()
        {
            base.OnResume();

            ((MainView)Activity).CurrentFragmentInfo = this;

            if (!string.IsNullOrEmpty(Title))
            {
                Activity.Title = Title;
            }
            ((MainView)Activity).CheckIfMenuIsNeeded(this);
        }

        public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // The view is inflated without a parent; the fragment manager attaches the returned
            // view to the container.
            var view = this.BindingInflate(FragmentId, null);

            _toolbar = ((MainView)Activity).Toolbar;
            _drawerToggle = ((MainView)Activity).DrawerToggle;

            return view;
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            // Runs only after OnCreateView has found a toolbar, and forwards the new configuration
            // to the toggle.
            if (_toolbar != null)
            {
                _drawerToggle.OnConfigurationChanged(newConfig);
            }
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
        }

        protected Typeface RobotoCondensedLightFont
        {
            get
            {
                if (_robotoCondensedLightFont == null)
                {
                    // The font is read from assets on first use and cached until OnDestroyView.
                    _robotoCondensedLightFont = Typeface.CreateFromAsset(Activity.Assets, "RobotoCondensed-Light.ttf");
                }
                return _robotoCondensedLightFont;
            }
        }

        /// <summary>
        /// The "as" cast yields null for a wrong id or view type, which then throws
        /// NullReferenceException; SetCheckBoxFont behaves the same.
        /// </summary>
        protected void SetTextViewFont(int resourceId, global::Android.Views.View view, Typeface font)
        {
            (view.FindViewById(resourceId) as global::Android.Widget.TextView).SetTypeface(font, TypefaceStyle.Normal);
        }

        protected void SetCheckBoxFont(int resourceId, global::Android.Views.View view, Typeface font)
        {
            (view.FindViewById(resourceId) as global::Android.Widget.CheckBox).SetTypeface(font, TypefaceStyle.Normal);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // Disposing here means the next access after the view is recreated loads the font
            // again.
            if (_robotoCondensedLightFont != null)
            {
                _robotoCondensedLightFont.Dispose();
                _robotoCondensedLightFont = null;
            }
        }
    }
}

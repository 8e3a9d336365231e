/*
 * Shows the settings screen as a root fragment in the main view's content frame, replacing the
 * current content without a back-stack entry. The layout and translated title come through the
 * base fragment, and OnCreateView adds nothing beyond the base behaviour.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using STAmina.Core.ViewModels;
using STAmina.Core.ViewModels.Settings;
using STAmina.Droid.Views.Fragments;
using I18NPortable;

namespace STAmina.Droid
{

	[MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.content_frame, addToBackStack: false, ViewModelType = typeof(SettingsViewModel))]
	[Register("stamina.droid.SettingsFragment")]
    public class SettingsFragment : BaseFragment<SettingsViewModel>
    {
        public override bool IsRoot => true;
        protected override int FragmentId => Resource.Layout.settings;

        protected override string Title => "settings".Translate();

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

    }
}

/*
 * Shows the About screen as a root fragment in the main view's content frame, without adding a
 * back-stack entry. The base fragment inflates the about layout and shows the translated "about"
 * title.
 */
using Android.Runtime;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using STAmina.Core.ViewModels;
using STAmina.Core.ViewModels.About;
using STAmina.Droid.Views.Fragments;
using Android.Views;
using Android.OS;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Droid.Support.V4;
using I18NPortable;

namespace STAmina.Droid
{

	[MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.content_frame, addToBackStack: false, ViewModelType = typeof(AboutViewModel))]
	[Register("stamina.droid.AboutFragment")]
    public class AboutFragment : BaseFragment<AboutViewModel>
    {
        public override bool IsRoot => true;

        protected override int FragmentId => Resource.Layout.about;

        protected override string Title => "about".Translate();
    }
}

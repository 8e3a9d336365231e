/*
 * Shows the screen for adding a Wonka table; the menu comes from AddTableFragment.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using I18NPortable;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using STAmina.Core.ViewModels;
using STAmina.Core2;

namespace STAmina.Droid
{
    /// <summary>
    /// Presented in MainViewModel's main detail container and added to the back stack; Register
    /// fixes the Java class name Android uses.
    /// </summary>
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.main_detail_container, AddToBackStack = true, ViewModelType = typeof(AddWonkaTableViewModel))]
    [Register("stamina.droid.AddWonkaTableFragment")]
    public class AddWonkaTableFragment : AddTableFragment<AddWonkaTableViewModel>
    {
        public override bool IsRoot
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Translated on each read, so the title follows the current language.
        /// </summary>
        protected override string Title => "tabletype_wonkatitle".Translate();
        protected override int FragmentId => Resource.Layout.addwonka_fragment;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }
    }
}

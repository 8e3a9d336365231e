/*
 * Shows the screen for adding a mix table; only its title and layout are specific to it.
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
    /// Presented in MainViewModel's main detail container and added to the back stack, so Back
    /// returns to the previous screen.
    /// </summary>
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.main_detail_container, AddToBackStack = true, ViewModelType = typeof(AddMixTableViewModel))]
    [Register("stamina.droid.AddMixTableFragment")]
    public class AddMixTableFragment : AddTableFragment<AddMixTableViewModel>
    {
        public override bool IsRoot
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// The title is translated on every read, so it follows the current language.
        /// </summary>
        protected override string Title => "tabletype_mixtitle".Translate();
        protected override int FragmentId => Resource.Layout.addmix_fragment;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }
    }
}

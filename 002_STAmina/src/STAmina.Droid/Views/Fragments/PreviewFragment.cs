/*
 * Shows the preview of a table being added, pushed onto the back stack in MainViewModel's detail
 * container.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using I18NPortable;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using STAmina.Core.ViewModels;
using STAmina.Core2;
using STAmina.Droid.Views.Fragments;

namespace STAmina.Droid
{
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.main_detail_container, AddToBackStack = true, ViewModelType = typeof(PreviewViewModel))]
    [Register("stamina.droid.PreviewFragment")]
    public class PreviewFragment : BaseFragment<PreviewViewModel>
    {
        public override bool IsRoot
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// This uses the same translation key as the Preview menu item in AddTableFragment, so the
        /// screen title reads the same as that item.
        /// </summary>
        protected override string Title => "addtable_preview".Translate();
        protected override int FragmentId => Resource.Layout.preview_fragment;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }
    }
}

/*
 * Shows the menu screen in MainViewModel's detail container without a back stack entry; only its
 * layout is set here, and everything else is inherited from BaseFragment.
 */
using Android.Runtime;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using STAmina.Core.ViewModels;
using STAmina.Core2;
using STAmina.Droid.Views.Fragments;

namespace STAmina.Droid
{
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.main_detail_container, ViewModelType = typeof(MenuViewModel))]
    [Register("stamina.droid.MenuFragment")]
    public class MenuFragment : BaseFragment<MenuViewModel>
    {
        protected override int FragmentId => Resource.Layout.menu_fragment;
    }
}

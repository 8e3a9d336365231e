/*
 * Shows the choice of table type in MainViewModel's detail container, pushed onto the back stack.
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
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.main_detail_container, AddToBackStack = true, ViewModelType = typeof(TableTypeViewModel))]
    [Register("stamina.droid.TableTypeFragment")]
    public class TableTypeFragment : BaseFragment<TableTypeViewModel>
    {
        public override bool IsRoot
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Translated on every read, so the title follows the active language.
        /// </summary>
        protected override string Title => "tabletype_title".Translate();
        protected override int FragmentId => Resource.Layout.tabletype_fragment;

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            // Home runs the view model's back command and returns true, so the event goes no
            // further.
            if (id == global::Android.Resource.Id.Home)
            {
                ViewModel.BackCommand.Execute(null);
                return true;
            }

            // Any other item is left to the base fragment.
            return base.OnOptionsItemSelected(item);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }
    }
}

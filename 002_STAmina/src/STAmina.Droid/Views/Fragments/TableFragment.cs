/*
 * Shows a saved table with an options menu for deleting or editing it, and maps Home to the view
 * model's back command.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using I18NPortable;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using STAmina.Core.ViewModels;
using STAmina.Core.ViewModels.Table;
using STAmina.Core2;
using STAmina.Droid.Views.Fragments;

namespace STAmina.Droid
{
    /// <summary>
    /// Pushed onto the back stack, so system Back returns to the previous screen.
    /// </summary>
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.main_detail_container, AddToBackStack = true, ViewModelType = typeof(TableViewModel))]
    [Register("stamina.droid.TableFragment")]
    public class TableFragment : BaseFragment<TableViewModel>
    {
        public override bool IsRoot
        {
            get
            {
                return false;
            }
        }
        protected override string Title => "tables".Translate();
        protected override int FragmentId => Resource.Layout.tables_fragment;

        public override void OnCreate(Bundle savedInstanceState)
        {
            // This is set before base.OnCreate so that the menu callbacks below are called.
            HasOptionsMenu = true;
            base.OnCreate(savedInstanceState);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Switch cases need constants, which the Resource.Id fields provide; each handled item
            // returns true to consume the event.
            switch (item.ItemId)
            {
                case Resource.Id.action_delete:
                    ViewModel.DeleteTableCommand.Execute(null);
                    return true;
                case Resource.Id.action_edit:
                    ViewModel.EditTableCommand.Execute(null);
                    return true;
                case global::Android.Resource.Id.Home:
                    ViewModel.BackCommand.Execute(null);
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // The tableview menu resource supplies the delete and edit items matched above.
            inflater.Inflate(Resource.Menu.tableview, menu);
        }
    }
}

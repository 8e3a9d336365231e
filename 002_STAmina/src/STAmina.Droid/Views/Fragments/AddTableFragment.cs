/*
 * Gives every add-table screen its options menu: a Preview item whose title is translated at
 * runtime, and a Home button mapped to the view model's cancel command.
 */
using Android.OS;
using Android.Views;
using I18NPortable;
using STAmina.Core.ViewModels.AddTable;
using STAmina.Droid.Views.Fragments;

namespace STAmina.Droid
{
    public abstract class AddTableFragment<T> : BaseFragment<T>
    where T : AddTableViewModel
    {
        protected AddTableFragment() : base()
        {

        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // HasOptionsMenu must be true before base.OnCreate for Android to call this fragment's
            // menu callbacks.
            HasOptionsMenu = true;
            base.OnCreate(savedInstanceState);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            if (id == global::Android.Resource.Id.Home)
            {
                ViewModel.CancelCommand.Execute(null);
                return true;
            }
            else if (id == Resource.Id.action_preview)
            {
                ViewModel.PreviewCommand.Execute(null);
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.addtableview, menu);
            // Setting the title after inflation replaces the menu resource's text with the
            // translated preview label.
            menu.FindItem(Resource.Id.action_preview).SetTitle("addtable_preview".Translate());
        }
    }
}

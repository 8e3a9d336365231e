/*
 * Shows the reminder editor in MainViewModel's detail container. Its Save and Cancel menu items
 * and the Home button run the view model's commands, and after inflation it sets the font of the
 * seven weekday checkboxes.
 */
using Android.Content;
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
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.main_detail_container, AddToBackStack = true, ViewModelType = typeof(AddNotificationViewModel))]
    [Register("stamina.droid.AddNotificationFragment")]
    public class AddNotificationFragment : BaseFragment<AddNotificationViewModel>
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            // This is set before base.OnCreate so that Android calls the options menu callbacks
            // below.
            HasOptionsMenu = true;
            base.OnCreate(savedInstanceState);
        }

        public override bool IsRoot
        {
            get
            {
                return false;
            }
        }
        protected override string Title => "notifications_title".Translate();
        protected override int FragmentId => Resource.Layout.notify_fragment;

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            if (id == Resource.Id.action_save)
            {
                ViewModel.SaveCommand.Execute(null);
                return true;
            }
            else if (id == Resource.Id.action_cancel)
            {
                ViewModel.CancelCommand.Execute(null);
                return true;
            }
            else if (id == global::Android.Resource.Id.Home)
            {
                // Home behaves like Cancel, so leaving through the toolbar runs the same command
                // as the Cancel item.
                ViewModel.CancelCommand.Execute(null);
                return true;
            }

            // Items not handled here fall through to the base fragment.
            return base.OnOptionsItemSelected(item);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.addnotificationview, menu);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base call inflates the layout, so the checkboxes can only be looked up in the
            // view it returns.
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            // Each weekday checkbox, Monday through Sunday, gets RobotoCondensedLightFont through
            // the base helper.
            SetCheckBoxFont(Resource.Id.notifyMonday, view, RobotoCondensedLightFont);
            SetCheckBoxFont(Resource.Id.notifyTuesday, view, RobotoCondensedLightFont);
            SetCheckBoxFont(Resource.Id.notifyWednesday, view, RobotoCondensedLightFont);
            SetCheckBoxFont(Resource.Id.notifyThursday, view, RobotoCondensedLightFont);
            SetCheckBoxFont(Resource.Id.notifyFriday, view, RobotoCondensedLightFont);
            SetCheckBoxFont(Resource.Id.notifySaturday, view, RobotoCondensedLightFont);
            SetCheckBoxFont(Resource.Id.notifySunday, view, RobotoCondensedLightFont);
            return view;
        }
    }
}

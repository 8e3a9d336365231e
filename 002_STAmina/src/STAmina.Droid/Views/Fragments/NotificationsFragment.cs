/*
 * Shows notifications in a list that mixes header rows with item rows, as a root fragment in the
 * main content frame. Its adapter picks each row's layout from the item's IsHeader flag, and the
 * same flag drives the two recyclable view types. OnCreateView sets up the list and subscribes to
 * NotificationMessage through the MvvmCross messenger.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using MvvmCross.Plugin.Messenger;
using STAmina.Core;
using STAmina.Core.ViewModels;
using STAmina.Core.Infrastructure.Messages;
using STAmina.Core2;
using STAmina.Droid.Views.Fragments;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Droid.Support.V4;
using Android.Content;
using I18NPortable;
using STAmina.Core.Infrastructure;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace STAmina.Droid
{

	[MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.content_frame, addToBackStack: false, ViewModelType = typeof(NotificationsViewModel))]
	[Register("stamina.droid.NotificationsFragment")]
    public class NotificationsFragment : BaseFragment<NotificationsViewModel>
    {
        public override bool IsRoot => true;

        protected override string Title => "notifications".Translate();

		protected override int FragmentId => Resource.Layout.notifications;
		
		public class CustomAdapter : MvxAdapter
        {
            public CustomAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext) { }

            public override int GetItemViewType(int position)
            {
                // Returns 0 for headers and 1 for items, matching the two view types; an item that
                // is not a NotificationItemViewModel makes the as-cast null and throws.
                return (GetRawItem(position) as NotificationItemViewModel).IsHeader ? 0 : 1;
            }

            public override int ViewTypeCount
            {
                get { return 2; }
            }

            protected override View GetBindableView(View convertView, object dataContext, ViewGroup parent, int templateId)
            {
                // Replaces the template passed in, so headers and items each inflate their own
                // layout.
                templateId = (dataContext as NotificationItemViewModel).IsHeader ? Resource.Layout.notification_list_item_header : Resource.Layout.notification_list_item;
                return base.GetBindableView(convertView, dataContext, parent, templateId);
            }
        }
        /// <summary>
        /// Holds the messenger subscription token; a weak subscription stays alive only while its
        /// token is still referenced.
        /// </summary>
        object _token;
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
			var view = base.OnCreateView(inflater, container, savedInstanceState);
            
            var listView = view.FindViewById<MvxListView>(Resource.Id.NotificationListView);
            // Lets focusable views inside rows take focus instead of the whole row.
            listView.ItemsCanFocus = true;
            listView.Adapter = new CustomAdapter(this.Activity, this.BindingContext);
            
            View prev = null;

            _token = MvvmCross.Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<NotificationMessage>((msg) =>
            {
                prev = null;
            }, MvxReference.Weak);

            listView.ChildViewAdded += (sender, e) =>
            {
            };

            return view;
        }

    }
}

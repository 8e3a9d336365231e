/*
 * Shows history entries in a list that mixes header rows with entry rows, loads more as the user
 * nears the end, and offers delete through a long-press context menu. The custom adapter picks
 * each item's layout from its IsHeader flag, which gives two recyclable view types. OnCreateView
 * wires the adapter, context menu and scroll listener. The context-menu methods read the pressed
 * item from the list's ItemsSource by position.
 */
using Android.Views;
using MvvmCross.Platforms.Android.Binding.Views;
using STAmina.Core.ViewModels;
using STAmina.Core.ViewModels.Main;
using STAmina.Droid.Views.Fragments;
using System;
using Android.App;
using Android.Runtime;
using Android.Widget;
using Android.Content;
using I18NPortable;
using System.Collections.ObjectModel;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Android.OS;

namespace STAmina.Droid
{
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.content_frame, addToBackStack: false, ViewModelType = typeof(HistoryViewModel))]
    [Register("stamina.droid.HistoryFragment")]
    public class HistoryFragment : BaseFragment<HistoryViewModel>, AbsListView.IOnScrollListener
    {
        MvxListView listView;
        public override bool IsRoot => true;
        protected override int FragmentId => Resource.Layout.history;

        protected override string Title => "history".Translate();

        public class CustomAdapter : MvxAdapter
        {
            public CustomAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext) { }

            /// <summary>
            /// Returns 0 for headers and 1 for entries; ListView requires values from 0 to
            /// ViewTypeCount minus 1.
            /// </summary>
            public override int GetItemViewType(int position)
            {
                // An item that is not a HistoryListItemViewModel makes the as-cast null and throws
                // here.
                return (GetRawItem(position) as HistoryListItemViewModel).IsHeader ? 0 : 1;
            }

            public override int ViewTypeCount
            {
                get { return 2; }
            }

            protected override View GetBindableView(View convertView, object dataContext, ViewGroup parent, int templateId)
            {
                // The template passed in is replaced by one chosen from the same IsHeader flag
                // that GetItemViewType uses, so recycled views always match their row type.
                templateId = (dataContext as HistoryListItemViewModel).IsHeader ? Resource.Layout.history_list_item_header : Resource.Layout.history_list_item;
                return base.GetBindableView(convertView, dataContext, parent, templateId);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            listView = view.FindViewById<MvxListView>(Resource.Id.HistoryListView);
            listView.Adapter = new CustomAdapter(this.Activity, this.BindingContext);
            // Registering lets a long press open the menu built in OnCreateContextMenu.
            this.RegisterForContextMenu(listView);
            listView.SetOnScrollListener(this);

            listView.ChildViewAdded += (sender, e) =>
            {
            };

            return view;
        }


        public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
            base.OnCreateContextMenu(menu, v, menuInfo);
            var info = (AdapterView.AdapterContextMenuInfo)menuInfo;
            // ItemsSource must be an ObservableCollection of history items, otherwise the cast
            // throws; the menu position indexes that collection directly.
            var historyItem = ((ObservableCollection<HistoryListItemViewModel>)this.listView.ItemsSource)[info.Position];
            
            // Headers get no menu, so delete is offered only on entries.
            if (historyItem.IsHeader)
                return;
           
            var inflater = new MenuInflater(Application.Context);
            inflater.Inflate(Resource.Menu.context_menu_history, menu);
        }

        public override bool OnContextItemSelected(IMenuItem item)
        {
            var itemId = item.ItemId;
            if (itemId == Resource.Id.context_menu_delete)
            {
                var info = (AdapterView.AdapterContextMenuInfo)item.MenuInfo;
                var historyItem = ((ObservableCollection<HistoryListItemViewModel>)this.listView.ItemsSource)[info.Position];
                if (historyItem == null)
                    return true;

                // Deletion is delegated to the item's own command; returning true marks the
                // selection as handled.
                historyItem.DeleteHistoryItemCommand.Execute(null);
                return true;
            }

            return base.OnContextItemSelected(item);
        }

        public async void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            var vm = this.ViewModel;
            if (vm == null)
                return;

            // Loads once fewer than 10 items remain past the visible window. For example, first 35
            // with 8 visible and 50 in total gives 53 >= 50, so LoadMore runs; with 60 in total,
            // 53 < 60 and nothing happens. The check runs on every scroll callback.
            var isLoadingPossible = (10 + firstVisibleItem + visibleItemCount) >= totalItemCount;
            if (isLoadingPossible)
                await vm.LoadMore();

        }

        /// <summary>
        /// Required by the listener interface; changes of scroll state need no action.
        /// </summary>
        public void OnScrollStateChanged(AbsListView view, ScrollState scrollState)
        {

        }
    }
}

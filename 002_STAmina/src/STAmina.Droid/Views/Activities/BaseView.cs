/*
 * Holds Android screens for the main area. It contains a generic AppCompat activity base that sets
 * the layout and toolbar, three fragments presented inside MainViewModel's host for tables,
 * personal bests and statistics, and value converters that map enums to icon names and colors. The
 * tables fragment links its RecyclerView to drag-and-drop reordering through ItemTouchHelper.
 * Touching a row's handle starts a drag, moves are forwarded to the view model, and the menu
 * switches between the two drag-mode items. The view model refreshes that menu through
 * IMenuUpdater, a link that is set when the view is created and cleared when it is destroyed.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.ViewModels;
using STAmina.Core.ViewModels;
using MvvmCross.Droid.Support.V4;
using Android.Content;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using MvvmCross.Platforms.Android.Binding.Views;
using STAmina.Core.ViewModels.Main;
using Android.Support.V7.Widget;
using I18NPortable;
using Android.Support.V7.Widget.Helper;
using MvvmCross.Droid.Support.V7.RecyclerView;
using STAmina.Droid.Views.Tabs.Helpers;
using XamarinItemTouchHelper;
using Android.Views.Animations;
using System;
using STAmina.Core.Database.Enumerators;
using Android.Net;
using Android.Support.V4.View;
using Android.Support.V4.Content;
using Android.Graphics;
using Android.Media;
using Android.Support.V7.Content.Res;
using MvvmCross.Commands;
using Refractored.Fab;
using Android.Support.V4.App;
using MvvmCross.Presenters.Attributes;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using STAmina.Core3.Services;
using STAmina.Core4.Infrastructure;
using STAmina.Droid.Views.Tabs;
using STAmina.Core.ViewModels.Tables;
using MvvmCross.Droid.Support.V7.RecyclerView.Model;
using static Android.App.ActionBar;
using STAmina.Droid.Views.Fragments;

namespace STAmina.Droid
{
    public abstract class BaseView<TViewModel> : MvxAppCompatActivity where TViewModel : RootViewModel
    {
		/// <summary>
		/// Layout resource passed to SetContentView in OnCreate.
		/// </summary>
		protected abstract int ViewId { get; }
		Android.Support.V7.Widget.Toolbar _toolbar;
        /// <summary>
        /// Hides the base property with a typed cast; the getter throws InvalidCastException if the
        /// base holds a view model of another type.
        /// </summary>
        public new TViewModel ViewModel
        {
            get { return (TViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(ViewId);
            // The toolbar is optional: a layout without Resource.Id.toolbar gets no support action
            // bar and no up button.
            _toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            if (_toolbar != null)
            {
                SetSupportActionBar(_toolbar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }
        }
    }

    [Register("stamina.droid.TablesFragment")]
    [MvxFragmentPresentation(typeof(MainViewModel), 2131558728,
        ViewModelType = typeof(Core.ViewModels.Tables.TablesViewModel))]
    public class TablesFragment : BaseFragment<Core.ViewModels.Tables.TablesViewModel>, IOnStartDragListener, IMenuUpdater
    {
        /// <summary>
        /// Runs AddTableCommand when clicked and is attached to the list in OnViewCreated.
        /// </summary>
        Refractored.Fab.FloatingActionButton _fab;

        /// <summary>
        /// Created for each new view in OnViewCreated and used by OnStartDrag to begin dragging a
        /// row.
        /// </summary>
        ItemTouchHelper _itemTouchHelper;
        public override bool IsRoot => true;

        protected override int FragmentId => Resource.Layout.fragment_tables;

        protected override string Title => "tables".Translate();

        public override void OnCreate(Bundle savedInstanceState)
        {
            // Set before base.OnCreate so the fragment takes part in the options menu and
            // OnCreateOptionsMenu is called.
            HasOptionsMenu = true;
            base.OnCreate(savedInstanceState);
            
        }

        /// <summary>
        /// Both items are inflated and given vector icons, then one is hidden. When DragMode is
        /// true, only drag_mode with icon_edit_24_2 stays visible; when it is false, only
        /// not_drag_mode with the drag-handle icon stays visible.
        /// </summary>
        public override void OnCreateOptionsMenu(global::Android.Views.IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.tables_menu, menu);
            var notDragMode = Android.Support.Graphics.Drawable.VectorDrawableCompat.Create(Resources,
                        Resource.Drawable.ic_drag_handle_black_24dp, null);
            var dragMode = Android.Support.Graphics.Drawable.VectorDrawableCompat.Create(Resources,
                        Resource.Drawable.icon_edit_24_2, null);
            var notDragModeItem = menu.FindItem(Resource.Id.not_drag_mode);
            var dragModeItem = menu.FindItem(Resource.Id.drag_mode);
            notDragModeItem.SetIcon(notDragMode);
            dragModeItem.SetIcon(dragMode);
            if (ViewModel.DragMode)
            {
                notDragModeItem.SetVisible(false);
            }
            else
            {
                dragModeItem.SetVisible(false);
            }
        }
        public override void OnViewCreated(global::Android.Views.View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);


            // fragment_tables must contain fab2 and list_view, otherwise the calls below throw
            // NullReferenceException.
            _fab = view.FindViewById<Refractored.Fab.FloatingActionButton>(Resource.Id.fab2);
            var recyclerView = view.FindViewById<MvxRecyclerView>(Resource.Id.list_view);
            _fab.AttachToRecyclerView(recyclerView);
            (recyclerView.Adapter as MvxRecyclerAdapter).MvxViewHolderBound += TablesFragment_MvxViewHolderBound;
            _itemTouchHelper = new Android.Support.V7.Widget.Helper.ItemTouchHelper(new TouchHelperCallback(this));
            _itemTouchHelper.AttachToRecyclerView(recyclerView);
            _fab.Click += Fab_Click;
            // Gives the view model this fragment for menu refreshes; OnDestroyView clears it so no
            // destroyed view stays referenced.
            ViewModel.MenuUpdater = this;
        }

        /// <summary>
        /// Runs on every bind, including rebinds of recycled holders. SetOnTouchListener replaces
        /// the earlier listener rather than stacking. Each row layout must contain
        /// Resource.Id.handle.
        /// </summary>
        void TablesFragment_MvxViewHolderBound(MvxViewHolderBoundEventArgs obj)
        {
            var handle = obj.Holder.ItemView.FindViewById<ImageView>(Resource.Id.handle);
            handle.SetOnTouchListener(new TouchListenerHelper(obj.Holder, this));
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Balances the subscription in OnViewCreated, which subscribes again when the view is
            // recreated.
            _fab.Click -= Fab_Click;
            ViewModel.MenuUpdater = null;
        }
        void Fab_Click(object sender, EventArgs e)
        {
            ViewModel.AddTableCommand.Execute();
        }
        /// <summary>
        /// Starts dragging the given row through the ItemTouchHelper attached in OnViewCreated.
        /// </summary>
        public void OnStartDrag(RecyclerView.ViewHolder viewHolder)
        {
            _itemTouchHelper.StartDrag(viewHolder);
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Invalidating the menu makes OnCreateOptionsMenu run again, so the visible
                // drag-mode item swaps to match the new DragMode.
                case Resource.Id.drag_mode:
                    ViewModel.SetDragMode(true);
                    Activity.InvalidateOptionsMenu();
                    return true;
                case Resource.Id.not_drag_mode:
                    ViewModel.SetDragMode(false);
                    Activity.InvalidateOptionsMenu();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }

        }

        /// <summary>
        /// IMenuUpdater entry that the view model calls through MenuUpdater to rebuild the menu.
        /// </summary>
        public void UpdateMenu()
        {
            Activity.InvalidateOptionsMenu();
        }

        /// <summary>
        /// Forwards a row move unchanged to the view model, e.g. dragging row 0 to position 2 calls
        /// OrderChanged(0, 2).
        /// </summary>
        public void PositionChanged(int oldPosition, int newPosition)
        {
            ViewModel.OrderChanged(oldPosition, newPosition);
        }

    }
    /// <summary>
    /// Presented in the same MainViewModel host as TablesFragment; only the layout, title and view
    /// model differ.
    /// </summary>
    [Register("stamina.droid.PersonalBestFragment")]
    [MvxFragmentPresentation(typeof(MainViewModel), 2131558728,
        ViewModelType = typeof(PersonalBestViewModel))]
    public class PersonalBestFragment : BaseFragment<PersonalBestViewModel>
    {
        public override bool IsRoot => true;

        protected override int FragmentId => Resource.Layout.fragment_personalbest;

        protected override string Title => "personalbest".Translate();

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }
    }
    /// <summary>
    /// Same host and pattern as PersonalBestFragment, with the statistics layout and title.
    /// </summary>
    [Register("stamina.droid.StatisticsFragment")]
    [MvxFragmentPresentation(typeof(MainViewModel), 2131558728,
        ViewModelType = typeof(StatisticsViewModel))]
    public class StatisticsFragment : BaseFragment<StatisticsViewModel>
    {
        public override bool IsRoot => true;

        protected override int FragmentId => Resource.Layout.fragment_statistics;

        protected override string Title => "statistics".Translate();

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }
    }

    /// <summary>
    /// One-way converter from a boxed TableType to an icon resource name string, e.g. TableType.CO2
    /// gives "icon_co2". Any value outside the five listed cases throws InvalidOperationException,
    /// and a null or non-TableType value fails in the cast. ConvertBack always throws.
    /// </summary>
    public class TableTypeToTableIconConverter : global::MvvmCross.Converters.IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch ((TableType)value)
            {
                case TableType.O2:
                    return "icon_o2";
                case TableType.CO2:
                    return "icon_co2";
                case TableType.Custom:
                    return "icon_my";
                case TableType.Mix:
                    return "mix";
                case TableType.Wonka:
                    return "wonka";
                default:
                    throw new InvalidOperationException();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    /// <summary>
    /// Setup adds this type to ValueConverterHolders, so each public field is registered as a
    /// converter. The history converter appears under two fields and is therefore available under
    /// both names.
    /// </summary>
    public class Converters
    {
        public readonly HistoryTypeToHistoryIconConverter HistoryTypeConverter
                            = new HistoryTypeToHistoryIconConverter();

        public readonly TableTypeToTableIconConverter TableTypeConverter
                            = new TableTypeToTableIconConverter();
        public readonly IntervalTypeToColorConverter IntervalTypeToColorConverter
                            = new IntervalTypeToColorConverter();
        public readonly HistoryTypeToHistoryIconConverter HistoryTypeToHistoryIconConverter
            = new HistoryTypeToHistoryIconConverter();

        public readonly MenuTypeToMenuIconConverter MenuTypeConverter
            = new MenuTypeToMenuIconConverter();

    }

    /// <summary>
    /// One-way converter from a boxed IntervalTypeEnum to an Android Color. Apnea gives RGB (244,
    /// 154, 158), and every other interval type gives RGB (154, 229, 178).
    /// </summary>
    public class IntervalTypeToColorConverter : global::MvvmCross.Converters.IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var type = (IntervalTypeEnum)value;

            if (type == IntervalTypeEnum.Apnea)
            {
                return new global::Android.Graphics.Color(244, 154, 158);

            }
            else
            {
                return new global::Android.Graphics.Color(154, 229, 178);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

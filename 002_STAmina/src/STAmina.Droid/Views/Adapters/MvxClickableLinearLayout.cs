/*
 * Adds item clicks to a bound MvvmCross linear layout. The adapter sets itself as the click
 * listener of every item view and forwards the clicked view's data context to the layout, which
 * then runs the ItemClick command.
 */
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using MvvmCross.Base;
using MvvmCross.Platforms.Android.Binding.Views;
using System.Windows.Input;

namespace STAmina.Droid
{
    public class MvxClickableLinearLayout : MvxLinearLayout
    {
        /// <summary>
        /// This constructor is used when the layout is inflated from XML; it creates the clickable
        /// adapter that the second constructor wires to OnItemClick.
        /// </summary>
        public MvxClickableLinearLayout(Context context, IAttributeSet attrs)
            : this(context, attrs, new MvxClickableLinearLayoutAdapter(context))
        {
        }

        public MvxClickableLinearLayout(Context context, IAttributeSet attrs,
            MvxClickableLinearLayoutAdapter adapter)
            : base(context, attrs, adapter)
        {
            if (base.Adapter is MvxClickableLinearLayoutAdapter maybeAdapter)
                maybeAdapter.OnItemClick = OnItemClick;
        }

        public ICommand ItemClick { get; set; }

        public void OnItemClick(object item)
        {
            // The command runs only when one is bound and CanExecute accepts the item.
            if (ItemClick != null && ItemClick.CanExecute(item))
            {
                ItemClick.Execute(item);
            }
        }
    }

    public class MvxClickableLinearLayoutAdapter : MvxAdapterWithChangedEvent, View.IOnClickListener
    {
        public MvxClickableLinearLayoutAdapter.ItemClickDelegate OnItemClick;

        public MvxClickableLinearLayoutAdapter(Context context)
            : base(context)
        {
        }

        public void OnClick(View view)
        {
            // Views whose Tag is not an IMvxDataConsumer are ignored, so a click with no bound
            // item does nothing.
            var obj = view?.Tag as IMvxDataConsumer;
            if (obj == null)
            {
                return;
            }
            var dataContext = obj.DataContext;
            if(OnItemClick != null)
            {
                OnItemClick(dataContext);
            }
        }

        protected override View GetView(int position, View convertView, ViewGroup parent, int templateId)
        {
            var view = base.GetView(position, convertView, parent, templateId);
            // The listener is set on every call, including recycled convertViews, so each item on
            // screen stays clickable.
            view.SetOnClickListener(this);
            return view;
        }

        public delegate void ItemClickDelegate(object item);
    }
}

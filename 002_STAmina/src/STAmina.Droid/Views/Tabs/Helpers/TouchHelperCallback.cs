/*
 * ItemTouchHelper callback for reordering table rows with vertical drags. Long-press drag is off,
 * so drags have to be started by other means. OnMove animates each step and records the first
 * source and the latest target. ClearView, at the end of the drag, reports one combined move to
 * TablesFragment.PositionChanged and resets. Swiping is disabled with 0 flags.
 */
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;

namespace STAmina.Droid.Views.Tabs.Helpers
{
    public class TouchHelperCallback : ItemTouchHelper.SimpleCallback
    {
        private readonly TablesFragment _tablesFragment;
        private int? _from = null;
        private int? _to = null;
                       
        /// <summary>
        /// This is the JNI constructor used by the Xamarin runtime; it leaves _tablesFragment null.
        /// </summary>
        public TouchHelperCallback(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public TouchHelperCallback(TablesFragment tablesFragment)
            : base(ItemTouchHelper.Up | ItemTouchHelper.Down, 0)
        {            
            _tablesFragment = tablesFragment;
        }

        public override bool IsLongPressDragEnabled
        {
            get
            {
                return false;
            }
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            // Only the first step sets _from, so a drag from 2 to 3 to 4 is reported as (2, 4),
            // not as two moves.
            if (_from == null)
            {
                _from = viewHolder.AdapterPosition;
            }

            _to = target.AdapterPosition;
            // Only the adapter is notified here; the data is reordered only when ClearView reports
            // the move.
            recyclerView.GetAdapter().NotifyItemMoved(viewHolder.AdapterPosition, target.AdapterPosition);
            return true;            
        }

        public override void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            base.ClearView(recyclerView, viewHolder);
            // A drag released without moving leaves both fields null, so nothing is reported.
            if (_from != null && _to != null)
            {
                _tablesFragment.PositionChanged(_from.Value, _to.Value);
                _from = null;
                _to = null;
            }
        }

        /// <summary>
        /// This stays empty because no swipe directions were given.
        /// </summary>
        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
            
        }
    }
}

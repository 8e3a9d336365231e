/*
 * A fragment that inflates the row_time_control layout with MvvmCross binding, so its views bind
 * to the fragment's data context.
 */
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Android.Runtime;
using Android.Views;
using Android.OS;
using STAmina.Droid;

namespace stamina.droid
{
    [Register("stamina.droid.SpinnerControl")]
    public class SpinnerControl : MvxFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // With a null parent, inflation assigns no layout params, so the next line sets full
            // width and wrap-content height.
            var view = this.BindingInflate(Resource.Layout.row_time_control, null);
            view.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            return view;
        }
    }
}

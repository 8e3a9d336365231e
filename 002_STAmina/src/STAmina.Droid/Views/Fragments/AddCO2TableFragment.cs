/*
 * Shows the screen for adding a CO2 table; its options menu handling comes from AddTableFragment.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using I18NPortable;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using STAmina.Core.ViewModels;
using STAmina.Core2;

namespace STAmina.Droid
{
    /// <summary>
    /// MvvmCross places this fragment in MainViewModel's main detail container and adds it to the
    /// back stack; Register fixes the Java class name that Android uses when it recreates the
    /// fragment.
    /// </summary>
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.main_detail_container, AddToBackStack = true, ViewModelType = typeof(AddCO2TableViewModel))]
    [Register("stamina.droid.AddCO2TableFragment")]
    public class AddCO2TableFragment : AddTableFragment<AddCO2TableViewModel>
    {
        public override bool IsRoot
        {
            get
            {
                return false;
            }
        }
        protected override string Title => "tabletype_co2title".Translate();
        protected override int FragmentId => Resource.Layout.addcotwo_fragment;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        /// <summary>
        /// Home and Preview are handled in AddTableFragment.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            return base.OnOptionsItemSelected(item);
        }
    }
}

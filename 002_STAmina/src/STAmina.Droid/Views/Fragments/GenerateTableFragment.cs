/*
 * Shows the table-generation screen inside MainViewModel's detail container.
 */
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
    /// <summary>
    /// Unlike the add screens, this presentation leaves out AddToBackStack, so the fragment is not
    /// pushed onto the back stack.
    /// </summary>
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.main_detail_container, ViewModelType = typeof(GenerateTableViewModel))]
    [Register("stamina.droid.GenerateTableFragment")]
    public class GenerateTableFragment : BaseFragment<GenerateTableViewModel>
    {
        /// <summary>
        /// HasOptionsMenu is not set here, unlike on the add and table screens.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Reports itself to BaseFragment as a root screen, which fits a presentation with no back
        /// stack entry.
        /// </summary>
        public override bool IsRoot
        {
            get
            {
                return true;
            }
        }

        protected override int FragmentId => Resource.Layout.generate_fragment;
        protected override string Title => "generate".Translate();

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }
    }
}

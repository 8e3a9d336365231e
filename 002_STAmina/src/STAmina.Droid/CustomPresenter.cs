/*
 * Supplies the app's view presenter, built from the given Android view assemblies. It adds no
 * presentation behaviour of its own; Setup registers its hint handlers on it.
 */
using MvvmCross.Droid.Support.V7.AppCompat;
using System;
using System.Reflection;
using System.Threading.Tasks;
using Android.Support.V7.Widget;
using Android.Support.V4.View;
using MvvmCross.ViewModels;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System.Collections.Generic;

namespace STAmina.Droid
{
	public class CustomPresenter : MvxAppCompatViewPresenter
    {
        public CustomPresenter(IEnumerable<Assembly> androidViewAssemblies) : base(androidViewAssemblies)
        {
        }

        /// <summary>
        /// Every hint is passed straight to the AppCompat base presenter, which runs any registered
        /// handler.
        /// </summary>
        public override async Task<bool> ChangePresentation(MvxPresentationHint hint)
        {
            return await base.ChangePresentation(hint);
        }
    }
}

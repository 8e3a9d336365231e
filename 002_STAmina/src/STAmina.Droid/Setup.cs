/*
 * Configures MvvmCross startup for the Android app. It registers platform service implementations
 * in the IoC container, adds converter sources and a custom TextColor binding, and lists the
 * assemblies searched for Android view types. It then builds the presenter. The framework calls
 * these overrides during setup. The presenter receives the same assembly list that
 * AndroidViewAssemblies returns and gets a handler that empties the fragment back stack when a
 * pop-to-root hint arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Widget;
using Android.Support.V4.App;
using MvvmCross;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Plugin.Visibility;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.IoC;
using STAmina.Core2;
using STAmina.Core2.Infrastructure;

namespace STAmina.Droid
{
    public class Setup : MvxAppCompatSetup<Core.App>
    {
        public Setup()
        {
            // Any unhandled exception is rethrown wrapped in ApplicationException. The original
            // object becomes the inner exception when it is an Exception; otherwise the inner
            // exception is null.
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => { throw new ApplicationException("Unhandled exception", e.ExceptionObject as Exception); };
        }
        protected override void InitializePlatformServices()
        {
            // Base runs first so the framework's own platform services exist before these are
            // added.
            base.InitializePlatformServices();
            // A factory registration builds the instance on first resolve, whereas the
            // NotificationService on the next line is created immediately.
            Mvx.RegisterSingleton<IAnalyticsService>(() => new DroidAnalyticsService());
            Mvx.RegisterSingleton<INotificationService>(new NotificationService());
            Mvx.RegisterSingleton<IScreenLockManager>(() => new DroidScreenLockManager());
            // The implementation is constructed on first resolve, with its constructor
            // dependencies taken from the container.
            Mvx.LazyConstructAndRegisterSingleton<Core3.Services.IVibrate, Services.VibrateService>();
			Mvx.LazyConstructAndRegisterSingleton<Core3.Services.ISimpleSoundService, Services.SimpleSoundService >();
			Mvx.LazyConstructAndRegisterSingleton<IRatingService, DroidRatingService >();
        }

        protected override IMvxApplication CreateApp()
        {
            return new Core.App();
        }

        protected override System.Collections.Generic.IEnumerable<System.Reflection.Assembly> ValueConverterAssemblies
        {
            get
            {
                // The base sequence is copied into a new list so the visibility plugin's assembly
                // can be appended without changing the base result.
                var toReturn = base.ValueConverterAssemblies.ToList();
                toReturn.Add(typeof(MvxVisibilityValueConverter).Assembly);
                return toReturn;
            }
        }

        protected override System.Collections.Generic.IEnumerable<Type> ValueConverterHolders
        {
            get
            {
                var toReturn = base.ValueConverterHolders.ToList();
                // MvvmCross registers the public converter fields of a holder type as named
                // converters, so every field of Converters becomes available to bindings.
                toReturn.Add(typeof(Converters));
                return toReturn;
            }
        }

        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            base.FillTargetFactories(registry);
            MvxAppCompatSetupHelper.FillTargetFactories(registry);

            // A binding to "TextColor" on any TextView is handled by TextColorBinding.
            registry.RegisterFactory(new MvxCustomBindingFactory<TextView>("TextColor", textView => new TextColorBinding(textView)));
        }

        protected override System.Collections.Generic.IEnumerable<System.Reflection.Assembly> AndroidViewAssemblies
        {
            get
            {
                var toReturn = new List<System.Reflection.Assembly>(base.AndroidViewAssemblies);
                toReturn.Add(typeof(global::Android.Support.V7.Widget.Toolbar).Assembly);
                toReturn.Add(typeof(global::Android.Support.V4.Widget.DrawerLayout).Assembly);
                toReturn.Add(typeof(global::Android.Support.V4.View.ViewPager).Assembly);
                toReturn.Add(typeof(MvxRecyclerView).Assembly);
                toReturn.Add(typeof(global::MvvmCross.Platforms.Android.Binding.Views.MvxListView).Assembly);
                return toReturn;
            }
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            // The presenter is registered as a singleton, so resolving IMvxAndroidViewPresenter
            // returns this same instance.
            var presenter = new CustomPresenter(AndroidViewAssemblies);
            Mvx.RegisterSingleton<IMvxAndroidViewPresenter>(presenter);
            presenter.AddPresentationHintHandler<MvxPanelPopToRootPresentationHint>((hint) =>
             {
                 // If the top activity is null or is not a FragmentActivity, nothing is popped,
                 // but the handler still reports success.
                 var activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity as global::Android.Support.V4.App.FragmentActivity;
                 if (activity != null)
                 {
                     var fragmentManager = activity.SupportFragmentManager;
                     // PopBackStack only enqueues a pop, so BackStackEntryCount does not change
                     // during the loop. With 3 entries, three pops are queued, one per entry.
                     for (var i = 0; i < fragmentManager.BackStackEntryCount; ++i)
                     {
                         fragmentManager.PopBackStack();
                     }
                 }
                 return Task.FromResult(true);
             });

			// Resolving MvxPresentationHint yields a single lazily created pop-to-root hint, which
			// the handler above processes.
			Mvx.IoCProvider.RegisterSingleton<MvxPresentationHint>(() => new MvxPanelPopToRootPresentationHint());

			return presenter;
        }
    }
}

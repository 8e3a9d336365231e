/*
 * Sets up the MvvmCross application: it registers services in the IoC container, initialises the
 * database before continuing, records a version change and configures localisation. CustomAppStart
 * then opens the license screen until ConfigService reports the license accepted, and the main
 * screen after that.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using I18NPortable;
using MvvmCross;
using MvvmCross.UI;
using MvvmCross.ViewModels;
using Xamarin.Essentials;
using STAmina.Core.Services;
using STAmina.Core.ViewModels;
using STAmina.Core.ViewModels.License;
using STAmina.Core3.Constants;
using STAmina.Core4.Services;

namespace STAmina.Core
{
    public class App : MvxApplication
    {

        public static readonly MvxColor ColorRed = new MvxColor(255, 0, 0, 255);
        public static readonly MvxColor ColorGreen = new MvxColor(0, 255, 0, 255);
        public static readonly MvxColor ColorWhite = new MvxColor(255, 255, 255, 255);

        public override void Initialize()
        {
            // Each creatable type whose name ends in Service is registered against its interfaces
            // as a lazy singleton. The two explicit registrations below then replace that
            // registration for the database and aggregate interfaces.
            CreatableTypes()
                .EndingWith("Service")
                .AsInterfaces().RegisterAsLazySingleton();
            Mvx.IoCProvider.RegisterType<IDatabaseService, DatabaseService>();
            Mvx.IoCProvider.RegisterType<IAggregateService, AggregateService>();

            ExperimentalFeatures.Enable("ShareFileRequest_Experimental");

            InitializeDatabase();
            RegisterCustomAppStart<CustomAppStart>();
            
            // Example: a stored version of 3 below a current 4 stores 4 and sets LastRateShown to
            // now. A stored version equal to or above the current one changes nothing.
            if (ConfigService.VersionNumber < EnvironmentConstants.VersionNumber)
            {
                ConfigService.VersionNumber = EnvironmentConstants.VersionNumber;
                ConfigService.LastRateShown = DateTime.Now;
            }
            
            // A missing key throws instead of passing quietly, log output is discarded, and locale
            // resources come from this assembly. The saved language can be applied only after
            // Init.
            I18N.Current.SetFallbackLocale("en")
                .SetThrowWhenKeyNotFound(true)
                .SetLogger(t => {})
                .Init(GetType().GetTypeInfo().Assembly);

            I18N.Current.Locale = ConfigService.InterfaceLanguage;
        }

        private static void InitializeDatabase()
        {
            // Runs the async Init on the thread pool and blocks until it finishes, so startup goes
            // on only with an initialised database. A failure surfaces from Wait as an
            // AggregateException.
            Task
                .Run(async () => {
                    await Mvx.IoCProvider.Resolve<IDatabaseService>().Init();
                })
                .Wait();
        }
    }
    
    public class CustomAppStart : MvxAppStart
    {
        public CustomAppStart(IMvxApplication application, MvvmCross.Navigation.IMvxNavigationService navigationService) 
            : base(application, navigationService)
        {
            
        }

        protected override Task NavigateToFirstViewModel(object hint = null)
        {
            if (!ConfigService.LicenseAccepted)
            {
                return NavigationService.Navigate<LicenseViewModel>();
            }
            else
            {
                return NavigationService.Navigate<MainViewModel>();
            }
        }
    }
}

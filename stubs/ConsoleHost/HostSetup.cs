// Stand-in for STAmina.Droid's Setup and SplashScreen: registers the device's services, creates the core's App,
// initializes it and starts the app start that it registered.
using System;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using STAmina.Core2;
using STAmina.Core2.Infrastructure;
using STAmina.Core3.Services;
using Xamarin.Essentials;

namespace STAmina.ConsoleHost
{
    public static class HostSetup
    {
        public static async Task<Host> Start(TextReader input, TextWriter output, IUserDialogs dialogs = null)
        {
            // The device's documents folder, where DatabaseService keeps its file.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify));

            Mvx.IoCProvider = new MvxIoCProvider();
            new MainThreadDispatcher();

            var device = new Device(output);
            Mvx.RegisterSingleton<IAnalyticsService>(() => new AnalyticsService());
            Mvx.RegisterSingleton<INotificationService>(new AlarmNotificationService(output));
            Mvx.RegisterSingleton<IScreenLockManager>(device);
            Mvx.RegisterSingleton<IVibrate>(device);
            Mvx.RegisterSingleton<ISimpleSoundService>(device);
            Mvx.RegisterSingleton<IRatingService>(device);
            Mvx.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());

            var navigation = new MvxNavigationService();
            var host = new Host(input, output, navigation);
            Mvx.RegisterSingleton<IMvxNavigationService>(navigation);
            Mvx.IoCProvider.RegisterSingleton<MvxPresentationHint>(() => new MvxPanelPopToRootPresentationHint());

            UserDialogs.Instance = dialogs ?? new ConsoleDialogs(host.ReadLine, output);
            Share.Handler = request =>
            {
                output.WriteLine($"share: {request.Title}: {request.File.FullPath}");
                return Task.CompletedTask;
            };
            Email.Handler = message =>
            {
                output.WriteLine($"e-mail to {string.Join(", ", message.To)}: {message.Subject}");
                return Task.CompletedTask;
            };

            var app = new Core.App();
            Mvx.RegisterSingleton<IMvxApplication>(app);
            app.Initialize();
            await Mvx.IoCProvider.Resolve<IMvxAppStart>().StartAsync();
            await host.Settle();
            return host;
        }
    }
}

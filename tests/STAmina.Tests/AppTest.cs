/*
 * Supplies the setup shared by the end-to-end tests. Through xUnit's IAsyncLifetime, each test
 * boots the app with HostSetup.Start, using empty input and output and this class as the dialog
 * service, and then accepts the licence. Tests type command lines through Run, inspect the top
 * view model with Top, and poll with Until for work the app finishes later. Alerts, shares and
 * mails are recorded. Confirmations take their answers from Answers, which must be filled before
 * the command that asks. Parallel runs are off because setup changes process-wide state:
 * environment variables, the MvvmCross container and static handlers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using STAmina.ConsoleHost;
using STAmina.Core.Services;
using STAmina.Core.ViewModels.License;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace STAmina.Tests
{
    // Boots the app as the console host does, in a fresh home folder, with dialog answers that the test gives.
    public abstract class AppTest : IAsyncLifetime, IUserDialogs
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own temporary home.
        /// Calling Start again in the same test reuses it, which is how restart tests find their
        /// earlier data.
        /// </summary>
        private readonly string _home = Directory.CreateTempSubdirectory("stamina-test").FullName;

        protected Host Host { get; private set; }

        protected List<string> Alerts { get; } = new List<string>();

        protected Queue<bool> Answers { get; } = new Queue<bool>();

        protected List<ShareFileRequest> Shared { get; } = new List<ShareFileRequest>();

        protected List<EmailMessage> Mails { get; } = new List<EmailMessage>();

        protected IDatabaseService Database => Mvx.IoCProvider.Resolve<IDatabaseService>();

        protected IMvxMessenger Messenger => Mvx.IoCProvider.Resolve<IMvxMessenger>();

        public virtual async Task InitializeAsync()
        {
            await Start();
            await AcceptLicence();
        }

        public Task DisposeAsync() => Task.CompletedTask;

        protected async Task Start()
        {
            // On Unix, .NET derives the user folders from HOME and the XDG variables, so clearing
            // the XDG ones puts the documents and application data folders under _home.
            Environment.SetEnvironmentVariable("HOME", _home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", null);
            Host = await HostSetup.Start(TextReader.Null, TextWriter.Null, this);
            // These are assigned after HostSetup.Start, so they replace the console handlers it
            // installs and capture each request for the assertions.
            Share.Handler = request => { Shared.Add(request); return Task.CompletedTask; };
            Email.Handler = message => { Mails.Add(message); return Task.CompletedTask; };
        }

        protected async Task AcceptLicence()
        {
            Assert.IsType<LicenseViewModel>(Host.Top);
            await Run("TermsAccepted=true");
            await Run("AcceptCommand");
        }

        protected Task Run(string line) => Host.Execute(line);

        protected T Top<T>() => Assert.IsType<T>(Host.Top);

        protected static async Task Until(Func<bool> condition, int seconds = 20)
        {
            for (var waited = 0; !condition(); waited += 50)
            {
                Assert.True(waited < seconds * 1000, "timed out");
                await Task.Delay(50);
            }
        }

        // Adds a table of the given type (its index in TableTypeViewModel) with the given form lines, and saves it.
        protected async Task AddTable(int type, params string[] form)
        {
            await Run("menu 0");
            await Run("AddTableCommand");
            await Run($"SelectTableTypeCommand TableTypes[{type}]");
            foreach (var line in form)
                await Run(line);
            await Run("SaveCommand");
        }

        public Task AlertAsync(string message, string title = null, string okText = null)
        {
            Alerts.Add(message);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Dequeue throws on an empty queue, so a confirmation the test did not expect fails it,
        /// and answers are used in the order queued.
        /// </summary>
        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
            => Task.FromResult(Answers.Dequeue());

        public void ShowLoading(string title = null)
        {
        }

        public void HideLoading()
        {
        }
    }
}

/*
 * Dashboard view model that navigates to the menu and table screens and keeps an IsBusy flag in
 * step with busy and not-busy notifications. Its two messenger subscriptions deliver on the main
 * thread, and their tokens are held in _tokens for the view model's lifetime. The clear actions
 * ask for confirmation first, then set IsBusy around the database deletion.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

using Acr.UserDialogs;

using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

using STAmina.Core.Infrastructure;
using STAmina.Core.Infrastructure.Messages;
using STAmina.Core.Services;
using STAmina.Core.ViewModels.AddTable;
using STAmina.Core.ViewModels.Tables;
using STAmina.Core2;
using STAmina.Core4.Services;

namespace STAmina.Core.ViewModels
{
    public class MainViewModel : RootViewModel
    {
        private readonly IDatabaseService _dbService;
        private bool _isBusy;

        protected override string ScreenName => "Dashboard";

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }
        
        public ICommand ShowTablesCommand
        {
            get
            {
                // A new command is built each time the property is read.
                return new MvxCommand(() =>
                {
                    _navigationService.Navigate<TablesViewModel>();
                });
            }
        }

        /// <summary>
        /// Holding the tokens keeps the messenger subscriptions alive for as long as this view
        /// model exists.
        /// </summary>
        private readonly List<IDisposable> _tokens = new List<IDisposable>();

        public MainViewModel(IAggregateService aggregateService, IDatabaseService dbService, IMvxMessenger messenger) : base(aggregateService)
        {
            _dbService = dbService;

            // Delivery on the main thread lets the handlers set bound properties directly.
            _tokens.Add(messenger.SubscribeOnMainThread<NotificationMessage>(async msg => { await HandleNotifications(msg); }));
            _tokens.Add(messenger.SubscribeOnMainThread<PersonalBestChanged>(async o => { await HandlePersonalBestCompleted(); }));
        }
  
        /// <summary>
        /// Opens the menu first and the tables screen second. The method is async void, so callers
        /// cannot await it.
        /// </summary>
        public async void ShowMenuAndFirstViewModel()
        {
            await _navigationService.Navigate<MenuViewModel>();
            await _navigationService.Navigate<TablesViewModel>();
        }

        public async void ShowMenu()
        {
            await _navigationService.Navigate<MenuViewModel>();
        }

        private void AddTableAction()
        {
            _navigationService.Navigate<AddTableViewModel>();
        }

        private async Task HandlePersonalBestCompleted()
        {
        }

        private async Task HandleNotifications(NotificationMessage msg)
        {
            // Exercise-completed notifications are accepted but change nothing. Only the two busy
            // notifications set IsBusy.
            if (msg.Notification == StandardMessages.ExerciseCompletedNotification)            
            {                
            }
            else if(msg.Notification == StandardMessages.IsBusyNotification)
            {
                IsBusy = true;
            }
            else if (msg.Notification == StandardMessages.NotBusyNotification)
            {
                IsBusy = false;
            }
        }

        private async Task ClearPersonalBestAction()
        {
            var confirm =
                await DisplayConfirmAsync("Are you sure you want to clear all personal best records?", "Personal best");
            // A declined dialog returns before any data is touched.
            if(!confirm)
                return;

            IsBusy = true;
            await _dbService.DeletePersonalBests();
            
            // Clearing IsBusy is posted to the main thread, because the awaited deletion may
            // resume on a different thread.
            InvokeOnMainThread(async () =>
            {
                IsBusy = false;                
            }, true);
        }

        /// <summary>
        /// Follows the same confirm, set busy, delete, clear busy sequence as the personal-best
        /// action, applied to the history log.
        /// </summary>
        private async Task ClearHistoryAction()
        {
            var confirm = await DisplayConfirmAsync("Are you sure you want to clear the history log?", "Clear History");
            if (!confirm)
                return;

            IsBusy = true;
            await _dbService.DeleteHistory();

            InvokeOnMainThread(async () =>
            {
                IsBusy = false;
            }, true);
        }        
    }
}

/*
 * Lists all exercise tables and switches between the list and an empty view depending on the
 * count. Tables are reloaded on Initialize and each time the view appears. Each appearance also
 * creates a notification subscription, which reloads the list when a table is created; it replaces
 * the previous one and is ended in ViewDestroy. Users can open, add, generate, remove and
 * drag-reorder tables, and removals and new orders are written to the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Cimbalino.Phone.Toolkit.Helpers;

using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;

using I18NPortable;

using STAmina.Core.Infrastructure;
using STAmina.Core.Infrastructure.Messages;
using STAmina.Core.Services;
using STAmina.Core.ViewModels.Main;
using STAmina.Core2.Infrastructure.Messages;
using STAmina.Core2;
using STAmina.Core4.Infrastructure;
using STAmina.Core4.Services;

namespace STAmina.Core.ViewModels.Tables
{
    public class TablesViewModel : RootViewModel
    {
        private bool _showTables;
        private readonly IDatabaseService _dbService;
        private readonly IMvxMessenger _messenger;
        private IDisposable _notificationMessageToken;
        private readonly IAggregateService _aggregateService;

        public IMenuUpdater MenuUpdater { get; set; }
        public bool DragMode { get; set; }

        public bool ShowTables
        {
            get => _showTables;
            set
            {
                // ShowNoTablesView is raised only when the value actually changes, because it is
                // derived from this one.
                if (SetProperty(ref _showTables, value))
                {
                    RaisePropertyChanged(() => ShowNoTablesView);
                }
            }
        }

        public bool ShowNoTablesView => !ShowTables;

        /// <summary>
        /// The name is translated, so the analytics screen name follows the app language.
        /// </summary>
        protected override string ScreenName => "tables".Translate();

        public ICommand AddTableCommand
        {
            get
            {
                // A new command is built each time the property is read.
                return new MvxCommand(() =>
                {
                    _navigationService.Navigate<TableTypeViewModel>();
                });
            }
        }

        public ICommand GenerateTableCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    _navigationService.Navigate<GenerateTableViewModel>();
                });
            }
        }

        public ICommand OpenTableCommand
        {
            get
            {
                return new MvxCommand<BaseTableViewModel>(table =>
                {
                    // Opening is delegated to the table's own view model.
                    table.OpenTableAction();
                });
            }
        }

        public OptimizedObservableCollection<BaseTableViewModel> Tables { get; set; } = new OptimizedObservableCollection<BaseTableViewModel>();

        private Guid _id = Guid.NewGuid();
        public TablesViewModel(IAggregateService aggregateService, IDatabaseService dbService, IMvxMessenger messenger) : base(aggregateService)
        {
            _aggregateService = aggregateService;
            _messenger = messenger;
            _dbService = dbService;

            // Starts as true so the empty view doesn't flash before the first load.
            ShowTables = true;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            await ReloadTables();            
        }

        private async Task HandleNotifications(NotificationMessage msg)
        {
            if (msg.Notification == StandardMessages.ExerciseTableCreatedNotification)
            {
                await ReloadTables();
            }
        }        

        private async Task HandleTableDeletedMessage(int tableId)
        {
            // A table that isn't in the list is ignored.
            var table = Tables.FirstOrDefault(o => o.Data.Id == tableId);
            if (table != null)
            {
                await RemoveTable(table);
            }
        }

        public async Task RemoveTable(BaseTableViewModel table)
        {
            // Removed from the list before the database delete, so the list updates without
            // waiting for it. Id.Value below throws if the table has no id.
            Tables.Remove(table);

            _analyticsService.TrackEvent("Table", "Table Deleted" , ("table_type", table.Data.TableType.ToString()));            
            await _dbService.DeleteTable(table.Data.Id.Value);

            HandleVisibility();
        }

        private async Task ReloadTables()
        {
            var data = await _dbService.GetTables();

            // The list is cleared only after the data arrives, then rebuilt with this view model
            // passed to each item.
            Tables.Clear();

            foreach (var datum in data)
            {
                Tables.Add(BaseTableViewModel.CreateViewModel(_aggregateService, datum, this));
            }
            
            HandleVisibility();
        }

        private void HandleVisibility()
        {
            // An empty list switches to the empty view.
            ShowTables = Tables.Count > 0;            
        }

        public override void ViewCreated()
        {            
        }

        public override async void ViewAppearing()
        {
            // Reloading on each appearance picks up tables changed while the screen was hidden.
            await ReloadTables();

            // The old token is disposed first, so repeated appearances don't stack handlers.
            _notificationMessageToken?.Dispose();
            _notificationMessageToken = _messenger.Subscribe<NotificationMessage>(async (msg) =>
            {
                await HandleNotifications(msg);
            });
        }

        public override void ViewAppeared()
        {            
            // Asks the menu to mark the tables entry as selected.
            _messenger.Publish(new EnsureMenuItemSelectedMessage(this, "tables"));
        }

        public override void ViewDisappearing()
        {
            // Leaving the screen clears the drag flag and refreshes the menu if an updater has
            // been set.
            DragMode = false;
            MenuUpdater?.UpdateMenu();
        }

        public override void ViewDisappeared()
        {
        }

        public void SetDragMode(bool dragModeEnabled)
        {
            DragMode = dragModeEnabled;            

            // Each table shows or hides its drag control to match the new mode.
            foreach (var table in Tables)
            {
                table.ShowDragControl = dragModeEnabled;
            }
        }

        public async Task OrderChanged(int oldPosition, int newPosition)
        {

            // The move is made while SuppressEvents is set, and the flag is cleared afterwards.
            Tables.SuppressEvents = true;
            Tables.Move(oldPosition, newPosition);
            Tables.SuppressEvents = false;

            // Each table's index becomes its order number, and the writes are awaited one at a
            // time. Moving 0 to 2 in A, B, C gives B=0, C=1, A=2.
            for(int i = 0; i < Tables.Count; i++)
            {
                var newData = Tables[i];
                await _dbService.UpdateOrderNumber(newData.Data.Id.Value, i);
            }
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);

            // Ends the notification subscription together with the view.
            _notificationMessageToken?.Dispose();
            _notificationMessageToken = null;
        }
    }

}

/*
 * Details screen for one exercise table. The table id arrives through Prepare and is loaded in
 * Initialize, which builds a summary view model, one list item per interval and a final total row.
 * A TableEditedMessage naming the shown id reloads the screen under the edit's new id. The
 * commands start the exercise, open the editor that matches the table type, or delete the table
 * after confirmation and close the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using I18NPortable;

using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;

using STAmina.Core.Infrastructure.Messages;
using STAmina.Core.ViewModels.Exercise;
using STAmina.Core.ViewModels.Main;
using STAmina.Core.ViewModels.ViewTable;
using STAmina.Core2;
using STAmina.Core4.Services;

namespace STAmina.Core.ViewModels.Table
{
    public class TableViewModel : RootViewModel<int>
    {
        private int _id;
        private Services.IDatabaseService _dbService;
        private IMvxMessenger _messenger;
        private readonly IAggregateService _aggregateService;

        protected override string ScreenName => "Table";

        public BaseTableViewModel TableDataViewModel { get; set; }
        public ICommand StartExerciseCommand { get; set; }

        public List<TableViewListItem> Items { get; set; }

        public ICommand EditTableCommand { get; set; }
        public ICommand DeleteTableCommand { get; set; }

        public ICommand BackCommand => new MvxCommand(() => { _navigationService.Close(this); });

        /// <summary>
        /// Keeps the edit subscription alive for as long as this view model exists.
        /// </summary>
        private List<IDisposable> _tokens = new List<IDisposable>();

        public TableViewModel(IAggregateService aggregateService, Services.IDatabaseService dbService, IMvxMessenger messenger) : base(aggregateService)
        {
            _aggregateService = aggregateService;
            _messenger = messenger;
            _dbService = dbService;

            _tokens.Add(_messenger.Subscribe<TableEditedMessage>(async o => { await TableEdited(o); }));

            StartExerciseCommand = new MvxCommand(() =>
            {
                // _id is read when the command runs, so the command follows any reload.
                _navigationService.Navigate<ExerciseViewModel, int>(_id);
            });

            EditTableCommand = new MvxCommand(EditTableAction);
            DeleteTableCommand = new MvxAsyncCommand(DeleteTableAction);
        }

        /// <summary>
        /// Matches on OldId and loads NewId, so the screen keeps showing the table even when an
        /// edit changes its id.
        /// </summary>
        private async Task TableEdited(TableEditedMessage o)
        {
            if(_id == o.OldId)
            {
                await LoadTable(o.NewId);
            }
        }

        private async Task LoadTable(int id)
        {
            // Stored first, so the commands act on the table being loaded.
            _id = id;

            var dbTable = await _dbService.GetTable(_id);
            TableDataViewModel = BaseTableViewModel.CreateViewModel(_aggregateService, dbTable, null);

            var intervals = dbTable.GetIntervals();
            // One list item per interval, in the order the table returns them.
            Items = intervals.Select(i => new TableViewListItem(i)).ToList();

            var totalTime = new System.TimeSpan();
            // Only intervals that have a time are counted: 2:00, 1:30 and one untimed interval add
            // up to 3:30.
            foreach (var i in intervals.Where(o => o.Time.HasValue))
                totalTime = totalTime.Add(i.Time.Value);

            // The total row also records whether the table is a TableWonka.
            Items.Add(new TableViewListItem(totalTime, dbTable is Models.TableWonka));

            TableDataViewModel.ShowDetailsButton = false;
            // The properties above are set without change notifications, so a single refresh of
            // all properties updates the bindings.
            await RaiseAllPropertiesChanged();
        }

        public override void Prepare(int parameter)
        {
            // Runs before Initialize, which then loads this id.
            _id = parameter;
        }

        public override async Task Initialize()
        {
            await LoadTable(_id);
        }

        private void EditTableAction()
        {
            // Table types other than these five open nothing.
            switch (TableDataViewModel.Data.TableType)
            {
                case Database.Enumerators.TableType.O2:
                    _navigationService.Navigate<AddO2TableViewModel, int>(_id);
                    break;
                case Database.Enumerators.TableType.CO2:
                    _navigationService.Navigate<AddCO2TableViewModel, int>(_id);
                    break;
                case Database.Enumerators.TableType.Custom:
                    _navigationService.Navigate<AddCustomTableViewModel, int>(_id);
                    break;
                case Database.Enumerators.TableType.Mix:
                    _navigationService.Navigate<AddMixTableViewModel, int>(_id);
                    break;
                case Database.Enumerators.TableType.Wonka:
                    _navigationService.Navigate<AddWonkaTableViewModel, int>(_id);
                    break;
            }

        }

        private async Task DeleteTableAction()
        {
            var confirm = await DisplayConfirmAsync("tabledetails_deleteconfirm".Translate(), TableDataViewModel.Data.Name);
            if (!confirm)
                return;

            // Tracked before the deletion, with the table type as a tag. Id.Value throws if the
            // table has no id.
            _analyticsService.TrackEvent("Table", "Table Deleted", ("table_type", TableDataViewModel.Data.TableType.ToString()));
            await _dbService.DeleteTable(TableDataViewModel.Data.Id.Value);
            // The screen closes only after the database deletion finishes.
            await _navigationService.Close(this);
        }
    }
}

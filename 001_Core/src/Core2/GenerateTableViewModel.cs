/*
 * Drives the screen that builds O2 and CO2 training tables from the user's best personal-best
 * time. Initialize loads that time, picks the first difficulty, sets the name to today's short
 * date and, only once per instance, creates one O2 and one CO2 table. Any change to the time,
 * difficulty or name re-runs AdjustTables. AdjustTables asks GeneratorFactory for a strategy for
 * each table and lets that strategy rewrite the table's data. DoGenerateTables saves the ticked
 * tables, announces this over the messenger and navigates to the tables overview.
 */
using System;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Database;
using STAmina.Core.Models;
using STAmina.Core.Services;
using STAmina.Core.ViewModels.Main;
using STAmina.Core2.Infrastructure.Messages;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using I18NPortable;
using MvvmCross.Commands;
using STAmina.Core.Infrastructure;
using STAmina.Core.Infrastructure.Messages;
using STAmina.Core.ViewModels;
using STAmina.Core.ViewModels.Tables;
using STAmina.Core4.Services;

namespace STAmina.Core2
{
    public class GenerateTableViewModel : RootViewModel
    {
        private readonly IDatabaseService _dbService;
        private readonly IMvxMessenger _messenger;
        private readonly IAggregateService _aggregateService;

        public GenerateTableViewModel(IAggregateService aggregateService, IDatabaseService dbService, IMvxMessenger messenger) : base(aggregateService)
        {
            _aggregateService = aggregateService;
            _messenger = messenger;
            _dbService = dbService;

            Tables = new ObservableCollection<BaseTableViewModel>();

            // Listed in Easy, Normal, Hard order; Initialize selects the first entry, so Easy is
            // the default.
            DifficultyOptions = new List<DifficultySelectionItem>
            {
                new DifficultySelectionItem {Value = Difficulty.Easy, Title = TextSources.generate_difficultyeasy.Translate() },
                new DifficultySelectionItem {Value = Difficulty.Normal, Title = TextSources.generate_difficultynormal.Translate() },
                new DifficultySelectionItem {Value = Difficulty.Hard, Title = TextSources.generate_difficultyhard.Translate() }
            };
        }

        protected override string ScreenName => "Generate table";

        private TimeSpan _personalBestTime;
        public TimeSpan PersonalBestTime
        {
            get => _personalBestTime;
            set
            {
                // SetProperty returns false when the value is unchanged, so assigning the same
                // time again neither raises PersonalBestTimeFormatted nor regenerates the tables.
                if (SetProperty(ref _personalBestTime, value))
                {
                    RaisePropertyChanged(() => PersonalBestTimeFormatted);
                    AdjustTables();
                }
            }
        }

        public string PersonalBestTimeFormatted => PersonalBestTime.FormatForView();

        public ObservableCollection<BaseTableViewModel> Tables { get; set; }

        /// <summary>
        /// Each read of this property builds a new command instance around DoGenerateTables.
        /// </summary>
        public ICommand GenerateTablesCommand => new MvxAsyncCommand(DoGenerateTables);

        public ICommand SelectTableCommand => new MvxCommand<BaseTableViewModel>((table) =>
        {
            // Only flips the flag; DoGenerateTables reads Selected to decide which tables are
            // saved.
            table.Selected = !table.Selected;
        });

        public ICommand BackCommand => new MvxCommand(() => _navigationService.Close(this));

        private IEnumerable<DifficultySelectionItem> _difficultyOptions;
        public IEnumerable<DifficultySelectionItem> DifficultyOptions
        {
            get => _difficultyOptions;
            set => SetProperty(ref _difficultyOptions, value);
        }

        private DifficultySelectionItem _selectedDifficulty;
        public DifficultySelectionItem SelectedDifficulty
        {
            get => _selectedDifficulty;
            set
            {
                if (SetProperty(ref _selectedDifficulty, value))
                {
                    AdjustTables();
                }
            }
        }

        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                if (SetProperty(ref _name, value))
                {
                    AdjustTables();
                }
            }
        }

        public async override Task Initialize()
        {
            // With no history the personal best becomes zero, and the O2 strategy then falls back
            // to its minimums, for example a 60-second rest.
            var historyItem = await _dbService.GetBestPersonalBest();
            if (historyItem != null)
                PersonalBestTime = historyItem.PersonalBestTime;
            else
                PersonalBestTime = new TimeSpan(0, 0, 0);

            // This must be set before GenerateInitialTables, because AdjustTable reads
            // SelectedDifficulty.Value. On first load the assignments above run AdjustTables over
            // an empty Tables, so nothing dereferences a null difficulty.
            SelectedDifficulty = DifficultyOptions.First();

            // Short date pattern of the current culture; the O2 strategy appends it to the table
            // name as "O2 - " followed by this date.
            Name = DateTime.Today.ToString("d");

            // Keeps a second Initialize on the same instance from adding another pair of default
            // tables.
            if (Tables.Count == 0)
            {
                GenerateInitialTables();
            }
        }

        public async Task DoGenerateTables()
        {
            // Nothing is saved unless at least one table is ticked; the message is shown and the
            // screen stays open.
            if (!Tables.Any(o => o.Selected))
            {
                await DisplayMessage("Please select tables to add", "Error");
                return;
            }

            // The loading indicator is shown for a fixed 800 ms and hidden before any save starts.
            UserDialogs.Instance.ShowLoading(TextSources.generate_loading.Translate());
            await Task.Delay(800);
            UserDialogs.Instance.HideLoading();

            //save the selected tables
            foreach (var table in Tables.Where(o => o.Selected))
            {
                // Tables are saved one at a time, in collection order, each awaited before the
                // next.
                await _dbService.SaveTable(table.Data);
            }
            // Published only after every save has been awaited.
            _messenger.Publish(new NotificationMessage(this, StandardMessages.ExerciseTableCreatedNotification));

            //navigate to the tables overview
            await _navigationService.Navigate<TablesViewModel>();
        }

        private void AdjustTables()
        {
            foreach (var table in Tables)
            {
                AdjustTable(table);
            }
        }

        private void AdjustTable(BaseTableViewModel table)
        {
            // A fresh strategy is built per table from the current time, name and difficulty. A
            // table type other than exactly TableO2ViewModel or TableCO2ViewModel makes the
            // factory throw NotImplementedException.
            var generator = GeneratorFactory.GetStrategy(table.GetType(), PersonalBestTime, Name,
                SelectedDifficulty.Value);

            generator.Adjust(table);

            // The strategy writes straight into table.Data, so change notifications are raised for
            // every property to refresh bindings that read through to the data.
            table.RaiseAllPropertiesChanged();
        }

        private void GenerateInitialTables()
        {
            // For this O2 table, every value set here (name, rounds, rest, delta and start time)
            // is overwritten by the O2 strategy in the AdjustTables call at the end of this
            // method.
            var oTable = new TableO2ViewModel(_aggregateService, new TableO2
            {
                ApneaDelta = new TimeSpan(0, 0, 20),
                BreatholdingStartTime = new TimeSpan(0, 1, 0),
                RestTime = new TimeSpan(0, 1, 30),
                Rounds = 6,
                Name = "O2"
            })
            {
                // Both default tables start ticked, with checkboxes shown and the details button
                // hidden, so generating without touching anything saves both.
                ShowCheckbox = true,
                ShowDetailsButton = false,
                Selected = true
            };

            Tables.Add(oTable);

            var coTable = new TableCO2ViewModel(_aggregateService, new TableCO2
            {
                BreatholdingTime = new TimeSpan(0, 1, 30),
                RestDelta = new TimeSpan(0, 0, 15),
                RestStartTime = new TimeSpan(0, 2, 0),
                Rounds = 6,
                Name = "CO2"
            })
            {
                ShowCheckbox = true,
                ShowDetailsButton = false,
                Selected = true
            };

            Tables.Add(coTable);

            AdjustTables();
        }

        public override void ViewAppeared()
        {
            // The "generate" key matches the SystemName of the Generate entry built in
            // MenuViewModel.
            _messenger.Publish(new EnsureMenuItemSelectedMessage(this, "generate"));
        }
    }

    /// <summary>
    /// Pairs a Difficulty value with its translated label; ToString returns the label, so controls
    /// that display items via ToString show the translated text.
    /// </summary>
    public class DifficultySelectionItem
    {
        public Difficulty Value { get; set; }
        public string Title { get; set; }

        public override string ToString()
        {
            return Title;
        }
    }
}

/*
 * Shared base for the add and edit table screens: it holds the O2, CO2 and custom-round form
 * values, keeps a list of per-round rows in step with the round count, validates the input, and
 * saves or previews the result. Subclasses supply the type-specific part through MapToBaseTable,
 * MapFromBaseTable and ValidateTableSpecificInput. Prepare records whether an existing table id
 * was passed, and Initialize then either loads that table into the form or resets it to blank
 * values with three rounds. Saving an edited table writes a new record, deletes the old one and
 * publishes a message carrying both ids.
 */
using Acr.UserDialogs;
using I18NPortable;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Infrastructure;
using STAmina.Core.Infrastructure.Messages;
using STAmina.Core.Models;
using STAmina.Core.Services;
using STAmina.Core.ViewModels.Table;
using STAmina.Core2;
using STAmina.Core4.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace STAmina.Core.ViewModels.AddTable
{
    public abstract class AddTableViewModel : RootViewModel<int>
    {
        /// <summary>
        /// Null for a new table, otherwise the id of the table to edit; set by the Prepare
        /// overloads before Initialize reads it.
        /// </summary>
        private int? _tableId;
        private IMvxMessenger _messenger;
        /// <summary>
        /// Holds the loaded table when editing; its presence is what makes DoSave delete the old
        /// record and close instead of opening the new table.
        /// </summary>
        private BaseTable _table;
        /// <summary>
        /// These error texts are translated once at construction, so they keep the language that
        /// was active at that time.
        /// </summary>
        protected string _errorsNameRequired = "error_namerequired".Translate();
        protected string _errorsO2ApneaStartTimeRequired = "error_o2apneastart".Translate();
        protected string _errorsO2ApneaIncrementRequired = "error_o2apneaincrement".Translate();
        protected string _errorsO2ApneaRestRequired = "error_o2rest".Translate();
        protected string _errorsCO2ApneaRequired = "error_co2apnea".Translate();
        protected string _errorsCO2RestStartTimeRequired = "error_co2reststart".Translate();
        protected string _errorsCO2RestDecrementRequired = "error_co2restdecr".Translate();
        protected string _errorsCustomApneaRequired = "error_customapnea".Translate();
        protected string _errorsCustomRestRequired = "error_customrest".Translate();
        protected string _errorsCO2CalculatedRestZero = "error_co2calculatedrest".Translate();
        protected string _errorsCO2CalculatedRestLessZero = "error_co2calculatedless".Translate();

        protected AddTableViewModel(
            IAggregateService aggregateService,
            IDatabaseService dbService,
            IMvxMessenger messenger) : base(aggregateService)
        {
            _dbService = dbService;
            _messenger = messenger;
            SaveCommand = new MvxAsyncCommand(DoSave);

            CancelCommand = new MvxCommand(() =>
            {
                _navigationService.Close(this);
            });

            IncrementRoundsCommand = new MvxCommand(() => Rounds++);
            // The command's CanExecute is true only while Rounds is above 1; the Rounds property
            // itself accepts any value.
            DecrementRoundsCommand = new MvxCommand(() => Rounds--, () => Rounds > 1);
        }

        public ICommand PreviewCommand
        {
            get
            {
                return new MvxAsyncCommand(DoPreview);
            }
        }

        public ICommand SaveCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public ICommand IncrementRoundsCommand { get; set; }

        public ICommand DecrementRoundsCommand { get; set; }

        IDatabaseService _dbService { get; set; }

        TableType _selectedTableType;
        public TableType SelectedTableType
        {
            get { return _selectedTableType; }
            set
            {
                SetProperty(ref _selectedTableType, value);
            }
        }

        string _name;
        public string Name
        {
            get => _name; set => SetProperty(ref _name, value);
        }

        public string O2FormBreatholdingStartFormatted
        {
            get
            {
                return O2FormBreatholdingStart.FormatForView();
            }
        }

        public string O2FormBreatholdingDeltaFormatted
        {
            get
            {
                return O2FormBreatholdingDelta.FormatForView();
            }
        }

        public string O2FormRestTimeFormatted
        {
            get
            {
                return O2FormRestTime.FormatForView();
            }
        }

        public string CO2FormBreatholdingTimeFormatted
        {
            get
            {
                return CO2FormBreatholdingTime.FormatForView();
            }
        }

        public string CO2FormRestStartFormatted
        {
            get
            {
                return CO2FormRestStart.FormatForView();
            }
        }

        public string CO2FormRestDeltaFormatted
        {
            get
            {
                return CO2FormRestDelta.FormatForView();
            }
        }

        TimeSpan _o2FormBreatholdingStart;
        public TimeSpan O2FormBreatholdingStart
        {
            get { return _o2FormBreatholdingStart; }
            set
            {
                // The formatted text is re-announced only when the value actually changed, since
                // SetProperty returns false for an equal value; the other time properties follow
                // the same pattern.
                if (SetProperty(ref _o2FormBreatholdingStart, value))
                    RaisePropertyChanged(nameof(O2FormBreatholdingStartFormatted));
            }
        }

        TimeSpan _o2FormBreatholdingDelta;
        public TimeSpan O2FormBreatholdingDelta
        {
            get { return _o2FormBreatholdingDelta; }
            set
            {
                if (SetProperty(ref _o2FormBreatholdingDelta, value))
                    RaisePropertyChanged(nameof(O2FormBreatholdingDeltaFormatted));
            }
        }

        TimeSpan _o2FormRestTime;
        public TimeSpan O2FormRestTime
        {
            get { return _o2FormRestTime; }
            set
            {
                if (SetProperty(ref _o2FormRestTime, value))
                    RaisePropertyChanged(nameof(O2FormRestTimeFormatted));
            }
        }

        TimeSpan _cO2FormBreatholdingTime;
        public TimeSpan CO2FormBreatholdingTime
        {
            get { return _cO2FormBreatholdingTime; }
            set
            {
                if (SetProperty(ref _cO2FormBreatholdingTime, value))
                    RaisePropertyChanged(nameof(CO2FormBreatholdingTimeFormatted));
            }
        }

        TimeSpan _cO2FormRestStart;
        public TimeSpan CO2FormRestStart
        {
            get { return _cO2FormRestStart; }
            set
            {
                if (SetProperty(ref _cO2FormRestStart, value))
                    RaisePropertyChanged(nameof(CO2FormRestStartFormatted));
            }
        }

        TimeSpan _cO2FormRestDelta;
        public TimeSpan CO2FormRestDelta
        {
            get { return _cO2FormRestDelta; }
            set
            {
                if (SetProperty(ref _cO2FormRestDelta, value))
                    RaisePropertyChanged(nameof(CO2FormRestDeltaFormatted));
            }
        }

        int _rounds;
        public int Rounds
        {
            get { return _rounds; }
            set
            {
                // An unchanged value returns before any resizing or notification.
                if (_rounds == value)
                    return;

                _rounds = value;

                // If the row list already holds this many rows, the setter returns here without
                // resizing or raising PropertyChanged. The list must already exist at this point,
                // which is why Initialize creates it before assigning Rounds.
                if (value == CustomTableRounds.Count)
                    return;

                // Zero or a negative count empties the list, while _rounds keeps the value as
                // given.
                if (value <= 0)
                    CustomTableRounds.Clear();
                else
                {
                    // Rows are trimmed from the end, so earlier rounds and their times survive a
                    // decrease.
                    while (CustomTableRounds.Count > value)
                        CustomTableRounds.RemoveAt(CustomTableRounds.Count - 1);

                    // Growth stops at 100 rows even if Rounds is larger. Example: going from 3 to
                    // 5 rounds appends two zeroed rows whose titles are the translated round label
                    // formatted with 4 and 5.
                    while (CustomTableRounds.Count < value && CustomTableRounds.Count < 100)
                        CustomTableRounds.Add(new CustomTableRoundViewModel
                        {
                            Breatholding = TimeSpan.Zero,
                            Rest = TimeSpan.Zero,
                            Title = "addtable_roundn"
                                .Translate(CustomTableRounds.Count + 1)
                        });
                }

                RaisePropertyChanged();
            }
        }

        public ObservableCollection<CustomTableRoundViewModel> CustomTableRounds { get; set; }

        protected override string ScreenName => "Add Table";

        public override void Prepare()
        {
            _tableId = null;
        }

        public override void Prepare(int parameter)
        {
            _tableId = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // Created before any Rounds assignment, because the Rounds setter reads and resizes
            // this list.
            CustomTableRounds = new ObservableCollection<CustomTableRoundViewModel>();

            if (_tableId != null)
            {
                _table = await _dbService.GetTable(_tableId.Value);
                Name = _table.Name;
                // Assigning Rounds first builds that many blank rows, so the row list has the
                // table's round count before MapFromBaseTable runs.
                Rounds = _table.Rounds;
                SelectedTableType = _table.TableType;

                MapFromBaseTable(_table);
            }
            else
            {
                Name = string.Empty;

                O2FormBreatholdingStart = TimeSpan.Zero;
                O2FormBreatholdingDelta = TimeSpan.Zero;
                O2FormRestTime = TimeSpan.Zero;

                CO2FormBreatholdingTime = TimeSpan.Zero;
                CO2FormRestStart = TimeSpan.Zero;
                CO2FormRestDelta = TimeSpan.Zero;

                CustomTableRounds.Clear();
                // On a first initialization _rounds is still 0, so this assignment creates three
                // blank rows.
                Rounds = 3;
            }
        }

        /// <summary>
        /// Restores a snapshot from SaveState. Rounds is assigned before the row list is replaced,
        /// so the resize acts on the current list and the saved rows then take its place; a null
        /// saved list keeps the resized one.
        /// </summary>
        public void ReloadState(SavedState savedState)
        {
            SelectedTableType = savedState.SelectedTableType;
            Name = savedState.Name;

            O2FormBreatholdingStart = savedState.O2FormBreatholdingStart;
            O2FormBreatholdingDelta = savedState.O2FormBreatholdingDelta;
            O2FormRestTime = savedState.O2FormRestTime;

            CO2FormBreatholdingTime = savedState.CO2FormBreatholdingTime;
            CO2FormRestStart = savedState.CO2FormRestStart;
            CO2FormRestDelta = savedState.CO2FormRestDelta;

            Rounds = savedState.Rounds;
            CustomTableRounds = savedState.CustomTableRounds ?? CustomTableRounds;
        }

        /// <summary>
        /// A validation failure stops here after its error dialog. Otherwise the mapped table, with
        /// the shared name and round count added, is opened modally for preview without being
        /// saved.
        /// </summary>
        async Task DoPreview()
        {
            if (!await ValidateInput())
                return;

            var table = MapToBaseTable();
            table.Name = Name;
            table.Rounds = Rounds;

            var previewBundle = new MvxBundle(
                new Dictionary<string, string> { { "NavigationMode", "Modal" } });

            await _navigationService.Navigate<PreviewViewModel, BaseTable>(
                table,
                previewBundle);
        }

        /// <summary>
        /// The new table is saved before the old one is deleted, so an edit replaces the record
        /// rather than updating it, and listeners learn both ids through TableEditedMessage.
        /// </summary>
        async Task DoSave()
        {
            if (!await ValidateInput())
                return;

            var table = MapToBaseTable();
            table.Name = Name;
            table.Rounds = Rounds;

            var tableId = await _dbService.SaveTable(table);

            if (_table != null)
                await _dbService.DeleteTable(_table.Id.Value);

            _messenger.Publish(new NotificationMessage(
                this,
                StandardMessages.ExerciseTableCreatedNotification));

            // table.Id.Value is read after saving, so this path expects the saved table to carry
            // its Id; a null Id would throw here.
            if (_table != null)
                _messenger.Publish(new TableEditedMessage(
                    this,
                    _table.Id.Value,
                    table.Id.Value));

            // Tracked as "Table Created" on both the create and edit paths, tagged with the
            // selected table type.
            var analyticsService = MvvmCross.Mvx.IoCProvider.Resolve<IAnalyticsService>();
            analyticsService.TrackEvent(
                "Table",
                "Table Created",
                ("table_type", SelectedTableType.ToString()));

            var presentationBundle = new MvxBundle(
                new Dictionary<string, string> { { "NavigationMode", "ClearStack" } });
            // The presentation hint is resolved from the IoC container and applied before either
            // branch below runs.
            var presentationHint = MvvmCross.Mvx.IoCProvider.Resolve<MvxPresentationHint>();
            await _navigationService.ChangePresentation(presentationHint);

            // A new table opens its detail screen in ClearStack mode with the id returned by
            // SaveTable; an edit just closes this screen.
            if (_table == null)
                await _navigationService.Navigate<TableViewModel, int>(tableId, presentationBundle);
            else
                await _navigationService.Close(this);
        }

        /// <summary>
        /// The name is checked first, and only a non-blank name reaches the subclass checks.
        /// </summary>
        async Task<bool> ValidateInput()
        {
            if (string.IsNullOrWhiteSpace(Name))
                return await ShowError(_errorsNameRequired);

            return await ValidateTableSpecificInput();
        }

        bool ValidateRoundValue(string value)
        {
            return int.TryParse(value, out int parsed);
        }

        /// <summary>
        /// Returns false after the alert is dismissed, so validators can write return await
        /// ShowError(...) to fail with a message.
        /// </summary>
        protected async Task<bool> ShowError(string message)
        {
            await UserDialogs.Instance.AlertAsync(
                message,
                "error_title".Translate());
            return false;
        }

        /// <summary>
        /// Must build a table with the type-specific fields; the callers set Name and Rounds on the
        /// result afterwards.
        /// </summary>
        protected abstract Models.BaseTable MapToBaseTable();

        protected abstract void MapFromBaseTable(Models.BaseTable table);

        protected abstract Task<bool> ValidateTableSpecificInput();

        /// <summary>
        /// The snapshot holds the live row collection rather than a copy, so later edits to the
        /// rows also show in the saved state.
        /// </summary>
        public SavedState SaveState()
        {
            return new SavedState
            {
                SelectedTableType = SelectedTableType,
                Name = Name,
                O2FormBreatholdingStart = O2FormBreatholdingStart,
                O2FormBreatholdingDelta = O2FormBreatholdingDelta,
                O2FormRestTime = O2FormRestTime,
                CO2FormBreatholdingTime = CO2FormBreatholdingTime,
                CO2FormRestStart = CO2FormRestStart,
                CO2FormRestDelta = CO2FormRestDelta,
                Rounds = Rounds,
                CustomTableRounds = CustomTableRounds
            };
        }

        /// <summary>
        /// Plain holder for the form values so that they can be handed back through ReloadState.
        /// </summary>
        public class SavedState
        {
            public TableType SelectedTableType { get; set; }

            public string Name { get; set; }

            public TimeSpan O2FormBreatholdingStart { get; set; }

            public TimeSpan O2FormBreatholdingDelta { get; set; }

            public TimeSpan O2FormRestTime { get; set; }

            public TimeSpan CO2FormBreatholdingTime { get; set; }

            public TimeSpan CO2FormRestStart { get; set; }

            public TimeSpan CO2FormRestDelta { get; set; }

            public int Rounds { get; set; }

            public ObservableCollection<CustomTableRoundViewModel> CustomTableRounds { get; set; }
        }
    }
}

/*
 * Holds the shared row model for a single table in the tables list, plus the custom-table variant.
 * CreateViewModel is the entry point: it picks the concrete subclass from the table's TableType
 * and links the row to its parent list. Each subclass supplies the table data and two info slots,
 * each with text, interval type and colour. The base class owns the selection and checkbox flags,
 * the drag and details toggles, and the open and delete commands. Opening navigates by table id.
 * Deleting asks for confirmation, removes the database row and closes the view.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using I18NPortable;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.UI;
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Models;
using STAmina.Core.Services;
using STAmina.Core.ViewModels.Tables;
using STAmina.Core4.Services;
using Table = STAmina.Core.ViewModels.Table;

namespace STAmina.Core.ViewModels.Main
{
    public abstract class BaseTableViewModel : RootViewModel
    {
        /// <summary>
        /// Only CreateViewModel sets this. A row built directly through a subclass constructor
        /// leaves it null, so RemoveTableWithoutConfirmation depends on the factory path.
        /// </summary>
        protected TablesViewModel _parentViewModel;

        public abstract BaseTable Data { get; }

        public bool IncludeWarmup { get; set; }

        private bool _selected;

        /// <summary>
        /// Once Selected changes, this holds its inverse. It raises no change of its own, so the
        /// Selected setter raises it.
        /// </summary>
        public bool ShowCheckbox { get; set; }

        public bool ShowCheckboxCheck => Selected;

        public bool Selected
        {
            get => _selected;
            set
            { 
                // SetProperty returns false when the value is unchanged, so the checkbox flags are
                // recomputed and raised only on a real change.
                if (SetProperty(ref _selected, value))
                {
                    ShowCheckbox = !_selected;
                    RaisePropertyChanged(() => ShowCheckbox);
                    RaisePropertyChanged(() => ShowCheckboxCheck);
                }
            }
        }

        private bool _showDragControl = false;

        public bool ShowDragControl
        {
            get => _showDragControl;
            set
            {
                // The drag handle and the details button are exclusive: turning drag on hides the
                // details button, and turning it off shows it again.
                if (SetProperty(ref _showDragControl, value))
                {
                    ShowDetailsButton = !value;
                }
            }
        }

        private bool _showDetailsButton = false;

        public bool ShowDetailsButton
        {
            get => _showDetailsButton;
            set => SetProperty(ref _showDetailsButton, value);
        }

        public abstract string InfoPlace1 { get; }

        public abstract IntervalTypeEnum InfoPlace1IntervalType { get; }

        public abstract MvxColor InfoPlace1Foreground { get; }

        public abstract string InfoPlace2 { get; }

        public abstract IntervalTypeEnum InfoPlace2IntervalType { get; }

        public abstract MvxColor InfoPlace2Foreground { get; }

        public ICommand RemoveTableCommand { get; private set; }
        public ICommand OpenTableCommand { get; private set; }

        protected BaseTableViewModel(IAggregateService aggregateService) : base(aggregateService)
        {
            OpenTableCommand = new MvxCommand(OpenTableAction);
            RemoveTableCommand = new MvxAsyncCommand(RemoveTableAction);
            // Starts visible, which matches drag control being off by default.
            ShowDetailsButton = true;
        }

        public void OpenTableAction()
        {
            // Navigates with the table's id, so Data.Id must have a value here or Value throws.
            _navigationService.Navigate<Table.TableViewModel, int>(Data.Id.Value);
        }

        private async Task RemoveTableAction()
        {
            // Returns early when the user declines the translated question, which is shown
            // together with the table name.
            if (!await DisplayConfirmAsync("tabledetails_deleteconfirm".Translate(), Data.Name)) return;
            _analyticsService.TrackEvent("Table", "Table Deleted", ("table_type", Data.TableType.ToString()));
            // The database row is deleted before the screen closes. The service is resolved from
            // the IoC container at call time rather than injected.
            await Mvx.IoCProvider.Resolve<IDatabaseService>().DeleteTable(Data.Id.Value);
            await _navigationService.Close(this);
        }

        public async void RemoveTableWithoutConfirmation()
        {
            // Skips the dialog and hands this row to the parent list view model for removal.
            await _parentViewModel.RemoveTable(this);
        }

        public static BaseTableViewModel CreateViewModel(
            IAggregateService aggregateService,
            BaseTable table,
            TablesViewModel parent)
        {
            BaseTableViewModel model = null;
            // Chooses the concrete view model from TableType and downcasts with as. A table whose
            // class does not match its TableType therefore reaches the subclass as null, and an
            // unlisted type throws.
            switch (table.TableType)
            {
                case TableType.O2:
                    model = new TableO2ViewModel(aggregateService, table as TableO2);
                    break;
                case TableType.CO2:
                    model = new TableCO2ViewModel(aggregateService, table as TableCO2);
                    break;
                case TableType.Mix:
                    model = new TableMixViewModel(aggregateService, table as TableMix);
                    break;
                case TableType.Custom:
                    model = new CustomTableViewModel(aggregateService, table as TableCustom);
                    break;
                case TableType.Wonka:
                    model = new TableWonkaViewModel(aggregateService, table as TableWonka);
                    break;
                default:
                    throw new Exception("Unknown table type");
            }

            // The parent link is set after construction because subclass constructors take only
            // the service and the table.
            model._parentViewModel = parent;
            return model;
        }
    }

    /// <summary>
    /// Custom table row: the first slot shows the rest time in green, the second the apnea time in
    /// red.
    /// </summary>
    public class CustomTableViewModel : BaseTableViewModel
    {
        private readonly TableCustom _data;
        protected override string ScreenName => "Custom Table";

        public CustomTableViewModel(IAggregateService aggregateService, TableCustom table) : base(aggregateService)
        {
            _data = table;
        }

        public override BaseTable Data => _data;

        public override string InfoPlace1 => Data.RestFormattedString;

        public override IntervalTypeEnum InfoPlace1IntervalType => IntervalTypeEnum.Rest;

        public override MvxColor InfoPlace1Foreground => App.ColorGreen;

        public override string InfoPlace2 => Data.ApneaFormattedString;

        public override MvxColor InfoPlace2Foreground => App.ColorRed;

        public override IntervalTypeEnum InfoPlace2IntervalType => IntervalTypeEnum.Apnea;
    }
}

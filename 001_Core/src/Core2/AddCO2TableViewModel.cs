/*
 * Adds or edits a CO2 table on the shared add-table screen. The constructor picks the table type.
 * MapToBaseTable and MapFromBaseTable copy the three CO2 form fields into a TableCO2 and back out
 * of one. ValidateTableSpecificInput stops at the first failing check and returns the result of
 * ShowError for it. AddMixTableViewModel derives from this class and calls the split-out rest
 * check for its own validation.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Plugin.Messenger;
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Models;
using STAmina.Core.Services;
using STAmina.Core.ViewModels.AddTable;
using STAmina.Core4.Services;

namespace STAmina.Core2
{
    public class AddCO2TableViewModel : AddTableViewModel
    {
        public AddCO2TableViewModel(IAggregateService aggregateService, IDatabaseService dbService, IMvxMessenger messenger)
            : base(aggregateService, dbService, messenger)
        {
            SelectedTableType = TableType.CO2;
        }

        protected override BaseTable MapToBaseTable()
        {
            return new TableCO2
            {
                BreatholdingTime = CO2FormBreatholdingTime,
                RestStartTime = CO2FormRestStart,
                RestDelta = CO2FormRestDelta
            };
        }

        protected override void MapFromBaseTable(BaseTable table)
        {
            // The cast throws InvalidCastException for any table that is not a TableCO2.
            var co2 = (TableCO2)table;
            CO2FormBreatholdingTime = co2.BreatholdingTime;
            CO2FormRestStart = co2.RestStartTime;
            CO2FormRestDelta = co2.RestDelta;
        }

        protected override async Task<bool> ValidateTableSpecificInput()
        {
            if (CO2FormBreatholdingTime <= TimeSpan.Zero)
                return await ShowError(_errorsCO2ApneaRequired);

            return await ValidateShrinkingRest();
        }

        // The rest starts at CO2FormRestStart and shrinks by CO2FormRestDelta each round: the last round's must stay above zero.
        protected async Task<bool> ValidateShrinkingRest()
        {
            if (CO2FormRestStart <= TimeSpan.Zero)
                return await ShowError(_errorsCO2RestStartTimeRequired);

            if (CO2FormRestDelta <= TimeSpan.Zero)
                return await ShowError(_errorsCO2RestDecrementRequired);

            // The rest falls by one delta for each round after the first. A 1:30 start with a 0:15
            // delta over 8 rounds gives 1:30 − 7 × 0:15 = −0:15, which shows the less-than-zero
            // error. With 7 rounds the last rest is exactly zero, which shows the zero error.
            var lastRest = CO2FormRestStart - TimeSpan.FromTicks(CO2FormRestDelta.Ticks * (Rounds - 1));
            if (lastRest == TimeSpan.Zero)
                return await ShowError(_errorsCO2CalculatedRestZero);

            if (lastRest < TimeSpan.Zero)
                return await ShowError(_errorsCO2CalculatedRestLessZero);

            return true;
        }
    }
}

/*
 * Adds or edits an O2 table. The three O2 form fields map one to one onto a TableO2's hold start,
 * hold increment and fixed rest, and back again when a table is loaded. Validation checks hold
 * start, then increment, then rest, and returns ShowError's result at the first one that is zero
 * or negative.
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
    public class AddO2TableViewModel : AddTableViewModel
    {
        public AddO2TableViewModel(IAggregateService aggregateService, IDatabaseService dbService, IMvxMessenger messenger)
            : base(aggregateService, dbService, messenger)
        {
            SelectedTableType = TableType.O2;
        }

        /// <summary>
        /// Only the O2 fields are set on this new table.
        /// </summary>
        protected override BaseTable MapToBaseTable()
        {
            return new TableO2
            {
                BreatholdingStartTime = O2FormBreatholdingStart,
                ApneaDelta = O2FormBreatholdingDelta,
                RestTime = O2FormRestTime
            };
        }

        protected override void MapFromBaseTable(BaseTable table)
        {
            // Throws InvalidCastException if given any table other than a TableO2.
            var o2 = (TableO2)table;
            O2FormBreatholdingStart = o2.BreatholdingStartTime;
            O2FormBreatholdingDelta = o2.ApneaDelta;
            O2FormRestTime = o2.RestTime;
        }

        protected override async Task<bool> ValidateTableSpecificInput()
        {
            if (O2FormBreatholdingStart <= TimeSpan.Zero)
                return await ShowError(_errorsO2ApneaStartTimeRequired);

            if (O2FormBreatholdingDelta <= TimeSpan.Zero)
                return await ShowError(_errorsO2ApneaIncrementRequired);

            if (O2FormRestTime <= TimeSpan.Zero)
                return await ShowError(_errorsO2ApneaRestRequired);

            return true;
        }
    }
}

/*
 * Adds or edits a Wonka table using only two of the O2 form fields: O2FormRestTime for each
 * round's rest and O2FormBreatholdingStart for the timed hold. No increment field is read, and
 * TableWonka repeats the same values every round. Validation returns false at the first of the two
 * that is not above zero.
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
    // The rest of each round, and the hold that follows the first contraction.
    public class AddWonkaTableViewModel : AddTableViewModel
    {
        public AddWonkaTableViewModel(IAggregateService aggregateService, IDatabaseService dbService, IMvxMessenger messenger)
            : base(aggregateService, dbService, messenger)
        {
            SelectedTableType = TableType.Wonka;
        }

        protected override BaseTable MapToBaseTable()
        {
            return new TableWonka
            {
                RestTime = O2FormRestTime,
                BreatholdingStartTime = O2FormBreatholdingStart
            };
        }

        protected override void MapFromBaseTable(BaseTable table)
        {
            // Throws InvalidCastException for any table other than a TableWonka.
            var wonka = (TableWonka)table;
            O2FormRestTime = wonka.RestTime;
            O2FormBreatholdingStart = wonka.BreatholdingStartTime;
        }

        protected override async Task<bool> ValidateTableSpecificInput()
        {
            // Both checks reuse the O2 screen's error texts.
            if (O2FormBreatholdingStart <= TimeSpan.Zero)
                return await ShowError(_errorsO2ApneaStartTimeRequired);

            if (O2FormRestTime <= TimeSpan.Zero)
                return await ShowError(_errorsO2ApneaRestRequired);

            return true;
        }
    }
}

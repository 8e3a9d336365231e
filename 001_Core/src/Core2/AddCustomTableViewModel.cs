/*
 * Adds or edits a custom table, whose rounds are the base view model's CustomTableRounds rows.
 * Saving copies each row's title, rest and hold into a new TableCustom. Loading copies rest and
 * hold back into the rows that already exist. Validation rejects the table if any row has a hold,
 * or else a rest, of zero or less.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Plugin.Messenger;
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Models;
using STAmina.Core.Services;
using STAmina.Core.ViewModels.AddTable;
using STAmina.Core4.Services;
using CustomTableRound = STAmina.Core.Models.CustomTableRound;

namespace STAmina.Core2
{
    public class AddCustomTableViewModel : AddTableViewModel
    {
        public AddCustomTableViewModel(IAggregateService aggregateService, IDatabaseService dbService, IMvxMessenger messenger)
            : base(aggregateService, dbService, messenger)
        {
            SelectedTableType = TableType.Custom;
        }

        protected override BaseTable MapToBaseTable()
        {
            return new TableCustom
            {
                RoundItems = CustomTableRounds.Select(o => new CustomTableRound
                {
                    Title = o.Title,
                    Rest = o.Rest,
                    Breatholding = o.Breatholding
                }).ToList()
            };
        }

        protected override void MapFromBaseTable(BaseTable table)
        {
            var custom = (TableCustom)table;
            // Only as many rounds as both lists hold are copied. A 6-round table loaded into 4
            // rows fills those 4 and drops the other 2. Titles are not copied back.
            for (var i = 0; i < custom.RoundItems.Count && i < CustomTableRounds.Count; i++)
            {
                CustomTableRounds[i].Rest = custom.RoundItems[i].Rest;
                CustomTableRounds[i].Breatholding = custom.RoundItems[i].Breatholding;
            }
        }

        protected override async Task<bool> ValidateTableSpecificInput()
        {
            // Holds are checked across all rows before any rest is, so the hold error wins when
            // both kinds are invalid.
            if (CustomTableRounds.Any(o => o.Breatholding <= TimeSpan.Zero))
                return await ShowError(_errorsCustomApneaRequired);

            if (CustomTableRounds.Any(o => o.Rest <= TimeSpan.Zero))
                return await ShowError(_errorsCustomRestRequired);

            return true;
        }
    }
}

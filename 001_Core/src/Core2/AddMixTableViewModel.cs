/*
 * Builds a TableMix from the CO2 screen's rest start and rest delta, plus the O2 screen's hold
 * start and hold delta. Validation requires a positive hold start and a positive hold increment.
 * Then the inherited shrinking-rest check runs.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Plugin.Messenger;
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Models;
using STAmina.Core.Services;
using STAmina.Core4.Services;

namespace STAmina.Core2
{
    // The apnea grows as in an O2 table and the rest shrinks as in a CO2 table.
    public class AddMixTableViewModel : AddCO2TableViewModel
    {
        public AddMixTableViewModel(IAggregateService aggregateService, IDatabaseService dbService, IMvxMessenger messenger)
            : base(aggregateService, dbService, messenger)
        {
            SelectedTableType = TableType.Mix;
        }

        /// <summary>
        /// CO2FormBreatholdingTime, which the CO2 base maps, is not read here; the hold comes from
        /// the O2 fields.
        /// </summary>
        protected override BaseTable MapToBaseTable()
        {
            return new TableMix
            {
                ApneaStartTime = O2FormBreatholdingStart,
                ApneaDelta = O2FormBreatholdingDelta,
                RestStartTime = CO2FormRestStart,
                RestDelta = CO2FormRestDelta
            };
        }

        protected override void MapFromBaseTable(BaseTable table)
        {
            var mix = (TableMix)table;
            O2FormBreatholdingStart = mix.ApneaStartTime;
            O2FormBreatholdingDelta = mix.ApneaDelta;
            CO2FormRestStart = mix.RestStartTime;
            CO2FormRestDelta = mix.RestDelta;
        }

        /// <summary>
        /// This replaces the CO2 version entirely, so the CO2 fixed-hold check does not run for mix
        /// tables.
        /// </summary>
        protected override async Task<bool> ValidateTableSpecificInput()
        {
            if (O2FormBreatholdingStart <= TimeSpan.Zero)
                return await ShowError(_errorsO2ApneaStartTimeRequired);

            if (O2FormBreatholdingDelta <= TimeSpan.Zero)
                return await ShowError(_errorsO2ApneaIncrementRequired);

            return await ValidateShrinkingRest();
        }
    }
}

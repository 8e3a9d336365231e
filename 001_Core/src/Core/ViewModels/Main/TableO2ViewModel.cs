/*
 * Presents a TableO2 through the slots of BaseTableViewModel: apnea first in red and rest second
 * in green. The apnea value is also exposed on its own as BreatholdingFormattedString.
 */
namespace STAmina.Core.ViewModels.Main
{
    using System;
    using global::STAmina.Core.Database.Enumerators;
    using global::STAmina.Core.Infrastructure.Messages;
    using global::STAmina.Core.Models;
    using global::STAmina.Core.Services;
    using MvvmCross.UI;
    using MvvmCross.Commands;
    using global::STAmina.Core4.Services;

    public class TableO2ViewModel : BaseTableViewModel
    {
        private readonly TableO2 _data;

        protected override string ScreenName => throw new NotImplementedException();
        public override BaseTable Data => _data;

        public TableO2ViewModel(IAggregateService aggregateService,
            TableO2 data)
            : base(aggregateService)
        {
            _data = data;
        }

        /// <summary>
        /// Alias of the table's ApneaFormattedString, which InfoPlace1 reuses.
        /// </summary>
        public string BreatholdingFormattedString => _data.ApneaFormattedString;

        public override string InfoPlace1 => BreatholdingFormattedString;
        public override string InfoPlace2 => Data.RestFormattedString;

        public override MvxColor InfoPlace1Foreground => App.ColorRed;
        public override MvxColor InfoPlace2Foreground => App.ColorGreen;

        /// <summary>
        /// The interval kinds line up with the slot contents, Apnea then Rest, so each value is
        /// labelled as the kind it shows.
        /// </summary>
        public override IntervalTypeEnum InfoPlace1IntervalType => IntervalTypeEnum.Apnea;
        public override IntervalTypeEnum InfoPlace2IntervalType => IntervalTypeEnum.Rest;
    }
}

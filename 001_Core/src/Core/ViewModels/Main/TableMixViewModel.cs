/*
 * Maps a TableMix onto the two info slots of BaseTableViewModel, with apnea first in red and rest
 * second in green, the reverse of the CO2 layout.
 */
namespace STAmina.Core.ViewModels.Main
{
    using System;
    using Database.Enumerators;
    using Infrastructure.Messages;
    using Models;
    using MvvmCross.UI;
    using Services;
    using global::STAmina.Core4.Services;

    public class TableMixViewModel : BaseTableViewModel
    {
        private readonly TableMix _data;

        protected override string ScreenName => throw new NotImplementedException();
        public override BaseTable Data => _data;

        public TableMixViewModel(IAggregateService aggregateService,
            TableMix data) 
            : base(aggregateService)
        {
            _data = data;
        }

        /// <summary>
        /// Both strings come from BaseTable members through Data, so no member specific to TableMix
        /// is read.
        /// </summary>
        public override string InfoPlace1 => Data.ApneaFormattedString;
        public override string InfoPlace2 => Data.RestFormattedString;

        public override MvxColor InfoPlace1Foreground => App.ColorRed;
        public override MvxColor InfoPlace2Foreground => App.ColorGreen;

        /// <summary>
        /// The interval kinds follow the slot contents, Apnea then Rest.
        /// </summary>
        public override IntervalTypeEnum InfoPlace1IntervalType => IntervalTypeEnum.Apnea;
        public override IntervalTypeEnum InfoPlace2IntervalType => IntervalTypeEnum.Rest;
    }
}

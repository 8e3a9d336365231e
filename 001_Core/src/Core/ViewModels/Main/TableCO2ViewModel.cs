/*
 * Adapts a TableCO2 to the shared display slots of BaseTableViewModel: rest goes in the first slot
 * in green, apnea in the second in red, with matching interval kinds.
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

    public class TableCO2ViewModel : BaseTableViewModel
    {
        private readonly TableCO2 _data;

        protected override string ScreenName => throw new NotImplementedException();

        public TableCO2ViewModel(IAggregateService aggregateService,
            TableCO2 data) 
            : base(aggregateService)
        {
            _data = data;
        }

        /// <summary>
        /// Exposes the stored TableCO2 as its BaseTable, so base-class code reads the same
        /// instance.
        /// </summary>
        public override BaseTable Data => _data;
        public string RestFormattedString => _data.RestFormattedString;

        /// <summary>
        /// Slot 1 reads rest through the typed _data, and slot 2 reads apnea through the BaseTable
        /// view of the same object.
        /// </summary>
        public override string InfoPlace1 => RestFormattedString;
        public override string InfoPlace2 => Data.ApneaFormattedString;

        public override MvxColor InfoPlace1Foreground => App.ColorGreen;
        public override MvxColor InfoPlace2Foreground => App.ColorRed;

        public override IntervalTypeEnum InfoPlace1IntervalType => IntervalTypeEnum.Rest;
        public override IntervalTypeEnum InfoPlace2IntervalType => IntervalTypeEnum.Apnea;
    }
}

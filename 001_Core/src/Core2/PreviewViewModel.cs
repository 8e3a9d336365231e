/*
 * Makes one list row for each interval of the given table. A final row then carries the summed
 * duration of the intervals that have a Time, flagged when the table is a TableWonka.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using STAmina.Core.Models;
using STAmina.Core.ViewModels;
using STAmina.Core.ViewModels.ViewTable;
using STAmina.Core4.Services;

namespace STAmina.Core2
{
    // A table that is not saved yet, listed as TableViewModel lists a saved one.
    public class PreviewViewModel : RootViewModel<BaseTable>
    {
        protected override string ScreenName => "Preview";

        public string Name { get; private set; }

        public List<TableViewListItem> Items { get; private set; }

        public PreviewViewModel(IAggregateService aggregateService) : base(aggregateService)
        {
        }

        public override void Prepare(BaseTable parameter)
        {
            Name = parameter.Name;

            var intervals = parameter.GetIntervals();
            Items = intervals.Select(i => new TableViewListItem(i)).ToList();

            // Intervals without a Time value add nothing, so a table with no timed intervals
            // totals zero.
            var totalTime = intervals.Where(o => o.Time.HasValue).Aggregate(TimeSpan.Zero, (total, i) => total.Add(i.Time.Value));
            Items.Add(new TableViewListItem(totalTime, parameter is TableWonka));
        }
    }
}

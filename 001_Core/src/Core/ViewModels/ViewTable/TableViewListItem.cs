/*
 * Row for a table detail list. It holds either one interval, built from an IInterval, or a summary
 * row with the total time, and the two kinds are told apart by whether Interval is null.
 */
using System;
using I18NPortable;
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Infrastructure;
using STAmina.Core.Models;

namespace STAmina.Core.ViewModels.ViewTable
{
    public class TableViewListItem
    {
        public IntervalViewModel Interval { get; set; }

        public TimeSpan Summary { get; set; }

        /// <summary>
        /// A Wonka total gets a trailing plus sign.
        /// </summary>
        public string SummaryFormatted => Summary.FormatForView() + (IsWonka ? "+" : string.Empty);

        public string SummaryWithTextFormatted => "tabledetails_totaltime".Translate(SummaryFormatted);

        public bool IsWonka { get; set; }

        public bool IsRegular => !IsSummary;

        public bool IsSummary => Interval == null;

        public TableViewListItem(IInterval i)
        {
            Interval = new IntervalViewModel(i);
        }

        public TableViewListItem(TimeSpan summary, bool isWonka)
        {
            Summary = summary;
            IsWonka = isWonka;
        }
    }
}

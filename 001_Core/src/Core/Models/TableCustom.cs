/*
 * Turns a custom table's list of rounds into the timer's sequence of intervals, and gives the two
 * summary texts. Each round yields two intervals in list order: its rest, then its hold. Both are
 * labelled with the round's place as "n / Rounds". The label uses the base Rounds value, not the
 * size of RoundItems.
 */
using System.Collections.Generic;
using System.Linq;
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Infrastructure;

namespace STAmina.Core.Models
{
    public class TableCustom : BaseTable
    {
        public List<CustomTableRound> RoundItems { get; set; } = new List<CustomTableRound>();

        public override IList<IInterval> GetIntervals()
        {
            var result = new List<IInterval>();
            // Two rounds of 2:00 rest and 1:00 hold, then 1:30 rest and 1:15 hold, give the
            // intervals Rest 2:00, Apnea 1:00, Rest 1:30 and Apnea 1:15.
            for (var i = 0; i < RoundItems.Count; i++)
            {
                result.Add(new RegularInterval()
                {
                    IsWarmup = false,
                    IntervalType = IntervalTypeEnum.Rest,
                    Time = RoundItems[i].Rest,
                    RoundNumberHelpText = string.Format("{0} / {1}", i + 1, Rounds)
                });
                result.Add(new RegularInterval()
                {
                    IsWarmup = false,
                    IntervalType = IntervalTypeEnum.Apnea,
                    Time = RoundItems[i].Breatholding,
                    RoundNumberHelpText = string.Format("{0} / {1}", i + 1, Rounds)
                });
            }

            return result;
        }

        public override TableType TableType => TableType.Custom;

        // The longest hold and the shortest rest: the share image labels them "apnea best" and "rest best".
        public override string ApneaFormattedString => RoundItems.Max(o => o.Breatholding).Format();

        /// <summary>
        /// Like the hold summary above, this needs at least one round. On an empty list, LINQ's Min
        /// and Max throw InvalidOperationException.
        /// </summary>
        public override string RestFormattedString => RoundItems.Min(o => o.Rest).Format();
    }
}

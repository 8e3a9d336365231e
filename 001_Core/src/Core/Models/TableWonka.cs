/*
 * Expands a Wonka table into three intervals a round: a RestTime rest, an UnlimitedInterval, and a
 * hold of BreatholdingStartTime. The same values repeat in every round, with no delta. The summary
 * texts show the fixed hold and the fixed rest.
 */
using System;
using System.Collections.Generic;
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Infrastructure;
using STAmina.Core2.Models;

namespace STAmina.Core.Models
{
    // Each round: a rest, a hold until the first contraction (ended by a tap), then a timed hold.
    public class TableWonka : BaseTable
    {
        public TimeSpan RestTime { get; set; }

        public TimeSpan BreatholdingStartTime { get; set; }

        public override IList<IInterval> GetIntervals()
        {
            var result = new List<IInterval>();
            for (var i = 0; i < Rounds; i++)
            {
                // The label is built once per round, so all three intervals show the same text,
                // for example "2 / 8" in the second of eight rounds.
                var roundNumber = string.Format("{0} / {1}", i + 1, Rounds);
                result.Add(new RegularInterval()
                {
                    IsWarmup = false,
                    IntervalType = IntervalTypeEnum.Rest,
                    Time = RestTime,
                    RoundNumberHelpText = roundNumber
                });
                // Only the label is set here; no Time is given to this interval.
                result.Add(new UnlimitedInterval()
                {
                    RoundNumberHelpText = roundNumber
                });
                result.Add(new RegularInterval()
                {
                    IsWarmup = false,
                    IntervalType = IntervalTypeEnum.Apnea,
                    Time = BreatholdingStartTime,
                    RoundNumberHelpText = roundNumber
                });
            }

            return result;
        }

        public override TableType TableType => TableType.Wonka;

        public override string ApneaFormattedString => BreatholdingStartTime.Format();

        public override string RestFormattedString => RestTime.Format();
    }
}

/*
 * Expands an O2 table into intervals. Every round is the same RestTime rest, followed by a hold
 * that begins at BreatholdingStartTime and grows by ApneaDelta each round. The summary shows the
 * hold's start with a plus delta, and the fixed rest on its own.
 */
using System;
using System.Collections.Generic;
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Infrastructure;

namespace STAmina.Core.Models
{
    public class TableO2 : BaseTable
    {
        public TimeSpan BreatholdingStartTime { get; set; }

        public TimeSpan ApneaDelta { get; set; }

        public TimeSpan RestTime { get; set; }

        public override IList<IInterval> GetIntervals()
        {
            var result = new List<IInterval>();
            var crtApnea = BreatholdingStartTime;
            for (var i = 0; i < Rounds; i++)
            {
                result.Add(new RegularInterval()
                {
                    IsWarmup = false,
                    IntervalType = IntervalTypeEnum.Rest,
                    Time = RestTime,
                    RoundNumberHelpText = string.Format("{0} / {1}", i + 1, Rounds)
                });
                result.Add(new RegularInterval()
                {
                    IsWarmup = false,
                    IntervalType = IntervalTypeEnum.Apnea,
                    Time = crtApnea,
                    RoundNumberHelpText = string.Format("{0} / {1}", i + 1, Rounds)
                });
                // The hold grows only after the round is added. A 1:00 start with a 0:10 delta
                // over 3 rounds gives holds of 1:00, 1:10 and 1:20.
                crtApnea = crtApnea.Add(ApneaDelta);
            }

            return result;
        }

        public override TableType TableType => TableType.O2;

        public override string ApneaFormattedString => BreatholdingStartTime.FormatWithDelta(ApneaDelta, "+");

        public override string RestFormattedString => RestTime.Format();
    }
}

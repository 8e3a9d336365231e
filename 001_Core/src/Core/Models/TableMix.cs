/*
 * Expands a mix table into pairs of intervals, one pair per round. Each pair is a rest that starts
 * at RestStartTime and falls by RestDelta, then a hold that starts at ApneaStartTime and grows by
 * ApneaDelta. The summary texts show each start with its delta, signed minus for the rest and plus
 * for the hold.
 */
using System;
using System.Collections.Generic;
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Infrastructure;

namespace STAmina.Core.Models
{
    public class TableMix : BaseTable
    {
        public TimeSpan ApneaStartTime { get; set; }

        public TimeSpan ApneaDelta { get; set; }

        public TimeSpan RestStartTime { get; set; }

        public TimeSpan RestDelta { get; set; }

        public override IList<IInterval> GetIntervals()
        {
            var result = new List<IInterval>();
            var crtRest = RestStartTime;
            var crtApnea = ApneaStartTime;
            for (var i = 0; i < Rounds; i++)
            {
                result.Add(new RegularInterval()
                {
                    IsWarmup = false,
                    IntervalType = IntervalTypeEnum.Rest,
                    Time = crtRest,
                    RoundNumberHelpText = string.Format("{0} / {1}", i + 1, Rounds)
                });
                result.Add(new RegularInterval()
                {
                    IsWarmup = false,
                    IntervalType = IntervalTypeEnum.Apnea,
                    Time = crtApnea,
                    RoundNumberHelpText = string.Format("{0} / {1}", i + 1, Rounds)
                });
                // Both values change only after the round's two intervals are added, so round one
                // uses the start values. A 2:00 rest less 0:15 over 4 rounds gives 2:00, 1:45,
                // 1:30 and 1:15. Nothing here keeps it above zero; AddMixTableViewModel's
                // validation does that.
                crtRest = crtRest.Subtract(RestDelta);
                crtApnea = crtApnea.Add(ApneaDelta);
            }

            return result;
        }

        public override TableType TableType => TableType.Mix;

        public override string ApneaFormattedString => ApneaStartTime.FormatWithDelta(ApneaDelta, "+");

        public override string RestFormattedString => RestStartTime.FormatWithDelta(RestDelta, "-");
    }
}

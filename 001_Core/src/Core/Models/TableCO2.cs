/*
 * CO2 table: each round is a rest followed by a breath-hold of fixed length, and the rest gets
 * shorter by RestDelta every round.
 */
using System;
using System.Collections.Generic;
using I18NPortable;
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Infrastructure;

namespace STAmina.Core.Models
{
    public class TableCO2 : BaseTable
    {
        public TimeSpan RestStartTime { get; set; }
        
        public TimeSpan RestDelta { get; set; }
        
        public TimeSpan BreatholdingTime { get; set; }
        
        public override IList<IInterval> GetIntervals()
        {
            var result = new List<IInterval>();
            // crtRest holds the rest of the current round and is cut only after both intervals are
            // added, so round one uses RestStartTime unchanged.
            var crtRest = RestStartTime;
            // Example: a 1:00 start, a 0:10 delta and Rounds 4 give rests of 60, 50, 40 and 30
            // seconds, each followed by the same hold; Rounds 0 gives an empty list.
            for (var i = 0; i < Rounds; i++)
            {
                // RoundNumberHelpText is one-based, so the second of four rounds shows "2 / 4".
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
                    Time = BreatholdingTime,
                    RoundNumberHelpText = string.Format("{0} / {1}", i + 1, Rounds)
                });
                crtRest = crtRest.Subtract(RestDelta);
            }

            return result;
        }

        public override TableType TableType => TableType.CO2;

        public override string ApneaFormattedString => BreatholdingTime.Format();

        public override string RestFormattedString
        {
            get
            {
                // The delta suffix appears only when RestDelta is positive, and only the Minutes
                // and Seconds components of RestStartTime are printed; 1:00 with a 0:10 delta
                // gives "01:00 (-10)".
                if (RestDelta.TotalSeconds > 0)
                {
                    return string.Format("{0:D2}:{1:D2} (-{2})", RestStartTime.Minutes, RestStartTime.Seconds, RestDelta.TotalSeconds);
                }
                else
                {
                    return string.Format("{0:D2}:{1:D2}", RestStartTime.Minutes, RestStartTime.Seconds);
                }
            }
        }
    }
}

/*
 * Training statistics: workouts, apnea, rest and overall time, days trained and personal best
 * attempts.
 */
using System;

namespace STAmina.Core.Models
{
    public class StatisticsData
    {
        public int TotalWorkouts { get; set; }

        public TimeSpan TotalApnea { get; set; }

        public TimeSpan TotalRest { get; set; }

        public TimeSpan TotalTime { get; set; }

        public int TotalDays { get; set; }

        public int PersonalBestAttempts { get; set; }
    }
}

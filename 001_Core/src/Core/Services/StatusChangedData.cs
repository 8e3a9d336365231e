/*
 * Payload of one exercise status change: the current interval and its index, the elapsed interval
 * time and total time, and the kind of change.
 */
using STAmina.Core.Models;
using System;

namespace STAmina.Core.Services
{
    public class StatusChangedData
    {
        public StatusTypeEnum StatusType { get; set; }
        public IInterval CurrentInterval { get; set; }
        public TimeSpan CurrentTime { get; set; }
        public int CurrentIntervalIndex { get; set; }
        public TimeSpan TotalTime { get; set; }
        /// <summary>
        /// The constructor does not set this, so it stays TimeSpan.Zero unless assigned, as
        /// TimerService does for TableCompleted.
        /// </summary>
        public TimeSpan MaximumApneaTime { get; set; }

        public StatusChangedData(IInterval currentInterval, TimeSpan totalTime, TimeSpan currentTime, StatusTypeEnum type, int currentIntervalIndex)
        {
            StatusType = type;
            CurrentInterval = currentInterval;
            CurrentTime = currentTime;
            CurrentIntervalIndex = currentIntervalIndex;
            TotalTime = totalTime;
        }

        /// <summary>
        /// Updated is sent on ordinary ticks; the other values mark interval and table boundaries.
        /// </summary>
        public enum StatusTypeEnum
        {
            Updated,
            IntervalCompleted,
            IntervalStarted,
            TableCompleted
        }
    }
}

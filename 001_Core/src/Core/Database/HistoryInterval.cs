/*
 * A SQLite-net row for one interval of a history entry, linked to it by HistoryId. As in History,
 * the time is kept as ticks, and TimeCompleted converts it.
 */
using System;
using SQLite;
using STAmina.Core.Database.Enumerators;

namespace STAmina.Core.Database
{
    public class HistoryInterval
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public int HistoryId { get; set; }

        public IntervalTypeEnum IntervalType { get; set; }

        public long TimeCompletedTicks { get; set; }

        [Ignore]
        public TimeSpan TimeCompleted
        {
            get => new TimeSpan(TimeCompletedTicks);
            set => TimeCompletedTicks = value.Ticks;
        }
    }
}

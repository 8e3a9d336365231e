/*
 * A SQLite-net row for one history entry, either a personal best or a table run. The time is
 * stored as a long count of ticks, and PersonalBestTime is an ignored view that converts it both
 * ways.
 */
using System;
using SQLite;
using STAmina.Core.Database.Enumerators;

namespace STAmina.Core.Database
{
    public class History
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public HistoryType HistoryType { get; set; }

        public DateTime CreatedOn { get; set; }

        public int? TableId { get; set; }

        public int? PercentCompleted { get; set; }

        public long PersonalBestTimeTicks { get; set; }

        [Ignore]
        public TimeSpan PersonalBestTime
        {
            get => new TimeSpan(PersonalBestTimeTicks);
            set => PersonalBestTimeTicks = value.Ticks;
        }
    }
}

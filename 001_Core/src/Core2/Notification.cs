using System;
using SQLite;

namespace STAmina.Core2
{
    // A weekly reminder: DayOfWeek runs from 1 (Monday) to 7 (Sunday).
    public class Notification
    {
        /// <summary>
        /// Nullable so an unsaved reminder carries no id; AutoIncrement lets SQLite assign it.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }

        public int DayOfWeek { get; set; }

        public TimeSpan Time { get; set; }
    }
}

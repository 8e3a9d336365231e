using System;
using SQLite;

namespace STAmina.Core.Services
{
    // The row of a custom table's round; DatabaseService maps it to and from Models.CustomTableRound.
    public class CustomTableRound
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public int? ExerciseTableId { get; set; }

        /// <summary>
        /// Zero-based position within its table, taken from the list index when saved. Reads sort
        /// by it.
        /// </summary>
        public int OrderNumber { get; set; }

        public TimeSpan RestTime { get; set; }

        public TimeSpan BreatholdingTime { get; set; }
    }
}

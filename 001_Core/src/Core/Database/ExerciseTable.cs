/*
 * A SQLite-net row for one breathing-exercise table, with an auto-numbered id, a name, a round
 * count, the table type, and the breath-hold and rest timings, plus an IsDeleted flag and an order
 * number. CustomTableRounds is marked Ignore, so it is not a column: SQLite-net neither stores nor
 * loads it, and it has to be filled and saved apart from the row.
 */
using System;
using System.Collections.Generic;
using SQLite;
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Services;

namespace STAmina.Core.Database
{
    public class ExerciseTable
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string Name { get; set; }

        public DateTime CreatedOn { get; set; }

        public int Rounds { get; set; }

        public TableType ExerciseTableType { get; set; }

        public TimeSpan BreatholdingStartTime { get; set; }

        public TimeSpan BreatholdingDelta { get; set; }

        public TimeSpan BreatholdingTime { get; set; }

        public TimeSpan RestTime { get; set; }

        public TimeSpan RestStartTime { get; set; }

        public TimeSpan RestDelta { get; set; }

        public bool IsDeleted { get; set; }

        public int OrderNumber { get; set; }

        [Ignore]
        public List<CustomTableRound> CustomTableRounds { get; set; }
    }
}

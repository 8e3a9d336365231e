/*
 * Abstract breath-hold table with an optional Id, a name and a round count; each subclass supplies
 * its own intervals, table type and formatted apnea and rest summaries.
 */
using System.Collections.Generic;
using STAmina.Core.Database.Enumerators;

namespace STAmina.Core.Models
{
    public abstract class BaseTable
    {
        public int? Id { get; set; }

        public string Name { get; set; }

        public int Rounds { get; set; }

        public abstract IList<IInterval> GetIntervals();

        public abstract TableType TableType { get; }

        public abstract string ApneaFormattedString { get; }

        public abstract string RestFormattedString { get; }
    }
}

using System;
using STAmina.Core.Database.Enumerators;

namespace STAmina.Core.Models
{
    /// <summary>
    /// One entry of the history list; which optional members are filled depends on HistoryType.
    /// </summary>
    public class HistoryListItem
	{
		public int Id { get; set; }

		public DateTime CreatedOn { get; set; }

		public HistoryType HistoryType { get; set; }
		
		/// <summary>
		/// Time of personal best, if any
		/// </summary>
		public TimeSpan PersonalBestTime { get; set; }

		/// <summary>
		/// Relevant if History type is Table
		/// </summary>
		public int? TableId { get; set; }
		
		/// <summary>
		/// Table that has been completed. If history type is personal best, then this will be empty.
		/// </summary>
		public BaseTable TableCompleted { get; set; }

		/// <summary>
		/// Percentage completed from the table
		/// </summary>
		public int? PercentCompleted { get; set; }			

		public int OrderNumber { get; set; }
	}
}

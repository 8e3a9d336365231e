/*
 * Returns fixed in-memory sample data in place of database results: tables, personal bests,
 * history entries and statistics. No method reads or stores anything, and the arguments a method
 * takes do not change what it returns. The history save methods return constant ids.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using I18NPortable;
using STAmina.Core.Database;
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Infrastructure;
using STAmina.Core.Models;
using STAmina.Core.Services;

namespace STAmina.Core.Services
{
	public class DesignDatabaseService
    {
	    public ICollection<BaseTable> GetTables()
	    {
		    var result = new List<BaseTable>();
			// Sample CO2 table with four rounds, one-minute holds, and rests that start at one
			// minute and shrink ten seconds per round.
			var co2Table = new TableCO2()
			{
				Name = "CO2 Test",
				Id = 1,
				BreatholdingTime = new TimeSpan(0, 1, 0),
				RestStartTime = new TimeSpan(0, 1, 0),
				RestDelta = new TimeSpan(0, 0, 10),
				Rounds = 4
			};
			// BreatholdingStartTime is one minute, ApneaDelta 20 seconds, RestTime 30 seconds,
			// over five rounds.
			var o2Table = new TableO2()
			{
				Name = "O2 Super",
				Id = 2,
				BreatholdingStartTime = new TimeSpan(0, 1, 0),
				ApneaDelta = new TimeSpan(0, 0, 20),
				RestTime = new TimeSpan(0, 0, 30),
				Rounds = 5
			};
			// The nine entries are only the two instances above (four CO2, five O2), so a change
			// to one entry shows in every entry that shares its instance.
			result.Add(co2Table);
			result.Add(o2Table);
			result.Add(o2Table);
			result.Add(o2Table);
			result.Add(co2Table);
			result.Add(o2Table);
			result.Add(co2Table);
			result.Add(o2Table);
			result.Add(co2Table);

			return result;
	    }

	    public BaseTable GetTable(int id)
	    {
			// Each call builds a new table equal to the sample CO2 table, whatever id is passed.
			return new TableCO2()
			{
				Name = "CO2 Test",
				Id = 1,
				BreatholdingTime = new TimeSpan(0, 1, 0),
				RestStartTime = new TimeSpan(0, 1, 0),
				RestDelta = new TimeSpan(0, 0, 10),
				Rounds = 4
			};
	    }

	    public HistoryListItem GetBestPersonalBest()
	    {
		    return new HistoryListItem()
		    {
			    CreatedOn = new DateTime(2012,02,03,13,12,33),
			    HistoryType = HistoryType.PersonalBest,
			    Id = 3,
			    OrderNumber = 3,
			    PersonalBestTime = new TimeSpan(0, 4, 48)
		    };
	    }

	    /// <summary>
	    /// Three personal bests, newest first; the first one matches GetBestPersonalBest, and
	    /// OrderNumber is left at zero.
	    /// </summary>
	    public List<HistoryListItem> GetLastPersonalBestAttempts()
	    {
		    return new List<HistoryListItem>()
		    {
				new HistoryListItem()
					{
						CreatedOn = new DateTime(2012,02,03,13,12,33),
					HistoryType = HistoryType.PersonalBest,
					Id = 3,
					PersonalBestTime = new TimeSpan(0, 4, 48)
					},
							new HistoryListItem()
					{
						CreatedOn = new DateTime(2012,01,13,23,00,01),
					HistoryType = HistoryType.PersonalBest,
					Id = 2,
					PersonalBestTime = new TimeSpan(0, 3, 22)
					},
					new HistoryListItem()
					{
						CreatedOn = new DateTime(2012,01,01,23,00,01),
					HistoryType = HistoryType.PersonalBest,
					Id = 1,
					PersonalBestTime = new TimeSpan(0, 1, 3)
					},
		    };
	    }

	    /// <summary>
	    /// Matches the three entries that GetHistoryItems returns.
	    /// </summary>
	    public int GetHistoryItemsCount()
	    {
		    return 3;
	    }

		/// <summary>
		/// Returns the same three entries on every call, stamped with the current time: one CO2
		/// table completed at 100 percent and two personal bests. from and count are not applied.
		/// </summary>
		public IEnumerable<HistoryListItem> GetHistoryItems(int @from, int count)
		{
			return new List<HistoryListItem>()
			{
			new HistoryListItem()
			{
				CreatedOn = DateTime.Now,
				HistoryType = HistoryType.Table,
				Id = 1,
				OrderNumber = 0,
				PercentCompleted = 100,
				TableCompleted = GetTable(1)
			},
			new HistoryListItem()
			{
				CreatedOn = DateTime.Now,
				HistoryType = HistoryType.PersonalBest,
				Id = 2,
				OrderNumber = 1,
				PersonalBestTime = new TimeSpan(0,1,30)
			},
			new HistoryListItem()
			{
				CreatedOn = DateTime.Now,
				HistoryType = HistoryType.PersonalBest,
				Id = 2,
				OrderNumber = 2,
				PersonalBestTime = new TimeSpan(0,1,30)
			}
		};
		}

		public void DeleteHistory()
		{
			// Blocks the calling thread for three seconds and changes nothing.
			Task.Delay(TimeSpan.FromSeconds(3)).Wait();
		}

		public int SaveHistory(int tableId, DateTime startDate)
		{
			return 0;
		}

		public int SaveHistoryInterval(int historyId, IntervalTypeEnum intervalType, TimeSpan timeCompleted, int percent)
		{
			return 1;
		}

	    public StatisticsData GetStatistics()
	    {
		    // The TimeSpan arguments are hours, minutes and seconds, so TotalApnea is 44 hours 23
		    // minutes 2 seconds.
		    return new StatisticsData()
		    {
				PersonalBestAttempts = 10,
				TotalApnea = new TimeSpan(44, 23, 02),
				TotalDays = 44,
				TotalRest = new TimeSpan(34, 24, 03),
				TotalTime = new TimeSpan(66, 34, 03),
				TotalWorkouts = 45,
		    };
	    }
    }
}

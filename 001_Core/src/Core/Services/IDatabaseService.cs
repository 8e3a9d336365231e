/*
 * Asynchronous storage contract for tables, training history, personal bests, statistics and
 * notifications. Save methods return ids, and a history interval record is saved against the id of
 * its parent history entry.
 */
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Models;
using STAmina.Core2;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace STAmina.Core.Services
{
    public interface IDatabaseService
    {
        Task Init();
        Task<System.Collections.Generic.ICollection<BaseTable>> GetTables();
        Task<BaseTable> GetTable(int id);
        Task<int> SaveTable(BaseTable table);
        Task DeleteTable(int id);
        Task UpdateOrderNumber(int tableId, int newOrderNumber);

        Task<HistoryListItem> GetBestPersonalBest();
        Task<List<HistoryListItem>> GetLastPersonalBestAttempts();
        Task DeletePersonalBests();

        Task<int> GetHistoryItemsCount();
        /// <summary>
        /// from and count select one slice of history; GetHistoryItemsCount supplies the total for
        /// paging through it.
        /// </summary>
        Task<IEnumerable<HistoryListItem>> GetHistoryItems(int from, int count);
        Task DeleteHistoryItem(int id);
        Task DeleteHistoryInterval(int id);
        /// <summary>
        /// Two overloads: this one records a personal-best time, the next one a table run with its
        /// start date.
        /// </summary>
        Task<int> SaveHistory(TimeSpan personalBest);
        Task<int> SaveHistory(int tableId, DateTime startDate);
        Task<HistoryListItem> GetHistoryItemById(int historyItemId);
        Task<int> SaveHistoryInterval(int historyId, IntervalTypeEnum intervalType, TimeSpan timeCompleted, int percent);
        Task DeleteHistory();
        Task<int> GetTablesCompletedSince(DateTime sinceDate);

        Task<StatisticsData> GetStatistics();

        Task<List<Notification>> GetNotifications();
        /// <summary>
        /// The returned id is nullable, unlike the other save methods.
        /// </summary>
        Task<int?> SaveNotification(Notification notification);
        Task DeleteNotification(int id);
    }
}

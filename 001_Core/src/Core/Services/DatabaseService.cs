/*
 * Stores and reads breath-hold training tables, workout history, personal bests, per-interval
 * timings and notification schedules in a local SQLite file through sqlite-net's async API. Each
 * method opens its own connection, and no state is held between calls apart from the file name.
 * Tables are saved by flattening the typed table objects into one ExerciseTable row (plus
 * CustomTableRound rows for custom tables), and MapDbToBo turns rows back into typed objects.
 * History rows reference tables by id, so deleting a table that history still points at only flags
 * it as deleted. The flagged row is removed later, once the last history row pointing at it goes.
 * Init must run before the other calls so that the tables exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using STAmina.Core.Database;
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Models;
using STAmina.Core2;

namespace STAmina.Core.Services
{
    /// <summary>
    /// Single data-access class; the mapping between typed table objects and the flat ExerciseTable
    /// row lives in SaveTable and MapDbToBo and must be kept in step in both places.
    /// </summary>
    public class DatabaseService : IDatabaseService
    {
        /// <summary>
        /// File name only; GetConnection places it in the user's documents folder.
        /// </summary>
        private string _dbPath = "sta.db";

        /// <summary>
        /// A new connection object is made on every call, so no connection state is shared between
        /// methods or between steps of one method beyond what each method holds locally.
        /// </summary>
        private SQLiteAsyncConnection GetConnection()
        {
            // The second argument is sqlite-net's storeDateTimeAsTicks flag, so DateTime columns
            // such as CreatedOn are stored as ticks and compare numerically in the queries below.
            return new SQLiteAsyncConnection(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), _dbPath), true);
        }

        public DatabaseService()
        {

        }

        /// <summary>
        /// Creates each of the five tables if it is missing; every other method queries these
        /// tables and needs this to have completed first.
        /// </summary>
        public async Task Init()
        {
            var db = GetConnection();

            await CheckTableExists(typeof(ExerciseTable).Name);

            await db.CreateTableAsync<ExerciseTable>();
            await db.CreateTableAsync<CustomTableRound>();
            await db.CreateTableAsync<History>();
            await db.CreateTableAsync<HistoryInterval>();
            await db.CreateTableAsync<Notification>();
        }

        /// <summary>
        /// Looks the name up in sqlite_master, so it matches any schema object with that name, not
        /// only tables; the name is passed as a parameter rather than pasted into the SQL.
        /// </summary>
        public async Task<bool> CheckTableExists(string tableName)
        {
            string query = "SELECT COUNT(name) FROM sqlite_master WHERE name = ?;";
            var con = GetConnection();
            var res =  await con.ExecuteScalarAsync<int>(query, tableName);

            return res > 0;
        }

        //Temp code
        private async Task PopulateHistory()
        {
            // Builds fixed sample data: three tables saved through SaveTable, then personal-best
            // and completed-table history rows saved through SaveHistory, with the table rows
            // pointing at table ids 1 and 2.
            var table2 = new TableMix()
            {
                Name = "Going advance",
                Rounds = 7,
                ApneaStartTime = new TimeSpan(0, 2, 00),
                RestStartTime = new TimeSpan(0, 2, 30),
                RestDelta = new TimeSpan(0, 0, 15),
                ApneaDelta = new TimeSpan(0, 0, 25)
            };

            await SaveTable(table2);

            var table = new TableCO2()
            {
                Name = "CO2 next",
                Rounds = 6,
                BreatholdingTime = new TimeSpan(0, 2, 30),
                RestStartTime = new TimeSpan(0, 2, 00),
                RestDelta = new TimeSpan(0, 0, 15)
            };

            await SaveTable(table);

            var table3 = new TableWonka()
            {
                Name = "Cry",
                Rounds = 30,
                RestTime = new TimeSpan(0, 2, 0),
                BreatholdingStartTime = new TimeSpan(0, 0, 45)
            };

            await SaveTable(table3);

            var his1 = new History() { HistoryType = HistoryType.PersonalBest, CreatedOn = new DateTime(2012, 6, 15), PersonalBestTime = new TimeSpan(0, 3, 4) };
            await SaveHistory(his1);
            
            his1 = new History() { HistoryType = HistoryType.PersonalBest, CreatedOn = new DateTime(2012, 7, 1), PersonalBestTime = new TimeSpan(0, 3, 34) };
            await SaveHistory(his1);

            his1 = new History() { HistoryType = HistoryType.PersonalBest, CreatedOn = new DateTime(2012, 7, 14), PersonalBestTime = new TimeSpan(0, 3, 47) };
            await SaveHistory(his1);

            //Insert completed tables
            his1 = new History() { HistoryType = HistoryType.Table, TableId = 1, PercentCompleted = 100, CreatedOn = new DateTime(2012, 7, 2) };
            await SaveHistory(his1);

            his1 = new History() { HistoryType = HistoryType.Table, TableId = 2, PercentCompleted = 100, CreatedOn = new DateTime(2012, 7, 5) };
            await SaveHistory(his1);

            his1 = new History() { HistoryType = HistoryType.Table, TableId = 1, PercentCompleted = 100, CreatedOn = new DateTime(2012, 7, 9) };
            await SaveHistory(his1);

            his1 = new History() { HistoryType = HistoryType.Table, TableId = 2, PercentCompleted = 100, CreatedOn = new DateTime(2012, 7, 12) };
            await SaveHistory(his1);

            his1 = new History() { HistoryType = HistoryType.Table, TableId = 1, PercentCompleted = 100, CreatedOn = new DateTime(2012, 6, 25) };
            await SaveHistory(his1);

            his1 = new History() { HistoryType = HistoryType.Table, TableId = 2, PercentCompleted = 100, CreatedOn = new DateTime(2012, 6, 25) };
            await SaveHistory(his1);
        }

        /// <summary>
        /// Loads one table by id whether or not it is flagged deleted, which lets history screens
        /// still show a table after it has been soft-deleted.
        /// </summary>
        public async Task<BaseTable> GetTable(int id)
        {
            var connection = GetConnection();
            
            // FirstAsync fails when no row has this id, so callers must pass an existing id.
            var table = await connection
                .Table<ExerciseTable>()
                .Where(o => o.Id == id)
                .FirstAsync();

            // Rounds are read for every table type and sorted by OrderNumber, so custom rounds
            // come back in the order SaveTable wrote them; MapDbToBo only uses them for Custom
            // tables.
            var rounds = await connection
                .Table<CustomTableRound>()
                .Where(o => o.ExerciseTableId == id)
                .OrderBy(o => o.OrderNumber)
                .ToListAsync();

            table.CustomTableRounds = rounds;

            return MapDbToBo(table);
        }

        /// <summary>
        /// Returns the visible (not flagged deleted) tables in the user's display order, with
        /// custom tables' rounds attached.
        /// </summary>
        public async Task<ICollection<BaseTable>> GetTables()
        {
            var connection = GetConnection();

            var exerciseTables = await connection.Table<ExerciseTable>()
                .Where(o => o.IsDeleted == false)
                .OrderBy(o => o.OrderNumber)
                .ToListAsync();

            // Builds a comma list of custom table ids for the IN clause, e.g. custom tables 3 and
            // 7 give "3,7"; the values are integers produced here, not user text.
            var customTableIds = string.Join(",", exerciseTables.Where(o => o.ExerciseTableType == TableType.Custom).Select(o => o.Id.ToString()).ToArray());

            var tableName = GetTableName<CustomTableRound>();

            var q = $"SELECT * FROM {tableName} WHERE ExerciseTableId IN ({customTableIds})";

            // All rounds for all custom tables come back in one query and are grouped in memory
            // below, instead of one query per table.
            var customRounds = await connection.QueryAsync<CustomTableRound>(q);

            foreach (var table in exerciseTables.Where(o => o.ExerciseTableType == TableType.Custom))
            {
                // Rounds are sorted by OrderNumber per table so MapDbToBo produces them in saved
                // order.
                table.CustomTableRounds = customRounds.Where(o => o.ExerciseTableId == table.Id).OrderBy(o => o.OrderNumber).ToList();
            }
            
            return exerciseTables.Select(MapDbToBo).ToList();
        }

        /// <summary>
        /// Chooses between soft and hard delete: if any History row references the table, the row
        /// must stay so history can still map it, so it is only flagged; otherwise it and its
        /// rounds are removed.
        /// </summary>
        public async Task DeleteTable(int id)
        {
            var breatholdingsDone = GetConnection().Table<History>()
                .Where(o => o.TableId == id);

            if (await breatholdingsDone.CountAsync() > 0)
            {
                await SoftDelete(id);
            }
            else
            {
                await HardDelete(id);
            }
        }

        /// <summary>
        /// Sets IsDeleted so GetTables hides the table while GetTable and GetHistoryItems can still
        /// load it; FirstAsync fails if the id does not exist.
        /// </summary>
        private async Task SoftDelete(int id)
        {
            var connection = GetConnection();

            var table = await connection.Table<ExerciseTable>().Where(o => o.Id == id).FirstAsync();

            table.IsDeleted = true;

            await connection.UpdateAsync(table);
        }

        /// <summary>
        /// Writes the new position as given; it does not shift other tables' OrderNumber values, so
        /// callers are responsible for keeping the ordering consistent.
        /// </summary>
        public async Task UpdateOrderNumber(int tableId, int newOrderNumber)
        {
            var connection = GetConnection();

            var table = await connection.Table<ExerciseTable>().Where(o => o.Id == tableId).FirstAsync();

            table.OrderNumber = newOrderNumber;

            await connection.UpdateAsync(table);
        }

        /// <summary>
        /// Deletes the child rounds before the parent row so no CustomTableRound is left pointing
        /// at a removed table id; the parent lookup fails if the id does not exist.
        /// </summary>
        private async Task HardDelete(int id)
        {
            var connection = GetConnection();
            
            var tableName = GetTableName<CustomTableRound>();

            var q = $"DELETE FROM {tableName} WHERE ExerciseTableId = ?";

            await connection.ExecuteAsync(q, id);

            var table = await connection
                .Table<ExerciseTable>()
                .Where(o => o.Id == id)
                .FirstAsync();

            await connection.DeleteAsync(table);
        }

        /// <summary>
        /// Rebuilds the typed table from the flat row; field names differ between the layers, e.g.
        /// the row's BreatholdingDelta becomes ApneaDelta for O2 and Mix, and BreatholdingStartTime
        /// becomes ApneaStartTime for Mix, mirroring SaveTable.
        /// </summary>
        private BaseTable MapDbToBo(ExerciseTable data)
        {
            BaseTable table = null;

            switch (data.ExerciseTableType)
            {
                case TableType.O2:
                    table = new TableO2()
                    {
                        ApneaDelta = data.BreatholdingDelta,
                        BreatholdingStartTime = data.BreatholdingStartTime,    
                        RestTime = data.RestTime,
                    };
                    break;
                case TableType.CO2:
                    table = new TableCO2()
                    {
                        BreatholdingTime = data.BreatholdingTime,
                        RestDelta = data.RestDelta,
                        RestStartTime = data.RestStartTime
                    };
                    break;
                case TableType.Mix:
                    table = new TableMix()
                    {
                        ApneaStartTime = data.BreatholdingStartTime,
                        ApneaDelta = data.BreatholdingDelta,
                        RestStartTime = data.RestStartTime,
                        RestDelta = data.RestDelta
                    };
                    break;
                case TableType.Custom:
                    // For Custom tables CustomTableRounds must already be set on the row by the
                    // caller, as GetTable, GetTables and GetHistoryItems do.
                    table = new TableCustom()
                    {
                        RoundItems = data.CustomTableRounds.Select(o => new Models.CustomTableRound()
                        {
                            Breatholding = o.BreatholdingTime,
                            Rest = o.RestTime,
                            Title = o.OrderNumber.ToString()
                        }).ToList()
                    };
                    break;
                case TableType.Wonka:
                    table = new TableWonka()
                    {
                        BreatholdingStartTime = data.BreatholdingStartTime,
                        RestTime = data.RestTime
                    };
                    break;
                default:
                    // Any stored type not handled above stops the mapping with an exception rather
                    // than returning a half-built table.
                    throw new NotImplementedException();
            }

            // Fields common to every table type are copied after the switch so each case only sets
            // its own fields.
            table.Rounds = data.Rounds;
            table.Id = data.Id;
            table.Name = data.Name;

            return table;
        }

        /// <summary>
        /// Inserts a new row on every call; there is no update path, so saving an already-saved
        /// table creates another record with a new id.
        /// </summary>
        public async Task<int> SaveTable(BaseTable table)
        {
            var record = new ExerciseTable()
            {
                Name = table.Name,
                CreatedOn = DateTime.Now,
                Rounds = table.Rounds
            };

            var rounds = new List<CustomTableRound>();

            // Each type check sets ExerciseTableType plus only the columns that type uses; the
            // other columns keep their defaults.
            if (table is TableO2 o2)
            {
                record.ExerciseTableType = TableType.O2;
                record.BreatholdingStartTime = o2.BreatholdingStartTime;
                record.BreatholdingDelta = o2.ApneaDelta;
                record.RestTime = o2.RestTime;
            }

            if (table is TableCO2 co2)
            {
                record.ExerciseTableType = TableType.CO2;
                record.BreatholdingTime = co2.BreatholdingTime;
                record.RestStartTime = co2.RestStartTime;
                record.RestDelta = co2.RestDelta;
            }

            if (table is TableMix mix)
            {
                record.ExerciseTableType = TableType.Mix;
                record.BreatholdingStartTime = mix.ApneaStartTime;
                record.BreatholdingDelta = mix.ApneaDelta;
                record.RestStartTime = mix.RestStartTime;
                record.RestDelta = mix.RestDelta;
            }

            if (table is TableCustom custom)
            {
                record.ExerciseTableType = TableType.Custom;

                // Round order is stored as the list index, starting at 0, and MapDbToBo reads it
                // back as the round title.
                for (int i = 0; i < custom.RoundItems.Count; i++)
                {
                    CustomTableRound round = new CustomTableRound()
                    {
                        OrderNumber = i,
                        RestTime = custom.RoundItems[i].Rest,
                        BreatholdingTime = custom.RoundItems[i].Breatholding
                    };

                    rounds.Add(round);
                }
            }

            if (table is TableWonka wonka)
            {
                record.ExerciseTableType = TableType.Wonka;
                record.BreatholdingStartTime = wonka.BreatholdingStartTime;
                record.RestTime = wonka.RestTime;
            }

            var connection = GetConnection();

            // Puts the new table after the current highest OrderNumber, counting flagged-deleted
            // rows too; with no rows the fallback 0 gives 1, and with a highest value of 4 the new
            // table gets 5.
            var orderNumber = (await connection.Table<ExerciseTable>().OrderByDescending(o => o.OrderNumber).Take(1).FirstOrDefaultAsync())?.OrderNumber ?? 0;

            record.OrderNumber = orderNumber + 1;

            // The parent is inserted first because each round needs record.Id as its
            // ExerciseTableId below.
            await connection.InsertAsync(record);

            if (rounds.Count > 0)
            {
                foreach (var round in rounds)
                {
                    round.ExerciseTableId = record.Id;

                    await connection.InsertAsync(round);
                }
            }

            // The id is written back into the caller's object as well as returned.
            table.Id = record.Id;

            return record.Id;
        }

        public async Task<int> GetTablesCompletedSince(DateTime sinceDate)
        {
            var connection = GetConnection();

            // Counts only table workouts finished at 100 percent and started strictly after
            // sinceDate; personal-best rows never count.
            var result = await connection.Table<History>().Where(o => o.HistoryType == HistoryType.Table && o.CreatedOn > sinceDate && o.PercentCompleted == 100).CountAsync();

            return result;
        }

        /// <summary>
        /// Records a personal-best attempt timestamped with the current local time.
        /// </summary>
        public async Task<int> SaveHistory(TimeSpan personalBest)
        {
            var history = new History() { HistoryType = HistoryType.PersonalBest, PersonalBestTime = personalBest, CreatedOn = DateTime.Now };

            return await SaveHistory(history);
        }

        /// <summary>
        /// Starts a table workout record; PercentCompleted keeps its default until
        /// SaveHistoryInterval updates it.
        /// </summary>
        public async Task<int> SaveHistory(int tableId, DateTime startDate)
        {
            var history = new History() { TableId = tableId, HistoryType = HistoryType.Table, CreatedOn = startDate };

            return await SaveHistory(history);
        }

        /// <summary>
        /// The shared insert used by both overloads; the id read after the insert is what callers
        /// use as the historyId for SaveHistoryInterval.
        /// </summary>
        public async Task<int> SaveHistory(History history) { 
            var connection = GetConnection();
           
            await connection.InsertAsync(history);

            return history.Id;
        }

        /// <summary>
        /// Records one finished interval and sets the parent's PercentCompleted to the given value,
        /// so the most recent call decides the stored percentage.
        /// </summary>
        public async Task<int> SaveHistoryInterval(int historyId, IntervalTypeEnum intervalType, TimeSpan timeCompleted, int percent)
        {
            var history = new HistoryInterval()
            {
                HistoryId = historyId,
                IntervalType = intervalType,
                TimeCompleted = timeCompleted
            };

            var connection = GetConnection();

            // The parent is looked up before the interval is inserted, so an unknown historyId
            // fails here with nothing written.
            var historyDb = await connection.Table<History>().Where(o => o.Id == historyId).FirstAsync();
            
            historyDb.PercentCompleted = percent;

            await connection.UpdateAsync(historyDb);

            await connection.InsertAsync(history);

            return history.Id;
        }

        /// <summary>
        /// Removes intervals before the History row so none are left pointing at a missing parent;
        /// the History lookup fails if the id does not exist.
        /// </summary>
        public async Task DeleteHistoryItem(int id)
        {
            var connection = GetConnection();

            var tableName = GetTableName<HistoryInterval>();

            var q = $"DELETE FROM {tableName} WHERE HistoryId = ?";

            await connection.ExecuteAsync(q, id);

            var history = await connection
                .Table<History>()
                .Where(o => o.Id == id)
                .FirstAsync();

            await connection.DeleteAsync(history);

            // Finishes a pending soft delete: if this entry was for a table flagged as deleted and
            // no other History row references that table, the table and its rounds are now removed
            // for good.
            if (history.HistoryType == HistoryType.Table)
            {
                var table = await connection.Table<ExerciseTable>().Where(o => o.Id == history.TableId && o.IsDeleted == true).FirstOrDefaultAsync();

                if (table != null)
                {
                    if (await connection.Table<History>().Where(o => o.TableId == table.Id && o.Id != history.Id).CountAsync() == 0)
                    {
                        await HardDelete(table.Id);
                    }
                } 
            }
        }

        /// <summary>
        /// Returns quietly when no interval has this id.
        /// </summary>
        public async Task DeleteHistoryInterval(int id)
        {
            var connection = GetConnection();

            var interval = await connection
                .Table<HistoryInterval>()
                .Where(o => o.Id == id)
                .FirstOrDefaultAsync();

            if (interval == null)
                return;

            await connection.DeleteAsync(interval);
        }

        /// <summary>
        /// Returns one page of history, newest first: from is the number of rows skipped and count
        /// the page size.
        /// </summary>
        public async Task<IEnumerable<HistoryListItem>> GetHistoryItems(int from, int count)
        {
            var connection = GetConnection();

            var history = await connection.Table<History>().OrderByDescending(o => o.CreatedOn).Skip(from).Take(count).ToListAsync();

            var historyMap = history.Select(o => new HistoryListItem
            {
                Id = o.Id,
                CreatedOn = o.CreatedOn,
                HistoryType = o.HistoryType,
                PersonalBestTime = o.PersonalBestTime,
                TableId = o.TableId,
                PercentCompleted = o.PercentCompleted

            }).ToList();

            // Only table workouts have a TableId; e.g. a page with entries for tables 1, 1 and 2
            // gives "1,1,2", and the IN clause matches each table once.
            var tableIds = string.Join(",", historyMap.Where(o => o.TableId != null).Select(o => o.TableId.Value.ToString()).ToArray());

            var tableName = GetTableName<ExerciseTable>();

            // No IsDeleted filter here, so history entries still show their table after it has
            // been soft-deleted.
            var q = $"SELECT * FROM {tableName} WHERE id IN ({tableIds})";

            var tables = await connection.QueryAsync<ExerciseTable>(q);

            var tableRoundsName = GetTableName<CustomTableRound>();

            var q1 = $"SELECT * FROM {tableRoundsName} WHERE ExerciseTableId IN ({tableIds})";

            var rounds = await connection.QueryAsync<CustomTableRound>(q1);

            foreach (var table in tables)
            {
                // Attaches rounds before mapping, since MapDbToBo reads CustomTableRounds for
                // Custom tables.
                table.CustomTableRounds = rounds.Where(o => o.ExerciseTableId.Value == table.Id).ToList();

                var tableMap = MapDbToBo(table);

                foreach (var item in historyMap.Where(o => o.TableId == table.Id))
                {
                    // Every history entry for the same table gets the same mapped table object.
                    item.TableCompleted = tableMap;   
                }
            }

            var orderNumber = 0;

            foreach (var row in historyMap)
            {
                // Numbers rows across pages rather than within one: with from = 20 the rows get
                // 20, 21, 22 and so on.
                row.OrderNumber = orderNumber++ + from;
            }

            return historyMap;
        }  

        /// <summary>
        /// Single fails unless exactly one row matches the id; only id, date, type and
        /// personal-best time are filled, so TableId, PercentCompleted and the table are left
        /// unset.
        /// </summary>
        public async Task<HistoryListItem> GetHistoryItemById(int historyItemId)
        {
            return (await GetConnection().Table<History>().Where(o => o.Id == historyItemId).ToListAsync())
                    .Select(o => new HistoryListItem
                    {
                        Id = o.Id,
                        CreatedOn = o.CreatedOn,
                        HistoryType = o.HistoryType,
                        PersonalBestTime = o.PersonalBestTime

                    }).Single();
        }

        public async Task<int> GetHistoryItemsCount()
        {
            return await GetConnection().Table<History>().CountAsync();
        }

        /// <summary>
        /// Clears all history and intervals, intervals first, then removes tables that were only
        /// being kept for history: flagged-deleted tables and their rounds. Tables still in use are
        /// left untouched.
        /// </summary>
        public async Task DeleteHistory()
        {            
            var connection = GetConnection();
            
            var deleteQuery = "DELETE FROM {0}";
            
            var historyIntervalTableName = GetTableName<HistoryInterval>();

            var historyTableName = GetTableName<History>();

            await connection.ExecuteAsync(string.Format(deleteQuery, historyIntervalTableName));

            await connection.ExecuteAsync(string.Format(deleteQuery, historyTableName));

            var roundsTableName = GetTableName<CustomTableRound>();

            var exerciseTableName = GetTableName<ExerciseTable>();

            // Rounds are deleted before their tables because the subquery finds them through the
            // IsDeleted flag on the parent rows.
            var deleteRoundsQuery = $"DELETE FROM {roundsTableName} WHERE ExerciseTableId IN (SELECT Id FROM {exerciseTableName} WHERE IsDeleted = 1)";

            var deleteTablesQuery = $"DELETE FROM {exerciseTableName} WHERE IsDeleted = 1";

            await connection.ExecuteAsync(deleteRoundsQuery);

            await connection.ExecuteAsync(deleteTablesQuery);
        }

        /// <summary>
        /// Returns the longest personal-best time ever recorded, or null when there are none.
        /// </summary>
        public async Task<HistoryListItem> GetBestPersonalBest()
        {
            var history = await GetConnection().Table<History>().Where(o => o.HistoryType == HistoryType.PersonalBest).OrderByDescending(o => o.PersonalBestTimeTicks).Take(1).ToListAsync();

            if (history.Count == 0)
                return null;

            return history.Select(o => new HistoryListItem
            {
                Id = o.Id,
                CreatedOn = o.CreatedOn,
                HistoryType = o.HistoryType,
                PersonalBestTime = o.PersonalBestTime

            }).FirstOrDefault();


        }

        public async Task<List<HistoryListItem>> GetLastPersonalBestAttempts()
        {
            // Returns up to three most recent personal-best attempts, newest first.
            var history = await GetConnection().Table<History>().Where(o => o.HistoryType == HistoryType.PersonalBest).OrderByDescending(o => o.CreatedOn).Take(3).ToListAsync();

            return history.Select(o => new HistoryListItem
            {
                Id = o.Id,
                CreatedOn = o.CreatedOn,
                HistoryType = o.HistoryType,
                PersonalBestTime = o.PersonalBestTime

            }).ToList();
        }

        public async Task DeletePersonalBests()
        {
            var connection = GetConnection();

            var historyTableName = GetTableName<History>();

            // The enum's integer value is placed in the SQL text; only personal-best History rows
            // are removed, table workouts and their intervals stay.
            var q = $"DELETE FROM {historyTableName} WHERE HistoryType = {(int)HistoryType.PersonalBest}";

            await connection.ExecuteAsync(q);
        }

        public async Task<StatisticsData> GetStatistics()
        {
            var result = new StatisticsData();

            var connection = GetConnection();

            var historyTableName = GetTableName<History>();

            var historyIntervalTableName = GetTableName<HistoryInterval>();

            result.PersonalBestAttempts = await connection.Table<History>().Where(o => o.HistoryType == HistoryType.PersonalBest).CountAsync();

            var firstEntry = await connection.Table<History>().OrderBy(o => o.CreatedOn).Take(1).FirstOrDefaultAsync();

            // Counts whole days from the earliest history entry to the start of today, truncated
            // by the int cast: an entry from two days ago at 18:00 gives 1 day and 6 hours, so 1;
            // with no history the result is 0.
            result.TotalDays = (int)DateTime.Today.Subtract(firstEntry == null ? DateTime.Today : firstEntry.CreatedOn).TotalDays;

            var intervals = await connection.Table<HistoryInterval>().ToListAsync();

            long totalTimeSpan = 0;

            long restTimeSpan = 0;

            long apneaTimeSpan = 0;

            // Every interval adds to the total; Rest intervals add to rest time and every other
            // interval type counts as apnea.
            foreach (var interval in intervals)
            {
                totalTimeSpan += interval.TimeCompletedTicks;

                if (interval.IntervalType == IntervalTypeEnum.Rest)
                {
                    restTimeSpan += interval.TimeCompletedTicks;
                }
                else
                {
                    apneaTimeSpan += interval.TimeCompletedTicks;
                }
            }

            var pbTicks = (await connection.Table<History>().Where(o => o.HistoryType == HistoryType.PersonalBest).ToListAsync()).Sum(o => o.PersonalBestTimeTicks);

            // Personal-best holds count as apnea and as total time; e.g. 2 minutes of rest
            // intervals, 1 minute of hold intervals and one 3-minute personal best give total 6,
            // rest 2 and apnea 4 minutes.
            apneaTimeSpan += pbTicks;

            totalTimeSpan += pbTicks;

            result.TotalTime = new TimeSpan(totalTimeSpan);
            result.TotalRest = new TimeSpan(restTimeSpan);
            result.TotalApnea = new TimeSpan(apneaTimeSpan);

            // Counts every table workout row, whatever its PercentCompleted.
            result.TotalWorkouts = await connection.Table<History>().Where(o => o.HistoryType == HistoryType.Table).CountAsync();

            return result;
        }

        /// <summary>
        /// The raw SQL in this class uses this name, so it only finds the right table while each
        /// class is stored in a table named after it.
        /// </summary>
        private string GetTableName<T>()
        {
            return typeof(T).Name;
        }

        public async Task<List<Notification>> GetNotifications()
        {
            var connection = GetConnection();

            var notificationTableName = GetTableName<Notification>();

            // Sorted by day first, then time within the day.
            var q = $"SELECT * FROM {notificationTableName} ORDER BY DayOfWeek, Time";

            return await connection.QueryAsync<Notification>(q);
        }

        /// <summary>
        /// Saving is idempotent per day and time: if a notification already exists for that pair
        /// its id is returned and nothing is inserted or changed, otherwise the new row is inserted
        /// and its id returned.
        /// </summary>
        public async Task<int?> SaveNotification(Notification notification)
        {
            var connection = GetConnection();
            var notificationTableName = GetTableName<Notification>();

            var q = $"SELECT * FROM {notificationTableName} WHERE DayOfWeek = ? AND Time = ?";

            var existing = await connection.QueryAsync<Notification>(q, notification.DayOfWeek, notification.Time);

            if (existing.Any())
            {
                return existing.First().Id;
            }

            await connection.InsertAsync(notification);

            return notification.Id;
        }

        /// <summary>
        /// Deleting an id that does not exist affects no rows and does not fail.
        /// </summary>
        public async Task DeleteNotification(int id)
        {
            var connection = GetConnection();

            var notificationTableName = GetTableName<Notification>();

            var q = $"DELETE FROM {notificationTableName} WHERE Id = ?";

            await connection.ExecuteAsync(q, id);
        }
    }
}

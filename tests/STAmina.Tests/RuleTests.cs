/*
 * xUnit tests for the table models and the app rules built on them. IntervalTests builds tables
 * directly and reads the intervals they lay out. RuleTests derives from AppTest and uses its
 * Database, ConfigService, Run and Alerts members, so each test goes through the app's stored data
 * and view models. Run is given command names, "Property=value" lines and "back", and
 * Alerts.Last() is read after a save to get the message it raised. The tests cover saving and
 * reloading, form validation, generated tables, deleting, reminders, plural forms and the rating
 * prompt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using I18NPortable;
using MvvmCross;
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Models;
using STAmina.Core.Services;
using STAmina.Core.ViewModels.Main;
using STAmina.Core2;
using STAmina.Core2.Models;
using STAmina.Core4.Services;
using STAmina.Core4.Services.Pluralization;
using STAmina.Core4.ViewModels;
using Xunit;
using CustomTableRound = STAmina.Core.Models.CustomTableRound;

namespace STAmina.Tests
{
    public class IntervalTests
    {
        private static TimeSpan S(int seconds) => TimeSpan.FromSeconds(seconds);

        /// <summary>
        /// Each interval becomes a letter and its seconds: U for an UnlimitedInterval, R for rest,
        /// A for anything else. A null Time adds nothing after the letter, so an unlimited interval
        /// shows as a bare "U".
        /// </summary>
        private static string Describe(BaseTable table)
            => string.Join(" ", table.GetIntervals().Select(i => (i is UnlimitedInterval ? "U" : i.IntervalType == IntervalTypeEnum.Rest ? "R" : "A") + i.Time?.TotalSeconds));

        [Fact]
        public void EachTableTypeLaysOutItsRounds()
        {
            // An O2 table keeps rest fixed at 90 and raises the hold from 60 by 15 each round: 60,
            // 75, 90.
            Assert.Equal("R90 A60 R90 A75 R90 A90", Describe(new TableO2 { Rounds = 3, BreatholdingStartTime = S(60), ApneaDelta = S(15), RestTime = S(90) }));
            // A CO2 table keeps the hold fixed at 60 and lowers rest from 120 by 20 each round:
            // 120, 100, 80.
            Assert.Equal("R120 A60 R100 A60 R80 A60", Describe(new TableCO2 { Rounds = 3, BreatholdingTime = S(60), RestStartTime = S(120), RestDelta = S(20) }));
            Assert.Equal("R120 A60 R100 A75 R80 A90", Describe(new TableMix { Rounds = 3, ApneaStartTime = S(60), ApneaDelta = S(15), RestStartTime = S(120), RestDelta = S(20) }));
            // Each Wonka round is rest, then an unlimited interval, then the hold, and here the
            // hold stays at 30 in both rounds.
            Assert.Equal("R60 U A30 R60 U A30", Describe(new TableWonka { Rounds = 2, RestTime = S(60), BreatholdingStartTime = S(30) }));

            var custom = new TableCustom
            {
                Rounds = 2,
                RoundItems = new List<CustomTableRound> { new CustomTableRound { Rest = S(45), Breatholding = S(70) }, new CustomTableRound { Rest = S(30), Breatholding = S(50) } }
            };
            Assert.Equal("R45 A70 R30 A50", Describe(custom));
            // The expected strings are 70 seconds, the first round's hold, and 30 seconds, the
            // second round's rest.
            Assert.Equal(("01:10", "00:30"), (custom.ApneaFormattedString, custom.RestFormattedString));
            // The last interval's help text gives its round over the total rounds.
            Assert.Equal("2 / 2", custom.GetIntervals().Last().RoundNumberHelpText);
        }
    }

    public class RuleTests : AppTest
    {
        /// <summary>
        /// Saves a one-round CO2 table and returns the int that later tests pass back as the table
        /// id.
        /// </summary>
        private async Task<int> SaveTable(string name = "T")
            => await Database.SaveTable(new TableCO2 { Name = name, Rounds = 1, BreatholdingTime = TimeSpan.FromSeconds(30), RestStartTime = TimeSpan.FromSeconds(30) });

        [Fact]
        public async Task EachTableTypeComesBackFromTheDatabaseWithItsIntervalsAndHistoryLabels()
        {
            var tables = new BaseTable[]
            {
                new TableO2 { BreatholdingStartTime = TimeSpan.FromSeconds(60), ApneaDelta = TimeSpan.FromSeconds(15), RestTime = TimeSpan.FromSeconds(90) },
                new TableCO2 { BreatholdingTime = TimeSpan.FromSeconds(60), RestStartTime = TimeSpan.FromSeconds(120), RestDelta = TimeSpan.FromSeconds(20) },
                new TableMix { ApneaStartTime = TimeSpan.FromSeconds(60), ApneaDelta = TimeSpan.FromSeconds(15), RestStartTime = TimeSpan.FromSeconds(120), RestDelta = TimeSpan.FromSeconds(20) },
                new TableWonka { RestTime = TimeSpan.FromSeconds(60), BreatholdingStartTime = TimeSpan.FromSeconds(30) },
                new TableCustom { RoundItems = { new CustomTableRound { Rest = TimeSpan.FromSeconds(45), Breatholding = TimeSpan.FromSeconds(70) }, new CustomTableRound { Rest = TimeSpan.FromSeconds(30), Breatholding = TimeSpan.FromSeconds(50) } } }
            };
            foreach (var table in tables)
            {
                // Using the type as the name keeps each saved table distinct.
                table.Name = table.TableType.ToString();
                table.Rounds = 2;
                await Database.SaveTable(table);
            }

            var saved = (await Database.GetTables()).ToList();
            // Later checks pair tables[i] with saved[i] by index, so GetTables must return the
            // tables in the order they were saved.
            Assert.Equal(tables.Select(o => o.TableType), saved.Select(o => o.TableType));
            for (var i = 0; i < tables.Length; i++)
            {
                var again = await Database.GetTable(saved[i].Id.Value);
                // The table loaded by id and the one from the list must both rebuild the same
                // interval types and times as the unsaved original.
                Assert.Equal(tables[i].GetIntervals().Select(o => (o.IntervalType, o.Time)), again.GetIntervals().Select(o => (o.IntervalType, o.Time)));
                Assert.Equal(tables[i].GetIntervals().Select(o => (o.IntervalType, o.Time)), saved[i].GetIntervals().Select(o => (o.IntervalType, o.Time)));
                await Database.SaveHistory(saved[i].Id.Value, DateTime.Now);
            }

            foreach (var item in (await Database.GetHistoryItems(0, 10)).Select(o => new HistoryListItemViewModel(o)))
            {
                var rest = item.Data.TableCompleted.RestFormattedString;
                // Whichever info string equals the completed table's rest text must be the one
                // whose interval type is Rest, and the other must not be.
                Assert.Equal((item.TableInfo1 == rest, item.TableInfo2 == rest), (item.TableInfo1IntervalType == IntervalTypeEnum.Rest, item.TableInfo2IntervalType == IntervalTypeEnum.Rest));
            }
        }

        [Fact]
        public async Task TheAddTableFormsRefuseIncompleteInput()
        {
            await Run("AddTableCommand");
            // TableTypes[1] opens the form whose fields are named CO2Form.
            await Run("SelectTableTypeCommand TableTypes[1]");
            // Each step fills one more field, and the next save must report the next missing or
            // invalid value, so the order of the checks matters. In the last two steps only the
            // rest delta changes, from 30 to 40 seconds, and that alone switches the error.
            var steps = new (string Line, string Error)[]
            {
                ("Rounds=3", "error_namerequired"),
                ("Name=Bad", "error_co2apnea"),
                ("CO2FormBreatholdingTime=0:01:00", "error_co2reststart"),
                ("CO2FormRestStart=0:01:00", "error_co2restdecr"),
                ("CO2FormRestDelta=0:00:30", "error_co2calculatedrest"),
                ("CO2FormRestDelta=0:00:40", "error_co2calculatedless")
            };
            foreach (var (line, error) in steps)
            {
                await Run(line);
                await Run("SaveCommand");
                Assert.Equal(error.Translate(), Alerts.Last());
            }

            // "back" returns to the type list, and TableTypes[4] opens the custom form with its
            // CustomTableRounds rows.
            await Run("back");
            await Run("SelectTableTypeCommand TableTypes[4]");
            await Run("Name=Mine");
            await Run("SaveCommand");
            // With no holds filled in, the hold error comes before the rest error.
            Assert.Equal("error_customapnea".Translate(), Alerts.Last());
            await Run("CustomTableRounds[0].Breatholding=0:00:30");
            await Run("CustomTableRounds[1].Breatholding=0:00:30");
            await Run("CustomTableRounds[2].Breatholding=0:00:30");
            await Run("SaveCommand");
            Assert.Equal("error_customrest".Translate(), Alerts.Last());
            // None of the refused saves stored a table.
            Assert.Empty(await Database.GetTables());
        }

        [Fact]
        public void TheGeneratorFollowsTheDifficulty()
        {
            var aggregate = Mvx.IoCProvider.Resolve<IAggregateService>();
            // The tuple order is O2 rounds, starting hold, hold delta and rest, then CO2 rounds,
            // hold, starting rest and rest delta, all in seconds.
            var expected = new Dictionary<Difficulty, (int, int, int, int, int, int, int, int)>
            {
                { Difficulty.Easy, (8, 70, 5, 60, 8, 70, 130, 15) },
                { Difficulty.Normal, (8, 100, 5, 60, 8, 90, 120, 15) },
                { Difficulty.Hard, (6, 110, 10, 60, 6, 105, 140, 25) }
            };
            foreach (var difficulty in expected.Keys)
            {
                var o2 = new TableO2ViewModel(aggregate, new TableO2());
                var co2 = new TableCO2ViewModel(aggregate, new TableCO2());
                // Each strategy gets three minutes and the name "day", and Adjust writes its
                // result into the view model's Data.
                GeneratorFactory.GetStrategy(typeof(TableO2ViewModel), TimeSpan.FromMinutes(3), "day", difficulty).Adjust(o2);
                GeneratorFactory.GetStrategy(typeof(TableCO2ViewModel), TimeSpan.FromMinutes(3), "day", difficulty).Adjust(co2);
                var o2Data = (TableO2)o2.Data;
                var co2Data = (TableCO2)co2.Data;
                Assert.Equal(expected[difficulty], (o2Data.Rounds, (int)o2Data.BreatholdingStartTime.TotalSeconds, (int)o2Data.ApneaDelta.TotalSeconds, (int)o2Data.RestTime.TotalSeconds,
                    co2Data.Rounds, (int)co2Data.BreatholdingTime.TotalSeconds, (int)co2Data.RestStartTime.TotalSeconds, (int)co2Data.RestDelta.TotalSeconds));
                // The generated name is the table type, " - ", then the given name.
                Assert.Equal(("O2 - day", "CO2 - day"), (o2Data.Name, co2Data.Name));
            }
        }

        [Fact]
        public async Task ATableWithHistoryIsOnlyHiddenUntilItsLastHistoryGoes()
        {
            // A table with no history is removed outright, so loading it by id afterwards throws
            // InvalidOperationException.
            var unused = await SaveTable();
            await Database.DeleteTable(unused);
            await Assert.ThrowsAsync<InvalidOperationException>(() => Database.GetTable(unused));

            var used = await SaveTable("Used");
            var history = await Database.SaveHistory(used, DateTime.Now);
            // A table that has history only drops out of GetTables, and its history still shows
            // the table's name.
            await Database.DeleteTable(used);
            Assert.Empty(await Database.GetTables());
            Assert.Equal("Used", (await Database.GetHistoryItems(0, 10)).Single().TableCompleted.Name);

            // Removing the last history item removes the hidden table for good.
            await Database.DeleteHistoryItem(history);
            await Assert.ThrowsAsync<InvalidOperationException>(() => Database.GetTable(used));
        }

        [Fact]
        public async Task AReminderForTheSameDayAndTimeIsSavedOnce()
        {
            // Saving a reminder for a day and time that is already stored returns the same id, and
            // only a new time adds a row.
            var first = await Database.SaveNotification(new Notification { DayOfWeek = 2, Time = new TimeSpan(8, 0, 0) });
            var again = await Database.SaveNotification(new Notification { DayOfWeek = 2, Time = new TimeSpan(8, 0, 0) });
            var other = await Database.SaveNotification(new Notification { DayOfWeek = 2, Time = new TimeSpan(9, 0, 0) });

            Assert.Equal(first, again);
            Assert.NotEqual(first, other);
            Assert.Equal(2, (await Database.GetNotifications()).Count);
        }

        [Fact]
        public void EachLanguagePluralizesByItsOwnRule()
        {
            // Each number goes to the locale's pluralizer with three keys. The results are
            // compared with translated keys, so Pluralize returns the translated form.
            string Forms(string locale, params int[] numbers)
                => string.Join(" ", numbers.Select(n => Pluralizator.GetPluralizator(locale).Pluralize(n, "yes", "no", "ok")));

            // In English 1 takes the first form, and 0 and 2 take the second.
            Assert.Equal(Forms("en", 0, 1, 2), string.Join(" ", "no".Translate(), "yes".Translate(), "no".Translate()));
            Assert.Equal(Forms("de", 0, 1, 2), Forms("en", 0, 1, 2));
            Assert.Equal(Forms("it", 0, 1, 2), Forms("en", 0, 1, 2));
            // In French 0 and 1 both take the first form.
            Assert.Equal(Forms("fr", 0, 1, 2), string.Join(" ", "yes".Translate(), "yes".Translate(), "no".Translate()));
            // In Russian, numbers ending in 1 but not 11 take the first form, and numbers ending
            // in 2 to 4 but not 12 to 14 take the second. All others take the third: 11, 14, 111
            // and 212 do, while 21 takes the first and 22 the second.
            Assert.Equal(Forms("ru", 1, 3, 5, 11, 14, 21, 22, 25, 111, 212), string.Join(" ", new[] { "yes", "no", "ok", "ok", "ok", "yes", "no", "ok", "ok", "ok" }.Select(o => o.Translate())));
        }

        [Fact]
        public async Task TheRatingIsAskedForAfterThreeTablesCompletedSinceItWasLastShown()
        {
            // The prompt was last shown five days ago, so every completion below comes after it.
            ConfigService.LastRateShown = DateTime.Now.AddDays(-5);
            var rating = (RatingViewModel)Mvx.IoCProvider.IoCConstruct(typeof(RatingViewModel));
            var table = await SaveTable();
            // Each completion saves a history entry for the table at the given time with one
            // 30-second apnea interval at the given percent.
            async Task Complete(int percent, DateTime when)
                => await Database.SaveHistoryInterval(await Database.SaveHistory(table, when), IntervalTypeEnum.Apnea, TimeSpan.FromSeconds(30), percent);

            await Complete(100, DateTime.Now.AddDays(-4));
            await Complete(80, DateTime.Now);
            await Complete(100, DateTime.Now);
            await Complete(100, DateTime.Now);
            // Four completions since the last prompt, one of them at 80 percent, do not yet
            // trigger the prompt.
            Assert.False(await rating.CalculateRatingDialog());

            await Complete(100, DateTime.Now);
            // One more completion at 100 percent triggers it and moves the dialog to Step1.
            Assert.True(await rating.CalculateRatingDialog());
            Assert.Equal(RatingViewModel.RatingState.Step1, rating.State);
            // An immediate second check returns false.
            Assert.False(await rating.CalculateRatingDialog());
        }
    }
}

/*
 * Tests the app's screens end to end. Each class derives from AppTest, so it starts in a fresh
 * home past the licence; FirstStartTests is the exception. Tests drive the app with the command
 * lines a console user would type, read the resulting view models, and check stored results
 * through the database service. Exercise and personal best tests run real timers, so they use
 * second-long intervals and Until instead of fixed waits where they can. Restarts call Start again
 * on the same home folder to check what persists.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using I18NPortable;
using MvvmCross;
using Plugin.DeviceInfo;
using STAmina.ConsoleHost;
using STAmina.Core.Database;
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Models;
using STAmina.Core.Services;
using STAmina.Core.ViewModels;
using STAmina.Core.ViewModels.About;
using STAmina.Core.ViewModels.AddTable;
using STAmina.Core.ViewModels.Exercise;
using STAmina.Core.ViewModels.License;
using STAmina.Core.ViewModels.Main;
using STAmina.Core.ViewModels.PersonalBest;
using STAmina.Core.ViewModels.Settings;
using STAmina.Core.ViewModels.Table;
using STAmina.Core.ViewModels.Tables;
using STAmina.Core2;
using STAmina.Core4.ViewModels;
using Xunit;

namespace STAmina.Tests
{
    public class FirstStartTests : AppTest
    {
        /// <summary>
        /// Only boots the app, leaving the licence screen on top for the test.
        /// </summary>
        public override Task InitializeAsync() => Start();

        [Fact]
        public async Task TheLicenceComesFirstAndOnceAcceptedTheAppOpensOnTheTables()
        {
            // AcceptCommand stays disabled until TermsAccepted is set, which AcceptLicence does
            // first.
            Assert.False(Top<LicenseViewModel>().AcceptCommand.CanExecute(null));

            await AcceptLicence();
            Top<TablesViewModel>();
            Assert.IsType<MainViewModel>(Host.Stack[0]);

            // A restart with the same home goes straight to the tables, so the accepted licence
            // was stored.
            await Start();
            Top<TablesViewModel>();
            Assert.IsType<MainViewModel>(Host.Stack[0]);
            Assert.Equal("tables".Translate(), Host.Menu.MenuItems[0].Title);
        }
    }

    public class TableTests : AppTest
    {
        /// <summary>
        /// Totals are the sums of the intervals. O2: rests of 2:00 and 2:00 with holds of 1:00 and
        /// 1:15 make 06:15. CO2: rests of 2:00 and 1:30 with holds of 1:00 make 05:30. The combined
        /// type adds 2:00, 1:30, 1:00 and 1:15 for 05:45. The custom rounds add up to 02:55. The
        /// fourth case's 05:00 equals 2 × (2:00 + 0:30) and carries a trailing +. The four-interval
        /// tables have five rows, the summary last.
        /// </summary>
        [Theory]
        [InlineData(0, "O2FormBreatholdingStart=0:01:00;O2FormBreatholdingDelta=0:00:15;O2FormRestTime=0:02:00", 5, "06:15")]
        [InlineData(1, "CO2FormBreatholdingTime=0:01:00;CO2FormRestStart=0:02:00;CO2FormRestDelta=0:00:30", 5, "05:30")]
        [InlineData(2, "O2FormBreatholdingStart=0:01:00;O2FormBreatholdingDelta=0:00:15;CO2FormRestStart=0:02:00;CO2FormRestDelta=0:00:30", 5, "05:45")]
        [InlineData(3, "O2FormRestTime=0:02:00;O2FormBreatholdingStart=0:00:30", 7, "05:00+")]
        [InlineData(4, "CustomTableRounds[0].Rest=0:01:00;CustomTableRounds[0].Breatholding=0:00:30;CustomTableRounds[1].Rest=0:00:45;CustomTableRounds[1].Breatholding=0:00:40", 5, "02:55")]
        public async Task AnAddedTableIsListedAndShownWithItsIntervalsAndTotal(int type, string form, int rows, string total)
        {
            // Each form string is split into separate command lines, which follow the common name
            // and two rounds.
            await AddTable(type, new[] { "Name=Morning", "Rounds=2" }.Concat(form.Split(';')).ToArray());

            var table = Top<TableViewModel>();
            Assert.Equal("Morning", table.TableDataViewModel.Data.Name);
            Assert.Equal(rows, table.Items.Count);
            Assert.True(table.Items.Last().IsSummary);
            Assert.Equal(total, table.Items.Last().SummaryFormatted);

            await Run("back");
            // The list is polled because its count is only right some time after going back.
            await Until(() => Top<TablesViewModel>().Tables.Count == 1);
            Assert.Equal("Morning", Top<TablesViewModel>().Tables.Single().Data.Name);
        }

        [Fact]
        public async Task AnUnsavedTableCanBePreviewed()
        {
            // No "menu 0" is needed here: after the licence, the tables list is already on top.
            await Run("AddTableCommand");
            await Run("SelectTableTypeCommand TableTypes[1]");
            foreach (var line in new[] { "Name=Draft", "Rounds=2", "CO2FormBreatholdingTime=0:01:00", "CO2FormRestStart=0:02:00", "CO2FormRestDelta=0:00:30" })
                await Run(line);
            await Run("PreviewCommand");

            var preview = Top<PreviewViewModel>();
            // Item 2 is the second rest: 2:00 less the 0:30 delta.
            Assert.Equal(new TimeSpan(0, 1, 30), preview.Items[2].Interval.Data.Time);
            Assert.Equal("05:30", preview.Items.Last().SummaryFormatted);
            // Previewing saves nothing, and back returns to the CO2 form it came from.
            Assert.Empty(await Database.GetTables());

            await Run("back");
            Top<AddCO2TableViewModel>();
        }

        [Fact]
        public async Task AnEditedTableShowsItsNewValues()
        {
            await AddTable(0, "Name=Steady", "Rounds=2", "O2FormBreatholdingStart=0:01:00", "O2FormBreatholdingDelta=0:00:15", "O2FormRestTime=0:02:00");
            // This view model is kept from before the edit, so the polls below require the open
            // table to refresh in place.
            var table = Top<TableViewModel>();

            await Run("EditTableCommand");
            var edit = Top<AddO2TableViewModel>();
            Assert.Equal("Steady", edit.Name);
            Assert.Equal(new TimeSpan(0, 2, 0), edit.O2FormRestTime);
            await Run("O2FormRestTime=0:01:30");
            await Run("SaveCommand");

            // With the rest at 1:30, the total is 1:30 + 1:00 + 1:30 + 1:15 = 05:15.
            await Until(() => table.Items.Last().SummaryFormatted == "05:15");
            Assert.Equal("01:30", table.TableDataViewModel.Data.RestFormattedString);
            await Until(() => Top<TablesViewModel>().Tables.Count == 1);
            Assert.Equal("01:30", Top<TablesViewModel>().Tables.Single().Data.RestFormattedString);
        }

        [Fact]
        public async Task TablesCanBeReorderedAndDeleted()
        {
            foreach (var name in new[] { "A", "B", "C" })
                await AddTable(1, $"Name={name}", "Rounds=1", "CO2FormBreatholdingTime=0:01:00", "CO2FormRestStart=0:01:00", "CO2FormRestDelta=0:00:10");

            await Run("menu 0");
            // Reordering has no command line, so the view model method is called directly. Moving
            // index 0 to 2 turns A, B, C into B, C, A.
            await Top<TablesViewModel>().OrderChanged(0, 2);
            await Run("menu 0");
            Assert.Equal(new[] { "B", "C", "A" }, Top<TablesViewModel>().Tables.Select(o => o.Data.Name));

            // After the reorder, Tables[1] is C, and the queued answer confirms its deletion.
            await Run("OpenTableCommand Tables[1]");
            Answers.Enqueue(true);
            await Run("DeleteTableCommand");
            await Until(() => Top<TablesViewModel>().Tables.Count == 2);
            Assert.Equal(new[] { "B", "A" }, Top<TablesViewModel>().Tables.Select(o => o.Data.Name));
        }
    }

    public class ExerciseTests : AppTest
    {
        private TimeSpan? _maximumApnea;
        /// <summary>
        /// MvvmCross's messenger holds subscriptions weakly by default, so the token is kept in a
        /// field to keep the handler alive for the test.
        /// </summary>
        private IDisposable _token;

        private async Task<ExerciseViewModel> StartExercise(int type, params string[] form)
        {
            await AddTable(type, new[] { "Name=Short" }.Concat(form).ToArray());
            await Run("StartExerciseCommand");
            _token = Messenger.Subscribe<ExerciseStatusChangedMessage>(m =>
            {
                // Only the message for a completed table records the longest hold.
                if (m.Data.StatusType == StatusChangedData.StatusTypeEnum.TableCompleted)
                    _maximumApnea = m.Data.MaximumApneaTime;
            });
            return Top<ExerciseViewModel>();
        }

        /// <summary>
        /// One round of a 1 s rest and a 1 s hold, so the run ends within seconds and the longest
        /// hold is 1 s.
        /// </summary>
        private Task<ExerciseViewModel> StartShortCO2() => StartExercise(1, "Rounds=1", "CO2FormBreatholdingTime=0:00:01", "CO2FormRestStart=0:00:01", "CO2FormRestDelta=0:00:01");

        [Fact]
        public async Task ACompletedExerciseIsInTheHistoryAtAHundredPercent()
        {
            var exercise = await StartShortCO2();
            Assert.NotNull(Host.ExerciseTimer);

            await Until(() => exercise.ExerciseCompleted && _maximumApnea != null);
            Assert.True(exercise.CongratulationPanelVisible);
            Assert.Equal(TimeSpan.FromSeconds(1), _maximumApnea);
            Assert.Equal(100, (await Database.GetHistoryItems(0, 10)).Single().PercentCompleted);

            // Closing the congratulation panel returns to the table.
            await Run("OkButtonCommand");
            Top<TableViewModel>();
        }

        [Theory]
        [InlineData("back")]
        [InlineData("Cancel")]
        public async Task ACancelledExerciseKeepsItsPartialPercentage(string cancel)
        {
            // The intervals are 2 s rest, 2 s hold, 1 s rest and 2 s hold, 7 s in all. Cancelling
            // as the first hold begins leaves 2 of 7 s done, about 28.6 %, which matches the 29
            // checked below.
            var exercise = await StartExercise(1, "Rounds=2", "CO2FormBreatholdingTime=0:00:02", "CO2FormRestStart=0:00:02", "CO2FormRestDelta=0:00:01");
            await Until(() => exercise.CurrentIntervalIndex == 1);

            // Both ways of leaving ask for confirmation, answered yes here.
            Answers.Enqueue(true);
            await Run(cancel);

            await Until(() => Host.Top is TableViewModel);
            Assert.Equal(29, (await Database.GetHistoryItems(0, 10)).Single().PercentCompleted);
        }

        [Fact]
        public async Task AWonkaHoldLastsUntilTheTapAndCountsWithTheHoldAfterIt()
        {
            var exercise = await StartExercise(3, "Rounds=1", "O2FormRestTime=0:00:01", "O2FormBreatholdingStart=0:00:01");
            await Until(() => exercise.CurrentIntervalIndex == 1);
            // Waits past the 1 s hold to show that the index stays on that hold until the tap.
            await Task.Delay(1500);
            Assert.Equal(1, exercise.CurrentIntervalIndex);

            await Run("TapCommand");
            await Until(() => exercise.ExerciseCompleted && _maximumApnea != null);
            // At least 1.5 s in the held interval, plus the 1 s hold after it, gives the 2.5 s
            // floor.
            Assert.True(_maximumApnea >= TimeSpan.FromSeconds(2.5));
            Assert.Equal(100, (await Database.GetHistoryItems(0, 10)).Single().PercentCompleted);
        }

        [Fact]
        public async Task ACompletedExerciseCanBeSharedAsAnImage()
        {
            var exercise = await StartShortCO2();
            await Until(() => exercise.ExerciseCompleted);

            await Run("ShareButtonCommand");

            var image = File.ReadAllBytes(Shared.Single().File.FullPath);
            // The first four bytes of the shared file must be the PNG signature.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, image.Take(4));
        }

        [Fact]
        public async Task TheRatingPromptFollowsTheThirdCompletedTable()
        {
            // The last prompt is set five days back, and two earlier histories are saved for this
            // table, so this run becomes the third completed one.
            ConfigService.LastRateShown = DateTime.Now.AddDays(-5);
            var exercise = await StartShortCO2();
            for (var i = 0; i < 2; i++)
                await Database.SaveHistoryInterval(await Database.SaveHistory(exercise.TableId, DateTime.Now), IntervalTypeEnum.Apnea, TimeSpan.FromSeconds(1), 100);

            await Until(() => exercise.ExerciseCompleted);
            await Until(() => exercise.RatingViewModel.State == RatingViewModel.RatingState.Step1);

            // After yes the interval is 15 days, and confirming moves the last-shown time far
            // ahead and hides the prompt. The No path afterwards gives 30, then 60 on confirm, and
            // composes a mail.
            await Run("RatingViewModel.YesCommand");
            Assert.Equal(15, ConfigService.DaysToShowRate);
            await Run("RatingViewModel.ConfirmCommand");
            Assert.Equal(2100, ConfigService.LastRateShown.Year);
            Assert.Equal(RatingViewModel.RatingState.Hidden, exercise.RatingViewModel.State);

            await Run("RatingViewModel.NoCommand");
            Assert.Equal(30, ConfigService.DaysToShowRate);
            await Run("RatingViewModel.ConfirmCommand");
            Assert.Equal(60, ConfigService.DaysToShowRate);
            Assert.Equal("hello@mail.example", Mails.Single().To.Single());
        }
    }

    public class PersonalBestTests : AppTest
    {
        [Fact]
        public async Task AnAttemptAfterTheWarmupBecomesThePersonalBest()
        {
            await Run("menu 1");
            var personalBest = Top<PersonalBestViewModel>();
            Assert.True(personalBest.ShowPlaceholder);
            // A 1 s rest keeps the warm-up short.
            await Run("RestBeforePersonalBest=0:00:01");

            await Run("TestMeCommand");
            var attempt = Top<PersonalBestExerciseViewModel>();
            Assert.True(attempt.IsWarmup);
            await Until(() => attempt.State == PersonalBestExerciseViewModel.StateEnum.Attempt);
            // Holding 1.2 s before the tap makes the stored best at least 1 s.
            await Task.Delay(1200);
            await Run("TapCommand");

            Assert.True(attempt.CongratulationPanelVisible);
            await Until(() => personalBest.LastAttempts.Count == 1);
            Assert.True(personalBest.PersonalBestTime >= TimeSpan.FromSeconds(1));
            Assert.Equal(personalBest.PersonalBestTime, (await Database.GetBestPersonalBest()).PersonalBestTime);

            await Run("ShareButtonCommand");
            // The shared image is written to a file with this name, which must exist.
            Assert.EndsWith("STAminaAchievement.png", Shared.Single().File.FullPath);
            Assert.True(File.Exists(Shared.Single().File.FullPath));
            await Run("OkButtonCommand");
            Top<PersonalBestViewModel>();
        }
    }

    public class GenerateTests : AppTest
    {
        [Fact]
        public async Task TablesGeneratedFromThePersonalBestAreSaved()
        {
            // A stored 3-minute best is what the generator reads.
            await Database.SaveHistory(TimeSpan.FromMinutes(3));
            await Run("menu 2");
            var generate = Top<GenerateTableViewModel>();
            Assert.Equal(TimeSpan.FromMinutes(3), generate.PersonalBestTime);

            await Run("SelectedDifficulty=" + "generate_difficultyhard".Translate());
            var o2 = (TableO2)generate.Tables[0].Data;
            // Hard difficulty from a 3:00 best gives 6 rounds, a 110 s first hold growing by 10 s,
            // and 60 s rests.
            Assert.Equal((6, 110, 10, 60), (o2.Rounds, (int)o2.BreatholdingStartTime.TotalSeconds, (int)o2.ApneaDelta.TotalSeconds, (int)o2.RestTime.TotalSeconds));

            await Run("SelectTableCommand Tables[1]");
            await Run("GenerateTablesCommand");

            var saved = Top<TablesViewModel>().Tables.Single().Data;
            // The saved table is named after its type and today's short date in the current
            // culture.
            Assert.Equal("O2 - " + DateTime.Today.ToString("d"), saved.Name);
            Assert.Equal(o2.ApneaFormattedString, saved.ApneaFormattedString);
        }
    }

    public class HistoryTests : AppTest
    {
        [Fact]
        public async Task HistoryIsGroupedByMonthLoadsMoreAndDeletesWithTheStatistics()
        {
            var database = (DatabaseService)Database;
            // 60 daily entries from the first of January fill January (31), February (28) and one
            // day of March. One more entry goes in the January a year earlier, for 61 in all.
            for (var day = 0; day < 60; day++)
                await database.SaveHistory(new History { HistoryType = HistoryType.PersonalBest, CreatedOn = new DateTime(2026, 1, 1).AddDays(day), PersonalBestTime = TimeSpan.FromMinutes(1) });
            await database.SaveHistory(new History { HistoryType = HistoryType.PersonalBest, CreatedOn = new DateTime(2025, 1, 15), PersonalBestTime = TimeSpan.FromMinutes(1) });

            // A statistics view model built outside navigation has no total yet, so the value is
            // filled only once the screen is shown.
            Assert.Null(((StatisticsViewModel)Mvx.IoCProvider.IoCConstruct(typeof(StatisticsViewModel))).TotalApnea);
            await Run("menu 4");
            var statistics = Top<StatisticsViewModel>();
            Assert.Equal(61, statistics.Data.PersonalBestAttempts);

            await Run("menu 3");
            var history = Top<HistoryViewModel>();
            // The first page holds the newest 50 entries, spanning March, February and part of
            // January, under three month headers.
            Assert.Equal(50 + 3, history.Items.Count);
            Assert.Equal("March 2026", history.Items[0].HeaderDate);
            await Run("LoadMore");
            // Loading more adds the other 11 entries and a fourth header. That header sits at 63,
            // after March's header and entry (0–1), February's header and 28 entries (2–30), and
            // January's header and 31 entries (31–62).
            Assert.Equal(61 + 4, history.Items.Count);
            Assert.Equal("January 2025", history.Items[61 + 2].HeaderDate);

            // Items[1] is the newest entry, the one in March.
            await Run("Items[1].DeleteHistoryItemCommand");
            await Until(() => statistics.Data.PersonalBestAttempts == 60);
            Assert.Equal(60, await Database.GetHistoryItemsCount());
            // The 60 remaining one-minute bests total one hour.
            Assert.Equal($"01{"statistics_h".Translate()} 00{"statistics_m".Translate()} 00{"statistics_s".Translate()}", statistics.TotalApnea);
        }
    }

    public class ReminderTests : AppTest
    {
        [Fact]
        public async Task RemindersAreAddedForTheChosenDaysListedByDayAndDeleted()
        {
            await Run("menu 5");
            var reminders = Top<NotificationsViewModel>();
            Assert.True(reminders.ShowMessage);

            await Run("AddNotificationCommand");
            await Run("SaveCommand");
            // Saving with no day chosen shows this alert.
            Assert.Equal("notifications_nodays".Translate(), Alerts.Single());

            await Run("D1=true");
            await Run("D3=true");
            await Run("Time=07:30:00");
            await Run("SaveCommand");
            Top<NotificationsViewModel>();
            // Two days give four rows: each day's header followed by its reminder.
            await Until(() => reminders.Notifications.Count == 4);
            Assert.Equal("notifications_mon".Translate(), reminders.Notifications[0].Header);
            Assert.Equal("07:30", reminders.Notifications[1].Time);
            var alarms = (AlarmNotificationService)Mvx.IoCProvider.Resolve<INotificationService>();
            // D1 and D3 are scheduled as days 1 and 3, which the headers show as Monday and
            // Wednesday.
            Assert.Equal(new[] { 1, 3 }, alarms.Scheduled.Select(o => o.DayOfWeek));

            Answers.Enqueue(true);
            // Notifications[1] is the Monday reminder. After the confirmed delete, only
            // Wednesday's header and reminder remain, and only day 3 stays scheduled.
            await Run("Notifications[1].DeleteCommand");
            await Until(() => reminders.Notifications.Count == 2);
            Assert.Equal("notifications_wed".Translate(), reminders.Notifications[0].Header);
            Assert.Equal(3, alarms.Scheduled.Single().DayOfWeek);
        }
    }

    public class SettingsTests : AppTest
    {
        [Fact]
        public async Task SettingsLastAcrossARestartAndTheLanguageRetitlesTheMenu()
        {
            await Run("menu 6");
            await Run("SelectedVoiceOption=Off");
            await Run("SelectedInterfaceLanguageOption=Deutsch");
            // The menu titles follow the interface language at once.
            Assert.Equal("Tabellen", Host.Menu.MenuItems[0].Title);
            Assert.Equal(VoiceType.Off, Top<SettingsViewModel>().SelectedVoiceOption.Value);
            // Option labels are now German, so Off is chosen later as Aus. Choosing Männlich and
            // then the French voice language leaves VoiceType.She selected.
            await Run("SelectedVoiceOption=Männlich");
            await Run("SelectedVoiceLanguageOption=Französisch");
            Assert.Equal(VoiceType.She, Top<SettingsViewModel>().SelectedVoiceOption.Value);
            foreach (var line in new[] { "SelectedVoiceOption=Aus", "SelectedVoiceLanguageOption=Russisch", "SoundEnabled=false", "Beep10SecondsEnabled=false",
                "CountdownInRest=false", "CountdownInApnea=true", "VibrationEnabled=false", "ApneaNotificationInterval=0:00:30" })
                await Run(line);

            // Restarting on the same home checks that every setting changed above was stored.
            await Start();
            await Run("menu 6");
            var settings = Top<SettingsViewModel>();
            Assert.Equal("Tabellen", Host.Menu.MenuItems[0].Title);
            Assert.Equal(("de", "ru", VoiceType.Off), (settings.SelectedInterfaceLanguageOption.Value, settings.SelectedVoiceLanguageOption.Value, settings.SelectedVoiceOption.Value));
            Assert.Equal((false, false, false, true, false), (settings.SoundEnabled, settings.Beep10SecondsEnabled, settings.CountdownInRest, settings.CountdownInApnea, settings.VibrationEnabled));
            Assert.Equal("00:30", settings.ApneaNotificationIntervalString);
        }
    }

    public class AboutTests : AppTest
    {
        [Fact]
        public async Task AboutShowsTheVersionAndWritesToTheMakers()
        {
            await Run("menu 7");
            var about = Top<AboutViewModel>();
            // The version line is the translated text formatted with the device's app version.
            Assert.Equal("about_version".Translate(CrossDevice.App.Version), about.Version);

            await Run("ContactUsCommand");
            // Contact us composes a single mail with a single recipient.
            Assert.Equal("feedback@apps.example", Mails.Single().To.Single());
        }
    }
}

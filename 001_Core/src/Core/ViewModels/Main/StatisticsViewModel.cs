/*
 * Shows aggregate totals of time, apnea and rest read from IDatabaseService.GetStatistics. Init
 * loads them once, and a history-item-deleted notification from the messenger triggers a reload.
 * The Data setter raises the three formatted total properties along with Data itself.
 */
namespace STAmina.Core.ViewModels.Main
{
    using System;
    using System.Threading.Tasks;
    using Infrastructure;
    using Infrastructure.Messages;
    using Models;
    using MvvmCross.Plugin.Messenger;
    using Services;
    using System.Collections.Generic;
    using I18NPortable;
    using global::STAmina.Core4.Services;

    public class StatisticsViewModel : RootViewModel
    {
        private IDatabaseService _dbService;
        private StatisticsData _data;
        protected override string ScreenName => "Statistics";
        /// <summary>
        /// Keeps the messenger subscription token referenced so the notification handler stays
        /// subscribed.
        /// </summary>
        private readonly List<IDisposable> _tokens = new List<IDisposable>();

        public StatisticsViewModel(
            IAggregateService aggregateService,
            IDatabaseService dbService,
            IMvxMessenger messenger
            ) : base(aggregateService)
        {
            _dbService = dbService;

            _tokens.Add(messenger.SubscribeOnMainThread<NotificationMessage>(async o => await HandleNotification(o)));
        }

        public async Task Init()
        {
            await ReloadData();
        }

        public StatisticsData Data
        {
            get => _data;
            set
            {
                _data = value;
                RaisePropertyChanged(nameof(Data));
                RaisePropertyChanged(nameof(TotalTime));
                RaisePropertyChanged(nameof(TotalApnea));
                RaisePropertyChanged(nameof(TotalRest));
            }
        }

        private async Task HandleNotification(NotificationMessage o)
        {
            if (o.Notification == StandardMessages.HistoryItemDeletedNotification)
            {
                await ReloadData();
            }
        }

        public async Task ReloadData()
        {
            var stat = await _dbService.GetStatistics();
            // Data is assigned through InvokeOnMainThread, so its property-change events are
            // raised on that thread.
            InvokeOnMainThread(() => Data = stat, true);
        }

        /// <summary>
        /// Null until the first load has set Data.
        /// </summary>
        public string TotalApnea => Data == null ? null : FormatStatTimespan(Data.TotalApnea);
        public string TotalTime => Data == null ? null : FormatStatTimespan(Data.TotalTime);
        public string TotalRest => Data == null ? null : FormatStatTimespan(Data.TotalRest);

        /// <summary>
        /// Hours come from TotalHours floored, so whole days add to the hour count instead of
        /// wrapping: 26 h 5 min 9 s gives 26, 05 and 09, each followed by its translated unit
        /// suffix.
        /// </summary>
        private static string FormatStatTimespan(System.TimeSpan value) => $"{(int)Math.Floor(value.TotalHours):D2}{"statistics_h".Translate()} {value.Minutes:D2}{"statistics_m".Translate()} {value.Seconds:D2}{"statistics_s".Translate()}";
    }
}

/*
 * Backs the personal-best screen. It keeps the best time and its date, the configured rest before
 * an attempt, and a list of recent attempts as HistoryListItemViewModel rows. Init calls
 * ReloadData, which reads the best record and the last attempts from IDatabaseService. After that,
 * messenger subscriptions held in _tokens keep it current: PersonalBestChanged adds one attempt
 * through SetNewBest, and a personal-best-deleted notification reloads everything. Each change to
 * LastAttempts re-raises ShowPersonalBest and ShowPlaceholder, so the view switches between the
 * list and the placeholder.
 */
namespace STAmina.Core.ViewModels.Main
{
    using Database.Enumerators;
    using Infrastructure;
    using Infrastructure.Messages;
    using Models;
    using MvvmCross.Commands;
    using MvvmCross.Plugin.Messenger;
    using Services;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using ViewModels.PersonalBest;
    using global::STAmina.Core4.Services;

    public class PersonalBestViewModel : RootViewModel
    {
        private readonly IDatabaseService _dbService;
        private TimeSpan _personalBestTime;
        private DateTime _personalBestDate;

        protected override string ScreenName => "Personal Best";
        public TimeSpan PersonalBestTime
        {
            get => _personalBestTime;
            set
            {
                _personalBestTime = value;
                // The formatted property has no setter of its own, so it is raised here to keep
                // the derived text in step.
                RaisePropertyChanged(nameof(PersonalBestTime));
                RaisePropertyChanged(nameof(PersonalBestTimeFormatted));
            }
        }

        public string PersonalBestTimeFormatted => PersonalBestTime.FormatForView();

        public DateTime PersonalBestDate
        {
            get => _personalBestDate;
            set
            {
                _personalBestDate = value;
                RaisePropertyChanged(nameof(PersonalBestDate));
                RaisePropertyChanged(nameof(PersonalBestDateFormatted));
            }
        }

        public string PersonalBestDateFormatted => PersonalBestDate.ToHourlyDateTime();

        public bool ShowPersonalBest => LastAttempts != null && LastAttempts.Count > 0;
        public bool ShowPlaceholder => LastAttempts == null || LastAttempts.Count == 0;

        public string RestBeforePersonalBestString => RestBeforePersonalBest.FormatForView();
        public TimeSpan RestBeforePersonalBest
        {
            // Reads and writes go straight to ConfigService, so the value outlives this view
            // model; the setter raises both the raw and string properties.
            get => ConfigService.RestBeforePersonalBest;
            set
            {
                ConfigService.RestBeforePersonalBest = value;
                RaisePropertyChanged(nameof(RestBeforePersonalBest));
                RaisePropertyChanged(nameof(RestBeforePersonalBestString));
            }
        }

        public ObservableCollection<HistoryListItemViewModel> LastAttempts { get; set; }

        public ICommand TestMeCommand { get; set; }

        /// <summary>
        /// MvvmCross messenger subscriptions stay active only while their token is referenced, so
        /// this list keeps both handlers alive for the view model's lifetime.
        /// </summary>
        private readonly List<IDisposable> _tokens = new List<IDisposable>();

        public PersonalBestViewModel(
            IAggregateService aggregateService,
            IDatabaseService dbService,
            IMvxMessenger messenger
            ) : base(aggregateService)
        {
            _dbService = dbService;

            LastAttempts = new ObservableCollection<HistoryListItemViewModel>();
             
            TestMeCommand = new MvxCommand(() => _navigationService.Navigate<PersonalBestExerciseViewModel>());

            // Both handlers run on the main thread, where they change bound properties and the
            // observable collection.
            _tokens.Add(messenger.SubscribeOnMainThread<PersonalBestChanged>(async o => await SetNewBest(o.HistoryItemId)));
            _tokens.Add(messenger.SubscribeOnMainThread<NotificationMessage>(async o => await HandleNotification(o)));

            LastAttempts.CollectionChanged += LastAttempts_CollectionChanged;
        }

        public async Task Init()
        {
            await ReloadData();
        }

        private async Task HandleNotification(NotificationMessage o)
        {
            if (o.Notification == StandardMessages.PersonalBestItemDeletedNotification)
            {
                await this.ReloadData();
            }
        }

        private void LastAttempts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(ShowPersonalBest));
            RaisePropertyChanged(nameof(ShowPlaceholder));
        }

        private async Task SetNewBest(int historyItemId)
        {
            var newBest = await _dbService.GetHistoryItemById(historyItemId);

            // Only a strictly longer time replaces the stored best; an equal time keeps the
            // earlier date.
            if(PersonalBestTime < newBest.PersonalBestTime)
            {
                PersonalBestTime = newBest.PersonalBestTime;
                PersonalBestDate = newBest.CreatedOn;
            }

            // With three or more rows, the row at index 2 is removed before the new attempt goes
            // to index 0; rows A, B, C become new, A, B.
            if(LastAttempts.Count >= 3)
            {
                LastAttempts.RemoveAt(2);
            }

            LastAttempts.Insert(0, new HistoryListItemViewModel(newBest));
        }

        public async Task ReloadData()
        {
            var pb = await _dbService.GetBestPersonalBest();

            // Reset to zero first so an empty database shows no best; PersonalBestDate keeps its
            // previous value in that case.
            PersonalBestTime = TimeSpan.Zero;
            if (pb != null)
            {
                PersonalBestTime = pb.PersonalBestTime;
                PersonalBestDate = pb.CreatedOn;
            }

            // Every Clear and Add raises CollectionChanged, which refreshes the list and
            // placeholder visibility flags.
            LastAttempts.Clear();
            var items = await _dbService.GetLastPersonalBestAttempts();
            foreach (var item in items)
            {
                this.LastAttempts.Add(new HistoryListItemViewModel(item));
            }
        }

        /// <summary>
        /// Clears only the in-memory state: nothing is removed from the database here, and
        /// PersonalBestDate keeps its value.
        /// </summary>
        public void RemovePersonalBests()
        {
            LastAttempts.Clear();
            PersonalBestTime = new TimeSpan(0, 0, 0);
        }
    }
}

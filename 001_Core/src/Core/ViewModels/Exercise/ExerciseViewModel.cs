/*
 * Drives the screen for running one breath-hold table: it loads the table's intervals, attaches
 * voice cues to them, and then reflects the timer's progress in bindable properties. Initialize
 * loads the table by the id from Prepare, adds sounds and raises StartExerciseServiceRequested.
 * Timer progress arrives only as ExerciseStatusChangedMessage on the main thread, and
 * HandleStatusChanged maps each status onto the interval, time, progress and completion
 * properties. Leaving goes through BeforeExit, which drops the messenger subscription so no more
 * updates arrive, whether the user confirms completion, cancels or the screen is killed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;
using System.Threading.Tasks;

using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MvvmCross.Plugin.Messenger;

using I18NPortable;
using Acr.UserDialogs;
using Xamarin.Essentials;

using STAmina.Core.Services;
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Infrastructure;
using STAmina.Core.Models;
using STAmina.Core.ViewModels.Main;
using STAmina.Core.ViewModels.ViewTable;
using STAmina.Core2;
using STAmina.Core2.Models;
using System.IO;
using STAmina.Core4.ViewModels;
using STAmina.Core4.Services;
using STAmina.Core4.Infrastructure.Sharing;

namespace STAmina.Core.ViewModels.Exercise
{
    public class ExerciseViewModel : RootViewModel<int>, IDisposable, IKillable
    {
        /// <summary>
        /// Captured from the TableCompleted status and passed to the result image built when
        /// sharing.
        /// </summary>
        private TimeSpan? _maxApneaTime;

        private bool _shareDialogDisplayd;
        public bool ShareDialogDisplayd
        {
            get => _shareDialogDisplayd;
            set => SetProperty(ref _shareDialogDisplayd, value);
        }


        /// <summary>
        /// The getter reads the table type, so it reports true exactly for Wonka tables; the setter
        /// only stores the field and raises a change notification.
        /// </summary>
        public bool OuterCircleDisabled
        {
            get => TableViewModel.Data.TableType == TableType.Wonka;
            set => SetProperty(ref _outerCircleDisabled, value);
        }
        private bool _outerCircleDisabled;
        public bool InnerCircleDisabled
        {
            get => _innerCircleDisabled;
            set => SetProperty(ref _innerCircleDisabled, value);
        }
        private bool _innerCircleDisabled;

        private string _actualTotalTime;
        public string ActualTotalTime
        {
            get => _actualTotalTime;
            set
            {
                SetProperty(ref _actualTotalTime, value);
            }
        }

        /// <summary>
        /// Indexes Intervals with the current index, so it needs the table loaded before it is
        /// bound.
        /// </summary>
        public string RoundsText => Intervals[CurrentIntervalIndex].RoundNumberHelpText;

        private string _leftText;
        public string LeftText
        {
            get => _leftText;
            set
            {
                SetProperty(ref _leftText, value);
            }
        }

        private IDatabaseService _dbService;
        private TimerService _timerService;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Sum in seconds of every interval that has a fixed Time; intervals without a Time add
        /// nothing.
        /// </summary>
        private double _totalTrainingTime;
        /// <summary>
        /// Seconds of timed intervals before the current one, rebuilt by RecalculateCompletedTime
        /// whenever an interval starts.
        /// </summary>
        private double _completedTime;
        public ICommand TapCommand { get; set; }

        public ExerciseType ExerciseType => ExerciseType.Table;
        public bool IsWarmup => false;


        protected override string ScreenName => "Exercise";
        public bool IsWonkaTable => TableViewModel.Data.TableType == TableType.Wonka;
        public int TableId { get; set; }
        TimeSpan InitialTime { get; set; }
        int InitialIntervalIndex { get; set; }
        public ICommand OkButtonCommand { get; set; }
        public ICommand ShareButtonCommand { get; set; }

        #region Resume work
        private int? _historyId, _lastHistoryIntervalId;

        /// <summary>
        /// Holds the starting time, interval index, completed seconds, history ids and completion
        /// flag, which match this view model's own fields of the same names.
        /// </summary>
        public class SavedState
        {
            public TimeSpan InitialTime { get; set; }
            public int InitialIntervalIndex { get; set; }
            public double CompletedTime { get; set; }
            public int? HistoryId { get; set; }
            public bool ExerciseCompleted { get; set; }
            public int? LastHistoryIntervalId { get; set; }
        }
        #endregion

        public event EventHandler<EventArgs> StartExerciseServiceRequested;
        public event EventHandler<EventArgs> BackNavigationRequested;

        private int _currentIntervalIndex;
        private IList<IInterval> _intervals;
        private IInterval _currentInterval;
        /// <summary>
        /// Views that bind CurrentIntervalType, NextIntervalTime and NextIntervalType read this
        /// value, so they are notified together with it.
        /// </summary>
        public IInterval CurrentInterval
        {
            get => _currentInterval;
            private set
            {
                _currentInterval = value;
                RaisePropertyChanged(() => CurrentInterval);
                RaisePropertyChanged(() => CurrentIntervalType);
                RaisePropertyChanged(() => NextIntervalTime);
                RaisePropertyChanged(() => NextIntervalType);
            }
        }

        /// <summary>
        /// When the current interval is the last one there is no next value; with 5 intervals and
        /// index 4, 5 &lt;= 5 holds and the translated finish text is returned.
        /// </summary>
        public string NextIntervalTime
        {
            get
            {
                if (_intervals.Count <= _currentIntervalIndex + 1)
                {
                    return "exercise_finish".Translate();
                }
                else
                {
                    return _intervals[_currentIntervalIndex + 1].ExerciseNextValue;
                }
            }
        }

        /// <summary>
        /// With no following interval this reports Rest, so the "next" indicator has a type to show
        /// after the last interval.
        /// </summary>
        public IntervalTypeEnum NextIntervalType
        {
            get
            {
                if (_intervals.Count <= _currentIntervalIndex + 1)
                {
                    return IntervalTypeEnum.Rest;
                }
                else
                {
                    return _intervals[_currentIntervalIndex + 1].IntervalType;
                }
            }
        }

        public BaseTableViewModel TableViewModel { get; set; }

        public IList<IInterval> Intervals
        {
            get => _intervals;
            set => SetProperty(ref _intervals, value);
        }

        public int CurrentIntervalIndex
        {
            get => _currentIntervalIndex;
            set => SetProperty(ref _currentIntervalIndex, value);
        }

        /// <summary>
        /// Builds a new list of wrappers on every read, so callers should keep the result rather
        /// than read it repeatedly.
        /// </summary>
        public IList<IntervalViewModel> IntervalViewModels => Intervals.Select(o => new IntervalViewModel(o)).ToList();

        int _totalProgressWidth;
        public int TotalProgressWidth
        {
            get => _totalProgressWidth;
            set => SetProperty(ref _totalProgressWidth, value);
        }

        double _totalProgressPercentage;
        /// <summary>
        /// Set from elapsed seconds divided by _totalTrainingTime, so it is a fraction, not a 0–100
        /// value: 90 s into a 300 s table gives 0.3.
        /// </summary>
        public double TotalProgressPercentage
        {
            get => _totalProgressPercentage;
            set
            {
                if (SetProperty(ref _totalProgressPercentage, value))
                {
                    RaisePropertyChanged(nameof(TotalProgressWidth));
                }
            }
        }

        bool _exerciseCompleted;
        /// <summary>
        /// The exercise and congratulation panels are exact opposites of this flag and are notified
        /// only when it actually changes.
        /// </summary>
        public bool ExerciseCompleted
        {
            get => _exerciseCompleted;
            set
            {
                if (SetProperty(ref _exerciseCompleted, value))
                {
                    RaisePropertyChanged(() => ExercisePanelVisible);
                    RaisePropertyChanged(() => CongratulationPanelVisible);
                }
            }
        }

        public bool ExercisePanelVisible => !_exerciseCompleted;
        public bool CongratulationPanelVisible => _exerciseCompleted;


        TimeSpan _currentTime;
        /// <summary>
        /// Skipping equal values avoids redundant notifications on every timer tick that repeats
        /// the same time.
        /// </summary>
        public TimeSpan CurrentTime
        {
            get => _currentTime;
            set
            {
                if (_currentTime == value)
                {
                    return;
                }
                _currentTime = value;
                RaisePropertyChanged(() => CurrentTime);
                RaisePropertyChanged(() => CurrentTimeString);
                var currentPercent = 100d;

                // The percent is scaled to 360, i.e. degrees of the circle: 30 s into a 120 s
                // interval gives 30000 * 360 / 120000 = 90; intervals without a Time stay at 100.
                // CurrentInterval must be set before this setter runs.
                if (CurrentInterval.Time.HasValue)
                {
                    currentPercent = value.TotalMilliseconds * 360d / CurrentInterval.Time.Value.TotalMilliseconds;
                }
                CurrentPercent = currentPercent;
            }
        }

        public string CurrentTimeString
        {
            get
            {
                // A countdown is shown only for timed intervals whose type has its countdown
                // option enabled; otherwise elapsed time is shown.
                if (CurrentInterval.Time.HasValue
                    && ((_showCountdownInApnea && _currentInterval.IntervalType == IntervalTypeEnum.Apnea)
                    || (_showCountdownInRest && _currentInterval.IntervalType == IntervalTypeEnum.Rest)))
                {
                    // Both times are cut to whole seconds before subtracting: a 120 s interval at
                    // 45.7 s elapsed shows 120 - 45 = 75 seconds with a leading "- ".
                    var displayTime = new TimeSpan(0, 0, (int) _currentInterval.Time.Value.TotalSeconds - (int) _currentTime.TotalSeconds);
                    return "- " + displayTime.FormatForView();
                }
                else
                {
                    return CurrentTime.FormatForView();
                }

            }
        }

        private MvxSubscriptionToken _token;
        private bool _showCountdownInRest;
        private bool _showCountdownInApnea;

        /// <summary>
        /// Before the first Updated status sets CurrentInterval, the first interval's type is used
        /// so the view has a type to show.
        /// </summary>
        public IntervalTypeEnum CurrentIntervalType => CurrentInterval == null ? Intervals[0].IntervalType : CurrentInterval.IntervalType;
        private readonly IAggregateService _aggregateService;

        private double _currentPercent;
        public double CurrentPercent
        {
            get => _currentPercent;
            set
            {
                _currentPercent = value;
                RaisePropertyChanged("CurrentPercent");
            }
        }

        public bool IsInitialized { get; set; }
        private RatingViewModel _ratingViewModel;
        public RatingViewModel RatingViewModel
        {
            get => _ratingViewModel;
            set => SetProperty(ref _ratingViewModel, value);
        }

        /// <summary>
        /// Both countdown options are read once here, so changing them mid-exercise has no effect
        /// on this screen.
        /// </summary>
        public ExerciseViewModel(IAggregateService aggregateService, IDatabaseService dbService, IMvxMessenger messenger)
            : base(aggregateService)
        {
            _aggregateService = aggregateService;
            _dbService = dbService;
            _messenger = messenger;
            RatingViewModel = new RatingViewModel(aggregateService, dbService);
            // Each status message also replaces _timerService with its sender; Cancel depends on
            // at least one message having arrived so that it has a timer to stop. The token is
            // kept so BeforeExit can unsubscribe.
            _token = _messenger.SubscribeOnMainThread<ExerciseStatusChangedMessage>(async m => { _timerService = m.Sender as TimerService; await HandleStatusChanged(m.Data); });
            IsInitialized = false;

            _showCountdownInRest = ConfigService.CountdownInRest;
            _showCountdownInApnea = ConfigService.CountdownInApnea;

            TapCommand = new MvxCommand(Tap);
            OkButtonCommand = new MvxCommand(OkButtonAction);
            ShareButtonCommand = new MvxAsyncCommand(ShareAction);
        }

        /// <summary>
        /// Only records the table id and resets the start position; the table itself is loaded
        /// later in Initialize.
        /// </summary>
        public override void Prepare(int parameter)
        {
            InitialTime = TimeSpan.Zero;
            InitialIntervalIndex = 0;
            TableId = parameter;
        }

        /// <summary>
        /// Intervals are loaded before the total is summed; for intervals of 60 s, unlimited and 90
        /// s the total is 150 s.
        /// </summary>
        public async Task LoadTable(int id)
        {
            var table = await _dbService.GetTable(id);
            Intervals = table.GetIntervals();
            TableViewModel = BaseTableViewModel.CreateViewModel(_aggregateService, table, null);
            _totalTrainingTime = Intervals.Where(o => o.Time.HasValue).Sum(o => o.Time.Value.TotalSeconds);
            _completedTime = 0;
            IsInitialized = true;
            TableId = id;
        }

        /// <summary>
        /// An id of zero or less loads nothing and never starts the timer; otherwise the order
        /// matters because InitSounds needs Intervals and the sounds must be attached before the
        /// timer service is asked to start.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();
            if (TableId > 0)
            {
                await LoadTable(TableId);
                InitSounds();
                StartExerciseServiceRequested?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Sums only timed intervals strictly before the current index: at index 2 with intervals
        /// of 60 s and 90 s before it, the result is 150 s.
        /// </summary>
        private void RecalculateCompletedTime()
        {

            _completedTime = 0;
            for (var i = 0; i < _currentIntervalIndex; i++)
            {
                if (Intervals[i].Time.HasValue)
                {
                    _completedTime += Intervals[i].Time.Value.TotalSeconds;
                }
            }
        }

        /// <summary>
        /// Appends to each interval's SoundSettings rather than replacing them, so calling it twice
        /// on the same intervals adds every cue twice. With voice off nothing is added at all.
        /// </summary>
        public void InitSounds()
        {
            if (ConfigService.Voice == VoiceType.Off)
            {
                return;
            }

            for (var i = 0; i < Intervals.Count; i++)
            {
                if (Intervals[i].IntervalType == IntervalTypeEnum.Rest)
                {
                    AddDefaultRegularRestSounds(Intervals[i]);
                }
                else
                {
                    // In Wonka tables every unlimited interval except the one at index 1 gets an
                    // inhale cue 3 s from its start, and each apnea ends with an exhale cue, or
                    // with breathe and table-completed cues if it is last.
                    if (IsWonkaTable)
                    {
                        if (i != 1 && Intervals[i] is UnlimitedInterval)
                        {
                            Intervals[i].SoundSettings.Add(new SoundSetting(3, ResourcesHelper.VInhale, SoundTypeEnum.FromStart));
                        }

                        if (i == Intervals.Count - 1)
                        {
                            Intervals[i].SoundSettings.Add(new SoundSetting(1, ResourcesHelper.VBreathe, SoundTypeEnum.FromEnd));
                            Intervals[i].SoundSettings.Add(new SoundSetting(0, ResourcesHelper.VTableCompleted, SoundTypeEnum.FromEnd));
                        }
                        else
                        {
                            Intervals[i].SoundSettings.Add(new SoundSetting(0, ResourcesHelper.VExhale, SoundTypeEnum.FromEnd));
                        }
                    }
                    else
                    {
                        // The last apnea of a regular table gets breathe at 1 s before the end,
                        // the optional 10 s beep and table-completed at the end, instead of the
                        // default apnea sounds.
                        if (i == Intervals.Count - 1)
                        {
                            Intervals[i].SoundSettings.Add(new SoundSetting(1, ResourcesHelper.VBreathe, SoundTypeEnum.FromEnd));
                            if (ConfigService.Beep10SecondsEnabled)
                            {
                                Intervals[i].SoundSettings.Add(new SoundSetting(10, ResourcesHelper.Apnea10SecNotification, SoundTypeEnum.FromEnd));
                            }
                            Intervals[i].SoundSettings.Add(new SoundSetting(0, ResourcesHelper.VTableCompleted, SoundTypeEnum.FromEnd));
                        }
                        else
                        {
                            AddDefaultRegularApneaSounds(Intervals[i]);
                        }
                        // add variable sounds
                        var intervalInSeconds = (int)ConfigService.ApneaSoundNotificationInterval.TotalSeconds;
                        if (intervalInSeconds != 0)
                        {
                            // Cues repeat every intervalInSeconds counted back from the end and
                            // stop before the interval length: 30 s steps in a 100 s apnea give
                            // cues at 30, 60 and 90 s before the end. This reads Time.Value, so
                            // every non-Wonka apnea interval needs a fixed Time.
                            for (var j = intervalInSeconds; j < Intervals[i].Time.Value.TotalSeconds; j += intervalInSeconds)
                            {
                                // The 10 s mark is skipped so it does not clash with the separate
                                // 10-second beep.
                                if (j != 10)
                                {
                                    Intervals[i].SoundSettings.Add(new SoundSetting(j, ResourcesHelper.ApneaIntervalNotification, SoundTypeEnum.FromEnd));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Spoken countdown cues measured back from the end of the rest, ending with the start cue
        /// at 0; the 20 s cue is added only for the She voice.
        /// </summary>
        private void AddDefaultRegularRestSounds(IInterval interval)
        {
            interval.SoundSettings.Add(new SoundSetting(120, ResourcesHelper.V2m, SoundTypeEnum.FromEnd));
            interval.SoundSettings.Add(new SoundSetting(60, ResourcesHelper.V1m, SoundTypeEnum.FromEnd));
            interval.SoundSettings.Add(new SoundSetting(30, ResourcesHelper.V30s, SoundTypeEnum.FromEnd));

            if (ConfigService.Voice == VoiceType.She)
            {
                interval.SoundSettings.Add(new SoundSetting(20, ResourcesHelper.V20s, SoundTypeEnum.FromEnd));
            }

            interval.SoundSettings.Add(new SoundSetting(10, ResourcesHelper.V10s, SoundTypeEnum.FromEnd));
            interval.SoundSettings.Add(new SoundSetting(5, ResourcesHelper.V5s, SoundTypeEnum.FromEnd));
            interval.SoundSettings.Add(new SoundSetting(4, ResourcesHelper.V4s, SoundTypeEnum.FromEnd));
            interval.SoundSettings.Add(new SoundSetting(3, ResourcesHelper.V3s, SoundTypeEnum.FromEnd));
            interval.SoundSettings.Add(new SoundSetting(2, ResourcesHelper.V2s, SoundTypeEnum.FromEnd));
            interval.SoundSettings.Add(new SoundSetting(1, ResourcesHelper.V1s, SoundTypeEnum.FromEnd));
            interval.SoundSettings.Add(new SoundSetting(0, ResourcesHelper.VStart, SoundTypeEnum.FromEnd));
        }

        private void AddDefaultRegularApneaSounds(IInterval interval)
        {
            interval.SoundSettings.Add(new SoundSetting(1, ResourcesHelper.VBreathe, SoundTypeEnum.FromEnd));
            if (ConfigService.Beep10SecondsEnabled)
            {
                interval.SoundSettings.Add(new SoundSetting(10, ResourcesHelper.Apnea10SecNotification, SoundTypeEnum.FromEnd));
            }
        }

        private void AddDefaultWonkaApneaSounds(IInterval interval)
        {
        }

        /// <summary>
        /// Only publishes the tap; the screen does not act on it directly.
        /// </summary>
        public void Tap()
        {
            _messenger.Publish(new TapActionMessage(this));
        }

        /// <summary>
        /// BeforeExit contains no await, so it finishes before the event is raised and the view
        /// model is closed, and no status message can reach this view model after that.
        /// </summary>
        private void OkButtonAction()
        {
            _messenger.Publish(new ExerciseCompletedByUserMessage(this));
            BeforeExit();
            BackNavigationRequested?.Invoke(this, null);
            _navigationService.Close(this);
        }

        /// <summary>
        /// The image is written to the same cache file each time, replacing the previous result,
        /// and the file path is then handed to the system share sheet.
        /// </summary>
        private async Task ShareAction()
        {
            var fileName = "STAminaResult.png";
            string localFilePath = Path.Combine(FileSystem.CacheDirectory, fileName);
            var imageBytes = ResultDrawingHelper.CreateResultImage(TableViewModel, Intervals, _maxApneaTime);
            Mvx.IoCProvider.Resolve<IAnalyticsService>().TrackEvent("Exercise", "Share");
            File.WriteAllBytes(localFilePath, imageBytes);
            await Share.RequestAsync(new ShareFileRequest
            {
                Title = "STAmina Result",
                File = new ShareFile(localFilePath)
            });
        }

        /// <summary>
        /// The null check lets Kill, Cancel and the OK button each reach this without disposing the
        /// subscription token twice.
        /// </summary>
        private async Task BeforeExit()
        {
            if (_token != null)
            {
                _token.Dispose();
                _token = null;
            }

            Dispose();
        }

        private async Task HandleStatusChanged(StatusChangedData data)
        {
            switch (data.StatusType)
            {
                // Unlimited intervals have no length, so both progress circles are disabled for
                // them; completed time is rebuilt here because the index has just changed.
                case StatusChangedData.StatusTypeEnum.IntervalStarted:
                    var isUnlimited = data.CurrentInterval is UnlimitedInterval;
                    InnerCircleDisabled = isUnlimited;
                    OuterCircleDisabled = isUnlimited;
                    CurrentIntervalIndex = data.CurrentIntervalIndex;
                    RecalculateCompletedTime();
                    await RaisePropertyChanged(() => RoundsText);
                    break;
                case StatusChangedData.StatusTypeEnum.Updated:
                    CurrentInterval = data.CurrentInterval;
                    CurrentIntervalIndex = data.CurrentIntervalIndex;
                    CurrentTime = data.CurrentTime;
                    // TotalTime comes from the timer message, while the divisor counts only timed
                    // intervals.
                    TotalProgressPercentage = data.TotalTime.TotalSeconds / _totalTrainingTime;
                    // Minutes left are the total minus completed seconds minus elapsed time in the
                    // current interval, which is ignored when the interval is unlimited: 600 - 240
                    // - 50 = 310 s becomes 5 minutes after integer division.
                    var time = (int)(_totalTrainingTime - _completedTime - (CurrentInterval is UnlimitedInterval ? 0 : data.CurrentTime.TotalSeconds)) / 60;
                    // Anything under one whole minute shows the translated "less than a minute"
                    // text instead of "0".
                    LeftText = time < 1 ? "exercise_lessmin".Translate() : string.Format("exercise_minleft".Translate(), time);
                    break;
                case StatusChangedData.StatusTypeEnum.IntervalCompleted:
                    await RaisePropertyChanged(() => RoundsText);
                    break;
                case StatusChangedData.StatusTypeEnum.TableCompleted:
                    // The completion flag is set first so the congratulation panel shows before
                    // the rating dialog is awaited; the maximum apnea time is kept for sharing.
                    ExerciseCompleted = true;
                    ActualTotalTime = data.TotalTime.FormatForView();
                    _maxApneaTime = data.MaximumApneaTime;
                    await RatingViewModel.CalculateRatingDialog();
                    Mvx.IoCProvider.Resolve<IAnalyticsService>().TrackEvent("Exercise", "Table Exercise Completed");
                    break;
            }
        }

        public void Dispose()
        {
            
        }

        public async Task Kill()
        {
            await BeforeExit();
        }

        /// <summary>
        /// Once the table is completed, back navigation is allowed without asking; otherwise the
        /// result is the user's answer to the cancel confirmation.
        /// </summary>
        public async Task<bool> OnBackPressed()
        {
            if (_exerciseCompleted)
            {
                return true;
            }
            var result = await UserDialogs.Instance.ConfirmAsync("exercise_cancel".Translate(), "", "yes".Translate(), "no".Translate());
            return result;
        }

        /// <summary>
        /// After confirmation the timer is stopped before its history is saved and then disposed,
        /// and the subscription is dropped before the screen closes, so no late status message
        /// updates a closed view model.
        /// </summary>
        public async void Cancel()
        {
            var declined = !await UserDialogs.Instance.ConfirmAsync("exercise_cancel".Translate(), "exercise_canceltitle".Translate(), "yes".Translate(), "no".Translate());
            if (declined)
            {
                return;
            }

            _timerService.Stop();
            await _timerService.SaveHistory();
            _timerService.Dispose();
            await BeforeExit();
            await _navigationService.Close(this);
        }
    }
}

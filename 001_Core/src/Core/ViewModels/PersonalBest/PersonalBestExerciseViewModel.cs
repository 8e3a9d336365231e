/*
 * Runs the personal best screen, which moves through a warmup rest, a timed breath-hold attempt
 * and a congratulation panel. A PersonalBestService drives it: Go subscribes to the service's
 * state event and starts warmup, or resumes an attempt at CurrentTime. Each event then copies the
 * service's time and state into the view model, which raises every bound property derived from
 * them. Taps are forwarded to the service, and the screen closes afterwards depending on the
 * resulting state. SaveState and ReloadState let a session be restored before Go runs. Dispose and
 * Kill detach from the service.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using I18NPortable;
using MvvmCross;
using MvvmCross.Commands;
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Infrastructure;
using STAmina.Core.Services;
using STAmina.Core4.Infrastructure.Sharing;
using STAmina.Core4.Services;
using Xamarin.Essentials;

namespace STAmina.Core.ViewModels.PersonalBest
{
    public class PersonalBestExerciseViewModel :
        RootViewModel,
        IDisposable,
        IKillable
    {

        /// <summary>
        /// This value and the rest time are read once from configuration at construction, so later
        /// settings changes do not affect a running screen.
        /// </summary>
        private bool _showCountdownInRest;
        private TimeSpan _restTime;
        private PersonalBestService _service;
        private StateEnum _state;
        private TimeSpan _currentTime;

        public ExerciseType ExerciseType => ExerciseType.PersonalBest;
        
        protected override string ScreenName => "Personal Best Exercise";

        public double TotalProgressPercentage => 0;

        public IntervalTypeEnum CurrentIntervalType => IntervalType;

        public event EventHandler AttemptCompleted;

        public StateEnum State
        {
            get => _state;
            // Every assignment raises changes for all state-derived properties, even when the
            // value is unchanged.
            private set
            {
                _state = value;
                RaisePropertyChanged(() => PersonalBestPanelVisible);
                RaisePropertyChanged(() => CongratulationPanelVisible);
                RaisePropertyChanged(() => IsWarmup);
                RaisePropertyChanged(() => TapActionText);
                RaisePropertyChanged(() => IntervalType);
                RaisePropertyChanged(() => CurrentIntervalType);
                RaisePropertyChanged(() => HideInstructions);
            }
        }

        public ICommand TapCommand { get; set; }
        public ICommand OkButtonCommand { get; set; }
        public ICommand ShareButtonCommand { get; set; }

        public bool HideInstructions => !IsWarmup;
        
        public bool IsWarmup => State == StateEnum.Warmup;

        public bool PersonalBestPanelVisible => State == StateEnum.Warmup || State == StateEnum.Attempt;

        public bool CongratulationPanelVisible => State == StateEnum.Congratulation;
        
        /// <summary>
        /// Warmup counts as rest; Attempt and Congratulation both count as apnea.
        /// </summary>
        public IntervalTypeEnum IntervalType =>
            State == StateEnum.Warmup ?
                IntervalTypeEnum.Rest :
                IntervalTypeEnum.Apnea;

        public TimeSpan CurrentTime
        {
            get => _currentTime;
            set
            {
                if (_currentTime != value)
                {
                    _currentTime = value;
                    RaisePropertyChanged(() => CurrentTime);
                    RaisePropertyChanged(() => CurrentPercent);
                    RaisePropertyChanged(() => CurrentTimeString);
                }
            }
        }

        public string CurrentTimeString
        {
            get
            {
                if (IsWarmup && _showCountdownInRest)
                {
                    // With a rest of 120 s and 45 s elapsed, this shows "- " followed by 75 s.
                    // Both values are truncated to whole seconds before subtracting.
                    var countdown = new TimeSpan(0, 0, (int)_restTime.TotalSeconds - (int)_currentTime.TotalSeconds);
                    return "- " + countdown.FormatForView();
                }
                return CurrentTime.FormatForView();
            }
        }

        /// <summary>
        /// Read straight from the service, so it is valid only after Go has set _service.
        /// </summary>
        public double CurrentPercent => _service.CurrentPercent;

        public string TapActionText => State == StateEnum.Warmup ? "pbattempt_tapcancel".Translate() : "pbattempt_tapfinish".Translate();

        public PersonalBestExerciseViewModel(IAggregateService aggregateService) : base(aggregateService)
        {
            TapCommand = new MvxAsyncCommand(TapAction);
            OkButtonCommand = new MvxCommand(OkButtonAction);
            ShareButtonCommand = new MvxAsyncCommand(ShareButtonAction);
            _showCountdownInRest = ConfigService.CountdownInRest;
            _restTime = ConfigService.RestBeforePersonalBest;
            // State and CurrentTime raise their notifications here before any service exists.
            // ReloadState can overwrite both before Start.
            State = StateEnum.Warmup;
            CurrentTime = TimeSpan.Zero;
            _analyticsService.TrackEvent("Personal Best", "Personal Best Started");
        }

        /// <summary>
        /// Restores the phase and elapsed time so that Go resumes an attempt at that time instead
        /// of starting warmup. It must run before Go.
        /// </summary>
        public void ReloadState(SavedState savedState)
        {
            State = savedState.State;
            CurrentTime = savedState.InitialTime;
        }

        private void HandleServiceStateChanged(object sender, EventArgs<PersonalBestServiceEventArgs> e)
        {
            CurrentTime = e.Data.CurrentTime;
            State = e.Data.CurrentState;
        }

        public SavedState SaveState()
        {
            // The time comes from the service rather than CurrentTime, so a service must already
            // be attached.
            var savedState = new SavedState
            {
                State = State,
                InitialTime = _service.InitialTimeForSavingState
            };
            return savedState;
        }

        public override void Start()
        {
            base.Start();
            // Each start creates a fresh service.
            Go(new PersonalBestService());
        }

        public void Go(PersonalBestService service)
        {
            _service = service;
            // The handler is attached before the service starts, so state changes raised while it
            // starts reach the view model.
            _service.ServiceStateChanged += HandleServiceStateChanged;
            // In Congratulation neither branch runs, so the service is attached but not started.
            if (State == StateEnum.Warmup)
            {
                service.StartWarmup();
            }
            else if (State == StateEnum.Attempt)
            {
                service.StartAttempt(CurrentTime);
            }
        }

        public async Task TapAction()
        {
            await TapAction(false);
        }

        public async Task TapAction(bool fromBack)
        {
            // AttemptCompleted fires before the service handles the tap, for every tap outside
            // warmup.
            if (State != StateEnum.Warmup)
            {
                AttemptCompleted?.Invoke(this, null);
            }

            // Captured because the service's tap can change State through the state event.
            var previousState = State;

            await _service.TapAction();

            // Closes when the state after the tap is Warmup, which is the cancel case, or when the
            // back action arrives on the congratulation panel.
            if (State == StateEnum.Warmup || (previousState == StateEnum.Congratulation && fromBack))
            {
                await _navigationService.Close(this);
            }
        }

        private async Task ShareButtonAction()
        {
            var fileName = "STAminaAchievement.png";
            // The image goes to a fixed file name in the cache directory, is overwritten on each
            // share, and is then handed to the system share sheet.
            var localFilePath = Path.Combine(FileSystem.CacheDirectory, fileName);
            // The image carries the same text as the timer display.
            var imageData = ResultDrawingHelper.CreatePersonalBestResult(CurrentTimeString);
            File.WriteAllBytes(localFilePath, imageData);
            await Share.RequestAsync(new ShareFileRequest
            {
                Title = "STAmina Achievement",
                File = new ShareFile(localFilePath)
            });
        }

        private void OkButtonAction()
        {
            _analyticsService.TrackEvent("Personal Best", "Personal Best Set");
            _navigationService.Close(this);
        }

        public void Dispose()
        {
            // Requires Go to have run, since it uses _service.
            _service.ServiceStateChanged -= HandleServiceStateChanged;
            _service.Dispose();
        }

        public async Task Kill()
        {
            // IKillable hook that only disposes and awaits nothing.
            Dispose();
        }

        

        public enum StateEnum
        {
            Warmup,
            Attempt,
            Congratulation
        }

        public class SavedState
        {
            public StateEnum State { get; set; }

            public TimeSpan InitialTime { get; set; }
        }
    }
}

/*
 * Times a personal-best breath-hold attempt, which can be preceded by a rest countdown. The rest
 * phase runs through a TimerService built from one rest interval with voice cues. Its progress
 * comes back as ExerciseStatusChangedMessage messages, which update CurrentTime and start the
 * attempt once the table completes. The attempt phase uses its own periodic timer and measures
 * elapsed time from a backdated start. TapAction ends whichever phase is running, and ending an
 * attempt saves the time and publishes PersonalBestChanged. Every assignment to CurrentTime or
 * State raises ServiceStateChanged with a snapshot of both.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Plugin.Messenger;

using STAmina.Core.Database.Enumerators;
using STAmina.Core.Infrastructure;
using STAmina.Core.Infrastructure.Messages;
using STAmina.Core.Models;
using STAmina.Core.Services;
using STAmina.Core.ViewModels.PersonalBest;
using STAmina.Core2;
using STAmina.Core3.Services;

namespace STAmina.Core
{
    public class PersonalBestService : IDisposable
    {        
        private Infrastructure.Timer _timer;
        private TimerService _timerService;
        /// <summary>
        /// Set by TapAction. Once it is true, timer ticks no longer change CurrentTime, so the
        /// value saved is the one at the moment of the tap.
        /// </summary>
        private bool _finished;
        /// <summary>
        /// The moment the attempt counts from, moved back by the initial time given to
        /// StartAttempt.
        /// </summary>
        private DateTime _startTime;
        private TimeSpan _restTime;
        private TimeSpan _currentTime;
        private ISimpleSound _completedEffect;
        private PersonalBestExerciseViewModel.StateEnum _state;
        private IDatabaseService _dbService;
        private IVibrate _vibrateService;
        private IMvxMessenger _messenger;
        private MvxSubscriptionToken _token;

        public TimeSpan CurrentTime
        {
            get => _currentTime;
            set
            {
                _currentTime = value;
                // The event fires on every assignment, even of an equal value, so listeners see
                // each timer update.
                FireStateChanged();
            }
        }

        public event EventHandler<EventArgs<PersonalBestServiceEventArgs>> ServiceStateChanged;

        public PersonalBestExerciseViewModel.StateEnum State
        {
            get => _state;
            set
            {
                _state = value;
                FireStateChanged();
            }
        }

        /// <summary>
        /// Progress in degrees of a circle. During warmup it is CurrentTime as a share of the rest
        /// time: 30 s of a 120 s rest gives 30000 * 360 / 120000 = 90. In every other state it is a
        /// full 360. A zero rest time gives infinity or NaN rather than an exception, because the
        /// division is done on doubles.
        /// </summary>
        public double CurrentPercent
        {
            get
            {
                if (State == PersonalBestExerciseViewModel.StateEnum.Warmup)
                {
                    return CurrentTime.TotalMilliseconds * 360 / _restTime.TotalMilliseconds;
                }

                return 360;
            }
        }

        /// <summary>
        /// The time to persist for the current phase: the service's own CurrentTime outside warmup,
        /// and the timer service's time during warmup.
        /// </summary>
        public TimeSpan InitialTimeForSavingState
        {
            get
            {
                if (State != PersonalBestExerciseViewModel.StateEnum.Warmup)
                {                  
                    return CurrentTime;
                }
                
                return _timerService.CurrentTime;                
            }
        }

        public PersonalBestService()
        {
            _dbService = Mvx.IoCProvider.Resolve<IDatabaseService>();
            _vibrateService = Mvx.IoCProvider.Resolve<IVibrate>();
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();

            _restTime = ConfigService.RestBeforePersonalBest;
            var soundService = Mvx.IoCProvider.Resolve<ISimpleSoundService>();
            _completedEffect = soundService.OpenSound(ResourcesHelper.VTableCompleted);

            // One rest interval of the configured length, not marked as warmup, makes up the whole
            // countdown.
            var intervals = new List<IInterval>()
            {
                new RegularInterval()
                {
                    IntervalType = IntervalTypeEnum.Rest, IsWarmup = false, Time = _restTime
                }
            };

            // Voice cues are all marked FromEnd and added in descending order: 120, 60, 30, the
            // optional 20, 10, 5 down to 1, and 0 with the start sound.
            intervals[0].SoundSettings.Add(new SoundSetting(120, ResourcesHelper.V2m, SoundTypeEnum.FromEnd));
            intervals[0].SoundSettings.Add(new SoundSetting(60, ResourcesHelper.V1m, SoundTypeEnum.FromEnd));
            intervals[0].SoundSettings.Add(new SoundSetting(30, ResourcesHelper.V30s, SoundTypeEnum.FromEnd));

            // The 20 cue is included only when the voice setting is She.
            if (ConfigService.Voice == VoiceType.She)
            {
                intervals[0].SoundSettings.Add(new SoundSetting(20, ResourcesHelper.V20s, SoundTypeEnum.FromEnd));
            }

            intervals[0].SoundSettings.Add(new SoundSetting(10, ResourcesHelper.V10s, SoundTypeEnum.FromEnd));
            intervals[0].SoundSettings.Add(new SoundSetting(5, ResourcesHelper.V5s, SoundTypeEnum.FromEnd));
            intervals[0].SoundSettings.Add(new SoundSetting(4, ResourcesHelper.V4s, SoundTypeEnum.FromEnd));
            intervals[0].SoundSettings.Add(new SoundSetting(3, ResourcesHelper.V3s, SoundTypeEnum.FromEnd));
            intervals[0].SoundSettings.Add(new SoundSetting(2, ResourcesHelper.V2s, SoundTypeEnum.FromEnd));
            intervals[0].SoundSettings.Add(new SoundSetting(1, ResourcesHelper.V1s, SoundTypeEnum.FromEnd));
            intervals[0].SoundSettings.Add(new SoundSetting(0, ResourcesHelper.VStart, SoundTypeEnum.FromEnd));

            // CurrentTime is still TimeSpan.Zero when passed here, because nothing has set it yet.
            _timerService = new TimerService(-1, intervals, CurrentTime, 0, false);

            // The token is kept so Dispose can end the subscription. Each message of this type is
            // routed to the status handler.
            _token = _messenger.Subscribe<ExerciseStatusChangedMessage>(m => { _timerService_StatusChanged(m.Data); });
        }
        
        /// <summary>
        /// Sends a snapshot of time and state, so handlers don't need to read the properties back.
        /// </summary>
        private void FireStateChanged()
        {
            ServiceStateChanged?.Invoke(this,
                new EventArgs<PersonalBestServiceEventArgs>(new PersonalBestServiceEventArgs()
                {
                    CurrentTime = CurrentTime, CurrentState = State
                }));
        }

        public void StartWarmup()
        {
            _timerService.Start();
        }

        /// <summary>
        /// An initialTime of 5 s backdates the start by 5 s, so the first tick reports about 5 s
        /// and timing continues from that value.
        /// </summary>
        public void StartAttempt(TimeSpan initialTime)
        {
            // Ticks from this timer drive TimerCallback until TapAction disposes it.
            _timer = new Infrastructure.Timer(TimerCallback, null, 0, 20);
            _startTime = DateTime.Now.Subtract(initialTime);
            // Setting the state fires ServiceStateChanged, which tells listeners the attempt has
            // begun.
            State = PersonalBestExerciseViewModel.StateEnum.Attempt;            
        }
        
        private void TimerCallback(object state)
        {
            if (_finished) return;
            
            var f = DateTime.Now.Subtract(_startTime);
            // Rebuilding the span from its components keeps whole milliseconds only, so 1.2345678
            // s becomes 1.234 s.
            CurrentTime = new TimeSpan(f.Days, f.Hours, f.Minutes, f.Seconds, f.Milliseconds);
        }

        public async Task TapAction()
        {
            // Set before anything else, so ticks that arrive during the awaited save cannot move
            // the time.
            _finished = true;

            if (State == PersonalBestExerciseViewModel.StateEnum.Attempt || State == PersonalBestExerciseViewModel.StateEnum.Warmup)
            {
                // 0.05 s converts to 50 ms of vibration, given only in the two timing states.
                _vibrateService.Shake(TimeSpan.FromSeconds(0.05).TotalMilliseconds);
            }

            if (State == PersonalBestExerciseViewModel.StateEnum.Attempt)
            {
                // The state switches before the timer is disposed and the save is awaited, so
                // listeners can show the result at once.
                State = PersonalBestExerciseViewModel.StateEnum.Congratulation;

                _timer.Dispose();

                // The saved record id is sent with PersonalBestChanged to its subscribers, such as
                // the dashboard.
                var recordId = await _dbService.SaveHistory(CurrentTime);
                _messenger.Publish(new PersonalBestChanged(this, recordId));

                if (ConfigService.Voice != VoiceType.Off)
                {
                    _completedEffect.Play();
                }
            }
            else if (State == PersonalBestExerciseViewModel.StateEnum.Warmup)
            {
                // Stopping the rest countdown leaves the state unchanged. In other states the tap
                // only sets the finished flag.
                _timerService.Stop();
            }
        }

        private void _timerService_StatusChanged(StatusChangedData data)
        {
            // Updated mirrors the countdown time. TableCompleted means the rest has run out, so
            // the attempt starts from zero. Other status types are ignored.
            switch (data.StatusType)
            {
                case StatusChangedData.StatusTypeEnum.Updated:
                    CurrentTime = data.CurrentTime;
                    break;
                case StatusChangedData.StatusTypeEnum.TableCompleted:
                    StartAttempt(TimeSpan.Zero);                    
                    break;                
            }
        }

        /// <summary>
        /// _timer is null if no attempt was started. The token is set to null so a second call
        /// skips it.
        /// </summary>
        public void Dispose()
        {            
            _completedEffect.Dispose();
            _timerService.Dispose();
            _timer?.Dispose();
            if (_token != null)
            {
                _token.Dispose();
                _token = null;
            }
        }
    }
}

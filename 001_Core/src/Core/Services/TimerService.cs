/*
 * Runs a breath-hold table in real time. A timer callback polls the clock and works out the whole
 * seconds left in the current interval; once per changed second it plays configured sounds,
 * vibrates near the interval's end and publishes status messages through the MvvmCross messenger.
 * An interval advances when its time runs out or, for an UnlimitedInterval, when a
 * TapActionMessage arrives. Callers construct the service, call Start and later Dispose, which
 * restores the screen lock that Start disabled. When the last interval ends, the completed
 * intervals are saved as history and the longest apnea is reported with TableCompleted.
 */
using I18NPortable;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using STAmina.Core.Database;
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Infrastructure;
using STAmina.Core.Infrastructure.Messages;
using STAmina.Core.Models;
using STAmina.Core2;
using STAmina.Core2.Models;
using STAmina.Core3.Services;
using STAmina.Core4.Infrastructure.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PlatformTimer = STAmina.Core.Infrastructure.Timer;

namespace STAmina.Core.Services
{
    public class TimerService : IDisposable
    {
        /// <summary>
        /// _startTime is the start of the current interval and moves forward as each interval ends;
        /// _absoluteStartTime stays at the table start and is saved with the history.
        /// </summary>
        private DateTime _startTime;
        
        private DateTime _absoluteStartTime;

        /// <summary>
        /// Serialises timer ticks, tap-driven interval ends and Dispose, which all read or change
        /// the interval index and the start time.
        /// </summary>
        private readonly object _locker = new object();
        
        private PlatformTimer _timer;
        
        private readonly IList<IInterval> _intervals;
        
        private int _currentIntervalIndex;
        
        private readonly TimeSpan _initialTime;
        
        private readonly IMvxMessenger _messenger;
        
        private MvxSubscriptionToken _token;

        private readonly bool _isWonkaTable;
        
        /// <summary>
        /// Sum in seconds of every interval that has a Time, so unlimited intervals add nothing; it
        /// is the divisor for the non-Wonka completion percentage.
        /// </summary>
        private readonly double _totalTrainingTime;

        private Dictionary<string, ISimpleSound> _sounds;

        private readonly int _tableId;

        private bool _historySaved;

        private readonly IVibrate _vibrateService;

        /// <summary>
        /// One entry per finished interval, in order, holding the planned time or, for an unlimited
        /// interval, the elapsed time.
        /// </summary>
        private List<HistoryInterval> _intervalsCompleted = new List<HistoryInterval>();
        
        /// <summary>
        /// _tillEnd from the previous tick. Starting at -1 makes the first tick count as a new
        /// second, and comparing against it limits sounds, vibration and interval ends to once per
        /// second.
        /// </summary>
        private int _lastSecond = -1;
        
        private int _tillEnd = -1;
        
        /// <summary>
        /// Set when the table completes or on Dispose; any later tick returns at once.
        /// </summary>
        private bool _finished;

        public IInterval CurrentInterval
        {
            // Valid only while _currentIntervalIndex is inside _intervals, so the initial index
            // must be in range.
            get { return _intervals[_currentIntervalIndex]; }
        }

        public TimeSpan CurrentTime
        {
            get
            {
                // Elapsed time in the current interval, rebuilt from its components, which drops
                // ticks below a millisecond.
                var d = DateTime.Now.Subtract(_startTime);
                return new TimeSpan(d.Days, d.Hours, d.Minutes, d.Seconds, d.Milliseconds);
            }
        }

        public TimeSpan TotalTime
        {
            get
            {
                var d = DateTime.Now.Subtract(_absoluteStartTime);
                return new TimeSpan(d.Days, d.Hours, d.Minutes, d.Seconds, d.Milliseconds);
            }
        }

        public TimerService(int tableId, IList<IInterval> intervals, TimeSpan initialTime, int initialIntervalIndex, bool isWonkaTable)
        {
            _tableId = tableId;
            _intervals = intervals;
            _initialTime = initialTime;
            _isWonkaTable = isWonkaTable;
            _currentIntervalIndex = initialIntervalIndex;

            _totalTrainingTime = intervals.Where(o => o.Time.HasValue).Sum(o => o.Time.Value.TotalSeconds);

            _vibrateService = Mvx.IoCProvider.Resolve<IVibrate>();

            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            // A tap ends only an UnlimitedInterval; taps during timed intervals do nothing.
            _token = _messenger.Subscribe<TapActionMessage>(async obj =>
            {
                if (CurrentInterval is UnlimitedInterval)
                {
                    Task intervalEnded;
                    // IntervalEnded is started inside the lock but awaited outside it, because C#
                    // forbids await inside a lock block; only the part before its first await runs
                    // under the lock.
                    lock (_locker)
                    {
                        intervalEnded = IntervalEnded();
                    }
                    await intervalEnded;
                    _vibrateService.Shake(TimeSpan.FromSeconds(0.4).TotalMilliseconds);
                    PlaySound(ResourcesHelper.ApneaIntervalNotification);
                }
            });

            InitSounds();
        }

        public void Start()
        {
            // Backdating by initialTime makes CurrentTime start at initialTime, so 15 seconds
            // resumes 15 seconds into the interval.
            _startTime = DateTime.Now.Subtract(_initialTime);
            _absoluteStartTime = _startTime;
            // Paired with EnableScreenLock in Dispose.
            Mvx.IoCProvider.Resolve<IScreenLockManager>().DisableScreenLock();

            Mvx.IoCProvider.Resolve<IAnalyticsService>().TrackEvent("Exercise", "Table Exercise Started");

            // Published before the timer exists, so listeners see the first interval before any
            // Updated message.
            IntervalStarted();

            // The callback starts at once (due 0) and repeats with period 20, many times per
            // second, so second boundaries are caught promptly.
            _timer = new PlatformTimer(TimerCallback, null, 0, 20);
        }

        private void TimerCallback(object state)
        {
            lock (_locker)
            {
                if (_finished) return;

                if (CurrentInterval.Time.HasValue)
                {
                    // Whole seconds left: a 60-second interval with 12.7 seconds elapsed gives 60
                    // - 12 = 48.
                    _tillEnd = (int)CurrentInterval.Time.Value.TotalSeconds - (int)CurrentTime.TotalSeconds;
                }
                else
                {
                    // Unlimited intervals count down from int.MaxValue, so they never reach zero
                    // here and end only on a tap.
                    _tillEnd = int.MaxValue - (int)CurrentTime.TotalSeconds;
                }

                if (_tillEnd != _lastSecond)
                {
                    // For timed intervals, cues are skipped while _tillEnd equals the duration's
                    // Floor(), the tick before a whole second has elapsed; unlimited intervals
                    // always check.
                    if (!CurrentInterval.Time.HasValue || _tillEnd != CurrentInterval.Time.Value.TotalSeconds.Floor())
                    {
                        // FromEnd cues match the seconds left; FromStart cues below match the
                        // whole seconds elapsed.
                        foreach (var soundSetting in CurrentInterval.SoundSettings.Where(s => s.SecondsTillEnd == _tillEnd && s.SoundType == SoundTypeEnum.FromEnd))
                        {
                            PlaySound(soundSetting.Path);
                        }
                        foreach (var soundSetting in CurrentInterval.SoundSettings.Where(s => s.SecondsTillEnd == (int)CurrentTime.TotalSeconds && s.SoundType == SoundTypeEnum.FromStart))
                        {
                            PlaySound(soundSetting.Path);
                        }                        
                    }                    

                    if (ConfigService.VibrationEnabled)
                    {
                        // A rest gives warnings at 10, 5 and 1 seconds left; other intervals give
                        // one long buzz with one second left.
                        if (CurrentInterval.IntervalType == IntervalTypeEnum.Rest)
                        {
                            if (_tillEnd == 10)
                            {
                                // The double buzz runs on a pool task, so its 0.55-second pause
                                // does not hold up this callback while it holds the lock.
                                Task.Run(() =>
                                {
                                    _vibrateService.Shake(TimeSpan.FromSeconds(0.4).TotalMilliseconds);
                                    Task.Delay((int)TimeSpan.FromSeconds(0.55).TotalMilliseconds).Wait();
                                    _vibrateService.Shake(TimeSpan.FromSeconds(0.4).TotalMilliseconds);
                                });
                            }
                            else if (_tillEnd == 5)
                            {
                                _vibrateService.Shake(TimeSpan.FromSeconds(0.4).TotalMilliseconds);
                            }
                            else if (_tillEnd == 1)
                            {
                                _vibrateService.Shake(TimeSpan.FromSeconds(0.8).TotalMilliseconds);
                            }
                        }
                        else
                        {
                            if (_tillEnd == 1)
                            {
                                _vibrateService.Shake(TimeSpan.FromSeconds(0.8).TotalMilliseconds);
                            }
                        }
                    }
                }

                // Ends the interval once per boundary. Wait blocks this tick under the lock until
                // the switch completes, and after the last interval until the history save
                // completes as well.
                if (_tillEnd <= 0 && _tillEnd != _lastSecond)
                {
                    IntervalEnded().Wait();
                }
                else
                {
                    FireStatusChanged(new StatusChangedData(CurrentInterval, TotalTime, CurrentTime, StatusChangedData.StatusTypeEnum.Updated, _currentIntervalIndex));
                }
                // Stored after the end check, so the next interval's first tick, with its larger
                // _tillEnd, counts as a new second.
                _lastSecond = _tillEnd;                
            }
        }

        /// <summary>
        /// Clean drops only the tap subscription and Stop only the timer; Dispose does both and
        /// also restores the screen lock and frees the sounds.
        /// </summary>
        public void Clean()
        {
            _token?.Dispose();
        }

        public void Stop()
        {
            _timer?.Dispose();
        }

        private void IntervalStarted()
        {
            FireStatusChanged(new StatusChangedData(CurrentInterval, TotalTime, CurrentTime, StatusChangedData.StatusTypeEnum.IntervalStarted, _currentIntervalIndex));
        }

        private async Task IntervalEnded()
        {
            if (_currentIntervalIndex < _intervals.Count - 1)
	        {
                FireStatusChanged(
                    new StatusChangedData(CurrentInterval, TotalTime, CurrentTime,
                        StatusChangedData.StatusTypeEnum.IntervalCompleted, _currentIntervalIndex));
                _intervalsCompleted.Add(new HistoryInterval()
                {
                    IntervalType = CurrentInterval.IntervalType,
                    TimeCompleted = CurrentInterval.Time ?? CurrentTime
                });
                // Advancing by the planned time carries tick lateness into the next interval: a
                // 60-second interval ended at 60.02 seconds starts the next at 0.02. For an
                // unlimited interval the elapsed time is added instead, so the next interval
                // starts near zero.
                _startTime += CurrentInterval.Time ?? CurrentTime;

                // Incremented after the completion message, so that message still carries the
                // finished interval and its index.
                _currentIntervalIndex++;

                FireStatusChanged(
                    new StatusChangedData(CurrentInterval, TotalTime, CurrentTime,
                        StatusChangedData.StatusTypeEnum.IntervalStarted, _currentIntervalIndex));
            }
            else
            {
	            // Set first, so any tick still arriving returns without acting.
	            _finished = true;

                // Table completed
                _timer.Dispose();

                _token?.Dispose();
		        _token = null;
                _intervalsCompleted.Add(new HistoryInterval()
	            {
	                IntervalType = CurrentInterval.IntervalType,
	                TimeCompleted = CurrentInterval.Time ?? CurrentTime
	            });

                // Saving completes before either final message is published.
                await SaveHistory();
                
                TimeSpan maxApneaTime;                
                if (_isWonkaTable)
                {
                    // For Wonka tables, apnea times in completion order are grouped by
                    // Partition(2), each group is summed, and the largest sum is taken; holds of
                    // 30, 40, 50 and 20 seconds give sums of 70 and 70, so 70.
                    maxApneaTime = _intervalsCompleted.Where(o => o.IntervalType == IntervalTypeEnum.Apnea).Select(o => o.TimeCompleted).Partition(2).Select(o => o.Aggregate((total, item) => total + item)).Max();
                }
                else if (_intervalsCompleted.Any(o => o.IntervalType == IntervalTypeEnum.Apnea))
                {
                    maxApneaTime = _intervalsCompleted.Where(o => o.IntervalType == IntervalTypeEnum.Apnea).Max(o => o.TimeCompleted);
                }
                else
                {
                    // TimeSpan.MinValue stands for no completed apnea.
                    maxApneaTime = TimeSpan.MinValue;
                }

                // The last interval gets its IntervalCompleted message first, then TableCompleted
                // carries the longest hold.
                FireStatusChanged(new StatusChangedData(CurrentInterval, TotalTime, CurrentTime,
                    StatusChangedData.StatusTypeEnum.IntervalCompleted, _currentIntervalIndex));

                FireStatusChanged(new StatusChangedData(CurrentInterval, TotalTime, CurrentTime, StatusChangedData.StatusTypeEnum.TableCompleted, _currentIntervalIndex)
                {
                    MaximumApneaTime = maxApneaTime
                });



            }
        }

        public async Task SaveHistory()
        {            
            // Nothing is saved once a save has succeeded, when tableId is -1, or when no interval
            // was completed.
            if (_historySaved || _tableId == -1 || _intervalsCompleted.Count == 0)
            {
                return;
            }
            var dbService = Mvx.IoCProvider.Resolve<IDatabaseService>();

            // The record gets the table start, including any backdating from initialTime.
            var historyId = await dbService.SaveHistory(_tableId, _absoluteStartTime);
            var totalTimeCompleted = _intervalsCompleted.Sum(o => o.TimeCompleted.TotalSeconds);
            var percent = 0;

            if (_isWonkaTable)
            {
                // Share of intervals finished, using integer division: 7 of 10 gives 70, and 2 of
                // 3 gives 66.
                percent = (_intervalsCompleted.Count * 100) / _intervals.Count;
            }
            else
            {
                // Share of planned seconds finished, rounded: 270 of 360 gives 75.
                percent = (int)Math.Round((totalTimeCompleted * 100) / _totalTrainingTime);
            }

            foreach (var interval in _intervalsCompleted)
            {
                // Every interval row carries the same table-wide percentage.
                await dbService.SaveHistoryInterval(historyId, interval.IntervalType, interval.TimeCompleted, percent);
            }

            // The flag and the notification follow all interval writes, so if a write throws, the
            // history stays unmarked and no notification is sent.
            _historySaved = true;
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new NotificationMessage(this, StandardMessages.ExerciseCompletedNotification));
        }

        public void Dispose()
        {
            lock (_locker)
            {
                // Set under the lock, so any later tick returns before it touches the disposed
                // timer or sounds.
                _finished = true;
                _timer?.Dispose();
                _timer = null;
                
                _token?.Dispose();
                _token = null;

                Mvx.IoCProvider.Resolve<IScreenLockManager>().EnableScreenLock();

                foreach (ISimpleSound sound in _sounds.Values)
                {
                    sound.Dispose();
                }
                _sounds.Clear();
            }
        }

        private void FireStatusChanged(StatusChangedData data)
        {
            _messenger.Publish(new ExerciseStatusChangedMessage(this, data));
        }

        private void InitSounds()
        {
            // Distinct sound paths across all intervals. The apnea notification used on taps is
            // opened first and skipped below if an interval also uses it.
            var uniqueSounds = _intervals.Select(o => o.SoundSettings).SelectMany(o => o).Select(o => o.Path).Distinct().ToList();
            
            _sounds = new Dictionary<string, ISimpleSound>
            {
                {ResourcesHelper.ApneaIntervalNotification, Mvx.IoCProvider.Resolve<ISimpleSoundService>().OpenSound(ResourcesHelper.ApneaIntervalNotification)}
            };
            foreach (string path in uniqueSounds)
            {
                if (!_sounds.ContainsKey(path))
                {
                    _sounds.Add(path, Mvx.IoCProvider.Resolve<ISimpleSoundService>().OpenSound(path));
                }
            }
        }

        private void PlaySound(string path)
        {
            // Throws KeyNotFoundException for a path that InitSounds did not open, or after
            // Dispose has cleared the dictionary.
            _sounds[path].Play();
        }
        
    }
}

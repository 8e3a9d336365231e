// Stand-ins for what the Android device does for STAmina (Setup.InitializePlatformServices registers them there):
// analytics, the alarm manager's weekly reminders, the screen lock, the vibrator, the sounds, the store page,
// the main thread, the dialogs, the share sheet and the mail app. Each prints what the device would do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Base;
using STAmina.Core2;
using STAmina.Core3.Services;

namespace STAmina.ConsoleHost
{
    public class AnalyticsService : IAnalyticsService
    {
        public void TrackScreen(string pageName, string className) => Console.Error.WriteLine($"analytics: screen {pageName} ({className})");

        public void TrackEvent(string category, string action, (string, string)? extra = null) => Console.Error.WriteLine($"analytics: {category} / {action} {extra}");
    }

    public class AlarmNotificationService : INotificationService
    {
        private readonly TextWriter _output;

        public List<Notification> Scheduled { get; } = new List<Notification>();

        public AlarmNotificationService(TextWriter output)
        {
            _output = output;
        }

        public void AddNotification(Notification notification)
        {
            Scheduled.RemoveAll(o => o.Id == notification.Id);
            Scheduled.Add(notification);
            _output.WriteLine($"alarm: weekly reminder {notification.Id} on day {notification.DayOfWeek} at {notification.Time}");
        }

        public void RemoveNotification(Notification notification)
        {
            Scheduled.RemoveAll(o => o.Id == notification.Id);
            _output.WriteLine($"alarm: reminder {notification.Id} removed");
        }
    }

    public class Device : IScreenLockManager, IVibrate, ISimpleSoundService, IRatingService
    {
        private readonly TextWriter _output;

        public Device(TextWriter output)
        {
            _output = output;
        }

        public void EnableScreenLock() => _output.WriteLine("screen: may lock");

        public void DisableScreenLock() => _output.WriteLine("screen: kept on");

        public void Shake(double length) => _output.WriteLine($"vibrate {length} ms");

        public ISimpleSound OpenSound(string path) => new Sound(path, _output);

        public void Rate() => _output.WriteLine("store: STAmina's page opens to rate it");

        private class Sound : ISimpleSound
        {
            private readonly string _path;
            private readonly TextWriter _output;

            public Sound(string path, TextWriter output)
            {
                _path = path;
                _output = output;
            }

            public void Play() => _output.WriteLine($"sound {_path}");

            public void Stop() => _output.WriteLine($"sound {_path} stopped");

            public void Dispose()
            {
            }
        }
    }

    // The main thread: the host runs what is asked of it at once, on the asking thread.
    public class MainThreadDispatcher : MvxSingleton<IMvxMainThreadDispatcher>, IMvxMainThreadDispatcher
    {
        public bool RequestMainThreadAction(Action action, bool maskExceptions = true)
        {
            try
            {
                action();
            }
            catch (Exception e) when (maskExceptions)
            {
                Console.Error.WriteLine(e);
            }

            return true;
        }
    }

    public class ConsoleDialogs : IUserDialogs
    {
        private readonly Func<string> _readLine;
        private readonly TextWriter _output;

        public ConsoleDialogs(Func<string> readLine, TextWriter output)
        {
            _readLine = readLine;
            _output = output;
        }

        /// <summary>
        /// Returns at once after printing, while Acr.UserDialogs' AlertAsync completes only when
        /// the user dismisses the alert.
        /// </summary>
        public Task AlertAsync(string message, string title = null, string okText = null)
        {
            _output.WriteLine($"alert: {title} {message}");
            return Task.CompletedTask;
        }

        /// <summary>
        /// Reads one line. Only y or yes, in any case and with spaces trimmed, gives true; any
        /// other line, or end of input, gives false. Acr.UserDialogs instead gives true when the OK
        /// button is tapped.
        /// </summary>
        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            _output.WriteLine($"confirm: {title} {message} ({okText}: y / {cancelText}: n)");
            var answer = _readLine()?.Trim().ToLowerInvariant();
            return Task.FromResult(answer == "y" || answer == "yes");
        }

        public void ShowLoading(string title = null) => _output.WriteLine($"loading: {title}");

        public void HideLoading() => _output.WriteLine("loading done");
    }
}

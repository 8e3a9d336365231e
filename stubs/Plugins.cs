// Stand-ins for Xam.Plugins.Settings (CrossSettings), Plugin.DeviceInfo (CrossDevice), Microsoft.AppCenter's
// Crashes and Cimbalino's OptimizedObservableCollection, none of which the registry serves.
// Settings are kept in a file under the user's application-data folder, so that they last from one start to the next.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue);

        bool AddOrUpdateValue<T>(string key, T value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();

        private class FileSettings : ISettings
        {
            private static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "STAmina", "settings.txt");

            public T GetValueOrDefault<T>(string key, T defaultValue)
            {
                if (!Read().TryGetValue(key, out var text))
                    return defaultValue;

                return typeof(T) == typeof(DateTime)
                    ? (T)(object)new DateTime(long.Parse(text, CultureInfo.InvariantCulture))
                    : (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            }

            public bool AddOrUpdateValue<T>(string key, T value)
            {
                lock (this)
                {
                    var values = Read();
                    values[key] = value is DateTime date ? date.Ticks.ToString(CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                    File.WriteAllLines(FilePath, values.Select(o => o.Key + "=" + o.Value));
                    return true;
                }
            }

            private Dictionary<string, string> Read()
            {
                lock (this)
                {
                    return File.Exists(FilePath)
                        ? File.ReadAllLines(FilePath).Select(l => l.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1])
                        : new Dictionary<string, string>();
                }
            }
        }
    }
}

namespace Plugin.DeviceInfo
{
    public static class CrossDevice
    {
        public static AppInfo App { get; } = new AppInfo();
    }

    public class AppInfo
    {
        public string Version => Assembly.GetEntryAssembly()?.GetName().Version?.ToString();
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        /// <summary>
        /// This only writes the error to standard error, whereas App Center's Crashes.TrackError
        /// reports it to the App Center service.
        /// </summary>
        public static void TrackError(Exception exception) => Console.Error.WriteLine($"crash report: {exception}");
    }
}

namespace Cimbalino.Phone.Toolkit.Helpers
{
    public class OptimizedObservableCollection<T> : ObservableCollection<T>
    {
        private bool _suppressEvents;

        public OptimizedObservableCollection()
        {
        }

        public OptimizedObservableCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        // While set, changes raise no events; clearing it raises one Reset.
        public bool SuppressEvents
        {
            get => _suppressEvents;
            set
            {
                _suppressEvents = value;
                if (!value)
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        public void ReplaceWith(IEnumerable<T> items)
        {
            SuppressEvents = true;
            Clear();
            foreach (var item in items.ToList())
                Add(item);
            SuppressEvents = false;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!_suppressEvents)
                base.OnCollectionChanged(e);
        }
    }
}

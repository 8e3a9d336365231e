/*
 * Text helpers for the times and dates shown in views, plus a generic event-args type that carries
 * one value.
 */
using System;

namespace STAmina.Core.Infrastructure
{
    public static class Extensions
    {
        public static string FormatForView(this TimeSpan time)
        {
            // From one hour on, the hours shown are total hours, so 65 min 7 s gives 1:05:07.
            // Below an hour only minutes and seconds are shown, as in 04:09.
            return time.TotalHours >= 1
                ? string.Format("{0}:{1:D2}:{2:D2}", (int)time.TotalHours, time.Minutes, time.Seconds)
                : time.Format();
        }

        public static string Format(this TimeSpan time)
        {
            return string.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
        }

        public static string FormatWithDelta(this TimeSpan time, TimeSpan delta, string sign)
        {
            // With time 01:30, a delta of 15 s and sign "+", this gives "01:30 (+15)". A zero or
            // negative delta adds nothing.
            return delta.TotalSeconds > 0 ? string.Format("{0} ({1}{2})", time.Format(), sign, delta.TotalSeconds) : time.Format();
        }

        public static string FormatTimeForView(this TimeSpan time)
        {
            return string.Format("{0:D2}:{1:D2}", time.Hours, time.Minutes);
        }

        public static int Floor(this double value)
        {
            return (int)Math.Floor(value);
        }

        public static string ToHourlyDateTime(this DateTime date)
        {
            // Short date in the current culture, then a 24-hour time.
            return date.ToString("d") + " " + date.ToString("HH:mm");
        }
    }

    public class EventArgs<T> : EventArgs
    {
        public T Data { get; }

        public EventArgs(T data)
        {
            Data = data;
        }
    }
}

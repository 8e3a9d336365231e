/*
 * Wraps System.Threading.Timer, whose callbacks run on thread-pool threads and may overlap when
 * one run outlasts the period.
 */
using System;

namespace STAmina.Core.Infrastructure
{
    // Calls back every period milliseconds, after dueTime, until disposed.
    public class Timer : IDisposable
    {
        private readonly System.Threading.Timer _timer;

        public Timer(TimerCallback callback, object state, int dueTime, int period)
        {
            _timer = new System.Threading.Timer(o => callback(o), state, dueTime, period);
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}

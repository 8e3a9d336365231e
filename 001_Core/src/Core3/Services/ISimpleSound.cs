/*
 * A playable sound with Play and Stop; disposable, so release it after use.
 */
using System;

namespace STAmina.Core3.Services
{
    public interface ISimpleSound : IDisposable
    {
        void Play();
        void Stop();
    }
}

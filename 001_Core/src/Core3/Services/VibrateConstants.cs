/*
 * Exposes a read-only two-second TimeSpan named Short as a shared value.
 */
using System;

namespace STAmina.Core3.Services
{
    public static class VibrateConstants
    {
        public static readonly TimeSpan Short = TimeSpan.FromSeconds(2);
    }
}

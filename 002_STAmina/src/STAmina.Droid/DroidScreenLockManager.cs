/*
 * Provides the Android registration of IScreenLockManager for the shared core code.
 */
using STAmina.Core2;

namespace STAmina.Droid
{
    public class DroidScreenLockManager : IScreenLockManager
    {
        public void DisableScreenLock()
        {
        }

        public void EnableScreenLock()
        {
        }
    }
}

/*
 * Contract with two calls that turn the screen lock on or off.
 */
namespace STAmina.Core2
{
    public interface IScreenLockManager
    {
        void EnableScreenLock();
        void DisableScreenLock();
    }
}

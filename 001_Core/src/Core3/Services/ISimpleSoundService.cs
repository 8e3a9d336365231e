/*
 * Opens a sound from a path and returns a disposable ISimpleSound.
 */
namespace STAmina.Core3.Services
{
    public interface ISimpleSoundService
    {
        ISimpleSound OpenSound(string path);
    }
}

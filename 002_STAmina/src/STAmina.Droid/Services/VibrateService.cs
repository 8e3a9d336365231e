/*
 * Implements two core service interfaces on Android. Shake resolves the application context
 * through MvvmCross IoC and vibrates for a given number of milliseconds. OpenSound loads an asset
 * into a prepared MediaPlayer and wraps it in SimpleSound, which owns the player until Dispose;
 * any failure returns null instead.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Media;
using Android.OS;
using MvvmCross;
using STAmina.Core3.Services;
using System;

namespace STAmina.Droid.Services
{
    public class VibrateService : IVibrate
    {
        public void Shake(double length)
        {
            // The vibrator is resolved on every call rather than cached.
            Vibrator vibrator = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidGlobals>().ApplicationContext.GetSystemService(Context.VibratorService) as Vibrator;
            // The cast truncates the fraction, so 250.9 becomes 250 ms.
            vibrator.Vibrate((long)length);
        }
    }

    public class SimpleSoundService : ISimpleSoundService
    {
        public ISimpleSound OpenSound(string path)
        {                        
            // AssetManager paths are relative to the assets root, so "Assets/beep.mp3" becomes
            // "beep.mp3".
            if (path.StartsWith("Assets/", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Replace("Assets/", "");
            }

            AssetFileDescriptor file = null;
            MediaPlayer player = null;
            try
            {
                file = Application.Context.Assets.OpenFd(path);
                player = new MediaPlayer();
                player.SetDataSource(file.FileDescriptor, file.StartOffset, file.Length);
                file.Close();
                player.SetAudioStreamType(Android.Media.Stream.Music);
                // Prepare is synchronous, so OpenSound blocks until the sound is ready to start.
                player.Prepare();
                return new SimpleSound(player);
            }
            catch (Exception)
            {
                // Releases whatever was created before the failure; callers must handle the null
                // result.
                file?.Close();
                player?.Release();
                // dont crash - just dont play
            }

            return null;
        }
    }

    public class SimpleSound : ISimpleSound
    {
        MediaPlayer _mediaPlayer;

        public SimpleSound(MediaPlayer mediaPlayer)
        {
            _mediaPlayer = mediaPlayer;
        }
        public void Play() => _mediaPlayer.Start();

        public void Stop() => _mediaPlayer.Stop();

        /// <summary>
        /// After this call the field is null, so Play or Stop throw NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            _mediaPlayer.Release();
            _mediaPlayer.Dispose();
            _mediaPlayer = null;
        }
    }
}

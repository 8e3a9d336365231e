/*
 * Builds relative paths of mp3 sound files: spoken countdown and prompt clips through Voice, and
 * two fixed notification sounds. The voice paths are rebuilt from ConfigService on every read, so
 * a change of settings applies to the next sound played.
 */
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Services;

namespace STAmina.Core.Infrastructure
{
    // Paths of the sounds in the Android assets; the spoken ones follow the voice language and voice chosen in the settings.
    public static class ResourcesHelper
    {
        public static string V2m => Voice("2m");
        public static string V1m => Voice("1m");
        public static string V30s => Voice("30s");
        public static string V20s => Voice("20s");
        public static string V10s => Voice("10s");
        public static string V5s => Voice("5s");
        public static string V4s => Voice("4s");
        public static string V3s => Voice("3s");
        public static string V2s => Voice("2s");
        public static string V1s => Voice("1s");
        public static string VStart => Voice("start");
        public static string VBreathe => Voice("breathe");
        public static string VInhale => Voice("inhale");
        public static string VExhale => Voice("exhale");
        public static string VTableCompleted => Voice("tablecompleted");
        public static string Apnea10SecNotification => "Sounds/apnea10sec.mp3";
        public static string ApneaIntervalNotification => "Sounds/apneainterval.mp3";

        private static string Voice(string name)
        {
            // Any voice other than VoiceType.He falls back to the "she" folder.
            var voice = ConfigService.Voice == VoiceType.He ? "he" : "she";
            // With a voice language X and the he voice, V10s gives Sounds/X/he/10s.mp3.
            return $"Sounds/{ConfigService.VoiceLanguage}/{voice}/{name}.mp3";
        }
    }
}

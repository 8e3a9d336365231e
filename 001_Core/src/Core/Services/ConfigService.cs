/*
 * Stores app preferences as key/value pairs in the platform settings store through static
 * properties, and each getter returns a fixed default when its key has never been written.
 * TimeSpan values are stored as their tick count and the voice choice as its integer enum value,
 * so the stored types must stay long and int for existing data to read back. The two language
 * settings fall back to the current I18N locale when it is one of the supported codes, and to the
 * first supported code otherwise.
 */
using STAmina.Core.Database.Enumerators;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace STAmina.Core.Services
{
    public static class ConfigService
    {
        const string _restBeforePersonalBestKey = "RestBeforePersonalBest";
        const string _soundEnabledKey = "SoundEnabled";
        const string _beep10SecondsEnabledKey = "Beep10SecondsEnabled";
        const string _voiceOptionKey = "VoiceOption";
        const string _soundVolumeKey = "SoundVolume";
        const string _apneaSoundNotificationKey = "ApneaSoundNotificationInterval";
        const string _licenseAcceptedKey = "LicenseAccepted";
        const string _vibrationEnabledKey = "VibrationEnabled";
        const string _countdownInRestKey = "CountdownInRestKey";
        const string _countdownInApneaKey = "CountdownInApneaKey";
        const string _lastRateShownKey = "LastRateShown";
        const string _daysToShowRateKey = "DaysToShowRate";
        const string _versionNumberKey = "VersionNumber";
        const string _interfaceLanguageKey = "InterfaceLanguage";
        const string _voiceLanguageKey = "VoiceLanguage";

        /// <summary>
        /// Evaluated on every access rather than cached, so each read and write goes through
        /// whatever instance CrossSettings.Current returns at that moment.
        /// </summary>
        static ISettings AppSettings => CrossSettings.Current;

        public static TimeSpan RestBeforePersonalBest
        {
            // Stored as ticks; with nothing saved the default is 2 minutes (1,200,000,000 ticks),
            // rebuilt into a TimeSpan here.
            get => new TimeSpan(AppSettings
                .GetValueOrDefault(_restBeforePersonalBestKey, new TimeSpan(0, 2, 0).Ticks));
            set => AppSettings.AddOrUpdateValue(_restBeforePersonalBestKey, value.Ticks);
        }

        public static bool SoundEnabled
        {
            get => AppSettings.GetValueOrDefault(_soundEnabledKey, true);
            set => AppSettings.AddOrUpdateValue(_soundEnabledKey, value);
        }

        public static bool Beep10SecondsEnabled
        {
            get => AppSettings.GetValueOrDefault(_beep10SecondsEnabledKey, true);
            set => AppSettings.AddOrUpdateValue(_beep10SecondsEnabledKey, value);
        }

        public static bool CountdownInRest
        {
            get => AppSettings.GetValueOrDefault(_countdownInRestKey, true);
            set => AppSettings.AddOrUpdateValue(_countdownInRestKey, value);
        }

        public static bool CountdownInApnea
        {
            get => AppSettings.GetValueOrDefault(_countdownInApneaKey, false);
            set => AppSettings.AddOrUpdateValue(_countdownInApneaKey, value);
        }

        public static bool VibrationEnabled
        {
            get => AppSettings.GetValueOrDefault(_vibrationEnabledKey, true);
            set => AppSettings.AddOrUpdateValue(_vibrationEnabledKey, value);
        }

        public static VoiceType Voice
        {
            // The stored int is cast back without a range check, so a number outside VoiceType's
            // members still yields a VoiceType value.
            get => (VoiceType)AppSettings.GetValueOrDefault(_voiceOptionKey, (int)VoiceType.She);
            set => AppSettings.AddOrUpdateValue(_voiceOptionKey, (int)value);
        }
        
        public static float SoundVolume
        {
            get => AppSettings.GetValueOrDefault(_soundVolumeKey, 1.0f);
            set => AppSettings.AddOrUpdateValue(_soundVolumeKey, value);
        }

        public static TimeSpan ApneaSoundNotificationInterval
        {
            // Same tick encoding as RestBeforePersonalBest, defaulting to 1 minute.
            get => new TimeSpan(AppSettings
                .GetValueOrDefault(_apneaSoundNotificationKey, new TimeSpan(0, 1, 0).Ticks));
            set => AppSettings.AddOrUpdateValue(_apneaSoundNotificationKey, value.Ticks);
        }

        public static bool LicenseAccepted
        {
            get => AppSettings.GetValueOrDefault(_licenseAcceptedKey, false);
            set => AppSettings.AddOrUpdateValue(_licenseAcceptedKey, value);
        }

        public static int VersionNumber
        {
            get => AppSettings.GetValueOrDefault(_versionNumberKey, 0);
            set => AppSettings.AddOrUpdateValue(_versionNumberKey, value);
        }

        public static DateTime LastRateShown
        {
            get => AppSettings.GetValueOrDefault(_lastRateShownKey, DateTime.MinValue);
            set => AppSettings.AddOrUpdateValue(_lastRateShownKey, value);
        }

        public static int DaysToShowRate
        {
            get => AppSettings.GetValueOrDefault(_daysToShowRateKey, 3);
            set => AppSettings.AddOrUpdateValue(_daysToShowRateKey, value);
        }

        public static string InterfaceLanguage
        {
            // The default is recomputed on each read while the key is unset and is not written
            // back, so it follows the current locale until a value is assigned.
            get => AppSettings.GetValueOrDefault(_interfaceLanguageKey, GetDefaultLocale());
            set => AppSettings.AddOrUpdateValue(_interfaceLanguageKey, value);
        }
        
        public static string VoiceLanguage
        {
            get => AppSettings.GetValueOrDefault(_voiceLanguageKey, GetDefaultLocale());
            set => AppSettings.AddOrUpdateValue(_voiceLanguageKey, value);
        }

        /// <summary>
        /// Example: a current locale of "de" is not in the list, so "en" (the first entry) is
        /// returned, while "fr" is returned unchanged. The match is exact string equality, so a
        /// region-qualified code such as "fr-FR" also falls back to "en".
        /// </summary>
        static string GetDefaultLocale()
        {
            var availableLanguages = new List<string> {"en", "ru", "fr"};

            var referenceLanguage = I18NPortable.I18N.Current.Locale;

            if (!availableLanguages.Contains(referenceLanguage))
                referenceLanguage = availableLanguages.First();

            return referenceLanguage;
        }
    }
}

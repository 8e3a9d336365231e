/*
 * Binds the settings screen to ConfigService. Each property reads the stored value and writes it
 * back on set, then raises the changes that depend on it. The interface and voice languages drive
 * which voice entries exist and which titles are translated. Changing the interface language
 * switches the I18N locale, broadcasts a LanguageChangedMessage and refreshes the translated
 * lists. Changing the voice language reselects a voice the new list supports. VoiceSelectionItem
 * and LanguageOptionItem are picker entries that compare by Value alone, so freshly built lists
 * still match the current selection.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using I18NPortable;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Plugin.Messenger;
using static Microsoft.AppCenter.Crashes.Crashes;
using MvvmCross.ViewModels;
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Infrastructure;
using STAmina.Core.Services;
using STAmina.Core4.Infrastructure.Messages;
using STAmina.Core4.Services;
using Table = STAmina.Core.ViewModels.Table;
using Xamarin.Essentials;



namespace STAmina.Core.ViewModels.Settings
{
    public class SettingsViewModel : RootViewModel
    {
        protected override string ScreenName => "Settings";

        private readonly IMvxMessenger _messenger;
        
        public SettingsViewModel(
            IAggregateService aggregateService,
            IMvxMessenger messenger) : base(aggregateService)
        {
            _messenger = messenger;
            // Interface languages keep native names that are never translated, so this list is
            // built once. Voice language titles are translated and rebuilt on each read.
            InterfaceLanguageOptions = new[]
            {
                new LanguageOptionItem() {Value = "de", Title = "Deutsch"},
                new LanguageOptionItem() {Value = "en", Title = "English"},
                new LanguageOptionItem() {Value = "it", Title = "Italiano"},
                new LanguageOptionItem() {Value = "fr", Title = "Français"},
                new LanguageOptionItem() {Value = "ru", Title = "Русский"},
            };
        }

        /// <summary>
        /// Each read builds a new command.
        /// </summary>
        public ICommand BackCommand => new MvxCommand(
            () => _navigationService.Close(this));
        
        public VoiceSelectionItem SelectedVoiceOption
        {
            // Finds the entry matching the stored voice. First throws when nothing matches, which
            // is why the voice language setter reselects a voice.
            get => VoiceOptions.First(o => o.Value == ConfigService.Voice);
            set
            {
                ConfigService.Voice = value.Value;
                RaisePropertyChanged(() => SelectedVoiceOption);
            }
        }

        public LanguageOptionItem SelectedInterfaceLanguageOption
        {
            get => InterfaceLanguageOptions.First(o => o.Value == ConfigService.InterfaceLanguage);
            set
            {
                // The locale is switched before the message is published and before the translated
                // lists are raised, so listeners and bindings read text in the new language.
                ConfigService.InterfaceLanguage = value.Value;
                I18N.Current.Locale = value.Value;
                _messenger.Publish(new LanguageChangedMessage(this));
                RaisePropertyChanged(() => SelectedInterfaceLanguageOption);
                RaisePropertyChanged(() => VoiceLanguageOptions);
                RaisePropertyChanged(() => SelectedVoiceLanguageOption);
                RaisePropertyChanged(() => VoiceOptions);
                RaisePropertyChanged(() => SelectedVoiceOption);
            }
        }

        public LanguageOptionItem SelectedVoiceLanguageOption
        {
            get => VoiceLanguageOptions.First(o => o.Value == ConfigService.VoiceLanguage);
            set
            {
                ConfigService.VoiceLanguage = value.Value;
                RaisePropertyChanged(() => SelectedVoiceLanguageOption);
                RaisePropertyChanged(() => VoiceOptions);
                // The new language's list may lack the current voice, because fr and ru have no
                // male entry. In that case the second entry, the female voice, is chosen since Off
                // is first. The assignment also writes ConfigService.Voice.
                SelectedVoiceOption = VoiceOptions.FirstOrDefault(o => o.Value == ConfigService.Voice) ?? VoiceOptions.Skip(1).First();
            }
        }

        /// <summary>
        /// Rebuilt on every read from the selected voice language. Items from different reads still
        /// match because equality compares Value only.
        /// </summary>
        public System.Collections.Generic.IEnumerable<VoiceSelectionItem> VoiceOptions
        {
            get
            {
                switch (SelectedVoiceLanguageOption.Value)
                {
                    case "fr":
                    case "ru":
                        return new[] {
                            new VoiceSelectionItem() {Value = VoiceType.Off, Title = "settings_voiceoff".Translate()},
                            new VoiceSelectionItem() {Value = VoiceType.She, Title = "settings_voicefemale".Translate()},
                        };
                    default:
                        return new[]
                        {
                            new VoiceSelectionItem() {Value = VoiceType.Off, Title = "settings_voiceoff".Translate()},
                            new VoiceSelectionItem() {Value = VoiceType.She, Title = "settings_voicefemale".Translate()},
                            new VoiceSelectionItem() {Value = VoiceType.He, Title = "settings_voicemale".Translate()}
                        };
                }
            }

        }

        private System.Collections.Generic.IEnumerable<LanguageOptionItem> _interfaceLanguageOptions;

        public System.Collections.Generic.IEnumerable<LanguageOptionItem> InterfaceLanguageOptions
        {
            get => _interfaceLanguageOptions;
            set => SetProperty(ref _interfaceLanguageOptions, value);
        }

        /// <summary>
        /// Titles translate with the current locale, so the interface language setter raises this
        /// after switching the locale.
        /// </summary>
        public System.Collections.Generic.IEnumerable<LanguageOptionItem> VoiceLanguageOptions
        {
            get => new[]
            {
                new LanguageOptionItem() {Value = "en", Title = "english".Translate()},
                new LanguageOptionItem() {Value = "fr", Title = "french".Translate()},
                new LanguageOptionItem() {Value = "ru", Title = "russian".Translate()}
            };
        }

        /// <summary>
        /// Derived string that the interval setter raises together with the interval.
        /// </summary>
        public string ApneaNotificationIntervalString => ApneaNotificationInterval.FormatForView();

        public TimeSpan ApneaNotificationInterval
        {
            get { return ConfigService.ApneaSoundNotificationInterval; }
            set
            {
                ConfigService.ApneaSoundNotificationInterval = value;
                RaisePropertyChanged(() => ApneaNotificationInterval);
                RaisePropertyChanged(() => ApneaNotificationIntervalString);
            }
        }

        /// <summary>
        /// These toggles have no local field: they read and write ConfigService directly, so a
        /// value is stored at once and the notification follows the write.
        /// </summary>
        public bool SoundEnabled
        {
            get { return ConfigService.SoundEnabled; }
            set
            {
                ConfigService.SoundEnabled = value;
                RaisePropertyChanged(() => SoundEnabled);
            }
        }


        public bool Beep10SecondsEnabled
        {
            get { return ConfigService.Beep10SecondsEnabled; }
            set
            {
                ConfigService.Beep10SecondsEnabled = value;
                RaisePropertyChanged(() => Beep10SecondsEnabled);
            }
        }

        public bool CountdownInRest
        {
            get { return ConfigService.CountdownInRest; }
            set
            {
                ConfigService.CountdownInRest = value;
                RaisePropertyChanged(() => CountdownInRest);
            }
        }

        public bool CountdownInApnea
        {
            get { return ConfigService.CountdownInApnea; }
            set
            {
                ConfigService.CountdownInApnea = value;
                RaisePropertyChanged(() => CountdownInApnea);
            }
        }

        public bool VibrationEnabled
        {
            get { return ConfigService.VibrationEnabled; }
            set
            {
                ConfigService.VibrationEnabled = value;
                RaisePropertyChanged(() => VibrationEnabled);
            }
        }
    }

    /// <summary>
    /// Picker entry whose ToString returns Title for display. Equality and hashing use only Value,
    /// so two entries for the same voice are equal whatever their titles.
    /// </summary>
    public class VoiceSelectionItem
    {
        public VoiceType Value { get; set; }

        public string Title { get; set; }

        public override string ToString()
        {
            return Title;
        }

        public override bool Equals(object obj)
        {
            // The cast throws for an object of another type. A null argument compares Value
            // against null and yields false.
            return Value == ((VoiceSelectionItem)obj)?.Value;
        }

        public override int GetHashCode()
        {
            return -1937169414 + Value.GetHashCode();
        }
    }

    /// <summary>
    /// Language picker entry, equal to another entry by its code string alone.
    /// </summary>
    public class LanguageOptionItem
    {
        public string Value { get; set; }

        public string Title { get; set; }

        public override string ToString()
        {
            return Title;
        }

        public override bool Equals(object obj)
        {
            return Value == ((LanguageOptionItem)obj)?.Value;
        }

        public override int GetHashCode()
        {
            // The hash depends only on Value, which keeps it consistent with Equals.
            return -1937169414 + Value.GetHashCode();
        }
    }
}

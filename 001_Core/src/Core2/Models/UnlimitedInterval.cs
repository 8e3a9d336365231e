/*
 * Describes an apnea interval with no fixed length. IntervalType always reports Apnea and Time
 * always reports null, and both setters discard what they are given. The display texts are
 * translated on each read, so they follow the current language. SoundSettings starts as an empty
 * list, and RoundNumberHelpText is the only text stored per instance.
 */
using SQLite;
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Models;
using System;
using System.Collections.Generic;
using I18NPortable;
using STAmina.Core.Services;

namespace STAmina.Core2.Models
{
    public class UnlimitedInterval : IInterval
    {
        public List<SoundSetting> SoundSettings { get; private set; }

        public UnlimitedInterval()
        {
            SoundSettings = new List<SoundSetting>();
        }

        public string TimeFormatted => string.Empty;

        public IntervalTypeEnum IntervalType { get => IntervalTypeEnum.Apnea; set { } }

        public TimeSpan? Time { get => default(TimeSpan?); set { } }

        public string HelpText => TextSources.wonka_1stcontr.Translate();

        public string ExerciseCurrentTitle => TextSources.wonka_hold.Translate();

        public string ExerciseCurrentValue => TextSources.wonka_contraction_short.Translate();

        public string ExerciseNextValue => TextSources.wonka_contraction_short.Translate();

        public string RoundHelp => TextSources.wonka_roundhelp.Translate();

        public string HelpTextFull => TextSources.wonka_helptext.Translate();

        public string RoundNumberHelpText { get; set; }
    }
}

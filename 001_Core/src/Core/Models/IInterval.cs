/*
 * Describes one interval of a table: its type, optional duration, formatted time, and display
 * texts for help, current and next exercise and rounds, plus its sound settings.
 */
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Services;
using System;
using System.Collections.Generic;

namespace STAmina.Core.Models
{
    public interface IInterval
    {
        string TimeFormatted { get; }
        IntervalTypeEnum IntervalType { get; set; }
        /// <summary>
        /// Nullable, so an interval may carry no duration at all.
        /// </summary>
        TimeSpan? Time { get; set; }
        string HelpText { get; }
        string HelpTextFull { get; }
        string ExerciseCurrentTitle { get; }
        string ExerciseCurrentValue { get; }
        string ExerciseNextValue { get; }
        string RoundHelp { get; }
        string RoundNumberHelpText { get; set; }
        List<SoundSetting> SoundSettings { get; }
    }
}

/*
 * Timed rest or apnea interval that carries its own sound settings and display strings.
 * IntervalType picks between hold and breathe texts, and every time string is built from Time.
 */
using I18NPortable;
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Infrastructure;
using STAmina.Core.Services;
using System;
using System.Collections.Generic;

namespace STAmina.Core.Models
{
    public class RegularInterval : IInterval
    {
        public bool IsWarmup { get; set; }

        public TimeSpan? Time { get; set; }

        public IntervalTypeEnum IntervalType { get; set; }

        /// <summary>
        /// The private setter and the constructor-created list keep SoundSettings from being null,
        /// so callers add to the existing list.
        /// </summary>
        public List<SoundSetting> SoundSettings { get; private set; }


        public RegularInterval()
        {
            SoundSettings = new List<SoundSetting>();
        }
		
        public string RoundNumberHelpText { get; set; }




        /// <summary>
        /// Time.Value throws InvalidOperationException when Time is null, so TimeFormatted,
        /// HelpTextFull and both exercise values need a timed interval.
        /// </summary>
        public string TimeFormatted => Time.Value.FormatForView();

        public string HelpText
        {
            get
            {
                return IntervalType == IntervalTypeEnum.Apnea ? "exercise_hold".Translate() : "exercise_breathe".Translate();
            }
        }

        public string HelpTextFull
        {
            get { return string.Format("{0} for {1}", HelpText, Time.Value.FormatForView()); }
        }

		public string ExerciseCurrentTitle
		{
			get
			{
                // Apnea uses the short hold text here, unlike HelpText; the rest text is the same
                // in both.
                return IntervalType == IntervalTypeEnum.Apnea ? "exercise_holdshort".Translate() : "exercise_breathe".Translate();
			}
		}

		public string ExerciseCurrentValue
		{
			get
			{
			    return TimeFormatted;
			}
		}

		public string ExerciseNextValue
		{
			get
			{
				return TimeFormatted;
			}
		}

		public string RoundHelp
		{
			get
			{
                return "";
			}
		}
	}
}

/*
 * Drives a two-step rating prompt. CalculateRatingDialog decides whether to show it and moves
 * State to Step1. YesAction or NoAction record the answer and move to Step2. ConfirmAction then
 * either starts the rating service or opens a feedback email, hides the prompt and clears the
 * answer. Every visibility, header and message property derives from State and the answer, so each
 * State change notifies all of them. ConfigService.LastRateShown and DaysToShowRate hold the
 * timing that gates the next prompt.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using I18NPortable;
using MvvmCross;
using MvvmCross.Commands;
using STAmina.Core.Services;
using STAmina.Core.ViewModels;
using STAmina.Core2;
using STAmina.Core4.Services;
using STAmina.Core2.Infrastructure.Messages;
using STAmina.Core4.Infrastructure;

namespace STAmina.Core4.ViewModels
{
    public class RatingViewModel : RootViewModel
    {
        private readonly IDatabaseService _dbService;

        private RatingState _state;
        /// <summary>
        /// Only read in Step2. It is set by YesAction or NoAction and reset to false when
        /// ConfirmAction finishes.
        /// </summary>
        private bool _isRatingPositive;

        public ICommand YesCommand => new MvxCommand(YesAction);
        public ICommand NoCommand => new MvxCommand(NoAction);
        /// <summary>
        /// The async lambda becomes a plain Action, so the command returns before the rating or
        /// email flow finishes.
        /// </summary>
        public ICommand ConfirmCommand => new MvxCommand(async () => await ConfirmAction());

        public RatingState State
        {
            get => _state;
            set
            {
                // SetProperty returns false for an unchanged value, so notifications fire only on
                // real transitions. Every derived property is listed so the view refreshes them
                // together.
                if (SetProperty(ref _state, value))
                {
                    RaisePropertyChanged(nameof(ShowRating));
                    RaisePropertyChanged(nameof(ShowRatingStep1));
                    RaisePropertyChanged(nameof(ShowRatingStep2));
                    RaisePropertyChanged(nameof(RatingHeader));
                    RaisePropertyChanged(nameof(RatingMessage));
                    RaisePropertyChanged(nameof(RatingHeaderVisible));
                    RaisePropertyChanged(nameof(RatingMessageVisible));
                }
            }
        }

        public enum RatingState
        {
            Hidden,
            Step1,
            Step2
        }

        public bool ShowRating => State != RatingState.Hidden;

        public bool ShowRatingStep1 => State == RatingState.Step1;
        public bool ShowRatingStep2 => State == RatingState.Step2;


        public bool RatingHeaderVisible => !string.IsNullOrWhiteSpace(RatingHeader);
        public bool RatingMessageVisible => !string.IsNullOrWhiteSpace(RatingMessage);

        public string RatingHeader
        {
            get
            {
                switch (State)
                {
                    case RatingState.Hidden:
                        return string.Empty;
                    case RatingState.Step1:
                        return "rate_title".Translate();
                    case RatingState.Step2:
                        // A negative answer has no header, which also makes RatingHeaderVisible
                        // false.
                        return _isRatingPositive
                            ? "rate_title_positive".Translate()
                            : string.Empty;
                    default:
                        throw new System.InvalidOperationException("Unknown state");
                }


            }
        }

        public string RatingMessage
        {
            get
            {
                switch (State)
                {
                    case RatingState.Hidden:
                        return string.Empty;
                    case RatingState.Step1:
                        return string.Empty;
                    case RatingState.Step2:
                        return _isRatingPositive
                            ? "rate_message_positive".Translate()
                            : "rate_message_negative".Translate();
                    default:
                        throw new System.InvalidOperationException("Unknown state");
                }
            }
        }

        public ICommand RateYesCommand { get; set; }
        public ICommand RateNoCommand { get; set; }

        protected override string ScreenName => string.Empty;

        public RatingViewModel(IAggregateService aggregateService, IDatabaseService dbService) : base(aggregateService)
        {
            _dbService = dbService;
        }

        public void YesAction()
        {
            _analyticsService.TrackEvent("Rating", "Like button clicked");

            // Must be set before State, because the State setter makes the view reread
            // RatingHeader and RatingMessage, which depend on this flag.
            _isRatingPositive = true;
            State = RatingState.Step2;

            // Sets the wait in days that CalculateRatingDialog adds to LastRateShown: 15 after a
            // like, 30 after a dislike and 60 after choosing feedback.
            ConfigService.DaysToShowRate = 15;
        }

        public void NoAction()
        {
            _analyticsService.TrackEvent("Rating", "Not Like button clicked");

            _isRatingPositive = false;
            State = RatingState.Step2;

            ConfigService.DaysToShowRate = 30;
        }

        public async Task ConfirmAction()
        {
            if (_isRatingPositive)
            {
                _analyticsService.TrackEvent("Rating", "Rate button clicked");

                // A far-future LastRateShown moves the start date passed to
                // GetTablesCompletedSince far ahead.
                ConfigService.LastRateShown = new System.DateTime(2100, 1, 1);
                // The rating service is resolved from the IoC container at call time rather than
                // injected.
                Mvx.IoCProvider.Resolve<IRatingService>().Rate();
            }
            else
            {
                _analyticsService.TrackEvent("Rating", "Send feedback button clicked");

                ConfigService.DaysToShowRate = 60;
                // EmailHelper catches its own exceptions, so the state reset below still runs when
                // no mail app is available.
                await EmailHelper.SendEmail(
                    "STAmina Feedback",
                    "",
                    new System.Collections.Generic.List<string>() { "hello@mail.example" });
            }

            State = RatingState.Hidden;
            _isRatingPositive = false;
        }

        /// <summary>
        /// Passes LastRateShown plus DaysToShowRate as the start date and shows the prompt when the
        /// returned count is at least 3. For example, if the prompt was last shown 20 days ago and
        /// the wait is 15 days, counting starts 5 days ago.
        /// </summary>
        public async Task<bool> CalculateRatingDialog()
        {
            var days = ConfigService.DaysToShowRate;
            var lastRateShown = ConfigService.LastRateShown;

            var tablesCompletedSinceLastRateShown =
                await _dbService.GetTablesCompletedSince(lastRateShown.AddDays(days));

            bool result = tablesCompletedSinceLastRateShown >= 3;
            if (result)
            {
                // Restarts the timer from now with a 3-day wait. YesAction, NoAction or the
                // feedback branch lengthen that wait once the user answers.
                ConfigService.LastRateShown = System.DateTime.Now;
                ConfigService.DaysToShowRate = 3;

                _analyticsService.TrackEvent("Rating", "Dialog Displayed");

                State = RatingState.Step1;
            }

            return result;
        }
    }
}

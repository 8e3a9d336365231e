/*
 * Two abstract base screens with the same members: one plain, one that receives a navigation
 * parameter of type T. Each takes its navigation and analytics services from the aggregate
 * service. On Start it records a screen view using the subclass's ScreenName and its runtime type
 * name. Both offer alert and confirmation dialogs through UserDialogs.
 */
using System;
using System.Threading.Tasks;

using Acr.UserDialogs;
using I18NPortable;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using STAmina.Core2;
using STAmina.Core4.Services;

namespace STAmina.Core.ViewModels
{
    public abstract class RootViewModel : MvxViewModel
    {
        protected readonly IMvxNavigationService _navigationService;
        protected readonly IAnalyticsService _analyticsService;

        /// <summary>
        /// Each screen supplies the name sent to analytics.
        /// </summary>
        protected abstract string ScreenName { get; }
        public string ApplicationName => "STAmina";

        /// <summary>
        /// Exposes the current translation set to views for binding.
        /// </summary>
        public II18N Strings => I18N.Current;

        protected RootViewModel(IAggregateService aggregateService)
        {
            _navigationService = aggregateService.NavigationService;
            _analyticsService = aggregateService.AnalyticsService;
        }

        public void RegisterScreenView()
        {
            _analyticsService.TrackScreen(ScreenName, GetType().Name);
        }

        /// <summary>
        /// The screen view is tracked only after the base start logic has run.
        /// </summary>
        public override void Start()
        {
            base.Start();
            RegisterScreenView();
        }

        protected async Task DisplayMessage(string message, string title = null)
        {
            await UserDialogs.Instance.AlertAsync(message, title);
        }

        /// <summary>
        /// Missing button texts fall back to the translated "ok" and "cancel" keys. The result is
        /// true when the user confirms.
        /// </summary>
        protected async Task<bool> DisplayConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            if(okText == null)
                okText = "ok".Translate();

            if (cancelText == null)
                cancelText = "cancel".Translate();

            return await UserDialogs.Instance.ConfirmAsync(message, title, okText, cancelText);
        }
    }

    /// <summary>
    /// Repeats the non-generic base for screens prepared with a parameter, so a change to one class
    /// needs the same change in the other.
    /// </summary>
    public abstract class RootViewModel<T> : MvxViewModel<T>
    {
        protected readonly IMvxNavigationService _navigationService;
        protected readonly IAnalyticsService _analyticsService;

        protected abstract string ScreenName { get; }
        public string ApplicationName => "STAmina";

        public II18N Strings => I18N.Current;

        public void RegisterScreenView()
        {
            // Tracks the same pair as the plain base: the screen name plus the concrete view
            // model's type name.
            _analyticsService.TrackScreen(ScreenName, GetType().Name);
        }

        public override void Start()
        {
            base.Start();
            RegisterScreenView();
        }

        protected RootViewModel(IAggregateService aggregateService)
        {
            _navigationService = aggregateService.NavigationService;
            _analyticsService = aggregateService.AnalyticsService;
        }

        protected async Task DisplayMessage(string message, string title = null)
        {
            await UserDialogs.Instance.AlertAsync(message, title);
        }

        /// <summary>
        /// Uses the same fallbacks as the plain base: null button texts become the translated "ok"
        /// and "cancel".
        /// </summary>
        protected async Task<bool> DisplayConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            if (okText == null)
                okText = "ok".Translate();

            if (cancelText == null)
                cancelText = "cancel".Translate();

            return await UserDialogs.Instance.ConfirmAsync(message, title, okText, cancelText);
        }
    }
}

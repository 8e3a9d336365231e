/*
 * Gates entry behind a terms checkbox. Setting TermsAccepted re-evaluates AcceptCommand, whose
 * can-execute predicate reads the same flag. Running the command records an analytics event,
 * stores acceptance in ConfigService and navigates to the tables screen.
 */
namespace STAmina.Core.ViewModels.License
{
    using MvvmCross.Commands;
    using Services;
    using System.Threading.Tasks;
    using ViewModels.Tables;
    using global::STAmina.Core4.Services;

    public class LicenseViewModel : RootViewModel
    {
        private bool _termsAccepted;

        public MvxAsyncCommand AcceptCommand{ get; private set; }

        public bool TermsAccepted
        {
            get => _termsAccepted;
            set
            {
                SetProperty(ref _termsAccepted, value);
                // Without this call the bound button would keep its old enabled state, because the
                // command re-queries TermsAccepted only when told to.
                AcceptCommand.RaiseCanExecuteChanged();
            }
        }

        protected override string ScreenName => "License";

        public LicenseViewModel(IAggregateService aggregateService) : base(aggregateService)
        {
            // The predicate makes the command unavailable until the flag is true.
            AcceptCommand = new MvxAsyncCommand(DoAccept, () => TermsAccepted);
        }

        private async Task DoAccept()
        {
            // Second guard for callers that execute the command without checking CanExecute first.
            if(TermsAccepted == false)
            {
                await DisplayMessage("You must accept the terms", "Error");
                return;
            }

            _analyticsService.TrackEvent("License", "Licence Accepted");

            // Stored before navigation starts, so acceptance is already recorded when
            // TablesViewModel loads.
            ConfigService.LicenseAccepted = true;
            await _navigationService.Navigate<TablesViewModel>();
        }
    }
}

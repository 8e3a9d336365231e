/*
 * Bundles a navigation service and an analytics service, both set once by the constructor. A
 * consumer such as RatingViewModel gets both through one constructor parameter.
 */
using MvvmCross.Navigation;
using STAmina.Core2;

namespace STAmina.Core4.Services
{
    public class AggregateService : IAggregateService
    {
        public IMvxNavigationService NavigationService { get; private set; }

        public IAnalyticsService AnalyticsService { get; private set; }

        public AggregateService(IMvxNavigationService navigationService, IAnalyticsService analyticsService)
        {
            NavigationService = navigationService;
            AnalyticsService = analyticsService;
        }
    }
}

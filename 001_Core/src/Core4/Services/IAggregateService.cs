/*
 * Bundles the MvvmCross navigation service and the analytics service behind one dependency.
 */
using STAmina.Core2;

namespace STAmina.Core4.Services
{
    public interface IAggregateService
    {
        MvvmCross.Navigation.IMvxNavigationService NavigationService { get; }
        IAnalyticsService AnalyticsService { get; }
    }
}

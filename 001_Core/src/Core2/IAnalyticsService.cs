/*
 * Contract for reporting screen views and events, with an optional extra pair.
 */
namespace STAmina.Core2
{
    public interface IAnalyticsService
    {
        void TrackScreen(string pageName, string className);
        void TrackEvent(string category, string action, (string, string)? extra = null);
    }
}

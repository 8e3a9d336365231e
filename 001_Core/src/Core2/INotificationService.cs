/*
 * Contract to add or remove a single Notification object.
 */
namespace STAmina.Core2
{
    public interface INotificationService
    {
        void AddNotification(Notification notification);
        void RemoveNotification(Notification notification);
    }
}

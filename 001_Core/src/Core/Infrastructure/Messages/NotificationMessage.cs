/*
 * A messenger message carrying a notification string together with its sender.
 */
using MvvmCross.Plugin.Messenger;

namespace STAmina.Core.Infrastructure.Messages
{
    public class NotificationMessage : MvxMessage
    {
        public string Notification { get; }

        public NotificationMessage(object sender, string notification) : base(sender)
        {
            Notification = notification;
        }
    }
}

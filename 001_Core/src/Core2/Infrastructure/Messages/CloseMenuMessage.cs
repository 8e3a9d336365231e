/*
 * Payload-free messenger message that MenuViewModel publishes before running a menu item.
 */
using MvvmCross.Plugin.Messenger;

namespace STAmina.Core2.Infrastructure.Messages
{
    public class CloseMenuMessage : MvxMessage
    {
        public CloseMenuMessage(object sender) : base(sender)
        {
        }
    }
}

/*
 * Carries a menu item string through the MvvmCross messenger, tagged with the object that sent it.
 */
using MvvmCross.Plugin.Messenger;

namespace STAmina.Core2.Infrastructure.Messages
{
    public class EnsureMenuItemSelectedMessage : MvxMessage
    {
        public string MenuItem { get; }

        public EnsureMenuItemSelectedMessage(object sender, string menuItem) : base(sender)
        {
            MenuItem = menuItem;
        }
    }
}

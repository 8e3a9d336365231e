/*
 * An MvvmCross messenger message with no payload beyond its sender.
 */
using MvvmCross.Plugin.Messenger;

namespace STAmina.Core.Services
{
    public class TapActionMessage : MvxMessage
    {
        public TapActionMessage(object sender) : base(sender)
        {
        }
    }
}

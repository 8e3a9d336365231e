/*
 * An MvvmCross messenger message that carries only its sender.
 */
using MvvmCross.Plugin.Messenger;

namespace STAmina.Core4.Infrastructure.Messages
{
    public class LanguageChangedMessage : MvxMessage
    {
        public LanguageChangedMessage(object sender) : base(sender)
        {
            
        }
    }
}

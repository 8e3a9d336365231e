/*
 * An MvvmCross messenger message that carries only its sender.
 */
using MvvmCross.Plugin.Messenger;

namespace STAmina.Core
{
    public class ExerciseCompletedByUserMessage : MvxMessage
    {
        public ExerciseCompletedByUserMessage(object sender) : base(sender) { }
    }
}

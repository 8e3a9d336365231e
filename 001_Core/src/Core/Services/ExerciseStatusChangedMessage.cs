/*
 * Carries a StatusChangedData, together with its sending object, to MvvmCross messenger
 * subscribers.
 */
using MvvmCross.Plugin.Messenger;

namespace STAmina.Core.Services
{
    public class ExerciseStatusChangedMessage : MvxMessage
    {
        public StatusChangedData Data { get; }

        public ExerciseStatusChangedMessage(object sender, StatusChangedData data) : base(sender)
        {
            Data = data;
        }
    }
}

/*
 * A messenger message carrying the id of the history item whose personal best changed.
 */
using MvvmCross.Plugin.Messenger;

namespace STAmina.Core.Infrastructure.Messages
{
    public class PersonalBestChanged : MvxMessage
    {
        public int HistoryItemId { get; }

        public PersonalBestChanged(object sender, int historyItemId) : base(sender)
        {
            HistoryItemId = historyItemId;
        }
    }
}

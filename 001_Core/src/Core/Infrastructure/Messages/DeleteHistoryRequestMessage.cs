/*
 * A messenger message asking for a history item's deletion; it carries the list item view model
 * and the sender.
 */
using MvvmCross.Plugin.Messenger;
using STAmina.Core.ViewModels.Main;

namespace STAmina.Core.Infrastructure.Messages
{
    public class DeleteHistoryRequestMessage : MvxMessage
    {
        public HistoryListItemViewModel HistoryItem { get; }

        public DeleteHistoryRequestMessage(object sender, HistoryListItemViewModel historyItem) : base(sender)
        {
            HistoryItem = historyItem;
        }
    }
}

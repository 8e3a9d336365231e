/*
 * A messenger message that pairs a table's old id with its new id after an edit.
 */
using MvvmCross.Plugin.Messenger;

namespace STAmina.Core.Infrastructure.Messages
{
    public class TableEditedMessage : MvxMessage
    {
        public int OldId { get; }

        public int NewId { get; }

        public TableEditedMessage(object sender, int oldId, int newId) : base(sender)
        {
            OldId = oldId;
            NewId = newId;
        }
    }
}

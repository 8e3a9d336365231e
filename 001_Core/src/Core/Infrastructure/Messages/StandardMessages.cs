/*
 * Named string constants for notifications about busy state, completed exercises, a created table,
 * notifications and deleted items, so every user shares one spelling.
 */
namespace STAmina.Core.Infrastructure.Messages
{
    public static class StandardMessages
    {
        public const string ExerciseCompletedNotification = "ExerciseCompleted";
        public const string IsBusyNotification = "IsBusy";
        public const string NotBusyNotification = "NotBusy";
        public const string ExerciseTableCreatedNotification = "ExerciseTableCreated";
        public const string NotificationCreated = "NotificationCreated";
        public const string PersonalBestItemDeletedNotification = "PersonalBestItemDeleted";
        public const string HistoryItemDeletedNotification = "HistoryItemDeleted";
    }
}

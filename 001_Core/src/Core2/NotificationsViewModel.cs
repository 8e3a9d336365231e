/*
 * Handles the reminder screens. NotificationsViewModel lists saved notifications grouped by day,
 * and AddNotificationViewModel saves and schedules one notification per ticked weekday.
 * NotificationItemViewModel is one list row, either a day header or a notification with a delete
 * command. Adding or deleting publishes a NotificationMessage carrying NotificationCreated, and
 * the list view model reloads from the database when it receives it. MenuItem maps a system name
 * to a navigation that carries the clear-stack flag.
 */
using Cimbalino.Phone.Toolkit.Helpers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Plugin.Messenger;
using STAmina.Core.Infrastructure;
using STAmina.Core.Infrastructure.Messages;
using STAmina.Core.Services;
using STAmina.Core.ViewModels;
using STAmina.Core.ViewModels.About;
using STAmina.Core.ViewModels.Main;
using STAmina.Core.ViewModels.Settings;
using STAmina.Core.ViewModels.Tables;
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using I18NPortable;
using STAmina.Core2.Infrastructure.Messages;
using STAmina.Core4.Services;

namespace STAmina.Core2
{
    public class NotificationsViewModel : RootViewModel
    {
        /// <summary>
        /// Tokens are kept here so the NotificationMessage subscription stays alive for the life of
        /// this view model.
        /// </summary>
        private readonly List<IDisposable> _tokens = new List<IDisposable>();
        private readonly IDatabaseService _dbService;
        private readonly IAggregateService _aggregateService;

        protected override string ScreenName => "Notifications";

        public ObservableCollection<NotificationItemViewModel> Notifications { get; set; }

        public NotificationsViewModel(IAggregateService aggregateService, IDatabaseService dbService, IMvxMessenger messenger) : base(aggregateService)
        {
            _aggregateService = aggregateService;
            _dbService = dbService;
            Notifications = new ObservableCollection<NotificationItemViewModel>();

            // Handled on the main thread; HandleNotifications reloads only for
            // NotificationCreated.
            _tokens.Add(messenger.SubscribeOnMainThread<NotificationMessage>(async (msg) => await HandleNotifications(msg)));
        }

        public async Task Init()
        {
            await ReloadData();
        }

        public ICommand AddNotificationCommand => new MvxCommand(() => _navigationService.Navigate<AddNotificationViewModel>());

        private async Task ReloadData()
        {
            var notifications = await _dbService.GetNotifications();

            // The bound collection is rebuilt inside a main-thread action.
            MvxSingleton<IMvxMainThreadDispatcher>.Instance.RequestMainThreadAction(() =>
            {
                Notifications.Clear();
                // -1 matches no day, so the first notification always gets a header. A header is
                // added whenever the day differs from the previous item, so grouping follows the
                // order the database service returns: days 1, 1, 3 give a Monday header, two rows,
                // a Wednesday header, one row.
                var lastDay = -1;

                foreach (var n in notifications)
                {
                    if (n.DayOfWeek != lastDay)
                    {
                        lastDay = n.DayOfWeek;
                        Notifications.Add(new NotificationItemViewModel(_aggregateService) { IsHeader = true, Header = DayToString(n.DayOfWeek) });
                    }

                    Notifications.Add(new NotificationItemViewModel(_aggregateService, n));
                }
            });

            // Raised so that bindings re-read ShowList and ShowMessage, which are computed from
            // Notifications.Count.
            await RaisePropertyChanged("ShowList");
            await RaisePropertyChanged("ShowMessage");
        }

        private string DayToString(int dayOfWeek)
        {
            // Days run from 1 (Monday) to 7 (Sunday), the numbering AddNotificationViewModel
            // stores; any other value throws InvalidOperationException.
            switch (dayOfWeek)
            {
                case 1:
                    return TextSources.notifications_mon.Translate();
                case 2:
                    return TextSources.notifications_tue.Translate();
                case 3:
                    return TextSources.notifications_wed.Translate();
                case 4:
                    return TextSources.notifications_thu.Translate();
                case 5:
                    return TextSources.notifications_fri.Translate();
                case 6:
                    return TextSources.notifications_sat.Translate();
                case 7:
                    return TextSources.notifications_sun.Translate();
                default:
                    throw new InvalidOperationException();
            }
        }

        private async Task HandleNotifications(NotificationMessage msg)
        {
            // Deleting a notification also publishes NotificationCreated, so this one check covers
            // both additions and deletions.
            if (msg.Notification == StandardMessages.NotificationCreated)
            {
                await ReloadData();
            }
        }

        /// <summary>
        /// Header rows are counted too, but a header is only added together with a notification, so
        /// zero still means no notifications.
        /// </summary>
        public bool ShowList => Notifications.Count > 0;

        public bool ShowMessage => Notifications.Count == 0;
    }

    /// <summary>
    /// One menu entry; SelectCommand navigates to the screen named by SystemName, passing a
    /// presentation bundle that carries the ClearStack flag key.
    /// </summary>
    public class MenuItem : MvxViewModel
    {
        private readonly IMvxNavigationService _navigationService;

        public string Title { get; set; }

        public string SystemName { get; set; }

        public MenuItem(string title, string systemName, IMvxNavigationService navigationService)
        {
            Title = title;
            SystemName = systemName;
            _navigationService = navigationService;

            SelectCommand = new MvxCommand(() =>
            {
                var presentationBundle = new MvxBundle(new Dictionary<string, string>
                {
                    { PresentationBundleFlagKeys.ClearStack, "" }
                });

                // Unknown system names fall through the switch and nothing happens; the navigation
                // task is not awaited.
                switch (SystemName)
                {
                    case "tables":
                        _navigationService.Navigate<TablesViewModel>(presentationBundle);
                        break;
                    case "history":
                        _navigationService.Navigate<HistoryViewModel>(presentationBundle);
                        break;
                    case "statistics":
                        _navigationService.Navigate<StatisticsViewModel>(presentationBundle);
                        break;
                    case "personalbest":
                        _navigationService.Navigate<PersonalBestViewModel>(presentationBundle);
                        break;
                    case "notifications":
                        _navigationService.Navigate<NotificationsViewModel>(presentationBundle);
                        break;
                    case "settings":
                        _navigationService.Navigate<SettingsViewModel>(presentationBundle);
                        break;
                    case "about":
                        _navigationService.Navigate<AboutViewModel>(presentationBundle);
                        break;
                    case "generate":
                        _navigationService.Navigate<GenerateTableViewModel>(presentationBundle);
                        break;
                }
            });
        }

        public IMvxCommand SelectCommand { get; set; }
    }

    public class AddNotificationViewModel : RootViewModel
    {
        private readonly IDatabaseService _dbService;
        private readonly IMvxMessenger _messenger;

        protected override string ScreenName => "Add Notification";

        public ICommand SaveCommand => new MvxAsyncCommand(DoSave);

        public ICommand CancelCommand => new MvxCommand(() => _navigationService.Close(this));

        /// <summary>
        /// D1 to D7 become the day numbers 1 to 7 in DoSave, which NotificationsViewModel shows as
        /// Monday to Sunday.
        /// </summary>
        public bool D1 { get; set; }
        public bool D2 { get; set; }
        public bool D3 { get; set; }
        public bool D4 { get; set; }
        public bool D5 { get; set; }
        public bool D6 { get; set; }
        public bool D7 { get; set; }

        public AddNotificationViewModel(IAggregateService aggregateService, IDatabaseService dbService, IMvxMessenger messenger) : base(aggregateService)
        {
            _dbService = dbService;
            _messenger = messenger;

            // New notifications default to 18:00.
            Time = new TimeSpan(18, 0, 0);
        }

        private TimeSpan _time;
        public TimeSpan Time
        {
            get => _time;
            set
            {
                // Notifications for Time and the derived TimeFormatted are raised on every
                // assignment, even when the value is unchanged.
                _time = value;
                RaisePropertyChanged("Time");
                RaisePropertyChanged("TimeFormatted");
            }
        }
        public string TimeFormatted => Time.FormatTimeForView();

        private async Task DoSave()
        {
            var days = new List<int>();
            if (D1)
                days.Add(1);
            if (D2)
                days.Add(2);
            if (D3)
                days.Add(3);
            if (D4)
                days.Add(4);
            if (D5)
                days.Add(5);
            if (D6)
                days.Add(6);
            if (D7)
                days.Add(7);

            // With no day ticked nothing is saved, and the screen stays open after the error
            // message.
            if (days.Count == 0)
            {
                await DisplayMessage(TextSources.notifications_nodays.Translate(), TextSources.error_title.Translate());
                return;
            }

            // One notification per ticked day, all at the same time: ticking D1 and D5 at 18:00
            // saves and schedules two notifications with DayOfWeek 1 and 5.
            foreach (var day in days)
            {
                var notification = new Notification
                {
                    Time = Time,
                    DayOfWeek = day
                };

                // The id returned by the save is copied onto the object only when the save left Id
                // unset, so scheduling and later deletes by Id.Value have an id.
                var id = await _dbService.SaveNotification(notification);
                if (!notification.Id.HasValue)
                    notification.Id = id;

                //schedule the notification
                Mvx.Resolve<INotificationService>().AddNotification(notification);
            }

            // Published after every day has been saved and scheduled; NotificationsViewModel
            // reloads its list when it receives this.
            _messenger.Publish(new NotificationMessage(this, StandardMessages.NotificationCreated));
            await _navigationService.Close(this);
        }
    }

    /// <summary>
    /// A list row. The single-argument constructor makes a header row with no Data, and the
    /// two-argument one wraps a saved notification.
    /// </summary>
    public class NotificationItemViewModel : RootViewModel
    {
        public Notification Data { get; set; }
        protected override string ScreenName => throw new NotImplementedException();

        private void InitCommands()
        {
            DeleteCommand = new MvxAsyncCommand(DeleteNotificationAction);
        }

        public NotificationItemViewModel(IAggregateService aggregateService) : base(aggregateService)
        {
            InitCommands();
        }

        public NotificationItemViewModel(IAggregateService aggregateService, Notification notification) : base(aggregateService)
        {
            Data = notification;
            InitCommands();
        }

        /// <summary>
        /// Dereferences Data, so it is only meaningful on non-header rows.
        /// </summary>
        public string Time => Data.Time.FormatTimeForView();

        public bool IsHeader { get; set; }

        public string Header { get; set; }

        public ICommand DeleteCommand { get; set; }

        /// <summary>
        /// Asks for confirmation first; a cancel leaves the notification untouched.
        /// </summary>
        private async Task DeleteNotificationAction()
        {
            var result = await DisplayConfirmAsync(TextSources.notifications_deleteconfirmation.Translate(), TextSources.notifications_deletetitle.Translate());
            if (!result)
                return;

            await DeleteWithoutNotification();
        }

        /// <summary>
        /// Deletes with no confirmation dialog: the scheduled notification is removed first, then
        /// the database row by Id, which must be set. NotificationCreated is then published, so the
        /// list view model reloads without this row.
        /// </summary>
        public async Task DeleteWithoutNotification()
        {
            var messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();

            Mvx.IoCProvider.Resolve<INotificationService>().RemoveNotification(Data);
            await Mvx.IoCProvider.Resolve<IDatabaseService>().DeleteNotification(Data.Id.Value);

            messenger.Publish(new NotificationMessage(this, StandardMessages.NotificationCreated));
        }
    }
}

/*
 * Supplies the side menu's items and handles a tap by publishing a CloseMenuMessage and then
 * running the chosen item's own command. The list is built in the constructor. It is rebuilt
 * whenever a LanguageChangedMessage arrives, so the titles are translated again in the new
 * language.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Cimbalino.Phone.Toolkit.Helpers;
using I18NPortable;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using STAmina.Core.ViewModels.About;
using STAmina.Core.ViewModels.Main;
using STAmina.Core.ViewModels.Settings;
using STAmina.Core.ViewModels.Tables;
using STAmina.Core2.Infrastructure.Messages;
using STAmina.Core4.Infrastructure.Messages;

namespace STAmina.Core2
{
    public class MenuViewModel : MvxViewModel
    {
        /// <summary>
        /// Keeping the token in a field keeps the language subscription alive; MvvmCross messenger
        /// subscriptions are weak by default and end when their token is collected.
        /// </summary>
        private readonly MvxSubscriptionToken _token;
        private readonly IMvxMessenger _messenger;

        public ICommand SelectMenuItemCommand => new MvxCommand<MenuItem>((item) =>
        {
            // The menu is told to close before the selected item's navigation starts.
            _messenger.Publish(new CloseMenuMessage(this));
            item.SelectCommand.Execute();
        });

        public OptimizedObservableCollection<MenuItem> MenuItems { get; set; }

        public MenuViewModel(IMvxMessenger messenger, IMvxNavigationService navigationService)
        {
            _messenger = messenger;

            InitiateMenu(navigationService);

            _token = _messenger.SubscribeOnMainThread<LanguageChangedMessage>(m =>
            {
                InitiateMenu(navigationService);
            });
        }

        private void InitiateMenu(IMvxNavigationService navigationService)
        {
            // Each system name must match a case in MenuItem's SelectCommand switch; an unmatched
            // name gives an item that does nothing when tapped.
            var menuItems = new List<MenuItem>
                            {
                                new MenuItem(TextSources.tables.Translate(), "tables", navigationService),
                                new MenuItem(TextSources.personalbest.Translate(), "personalbest", navigationService),
                                new MenuItem(TextSources.generate.Translate(), "generate", navigationService),
                                new MenuItem(TextSources.history.Translate(), "history", navigationService),
                                new MenuItem(TextSources.statistics.Translate(), "statistics", navigationService),
                                new MenuItem(TextSources.notifications.Translate(), "notifications", navigationService),
                                new MenuItem(TextSources.settings.Translate(), "settings", navigationService),
                                new MenuItem(TextSources.about.Translate(), "about", navigationService),
                            };

            // After the first build the existing collection is refilled in place with ReplaceWith
            // rather than swapped, so views bound to MenuItems keep the same instance.
            if (MenuItems == null)
                MenuItems = new OptimizedObservableCollection<MenuItem>(menuItems);
            else
                MenuItems.ReplaceWith(menuItems);
        }
    }
}

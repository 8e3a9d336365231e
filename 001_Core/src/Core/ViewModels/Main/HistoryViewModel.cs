/*
 * Shows the history list in pages read from the database and inserts a header row each time the
 * calendar month changes between consecutive items. Initialize loads a first page of 50. LoadMore
 * appends pages of 20 at an offset tracked by _itemsLoaded, and ReloadData resets the paging
 * fields and starts over. Items are deleted either directly or through a messenger request. A
 * deletion updates the list and database, publishes notifications and keeps the offset in step.
 * ShowNoHistoryMessage and its inverse drive the empty-state label.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Plugin.Messenger;
using STAmina.Core.Infrastructure;
using STAmina.Core.Infrastructure.Messages;
using STAmina.Core.Models;
using STAmina.Core.Services;
using STAmina.Core4.Services;

namespace STAmina.Core.ViewModels.Main
{
    public class HistoryViewModel : RootViewModel
    {
        private bool _initialized;
        private bool _isLoading;
        private IDisposable _token;

        private readonly IMvxMessenger _messenger;
        private readonly IDatabaseService _dbService;

        protected override string ScreenName => "History";

        private bool _showNoHistoryMessage;
        public bool ShowNoHistoryMessage
        {
            get => _showNoHistoryMessage;
            set
            {
                if (SetProperty(ref _showNoHistoryMessage, value))
                {
                    RaisePropertyChanged(() => HideNoHistoryMessage);
                }
            }
        }

        public bool HideNoHistoryMessage => !ShowNoHistoryMessage;

        public ObservableCollection<HistoryListItemViewModel> Items { get; set; }

        public HistoryViewModel(
            IAggregateService aggregateService,
            IDatabaseService dbService, 
            IMvxMessenger messenger) : base(aggregateService)
        {
            _dbService = dbService;
            _messenger = messenger;
            // Deletion requests arrive over the messenger, and the token is kept in a field so the
            // subscription stays alive. After each delete, _itemsLoaded drops by one so the next
            // LoadMore offset does not skip a database row.
            _token = messenger.Subscribe<DeleteHistoryRequestMessage>(async o =>
            {
                await DeleteHistoryItem(o.HistoryItem);
                _itemsLoaded--;
            });
            Items = new ObservableCollection<HistoryListItemViewModel>();
        }
        
        public override async Task Initialize()
        {
            await base.Initialize();

            await LoadInitialItems();
        }


        public async Task DeleteHistoryItem(HistoryListItemViewModel historyItem)
        {
            // The row leaves the list before the database call, so the UI updates at once.
            Items.Remove(historyItem);
            await _dbService.DeleteHistoryItem(historyItem.Data.Id);
            // Deleting a personal best publishes an extra notification ahead of the general
            // history-deleted one.
            if (historyItem.Data.HistoryType == Database.Enumerators.HistoryType.PersonalBest)
            {
                _messenger.Publish(
                    new NotificationMessage(
                        this,
                        StandardMessages.PersonalBestItemDeletedNotification));
            }
            _messenger.Publish(
                new NotificationMessage(this,
                    StandardMessages.HistoryItemDeletedNotification));
            
            // Month header rows are not counted. Once only headers remain, the empty-history
            // message shows even though the headers stay in Items.
            if (Items.Where(i => i.IsHeader == false).ToList().Count == 0)
            {
                // Show No History label
                ShowNoHistoryMessage = true;
            }
        }

        public async Task ReloadData()
        {
            // Paging state is reset on the main thread. This includes _lastMonth, so the first
            // reloaded item gets a fresh month header.
            InvokeOnMainThread(() =>
            {
                Items.Clear();
                _itemsLoaded = 0;
                _hasMore = true;
                _lastMonth = -1;
            });

            await LoadInitialItems();
        }

        private async Task LoadInitialItems()
        {
            Items.Clear();
            // The first page is 50 items from offset 0. A shorter page means the end has been
            // reached: for example, 37 items sets _hasMore to false.
            var items = await _dbService.GetHistoryItems(0, 50);

            _itemsLoaded = items.Count();
            if (_itemsLoaded < 50)
            {
                _hasMore = false;
            }

            InvokeOnMainThread(() =>
            {
                AddItems(items);
            });

            ShowNoHistoryMessage = (_itemsLoaded == 0);

            _initialized = true;
        }

        /// <summary>
        /// Database offset for the next page. It counts history rows fetched, not Items.Count,
        /// because Items also holds headers.
        /// </summary>
        private int _itemsLoaded = 0;
        /// <summary>
        /// Cleared when a page comes back short or empty, after which LoadMore does nothing.
        /// </summary>
        private bool _hasMore = true;
        /// <summary>
        /// Month key of the last header added, computed as Year*12+Month. A value of -1 means no
        /// header exists yet.
        /// </summary>
        private int _lastMonth = -1;

        public async Task LoadMore()
        {
            // Runs only after the first load, while more rows may exist and no other page request
            // is in flight.
            if (!_isLoading && _hasMore && _initialized)
            {
                _isLoading = true;

                // Later pages are 20 items from the current offset. Only an empty page ends paging
                // here.
                var items = await _dbService.GetHistoryItems(_itemsLoaded, 20);
                var itemsCount = items.Count();
                _itemsLoaded += itemsCount;
                if (itemsCount == 0)
                {
                    _hasMore = false;
                }

                InvokeOnMainThread(() =>
                {
                    AddItems(items);
                });

                _isLoading = false;
            }
        }

        private void AddItems(System.Collections.Generic.IEnumerable<HistoryListItem> data)
        {
            
            foreach (var item in data)
            {
                // The key gives each calendar month a distinct number: year 10 month 12 gives 132,
                // and year 11 month 1 gives 133. A header is inserted whenever the key differs
                // from the previous item's.
                if (_lastMonth != item.CreatedOn.Year * 12 + item.CreatedOn.Month)
                {
                    // Before a new header is added, the last row of the previous group is flagged
                    // LastInGroup. This is skipped when no group exists yet.
                    if (_lastMonth != -1)
                    {
                        Items[Items.Count - 1].LastInGroup = true;
                    }
                    Items.Add(new HistoryListItemViewModel(item.CreatedOn));
                    _lastMonth = item.CreatedOn.Year * 12 + item.CreatedOn.Month;
                }

                Items.Add(new HistoryListItemViewModel(item));
            }
        }
    }
}

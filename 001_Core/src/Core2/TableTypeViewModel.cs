/*
 * Lists five kinds of table and opens the matching add-table screen when one is picked. Each
 * TableTypeItem translates its title and description keys once, at construction, and its ToString
 * gives the title for plain list display. The back command closes this screen through the
 * navigation service.
 */
using System.Collections.Generic;
using System.Windows.Input;
using I18NPortable;
using MvvmCross.Commands;
using STAmina.Core.Database.Enumerators;
using STAmina.Core.ViewModels;
using STAmina.Core4.Services;

namespace STAmina.Core2
{
    public class TableTypeViewModel : RootViewModel
    {
        protected override string ScreenName => "Table Type";

        /// <summary>
        /// The list is built with the view model, so it holds the translations current at that
        /// moment.
        /// </summary>
        public List<TableTypeItem> TableTypes { get; } = new List<TableTypeItem>
        {
            new TableTypeItem(TableType.O2, "tabletype_o2title", "tabletype_o2desc"),
            new TableTypeItem(TableType.CO2, "tabletype_co2title", "tabletype_co2desc"),
            new TableTypeItem(TableType.Mix, "tabletype_mixtitle", "tabletype_mixdesc"),
            new TableTypeItem(TableType.Wonka, "tabletype_wonkatitle", "tabletype_wonkadesc"),
            new TableTypeItem(TableType.Custom, "tabletype_customtitle", "tabletype_customdesc")
        };

        /// <summary>
        /// Every read of this property creates a new command object. An item whose type the switch
        /// does not list opens nothing.
        /// </summary>
        public ICommand SelectTableTypeCommand => new MvxCommand<TableTypeItem>(item =>
        {
            switch (item.Type)
            {
                case TableType.O2:
                    _navigationService.Navigate<AddO2TableViewModel>();
                    break;
                case TableType.CO2:
                    _navigationService.Navigate<AddCO2TableViewModel>();
                    break;
                case TableType.Mix:
                    _navigationService.Navigate<AddMixTableViewModel>();
                    break;
                case TableType.Wonka:
                    _navigationService.Navigate<AddWonkaTableViewModel>();
                    break;
                case TableType.Custom:
                    _navigationService.Navigate<AddCustomTableViewModel>();
                    break;
            }
        });

        public ICommand BackCommand => new MvxCommand(() => _navigationService.Close(this));

        public TableTypeViewModel(IAggregateService aggregateService) : base(aggregateService)
        {
        }
    }

    public class TableTypeItem
    {
        public TableType Type { get; }

        public string Title { get; }

        public string Description { get; }

        public TableTypeItem(TableType type, string titleKey, string descriptionKey)
        {
            Type = type;
            // Translate is I18NPortable's string extension, which looks the key up in the current
            // locale.
            Title = titleKey.Translate();
            Description = descriptionKey.Translate();
        }

        public override string ToString()
        {
            return Title;
        }
    }
}

/*
 * Wraps one history entry, or a month header, for a history list. The DateTime constructor builds
 * a header row with a month-and-year label. The HistoryListItem constructor builds a data row
 * whose computed properties map the entry's HistoryType and table type to an icon, image path,
 * colours, interval kinds and formatted texts. Deleting a row does not touch storage here; it
 * publishes a DeleteHistoryRequestMessage through the MvvmCross messenger, so a subscriber
 * elsewhere acts on it. Header rows leave Data and DeleteHistoryItemCommand unset, so only
 * IsHeader and HeaderDate carry values for them.
 */
namespace STAmina.Core.ViewModels.Main
{
    using System;
    using System.Globalization;
    using System.Windows.Input;
    using MvvmCross;
    using MvvmCross.Commands;
    using MvvmCross.Plugin.Messenger;
    using MvvmCross.UI;
    using Models;
    using Infrastructure;
    using Database.Enumerators;
    using I18NPortable;
    using Infrastructure.Messages;

    public class HistoryListItemViewModel
    {
        public ICommand DeleteHistoryItemCommand { get; set; }

        public HistoryListItem Data { get; set; }

        public bool IsHeader { get; set; }

        public string HeaderDate { get; set; }

        public bool LastInGroup { get; set; }

        public HistoryListItemViewModel(DateTime date)
        {
            IsHeader = true;

            // A fixed en-US culture keeps the month name in English whatever the device language,
            // producing the full month name, a space, then the year.
            var myCultureInfo = new CultureInfo("en-Us");
            HeaderDate = $"{date.ToString("MMMM", myCultureInfo)} {date.Year.ToString()}";
        }

        public HistoryListItemViewModel(HistoryListItem data)
        {
            IsHeader = false;
            Data = data;
            // The constructors here set this command only for data rows, never for header rows.
            DeleteHistoryItemCommand = new MvxCommand(DeleteHistoryItemAction);
        }

        private void DeleteHistoryItemAction()
        {
            // The messenger is resolved from the IoC container at call time, and this row is
            // passed for both arguments of the message so the receiver can tell which entry is
            // meant.
            Mvx.IoCProvider.Resolve<IMvxMessenger>()
                .Publish(new DeleteHistoryRequestMessage(this, this));
        }

        /// <summary>
        /// IsTable counts every non-personal-best type as a table, whereas ShowTableInfo below
        /// requires exactly HistoryType.Table.
        /// </summary>
        public bool IsTable => Data.HistoryType != HistoryType.PersonalBest;
        public bool IsPersonalBest => Data.HistoryType == HistoryType.PersonalBest;

        public string ItemImagePath
        {
            get
            {
                // Personal-best entries are decided before the switch, so TableCompleted is read
                // only for the other entries.
                if (Data.HistoryType == HistoryType.PersonalBest)
                {
                    return "/Assets/Images/History/pb-62x62.png";
                }

                switch (Data.TableCompleted.TableType)
                {
                    case TableType.O2:
                        return "/Assets/Images/History/o2-62x62.png";
                    case TableType.CO2:
                        return "/Assets/Images/History/co2-62x62.png";
                    case TableType.Custom:
                        return "/Assets/Images/History/my-62x62.png";
                    default:
                        throw new Exception("Not supported table type");
                }
            }
        }

        public HistoryIconType HistoryIcon
        {
            get
            {
                if (Data.HistoryType == HistoryType.PersonalBest)
                {
                    return HistoryIconType.PersonalBest;
                }

                switch (Data.TableCompleted.TableType)
                {
                    case TableType.O2: return HistoryIconType.O2;
                    case TableType.CO2: return HistoryIconType.CO2;
                    case TableType.Mix: return HistoryIconType.Mix;
                    case TableType.Wonka: return HistoryIconType.Wonka;
                    case TableType.Custom: return HistoryIconType.Custom;
                    default:
                        throw new Exception("Not supported table type");
                }
            }
        }

        /// <summary>
        /// The two flags test HistoryType against different values, so a type that is neither Table
        /// nor PersonalBest shows neither block.
        /// </summary>
        public bool ShowTableInfo => Data.HistoryType == HistoryType.Table;
        public bool ShowPersonalBestInfo => Data.HistoryType == HistoryType.PersonalBest;

        /// <summary>
        /// The two info colours mirror each other: TableInfo1Foreground is red for O2 and green for
        /// other tables, and TableInfo2Foreground is the reverse; personal bests are white in both.
        /// </summary>
        public MvxColor TableInfo1Foreground
        {
            get
            {
                if (Data.HistoryType == HistoryType.PersonalBest)
                {
                    return App.ColorWhite;
                }
                else if (Data.TableCompleted.TableType == TableType.O2)
                {
                    return App.ColorRed;
                }
                else
                {
                    return App.ColorGreen;
                }
            }
        }

        public MvxColor TableInfo2Foreground
        {
            get
            {
                if (Data.HistoryType == HistoryType.PersonalBest)
                {
                    return App.ColorWhite;
                }
                else if (Data.TableCompleted.TableType == TableType.O2)
                {
                    return App.ColorGreen;
                }
                else
                {
                    return App.ColorRed;
                }
            }
        }

        public string TableRounds
        {
            // Personal bests have no rounds and show an empty string.
            get { return Data.HistoryType != HistoryType.PersonalBest ? Data.TableCompleted.Rounds.ToString() : string.Empty; }
        }

        public string TableInfo1
        {
            get
            {
                if (Data.HistoryType == HistoryType.PersonalBest)
                {
                    return Data.PersonalBestTime.Format();
                }

                // Slot 1 holds apnea for O2, Mix and Wonka, and rest for CO2 and Custom;
                // TableInfo2 takes the other value, so a table row shows both durations.
                switch (Data.TableCompleted.TableType)
                {
                    case TableType.O2:
                        return Data.TableCompleted.ApneaFormattedString;
                    case TableType.CO2:
                        return Data.TableCompleted.RestFormattedString;
                    case TableType.Mix:
                        return Data.TableCompleted.ApneaFormattedString;
                    case TableType.Wonka:
                        return Data.TableCompleted.ApneaFormattedString;
                    case TableType.Custom:
                        return Data.TableCompleted.RestFormattedString;
                    default:
                        throw new Exception("Unknown table type");
                }
            }
        }

        public string TableInfo2
        {
            get
            {
                if (Data.HistoryType == HistoryType.PersonalBest)
                {
                    return string.Empty;
                }

                switch (Data.TableCompleted.TableType)
                {
                    case TableType.O2:
                        return Data.TableCompleted.RestFormattedString;
                    case TableType.CO2:
                        return Data.TableCompleted.ApneaFormattedString;
                    case TableType.Mix:
                        return Data.TableCompleted.RestFormattedString;
                    case TableType.Wonka:
                        return Data.TableCompleted.RestFormattedString;
                    case TableType.Custom:
                        return Data.TableCompleted.ApneaFormattedString;
                    default:
                        throw new Exception("Unknown table type");
                }
            }
        }

        /// <summary>
        /// Follows the same split as TableInfo1 and TableInfo2: CO2 and Custom lead with Rest, and
        /// every other table type leads with Apnea.
        /// </summary>
        public IntervalTypeEnum TableInfo1IntervalType => Data.TableCompleted.TableType == TableType.CO2 || Data.TableCompleted.TableType == TableType.Custom ? IntervalTypeEnum.Rest : IntervalTypeEnum.Apnea;
        public IntervalTypeEnum TableInfo2IntervalType => Data.TableCompleted.TableType == TableType.CO2 || Data.TableCompleted.TableType == TableType.Custom ? IntervalTypeEnum.Apnea : IntervalTypeEnum.Rest;

        public string DayCompleted => Data.CreatedOn.Day.ToString();
        /// <summary>
        /// Takes the first three letters of the English DayOfWeek enum name, so Wednesday becomes
        /// "Wed"; it is not localised.
        /// </summary>
        public string DayOfWeekCompleted => Data.CreatedOn.DayOfWeek.ToString().Substring(0, 3);
        /// <summary>
        /// "g" is the current culture's short date plus short time pattern.
        /// </summary>
        public string DateCompleted => Data.CreatedOn.ToString("g");
        public string DateCompletedFormatted => Data.CreatedOn.ToHourlyDateTime();
        public string PersonalBestTimeFormatted => Data.PersonalBestTime.FormatForView();
        /// <summary>
        /// A null PercentCompleted shows as "0%"; personal-best rows show their formatted time here
        /// instead of a percentage.
        /// </summary>
        public string PercentCompleted => Data.HistoryType != HistoryType.PersonalBest ? $"{Data.PercentCompleted ?? 0}%" : Data.PersonalBestTime.FormatForView();
        public string Name => Data.HistoryType != HistoryType.PersonalBest ? Data.TableCompleted.Name : "pbattempt_title".Translate();
        /// <summary>
        /// An entry at 80 percent on a table named X gives "&lt;short date&gt;, 80% — X". Personal
        /// bests use a fixed English suffix, not the translated title that Name uses.
        /// </summary>
        public string Line1Text => Data.HistoryType != HistoryType.PersonalBest
            ? string.Format("{0}, {1}% — {2}", Data.CreatedOn.ToString("d"), Data.PercentCompleted ?? 0, Data.TableCompleted.Name)
            : string.Format("{0} — Personal best", Data.CreatedOn.ToString("d"));
    }
}

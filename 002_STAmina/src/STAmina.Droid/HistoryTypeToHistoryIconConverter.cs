/*
 * An MvvmCross value converter that turns a HistoryIconType into a fixed integer for a bound view.
 * Only the forward direction works, because ConvertBack throws NotImplementedException.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;
using STAmina.Core.Database.Enumerators;
using MvvmCross.Platforms.Android.Binding.Target;

namespace STAmina.Droid
{
    public class HistoryTypeToHistoryIconConverter : IMvxValueConverter
    {
        //Enduro 2130837642
        //Hold 2130837643
        //Hybrid 2130837644
        //Tabata 2130837645
        //Breath 2130837646
        //Wonka 2130837647

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Each listed enum value returns the integer paired with it in the comment block
            // above, and Continuous takes the value listed there as Enduro. Any other value
            // reaches the default branch and throws InvalidOperationException, and a null value
            // fails at the unboxing cast.
            switch((HistoryIconType)value)
            {
                case HistoryIconType.Continuous: 
                    return 2130837642;

                case HistoryIconType.Breath:
                    return 2130837646;

                case HistoryIconType.Hold:
                    return 2130837643;

                case HistoryIconType.Hybrid:
                    return 2130837644;

                case HistoryIconType.Tabata:
                    return 2130837645;

                case HistoryIconType.Wonka:
                    return 2130837647;

                default:
                    throw new InvalidOperationException();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

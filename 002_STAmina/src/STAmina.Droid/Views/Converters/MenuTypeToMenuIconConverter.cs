/*
 * Maps a menu type key to the name of its icon resource for MvvmCross bindings; for example,
 * "history" becomes "ic_history". Only one-way conversion is supported, and ConvertBack always
 * throws.
 */
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace STAmina.Droid
{
    public class MenuTypeToMenuIconConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value throws InvalidCastException; null passes the cast and falls
            // through to default.
            switch ((string)value)
            {
                case "tables":
                    return "ic_tables";
                case "personalbest":
                    return "ic_personal_best";
                case "history":
                    return "ic_history";
                case "statistics":
                    return "ic_statistics";
                case "notifications":
                    return "ic_notifications";
                case "about":
                    return "ic_about";
                case "settings":
                    return "ic_settings";
                // Any unknown key, including case variants such as "Tables", throws instead of
                // returning a fallback icon.
                default:
                    throw new InvalidOperationException();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Each constant's value equals its own name. Code can therefore refer to a locale text through a
 * checked identifier instead of a bare string literal.
 */
namespace STAmina.Core2
{
    // The keys of the texts in the locale files.
    public static class TextSources
    {
        /// <summary>
        /// These are const fields, so their values are copied into each calling assembly at compile
        /// time; changing one means rebuilding those callers.
        /// </summary>
        public const string about = "about";
        public const string error_title = "error_title";
        public const string generate = "generate";
        public const string generate_difficultyeasy = "generate_difficultyeasy";
        public const string generate_difficultyhard = "generate_difficultyhard";
        public const string generate_difficultynormal = "generate_difficultynormal";
        public const string generate_loading = "generate_loading";
        public const string history = "history";
        public const string notifications = "notifications";
        public const string notifications_deleteconfirmation = "notifications_deleteconfirmation";
        public const string notifications_deletetitle = "notifications_deletetitle";
        /// <summary>
        /// Like every key here, the weekday keys are in alphabetical order, not week order.
        /// </summary>
        public const string notifications_fri = "notifications_fri";
        public const string notifications_mon = "notifications_mon";
        public const string notifications_nodays = "notifications_nodays";
        public const string notifications_sat = "notifications_sat";
        public const string notifications_sun = "notifications_sun";
        public const string notifications_thu = "notifications_thu";
        public const string notifications_tue = "notifications_tue";
        public const string notifications_wed = "notifications_wed";
        public const string personalbest = "personalbest";
        public const string settings = "settings";
        public const string statistics = "statistics";
        public const string tables = "tables";
        public const string wonka_1stcontr = "wonka_1stcontr";
        public const string wonka_contraction_short = "wonka_contraction_short";
        public const string wonka_helptext = "wonka_helptext";
        public const string wonka_hold = "wonka_hold";
        public const string wonka_roundhelp = "wonka_roundhelp";
    }
}

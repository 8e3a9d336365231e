/*
 * Maps a locale code to a pluralization strategy. Matching is exact and case-sensitive, so "RU",
 * "ru-RU" or null all fall to the English rules.
 */
namespace STAmina.Core4.Services.Pluralization
{
    public static class Pluralizator
    {
        public static IPluralizator GetPluralizator(string locale)
        {
            switch (locale)
            {
                case "ru":
                    return new Pluralizator_ru();

                case "fr":
                    return new Pluralizator_fr();

                case "de":
                    return new Pluralizator_de();

                case "it":
                    return new Pluralizator_it();

                default:
                    return new Pluralizator_en();
            }
        }
    }
}

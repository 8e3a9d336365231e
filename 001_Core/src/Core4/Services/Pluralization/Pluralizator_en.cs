/*
 * Picks the one key only for exactly 1 and the few key otherwise, so 0 or 7 give few. The many key
 * is never used.
 */
using I18NPortable;

namespace STAmina.Core4.Services.Pluralization
{
    public class Pluralizator_en : IPluralizator
    {
        public string Pluralize(int number, string one, string few, string many)
        {
            if (number == 1)
            {
                return one.Translate();
            }

            return few.Translate();
        }
    }
}

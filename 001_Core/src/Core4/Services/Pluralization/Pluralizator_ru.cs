/*
 * Chooses among three keys from the last one or two digits, then translates the chosen key.
 */
using I18NPortable;

namespace STAmina.Core4.Services.Pluralization
{
    public class Pluralizator_ru : IPluralizator
    {
        public string Pluralize(int number, string one, string few, string many)
        {
            // Numbers ending in 11 to 14 take many even though their last digit is 1 to 4. So 112
            // gives many, while 21 gives one.
            if (number % 100 >= 11 && number % 100 <= 14)
            {
                return many.Translate();
            }

            var lastDigit = number % 10;

            // Negative numbers leave negative remainders and land in default, so -1 yields many.
            switch (lastDigit)
            {
                case 1:
                    return one.Translate();
                case 2:
                case 3:
                case 4:
                    return few.Translate();
                default:
                    return many.Translate();
            }
        }
    }
}

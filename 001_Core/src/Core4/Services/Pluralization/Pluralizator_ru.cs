using I18NPortable;

namespace STAmina.Core4.Services.Pluralization
{
    public class Pluralizator_ru : IPluralizator
    {
        public string Pluralize(int number, string v1, string v2, string v3)
        {
            if (number >= 11 && number <= 14)
            {
                return v3.Translate();
            }

            var lastDigit = number % 10;

            switch (lastDigit)
            {
                case 1:
                    return v1.Translate();
                case 2:
                case 3:
                case 4:
                    return v2.Translate();
                default:
                    return v3.Translate();
            }
        }
    }
}

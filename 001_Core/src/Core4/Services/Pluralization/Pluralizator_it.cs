using I18NPortable;

namespace STAmina.Core4.Services.Pluralization
{
    public class Pluralizator_it : IPluralizator
    {
        public string Pluralize(int number, string v1, string v2, string v3)
        {
            if (number == 0 || number == 1)
            {
                return v1.Translate();
            }

            return v2.Translate();
        }
    }
}

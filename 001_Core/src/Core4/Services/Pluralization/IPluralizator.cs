/*
 * Picks one of three word forms (one, few, many) for a number.
 */
namespace STAmina.Core4.Services.Pluralization
{
    public interface IPluralizator
    {
        string Pluralize(int number, string one, string few, string many);
    }
}

/*
 * Eleven icon kinds for history entries, with explicit values 0 to 10.
 */
namespace STAmina.Core.Database.Enumerators
{
    public enum HistoryIconType
    {
        PersonalBest = 0,
        O2 = 1,
        CO2 = 2,
        Mix = 3,
        Wonka = 4,
        Custom = 5,
        Continuous = 6,
        Breath = 7,
        Hold = 8,
        Hybrid = 9,
        Tabata = 10
    }
}

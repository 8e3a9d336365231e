/*
 * Tells whether a history entry records a personal best or a table.
 */
namespace STAmina.Core.Database.Enumerators
{
    public enum HistoryType
    {
        PersonalBest = 0,
        Table = 1
    }
}

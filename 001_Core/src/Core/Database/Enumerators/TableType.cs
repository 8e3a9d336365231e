/*
 * The five kinds of exercise table, kept in ExerciseTable.ExerciseTableType.
 */
namespace STAmina.Core.Database.Enumerators
{
    public enum TableType
    {
        O2 = 0,
        CO2 = 1,
        Mix = 2,
        Custom = 3,
        Wonka = 4
    }
}

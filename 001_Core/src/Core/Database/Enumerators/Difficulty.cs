/*
 * Three difficulty levels with explicit values from 0 (Easy) to 2 (Hard).
 */
namespace STAmina.Core.Database.Enumerators
{
    public enum Difficulty
    {
        Easy = 0,
        Normal = 1,
        Hard = 2
    }
}

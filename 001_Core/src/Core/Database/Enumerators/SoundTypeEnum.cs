/*
 * Two ways of timing a sound: from the start or from the end.
 */
namespace STAmina.Core.Database.Enumerators
{
    public enum SoundTypeEnum
    {
        FromStart = 0,
        FromEnd = 1
    }
}

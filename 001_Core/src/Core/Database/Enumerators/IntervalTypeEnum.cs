/*
 * The kind of interval a history interval records: apnea or rest.
 */
namespace STAmina.Core.Database.Enumerators
{
    public enum IntervalTypeEnum
    {
        Apnea = 0,
        Rest = 1
    }
}

/*
 * Integer settings for O2 and CO2 tables: apnea limits, round counts, rest times and deltas.
 */
namespace STAmina.Core2
{
    public interface IDifficultyConfiguration
    {
        int O2MaxApnea { get; }
        int O2Rounds { get; }
        int O2ApneaDelta { get; }
        int O2Rest { get; }

        int CO2MaxApnea { get; }
        int CO2Rounds { get; }
        int CO2MinRest { get; }
        int CO2RestDelta { get; }
    }
}

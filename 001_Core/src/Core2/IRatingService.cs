/*
 * Contract with a single Rate action that takes no arguments.
 */
namespace STAmina.Core2
{
    public interface IRatingService
    {
        void Rate();
    }
}

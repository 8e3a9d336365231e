/*
 * Vibration contract; Shake takes its length as a double.
 */
namespace STAmina.Core3.Services
{
    public interface IVibrate
    {
        void Shake(double length);
    }
}

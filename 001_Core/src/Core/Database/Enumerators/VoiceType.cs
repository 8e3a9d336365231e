/*
 * Voice choice with fixed numeric values; zero means voice is off.
 */
namespace STAmina.Core.Database.Enumerators
{
    public enum VoiceType
    {
        Off = 0,
        She = 1,
        He = 2
    }
}

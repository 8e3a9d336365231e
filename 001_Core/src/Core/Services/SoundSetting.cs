/*
 * Immutable sound cue for an interval: the file to play and the second it fires on, counted from
 * the interval's end or from its start according to SoundType.
 */
using STAmina.Core.Database.Enumerators;

namespace STAmina.Core.Services
{
    public class SoundSetting
    {
        public int SecondsTillEnd { get; private set; }
        
        public string Path { get; private set; }

        public SoundTypeEnum SoundType { get; private set; }


        public SoundSetting(int seconds, string path, SoundTypeEnum soundType)
        {
            SecondsTillEnd = seconds;
            SoundType = soundType;
            Path = path;
        }
    }
}

/*
 * Holds one static, writable integer version number that starts at 1.
 */
namespace STAmina.Core3.Constants
{
    public static class EnvironmentConstants
    {
        public static int VersionNumber = 1;
    }
}

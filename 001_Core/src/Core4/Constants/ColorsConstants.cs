/*
 * Hex colour strings that ResultDrawingHelper parses with SKColor.TryParse for the share image.
 */
namespace STAmina.Core4.Constants
{
    public static class ColorsConstants
    {
        public static string ApneaColor = "#fe9e9f";
        public static string RestColor = "#afffb5";
        public static string ResultHeaderColor = "#E6E6E6";
        public static string ResultO2Color = "#55A9FC";
    }
}

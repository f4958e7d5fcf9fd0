/*
 * Holds three string constants, each equal to its own field name, for use as clipboard format
 * names.
 */
namespace DalroTo.AutoConnect.MMC
{
    internal static class ClipBoardFormats
    {
        public const string sFENNOLIO2_GPO_GUID = "FENNOLIO2_GPO_GUID";
        public const string sFENNOLIO2_GPO_DSPATH = "FENNOLIO2_GPO_DSPATH";
        public const string sFENNOLIO2_GPO_IGPEINFORMATION = "FENNOLIO2_GPO_IGPEINFORMATION";
    }
}

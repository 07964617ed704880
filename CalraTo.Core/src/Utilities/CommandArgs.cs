/*
 * Process-wide static settings; providers read ClientID, Source and RootFolderPath during
 * construction, so these must be set beforehand.
 */
namespace CalraTo.Utilities
{
    public static class CommandArgs
    {
        public static string ClientID { set; get; }
        public static Sources Source { set; get; }
        public static bool FromEditor { set; get; }
        public static bool Release { set; get; }
        public static Providers.ProviderTypes ProviderType { set; get; }
        public static string RootFolderPath { set; get; }
    }
}

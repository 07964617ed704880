using System;
using System.IO;
using Microsoft.Win32;

namespace CalraTo.Utilities
{
    public enum Sources
    {
        DEV,
        RELEASE
    }

    public static class SourceSelector
    {
        public const string FILE_NAME = "source.txt";

        /// <summary>
        /// The path argument is ignored; the value comes only from CommandArgs.Source.
        /// </summary>
        public static Sources GetSources(string path = "")
        {
            return Utilities.CommandArgs.Source;
        }

        /// <summary>
        /// Writes "DEV" or "RELEASE" to source.txt, and any unknown value counts as RELEASE.
        /// GetSources never reads this file back.
        /// </summary>
        public static void SetSource(Sources source, string path = "")
        {
            string val = "RELEASE";
            path = Path.Combine(path, FILE_NAME);

            switch (source)
            {
                case Sources.DEV:
                    {
                        val = "DEV";
                        break;
                    }

                case Sources.RELEASE:
                    {
                        val = "RELEASE";
                        break;
                    }

                default:
                    {
                        val = "RELEASE";
                        break;
                    }
            }

            using (StreamWriter writer = new StreamWriter(path))
            {
                writer.Write(val);
            }
        }
    }

    public static class WebBrowserUtilities
    {
        private static void SetBrowserFeatureControlKey(string feature, string appName, uint value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(
                @"Software\Microsoft\Internet Explorer\Main\FeatureControl\" + feature,
                RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                key.SetValue(appName, value, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// Registers the current executable under FEATURE_BROWSER_EMULATION so the hosted
        /// WebBrowser control renders with the installed IE engine rather than IE7 mode.
        /// </summary>
        public static void SetBrowserFeatureControl()
        {
            var fileName = System.IO.Path.GetFileName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);

            // Skips designer and IDE processes so the setting is not written for them.
            if (String.Compare(fileName, "devenv.exe", true) == 0 || String.Compare(fileName, "XDesProc.exe", true) == 0)
                return;


            SetBrowserFeatureControlKey("FEATURE_BROWSER_EMULATION", fileName, GetBrowserEmulationMode());
        }

        /// <summary>
        /// Reads the major version from svcVersion, falling back to Version. A missing Internet
        /// Explorer key makes ieKey null and throws.
        /// </summary>
        private static UInt32 GetBrowserEmulationMode()
        {
            int browserVersion = 7;
            using (var ieKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer",
                RegistryKeyPermissionCheck.ReadSubTree,
                System.Security.AccessControl.RegistryRights.QueryValues))
            {
                var version = ieKey.GetValue("svcVersion");
                if (null == version)
                {
                    version = ieKey.GetValue("Version");
                    if (null == version)
                        throw new ApplicationException("Microsoft Internet Explorer is required!");
                }
                // If parsing fails, TryParse sets browserVersion to 0, which maps to the 11000
                // default.
                int.TryParse(version.ToString().Split('.')[0], out browserVersion);
            }

            // Any version not listed below, including 11 and newer, gets 11000.
            UInt32 mode = 11000; // Internet Explorer 11. Webpages containing standards-based !DOCTYPE directives are displayed in IE11 Standards mode.
            switch (browserVersion)
            {
                case 7:
                    mode = 7000; // Webpages containing standards-based !DOCTYPE directives are displayed in IE7 Standards mode. Default value for applications hosting the WebBrowser Control.
                    break;
                case 8:
                    mode = 8000; // Webpages containing standards-based !DOCTYPE directives are displayed in IE8 mode. Default value for Internet Explorer 8
                    break;
                case 9:
                    mode = 9000; // Internet Explorer 9. Webpages containing standards-based !DOCTYPE directives are displayed in IE9 mode. Default value for Internet Explorer 9.
                    break;
                case 10:
                    mode = 10000; // Internet Explorer 10. Webpages containing standards-based !DOCTYPE directives are displayed in IE10 mode. Default value for Internet Explorer 10.
                    break;
            }

            return mode;
        }
    }
}

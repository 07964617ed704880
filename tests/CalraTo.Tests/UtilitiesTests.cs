/*
 * Tests the source file, the Unity player key lookup and the browser emulation setting against the
 * real temp folder and Windows registry, removing what each test wrote in a finally block. The
 * emulation test writes under LocalMachine, which needs the rights to do so.
 */
using System;
using System.Diagnostics;
using System.IO;
using CalraTo.Utilities;
using Microsoft.Win32;
using Xunit;

namespace CalraTo.Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void SourceSelectorWritesTheSourceButReadsCommandArgs()
        {
            string folder = Path.GetTempPath();
            string file = Path.Combine(folder, SourceSelector.FILE_NAME);
            try
            {
                SourceSelector.SetSource(Sources.DEV, folder);
                // The file holds just the enum name, with no line break.
                Assert.Equal("DEV", File.ReadAllText(file));

                SourceSelector.SetSource(Sources.RELEASE, folder);
                Assert.Equal("RELEASE", File.ReadAllText(file));

                CommandArgs.Source = Sources.DEV;
                // The file now says RELEASE, yet DEV is expected, so the result follows
                // CommandArgs.Source and not the file.
                Assert.Equal(Sources.DEV, SourceSelector.GetSources(folder));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void UnityRegistryKeyIsReadUnderItsHashedName()
        {
            const string path = @"Software\CalraTo.Tests\Player";
            try
            {
                using (var key = Registry.CurrentUser.CreateSubKey(path))
                {
                    // The value is stored under the name a plus the suffix the lookup is expected
                    // to add; given only a, the lookup must find it.
                    key.SetValue("a_h177604", "signed in");
                }

                Assert.Equal("signed in", RegistryUtilities.GetUnityRegistryKeyCU(path, "a"));
                // A key that does not exist gives null rather than an exception.
                Assert.Null(RegistryUtilities.GetUnityRegistryKeyCU(@"Software\CalraTo.Tests\Missing", "a"));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\CalraTo.Tests", false);
            }
        }

        [Fact]
        public void BrowserEmulationFollowsTheInstalledInternetExplorer()
        {
            const string iePath = @"SOFTWARE\Microsoft\Internet Explorer";
            const string featurePath = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";
            // Emulation values are expected under the file name of the running test host's
            // executable.
            string exe = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
            try
            {
                using (var key = Registry.LocalMachine.CreateSubKey(iePath))
                {
                    key.SetValue("svcVersion", "9.0.8112.16421");
                }

                WebBrowserUtilities.SetBrowserFeatureControl();

                using (var key = Registry.CurrentUser.OpenSubKey(featurePath))
                {
                    // An installed major version of 9 is expected to map to 9000.
                    Assert.Equal(9000, key.GetValue(exe));
                }
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(iePath, false);
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Internet Explorer", false);
            }
        }
    }
}

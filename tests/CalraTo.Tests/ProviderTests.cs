/*
 * Tests the sign-in providers by feeding them navigation addresses and reading back the result
 * file they are expected to write in the Temp folder under a fresh root. The constructor sets the
 * static CommandArgs as the app's startup parsing would, and Dispose removes the whole root, so
 * each test starts with no result file. Success and failure addresses are checked for the saved
 * status, tokens, expiry, reason and provider name, and for which event fires.
 */
using System;
using System.IO;
using CalraTo.Providers;
using CalraTo.Utilities;
using Xunit;

// CommandArgs is static and every provider reads it, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CalraTo.Tests
{
    public class ProviderTests : IDisposable
    {
        private const string DevUrl = "https://dev-teams.sample-host.example/";

        /// <summary>
        /// A GUID in N format is 32 hex digits with no hyphens, which gives each test instance its
        /// own root.
        /// </summary>
        private readonly string m_Root = Path.Combine(Path.GetTempPath(), "CalraTo.Tests." + Guid.NewGuid().ToString("N"));

        private string TempFolder => Path.Combine(m_Root, "Temp");

        public ProviderTests()
        {
            // CreateDirectory also creates the missing root above Temp.
            Directory.CreateDirectory(TempFolder);

            // As MainWindow.CheckArguments leaves them for "-c client42 -s DEV -r 0 -f ROOT".
            CommandArgs.ClientID = "client42";
            CommandArgs.Source = Sources.DEV;
            CommandArgs.Release = false;
            CommandArgs.RootFolderPath = m_Root;
        }

        public void Dispose()
        {
            Directory.Delete(m_Root, true);
        }

        [Fact]
        public void SalesForceSignIn()
        {
            var provider = new SalesForceProvider(CommandArgs.Release);

            Assert.Equal(DevUrl + "Account/ExternalLogin?provider=Salesforce&clientId=client42", provider.LOGIN_URL);
            AssertSignIn(provider, "salesforce");
        }

        [Fact]
        public void PipeDriveSignInLeavesAnEmptyClientIdOff()
        {
            // With an empty client ID, the expected login address ends at the provider name, with
            // no clientId parameter.
            CommandArgs.ClientID = "";
            var provider = new PipeDriveProvider((uri) => { }, CommandArgs.Release);

            Assert.Equal(DevUrl + "Account/ExternalLogin?provider=Pipedrive", provider.LOGIN_URL);
            AssertSignIn(provider, "pipedrive");
        }

        [Fact]
        public void OnlyAWellFormedSuccessAddressIsSaved()
        {
            var provider = new PipeDriveProvider((uri) => { }, CommandArgs.Release);
            int events = 0;
            provider.OnLoginSucces += (sender, e) => events++;
            provider.OnLoginFailed += (sender, e) => events++;
            string file = Path.Combine(TempFolder, "externalLogin.json");

            // Reaching the login page itself is expected to save nothing.
            provider.OnNavigate(this, new Uri(provider.LOGIN_URL));
            Assert.False(File.Exists(file));

            // A non-numeric expires_in is expected to throw FormatException before any file is
            // written or either event fires; both handlers count into events, so 0 means neither
            // ran.
            Assert.Throws<FormatException>(() => Navigate(provider, DevUrl + "Account/ExternalLoginSuccess?accessToken=A&expires_in=soon"));
            Assert.False(File.Exists(file));
            Assert.Equal(0, events);

            ExternalLoginData data = Navigate(provider, DevUrl + "Account/ExternalLoginSuccess?accessToken=A2&expires_in=60");
            Assert.Equal(LoginStatus.SUCCESS, data.LoginStatus);
            Assert.Equal("A2", data.AccessToken);
            // An address with no refreshToken is expected to save an empty string, not null.
            Assert.Equal("", data.RefreshToken);
            Assert.Equal(60, data.ExpiresIn);

            // Loading an empty file must leave the fields that were already loaded, so AccessToken
            // stays A2.
            File.WriteAllText(file, "");
            data.Load(TempFolder);
            Assert.Equal("A2", data.AccessToken);
        }

        private void AssertSignIn(Provider provider, string name)
        {
            int succeeded = 0, failed = 0;
            provider.OnLoginSucces += (sender, e) => succeeded++;
            provider.OnLoginFailed += (sender, e) => failed++;

            ExternalLoginData data = Navigate(provider, DevUrl + "Account/ExternalLoginSuccess?accessToken=A1&refreshToken=R1&expires_in=3600");
            Assert.Equal(LoginStatus.SUCCESS, data.LoginStatus);
            Assert.Equal("A1", data.AccessToken);
            Assert.Equal("R1", data.RefreshToken);
            Assert.Equal(3600, data.ExpiresIn);
            Assert.Equal(name, data.Provider);
            Assert.Equal(1, succeeded);

            data = Navigate(provider, DevUrl + "Account/ExternalLoginFailure?reason=access_denied&state=x");
            Assert.Equal(LoginStatus.FAILED, data.LoginStatus);
            Assert.Equal("access_denied", data.Reason);
            // Navigate loads into a new object each time, so null means the failure file holds no
            // access token.
            Assert.Null(data.AccessToken);
            Assert.Equal(1, failed);
            // A failure must not raise the success event, so succeeded is still 1.
            Assert.Equal(1, succeeded);

            data = Navigate(provider, DevUrl + "Account/ExternalLoginFailure?reason=");
            Assert.Equal(LoginStatus.FAILED, data.LoginStatus);
            Assert.Equal("", data.Reason);
            Assert.Equal(2, failed);
        }

        /// <summary>
        /// Reports a navigation as MainWindow's NavigationCompleted does, then reads the result file
        /// back as the calling app would.
        /// </summary>
        private ExternalLoginData Navigate(Provider provider, string url)
        {
            provider.OnNavigate(this, new Uri(url));

            var data = new ExternalLoginData();
            data.Load(TempFolder);
            return data;
        }
    }
}

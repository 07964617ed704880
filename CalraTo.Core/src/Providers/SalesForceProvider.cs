/*
 * Implements the Salesforce login provider in the same way as the Pipedrive one. It picks a DEV or
 * RELEASE host and derives the login, success and failure URLs from it. It matches each navigated
 * URL against the two result prefixes. The matching handler writes the parsed result to
 * ROOT_FOLDER_PATH\Temp before the base class raises the login event. CommandArgs must already
 * hold the source, client id and root folder when the constructor runs.
 */
using System;
using System.Linq;
using System.IO;

namespace CalraTo.Providers
{
    public class SalesForceProvider : Provider
    {
        /// <summary>
        /// BASE_URL fills each {0}, so every URL points at the same host.
        /// </summary>
        private const string LOGIN_URL_FORMAT   = "{0}Account/ExternalLogin?provider=Salesforce";
        private const string CLIENT_ID_FORMAT   = "{0}&clientId={1}";
        private const string LOGIN_SUCCES_URL_FORMAT    = "{0}Account/ExternalLoginSuccess?accessToken=";
        private const string LOGIN_FAILED_URL_FORMAT    = "{0}Account/ExternalLoginFailure?reason=";
        private const string ACCES_TOKEN_URL_PARAMETER  = "accessToken=";
        private const string REFRESH_TOKEN_URL_PARAMETER = "refreshToken=";
        private const string EXPIRES_URL_PARAMETER      = "expires_in=";
        private const string FAILURE_REASON             = "reason=";

        /// <summary>
        /// Unchanged when the source is neither DEV nor RELEASE.
        /// </summary>
        private string BASE_URL = "https://teams.sample-host.example/";
        private string ROOT_FOLDER_PATH = "";

        public SalesForceProvider(bool release = true)
        {
            Utilities.Sources source = Utilities.SourceSelector.GetSources();

            switch (source)
            {
                case Utilities.Sources.DEV:
                    BASE_URL = "https://dev-teams.sample-host.example/";
                    break;

                case Utilities.Sources.RELEASE:
                    BASE_URL = "https://teams.sample-host.example/";
                    break;
            }

            LOGIN_URL = String.Format(LOGIN_URL_FORMAT, BASE_URL);
            string clientId = Utilities.CommandArgs.ClientID;

            // Only null is skipped here, so an empty id still appends "&clientId=" with no value.
            if (clientId != null)
            {
                LOGIN_URL = String.Format(CLIENT_ID_FORMAT, LOGIN_URL, clientId);
            }

            LOGIN_SUCCESS_URL   = String.Format(LOGIN_SUCCES_URL_FORMAT, BASE_URL);
            LOGIN_FAILED_URL    = String.Format(LOGIN_FAILED_URL_FORMAT, BASE_URL);
            ROOT_FOLDER_PATH = Utilities.CommandArgs.RootFolderPath;

            // Without a root folder from CommandArgs, release chooses "CalraTo 2.0" under the
            // Personal folder and false chooses "CalraTo 2.0_DEV".
            if (String.IsNullOrEmpty(ROOT_FOLDER_PATH))
            {
                if (release)
                {
                    ROOT_FOLDER_PATH = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal).ToString() +
                        "\\CalraTo 2.0";
                }
                else
                {
                    ROOT_FOLDER_PATH = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal).ToString() +
                        "\\CalraTo 2.0_DEV";
                }
            }
        }

        public override void HandleLoginFailedUrl(string url)
        {
            // Keeps the text before the first '&': prefix + "expired&a=b" becomes "expired", and a
            // bare prefix gives an empty reason.
            if (url.Contains(LOGIN_FAILED_URL))
            {
                // Takes the text up to the first '&', empty if nothing follows the prefix.
                string failureReason = url.Replace(LOGIN_FAILED_URL, "").Split(new char[] { '&' }, System.StringSplitOptions.None)[0].Replace(FAILURE_REASON, "");

                // save to file
                ExternalLoginData loginData = new ExternalLoginData();
                loginData.LoginStatus = LoginStatus.FAILED;
                loginData.Reason = failureReason;

                var externalLoginPath = Path.Combine(ROOT_FOLDER_PATH, "Temp");
                // Saves to Temp\externalLogin.json under the root folder, which must already
                // contain Temp.
                loginData.Save(externalLoginPath);

                // Raising the event after saving lets listeners read the file at once.
                base.HandleLoginFailedUrl(url);
            }
        }

        public override void HandleLoginSuccesUrl(string url)
        {
            string accessToken, refreshToken;
            int expires;
            // These fallbacks are saved when the prefix is missing or the part count is not 2 or
            // 3, so the full URL becomes the token.
            accessToken = url;
            refreshToken = ""; 
            expires = 1800; //half a hour

            if (url.Contains(LOGIN_SUCCESS_URL))
            {
                // prefix + "tok&expires_in=3600" yields 2 parts, the token "tok" and 3600; a third
                // middle part carries the refresh token.
                string[] parts = url.Replace(LOGIN_SUCCESS_URL, "").Split(new char[] { '&' }, System.StringSplitOptions.RemoveEmptyEntries);

                if (parts.Length == 2)
                {
                    accessToken = ""; refreshToken = ""; expires = 0;
                    accessToken = parts[0].Replace(ACCES_TOKEN_URL_PARAMETER, "");
                    expires = int.Parse(parts[1].Replace(EXPIRES_URL_PARAMETER, ""));
                }
                else if (parts.Length == 3)
                {
                    accessToken = ""; refreshToken = ""; expires = 0;
                    accessToken  = parts[0].Replace(ACCES_TOKEN_URL_PARAMETER, "");
                    refreshToken = parts[1].Replace(REFRESH_TOKEN_URL_PARAMETER, "");
                    // A non-integer value makes int.Parse throw before anything is saved.
                    expires = int.Parse(parts[2].Replace(EXPIRES_URL_PARAMETER, ""));
                }
            }

            // save to file
            ExternalLoginData loginData = new ExternalLoginData();
            loginData.LoginStatus   = LoginStatus.SUCCESS;
            loginData.AccessToken   = accessToken;
            loginData.RefreshToken  = refreshToken;
            loginData.ExpiresIn     = expires;
            loginData.Provider      = "salesforce";

            var externalLoginPath = Path.Combine(ROOT_FOLDER_PATH, "Temp");
            loginData.Save(externalLoginPath);

            base.HandleLoginSuccesUrl(url);
        }

        public override void LoginSucces()
        {
            base.LoginSucces();
        }

        public override void LoginFailed()
        {
            base.LoginFailed();
        }

        public override void OnNavigate(object sender, Uri uri)
        {
            string url = uri.ToString();

            // Success wins if both prefixes could match; other URLs pass through without action.
            if (url.StartsWith(LOGIN_SUCCESS_URL))
            {
                HandleLoginSuccesUrl(url);
                return;
            }

            if (url.StartsWith(LOGIN_FAILED_URL))
            {
                HandleLoginFailedUrl(url);
                return;
            }
        }
    }
}

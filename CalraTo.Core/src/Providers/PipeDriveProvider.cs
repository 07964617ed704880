/*
 * Defines the login status values and the Pipedrive login provider. The provider builds its login,
 * success and failure URLs from a DEV or RELEASE host and watches browser navigations. OnNavigate
 * sends a URL that starts with the success or failure prefix to its handler. The handler parses
 * the text after the prefix and writes an ExternalLoginData file into ROOT_FOLDER_PATH\Temp, and
 * only then does the base class raise OnLoginSucces or OnLoginFailed. The constructor reads the
 * source, client id and root folder from CommandArgs, so those must be set before it runs.
 */
using System;
using System.Linq;
using System.IO;

namespace CalraTo.Providers
{
    public enum LoginStatus
    {
        SUCCESS,
        FAILED
    }

    public class PipeDriveProvider : Provider
    {
        /// <summary>
        /// Each {0} is filled with BASE_URL, so all three URLs share one host.
        /// </summary>
        private const string LOGIN_URL_FORMAT   = "{0}Account/ExternalLogin?provider=Pipedrive";
        private const string CLIENT_ID_FORMAT   = "{0}&clientId={1}";
        private const string LOGIN_SUCCES_URL_FORMAT    = "{0}Account/ExternalLoginSuccess?accessToken=";
        private const string LOGIN_FAILED_URL_FORMAT    = "{0}Account/ExternalLoginFailure?reason=";
        private const string ACCES_TOKEN_URL_PARAMETER  = "accessToken=";
        private const string REFRESH_TOKEN_URL_PARAMETER = "refreshToken=";
        private const string EXPIRES_URL_PARAMETER      = "expires_in=";
        private const string FAILURE_REASON             = "reason=";

        /// <summary>
        /// Keeps this initial host when the source matches neither switch case.
        /// </summary>
        private string BASE_URL = "https://teams.sample-host.example/";
        private System.Action<string> m_RedirectAction;
        private string ROOT_FOLDER_PATH = "";

        public PipeDriveProvider(Action<string> redirect, bool release = true)
        {
            this.m_RedirectAction = redirect;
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

            // A null or empty id leaves the login URL bare; otherwise "abc" yields BASE_URL +
            // "Account/ExternalLogin?provider=Pipedrive&clientId=abc".
            if (!String.IsNullOrEmpty(clientId))
            {
                LOGIN_URL = String.Format(CLIENT_ID_FORMAT, LOGIN_URL, clientId);
            }

            LOGIN_SUCCESS_URL = String.Format(LOGIN_SUCCES_URL_FORMAT, BASE_URL);
            LOGIN_FAILED_URL  = String.Format(LOGIN_FAILED_URL_FORMAT, BASE_URL);
            ROOT_FOLDER_PATH = Utilities.CommandArgs.RootFolderPath;

            if (String.IsNullOrEmpty(ROOT_FOLDER_PATH))
            {
                // Used only when CommandArgs gives no root folder; release picks "CalraTo 2.0"
                // under the Personal folder, otherwise "CalraTo 2.0_DEV".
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
            // With prefix + "denied&x=1", removing the prefix gives "denied&x=1", and the text
            // before the first '&' gives "denied"; with nothing after the prefix the reason is
            // empty.
            if (url.Contains(LOGIN_FAILED_URL))
            {
                // The reason is everything up to the first '&', empty if nothing follows the
                // failure prefix.
                string failureReason = url.Replace(LOGIN_FAILED_URL, "").Split(new char[] { '&' }, System.StringSplitOptions.None)[0].Replace(FAILURE_REASON, "");

                // save to file
                ExternalLoginData loginData = new ExternalLoginData();
                loginData.LoginStatus = LoginStatus.FAILED;
                loginData.Reason = failureReason;

                var externalLoginPath = Path.Combine(ROOT_FOLDER_PATH, "Temp");
                // Writes Temp\externalLogin.json; the Temp folder is not created here, so the
                // write needs it to exist.
                loginData.Save(externalLoginPath);

                // The event is raised only after the file is written, so handlers can Load the
                // result.
                base.HandleLoginFailedUrl(url);
            }
        }

        public override void HandleLoginSuccesUrl(string url)
        {
            // If the URL lacks the prefix, or splits into neither 2 nor 3 parts, the whole URL is
            // saved as the token, with an empty refresh token and 1800.
            string accessToken, refreshToken;
            int expires;
            accessToken = url;
            refreshToken = ""; 
            expires = 1800; //half a hour

            if (url.Contains(LOGIN_SUCCESS_URL))
            {
                // prefix + "tok&refreshToken=r&expires_in=60" gives 3 parts: "tok", "r" and 60;
                // RemoveEmptyEntries keeps "tok&&expires_in=60" at 2 parts.
                string[] parts = url.Replace(LOGIN_SUCCESS_URL, "").Split(new char[] { '&' }, System.StringSplitOptions.RemoveEmptyEntries);

                if (parts.Length == 2)
                {
                    accessToken = ""; refreshToken = ""; expires = 0;
                    accessToken = parts[0].Replace(ACCES_TOKEN_URL_PARAMETER, "");
                    // int.Parse throws on a non-numeric value, and then no file is written and no
                    // event is raised.
                    expires = int.Parse(parts[1].Replace(EXPIRES_URL_PARAMETER, ""));
                }
                else if (parts.Length == 3)
                {
                    accessToken = ""; refreshToken = ""; expires = 0;
                    accessToken  = parts[0].Replace(ACCES_TOKEN_URL_PARAMETER, "");
                    refreshToken = parts[1].Replace(REFRESH_TOKEN_URL_PARAMETER, "");
                    expires = int.Parse(parts[2].Replace(EXPIRES_URL_PARAMETER, ""));
                }
            }

            // save to file
            ExternalLoginData loginData = new ExternalLoginData();
            loginData.LoginStatus   = LoginStatus.SUCCESS;
            loginData.AccessToken   = accessToken;
            loginData.RefreshToken  = refreshToken;
            loginData.ExpiresIn     = expires;
            loginData.Provider      = "pipedrive";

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

            // The success prefix is tested first; a URL matching neither prefix is ignored.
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

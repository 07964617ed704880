/*
 * Carries the outcome of one external login and round-trips it as JSON. Save serializes the object
 * and writes it to path plus name. Load reads that file back and copies every field into an
 * instance the caller already holds. The providers call Save after each redirect they handle.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace CalraTo.Providers
{
    public class ExternalLoginData
    {
        /// <summary>
        /// SalesForce / PipeDrive
        /// </summary>
        public string   Provider     { get; set; }

        /// <summary>
        /// Success / Failed
        /// </summary>
        public LoginStatus LoginStatus = LoginStatus.FAILED;

        /// <summary>
        /// why Login Failed
        /// </summary>
        public string   Reason          { get; set; }

        /// <summary>
        /// Access Token
        /// </summary>
        public string   AccessToken     { get; set; }

        /// <summary>
        /// Refresh Token
        /// </summary>
        public string   RefreshToken    { get; set; }
        /// <summary>
        /// Stays 0 unless set; the providers fill it from expires_in, or with 1800 when the
        /// redirect cannot be split.
        /// </summary>
        public int      ExpiresIn       { get; set; }
    }

    public static class ExternalLoginExtension
    {
        public static void Save(this ExternalLoginData data, string path, string name = "externalLogin.json")
        {
            string json = JsonConvert.SerializeObject(data);

            path = Path.Combine(path, name);

            if (File.Exists(path))
            {
                File.Delete(path);
            }

            using (StreamWriter file = new StreamWriter(path))
            {
                file.Write(json);
            }
        }

        public static void Load(this ExternalLoginData data, string path, string name = "externalLogin.json")
        {
            path = Path.Combine(path, name);
            string json = "";

            // StreamReader throws when no login file exists yet, and nothing here catches it.
            using (StreamReader file = new StreamReader(path))
            {
                json = file.ReadToEnd();
            }

            if (!String.IsNullOrEmpty(json))
            {
                ExternalLoginData loaded = JsonConvert.DeserializeObject<ExternalLoginData>(json);

                // Results reach the caller only through this field copy, because an extension
                // method cannot replace its receiver; a JSON text of null, or a null receiver,
                // leaves everything unchanged.
                if (loaded != null && data != null)
                {
                    data.Provider     = loaded.Provider;
                    data.LoginStatus  = loaded.LoginStatus;
                    data.Reason       = loaded.Reason;
                    data.AccessToken  = loaded.AccessToken;
                    data.RefreshToken = loaded.RefreshToken;
                    data.ExpiresIn    = loaded.ExpiresIn;
                }
            }
        }
    }
}

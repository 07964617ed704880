using System;

namespace CalraTo.Providers
{
    public enum ProviderTypes
    {
        SalesForce,
        PipeDrive
    }

    /// <summary>
    /// Base for the sign-in providers: holds the URLs and raises the success and failure events.
    /// Subclasses set the URLs and override OnNavigate.
    /// </summary>
    public class Provider
    {
        /// <summary>
        /// login url of the provider
        /// </summary>
        public string LOGIN_URL { get; protected set; }

        protected string LOGIN_SUCCESS_URL { set; get; }
        protected string LOGIN_FAILED_URL { set; get; }

        /// <summary>
        /// If success to login through this provider.
        /// </summary>
        public event EventHandler OnLoginSucces;

        /// <summary>
        /// If thrown error during login using this provider, this event will be triggered.
        /// </summary>
        public event EventHandler OnLoginFailed;
        
        /// <summary>
        /// Invoke when login succes.
        /// </summary>
        public virtual void LoginSucces()
        {
            if (OnLoginSucces != null)
            {
                // Raised with null event args; handlers get only the sender.
                OnLoginSucces.Invoke(this, null);
            }
        }

        /// <summary>
        /// Invoke when login failed.
        /// </summary>
        public virtual void LoginFailed()
        {
            if (OnLoginFailed != null)
            {
                OnLoginFailed.Invoke(this, null);
            }
        }

        /// <summary>
        /// Does nothing here, so the base class reacts to no navigation.
        /// </summary>
        public virtual void OnNavigate(object sender, Uri uri)
        {
            
        }

        /// <summary>
        /// The base handlers only raise the events. Overrides call them after saving their data.
        /// </summary>
        public virtual void HandleLoginSuccesUrl(string url)
        {
            LoginSucces();
        }

        public virtual void HandleLoginFailedUrl(string url)
        {
            LoginFailed();
        }
    }
}

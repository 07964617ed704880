/*
 * Reads flag/value pairs from the command line into the static CommandArgs, then picks a login
 * provider from them and shows a WebView at that provider's login URL. Each completed navigation
 * is passed to the provider, and its success or failure event shuts the whole application down.
 * The window forces itself to stay on top and takes activation back whenever it loses it.
 * Arguments are parsed before the provider is chosen, and InitializeComponent runs first so that
 * the WebView exists before the provider's navigation callback can use it.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Toolkit.Wpf.UI.Controls;
using CalraTo.Providers;
using CalraTo.Utilities;

/// <summary>
/// Uses reflection to reach the browser's private COM object in "_axIWebBrowser2" and set its
/// Silent property. It returns without doing anything if the field is not found or holds null.
/// </summary>
public static class WebBrowserExtensions
{
    public static void SuppressScriptErrors(this WebBrowser webBrowser, bool hide)
    {
        FieldInfo fiComWebBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
        if (fiComWebBrowser == null) return;
        object objComWebBrowser = fiComWebBrowser.GetValue(webBrowser);
        if (objComWebBrowser == null) return;
        objComWebBrowser.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, objComWebBrowser, new object[] { hide });
    }
}

namespace CalraTo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {


        public MainWindow()
        {
            // Set here as well as in OnDeactivated, so the window is topmost from the start.
            this.Topmost = true;
            CheckArguments();

            InitializeComponent();

            // Null when no provider argument matched, in which case the window opens without
            // starting any login.
            Provider provider = GetProvider();
            if (provider != null)
                Login(provider);
        }

        /// <summary>
        /// Each time another window takes focus, this re-applies Topmost and calls Activate, so the
        /// window takes focus back.
        /// </summary>
        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);

            // force to be on top
            this.Topmost = true;
            this.Activate();
        }

        private Provider GetProvider()
        {
            switch (CommandArgs.ProviderType)
            {
                case ProviderTypes.SalesForce:
                    return new SalesForceProvider(CommandArgs.Release);
                case ProviderTypes.PipeDrive:
                    // The PipeDrive provider receives a lambda that sends the WebView to a given
                    // URI.
                    return new PipeDriveProvider((uri) => WebView.Navigate(uri), CommandArgs.Release);
                default:
                    return null;
            }
        }

        private void Login(Provider provider)
        {
            // Success and failure both end the application.
            provider.OnLoginSucces += (sender, e) =>
            {
                CloseApp();
            };

            provider.OnLoginFailed += (sender, e) =>
            {
                CloseApp();
            };

            // Subscribed before Source is set so that the first page load also reaches the
            // provider.
            WebView.NavigationCompleted += (sender, e) =>
            {
                provider.OnNavigate(sender, e.Uri);
            };
            WebView.Visibility = Visibility.Visible;
            // An exception from building the Uri or setting Source is swallowed, leaving the view
            // visible with no page loaded.
            try
            {
                WebView.Source = new Uri(provider.LOGIN_URL);
                WebView.BringIntoView();
            }
            catch (Exception)
            {
            }

        }

        private void CloseApp()
        {
            Application.Current.Shutdown();
        }

        private void CheckArguments()
        {
            string[] args = Environment.GetCommandLineArgs();
            // Only ClientID and Source are reset here; FromEditor, Release, ProviderType and
            // RootFolderPath keep any values they already had.
            CommandArgs.ClientID = "";
            CommandArgs.Source = Sources.RELEASE;
            if (args.Length > 1)
            {
                for (int i = 1; i < args.Length; i++)
                {
                    // Only odd indexes are read as flags, and the next argument is their value.
                    // For example, "-p pipedrive -r 1" reads "-p" at 1 and "-r" at 3. A final flag
                    // with no value is ignored, and an unknown flag still uses up the slot after
                    // it.
                    if (i % 2 == 1 && i + 1 < args.Length)
                    {
                        switch (args[i])
                        {
                            case "-c":
                            case "-clientId":
                                CommandArgs.ClientID = args[i + 1];
                                break;
                            case "-s":
                            case "-source":
                                // Values must match exactly, including case. Any other value
                                // leaves the current setting unchanged, and the same holds for the
                                // editor, release and provider flags.
                                if (args[i + 1] == "DEV")
                                {
                                    CommandArgs.Source = Sources.DEV;
                                    break;
                                }
                                else if (args[i + 1] == "RELEASE")
                                {
                                    CommandArgs.Source = Sources.RELEASE;
                                    break;
                                }
                                break;
                            case "-e":
                            case "-editor":
                                if (args[i + 1] == "1")
                                {
                                    CommandArgs.FromEditor = true;
                                    break;
                                }
                                else if (args[i + 1] == "0")
                                {
                                    CommandArgs.FromEditor = false;
                                    break;
                                }
                                break;
                            case "-r":
                            case "-release":
                                if (args[i + 1] == "1")
                                {
                                    CommandArgs.Release = true;
                                    break;
                                }
                                else if (args[i + 1] == "0")
                                {
                                    CommandArgs.Release = false;
                                    break;
                                }
                                break;
                            case "-p":
                            case "-provider":
                                if (args[i + 1] == "salesforce")
                                {
                                    CommandArgs.ProviderType = ProviderTypes.SalesForce;
                                    break;
                                }
                                else if (args[i + 1] == "pipedrive")
                                {
                                    CommandArgs.ProviderType = ProviderTypes.PipeDrive;
                                    break;
                                }
                                break;
                            case "-f":
                            case "-folder":
                                CommandArgs.RootFolderPath = args[i + 1];
                                break;
                        }
                    }
                }
            }
        }
    }
}

/*
 * Drives a WiX bootstrapper that either acts as a web launcher or installs its bundled packages
 * directly, and shows progress through bindable properties on a window it creates. Run copies
 * known command-line values into engine variables and shows the window for full or passive
 * display. It then asks FetchUrlsAsync to derive a token from the executable's file name and look
 * up a download URL and a launch URL. With those URLs it downloads an installer to the temp
 * folder, starts it and closes. Without them it runs engine detection, whose completion plans and
 * applies the action, and apply completion then closes or fails. Run waits in a dispatcher loop,
 * may then start the installed application, and hands exitCode to the engine.
 */
namespace Quabenor
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.Security;
    using System.Threading.Tasks;
    using System.Windows.Interop;
    using System.Windows.Threading;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

    /// <summary>
    /// Standard bootstrapper for Quabenor, configured to show an installer window.
    /// </summary>
    public class InstallerBootstrapper : BootstrapperApplication, INotifyPropertyChanged
    {
        /// <summary>
        /// Each of these names is both a key=value command-line key read by ParseCommandLine and
        /// the engine string variable that key's value is stored under.
        /// </summary>
        private const string QuabenorDownloadToken = "QuabenorDownloadToken";
        private const string QuabenorLaunchUrl = "QuabenorLaunchUrl";
        private const string QuabenorInstallFolder = "QuabenorInstallFolder";
        private const string QuabenorInstallFolderX64 = "QuabenorInstallFolderX64";
        private const string QuabenorLyncIntegration = "QuabenorLyncIntegration";

        /// <summary>
        /// Captured on the thread that runs Run. Close and OnDetectComplete use it to reach the
        /// window and to end the loop started by Dispatcher.Run.
        /// </summary>
        private Dispatcher dispatcher;
        /// <summary>
        /// Stays null unless display is Full or Passive, so every use checks it first.
        /// </summary>
        private InstallerWindow window;
        private string title;
        private string progressText;
        private double progressPercentage;
        /// <summary>
        /// Bound as the window's button text; Fail switches it to Close.
        /// </summary>
        private string buttonLabel = "Cancel";
        /// <summary>
        /// HRESULT-style result passed to Engine.Quit at the end of Run: negative means failure,
        /// and every failure path in this class sets -1.
        /// </summary>
        private int exitCode;

        /// <summary>
        /// Raised for changes to any XAML-bindable properties.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                // Raises PropertyChanged only when the text really changes, so repeated
                // assignments cause no extra binding updates.
                if (this.title != value)
                {
                    this.title = value;
                    this.OnPropertyChanged();
                }
            }
        }

        public string ProgressText
        {
            get
            {
                return this.progressText;
            }

            set
            {
                if (this.progressText != value)
                {
                    this.progressText = value;
                    this.OnPropertyChanged();
                }
            }
        }

        public double ProgressPercentage
        {
            get
            {
                return this.progressPercentage;
            }

            set
            {
                // Caps the value at 100 and never lets it drop. With the field at 40, setting 30
                // keeps 40 and setting 150 stores 100. Unlike the string properties, it notifies
                // on every assignment, even when the value stays the same.
                this.progressPercentage = Math.Max(this.progressPercentage, Math.Min(100.0, value));
                this.OnPropertyChanged();
            }
        }

        public string ButtonLabel
        {
            get
            {
                return this.buttonLabel;
            }

            set
            {
                if (this.buttonLabel != value)
                {
                    this.buttonLabel = value;
                    this.OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Called when detection is complete.
        /// </summary>
        protected override void OnDetectComplete(DetectCompleteEventArgs args)
        {
            this.LogMethod();

            base.OnDetectComplete(args);

            // Only these four actions get a title; any other action ends in Fail with exitCode -1
            // before anything is planned or applied.
            switch (this.Command.Action)
            {
                case LaunchAction.Install:
                    this.Title = "INSTALLING QUABENOR";
                    this.ProgressText = "Installing Quabenor...";
                    break;

                case LaunchAction.UpdateReplace:
                case LaunchAction.UpdateReplaceEmbedded:
                    this.Title = "UPDATING QUABENOR";
                    this.ProgressText = "Updating Quabenor...";
                    break;

                case LaunchAction.Repair:
                    this.Title = "REPAIRING QUABENOR";
                    this.ProgressText = "Repairing Quabenor...";
                    break;

                case LaunchAction.Uninstall:
                    this.Title = "REMOVING QUABENOR";
                    this.ProgressText = "Removing Quabenor...";
                    break;

                default:
                    this.Engine.Log(LogLevel.Error, "Unsupported action: " + this.Command.Action);
                    this.exitCode = -1;
                    this.Fail();
                    return;
            }

            // kick off installation
            this.Engine.Plan(this.Command.Action);

            // Apply gets the window's handle as parent, or IntPtr.Zero when there is no window.
            // Invoke runs EnsureHandle on the thread that owns the window, since WPF objects may
            // be touched only from that thread, and EnsureHandle creates the handle if it does not
            // exist yet.
            var parent = IntPtr.Zero;
            if (this.window != null)
            {
                parent = this.dispatcher.Invoke(() => new WindowInteropHelper(this.window).EnsureHandle());
            }

            this.Engine.Apply(parent);
        }

        /// <summary>
        /// Called when execution progresses.
        /// </summary>
        protected override void OnExecuteProgress(ExecuteProgressEventArgs args)
        {
            base.OnExecuteProgress(args);

            // Called repeatedly during execution; the ProgressPercentage setter keeps the bar from
            // moving backwards if a lower overall value is reported.
            this.ProgressPercentage = args.OverallPercentage;
        }

        /// <summary>
        /// Called when apply is complete; this is after all actions are complete.
        /// </summary>
        protected override void OnApplyComplete(ApplyCompleteEventArgs args)
        {
            this.LogMethod();

            base.OnApplyComplete(args);

            this.ProgressPercentage = 100;
            // The apply status becomes the exit code that Run passes to Engine.Quit, and Run's
            // post-install launch checks it too.
            this.exitCode = args.Status;

            if (Succeeded(args.Status))
            {
                this.Close();
            }
            else
            {
                this.Fail();
            }
        }

        /// <summary>
        /// Called when the bootstrapper runs.
        /// </summary>
        protected override void Run()
        {
            this.LogMethod();

            // Must come before anything reads engine variables, because it copies the recognized
            // key=value arguments into them.
            this.ParseCommandLine();

            this.dispatcher = Dispatcher.CurrentDispatcher;

            // Other display modes get no window, so title and progress changes reach only the
            // fields and any PropertyChanged handlers.
            switch (this.Command.Display)
            {
                case Display.Full:
                case Display.Passive:
                    this.window = new InstallerWindow();
                    this.window.DataContext = this;
                    this.window.Show();
                    break;
            }

            // Fetch URLs and download payload
            var context = this.FetchUrlsAsync().Result;
            // A null context covers both a failed lookup and a file name that is not a
            // web-launcher name. A bundle with more than one package goes through normal
            // detection. A bundle with at most one package relies on the download and can only
            // fail here.
            if (context == null)
            {
                bool useWebLauncher = this.Engine.PackageCount <= 1;
                if (!useWebLauncher)
                {
                    this.Engine.Detect();
                }
                else
                {
                    this.Engine.Log(LogLevel.Error, "This is a web installer, but the download and launch URLs could not be obtained.");
                    this.exitCode = -1;
                    this.Fail();
                }
            }
            else
            {
                this.Title = "DOWNLOADING QUABENOR";
                this.ProgressText = "Downloading Quabenor...";

                // Download the payload and launch it; when that completes, close the entire thing
                var downloadTask = this.DownloadAndLaunchPayloadAsync(context);
                // The continuation runs once the download task has finished, on a thread-pool
                // thread, so OnDownloadCompletion reaches the window only through Close's
                // BeginInvoke.
                Task.Factory.ContinueWhenAll(
                    new[] { downloadTask },
                    (result) =>
                    {
                        this.OnDownloadCompletion(downloadTask);
                    });
            }

            // Blocks here, processing window messages and queued work, until the dispatcher is
            // shut down, for example by Close when there is no window.
            Dispatcher.Run();

            // Launch Quabenor.exe after a successful install or update
            if (context == null && Succeeded(this.exitCode))
            {
                // The application starts only after a direct, successful install or update shown
                // with full UI. A web-launcher run never gets here because context is set, and
                // passive or silent runs skip it.
                switch (this.Command.Display)
                {
                    case Display.Full:
                        switch (this.Command.Action)
                        {
                            case LaunchAction.Install:
                            case LaunchAction.UpdateReplace:
                            case LaunchAction.UpdateReplaceEmbedded:
                                this.LaunchQuabenor();
                                break;
                        }
                        break;
                }
            }

            // Reports the final exit code; on the web-launcher success path exitCode is still 0.
            this.Engine.Quit(this.exitCode);
        }

        /// <summary>
        /// Both HTTP requests go through here, so the system proxy and the current user's network
        /// credentials serve proxy and server authentication alike. Setting Credentials changes the
        /// shared default proxy object, which affects later requests in the process as well.
        /// </summary>
        private static HttpWebRequest CreateHttpWebRequest(Uri url)
        {
            var proxy = WebRequest.DefaultWebProxy;
            proxy.Credentials = CredentialCache.DefaultNetworkCredentials;

            var request = (HttpWebRequest)WebRequest.Create(url);
            request.UseDefaultCredentials = true;

            return request;
        }

        private static bool Succeeded(int hresult)
        {
            // HRESULT convention: any non-negative value, such as 0 or 1, counts as success, and
            // any negative value, such as -1, as failure.
            return 0 <= hresult;
        }

        private void Close()
        {
            this.LogMethod();

            // With a window, closing it is queued on the dispatcher thread that owns it. Without
            // one, shutting down the dispatcher is what makes Dispatcher.Run in Run return.
            if (this.window != null)
            {
                this.dispatcher.BeginInvoke(new Action(this.window.Close));
            }
            else
            {
                this.dispatcher.InvokeShutdown();
            }
        }

        private void Fail()
        {
            this.LogMethod();

            this.Engine.Quit(-1);

            // Relabels the button so the user can dismiss the window after the failure.
            this.ButtonLabel = "Close";

            // In full display the window stays open so the failure can be seen; in other modes the
            // run ends at once through Close.
            if (this.Command.Display != Display.Full)
            {
                this.Close();
            }
        }

        private void LaunchQuabenor()
        {
            this.LogMethod();

            // Without the install folder variable there is nothing to start, so the launch is
            // skipped with only a log entry and the exit code is unchanged.
            if (!this.Engine.StringVariables.Contains(InstallerBootstrapper.QuabenorInstallFolder))
            {
                this.Engine.Log(LogLevel.Error, "QuabenorInstallFolder was not defined.");
                return;
            }

            string installFolder = this.Engine.StringVariables[InstallerBootstrapper.QuabenorInstallFolder];
            // FormatString expands engine variable references in the stored value into a real
            // path.
            var installFolderPath = this.Engine.FormatString(installFolder);
            var filePath = Path.Combine(installFolderPath, "Quabenor.exe");

            Uri launchUrl = null;
            if (this.Engine.StringVariables.Contains(InstallerBootstrapper.QuabenorLaunchUrl))
            {
                var launchUrlString = this.Engine.StringVariables[InstallerBootstrapper.QuabenorLaunchUrl];
                if (!string.IsNullOrWhiteSpace(launchUrlString))
                {
                    // An unparsable launch URL is logged but does not stop the launch; launchUrl
                    // stays null.
                    if (!Uri.TryCreate(launchUrlString, UriKind.Absolute, out launchUrl))
                    {
                        this.Engine.Log(LogLevel.Error, "Could not parse launch URL: " + launchUrlString);
                    }
                }
            }

            string downloadToken = null;
            if (this.Engine.StringVariables.Contains(InstallerBootstrapper.QuabenorDownloadToken))
            {
                downloadToken = this.Engine.StringVariables[InstallerBootstrapper.QuabenorDownloadToken];
            }

            // Both values go in double quotes as two arguments; a null launch URL or token formats
            // as an empty string, which gives an empty quoted argument.
            var quabenorArgs = string.Format(CultureInfo.InvariantCulture, "\"{0}\" \"{1}\"", launchUrl, downloadToken);

            this.Engine.Log(LogLevel.Standard, "Launching Quabenor: " + filePath + " " + quabenorArgs);
            // Process.Start returns null when no new process was started. This is only logged and
            // does not change the exit code.
            if (Process.Start(filePath, quabenorArgs) == null)
            {
                this.Engine.Log(LogLevel.Error, "Failed to launch Quabenor.");
            }
        }

        private void DeleteOldInstallers()
        {
            this.LogMethod();

            try
            {
                // Both folders share one try block, so the first file that cannot be deleted stops
                // the rest, and the error is logged at standard level rather than as an error.
                foreach (var installer in Directory.EnumerateFiles(Environment.CurrentDirectory, "QuabenorInstaller*.exe"))
                {
                    File.Delete(installer);
                }

                foreach (var installer in Directory.EnumerateFiles(Path.GetTempPath(), "QuabenorInstaller*.exe"))
                {
                    File.Delete(installer);
                }
            }
            catch (IOException ex)
            {
                this.Engine.Log(LogLevel.Standard, "Couldn't delete installers: " + ex.Message);
            }
            catch (SecurityException ex)
            {
                this.Engine.Log(LogLevel.Standard, "Couldn't delete installers: " + ex.Message);
            }
            catch (UnauthorizedAccessException ex)
            {
                this.Engine.Log(LogLevel.Standard, "Couldn't delete installers: " + ex.Message);
            }
        }

        private async Task<bool> DownloadAndLaunchPayloadAsync(WebLauncherContext context)
        {
            this.LogMethod();

            // Clears earlier downloads from the current directory and the temp folder before a
            // fresh file is written.
            this.DeleteOldInstallers();

            this.Engine.Log(LogLevel.Standard, "Downloading installer: " + context.DownloadUrl);
            // Fixed name in the temp folder that matches the QuabenorInstaller*.exe pattern, so a
            // later DeleteOldInstallers call removes it.
            var tempFilePath = Path.Combine(Path.GetTempPath(), "QuabenorInstaller.exe");
            try
            {
                var request = InstallerBootstrapper.CreateHttpWebRequest(context.DownloadUrl);
                using (var response = await request.GetResponseAsync())
                using (var responseStream = response.GetResponseStream())
                {
                    // A missing or non-positive Content-Length is rejected because totalBytes is
                    // the divisor for progress below; an unknown length is reported as -1.
                    if (responseStream == null || response.ContentLength <= 0)
                    {
                        this.Engine.Log(LogLevel.Error, "Payload response was empty.");
                        return false;
                    }

                    using (var fileStream = File.Create(tempFilePath))
                    {
                        // Copy from the responseStream to fileStream and update progress.
                        var buffer = new byte[16 * 1024];
                        var totalBytesCopied = 0L;
                        var totalBytes = response.ContentLength;
                        int bufferBytes;
                        // Reads 16 KB at a time until a read returns 0. Example: after 16384 of
                        // 65536 bytes, progress becomes 100.0 * 16384 / 65536 = 25.
                        while ((bufferBytes = await responseStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            await fileStream.WriteAsync(buffer, 0, bufferBytes);

                            // checked makes an overflow of the byte count throw instead of
                            // wrapping around.
                            totalBytesCopied = checked(totalBytesCopied + bufferBytes);

                            this.ProgressPercentage = 100.0 * totalBytesCopied / totalBytes;
                        }

                        this.ProgressPercentage = 100;
                        this.Engine.Log(LogLevel.Standard, "Sucessfully downloaded payload: " + tempFilePath);
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                // WebException, which network failures raise, derives from
                // InvalidOperationException, so those failures land in this clause.
                this.Engine.Log(LogLevel.Error, "Failed to download installer: " + ex.Message);
                return false;
            }
            catch (IOException ex)
            {
                this.Engine.Log(LogLevel.Error, "Failed to download installer: " + ex.Message);
                return false;
            }
            catch (UnauthorizedAccessException ex)
            {
                this.Engine.Log(LogLevel.Error, "Failed to download installer: " + ex.Message);
                return false;
            }

            // Passes the launch URL and token as quoted key=value arguments, the form
            // ParseCommandLine reads, for example "QuabenorLaunchUrl=<url>"
            // "QuabenorDownloadToken=<token>".
            string launchArgs = string.Format(CultureInfo.InvariantCulture, "\"{0}={1}\" \"{2}={3}\"",
                QuabenorLaunchUrl, context.LaunchUrl, QuabenorDownloadToken, context.DownloadToken);

            this.Engine.Log(LogLevel.Standard, "Launching installer: " + tempFilePath + " " + launchArgs);
            try
            {
                // Any launch failure returns false, which OnDownloadCompletion turns into Fail
                // with exitCode -1.
                if (Process.Start(tempFilePath, launchArgs) == null)
                {
                    this.Engine.Log(LogLevel.Error, "Failed to launch installer.");
                    return false;
                }
            }
            catch (Win32Exception ex)
            {
                this.Engine.Log(LogLevel.Error, "Failed to launch installer: " + ex.Message);
                return false;
            }

            return true;
        }

        private void OnDownloadCompletion(Task<bool> download)
        {
            // Result does not block here because this runs only after the download task has
            // finished.
            if (download.Result)
            {
                // Success tells the engine to quit with 0 before closing. Run later passes
                // exitCode, still 0 on this path, to Engine.Quit as well.
                this.Engine.Quit(0);
                this.Close();
            }
            else
            {
                this.ProgressText = "Failed.";
                this.exitCode = -1;
                this.Fail();
            }
        }

        private async Task<WebLauncherContext> FetchUrlsAsync()
        {
            this.LogMethod();

            // The first command-line argument is the executable path; an empty file name ends the
            // lookup with null.
            var exePath = Environment.GetCommandLineArgs().FirstOrDefault();
            var exeName = Path.GetFileNameWithoutExtension(exePath);
            if (string.IsNullOrEmpty(exeName))
            {
                this.Engine.Log(LogLevel.Error, "Could not fetch file name: " + exePath);
                return null;
            }

            // Extract the token from the executable's file name
            var match = System.Text.RegularExpressions.Regex.Match(exeName, @"^Quabenor_(?<token>[A-Za-z0-9]+)(_(?<environment>[A-Za-z]{4}))?$");
            if (!match.Success)
            {
                this.Engine.Log(LogLevel.Standard, "Token could not be parsed from file name: " + exeName);
                return null;
            }

            var token = match.Groups["token"].Value;

            var environment = "www";
            var environmentMatch = match.Groups["environment"];
            if (environmentMatch.Success)
            {
                environment = environmentMatch.Value.ToLowerInvariant();
            }

            // The environment becomes the first host label of the lookup service and the token its
            // launch_token query value; both hold only letters and digits because the pattern
            // allows nothing else.
            var uriString = string.Format("https://{0}.conference-service.example/json/getLaunchUrl?launch_token={1}", environment, token);
            Uri uri;
            if (!Uri.TryCreate(uriString, UriKind.Absolute, out uri))
            {
                this.Engine.Log(LogLevel.Error, "URL was invalid: " + uriString);
                return null;
            }

            this.Engine.Log(LogLevel.Standard, "Fetching URLs from: " + uri);
            try
            {
                var request = InstallerBootstrapper.CreateHttpWebRequest(uri);
                using (var response = await request.GetResponseAsync())
                using (var responseStream = response.GetResponseStream())
                {
                    if (responseStream == null)
                    {
                        this.Engine.Log(LogLevel.Error, "getLaunchUrl Response was empty.");
                        return null;
                    }

                    var serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(LaunchResponse));
                    // Deserializes the JSON body into LaunchResponse; a malformed body raises
                    // SerializationException, which is caught below.
                    var json = (LaunchResponse)serializer.ReadObject(responseStream);
                    // Only codes from 200 through 299 pass. MultipleChoices is 300, so it and
                    // anything above fail, as do codes under 200.
                    if (json.Code < HttpStatusCode.OK || HttpStatusCode.MultipleChoices <= json.Code)
                    {
                        this.Engine.Log(LogLevel.Error, "JSON response failed: " + json);
                        return null;
                    }

                    // A missing installer entry leaves the Uri null, which the check below rejects
                    // along with relative URLs.
                    var downloadUrl = json.Installers.Windows;
                    if (!(downloadUrl != null && downloadUrl.IsAbsoluteUri))
                    {
                        this.Engine.Log(LogLevel.Error, "Failed to parse download URL from response: " + json);
                        return null;
                    }

                    var launchUrl = json.LaunchUrl;
                    if (!(launchUrl != null && launchUrl.IsAbsoluteUri))
                    {
                        this.Engine.Log(LogLevel.Error, "Failed to parse launch URL from response: " + json);
                        return null;
                    }

                    this.Engine.Log(LogLevel.Standard, "Sucessfully found download URL: " + downloadUrl);
                    this.Engine.Log(LogLevel.Standard, "Sucessfully found launch URL: " + launchUrl);

                    // The token from the file name becomes the download token passed on to the
                    // downloaded installer.
                    return new WebLauncherContext(token, downloadUrl, launchUrl);
                }
            }
            catch (InvalidOperationException ex)
            {
                this.Engine.Log(LogLevel.Error, "Failed to fetch download and launch URLs: " + ex.Message);
            }
            catch (IOException ex)
            {
                this.Engine.Log(LogLevel.Error, "Failed to fetch download and launch URLs: " + ex.Message);
            }
            catch (SerializationException ex)
            {
                this.Engine.Log(LogLevel.Error, "Failed to fetch download and launch URLs: " + ex.Message);
            }

            // Reached only after one of the caught exceptions has been logged.
            return null;
        }

        private void ParseCommandLine()
        {
            this.LogMethod();

            var splitChar = new[] { '=' };
            foreach (var arg in this.Command.GetCommandLineArgs())
            {
                // Splits at the first '=' only, so a value may itself contain '=': A=b=c gives key
                // A and value b=c. Arguments without '=' are ignored.
                var keyValuePair = arg.Split(splitChar, 2);
                if (keyValuePair.Length == 2)
                {
                    // Keys match case-insensitively but are stored under the constant's spelling.
                    // A repeated key keeps its last value, and unrecognized keys are ignored.
                    if (string.Equals(keyValuePair[0], InstallerBootstrapper.QuabenorInstallFolder, StringComparison.OrdinalIgnoreCase))
                    {
                        this.Engine.StringVariables[InstallerBootstrapper.QuabenorInstallFolder] = keyValuePair[1];
                    }
                    else if (string.Equals(keyValuePair[0], InstallerBootstrapper.QuabenorInstallFolderX64, StringComparison.OrdinalIgnoreCase))
                    {
                        this.Engine.StringVariables[InstallerBootstrapper.QuabenorInstallFolderX64] = keyValuePair[1];
                    }
                    else if (string.Equals(keyValuePair[0], InstallerBootstrapper.QuabenorDownloadToken, StringComparison.OrdinalIgnoreCase))
                    {
                        this.Engine.StringVariables[InstallerBootstrapper.QuabenorDownloadToken] = keyValuePair[1];
                    }
                    else if (string.Equals(keyValuePair[0], InstallerBootstrapper.QuabenorLaunchUrl, StringComparison.OrdinalIgnoreCase))
                    {
                        this.Engine.StringVariables[InstallerBootstrapper.QuabenorLaunchUrl] = keyValuePair[1];
                    }
                    else if (string.Equals(keyValuePair[0], InstallerBootstrapper.QuabenorLyncIntegration, StringComparison.OrdinalIgnoreCase))
                    {
                        this.Engine.StringVariables[InstallerBootstrapper.QuabenorLyncIntegration] = keyValuePair[1];
                    }
                }
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling member, so each call logs the fixed prefix plus
        /// that member's name.
        /// </summary>
        private void LogMethod([CallerMemberName] string name = null)
        {
            this.Engine.Log(LogLevel.Standard, "GalreMex." + name);
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copies the delegate first so an unsubscribe between the null check and the call
            // cannot leave a null handler.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Carries the results of FetchUrlsAsync to the download step; its properties are set only
        /// in the constructor.
        /// </summary>
        private class WebLauncherContext
        {
            public WebLauncherContext(string token, Uri download, Uri launch)
            {
                this.DownloadToken = token;
                this.DownloadUrl = download;
                this.LaunchUrl = launch;
            }

            public string DownloadToken { get; private set; }

            public Uri DownloadUrl { get; private set; }

            public Uri LaunchUrl { get; private set; }
        }

        /// <summary>
        /// Holds the installer URLs object of the lookup response; only its win entry is read.
        /// </summary>
        [DataContract]
        public struct LaunchInstallers
        {
            [DataMember(Name = "win")]
            public Uri Windows;
        }

        /// <summary>
        /// Shape of the lookup JSON; the DataMember names map the JSON keys onto these fields.
        /// </summary>
        [DataContract]
        public struct LaunchResponse
        {
            /// <summary>
            /// The numeric code field is read as HttpStatusCode and range-checked in
            /// FetchUrlsAsync, separately from the HTTP status of the request itself.
            /// </summary>
            [DataMember(Name = "code")]
            public HttpStatusCode Code;

            [DataMember(Name = "installer_paths")]
            public LaunchInstallers Installers;

            [DataMember(Name = "launch_url")]
            public Uri LaunchUrl;
        }
    }
}

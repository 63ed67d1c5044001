// Stand-in for Microsoft.Web.WebView2 (WinForms control and Core), which needs Windows.
// No browser and no script: setting Source fetches the page over HTTP, with the headers that
// WebResourceRequested handlers set, and shows the response's text (or the error) in the control.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2EnvironmentOptions
    {
        public CoreWebView2EnvironmentOptions(string additionalBrowserArguments, string language, string targetCompatibleBrowserVersion)
        {
            AdditionalBrowserArguments = additionalBrowserArguments;
            Language = language;
            TargetCompatibleBrowserVersion = targetCompatibleBrowserVersion;
        }
        public string AdditionalBrowserArguments { get; }
        public string Language { get; }
        public string TargetCompatibleBrowserVersion { get; }
    }

    public class CoreWebView2Environment
    {
        public string BrowserExecutableFolder { get; private set; }
        public string UserDataFolder { get; private set; }
        public CoreWebView2EnvironmentOptions Options { get; private set; }

        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder, string userDataFolder, CoreWebView2EnvironmentOptions options)
        {
            return Task.FromResult(new CoreWebView2Environment { BrowserExecutableFolder = browserExecutableFolder, UserDataFolder = userDataFolder, Options = options });
        }
    }

    public class CoreWebView2InitializationCompletedEventArgs : EventArgs { }

    public enum CoreWebView2WebResourceContext { All }

    public class CoreWebView2Settings
    {
        /// <summary>
        /// A fixed agent string here; the real settings start from the browser's own agent.
        /// </summary>
        public string UserAgent { get; set; } = "Mozilla/5.0 WebView2-stand-in";
        public bool AreDefaultContextMenusEnabled { get; set; } = true;
        public bool AreBrowserAcceleratorKeysEnabled { get; set; } = true;
        public bool AreDefaultScriptDialogsEnabled { get; set; } = true;
        public bool AreDevToolsEnabled { get; set; } = true;
    }

    public class CoreWebView2HttpRequestHeaders
    {
        internal readonly WebHeaderCollection All = new WebHeaderCollection();
        public void SetHeader(string name, string value) { All[name] = value; }
    }

    public class CoreWebView2WebResourceRequest
    {
        public string Uri { get; internal set; }
        public CoreWebView2HttpRequestHeaders Headers { get; } = new CoreWebView2HttpRequestHeaders();
    }

    public class CoreWebView2WebResourceRequestedEventArgs : EventArgs
    {
        public CoreWebView2WebResourceRequest Request { get; internal set; }
    }

    public class CoreWebView2
    {
        readonly List<Regex> filters = new List<Regex>();
        public CoreWebView2Settings Settings { get; } = new CoreWebView2Settings();
        public Dictionary<string, object> HostObjects { get; } = new Dictionary<string, object>();
        public event EventHandler<CoreWebView2WebResourceRequestedEventArgs> WebResourceRequested;

        public void AddWebResourceRequestedFilter(string uri, CoreWebView2WebResourceContext context)
        {
            // The resource context is ignored and each '*' matches any run of characters; the real
            // control also filters requests by context.
            filters.Add(new Regex("^" + Regex.Escape(uri).Replace("\\*", ".*") + "$"));
        }

        public void AddHostObjectToScript(string name, object rawObject)
        {
            // Only stores the object in HostObjects, a dictionary the real CoreWebView2 lacks; no
            // page script can reach it here.
            HostObjects[name] = rawObject;
        }

        internal async Task<string> Fetch(Uri uri)
        {
            var request = new CoreWebView2WebResourceRequest { Uri = uri.AbsoluteUri };
            request.Headers.SetHeader("User-Agent", Settings.UserAgent);
            if (filters.Exists(f => f.IsMatch(request.Uri)))
            {
                WebResourceRequested?.Invoke(this, new CoreWebView2WebResourceRequestedEventArgs { Request = request });
            }
            using (var client = new WebClient { Encoding = Encoding.UTF8, Headers = request.Headers.All })
            {
                return await client.DownloadStringTaskAsync(uri);
            }
        }
    }
}

namespace Microsoft.Web.WebView2.WinForms
{
    /// <summary>
    /// Derives from Label so the fetched text shows as its Text, where the real WebView2 is a
    /// Control hosting a browser window.
    /// </summary>
    public class WebView2 : Label, ISupportInitialize
    {
        Uri source;
        public bool AllowExternalDrop { get; set; }
        public object CreationProperties { get; set; }
        public System.Drawing.Color DefaultBackgroundColor { get => BackColor; set => BackColor = value; }
        public double ZoomFactor { get; set; } = 1D;
        public CoreWebView2 CoreWebView2 { get; private set; }
        public event EventHandler<CoreWebView2InitializationCompletedEventArgs> CoreWebView2InitializationCompleted;

        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>
        /// The environment is ignored here; the real call starts a browser process from it.
        /// </summary>
        public async Task EnsureCoreWebView2Async(CoreWebView2Environment environment)
        {
            await Task.Yield(); // the browser starts apart: the form is shown before this ends
            if (CoreWebView2 == null)
            {
                CoreWebView2 = new CoreWebView2();
                CoreWebView2InitializationCompleted?.Invoke(this, new CoreWebView2InitializationCompletedEventArgs());
            }
        }

        public Uri Source
        {
            get => source;
            set { source = value; Navigate(value); }
        }

        async void Navigate(Uri uri)
        {
            try
            {
                Text = await CoreWebView2.Fetch(uri);
            }
            catch (Exception ex)
            {
                Text = uri + ": " + ex.Message;
            }
        }
    }
}

/*
 * Hosts a WebView2 window that shows either the bundled settings page, served by HttpHelper on
 * port 17878, or a saved URL full screen. Loading creates a WebView2 environment that allows
 * autoplay without a user gesture. Once the core exists, it picks the page, sizes the form and
 * exposes a Bridge to script as "bridge". Every outgoing request has its user-agent header
 * replaced, and HttpHelper needs that header before it will serve files.
 */
using Microsoft.Web.WebView2.Core;
using System;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using mwBigScrean.Properties;

namespace mwBigScrean
{
    public partial class Form1 : Form
    {
        HttpHelper httpHeleper = null;
        String url = "";
        public Form1()
        {
            InitializeComponent();
        }
        private void Form1_Load(object sender, EventArgs e)
        {
            initWebView();
        }
        async private void initWebView()
        {
            CoreWebView2EnvironmentOptions op = new CoreWebView2EnvironmentOptions("--autoplay-policy=no-user-gesture-required", null, null);
            CoreWebView2Environment env =  await CoreWebView2Environment.CreateAsync(null, null , op);
           
            await this.webView21.EnsureCoreWebView2Async(env);

            // No saved url means the settings page is shown from the local server, where
            // Bridge.setUrl saves the address for the next start.
            String url = Config.getConfig("url");
            if (string.IsNullOrEmpty(url))
            {
                httpHeleper = new HttpHelper();
                httpHeleper.IndexFile = "settings.html";
                httpHeleper.Start();
                this.webView21.Source = new Uri("http://127.0.0.1:17878");
            }
            else
            {
                this.webView21.Source = new Uri(url);
                this.FormBorderStyle = FormBorderStyle.None;
                // Only a saved index below the screen count is applied: with 2 screens, "1" covers
                // the second and "2" leaves the designer size, not maximized. A non-numeric value
                // makes Convert.ToInt32 throw.
                if (!string.IsNullOrEmpty(Config.getConfig("screenIndex")))
                {
                    int screenIndex = Convert.ToInt32(Config.getConfig("screenIndex"));
                    if (Screen.AllScreens.Length > screenIndex)
                    {
                        this.Bounds = Screen.AllScreens[screenIndex].Bounds;
                    }
                }
                else
                {
                    this.WindowState = FormWindowState.Maximized;
                }
            }
            this.webView21.CoreWebView2.Settings.UserAgent += " BigScrean";
            this.webView21.CoreWebView2.AddHostObjectToScript("bridge", new Bridge(this));
        }
        private void webView21_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            // Filter "*" with context All sends every request through
            // CoreWebView2_WebResourceRequested; the settings below turn off context menus,
            // browser shortcuts, script dialogs and dev tools.
            this.webView21.CoreWebView2.AddWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.All);
            this.webView21.CoreWebView2.WebResourceRequested += CoreWebView2_WebResourceRequested;
            this.webView21.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
            this.webView21.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false;
            this.webView21.CoreWebView2.Settings.AreDefaultScriptDialogsEnabled = false;
            this.webView21.CoreWebView2.Settings.AreDevToolsEnabled = false;

        }

        private void CoreWebView2_WebResourceRequested(object sender, CoreWebView2WebResourceRequestedEventArgs e)
        {
            e.Request.Headers.SetHeader("user-agent", "zglerp Mozilla/5.0 (Linux; U; Android 7.0; zh-CN; PRO 7-S Build/NRD90M) AppleWebKit/537.36 (KHTML, like Gecko) Version/4.0 Chrome/57.0.2987.108 UCBrowser/11.9.4.974 UWS/2.13.2.46 Mobile Safari/537.36 AliApp(DingTalk/4.6.29) com.alibaba.android.rimet/11388461 Channel/10002068 language/zh-CN"); 
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
           
        }
    }
}

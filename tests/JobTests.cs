/*
 * Drives Form1 end to end from a private UI thread, marshalling every form access onto it through
 * OnUi. Show rewrites the stored url and screenIndex settings and makes Form1 read them afresh,
 * then waits for the web view's text to fill. Get talks to HttpHelper's loopback port, and Serve
 * runs a small page server on 17879 whose requests reveal the user agent the form sent. The first
 * three tests share one settings form. All tests run one at a time because they share the UI
 * thread, the configuration file, the registry Run key and these ports.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Web.WebView2.WinForms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace mwBigScrean.Tests
{
    public class JobTests
    {
        // One UI thread with its message loop, as Program's Application.Run gives Form1.
        static readonly Control ui = StartUiThread();
        // HttpHelper's port is fixed, so the first-start form (which starts it) is made once.
        static readonly Lazy<Form1> settingsForm = new Lazy<Form1>(() => Show(null, null));

        /// <summary>
        /// Blocks until the thread has created the control's handle, since Invoke on a control
        /// without one throws. Application.Run with no form keeps the loop pumping for the life of
        /// the process, and IsBackground lets the test host exit without closing it.
        /// </summary>
        static Control StartUiThread()
        {
            Control control = null;
            var ready = new ManualResetEvent(false);
            var thread = new Thread(() => { control = new Control(); control.CreateControl(); ready.Set(); Application.Run(); });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            return control;
        }

        /// <summary>
        /// Runs func synchronously on the UI thread and casts the boxed result back; steps that
        /// return nothing are written as lambdas returning 0 to fit.
        /// </summary>
        static T OnUi<T>(Func<T> func) => (T)ui.Invoke(func);

        // Starts Form1 with only the given settings stored (null: not stored).
        static Form1 Show(string url, string screenIndex)
        {
            // Removing both keys and saving first makes a null argument mean absent, not left over
            // from an earlier test.
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.AppSettings.Settings.Remove("url");
            config.AppSettings.Settings.Remove("screenIndex");
            config.Save(ConfigurationSaveMode.Full);
            if (url != null) Config.setConfig("url", url);
            if (screenIndex != null) Config.setConfig("screenIndex", screenIndex);
            // Mono's RefreshSection does nothing: drop its cached configuration, as a new process would.
            object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            system.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(system, null);
            Form1 form = OnUi(() => { var f = new Form1(); f.Show(); return f; });
            // Polls every 100 ms, at most 100 times (about ten seconds), until the first control
            // shows text; navigation fills Text asynchronously, so an immediate read would see an
            // empty string. On timeout the form is returned anyway and the caller's assertion
            // fails.
            for (int i = 0; i < 100 && OnUi(() => form.Controls[0].Text) == ""; i++) Thread.Sleep(100);
            return form;
        }

        static string SettingsHtml()
        {
            // Reads the embedded settings page, the reference that the first-start form and
            // HttpHelper are compared against.
            using (var reader = new StreamReader(typeof(Form1).Assembly.GetManifestResourceStream("mwBigScrean.www.settings.html")))
            {
                return reader.ReadToEnd();
            }
        }

        static string Get(string path, string userAgent, out string contentType)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers["User-Agent"] = userAgent;
                // Always the fixed port 17878 on loopback; only the path and user agent vary
                // between calls.
                string body = client.DownloadString("http://127.0.0.1:17878" + path);
                contentType = client.ResponseHeaders["Content-Type"];
                return body;
            }
        }

        static void Serve(HttpListener listener, Action<string> userAgent)
        {
            // Handles one request per continuation and then re-arms itself, so the listener
            // answers every navigation until it is disposed; the callback sees each request's
            // agent, the last one winning.
            listener.GetContextAsync().ContinueWith(t =>
            {
                userAgent(t.Result.Request.UserAgent);
                byte[] page = Encoding.UTF8.GetBytes("big screen page");
                t.Result.Response.OutputStream.Write(page, 0, page.Length);
                t.Result.Response.Close();
                Serve(listener, userAgent);
            });
        }

        [Fact]
        public void FirstStartShowsSettingsPageFromHttpHelper()
        {
            Assert.Equal(SettingsHtml(), OnUi(() => settingsForm.Value.Controls[0].Text));
        }

        [Fact]
        public void HttpHelperServesEmbeddedFilesOnlyToZglerp()
        {
            Assert.NotNull(settingsForm.Value);
            string contentType;
            // A browser agent and an unknown path both get an empty body; only the zglerp agent
            // asking for '/' gets the settings page.
            Assert.Equal("", Get("/", "Mozilla/5.0", out contentType));
            Assert.Equal("", Get("/missing.html", "zglerp", out contentType));
            Assert.Equal(SettingsHtml(), Get("/", "zglerp", out contentType));
            Assert.Equal("text/html", contentType);
        }

        [Fact]
        public void BridgeChoosesScreenAndSavesUrl()
        {
            Form1 form = settingsForm.Value;
            var bridge = (Bridge)OnUi(() => ((WebView2)form.Controls[0]).CoreWebView2.HostObjects["bridge"]);
            // Moving the form far off first means the Contains check passes only if checkScreen
            // moved it onto screen 0.
            OnUi(() => form.Location = new Point(5000, 5000));
            OnUi(() => { bridge.checkScreen(0); return 0; });
            Assert.True(Screen.AllScreens[0].Bounds.Contains(OnUi(() => form.Bounds)));
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            Assert.Equal("0", config.AppSettings.Settings["screenIndex"].Value);

            // On this machine StartupPath has no backslash, so the Run value is named by the whole path.
            RegistryKey run = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
            // Deleting the Run value first, without throwing if it is absent, makes the later
            // check prove that setUrl wrote it.
            run.DeleteValue(Application.StartupPath, false);
            bridge.setUrl("http://127.0.0.1:17879/");
            config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            Assert.Equal("http://127.0.0.1:17879/", config.AppSettings.Settings["url"].Value);
            // Mono drops what an open key holds once another handle to the same key is closed: open it anew.
            run = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
            Assert.Equal(Application.StartupPath + "\\mwBigScrean.exe", run.GetValue(Application.StartupPath));
        }

        [Fact]
        public void StartWithUrlShowsItBorderlessOnStoredScreen()
        {
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:17879/");
                listener.Start();
                string userAgent = null;
                Serve(listener, ua => userAgent = ua);

                // Screen 0 is stored, so Form1 should take the borderless path sized to that
                // screen's bounds.
                Form1 form = Show("http://127.0.0.1:17879/", "0");
                Assert.Equal("big screen page", OnUi(() => form.Controls[0].Text));
                // The agent Serve recorded is the one on the web view's page request, so zglerp
                // must have been added before the fetch.
                Assert.Contains("zglerp", userAgent);
                Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
                Assert.Equal(Screen.AllScreens[0].Bounds, OnUi(() => form.Bounds));
                OnUi(() => { form.Close(); return 0; });

                // No screenIndex: maximized instead. Mono asks the window manager for that and reads the state
                // back from it; under Xvfb there is none, so what shows is that the stored-screen branch was not taken.
                form = Show("http://127.0.0.1:17879/", null);
                Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
                Assert.NotEqual(Screen.AllScreens[0].Bounds, OnUi(() => form.Bounds));
                OnUi(() => { form.Close(); return 0; });
            }
        }

        [Fact]
        public void SpeachWritesWave()
        {
            // The speech utility is expected to write this fixed path; deleting any old file first
            // keeps a stale wave from passing the check.
            Directory.CreateDirectory("d:/work");
            File.Delete("d:/work/test.wav");
            new SpeachUtil().Speach("你好").Wait();
            // A wave file opens with the four ASCII bytes RIFF.
            Assert.Equal("RIFF", Encoding.ASCII.GetString(File.ReadAllBytes("d:/work/test.wav"), 0, 4));
        }
    }
}

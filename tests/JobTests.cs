using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace mwBigScrean.Tests
{
    public class JobTests
    {
        // One UI thread with its message loop, as Program's Application.Run gives Form1.
        static readonly Control ui = StartUiThread();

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

        static T OnUi<T>(Func<T> func) => (T)ui.Invoke(func);

        // Starts Form1 with only the given settings stored (null: not stored).
        static Form1 Show(string url, string screenIndex)
        {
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
            for (int i = 0; i < 100 && OnUi(() => form.Controls[0].Text) == ""; i++) Thread.Sleep(100);
            return form;
        }

        static void Serve(HttpListener listener, Action<string> userAgent)
        {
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
        public void StartWithUrlShowsItBorderlessOnStoredScreen()
        {
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:17879/");
                listener.Start();
                string userAgent = null;
                Serve(listener, ua => userAgent = ua);

                Form1 form = Show("http://127.0.0.1:17879/", "0");
                Assert.Equal("big screen page", OnUi(() => form.Controls[0].Text));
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
            Directory.CreateDirectory("d:/work");
            File.Delete("d:/work/test.wav");
            new SpeachUtil().Speach("你好").Wait();
            Assert.Equal("RIFF", Encoding.ASCII.GetString(File.ReadAllBytes("d:/work/test.wav"), 0, 4));
        }
    }
}

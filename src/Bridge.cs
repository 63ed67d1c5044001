/*
 * Exposes calls to page script in the WebView2 host: a message box, saving settings through
 * Config, listing and choosing monitors, and restarting. setUrl also registers the program in the
 * current user's Run key so it starts at logon. checkScreen moves the owning Form1 and saves the
 * screen index that Form1 applies on its next start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace mwBigScrean
{
    /// <summary>
    /// ComVisible with AutoDual lets AddHostObjectToScript expose these public methods to script.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class Bridge
    {
        Form1 form = null;
        public Bridge(Form1 form1)
        {
            this.form = form1;
        }
        public void alert(String message)
        {
            MessageBox.Show(message, "提示");
        }
        public void setUrl(String url)
        {
            Config.setConfig("url", url);
            StartUp("1");
        }
        public void setConfig(String key, String val)
        {
            Config.setConfig(key, val);
        }
        public String[] getAllScreens()
        {
            List<string> list = new List<string>();
            foreach (Screen s in Screen.AllScreens)
            {
                list.Add(s.DeviceName);
            }
            return list.ToArray();
        }
        public void checkScreen(int index)
        {
            // Centers the form on the chosen screen: for screen Left 1920, Width 1920 and form
            // width 800, Left = 1920 + (1920 - 800) / 2 = 2480. An index outside Screen.AllScreens
            // throws before the index is saved.
            form.Left = Screen.AllScreens[index].Bounds.Left + (Screen.AllScreens[index].Bounds.Width - form.Width) / 2;
            form.Top = Screen.AllScreens[index].Bounds.Top + (Screen.AllScreens[index].Bounds.Height - form.Height) / 2;
            Config.setConfig("screenIndex", index + "");
        }
        private void StartUp(string flag)
        {
            // The value name is the last segment of the startup directory path; any flag other
            // than "1" deletes that value, without error if it is absent.
            string exePath = Application.StartupPath;
            string exeName = exePath.Substring(exePath.LastIndexOf('\\') + 1);
            var rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
            if (flag.Equals("1"))
            {
                if (rk == null)
                {
                    rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
                }
                rk.SetValue(exeName, exePath + "\\mwBigScrean.exe");
            }
            else
            {
                if (rk != null)
                {
                    rk.DeleteValue(exeName, false);
                }
            }
            rk?.Close();
        }
        public void restart()
        {
            Application.Restart();
        }
    }
}

/*
 * Reads and writes appSettings entries in the executable's config file, adding a missing key or
 * overwriting an existing one before saving.
 */
using System;
using System.Configuration;
using System.Linq;

namespace mwBigScrean
{
    public class Config
    {
        public static void setConfig(String key, String val)
        {
            Configuration cfa = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (cfa.AppSettings.Settings.AllKeys.Contains(key))
            {
                cfa.AppSettings.Settings[key].Value = val;
            }
            else
            {
                cfa.AppSettings.Settings.Add(key, val);
            }
            cfa.Save();
        }

        public static String getConfig(String key)
        {
            // AppSettings is loaded once per process, so values saved by setConfig appear here
            // only after a restart.
            return ConfigurationManager.AppSettings[key];
        }
    }
}

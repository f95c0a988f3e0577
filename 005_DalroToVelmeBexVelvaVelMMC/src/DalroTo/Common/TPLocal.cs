/*
 * Picks the thread's UI culture from a configured three-letter Windows language name.
 * GetLangConfig searches up to four registry keys in order: the per-module key under the current
 * user, the shared DalroTo key under the current user, then the same two under the local machine.
 * After that it tries the application's config file, and the first non-empty value found is
 * returned. SetCurrentUICulture matches that name against the installed Win32 cultures and sets
 * the match as the current and default thread UI culture. If nothing is configured or nothing
 * matches, the culture stays as it was.
 */
using System;
using Microsoft.Win32;
using System.Configuration;
using System.Reflection;

namespace DalroTo.Common
{
    public class TPLocal
    {
        protected static string DalroToKeyName = @"SOFTWARE\DalroTo";
        protected static string DalroToLangValName = "Lang";

        /// <summary>
        /// Idea: First look into registry, then into module configuration file...
        /// </summary>
        /// <param name="fSkipModuleConfig">do not check config file and module specific registry keys</param>
        public static void SetCurrentUICulture(bool fSkipModuleConfig)
        {
            string wantedLang = GetLangConfig(fSkipModuleConfig);

            if (string.IsNullOrEmpty(wantedLang))
            {
                CDbgLog.GetInstance().Log("TPLocal.cpp", 28, LogLevel.debug, "No language configured -> fall back to default.");
                return;
            }

            CDbgLog.GetInstance().Log("TPLocal.cpp", 32, LogLevel.debug, "Language '{0}' configured.", wantedLang);
            System.Globalization.CultureInfo[] localCultures = 
                System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.InstalledWin32Cultures);
            
            // The comparison ignores case, so "DEU" and "deu" match alike; the first matching
            // culture in the list wins.
            for (int i = 0; i < localCultures.Length; i++)
            {
                System.Globalization.CultureInfo actCulture = localCultures[i];

                if (0 == String.Compare(actCulture.ThreeLetterWindowsLanguageName, wantedLang, true))
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = actCulture;
                    // Setting the default as well makes threads started later use the same UI
                    // culture, not just the calling thread.
                    System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = actCulture;
                    return;
                }
            }
            CDbgLog.GetInstance().Log("TPLocal.cpp", 44, LogLevel.error, "Requested language '{0}' not supported by the system.", wantedLang);
        }
        
        /// <summary>
        /// Reads the configured language from the registry or the module configuration file
        /// </summary>
        /// <param name="fSkipModuleConfig">do not check config file and module specific registry keys</param>
        /// <returns>configured language or null</returns>
        protected static string GetLangConfig(bool fSkipModuleConfig)
        {
            // Slot order is the search order: 0 user module key, 1 user shared key, 2 machine
            // module key, 3 machine shared key. User settings beat machine settings, and within
            // each hive the module key beats the shared key. Slots 0 and 2 stay null when module
            // config is skipped.
            RegistryKey[] registryKeys = new RegistryKey[4];
            
            string valName   = DalroToLangValName;
            string valString = String.Empty;

            int      regIdx;

            // The module name is the file name of the assembly that called this method, without
            // folder and extension; for example, C:\App\VelvaVelMMC.dll gives VelvaVelMMC. A path
            // without a backslash returns null before any key is opened.
            string executable = Assembly.GetCallingAssembly().Location;
            int     starIdx = executable.LastIndexOf('\\');

            if (starIdx < 0)
            {
                //
                // Assembly not found...
                //
                return null;
            }
            int stopIdx = executable.LastIndexOf('.');

            // A dot that only appears in the folder part, before the last backslash, is ignored,
            // and the whole file name is kept.
            if (stopIdx < 0 || stopIdx < starIdx)
            {
                stopIdx = executable.Length;
            }
            
            executable = executable.Substring(starIdx + 1, stopIdx - starIdx - 1);
            
            //
            // Check HKEY_CURRENT_USER\DalroTo\<executable> and
            // HKEY_LOCAL_MACHINE\DalroTo\<executable>:
            //
            if (!fSkipModuleConfig)
            {
                registryKeys[0] = Registry.CurrentUser.OpenSubKey(DalroToKeyName + "\\" + executable);
                registryKeys[2] = Registry.LocalMachine.OpenSubKey(DalroToKeyName + "\\" + executable);
            }
            //
            // Check HKEY_CURRENT_USER\DalroTo:
            //
            registryKeys[1] = Registry.CurrentUser.OpenSubKey(DalroToKeyName);
            //
            // Check HKEY_LOCAL_MACHINE\DalroTo:
            //
            registryKeys[3] = Registry.LocalMachine.OpenSubKey(DalroToKeyName);
            
            try {
                for (regIdx = 0; regIdx < registryKeys.Length; regIdx++) {
                    RegistryKey rk = registryKeys[regIdx];
                    if (null != rk) {
                        // A missing or empty value counts as unset, and the search moves on to the
                        // next key.
                        valString = (string)rk.GetValue(valName);

                        if (!string.IsNullOrEmpty(valString))
                        {
                            return valString;
                        }
                    } else {
                        continue;
                    }
                }
            }
            finally {
                //
                // Cleanup...
                //
                for (int i = 0; i < registryKeys.Length; i++) {
                    // Every opened key is closed here, including when a value was found and
                    // returned from inside the loop.
                    RegistryKey rk = registryKeys[i];
                    if (null != rk)
                        rk.Close();
                }
            }

            if (!fSkipModuleConfig)
            {
                // The config file's Language setting has the lowest precedence: it is read only
                // after all registry keys, and only when module config is not skipped.
                string cfgLang = ConfigurationSettings.AppSettings["Language"];

                if (!string.IsNullOrEmpty(cfgLang))
                {
                    return cfgLang;
                }
            }

            return null;
        }
    }
}

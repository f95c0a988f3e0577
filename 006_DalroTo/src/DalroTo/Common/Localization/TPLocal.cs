/*
 * Picks a UI language for the current thread from configuration and applies it as that thread's UI
 * culture. The registry is searched first, per user before per machine and per-module keys before
 * the shared key. The calling module's .config files come next, and the first non-empty value
 * wins. The code is matched to an installed Windows culture by its three-letter Windows language
 * name; if nothing is configured or nothing matches, the culture is left unchanged. Call it before
 * LocalizedResources lookups on the same thread, since those follow the UI culture.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using DalroTo.Common.Logging;
using System.Runtime.InteropServices;
using Microsoft;
using Microsoft.Win32;
using System.Configuration;

namespace DalroTo.Common.Localization
{
    [ComVisible(false)]
    public class TPLocal
    {
        protected static string DalroToKeyName = "SOFTWARE\\DalroTo";
        protected static string DalroToLangValName = "Lang";

        protected static string ConfigFileExtension = ".config";
        protected static string ConfigNameLanguage = "Language";

        public static void
        SetCurrentUICulture([MarshalAs(UnmanagedType.U1)] bool skipModuleConfig)
        {
            // The calling assembly's file path names both the per-module registry key and the
            // config files that are searched.
            string sysLang = GetLangConfig(skipModuleConfig, Assembly.GetCallingAssembly().Location);
            if (string.IsNullOrEmpty(sysLang))
            {
                DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPLocal.cpp", 41, "No language configured -> fall back to default.");
                return;
            }

            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPLocal.cpp", 45, "Language '{0}' configured.", sysLang);
            // Only installed Win32 cultures are candidates, compared case-insensitively by
            // three-letter Windows name, so "enu" and "ENU" select the same culture.
            CultureInfo[] allCulture = CultureInfo.GetCultures(CultureTypes.InstalledWin32Cultures);

            foreach (CultureInfo ci in allCulture)
            {
                if (0 == string.Compare(ci.ThreeLetterWindowsLanguageName, sysLang, true))
                {
                    // Only the current thread changes; other threads keep their UI culture.
                    Thread.CurrentThread.CurrentUICulture = ci;
                    return;
                }
            }

            // Reached when no installed culture has that three-letter name; the culture stays as
            // it was.
            DbgLog.GetInstance().Log(DbgLog.LogLevel.Error, "TPLocal.cpp", 56, "Requested language '{0}' not supported by the system.", sysLang);
        }

        protected static string
        GetLangConfig([MarshalAs(UnmanagedType.U1)] bool skipModuleConfig, string callingAssembly)
        {
            string langVal = DalroToLangValName;
            string configFile = string.Empty;
            string assemblyExt = string.Empty;

            // A path with no backslash, such as a bare file name, gives no module name, so the
            // search ends with null before the registry or any file is read.
            int idx = callingAssembly.LastIndexOf('\\');
            if (idx < 0)
                return null;

            // A dot counts as an extension only after the last backslash. "C:\App\LorlaTia.dll"
            // gives "LorlaTia" and ".dll"; "C:\a.b\Tool" has no extension.
            int idx2 = callingAssembly.LastIndexOf('.');
            if (idx2 >= 0 && idx2 >= idx)
            {
                // Extension w/ leading dot
                assemblyExt = callingAssembly.Substring(idx2);
            }
            else
            {
                idx2 = callingAssembly.Length;
            }

            // Filename w/o extension
            string assemblyFile = callingAssembly.Substring(idx + 1, idx2 - idx - 1);

            // The slot order is the search order: user module key, user shared key, machine module
            // key, machine shared key. With skipModuleConfig the module slots stay null and only
            // the shared keys are read. OpenSubKey returns null for keys that do not exist.
            RegistryKey[] rKeys = new RegistryKey[4];
            if (!skipModuleConfig)
            {
                rKeys[0] = Registry.CurrentUser.OpenSubKey(DalroToKeyName + @"\" + assemblyFile);
                rKeys[2] = Registry.LocalMachine.OpenSubKey(DalroToKeyName + @"\" + assemblyFile);
            }

            rKeys[1] = Registry.CurrentUser.OpenSubKey(DalroToKeyName);
            rKeys[3] = Registry.LocalMachine.OpenSubKey(DalroToKeyName);

            try
            {
                for (int i = 0; i < rKeys.Length; i++)
                {
                    RegistryKey rKey = rKeys[i];
                    if (null == rKey)
                        continue;

                    // An absent or empty Lang value moves on to the next key rather than ending
                    // the search.
                    string sysLang = (string) rKey.GetValue(langVal);
                    if (string.IsNullOrEmpty(sysLang))
                        continue;

                    return sysLang;
                }
            }
            finally
            {
                // This also runs after the return inside the loop, so every key opened above is
                // closed whatever the outcome.
                for (int i = 0; i < rKeys.Length; i++)
                {
                    if (null != rKeys[i])
                        rKeys[i].Close();
                }
            }

            // Config files are read only when the registry gave nothing: first "LorlaTia.config",
            // then "LorlaTia.dll.config".
            if (!skipModuleConfig)
            {
                // Get the folder, including trailing backslash.
                string configFolder = callingAssembly.Substring(0, idx + 1);
                // Append assembly filename and config extension
                string lang = GetLangFromConfigFile(configFolder + assemblyFile + ConfigFileExtension);
                if (!string.IsNullOrEmpty(lang))
                    return lang;

                // Is there a filename extension? If so, try again
                if (assemblyExt.Length > 0)
                {
                    // Append assembly filename, its extension and config extension
                    string lang2 = GetLangFromConfigFile(configFolder + assemblyFile + assemblyExt + ConfigFileExtension);
                    if (!string.IsNullOrEmpty(lang2))
                        return lang2;
                }
            }

            // Null tells SetCurrentUICulture to keep the current culture.
            return null;
        }

        protected static string
        GetLangFromConfigFile(string configFile)
        {
            if (string.IsNullOrEmpty(configFile))
                return null;

            try
            {
                string config = ConfigNameLanguage;
                ExeConfigurationFileMap configFileMap = new ExeConfigurationFileMap();
                configFileMap.ExeConfigFilename = configFile;
                Configuration appConfig = ConfigurationManager.OpenMappedExeConfiguration(configFileMap, ConfigurationUserLevel.None);
                if (null == appConfig)
                    return null;

                // Only declared section groups are inspected, and within them only client settings
                // sections. The first setting named Language, in any letter case, wins.
                foreach (ConfigurationSectionGroup sectionGroup in appConfig.SectionGroups)
                {
                    if (!sectionGroup.IsDeclared)
                        continue;

                    foreach (ConfigurationSection section in sectionGroup.Sections)
                    {
                        ClientSettingsSection clientSection = section as ClientSettingsSection;
                        if (null != clientSection)
                        {
                            foreach (SettingElement val in clientSection.Settings)
                            {
                                if (0 == string.Compare(val.Name, config, true))
                                {
                                    // The value is the inner text of the setting's value XML
                                    // element, returned without trimming or checking.
                                    string language = val.Value.ValueXml.InnerText;

                                    DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPLocal.cpp", 170, "Found language configuration '{0}' in configuration file '{1}'.", language, configFile);
                                    return language;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while opening or reading the file, such as malformed XML, is logged
                // and treated as no language found.
                DbgLog.GetInstance().Log(DbgLog.LogLevel.Error, "TPLocal.cpp", 179, "Error '{0}' occurred while parsing config file '{1}'.", e.Message.ToString(), configFile);
            }

            return null;
        }
    }
}

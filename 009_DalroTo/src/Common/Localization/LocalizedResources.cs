/*
 * Keeps one ResourceManager per managed thread in a static dictionary guarded by a shared lock.
 * Localized strings and objects therefore resolve against whatever resource set the calling thread
 * registered through Initialize. GetString and GetObject look up the current thread's manager and
 * fall back to an empty string or null when the thread never registered or the lookup throws.
 * ResString and ResObject each capture one such lookup when they are constructed. TPLocal picks
 * the thread's UI culture from registry values or .config files next to the calling assembly, and
 * that culture decides which localized resources the ResourceManager returns.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Reflection;
using System.Globalization;
using System.Diagnostics;
using System.Threading;

using DalroTo.Common.Logging;

namespace DalroTo.Common.Localization
{
	#region LocalizedResources

	[System.Runtime.InteropServices.ComVisible(false)]
	public class LocalizedResources : IDisposable
	{
		#region AutoProperties


		#endregion AutoProperties


		#region Methods (public)

		/// <summary>
		/// Registers a manager for the calling thread only; other threads see nothing until they
		/// call this themselves. The base name is resolved in the assembly of the method that calls
		/// Initialize, not in this library, and a second call on the same thread overwrites the
		/// entry.
		/// </summary>
		public static bool Initialize(string strResourceFile)
		{
			if (string.IsNullOrEmpty(strResourceFile))
			{
				return false;
			}

			Assembly a = Assembly.GetCallingAssembly();
			ResourceManager rm = new ResourceManager(strResourceFile, a);
			if (rm == null)
			{
				return false;
			}

			// The dictionary is shared by all threads, so every write and read happens under
			// lockObject.
			lock (lockObject)
			{
				resources[Thread.CurrentThread.ManagedThreadId] = rm;
			}

			return true;
		}

		/// <summary>
		/// Releases and forgets the current thread's manager. A thread that never called
		/// Initialize, or already cleaned up, returns without effect, and afterwards its lookups
		/// yield an empty string or null again.
		/// </summary>
		public static void Cleanup()
		{
			ResourceManager rm;
			lock (lockObject)
			{
				// try to get the resource manager for the current thread
				if (!resources.TryGetValue(Thread.CurrentThread.ManagedThreadId, out rm))
				{
					// not initialized????
					return;
				}

				rm.ReleaseAllResources();
				resources.Remove(Thread.CurrentThread.ManagedThreadId);
			}
		}

		/// <summary>
		/// Returns an empty string, never null, for a null identifier, an unregistered thread or
		/// any lookup failure, so callers can use the result directly.
		/// </summary>
		public static string GetString(string strIdentifier)
		{
			if (strIdentifier == null)
			{
				return string.Empty;
			}

			ResourceManager rm = GetResourceStream();
			if (rm == null)
			{
				return string.Empty;
			}

			// Any exception here, including one from a key that yields no string, is logged below
			// and becomes an empty string. The literal two characters backslash and n in resource
			// text become a real line break, so stored 'Line1\nLine2' comes back on two lines.
			try
			{
				// replace escaped newlines by real ones
				string content = rm.GetString(strIdentifier).Replace("\\n", Environment.NewLine);
				return content;
			}
			catch (Exception exc)
			{
				DbgLog.GetInstance().Log(DbgLog.LogLevel.Error, "LocalizedResources.cpp", 81, "Loading string resource '{0}' failed with error '{1}'.", strIdentifier, exc.Message);
			}

			// error loading the requested string
			return string.Empty;
		}

		/// <summary>
		/// Follows the same lookup path as GetString but returns the raw resource object, with null
		/// standing for every failure case.
		/// </summary>
		public static object GetObject(string strIdentifier)
		{
			if (strIdentifier == null)
			{
				return null;
			}

			ResourceManager rm = GetResourceStream();
			if (rm == null)
			{
				return null;
			}

			try
			{
				object o = rm.GetObject(strIdentifier);
				return o;
			}
			catch (Exception exc)
			{
				DbgLog.GetInstance().Log(DbgLog.LogLevel.Error, "LocalizedResources.cpp", 106, "Loading resource '{0}' failed with error '{1}'.", strIdentifier, exc.Message);
			}

			// error loading the requested object
			return null;
		}

		#endregion Methods (public)


		#region Methods (protected)

		/// <summary>
		/// Protected, so outside code uses the class through its static members; only subclasses
		/// can create instances.
		/// </summary>
		protected LocalizedResources()
		{
		}

		/// <summary>
		/// Reads the current thread's manager under the lock, or returns null if Initialize was not
		/// called on this thread. GetString and GetObject then use the returned manager outside the
		/// lock.
		/// </summary>
		protected static ResourceManager GetResourceStream()
		{
			ResourceManager rm;
			lock (lockObject)
			{
				// try to get the resource manager for the current thread
				if (!resources.TryGetValue(Thread.CurrentThread.ManagedThreadId, out rm))
				{
					// not initialized????
					return null;
				}
				return rm;
			}
		}

		#endregion Methods (protected)


		#region Events

		#endregion Events


		#region Members


		#region Disposable Pattern Implementation

		protected virtual void Dispose(bool disposing)
		{
		}

		/// <summary>
		/// The class holds no instance state, so disposal only suppresses finalization.
		/// </summary>
		public void Dispose()
		{
			// always call Dispose( true );
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		#endregion Disposable Pattern Implementation

		/// <summary>
		/// Keyed by ManagedThreadId, with one entry per thread that called Initialize and has not
		/// yet called Cleanup.
		/// </summary>
		protected static Dictionary<int, ResourceManager> resources = new Dictionary<int,ResourceManager>();
		/// <summary>
		/// The byte is boxed once when it is stored here, so every lock statement locks the same
		/// boxed object.
		/// </summary>
		protected static System.ValueType lockObject = (byte)0;

		#endregion Members
	}

	#endregion LocalizedResources


	#region ResString

	/// <summary>
	/// Snapshot of one localized string, taken at construction with the constructing thread's
	/// manager. Later culture or registration changes do not update ResContent.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ResString
	{
		#region AutoProperties


		#endregion AutoProperties


		#region Properties

		public string ResContent
		{
			get { return strResString; }
		}

		#endregion Properties


		#region Methods (public)

		public ResString(string strIdentifier)
		{
			strResString = LocalizedResources.GetString(strIdentifier);
		}

		#endregion Methods (public)


		#region Members

		protected string strResString;

		#endregion Members
	}

	#endregion ResString


	#region ResObject

	/// <summary>
	/// Works like ResString but for any resource object; ResContent is null when the lookup failed.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ResObject
	{
		#region AutoProperties


		#endregion AutoProperties


		#region Properties

		public object ResContent
		{
			get { return resObject; }
		}

		#endregion Properties


		#region Methods (public)

		public ResObject(string strIdentifier)
		{
			resObject = LocalizedResources.GetObject(strIdentifier);
		}

		#endregion Methods (public)


		#region Members

		protected object resObject;

		#endregion Members
	}

	#endregion ResObject


	#region TPLocal

	/// <summary>
	/// Chooses the UI culture from configuration: registry values first, then client settings in
	/// .config files beside the calling assembly.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class TPLocal
	{
		#region AutoProperties


		#endregion AutoProperties


		#region Properties


		#endregion Properties


		#region Methods (public)

		/// <summary>
		/// Changes only the current thread's CurrentUICulture. With skipModuleConfig true, only the
		/// assembly-independent registry keys are read. If nothing is configured, or the name
		/// matches no installed culture, the culture stays as it was.
		/// </summary>
		public static void SetCurrentUICulture(bool skipModuleConfig)
		{
			// get the language configured...
			string langName = GetLangConfig(skipModuleConfig, Assembly.GetCallingAssembly().Location);
			if (string.IsNullOrEmpty(langName))
			{
				DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPLocal.cpp", 41, "No language configured -> fall back to default.");
			}
			else
			{
				DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPLocal.cpp", 45, "Language '{0}' configured.", langName);

				// try to load the requested culture
				// and iterate over all available cultures
				CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.InstalledWin32Cultures);
				// Compares case-insensitively with each culture's three-letter Windows language
				// name, so a configured 'enu' matches 'ENU'; the first match in the returned array
				// wins.
				for (int i = 0; i < cultures.Length; ++i)
				{
					CultureInfo ci = cultures[i];
					if (string.Compare(ci.ThreeLetterWindowsLanguageName, langName, true) == 0)
					{
						System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
						return;
					}
				}

				// Language name not found => use system default language
				DbgLog.GetInstance().Log(DbgLog.LogLevel.Error, "TPLocal.cpp", 56, "Requested language '{0}' not supported by the system.", langName);
			}
		}

		#endregion Methods (public)


		#region Methods (protected)

		#region Parse Language Configuration

		// Parse TPLocal configuration stuff...
		protected static string GetLangConfig(bool skipModuleConfig, string callingAssembly)
		{
			string langValName = DalroToLangValName;

			string configName = string.Empty;
			string configArch = string.Empty;

			// For 'C:\App\Foo.dll', lastSep points at the last backslash and extSep at the dot, so
			// configArch becomes '.dll' and assemblyName becomes 'Foo'. A path with no backslash
			// returns null before any registry key or file is read.
			int lastSep = callingAssembly.LastIndexOf('\\');
			if (lastSep < 0)
			{
				return null;
			}

			int extSep = callingAssembly.LastIndexOf('.');
			// A dot that comes before the last backslash belongs to a directory name. In that case
			// the whole file name is the assembly name and configArch stays empty.
			if (extSep >= 0 && extSep >= lastSep)
			{
				configArch = callingAssembly.Substring(extSep);
			}
			else
			{
				extSep = callingAssembly.Length;
			}

			string assemblyName = callingAssembly.Substring(lastSep + 1, extSep - lastSep - 1);
			// Search order by index is: current-user per-assembly key, current-user shared key,
			// local-machine per-assembly key, local-machine shared key. Slots 0 and 2 stay null
			// when skipModuleConfig is set, and missing keys also leave null slots, which the loop
			// skips.
			Microsoft.Win32.RegistryKey[] regKeys = new Microsoft.Win32.RegistryKey[4];
			if (!skipModuleConfig)
			{
				regKeys[0] = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(DalroToKeyName + "\\" + assemblyName);
				regKeys[2] = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(DalroToKeyName + "\\" + assemblyName);
			}
			regKeys[1] = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(DalroToKeyName);
			regKeys[3] = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(DalroToKeyName);

			// examine all registry entries
			try
			{
				// The first non-empty 'Lang' value wins, so a per-user setting overrides a
				// machine-wide one.
				for (int i = 0; i < regKeys.Length; ++i)
				{
					Microsoft.Win32.RegistryKey cur = regKeys[i];
					if (cur != null)
					{
						string val = (string)cur.GetValue(langValName);
						if (!string.IsNullOrEmpty(val))
						{
							return val;
						}
					}
				}
			}
			finally
			{
				// Runs on every exit, including the early return of a found value, so every key
				// that was opened gets closed.
				for (int i = 0; i < regKeys.Length; ++i)
				{
					Microsoft.Win32.RegistryKey cur = regKeys[i];
					if (cur != null)
					{
						cur.Close();
					}
				}
			}

			// Parse the .Config file
			if (!skipModuleConfig)
			{
				// The registry had no value, so files are tried next; with the example above that
				// is 'C:\App\Foo.config', then 'C:\App\Foo.dll.config'.
				string configDir = callingAssembly.Substring(0, lastSep + 1);

				// examine the configuration file
				String strLang = GetLangFromConfigFile(configDir + assemblyName + ConfigFileExtension);
				if (!string.IsNullOrEmpty(strLang))
				{
					return strLang;
				}
				if (configArch.Length > 0)
				{
					strLang = GetLangFromConfigFile(configDir + assemblyName + configArch + ConfigFileExtension);
					if (!string.IsNullOrEmpty(strLang))
					{
						return strLang;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the value of a client setting named 'Language', matched case-insensitively, from
		/// the first declared section group that has one. Returns null when the file is missing,
		/// unreadable or has no such setting, and logs errors instead of throwing them.
		/// </summary>
		protected static string GetLangFromConfigFile(string configFile)
		{
			if (string.IsNullOrEmpty(configFile))
			{
				return null;
			}

			try
			{
				string configName = ConfigNameLanguage;

				System.Configuration.ExeConfigurationFileMap map = new System.Configuration.ExeConfigurationFileMap();
				map.ExeConfigFilename = configFile;
				System.Configuration.Configuration configFileConfig = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(map, System.Configuration.ConfigurationUserLevel.None);
				if (configFileConfig == null)
				{
					return null;
				}

				foreach (System.Configuration.ConfigurationSectionGroup sectionGroup in configFileConfig.SectionGroups)
				{
					if (!sectionGroup.IsDeclared)
					{
						continue;
					}

					foreach (System.Configuration.ConfigurationSection section in sectionGroup.Sections)
					{
						System.Configuration.ClientSettingsSection clientSettingsSection = section as System.Configuration.ClientSettingsSection;
						if (clientSettingsSection == null)
						{
							// not a client settings configuration section...
							continue;
						}

						// traverse through all settings
						foreach (System.Configuration.SettingElement setting in clientSettingsSection.Settings)
						{
							// get client setting for language
							// => (unicode) string
							if (string.Compare(setting.Name, configName, true) == 0)
							{
								// ValueXml is the setting's value element, so its InnerText is the
								// plain language text.
								string langStr = setting.Value.ValueXml.InnerText;
								DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPLocal.cpp", 170, "Found language configuration '{0}' in configuration file '{1}'.", langStr, configFile);
								return langStr;
							}
						}
					}
				}
			}
			catch (Exception exc)
			{
				DbgLog.GetInstance().Log(DbgLog.LogLevel.Error, "TPLocal.cpp", 179, "Error '{0}' occurred while parsing config file '{1}'.", exc.Message.ToString(), configFile);
				return null;
			}

			// nothing found...
			return null;
		}

		#endregion Parse Language Configuration

		#endregion Methods (protected)


		#region Events

		#endregion Events


		#region Members

		/// <summary>
		/// Registry path opened under both current-user and local-machine hives; the per-assembly
		/// keys are subkeys of it.
		/// </summary>
		protected static string DalroToKeyName = "SOFTWARE\\DalroTo";
		protected static string DalroToLangValName = "Lang";

		// new configuration format...
		protected static string ConfigFileExtension = ".config";
		protected static string ConfigNameLanguage = "Language";	// REG_Lang
		#endregion Members
	}

	#endregion TPLocal
}

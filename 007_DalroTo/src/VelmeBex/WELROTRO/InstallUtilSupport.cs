/*
 * Fills in the MMC registry entries for the snap-in after installation. The key is built from the
 * GUID in PVLSnapInExtension's SnapInSettings attribute. The name and description text depend on
 * whether a fixed other snap-in key already holds a Version value. The assembly version and a
 * SuppressActionsPane flag are then written for every install.
 */
using System;
using System.Resources;
using System.ComponentModel;
using System.Collections;

using DalroTo.VelmeBex.WELROTRO;
using DalroTo.Common.Localization;

using Microsoft.ManagementConsole;

using Microsoft.Win32;
using System.Reflection;

namespace DalroTo.VelmeBex.WELROTRO
{
	/// <summary>
	/// RunInstaller(true) lets installer tools such as InstallUtil find and run this class during
	/// install.
	/// </summary>
	[RunInstaller(true)]
	public class InstallUtilSupport : SnapInInstaller
	{
		/// <summary>
		/// Override OnAfterInstall to set up a couple of things that
		/// the framework can't do for us.
		/// </summary>
		protected override void OnAfterInstall(IDictionary savedState)
		{
			// Add 'NameString'.
			SnapInSettingsAttribute snapInInfo = (SnapInSettingsAttribute)
				(Assembly.GetExecutingAssembly().GetType("DalroTo.VelmeBex.WELROTRO.PVLSnapInExtension")).GetCustomAttributes(typeof(SnapInSettingsAttribute), false)[0];
			// GetType looks the class up by its full name string, so it returns null and this line
			// throws if that string stops matching the class.
			string guid = snapInInfo.Guid.ToString();

			// Culture and localization must be set up before the GetString calls below, or the
			// registry would get text for the wrong language.
			TPLocal.SetCurrentUICulture(false);
			DalroTo.Common.Localization.LocalizedResources.Initialize("DalroTo.VelmeBex.WELROTRO.Localization");

			// This is the same test as ExistTPPrintNodeMMC: with no Version value there, the
			// "Basic" name and description are written, otherwise the plain ones.
			if (Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MMC\SnapIns\FX:{39C6C983-6A4A-4714-9185-45B7F5D7EC1A}", "Version", null) == null)
			{
				Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MMC\SnapIns\FX:" + @"{" + guid + @"}",
													"NameString", DalroTo.Common.Localization.LocalizedResources.GetString("MMCModulBasic"), RegistryValueKind.String);

				Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MMC\SnapIns\FX:" + @"{" + guid + @"}",
					"Description", DalroTo.Common.Localization.LocalizedResources.GetString("MMCModulDescriptionBasic"), RegistryValueKind.String);
			}
			else
			{
				Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MMC\SnapIns\FX:" + @"{" + guid + @"}",
													 "NameString", DalroTo.Common.Localization.LocalizedResources.GetString("MMCModul"), RegistryValueKind.String);

				Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MMC\SnapIns\FX:" + @"{" + guid + @"}",
					"Description", DalroTo.Common.Localization.LocalizedResources.GetString("MMCModulDescription"), RegistryValueKind.String);
			}
			// Add 'Version'.
			string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MMC\SnapIns\FX:" + @"{" + guid + @"}",
												 "Version", version, RegistryValueKind.String);

			// Add 'SuppressActionsPane'.
			Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MMC\SnapIns\FX:" + @"{" + guid + @"}",
			"SuppressActionsPane", "1", RegistryValueKind.String);
		}
	}
}

/*
 * Runs as an installer for the snap-in. After the base installation it writes COM registry entries
 * for a type library and two interfaces under HKEY_CLASSES_ROOT, and the type library entry points
 * to this assembly's file. It then records the version, a flag that suppresses the actions pane,
 * and a localized description under the MMC snap-in key. That key is named from the SnapInSettings
 * guid on the TPSnapIn type. A failure in the COM part aborts installation, while a failure in the
 * snap-in part is only logged. Uninstall deletes the three HKEY_CLASSES_ROOT trees and leaves the
 * MMC snap-in key untouched.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Microsoft.ManagementConsole;
using DalroTo.Common.Logging;
using DalroTo.Common.Localization;

/// <summary>
/// RunInstaller(true) lets installer tools such as InstallUtil find and run this class.
/// </summary>
[RunInstaller(true)]
public class InstallUtilSupport : SnapInInstaller
{
	protected override void OnAfterInstall(IDictionary savedState)
	{
		DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "InstallUtilSupport.cpp", 63, "Entered InstallUtilSupport::OnBeforeInstall()");
		base.OnAfterInstall(savedState);

		string inpath; // String holding the absolute path to this DLL.
		string installPath; // String holding the path to the directory this DLL resides in.
		string regPath; // Registry  key
		// Location gives the full path of this DLL: it becomes the win32 type library path, and
		// its directory becomes HELPDIR.
		inpath = Assembly.GetExecutingAssembly().Location;
		installPath = Path.GetDirectoryName(inpath);

		try
		{
			// Register the absolute path of the typelib at the registry.

			// typelib information
			regPath = @"HKEY_CLASSES_ROOT\TypeLib\{CC1D2F89-5E32-4def-95D4-1B31F8E00357}";
			// An empty value name sets the key's default value, and SetValue creates any missing
			// keys along the path.
			Registry.SetValue(regPath, string.Empty, string.Empty, RegistryValueKind.String);
			Registry.SetValue(regPath + @"\1.0", string.Empty, "INC 1.0 Type Library", RegistryValueKind.String);
			Registry.SetValue(regPath + @"\1.0\0", string.Empty, string.Empty, RegistryValueKind.String);
			Registry.SetValue(regPath + @"\1.0\0\win32", string.Empty, inpath, RegistryValueKind.String);
			Registry.SetValue(regPath + @"\1.0\FLAGS", string.Empty, "0", RegistryValueKind.String);
			Registry.SetValue(regPath + @"\1.0\HELPDIR", string.Empty, installPath, RegistryValueKind.String);

			// IMMCRegister registry settings
			regPath = @"HKEY_CLASSES_ROOT\Interface\{CC1D2F8B-5E32-4DEF-95D4-1B31F8E00357}";
			Registry.SetValue(regPath, string.Empty, "ITPMMCRegister", RegistryValueKind.String);
			Registry.SetValue(regPath + @"\ProxyStubClsid", string.Empty, "{00020424-0000-0000-C000-000000000046}", RegistryValueKind.String);
			Registry.SetValue(regPath + @"\ProxyStubClsid32", string.Empty, "{00020424-0000-0000-C000-000000000046}", RegistryValueKind.String);
			// Both interfaces point back to the type library guid registered above, and the
			// Version value must match its "1.0" subkey.
			Registry.SetValue(regPath + @"\TypeLib", string.Empty, "{CC1D2F89-5E32-4def-95D4-1B31F8E00357}", RegistryValueKind.String);
			Registry.SetValue(regPath + @"\TypeLib", "Version", "1.0", RegistryValueKind.String);
			// ITPSnapInExt registry settings
			regPath = @"HKEY_CLASSES_ROOT\Interface\{CC1D2F8C-5E32-4DEF-95D4-1B31F8E00357}";
			Registry.SetValue(regPath, string.Empty, "ITPSnapInExt", RegistryValueKind.String);
			Registry.SetValue(regPath + @"\ProxyStubClsid", string.Empty, "{00020424-0000-0000-C000-000000000046}", RegistryValueKind.String);
			Registry.SetValue(regPath + @"\ProxyStubClsid32", string.Empty, "{00020424-0000-0000-C000-000000000046}", RegistryValueKind.String);
			Registry.SetValue(regPath + @"\TypeLib", string.Empty, "{CC1D2F89-5E32-4def-95D4-1B31F8E00357}", RegistryValueKind.String);
			Registry.SetValue(regPath + @"\TypeLib", "Version", "1.0", RegistryValueKind.String);
		}
		catch (Exception e)
		{
			// Any registry failure in this block ends installation with a new exception that keeps
			// only the original message text.
			throw new Exception(string.Format("Registering COM Interface failed. Thrown exception: {0}", e.Message));
		}

		Guid guid;
		string guidStr;
		string version;
		try
		{
			// Get the settings.
			guid = ((SnapInSettingsAttribute)Assembly.GetExecutingAssembly().GetType("DalroTo.VelmeBex.TPSnapIn").GetCustomAttributes(typeof(SnapInSettingsAttribute), false)[0]).Guid;
			guidStr = guid.ToString();
			version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			// Set the details entry.
			Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MMC\SnapIns\FX:{" + guidStr + "}", "Version", version, RegistryValueKind.String);
			Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MMC\SnapIns\FX:{" + guidStr + "}", "SuppressActionsPane", "1", RegistryValueKind.String);

			//
			// Register the description string into the registry.
			//
			TPLocal.SetCurrentUICulture(false);
			// A failed resource load is thrown as an exception and caught below, so the
			// Description value is simply not written.
			if (!LocalizedResources.Initialize("DalroTo.VelmeBex.TPSnapInRes"))
			{
				throw new Exception("Localization failed!");
			}

			String descStr = LocalizedResources.GetString("TPSNAPIN_DESC");
			Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MMC\SnapIns\FX:{" + guidStr + "}", "Description", descStr, RegistryValueKind.String);
		}
		catch (Exception e)
		{
			// Only a warning is logged here; installation continues without the version or
			// description entries.
			DbgLog.GetInstance().Log(DbgLog.LogLevel.Warning, "InstallUtilSupport.cpp", 135, "Failed to set the version and the description data into the registry of the snap-in. Exception: " + e.ToString());
		}
		DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "InstallUtilSupport.cpp", 138, "Leaved InstallUtilSupport::OnBeforeInstall()");
	}

	protected override void OnAfterUninstall(IDictionary savedState)
	{
		DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "InstallUtilSupport.cpp", 38, "Entered InstallUtilSupport::OnAfterUninstall()");
		base.OnAfterUninstall(savedState);

		String keyPath;
		try
		{
			// typelib information
			keyPath = "TypeLib\\{CC1D2F89-5E32-4def-95D4-1B31F8E00357}";
			// DeleteSubKeyTree throws if the key is absent, and the catch rethrows, so the
			// deletions stop at the first missing tree and the error reaches the caller.
			Registry.ClassesRoot.DeleteSubKeyTree(keyPath);

			// IMMCRegister registry settings
			keyPath = "Interface\\{CC1D2F8B-5E32-4DEF-95D4-1B31F8E00357}";
			Registry.ClassesRoot.DeleteSubKeyTree(keyPath);

			// ITPSnapInExt registry settings
			keyPath = "Interface\\{CC1D2F8C-5E32-4DEF-95D4-1B31F8E00357}";
			Registry.ClassesRoot.DeleteSubKeyTree(keyPath);
		}
		catch (Exception e)
		{
			throw e;
		}
		DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "InstallUtilSupport.cpp", 56, "Leaved InstallUtilSupport::OnAfterUninstall()");
	}
}

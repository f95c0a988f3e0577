/*
 * After the standard snap-in installation, writes three extra values under the snap-in's MMC
 * registration key: the assembly version, a flag that hides the actions pane, and a localized
 * description. The key is named after the GUID in CVelvaVelMMC's SnapInSettings attribute. The UI
 * culture is set from the configured language first, so the description is read in that language.
 */
using System;
using Microsoft.ManagementConsole;
using Microsoft.Win32;
using System.Collections;
using System.Reflection;
using System.ComponentModel;

namespace DalroTo.VelmeBex.VelvaVelMMC
{
    [RunInstaller(true)]
    public class InstallUtilSupport : SnapInInstaller
    {
        protected override void OnAfterInstall(IDictionary savedState)
        {
            //Get the GUID of the snap-in
            Guid guid = ((SnapInSettingsAttribute)Assembly.GetExecutingAssembly().GetType("DalroTo.VelmeBex.VelvaVelMMC.CVelvaVelMMC").GetCustomAttributes(typeof(SnapInSettingsAttribute), false)[0]).Guid;
            string strGuid = guid.ToString();
            //Get the version number that is installed
            string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            //Now set the version as a registry setting
            Registry.SetValue(String.Concat("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\MMC\\SnapIns\\FX:{", strGuid, "}"), "Version", version, RegistryValueKind.String);
            //Hide the actions pane
            Registry.SetValue(String.Concat("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\MMC\\SnapIns\\FX:{", strGuid, "}"), "SuppressActionsPane", "1", RegistryValueKind.String);

            DalroTo.Common.TPLocal.SetCurrentUICulture(false);
            Registry.SetValue(String.Concat("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\MMC\\SnapIns\\FX:{", strGuid, "}"), "Description", Localization.GetInstance().GetResourceString("MMCModulDescription"), RegistryValueKind.String);
        }
    }

}

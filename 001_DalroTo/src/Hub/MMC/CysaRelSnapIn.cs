/*
 * Registers the snap-in's display name, description, version and actions-pane setting in the MMC
 * snap-in registry after installation, but only when the snap-in this code extends has no Version
 * value yet. Install, Rollback and Uninstall just pass through to the SnapInInstaller base.
 * RunInstaller(true) makes the class visible to installer tools.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;
using Microsoft.ManagementConsole;
using Microsoft.Win32;
using DalroTo.Common.Localization;

namespace DalroTo.Hub.MMC
{
    [RunInstaller( true )]
    [DesignerCategory( "Code" )]
    public class CysaRelSnapIn : SnapInInstaller
    {
        protected override void OnAfterInstall( IDictionary savedState )
        {
            base.OnAfterInstall( savedState );
            TPLocal.SetCurrentUICulture(false);
            // Registry.GetValue returns null when the key or value is missing. An existing Version
            // under the extended snap-in's key (the GUID named in ExtendsNodeType) makes the
            // method return before anything is written.
            var o = Registry.GetValue( @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MMC\SnapIns\FX:{C9296E3E-F649-4d14-A1FA-E22A34D5865C}", "Version",
                null );
            if ( o != null )
                return;
            // These values go under the GUID given in SnapInSettings on the extension class. The
            // localized strings are read only after TPLocal.SetCurrentUICulture has run.
            Registry.SetValue( @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MMC\SnapIns\FX:{4577D3A5-7E14-48EC-AD42-A1C80A451E1E}", "NameString",
                Resources.MMC_ModulBasic, RegistryValueKind.String );
            Registry.SetValue( @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MMC\SnapIns\FX:{4577D3A5-7E14-48EC-AD42-A1C80A451E1E}", "Description",
                Resources.MMC_ModulDescriptionBasic, RegistryValueKind.String );
            Registry.SetValue( @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MMC\SnapIns\FX:{4577D3A5-7E14-48EC-AD42-A1C80A451E1E}", "Version",
                Assembly.GetExecutingAssembly().GetName().Version.ToString(), RegistryValueKind.String );
            // With RegistryValueKind.DWord, the string "1" is converted to the number 1 before it
            // is stored.
            Registry.SetValue( @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MMC\SnapIns\FX:{4577D3A5-7E14-48EC-AD42-A1C80A451E1E}", "SuppressActionsPane",
                "1", RegistryValueKind.DWord);
        }

        public override void Install( IDictionary stateSaver )
        {
            base.Install( stateSaver );
        }

        public override void Rollback( IDictionary savedState )
        {
            base.Rollback( savedState );
        }

        public override void Uninstall( IDictionary savedState )
        {
            base.Uninstall( savedState );
        }
    }
}

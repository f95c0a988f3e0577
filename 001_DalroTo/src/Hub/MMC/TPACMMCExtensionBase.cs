/*
 * Plugs the hub into MMC as a namespace extension. On initialization it reads the target machine
 * name shared by the extended node and probes that machine over WMI for a server extension class.
 * Only if the probe succeeds does it add a MainNode bound to that data source. It also installs
 * process-wide exception handlers that show the message in a box and log it as fatal.
 * TPACMMCSnapInExtension is the registered variant and always reports MMC mode. The base class
 * instead decides the mode by calling an IPC remoting endpoint named after the current process.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.Remoting;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using DalroTo.VelmeBex.INC;
using DalroTo.MMC.AutoConnect.Data.Retriever;
using DalroTo.Common.Localization;
using DalroTo.MMC.CoreUI.Tools;

namespace DalroTo.Hub.MMC
{
    /// <summary>
    /// The SnapInSettings GUID is the registry key the installer fills in. The ExtendsNodeType GUID
    /// is the one whose Version value makes the installer skip that step.
    /// </summary>
    [SnapInAbout("CysaRel.dll", IconId = 101, LargeFolderBitmapId = 102, SmallFolderBitmapId = 102, SmallFolderSelectedBitmapId = 102, ApplicationBaseRelative=true)]
    [SnapInSettings("{4577D3A5-7E14-48EC-AD42-A1C80A451E1E}", Vendor = "DalroTo GmbH", ConfigurationFile = "CysaRel.dll.config")]
    [ExtendsNodeType("{C9296E3E-F649-4d14-A1FA-E22A34D5865C}")]
    public class TPACMMCSnapInExtension : TPACMMCExtensionBase
    {

        /// <summary>
        /// Skips the base class's remoting probe and always reports MMC mode.
        /// </summary>
        public override bool IsInMmcMode()
        {
            return true;
        }
    }

    public class TPACMMCExtensionBase : NamespaceExtension 
    {
        protected const string ClipboardKey = "MMC_SNAPIN_MACHINE_NAME";
        /// <summary>
        /// Stays null when the WMI probe in OnInitialize fails, because no node is created then.
        /// </summary>
        protected MainNode MainNode;

        public TPACMMCExtensionBase()
        {
            // This is the first small image, so it gets index 0, the index MainNode.ImageIndex
            // uses.
            SmallImages.Add( Resources.ICO_hub_cloudmgm_client );

            // Requesting this shared data item from the extended node is what lets ReadServer
            // obtain the machine name later.
            PrimaryNode.SharedData.Add( new SharedDataItem( ClipboardKey ) );
        }


        protected override void OnInitialize()
        {
            Log.Trace( MethodBase.GetCurrentMethod().Name + " ...Begin" );
            TPLocal.SetCurrentUICulture(false);
            base.OnInitialize();

            #region Add nodes to scope view
            var server = ReadServer();
            var dataSource = new WmiDataSource( server );
            bool haveEvteriaExtension = true;
            try
            {
                Log.Info( "Checking if EVTERIAEx.dll is available.." );
                // Creating the instance serves only as a probe; any exception leaves
                // haveEvteriaExtension false.
                dataSource.CreateInstance( ClassType.DalroToServerGlobalExtension );
                Log.Info( "EVTERIAEx.dll found!" );
            }
            catch ( ManagementException mngEx )
            {
                // NotFound and InvalidNamespace mean the class or namespace is absent and are
                // logged as a warning. Other WMI errors are logged as errors. In both cases no
                // node is added.
                if ( mngEx.ErrorCode == ManagementStatus.NotFound || mngEx.ErrorCode == ManagementStatus.InvalidNamespace )
                    Log.Warn( "EVTERIAEx.dll is missing on " + server + "." );
                else
                    Log.Err( mngEx, "Exception during EVTERIAEx.dll check." );
                haveEvteriaExtension = false;
            }
            catch ( Exception ex )
            {
                Log.Err( ex, "Exception during EVTERIAEx.dll check." );
                haveEvteriaExtension = false;
            }

            // Without the extension, the primary node gets no child.
            if (PrimaryNode != null && haveEvteriaExtension)
            {

                PrimaryNode.Children.Add( MainNode = new MainNode( dataSource, server ) );
                MainNode.MmcMode = IsInMmcMode();
                MainNode.ImageIndex = 0;
            }
            #endregion

            // Both handlers cover the whole process, so they also receive exceptions raised by
            // other code running in the MMC process.
            Application.ThreadException += ApplicationOnThreadException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;

            try
            {
                // Logging the assembly and runtime details is wrapped in try/catch, so a failure
                // here cannot abort initialization.
                var executingAssembly = Assembly.GetExecutingAssembly();
                Log.Info( $"{executingAssembly} -- {string.Join( ", ", executingAssembly.GetLoadedModules()?.Select( m => m.ToString() ).ToArray() )} -- Runtime: {executingAssembly.ImageRuntimeVersion}" );
            }
            catch ( Exception ex )
            {
                Log.Err( ex, $"Could not log greeter..." );
            }


            Log.Trace( MethodBase.GetCurrentMethod().Name + " ...End" );
        }

        /// <summary>
        /// An exception object that is not an Exception shows an empty message. The finally block
        /// writes the fatal log entry even when showing the box throws.
        /// </summary>
        private void CurrentDomainOnUnhandledException( object sender, UnhandledExceptionEventArgs e )
        {
            try
            {
                MessageBox.Show( (e.ExceptionObject as Exception)?.Message ?? "", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
            }
            catch ( Exception ex )
            {
                Log.Fatal( $"Exception occured in global exception handler: {ex}" );
            }
            finally
            {
                Log.Fatal( $"Unhandeled exception occured: {e.ExceptionObject}" );
            }
        }

        private void ApplicationOnThreadException( object sender, ThreadExceptionEventArgs e )
        {
            // This exact message string gets the localized load-error box and no fatal log entry.
            // Every other UI-thread exception goes to the domain handler with IsTerminating set to
            // false.
            if ( e.Exception.Message == @"WV2CustomCtrlLoadFailure" )
            {
                MessageBox.Show( Resources.ERROR_VW2Failed, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
                return;
            }
            CurrentDomainOnUnhandledException(sender, new UnhandledExceptionEventArgs( e.Exception,false ));
        }

        protected string ReadServer()
        {
            Log.Trace( MethodBase.GetCurrentMethod().Name + " ...Begin" );
            // A missing item or null data yields an empty server name.
            SharedDataItem item = PrimaryNode.SharedData.GetItem( ClipboardKey );
            byte[] data = item?.GetData();
            var server = data != null ? Encoding.Unicode.GetString( data ) : string.Empty;
            // Strips leading nulls and backslashes and trailing nulls; for example, data decoding
            // to two backslashes, then SRV01, then a null gives "SRV01". No other whitespace is
            // removed.
            server = server.TrimStart( '\0', '\\' ).TrimEnd( '\0' );
            Log.Info( @"Server name: " + server );
            Log.Trace( MethodBase.GetCurrentMethod().Name + " ...End" );
            return server;
        }

        /// <summary>
        /// Derives the mode from a remoting call to an IPC endpoint built from this process's id. A
        /// completed call or a RemotingException gives false; only a NullReferenceException gives
        /// true.
        /// </summary>
        public virtual bool IsInMmcMode()
        {
            Log.Trace( MethodBase.GetCurrentMethod().Name + " ...Begin" );
            // Endpoint name is per process, e.g. "LORLATIA-4242".
            var uid = $"{"LORLATIA"}-{Process.GetCurrentProcess().Id}";
            try
            {
                ((ITPMMCRegisterNET)RemotingServices.Connect( typeof(ITPMMCRegisterNET), @"ipc://" + uid + @"/EVTERIARegisterNET" )).RemoveMachine( null, 0 );
                return false;
            }
            catch ( RemotingException e )
            {
                Log.Err( e );
                return false;
            }
            catch ( NullReferenceException e )
            {
                Log.Err( e );
                return true;
            }
            finally
            {
                Log.Trace( MethodBase.GetCurrentMethod().Name + " ...End" );
            }
        }
    }
}

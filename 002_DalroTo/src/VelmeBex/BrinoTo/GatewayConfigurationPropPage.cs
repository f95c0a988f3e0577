/*
 * Shows a gateway settings page in a management console property sheet and writes its values
 * through WMIMethods bound to the server given at construction. The control fills itself when the
 * page initializes. On Apply or OK the page reads the client port, server port and IP list back
 * from that control and stores them one at a time. The first failed store stops the sequence and
 * returns false, and values stored before it stay written.
 */
namespace Dalroto.VelmeBex.BrinoTo
{
    using DalroTo.Common;
    using Microsoft.ManagementConsole;
    using System.Runtime.InteropServices;

    public class GatewayConfigurationPropPage : PropertyPage
    {
        /// <summary>
        /// Created once in the constructor and set as the page's Control; OnInitialize and OnApply
        /// both go through it.
        /// </summary>
        GatewayConfigurationControl gatewayConfigurationControl;
        /// <summary>
        /// A single WMIMethods for the page's lifetime, bound to m_server and used for each store
        /// in OnApply.
        /// </summary>
        private WMIMethods m_wmimethods;
        private string m_server;

        public GatewayConfigurationPropPage(string server)
        {
            m_server = server;
            this.Title = "Gateway configuration";
            this.m_wmimethods = new WMIMethods(m_server);
            this.Control = this.gatewayConfigurationControl = new GatewayConfigurationControl(this, server);
        }

        protected override void OnInitialize()
        {
            CDbgLog.GetInstance().Log("W:\\ws\\BrinoTo_20230223_154536_CET\\BrinoTo\\GatewayConfigurationPropPage.cpp", 44, LogLevel.Verbose, "Initialize GatewayConfigurationPropPage", new object[0]);
            base.OnInitialize();
            this.gatewayConfigurationControl.SetGatewayConfigurationData();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool OnApply()
        {
            CDbgLog.GetInstance().Log("W:\\ws\\BrinoTo_20230223_154536_CET\\BrinoTo\\GatewayConfigurationPropPage.cpp", 54, LogLevel.Verbose, "Apply GatewayConfigurationPropPage", new object[0]);
            // A page with no changes stores nothing and reports success.
            if (base.Dirty)
            {
                // The order is ClientPort, ServerPort, then IPList; a failure returns false at
                // once, so the later keys are not written.
                if (!this.m_wmimethods.InsertIntSetupData("ClientPort", this.gatewayConfigurationControl.GetClientConnectionPort()).IsSuccess())
                {
                    CDbgLog.GetInstance().Log("W:\\ws\\BrinoTo_20230223_154536_CET\\BrinoTo\\GatewayConfigurationPropPage.cpp", 61, LogLevel.Warning, "Insert ClientPort failed", new object[0]);
                    return false;
                }
                if (!this.m_wmimethods.InsertIntSetupData("ServerPort", this.gatewayConfigurationControl.GetServerConnectionPort()).IsSuccess())
                {
                    CDbgLog.GetInstance().Log("W:\\ws\\BrinoTo_20230223_154536_CET\\BrinoTo\\GatewayConfigurationPropPage.cpp", 67, LogLevel.Warning, "Insert ServerPort failed", new object[0]);
                    return false;
                }
                if (!this.m_wmimethods.InsertStringArraySetupData("IPList", this.gatewayConfigurationControl.GetIPList()).IsSuccess())
                {
                    CDbgLog.GetInstance().Log("W:\\ws\\BrinoTo_20230223_154536_CET\\BrinoTo\\GatewayConfigurationPropPage.cpp", 73, LogLevel.Warning, "Insert IPList failed", new object[0]);
                    return false;
                }
            }
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool OnOK()
        {
            // OK takes the same path as Apply, so a failed store blocks OK too.
            return this.OnApply();
        }

        /// <summary>
        /// Cancel is always allowed, and OnCancel and OnDestroy do nothing.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool QueryCancel() { return true; }

        protected override void OnCancel()
        {
        }
        protected override void OnDestroy()
        {
        }
    }
}

/*
 * Acts as an MMC scope node for one server. It holds the settings last pushed into it, shows a
 * single form view, and builds a settings property page from those stored values. Values come in
 * through SetSettingsData and SetSelectedItem, so these need to run before the property sheet
 * opens, or the page gets default or null values. Refresh requests, whether from MMC's own refresh
 * or from other callers, are wrapped in HAControlEventArgs and raised on the static RefreshEvent.
 * Because the event is static, every subscriber receives it whichever node raised it.
 */
using System;
using System.Collections.Generic;
using Microsoft.ManagementConsole;

using DalroTo.VelmeBex.VelvaVelMMC;

namespace DalroTo.VelmeBex.VelvaVelMMC
{
public class CVelvaVelNode : Microsoft.ManagementConsole.ScopeNode
{
    private string m_server;
    private string m_SelectedItem;
    
    private VelvaVelConfiguration.backend_ha_modes m_backend_ha_mode;
    private string m_LpdPort;
    
    private VelvaVelConfiguration.health_service_modes m_health_svc_mode;
    private string m_HttpPort;
    
    private string[] m_AllowedQueueNames;
    
    private string[] m_AllowedIpAddresses;
    
    private List<string> m_InstalledQueues;

	// events
	public static event System.EventHandler RefreshEvent;
	
	/// <summary>
	/// base(true) asks ScopeNode to hide the expand sign, so the node shows no children to open.
	/// </summary>
	public CVelvaVelNode(string server) : base(true)
	{
        m_server = server;
        DisplayName = Localization.GetInstance().GetResourceString("DISPLAY_NAME_SHORT");

        // create the FormView
        Microsoft.ManagementConsole.FormViewDescription fvd = new Microsoft.ManagementConsole.FormViewDescription();
        fvd.DisplayName = Localization.GetInstance().GetResourceString("DISPLAY_NAME_LONG");
        fvd.ViewType = typeof(CVelvaVelFormView);
        fvd.ControlType = typeof(CVelvaVelControl);
        ViewDescriptions.Add(fvd);
        // Index 0 is the single form view added just above, so that view is what MMC shows when
        // the node is selected.
        ViewDescriptions.DefaultIndex = 0;
	}

    public string GetServerName()
    {
        return m_server;
    }

    /// <summary>
    /// The arrays and list are stored as references, not copies, so later changes the caller makes
    /// to them also show up in the next property page built from this node.
    /// </summary>
    public void SetSettingsData(VelvaVelConfiguration.backend_ha_modes ha_mode, string lpd_port, VelvaVelConfiguration.health_service_modes health_svc_mode, string http_port, string[] allowed_queues, string[] allowed_ips, List<string> installed_queues)
    {
        m_backend_ha_mode = ha_mode;
        m_LpdPort = lpd_port;
        m_health_svc_mode = health_svc_mode;
        m_HttpPort = http_port;
        m_AllowedQueueNames = allowed_queues;
        m_AllowedIpAddresses = allowed_ips;
        m_InstalledQueues = installed_queues;
    }

    public void SetSelectedItem(string control)
    {
        m_SelectedItem = control;
    }

    /// <summary>
    /// Lets the caller choose the operation; the one-argument overload below always requests
    /// refresh_configuration.
    /// </summary>
    public void TriggerRefreshEvent(Microsoft.ManagementConsole.PropertySheet callingWindow, HAControlEventArgs.operation refresh_operation)
    {
        HAControlEventArgs haArgs = new HAControlEventArgs();
        haArgs.Operation = refresh_operation;
        haArgs.CallingWindow = callingWindow;
        OnRefreshEvent(this, haArgs);
    }

    public void TriggerRefreshEvent(Microsoft.ManagementConsole.PropertySheet callingWindow)
    {
        HAControlEventArgs haArgs = new HAControlEventArgs();
        haArgs.Operation = HAControlEventArgs.operation.refresh_configuration;
        haArgs.CallingWindow = callingWindow;
        OnRefreshEvent(this, haArgs);
    }

    protected static void OnRefreshEvent(object sender, EventArgs e)
    {
        // Copying the static event into a local before the null test keeps the check and the call
        // on the same delegate even if handlers are removed in between.
        System.EventHandler handler = RefreshEvent;
        if (handler != null)
        {
            handler(sender, e);
        }
    }

    /// <summary>
    /// MMC calls this when the property sheet opens. The page receives the values last stored by
    /// SetSettingsData and SetSelectedItem, along with the console and this node.
    /// </summary>
    protected override void OnAddPropertyPages(PropertyPageCollection propertyPageCollection)
    {
        propertyPageCollection.Add(new SettingsPropPage(m_server, m_SelectedItem, m_backend_ha_mode, m_LpdPort, m_health_svc_mode, m_HttpPort, m_AllowedQueueNames, m_AllowedIpAddresses, m_InstalledQueues, SnapIn.Console, this));
    }

    /// <summary>
    /// MMC's refresh is forwarded as a refresh_configuration event with no calling window; the
    /// AsyncStatus argument is not used.
    /// </summary>
    protected override void OnRefresh(AsyncStatus status)
    {
        TriggerRefreshEvent(null);
    }

}
}

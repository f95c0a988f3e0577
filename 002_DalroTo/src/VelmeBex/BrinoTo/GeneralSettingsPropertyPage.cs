/*
 * Runs the general settings page for a TPConnectNode. The page shows a
 * PropPageSettingsGeneralControl, fills it from the node's content generator when MMC initializes
 * the page, and writes the edits back over WMI on Apply or OK. Apply first checks that the
 * connection service on the node's server is running. It then persists the control's values and
 * refreshes the result pane so the pane shows the new state.
 */
using System;
using System.Collections;
using System.Management;
using Microsoft.ManagementConsole;

namespace Dalroto.VelmeBex.BrinoTo
{
	public class GeneralSettingsPropertyPage : Microsoft.ManagementConsole.PropertyPage
	{
		/// <summary>
		/// Node the page was opened for; OnInitialize and OnApply cast it to TPConnectNode, so it
		/// must be one.
		/// </summary>
		private Microsoft.ManagementConsole.ScopeNode m_scopeNode;

		public GeneralSettingsPropertyPage(Microsoft.ManagementConsole.ScopeNode scopeNode)
		{
			m_scopeNode = scopeNode;

			DalroTo.Common.Localization.TPLocal.SetCurrentUICulture(false);
			if (!DalroTo.Common.Localization.LocalizedResources.Initialize("DalroTo.VelmeBex.BrinoTo.BrinoTo"))
				throw new Exception("Localization failed!");

			// Localization is initialized just above because GetString reads from those resources.
			this.Title = DalroTo.Common.Localization.LocalizedResources.GetString("TITLE_PropPage_GeneralSettings");

			this.Control = new PropPageSettingsGeneralControl(this);
		}

		/// <summary>
		/// Fills the property page with the current settings.
		/// </summary>
		protected override void OnInitialize()
		{
			// `as` leaves null here when the node is of another type.
			TPConnectNode tpConnectNode = m_scopeNode as TPConnectNode;
			try
			{
				// The content generator belongs to the node's main result pane. Reading it can
				// raise TargetHostNotAccessibleException when the server can't be reached, and the
				// control then keeps its initial values.
				IContentGenerator contentGenerator = (tpConnectNode.MainControl as MainResultPaneControl).ContentGenerator;
				IClient[] bmcList = contentGenerator.Clients;

				PropPageSettingsGeneralControl ctrl = (PropPageSettingsGeneralControl)this.Control;
				if (ctrl != null)
				{
					ctrl.SetPorts(contentGenerator.ServerPort, contentGenerator.ClientPort);
					ctrl.SetPrintServer(contentGenerator.Servers, contentGenerator.ServerListDisabled);
					ctrl.SetFocus(tpConnectNode.GetSelectedItem());
				}
			}
			catch (TargetHostNotAccessibleException)
			{
			}
		}

		/// <summary>
		/// Applies the user's changes.
		/// </summary>
		/// <returns></returns>
		protected override bool OnApply()
		{
			string server = ((TPConnectNode)m_scopeNode).GetServerName();
			TPConnectionService srv = new TPConnectionService(server);
			// The view is rebuilt here only when the service is stopped and Start also fails. If
			// the service was already running or starts, this block is skipped.
			if (!srv.IsRunning())
			{
				// Start Service
				// The Service is not running, so try to start the Service again!
				if (!srv.Start())
				{
					DalroTo.Common.Localization.TPLocal.SetCurrentUICulture(false);
					if (!DalroTo.Common.Localization.LocalizedResources.Initialize("DalroTo.VelmeBex.BrinoTo.BrinoTo"))
						throw new Exception("Localization failed!");

					// Rebuild Server List
					try
					{
						MainResultPaneControl mainResultPaneControl = ((TPConnectNode)(m_scopeNode)).MainControl as MainResultPaneControl;
						// Reloading the view from the content generator also tests whether the
						// host answers. A TargetHostNotAccessibleException shows the no-connection
						// message with the server name and cancels Apply.
						mainResultPaneControl.ViewContent(mainResultPaneControl.ContentGenerator);
					}
					catch (TargetHostNotAccessibleException)
					{
						System.Windows.Forms.MessageBox.Show(string.Format(DalroTo.Common.Localization.LocalizedResources.GetString("MESSAGE_ERROR_NoConnection"), server), DalroTo.Common.Localization.LocalizedResources.GetString("TITLE_ERROR_Error"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
						// error
						return false;	// abort with error
					}
				}
			}

			// Update Client List
			MainResultPaneControl mainResultPaneControl2 = ((TPConnectNode)(m_scopeNode)).MainControl as MainResultPaneControl;
			IContentGenerator contentGenerator = mainResultPaneControl2.ContentGenerator;
			IClient[] bmcList = contentGenerator.Clients; // Read Client List from Registry

			// Now try to modify Ports
			WMIResult setupSetResult = ((PropPageSettingsGeneralControl)(this.Control)).Persist(new WMIMethods(server));

			// A null result makes Apply fail with no message. A result that reports failure shows
			// its causeString in an error box.
			if (setupSetResult == null)
				return(false);

			if (!setupSetResult.IsSuccess())
			{
				System.Windows.Forms.MessageBox.Show(setupSetResult.causeString, DalroTo.Common.Localization.LocalizedResources.GetString("TITLE_ERROR_Error"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				return(false);
			}

			// The result pane is reloaded only after the write succeeded, so it doesn't show
			// rejected values.
			mainResultPaneControl2.ViewContent(mainResultPaneControl2.ContentGenerator);	// refresh content

			// base.OnApply is reached only when every step above has succeeded.
			return(base.OnApply());
		}

		/// <summary>
		/// The user has clicked the OK Button.
		/// </summary>
		/// <returns></returns>
		protected override bool OnOK()
		{
			// OK runs the same apply steps. A failed apply returns false without calling
			// base.OnOK, so the page stays open.
			if (!OnApply())
				return(false);

			return(base.OnOK());
		}

		/// <summary>
		/// Called when the user closed the property page or snap-in.
		/// </summary>
		protected override void OnCancel()
		{
			base.OnCancel();
		}
	}
}

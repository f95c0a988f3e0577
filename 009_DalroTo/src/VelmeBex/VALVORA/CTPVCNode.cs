/*
 * Scope-pane node for one server whose only view, the default, is a CTPVCFormView hosting a
 * CTPVCControl. Callers push the port, IP list and selected item into it, and these are handed to
 * a new SettingsPropPage whenever the console asks for property pages; a console refresh raises
 * the static RefreshEvent.
 */
using System;
using Microsoft.ManagementConsole;
using ApplicationShared = DalroTo.Common.ApplicationShared;

namespace DalroTo.VelmeBex.VALVORA {
	/// <summary>
	///		Defines the behavior of items that appear in the scope pane tree - TPVC
	/// </summary>
	public class CTPVCNode : ScopeNode
	{
		public CTPVCNode(string server)
			: base(true)
		{
			m_server = server;

			DisplayName = "Virtual Channel Gateway";

			FormViewDescription tpVCItemFormView = new FormViewDescription();
			tpVCItemFormView.DisplayName = "Virtual Channel Gateway DisplayName";
			tpVCItemFormView.ViewType = typeof(CTPVCFormView);
			tpVCItemFormView.ControlType = typeof(CTPVCControl);

			ViewDescriptions.Add(tpVCItemFormView);
			ViewDescriptions.DefaultIndex = 0;
		}

		public string GetServerName()
		{
			return m_server;
		}


		public void SetSettingsData(string port, string[] iplist)
		{
			m_Port = port;
			m_IPList = iplist;
		}

		public void SetSelectedItem(string control)
		{
			m_SelectedItem = control;
		}

		/// <summary>
		/// Static, so every handler hears refreshes from every node instance, and the sender
		/// argument tells them apart.
		/// </summary>
		public static event System.EventHandler RefreshEvent;
		public void TriggerRefreshEvent()
		{
			RefreshEvent?.Invoke(this, new System.EventArgs());
		}

		#region protected functions

		protected override void OnAddPropertyPages(PropertyPageCollection propertyPageCollection)
		{
			// Passes whatever SetSettingsData and SetSelectedItem last stored; before either has
			// been called these values are null.
			propertyPageCollection.Add(new SettingsPropPage(
				m_server, m_SelectedItem, m_Port, m_IPList, SnapIn.Console, this));
		}

		protected override void OnRefresh(AsyncStatus status)
		{
			TriggerRefreshEvent();
		}

		#endregion

		#region private variables
		string m_server;
		private string m_SelectedItem;
		private string m_Port;
		private string[] m_IPList;
		#endregion
	}
} 

/*
 * Initialize ties the control to its form view and subscribes it to the static
 * CTPVCNode.RefreshEvent. It must run before the edit, send and restart actions, which go through
 * that form view. Setting SelectedComputer loads the data, as does a refresh raised by the node of
 * this view. Refresh keeps the last port and IP list in fields and sets listView.Tag to true only
 * after a successful load, and the edit dialog opens only then, passing those fields to the node.
 * Since the event is static, RemoveEventHandler has to be called to detach the control.
 */
using System;
using System.Drawing;
using System.Management;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using DalroTo.Common;

namespace DalroTo.VelmeBex.VALVORA
{
	/// <summary>
	/// The node's form view: the gateway's TCP port and its allowed IP addresses, read over WMI when
	/// the computer is set and on every refresh of the node.
	/// </summary>
	public class CTPVCControl : UserControl, IFormViewControl
	{
		public CTPVCFormView m_TPFormView = null;
		private string m_ServerName = null;
		private string m_SelectedItem = string.Empty;
		private string m_Port = string.Empty;
		/// <summary>
		/// Empty, not null, so callers can read it before any load.
		/// </summary>
		private string[] m_IPList = new string[0];

		private Panel PANEL_Header;
		private Label HeaderTextLBL;
		private Label ComputerNameLBL;
		private ListView listView;

		public CTPVCControl()
		{
			// ListViewTag casts Tag to bool, so Tag must always hold a bool.
			InitializeComponent();
			// No data is loaded yet.
			listView.Tag = false;
		}

		public void Initialize(FormView parentSelectionFormView)
		{
			m_TPFormView = (CTPVCFormView)parentSelectionFormView;
			CTPVCNode.RefreshEvent += new EventHandler(ControlRefresh);
		}

		public string SelectedComputer
		{
			set
			{
				// A null or empty name is ignored and the previous computer stays.
				if (!String.IsNullOrEmpty(value))
				{
					ComputerNameLBL.Text = value;
					m_ServerName = value;
					Refresh();
				}
			}
		}

		public bool ListViewTag
		{
			get { return (bool)(listView.Tag); }
		}

		public string GetSelectedItem()
		{
			return m_SelectedItem;
		}

		public string GetTCPPort()
		{
			return m_Port;
		}

		public string[] GetIPList()
		{
			return m_IPList;
		}

		/// <summary>
		/// Reloads port and IP list. Hides Control.Refresh, which Mono also calls whenever a dialog
		/// re-enables the console, so that only the callers here reload.
		/// </summary>
		public new void Refresh()
		{
			listView.Items.Clear();
			listView.Tag = false;
			// Null from the WMI query means the load failed; the list then shows one message row
			// and Tag stays false.
			ManagementObjectCollection data = new WMIMethods(m_ServerName).GetVCGData();
			if (data == null)
			{
				listView.Items.Add(new ListViewItem(new string[] { Localization.GetInstance().GetResourceString("FAIL_LoadData"), "" }));
			}
			else
			{
				// Each object overwrites port and list, so with several objects the last one's
				// values are shown.
				foreach (ManagementObject gateway in data)
				{
					// Concatenating with "" turns a missing port into an empty string instead of
					// null.
					m_Port = "" + gateway["VCGPort"];
					// A missing IP list becomes empty before sorting.
					m_IPList = IPListSorter.SortList((string[])gateway["IPList"] ?? new string[0]);
				}
				listView.Items.Add(new ListViewItem(new string[] { Localization.GetInstance().GetResourceString("TCP_PORT"), m_Port }));
				for (int i = 0; i < m_IPList.Length; i++)
				{
					// Only the first IP row is labeled; example: three addresses give rows (label,
					// ip1), ("", ip2) and ("", ip3).
					string label = i == 0 ? Localization.GetInstance().GetResourceString("AUTH_IP_ADDRESSES") : "";
					listView.Items.Add(new ListViewItem(new string[] { label, m_IPList[i] }));
				}
				listView.Tag = true;
			}
			for (int i = 0; i < listView.Columns.Count; ++i)
			{
				// In WinForms a width of -1 sizes each column to its longest item.
				listView.Columns[i].Width = -1;
			}
		}

		public void ShowEditSettingsDialog()
		{
			// Opens only after a successful load, so the node never gets port and list from a
			// failed one.
			if (ListViewTag)
			{
				// The node keeps the selection, port and list for the property sheet it opens.
				CTPVCNode node = (CTPVCNode)m_TPFormView.ScopeNode;
				node.SetSelectedItem(GetSelectedItem());
				node.SetSettingsData(GetTCPPort(), GetIPList());
				node.ShowPropertySheet(Localization.GetInstance().GetResourceString("PROPPAGE_DLGNAME"));
			}
		}

		public void ShowSendConfiguration()
		{
			m_TPFormView.SendConfig();
		}

		public void ShowRestartService()
		{
			m_TPFormView.RestartService();
		}

		public void ControlRefresh(Object sender, EventArgs e)
		{
			// Every control hears the static event; only the node of this control's view makes it
			// reload.
			if (sender == m_TPFormView.ScopeNode)
			{
				Refresh();
			}
		}

		public void RemoveEventHandler()
		{
			// A new delegate for the same target and method compares equal, so this removes the
			// handler added in Initialize.
			CTPVCNode.RefreshEvent -= new EventHandler(ControlRefresh);
		}

		private void listView_SelChange(Object sender, EventArgs e)
		{
			// Column 1 holds the value, so a selected row yields its port or IP address, not its
			// label.
			m_SelectedItem = listView.SelectedItems.Count > 0 ? listView.SelectedItems[0].SubItems[1].Text : string.Empty;
		}

		private void listView_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				MyContextMenu.ContextMenus menus = new MyContextMenu.ContextMenus(this);
				// With a row selected the menu offers editing that item, otherwise only the
				// general settings entry.
				ContextMenu menu = listView.SelectedItems.Count > 0 ? menus.InitCMEditSettingsItem() : menus.InitCMEditSettings();
				menu.Show(listView, new Point(e.X, e.Y));
			}
		}

		private void CTPVCControl_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				new MyContextMenu.ContextMenus(this).InitCMResultPane().Show((Control)sender, new Point(e.X, e.Y));
			}
		}

		private void InitializeComponent()
		{
			PANEL_Header = new Panel { Dock = DockStyle.Top, Height = 56, Name = "PANEL_Header" };
			HeaderTextLBL = new Label { Text = Localization.GetInstance().GetResourceString("EDIT_SETTINGS_DESC"), Font = new Font(Font.FontFamily, 12f),
				Location = new Point(8, 6), AutoSize = true, Name = "HeaderTextLBL" };
			ComputerNameLBL = new Label { Location = new Point(8, 32), AutoSize = true, Name = "ComputerNameLBL" };
			PANEL_Header.Controls.AddRange(new Control[] { HeaderTextLBL, ComputerNameLBL });

			listView = new ListView { Dock = DockStyle.Fill, View = System.Windows.Forms.View.Details, FullRowSelect = true, MultiSelect = false,
				HideSelection = false, HeaderStyle = ColumnHeaderStyle.None, BorderStyle = BorderStyle.FixedSingle, Name = "listView" };
			listView.Columns.Add("Name");
			listView.Columns.Add("Value");
			listView.ItemActivate += (s, e) => ShowEditSettingsDialog();
			listView.SelectedIndexChanged += listView_SelChange;
			listView.MouseUp += listView_MouseUp;

			BackColor = SystemColors.Window;
			Controls.Add(listView);
			Controls.Add(PANEL_Header);
			Name = "CTPVCControl";
			PANEL_Header.MouseUp += CTPVCControl_MouseUp;
			MouseUp += CTPVCControl_MouseUp;
		}
	}
}

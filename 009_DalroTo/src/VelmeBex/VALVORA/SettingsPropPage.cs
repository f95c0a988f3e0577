/*
 * The constructor copies port and IP list into a text box and list box, and edits only mark the
 * page Dirty. EditIp rebuilds the list after each add or change. OnApply, also used for OK, checks
 * the port, writes port then list through WMIMethods and asks the node to refresh, and returns
 * false to keep the sheet open on any failure. OnInitialize preselects the item chosen in the
 * result pane.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using DalroTo.Common;

namespace DalroTo.VelmeBex.VALVORA
{
	/// <summary>
	/// The page of the settings sheet: the gateway's TCP port and its allowed IP addresses, added and
	/// changed with ChangeDialog. Apply writes both over WMI and refreshes the node.
	/// </summary>
	public class SettingsPropPage : PropertyPage
	{
		private string m_server;
		private string m_SelectedItem;
		private CTPVCNode m_Node;

		private TextBox TB_Port;
		private ListBox LB_Ips;

		public SettingsPropPage(string server, string selectedItem, string port, string[] ipList,
			Microsoft.ManagementConsole.Advanced.Console console, CTPVCNode node)
		{
			m_server = server;
			m_SelectedItem = selectedItem;
			m_Node = node;

			Title = Localization.GetInstance().GetResourceString("PROPPAGE_DLGNAME");
			// A null list shows as empty.
			Control = InitializeComponent(port, ipList ?? new string[0]);
		}

		private static string Text_(string id)
		{
			return Localization.GetInstance().GetResourceString(id);
		}

		private UserControl InitializeComponent(string port, string[] ipList)
		{
			Label portLabel = new Label { Text = Text_("TCP_PORT"), Location = new Point(8, 10), Size = new Size(200, 20) };
			TB_Port = new TextBox { Text = port, Location = new Point(216, 8), Size = new Size(80, 20) };
			Label ipLabel = new Label { Text = Text_("AUTH_IP_ADDRESSES"), Location = new Point(8, 40), Size = new Size(420, 20) };
			LB_Ips = new ListBox { Location = new Point(8, 60), Size = new Size(320, 160) };
			LB_Ips.Items.AddRange(ipList);
			Button add = new Button { Text = Text_("BUTTON_ADD"), Location = new Point(336, 60), Size = new Size(92, 23) };
			Button edit = new Button { Text = Text_("BUTTON_EDIT"), Location = new Point(336, 88), Size = new Size(92, 23) };
			Button remove = new Button { Text = Text_("BUTTON_REMOVE"), Location = new Point(336, 116), Size = new Size(92, 23) };

			TB_Port.TextChanged += (s, e) => Dirty = true;
			add.Click += (s, e) => EditIp(-1);
			edit.Click += (s, e) => EditIp(LB_Ips.SelectedIndex);
			LB_Ips.DoubleClick += (s, e) => EditIp(LB_Ips.SelectedIndex);
			remove.Click += (s, e) =>
			{
				if (LB_Ips.SelectedIndex >= 0)
				{
					LB_Ips.Items.RemoveAt(LB_Ips.SelectedIndex);
					Dirty = true;
				}
			};

			UserControl control = new UserControl { Size = new Size(440, 240) };
			control.Controls.AddRange(new Control[] { portLabel, TB_Port, ipLabel, LB_Ips, add, edit, remove });
			return control;
		}

		/// <summary>
		/// Adds (index -1) or changes an allowed IP address; the list stays sorted.
		/// </summary>
		private void EditIp(int index)
		{
			ChangeDialog dialog = new ChangeDialog();
			// The Edit button with nothing selected passes -1 too, and so adds an address.
			if (index >= 0)
			{
				dialog.SetValue((string)LB_Ips.Items[index]);
			}
			// Cancelling leaves the list and Dirty as they were.
			if (dialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			string[] ips = LB_Ips.Items.Cast<string>().ToArray();
			if (index >= 0)
			{
				ips[index] = dialog.GetValue();
			}
			else
			{
				ips = ips.Concat(new[] { dialog.GetValue() }).ToArray();
			}
			LB_Ips.Items.Clear();
			// Distinct drops duplicates, so adding or editing to an address already present leaves
			// only one copy.
			LB_Ips.Items.AddRange(IPListSorter.SortList(ips.Distinct().ToArray()));
			Dirty = true;
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
			// The item selected in the result pane is preselected only if it is still in the list.
			if (!string.IsNullOrEmpty(m_SelectedItem) && LB_Ips.Items.Contains(m_SelectedItem))
			{
				LB_Ips.SelectedItem = m_SelectedItem;
			}
			Dirty = false;
		}

		protected override bool OnApply()
		{
			if (Dirty)
			{
				int port;
				// Example: "0", "70000" or "abc" is rejected; "3389" passes. Returning false keeps
				// the sheet open.
				if (!int.TryParse(TB_Port.Text, out port) || port < 1 || port > 65535)
				{
					MessageBox.Show(Text_("INVALID_PORT"), Text_("MESSAGEBOX_Header"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					TB_Port.Focus();
					return false;
				}
				WMIMethods wmi = new WMIMethods(m_server);
				// The list is written only after the port succeeds; if the list fails, the port
				// already written stays.
				if (!wmi.SetTCPPort(port) || !wmi.SetIPList(LB_Ips.Items.Cast<string>().ToArray()))
				{
					MessageBox.Show(Text_("FAIL_WRITE_DATA"), Text_("MESSAGEBOX_Header"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
				Dirty = false;
			}
			// Runs even when nothing was changed, so Apply always refreshes the node.
			m_Node.TriggerRefreshEvent();
			return true;
		}

		protected override bool OnOK()
		{
			// OK uses the same checks as Apply, so the sheet stays open on invalid input.
			return OnApply();
		}
	}
}

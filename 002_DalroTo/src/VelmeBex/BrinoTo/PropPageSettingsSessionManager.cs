/*
 * Provides the session manager timeout page. SessionManagerControl shows three numeric text boxes
 * for the reconnect, session and first-connect timeouts, and SessionManagerPropPage hosts it and
 * writes the values. When the page initializes, the control loads setup data over WMI for the
 * given server and records whether the setup is standalone. On Apply or OK the page writes the
 * reconnect timeout and, for a setup that isn't standalone, the session and first-connect timeouts
 * too, but only if a box was edited. Both classes create their own WMIMethods for the same server
 * name.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Management;
using System.Windows.Forms;

using Microsoft.ManagementConsole;
using DalroTo.Common;

namespace Dalroto.VelmeBex.BrinoTo
{
	public class SessionManagerControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Owning page. Every text change sets its Dirty flag, and loading clears it, so the flag
		/// tells OnApply whether anything needs writing.
		/// </summary>
		private Microsoft.ManagementConsole.PropertyPage	sessionManagerPropPage;
		private WMIMethods									m_wmimethods;
		/// <summary>
		/// Set from the last setup record read by SetSessionManagerData; it stays false until that
		/// method runs.
		/// </summary>
		private bool										m_standalone;
		private string										m_server;

		private System.Windows.Forms.GroupBox				SM_TIMEOUT_GRP;
		private System.Windows.Forms.Label					SM_MAXSESSIONINACT_LBL;
		private System.Windows.Forms.Label					SM_MAXCLIENTRECONN_LBL;
		private System.Windows.Forms.Label					SM_MAXTOFIRST_LBL;
		private System.Windows.Forms.TextBox				SM_MAXSESSIONINACT_EDIT;
		private System.Windows.Forms.TextBox				SM_MAXCLIENTRECONN_EDIT;
		private System.Windows.Forms.PictureBox				SM_PIC;
		private System.Windows.Forms.TextBox				SM_MAXTOFIRST_EDIT;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Any edit marks the page dirty, including the edits SetSessionManagerData makes itself.
		/// </summary>
		private void SM_MAXTOFIRST_EDIT_TextChanged(object sender, System.EventArgs e)
		{
			sessionManagerPropPage.Dirty = true;
		}

		private void SM_MAXCLIENTRECONN_EDIT_TextChanged(object sender, System.EventArgs e)
		{
			sessionManagerPropPage.Dirty = true;
		}

		private void SM_MAXSESSIONINACT_EDIT_TextChanged(object sender, System.EventArgs e)
		{
			sessionManagerPropPage.Dirty = true;
		}

		private void SM_MAXTOFIRST_EDIT_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Typed characters other than digits and control keys such as Backspace are discarded,
			// so from the keyboard the box only takes unsigned whole numbers.
			if (!(Char.IsDigit(e.KeyChar) || Char.IsControl(e.KeyChar)))
				e.Handled = true;
			else
				e.Handled = false;
		}

		private void SM_MAXCLIENTRECONN_EDIT_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (!(Char.IsDigit(e.KeyChar) || Char.IsControl(e.KeyChar)))
				e.Handled = true;
			else
				e.Handled = false;
		}

		private void SM_MAXSESSIONINACT_EDIT_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (!(Char.IsDigit(e.KeyChar) || Char.IsControl(e.KeyChar)))
				e.Handled = true;
			else
				e.Handled = false;
		}

		public SessionManagerControl(Microsoft.ManagementConsole.PropertyPage parentPropertyPage, string server)
		{
			m_server = server;
			// success stays false if InitializeComponent or the WMIMethods constructor throws. The
			// finally block then disposes the control before the exception continues.
			bool success = false;

			try
			{
				CDbgLog.GetInstance().Log("W:\\ws\\BrinoTo_20230223_154536_CET\\BrinoTo\\SessionManagerControl.cpp", 33, LogLevel.Verbose, "Initialize SessionManagerControl", new object[0]);
				InitializeComponent();

				m_wmimethods = new WMIMethods(m_server);

				sessionManagerPropPage = parentPropertyPage;
				success = true;
			}
			finally
			{
				if (!success)
					base.Dispose(true);
			}
		}

		/// <summary>
		/// Gets the Reconnect-Timeout.
		/// </summary>
		/// <returns></returns>
		public int GetReconnTo()
		{
			// An empty box yields the default of 80; any other text is parsed and returned as
			// typed, 80 included. Convert.ToInt32 throws FormatException on text it can't parse
			// and OverflowException beyond int range, e.g. "3000000000", and OnApply turns both
			// into a failed apply.
			if (String.IsNullOrEmpty(SM_MAXCLIENTRECONN_EDIT.Text))
				return 80;

			int reconnTo;
			if (Convert.ToInt32(SM_MAXCLIENTRECONN_EDIT.Text) != 80)
				reconnTo = Convert.ToInt32(SM_MAXCLIENTRECONN_EDIT.Text);
			else
				reconnTo = 80;

			return reconnTo;
		}

		/// <summary>
		/// Gets the Session Timeout.
		/// </summary>
		/// <returns></returns>
		public int GetSessionTo()
		{
			// Same pattern with a default of 600 for an empty box; "45" returns 45.
			if (String.IsNullOrEmpty(SM_MAXSESSIONINACT_EDIT.Text))
				return 600;

			int sessionTo;
			if (Convert.ToInt32(SM_MAXSESSIONINACT_EDIT.Text) != 600)
				sessionTo = Convert.ToInt32(SM_MAXSESSIONINACT_EDIT.Text);
			else
				sessionTo = 600;

			return sessionTo;
		}

		/// <summary>
		/// Gets the First Connect Timeout.
		/// </summary>
		/// <returns></returns>
		public int GetFirstConnTo()
		{
			// Same as GetSessionTo, returning 600 when the box is empty.
			if (String.IsNullOrEmpty(SM_MAXTOFIRST_EDIT.Text))
				return 600;

			int firstConnTo;
			if (Convert.ToInt32(SM_MAXTOFIRST_EDIT.Text) != 600)
				firstConnTo = Convert.ToInt32(SM_MAXTOFIRST_EDIT.Text);
			else
				firstConnTo = 600;

			return firstConnTo;
		}

		/// <summary>
		/// Sets the Session Manager Data.
		/// </summary>
		public void SetSessionManagerData()
		{
			CDbgLog.GetInstance().Log("W:\\ws\\BrinoTo_20230223_154536_CET\\BrinoTo\\SessionManagerControl.cpp", 135, LogLevel.Verbose, "Get Session data from wmi", new object[0]);
			// Setup data is read over WMI from the server. A null collection is logged and leaves
			// the boxes and the Dirty flag as they were.
			ManagementObjectCollection objects = m_wmimethods.GetSetupData();
			if (objects == null) {
				CDbgLog.GetInstance().Log("W:\\ws\\BrinoTo_20230223_154536_CET\\BrinoTo\\SessionManagerControl.cpp", 140, LogLevel.Error, "SetSessionManagerData failed", new object[0]);
				return;
			}

			// Each record overwrites the boxes and m_standalone, so when there are several records
			// the last one wins.
			foreach (ManagementObject obj in objects)
			{
				bool standalone = Convert.ToBoolean(obj["Standalone"]);
				m_standalone = standalone;

				if (!standalone)
				{
					SM_MAXSESSIONINACT_EDIT.Text = obj["SessionTO"].ToString();
					SM_MAXTOFIRST_EDIT.Text = obj["FirstConnectTO"].ToString();
				}
				else
				{
					// A standalone setup locks the session and first-connect boxes at "0", and
					// OnApply skips writing them.
					SM_MAXSESSIONINACT_EDIT.Enabled = false;
					SM_MAXSESSIONINACT_EDIT.Text = "0";
					SM_MAXTOFIRST_EDIT.Enabled = false;
					SM_MAXTOFIRST_EDIT.Text = "0";
				}

				SM_MAXCLIENTRECONN_EDIT.Text = obj["ReconnectTO"].ToString();
			}

			// Filling the boxes raised TextChanged and set Dirty, so Dirty is reset here and a
			// freshly loaded page counts as unchanged.
			sessionManagerPropPage.Dirty = false;
		}

		/// <summary>
		/// Retuns whether the local mmc is standalone.
		/// </summary>
		/// <returns></returns>
		public bool IsStandalone()
		{
			// Meaningful only after SetSessionManagerData has run.
			return m_standalone;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SessionManagerControl));
			this.SM_TIMEOUT_GRP = new System.Windows.Forms.GroupBox();
			this.SM_MAXSESSIONINACT_EDIT = new System.Windows.Forms.TextBox();
			this.SM_MAXCLIENTRECONN_EDIT = new System.Windows.Forms.TextBox();
			this.SM_MAXTOFIRST_EDIT = new System.Windows.Forms.TextBox();
			this.SM_MAXSESSIONINACT_LBL = new System.Windows.Forms.Label();
			this.SM_MAXCLIENTRECONN_LBL = new System.Windows.Forms.Label();
			this.SM_MAXTOFIRST_LBL = new System.Windows.Forms.Label();
			this.SM_PIC = new System.Windows.Forms.PictureBox();
			this.SM_TIMEOUT_GRP.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.SM_PIC)).BeginInit();
			this.SuspendLayout();
			// 
			// SM_TIMEOUT_GRP
			// 
			this.SM_TIMEOUT_GRP.Controls.Add(this.SM_MAXSESSIONINACT_EDIT);
			this.SM_TIMEOUT_GRP.Controls.Add(this.SM_MAXCLIENTRECONN_EDIT);
			this.SM_TIMEOUT_GRP.Controls.Add(this.SM_MAXTOFIRST_EDIT);
			this.SM_TIMEOUT_GRP.Controls.Add(this.SM_MAXSESSIONINACT_LBL);
			this.SM_TIMEOUT_GRP.Controls.Add(this.SM_MAXCLIENTRECONN_LBL);
			this.SM_TIMEOUT_GRP.Controls.Add(this.SM_MAXTOFIRST_LBL);
			resources.ApplyResources(this.SM_TIMEOUT_GRP, "SM_TIMEOUT_GRP");
			this.SM_TIMEOUT_GRP.Name = "SM_TIMEOUT_GRP";
			this.SM_TIMEOUT_GRP.TabStop = false;
			// 
			// SM_MAXSESSIONINACT_EDIT
			// 
			resources.ApplyResources(this.SM_MAXSESSIONINACT_EDIT, "SM_MAXSESSIONINACT_EDIT");
			this.SM_MAXSESSIONINACT_EDIT.Name = "SM_MAXSESSIONINACT_EDIT";
			this.SM_MAXSESSIONINACT_EDIT.TextChanged += new System.EventHandler(this.SM_MAXSESSIONINACT_EDIT_TextChanged);
			this.SM_MAXSESSIONINACT_EDIT.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SM_MAXSESSIONINACT_EDIT_KeyPress);
			// 
			// SM_MAXCLIENTRECONN_EDIT
			// 
			resources.ApplyResources(this.SM_MAXCLIENTRECONN_EDIT, "SM_MAXCLIENTRECONN_EDIT");
			this.SM_MAXCLIENTRECONN_EDIT.Name = "SM_MAXCLIENTRECONN_EDIT";
			this.SM_MAXCLIENTRECONN_EDIT.TextChanged += new System.EventHandler(this.SM_MAXCLIENTRECONN_EDIT_TextChanged);
			this.SM_MAXCLIENTRECONN_EDIT.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SM_MAXCLIENTRECONN_EDIT_KeyPress);
			// 
			// SM_MAXTOFIRST_EDIT
			// 
			this.SM_MAXTOFIRST_EDIT.AcceptsReturn = true;
			resources.ApplyResources(this.SM_MAXTOFIRST_EDIT, "SM_MAXTOFIRST_EDIT");
			this.SM_MAXTOFIRST_EDIT.Name = "SM_MAXTOFIRST_EDIT";
			this.SM_MAXTOFIRST_EDIT.TextChanged += new System.EventHandler(this.SM_MAXTOFIRST_EDIT_TextChanged);
			this.SM_MAXTOFIRST_EDIT.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SM_MAXTOFIRST_EDIT_KeyPress);
			// 
			// SM_MAXSESSIONINACT_LBL
			// 
			resources.ApplyResources(this.SM_MAXSESSIONINACT_LBL, "SM_MAXSESSIONINACT_LBL");
			this.SM_MAXSESSIONINACT_LBL.Name = "SM_MAXSESSIONINACT_LBL";
			// 
			// SM_MAXCLIENTRECONN_LBL
			// 
			resources.ApplyResources(this.SM_MAXCLIENTRECONN_LBL, "SM_MAXCLIENTRECONN_LBL");
			this.SM_MAXCLIENTRECONN_LBL.Name = "SM_MAXCLIENTRECONN_LBL";
			// 
			// SM_MAXTOFIRST_LBL
			// 
			resources.ApplyResources(this.SM_MAXTOFIRST_LBL, "SM_MAXTOFIRST_LBL");
			this.SM_MAXTOFIRST_LBL.Name = "SM_MAXTOFIRST_LBL";
			// 
			// SM_PIC
			// 
			resources.ApplyResources(this.SM_PIC, "SM_PIC");
			this.SM_PIC.Name = "SM_PIC";
			this.SM_PIC.TabStop = false;
			// 
			// SessionManagerControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.SM_PIC);
			this.Controls.Add(this.SM_TIMEOUT_GRP);
			this.Name = "SessionManagerControl";
			this.SM_TIMEOUT_GRP.ResumeLayout(false);
			this.SM_TIMEOUT_GRP.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.SM_PIC)).EndInit();
			this.ResumeLayout(false);
		}
	}

	/// <summary>
	/// Page that owns the SessionManagerControl and writes its values through its own WMIMethods
	/// for the same server.
	/// </summary>
	public class SessionManagerPropPage : Microsoft.ManagementConsole.PropertyPage
	{
		private SessionManagerControl	sessionManagerControl;
		private WMIMethods				m_wmimethods;
		private string					m_server;

		/// <summary>
		/// Class Constructor.
		/// </summary>
		public SessionManagerPropPage(string server)
		{
			m_server = server;
			// The title is fixed text here, not taken from the localized resources.
			Title = "Session Manager";
			m_wmimethods = new WMIMethods(m_server);

			// Sessionmanager Control
			SessionManagerControl tabControl = new SessionManagerControl(this, m_server);
			this.sessionManagerControl = tabControl;
			this.Control = tabControl;
		}

		protected override void OnInitialize()
		{
			CDbgLog.GetInstance().Log("W:\\ws\\BrinoTo_20230223_154536_CET\\BrinoTo\\SessionManagerPropPage.cpp", 44, LogLevel.Verbose, "Initialize SessionManagerPropPage", new object[0]);
			base.OnInitialize();
			// Loading runs after base initialization. Its final Dirty reset means an unchanged
			// page writes nothing on Apply.
			sessionManagerControl.SetSessionManagerData();
		}

		protected override bool OnApply()
		{
			CDbgLog.GetInstance().Log("W:\\ws\\BrinoTo_20230223_154536_CET\\BrinoTo\\SessionManagerPropPage.cpp", 54, LogLevel.Verbose, "Apply SessionManagerControlsettings", new object[0]);
			try
			{
				// Nothing is written unless a box was edited since loading.
				if (Dirty)
				{
					// The reconnect timeout is written first, for every setup. Each failed write
					// is logged and returns false at once, and values written before it stay in
					// place.
					if (!m_wmimethods.InsertIntSetupData("ReconnectTO", sessionManagerControl.GetReconnTo()).IsSuccess()) {
						CDbgLog.GetInstance().Log("W:\\ws\\BrinoTo_20230223_154536_CET\\BrinoTo\\SessionManagerPropPage.cpp", 61, LogLevel.Error, "Insert ReconnectTO failed", new object[0]);
						return false;
					}

					// Standalone setups skip the session and first-connect timeouts, matching
					// their disabled boxes.
					if (!sessionManagerControl.IsStandalone())
					{
						if (!m_wmimethods.InsertIntSetupData("SessionTO", sessionManagerControl.GetSessionTo()).IsSuccess()) {
							CDbgLog.GetInstance().Log("W:\\ws\\BrinoTo_20230223_154536_CET\\BrinoTo\\SessionManagerPropPage.cpp", 69, LogLevel.Error, "Insert SessionTO failed", new object[0]);
							return false;
						}

						if (!m_wmimethods.InsertIntSetupData("FirstConnectTO", sessionManagerControl.GetFirstConnTo()).IsSuccess()) {
							CDbgLog.GetInstance().Log("W:\\ws\\BrinoTo_20230223_154536_CET\\BrinoTo\\SessionManagerPropPage.cpp", 76, LogLevel.Error, "Insert FirstConnectTO failed", new object[0]);
							return false;
						}
					}
				}
			}
			catch (FormatException)
			{
				// Text that can't be parsed makes Apply fail with no message. Writes made before
				// the failing getter stay, and nothing after it is written.
				return false;
			}
			catch (OverflowException)
			{
				return false;
			}

			return true;
		}

		protected override bool OnOK()
		{
			// OK only runs the apply steps; base.OnOK is not called.
			return OnApply();
		}

		/// <summary>
		/// The user has clicked the Close Button.
		/// </summary>
		/// <returns></returns>
		protected override bool QueryCancel()
		{
			// Closing is always allowed. Values reach the server only through OnApply, so closing
			// without applying writes nothing.
			return(true);
		}

		protected override void OnCancel()
		{
		}

		protected override void OnDestroy()
		{
		}
	}
}

/*
 * Shows one row with a 32-pixel icon, a caption in a 250-pixel column and a localized link, keyed
 * by a GUID stored in the link's Tag. Clicking the link mounts a child node for that GUID through
 * EVTERIARegister. For non-singleton entries, the click asks for a computer via FormSelectComputer
 * and normalises the name with TranslateTargetComputer and the DNS-derived names from
 * GetEndPoints. Any name that resolves to this machine becomes the empty string. The target is
 * then probed over WMI, and the node is added only if the register does not already hold it for
 * that computer. Singleton entries are added with an empty computer name, and the link is then
 * disabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Net;
using System.IO.IsolatedStorage;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using System.Net.NetworkInformation;
using System.Management;
using System.DirectoryServices;
using DalroTo.Common.Logging;
using DalroTo.Common.Localization;

namespace DalroTo.VelmeBex
{
    /// <summary>
    /// Summary description for TPFormViewItem.
    /// </summary>
    public class TPFormViewItem : UserControl
    {
        /// <summary>
        /// Signature used by the TPEnabled setter to re-enter itself on the UI thread through
        /// Control.Invoke.
        /// </summary>
        public delegate void InvokeTPEnabled(bool value);

        /// <summary>
        /// Used to show the computer-selection form and error message boxes as console dialogs.
        /// </summary>
        public Microsoft.ManagementConsole.Advanced.Console _console;

        private global::System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private global::System.Windows.Forms.Label label1;
        private global::System.Windows.Forms.PictureBox pictureBox1;
        private global::System.Windows.Forms.LinkLabel linkLabel1;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

        public Image TPImage
        {
            get
            {
                return pictureBox1.Image;
            }
            set
            {
                pictureBox1.Image = value;
            }
        }

        public string TPText
        {
            get
            {
                return label1.Text;
            }
            set
            {
                label1.Text = value;
            }
        }

        /// <summary>
        /// The GUID lives in linkLabel1.Tag, which is why the click handler reads it from the
        /// sender's Tag rather than from this property.
        /// </summary>
        public string TPGuid
        {
            get
            {
                return (string)linkLabel1.Tag;
            }
            set
            {
                linkLabel1.Tag = value;
            }
        }

        public bool TPEnabled
        {
            get
            {
                return linkLabel1.Enabled;
            }

            set
            {
                // When called off the UI thread, Invoke blocks until the UI thread runs the
                // delegate; that delegate calls this setter again, where InvokeRequired is false
                // and the link is updated directly.
                if (InvokeRequired == true)
                {
                    this.Invoke(new InvokeTPEnabled(delegate(bool v) { TPEnabled = v; }), value);
                }
                else
                {
                    linkLabel1.Enabled = value;
                }
            }
        }

        /// <summary>
        /// True only when the register reports this row's GUID as both singleton and mounted.
        /// </summary>
        public bool IsSingletonAndAlreadyMounted
        {
            get
            {
                return 
                    EVTERIARegister.Instance.IsSingleton(TPGuid) && 
                    EVTERIARegister.Instance.IsMounted(TPGuid);
            }
        }

       public TPFormViewItem(Microsoft.ManagementConsole.Advanced.Console console)
        {
            try
            {
                DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "Entered TPFormViewItem::CTOR(Console console)");

                InitializeComponent();
                _console = console;

                DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "Leaved TPFormViewItem::CTOR(Console console)");
            }
            catch
            {
                // Disposes through the base class and rethrows, so a partly built control does not
                // linger.
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "Entered TPFormViewItem::~CTOR()");

                    if (components != null)
                    {
                        components.Dispose();
                    }

                    DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "Leaved TPFormViewItem::~CTOR()");
        
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new global::System.Windows.Forms.TableLayoutPanel();
            this.pictureBox1 = new global::System.Windows.Forms.PictureBox();
            this.label1 = new global::System.Windows.Forms.Label();
            this.linkLabel1 = new global::System.Windows.Forms.LinkLabel();
            this.tableLayoutPanel1.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize) (this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = global::System.Drawing.SystemColors.Window;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Absolute, 250F));
            this.tableLayoutPanel1.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.pictureBox1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label1, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.linkLabel1, 2, 0);
            this.tableLayoutPanel1.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new global::System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.MinimumSize = new global::System.Drawing.Size(440, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new global::System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new global::System.Drawing.Size(600, 60);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = global::System.Windows.Forms.AnchorStyles.None;
            this.pictureBox1.BackColor = global::System.Drawing.Color.Transparent;
            this.pictureBox1.Location = new global::System.Drawing.Point(8, 14);
            this.pictureBox1.Margin = new global::System.Windows.Forms.Padding(8, 3, 3, 3);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new global::System.Drawing.Size(32, 32);
            this.pictureBox1.SizeMode = global::System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            this.label1.AutoSize = true;
            this.label1.Location = new global::System.Drawing.Point(51, 23);
            this.label1.Margin = new global::System.Windows.Forms.Padding(8, 0, 3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new global::System.Drawing.Size(35, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "label1";

            this.label1.Anchor = global::System.Windows.Forms.AnchorStyles.Left;
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.LinkArea = new global::System.Windows.Forms.LinkArea(0, 10);
            this.linkLabel1.Location = new global::System.Drawing.Point(296, 22);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new global::System.Drawing.Size(0, 16);
            this.linkLabel1.TabIndex = 2;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.UseCompatibleTextRendering = true;
            this.linkLabel1.Text = LocalizedResources.GetString("LINKLABEL_TEXT");
            this.linkLabel1.LinkClicked += new global::System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            this.linkLabel1.Anchor = global::System.Windows.Forms.AnchorStyles.Left;
            // 
            // TPFormViewItem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "TPFormViewItem";
            this.Size = new System.Drawing.Size(600, 60);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Escapes the LDAP filter special characters as backslash plus two hex digits, e.g. "PC*1"
        /// becomes "PC\2a1". The backslash is replaced first so the backslashes added by later
        /// replacements are not escaped again.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            return value.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
        }

        /// <summary>
        /// Accepts "DOMAIN\HOST" or "DOMAIN/HOST" (optionally with up to two leading separators)
        /// and asks the directory for a computer object with that name. A hit with a dNSHostName
        /// replaces the input and sets fChange. An IP address leaves fChange false. Any other
        /// string sets fChange to true and is returned unchanged.
        /// </summary>
        private string TranslateTargetComputer(string connectTo, out bool fChange)
        {
            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "Entered TPFormViewItem::TranslateTargetComputer()");

            fChange = false;
            // At least one separator is required, so plain names and IP addresses fail here. For
            // "CORP\PC01", group 1 is "CORP" and group 2 is "PC01".
            Regex reDN = new Regex(@"[\\/]{0,2}([^\\/]*)[\\/]+([^\\/]*)", RegexOptions.None);
            // This pattern can match an empty prefix, so it succeeds for any string; its branch
            // below is reached by every input that is neither DOMAIN\HOST nor an IP address.
            Regex reHost = new Regex(@"([^\.]*)(([^\.]\.{0,1})*)", RegexOptions.None);
            Match mDN = reDN.Match(connectTo);
            Match mHost = reHost.Match(connectTo);
            IPAddress ip = null;

            string domainSuffix = string.Empty;

            if (mDN.Success)
            {
                string szDN = "";
                string strDomain = szDN;
                string strHost = szDN;

                if (mDN.Success)
                {
                    strDomain = mDN.Groups[1].ToString();
                    strHost = mDN.Groups[2].ToString();
                }

                try
                {
                    DirectoryEntry entry = new DirectoryEntry("LDAP://" + strDomain);
                    string filter = "(&(name=" + EscapeLdapFilterValue(strHost) + ")(objectClass=computer))";
                    using (DirectorySearcher searcher = new DirectorySearcher(entry, filter))
                    {
                        foreach (SearchResult searchRes in searcher.FindAll())
                        {
                            // Only the first search result is used; a missing dNSHostName stops
                            // the search and leaves connectTo and fChange unchanged.
                            string dnsHostName = (string)searchRes.GetDirectoryEntry().Properties["dNSHostName"].Value;
                            if (dnsHostName == null)
                                break;
                            connectTo = dnsHostName;
                            fChange = true;
                            DbgLog.GetInstance().Log(DbgLog.LogLevel.Info, "Translated host name to '{0}': ", connectTo);

                            break;
                        }
                    }
                }
                catch (COMException comEx)
                {
                    DbgLog.GetInstance().Log(DbgLog.LogLevel.Error, "Unable to retreive address for domain user machine '{0}': ", connectTo, comEx.ToString());
                    // On a directory error, the input is rebuilt from the two captured parts with
                    // a backslash, and fChange stays false.
                    return strDomain + "\\" + strHost;
                }
            }
            else if (IPAddress.TryParse(connectTo, out ip))
            {
                fChange = false;
            }
            else if (mHost.Success)
            {
                DbgLog.GetInstance().Log(DbgLog.LogLevel.Info, "The connection string is already in FQDN format: {0}", connectTo);
                fChange = true;
            }
            

            return connectTo;
        }

        /// <summary>
        /// Treats the host as reachable when a WMI scope on its root\default namespace can be built
        /// and StdRegProv instances requested without throwing. An empty host is probed as
        /// "localhost", matching the handler's use of the empty string for this machine.
        /// </summary>
        private bool IsOnlineAndAccessible(string host)
        {
            DbgLog.GetInstance().Log(DbgLog.LogLevel.Info, "IsOnlineAndAccessible");

            if (string.IsNullOrEmpty(host))
                host = "localhost";

            try
            {
                ManagementScope scope = new ManagementScope(@"\\" + host + @"\root\default");
                ManagementPath path = new ManagementPath("StdRegProv");
                ManagementClass objReg = new ManagementClass(scope, path, null);
                ManagementObjectCollection regClassInstances = objReg.GetInstances();
                return true;
            }
            catch (Exception ex)
            {
                // Every exception, from name resolution to access denial, is logged and reported
                // only as false.
                DbgLog.GetInstance().Log(DbgLog.LogLevel.Error, "Connection test: Could not connect to host '{0}'. Error occured: {1}", host, ex.ToString());
            }

            return false;
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "Entered TPFormViewItem::linkLabel1_LinkClicked()");

            // The GUID stored by TPGuid selects the register entry to mount.
            string guid = (string)(sender as LinkLabel).Tag;

            bool bIsSingleton = EVTERIARegister.Instance.IsSingleton(guid);
            bool bIsMounted = EVTERIARegister.Instance.IsMounted(guid);

            string computer = string.Empty;

            // Allow only one server node
            if (!bIsSingleton)
            {
                // Non-singleton entries may be mounted once per computer, so a target is requested
                // every time.
                FormSelectComputer form = new FormSelectComputer();
                if (_console.ShowDialog(form) == DialogResult.OK)
                {
                    bool fChange = false;
                    // Uppercased so it compares against the uppercase names GetEndPoints produces;
                    // List.Contains is case-sensitive.
                    computer = form.SelectedComputer.ToUpper();
                    computer = TranslateTargetComputer(computer, out fChange);

                    string localhost = SystemInformation.ComputerName;
                    List<string> endPoints = GetEndPoints(ref localhost);
                    endPoints.Add("LOCALHOST");
                    endPoints.Add("127.0.0.1");
                    endPoints.Add(string.Empty);

                    if (endPoints.Contains(computer))
                    {
                        // Empty means the local machine for IsOnlineAndAccessible and the register
                        // calls below.
                        computer = string.Empty;
                    }
                    else
                    {
                        endPoints.Clear();
                        // For a remote target the list becomes that host's names, short uppercase
                        // name first when the DNS name has a domain.
                        endPoints = GetEndPoints(ref computer);
                    }

                    // When the name was not already translated, the first resolved name replaces
                    // it. For example, with "ws1.corp.local" from DNS, this yields "WS1", the
                    // short form.
                    if (endPoints.Count > 0 && !fChange)
                        computer = endPoints[0];


                    // Catches local names that survived the lookups, e.g. the first local endpoint
                    // chosen above, or a FQDN such as "WS1.CORP.LOCAL" when the machine name is
                    // "WS1".
                    if (string.Equals(computer, SystemInformation.ComputerName, StringComparison.OrdinalIgnoreCase) || computer.StartsWith(SystemInformation.ComputerName + ".", StringComparison.OrdinalIgnoreCase))
                        computer = string.Empty;

                    if (!IsOnlineAndAccessible(computer))
                    {
                        var mbp = new MessageBoxParameters();
                        mbp.Caption = form.Text;
                        mbp.Icon = MessageBoxIcon.Hand;
                        mbp.Buttons = MessageBoxButtons.OK;
                        // The computer name is appended directly after the localized text.
                        mbp.Text = LocalizedResources.GetString("MSGBOX_ERR_COMPUTERNOTFOUND") + computer;
                        _console.ShowDialog(mbp);
                        return;
                    }

                    // Skips the add when the register already holds this GUID for this computer,
                    // so repeated clicks do not create duplicates.
                    if (!EVTERIARegister.Instance.Contains(guid, computer))
                    {
                        if (!(EVTERIARegister.Instance.AddChildNode(guid, computer)))
                        {
                            MessageBoxParameters mbp = new MessageBoxParameters();
                            mbp.Caption = form.Text;
                            mbp.Icon = MessageBoxIcon.Hand;
                            mbp.Buttons = MessageBoxButtons.OK;
                            mbp.Text = LocalizedResources.GetString("MSGBOX_TEXT_COULD_NOT_MOUNT");
                            _console.ShowDialog(mbp);
                        }
                    }
                }
            }
            else if (!bIsMounted)
            {
                // A singleton is mounted with an empty computer name, and its link is disabled
                // only if the add succeeded; an already-mounted singleton does nothing.
                if (EVTERIARegister.Instance.AddChildNode(guid, computer))
                    (sender as LinkLabel).Enabled = false;
            }

            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "Leaved TPFormViewItem::linkLabel1_LinkClicked()");
        }

        /// <summary>
        /// Returns null instead of throwing when DNS cannot resolve the name or the argument is
        /// rejected; both cases are only logged.
        /// </summary>
        private IPHostEntry GetHostEntry(string hostOrIPAddress)
        {
            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "Entered TPFormViewItem::GetHostEntry()");

            IPHostEntry hostEntry = null;

            // a) Try to resolve via DNS server entry DNS entry
            try
            {
                hostEntry = Dns.GetHostEntry(hostOrIPAddress);
            }
            catch (SocketException socketEx)
            {
                string log = "DNS server does not respond or the name is not an official host name or alias, or it cannot be found in the database(s) being queried. Thrown ex: " + socketEx;

                DbgLog.GetInstance().Log(DbgLog.LogLevel.Info, log);
            }
            catch (ArgumentException argEx)
            {
                string log = "DNS request parameter should not be IPv4Any or IPv6Any. Thrown ex: " + argEx;

                DbgLog.GetInstance().Log(DbgLog.LogLevel.Warning, log);
            }

            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "Returning TPFormViewItem::GetHostEntry()");

            return hostEntry;
        }

        private List<string> GetEndPoints(ref string hostOrIPAddress)
        {
            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "Returning TPFormViewItem::GetEndPoints()");

            List<string> hosts = new List<string>();
            IPHostEntry hEntry;

            try
            {
                // A null entry from a failed lookup makes the HostName access throw, which the
                // catch below turns into an empty list.
                hEntry = GetHostEntry(hostOrIPAddress);

                // Add possible common names
                if (!this.IsValidIP(hEntry.HostName))
                {
                    if (hEntry.HostName.Contains(".")) // hostname in format NAME.DOMAIN which is not IP
                    {
                        // Always add name without domain!
                        string hostFirstName = hEntry.HostName.ToUpper();
                        hostFirstName = hostFirstName.Substring(0, hostFirstName.IndexOf('.'));
                        hosts.Add(hostFirstName);
                    }

                    hosts.Add(hEntry.HostName.ToUpper());
                }
                else
                {
                    hosts.Add(hEntry.HostName);
                }

                string[] aliases = hEntry.Aliases;

                for (int i = 0; i < aliases.Length; ++i)
                {
                    string hostAlias = aliases[i];
                    hosts.Add(hostAlias.ToString());
                }

                IPAddress[] ipAddressList = hEntry.AddressList;
                for (int i = 0; i < ipAddressList.Length; ++i)
                {
                    IPAddress hostAlias = ipAddressList[i];
                    hosts.Add(hostAlias.ToString());
                }
            }
            catch (Exception ex)
            {
                // All failures end here, so callers always receive a list, possibly empty, never
                // an exception.
                DbgLog.GetInstance().Log(DbgLog.LogLevel.Error, "Could not resolve '{0}' by DNS. Thrown framework exception: {1}", hostOrIPAddress, ex);
            }

            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "Returning TPFormViewItem::GetEndPoints()");

            return hosts; // return host names
        }

        public bool IsValidIP(string addr)
        {
            //create our match pattern
            string pattern = @"\b(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\b";

            Regex reIP = new Regex(pattern); //set the pattern to be evaluated by the Regex

            if (addr == "") //make sure that a value is actually passed in
                return false;

            return reIP.IsMatch(addr, 0); //go check it out...
        } //end function IsValidIP

    }
}

/*
 * Lets the user edit the names and network-share settings of two printers, a native one and a TPOG
 * one, and applies the changes on a background worker. The constructor fills the controls from the
 * two Printer objects. Apply and OK hand a delegate to ApplySettingsToDataSourceImpl to bgWorker,
 * whose DoWork locks the form, runs it against the stored printers and unlocks the group boxes.
 * ApplySettingsToDataSourceImpl pushes the edited values through a TPOGPrinterWMI and then reads
 * them back on the UI thread to find failures. RunWorkerCompleted sets the form's DialogResult
 * only when OK was pressed and the apply did not report failure, while the text handlers strip
 * disallowed characters as the user types.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

using DalroTo.Common.Localization;
using DalroTo.Common;
using DalroTo.VelmeBex.Printing;

namespace DalroTo.VelmeBex.WELROTRO.Gui
{
    public partial class PrinterConfig : Form
    {
        /// <summary>
        /// Either printer may be null. When it is, ApplySettingsToForm disables that printer's
        /// share-name controls, and ApplySettingsToDataSourceImpl changes nothing and returns
        /// false.
        /// </summary>
        private Printer nativePrinter = null;
        private Printer tpogPrinter = null;
        /// <summary>
        /// Passed unchanged to TPOGPrinterWMI when the settings are applied.
        /// </summary>
        private bool isCluster = false;
        /// <summary>
        /// Pending result for the form. btnOk_Click sets it to OK, and RunWorkerCompleted resets it
        /// to None when the apply throws or returns false. It stays None for Apply, so the form
        /// stays open.
        /// </summary>
        private DialogResult dialogResult = System.Windows.Forms.DialogResult.None;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrinterConfig"/> class.
        /// </summary>
        /// <param name="nativePrinter">The native printer.</param>
        /// <param name="tpogPrinter">The TPOG printer.</param>
        /// <param name="isCluster">if set to <c>true</c> this instance is part of a virtual cluster.</param>
        public PrinterConfig(Printer nativePrinter, Printer tpogPrinter, bool isCluster)
        {
            this.nativePrinter = nativePrinter;
            this.tpogPrinter = tpogPrinter;
            this.isCluster= isCluster;

            // The controls and their event handlers are created here, so this must run before
            // ApplySettingsToForm fills them.
            InitializeComponent();
            ApplySettingsToForm(nativePrinter, tpogPrinter);
        }

        /// <summary>
        /// Applies the settings from the data source to the form values.
        /// </summary>
        /// <param name="native">The native printer.</param>
        /// <param name="virt">The virt (TPOGPrinter).</param>
        private void ApplySettingsToForm(Printer native, Printer virt)
        {
            // Setting Text and Checked here raises the TextChanged and CheckedChanged handlers
            // wired in InitializeComponent. Those handlers strip characters, may fill a blank
            // share name and enable Apply.
            if (native != null)
            {
                txtNativeName.Text = native.Name;
                txtNativeShareName.Text = native.ShareName;
                cbNativeShare.Checked = native.IsShared;
            }
            else
            {
                lNativeShareName.Enabled = false;
                txtNativeShareName.Enabled = false;
            }

            if (virt != null)
            {
                txtTPOGName.Text = virt.Name;
                txtTPOGShareName.Text = virt.ShareName;
                cbTPOGShare.Checked = virt.IsShared;
            }
            else
            {
                lTPOGShareName.Enabled = false;
                txtTPOGShareName.Enabled = false;
            }
            // Turned off last because the handlers raised above have just turned it on. Apply is
            // then enabled only by a real edit.
            btnApply.Enabled = false;
        }

        // Apply the values from the form to the TPOGPrinter object
        private delegate bool ApplySettingsToDataSource(Printer native, Printer virt);

        /// <summary>
        /// Runs on the worker thread through DoWork, which passes the nativePrinter and tpogPrinter
        /// fields as native and virt. Returns true only if both printers exist and every read-back
        /// check in the invoked block passes.
        /// </summary>
        private bool ApplySettingsToDataSourceImpl(Printer native, Printer virt)
        {
            bool bInternalRet = false;
            string winErrMsg = "";

            if (native != null && virt != null)
            {
                native.ResetLastError();
                virt.ResetLastError();

                // A checked share with a blank name is filled from the printer's share name, or
                // else its name, before any comparison. This way sharing is never requested with
                // an empty share name.
                if (cbNativeShare.Checked && string.IsNullOrEmpty(txtNativeShareName.Text.Trim()))
                    ForceValidShareName(nativePrinter, txtNativeShareName);

                if (cbTPOGShare.Checked && string.IsNullOrEmpty(txtTPOGShareName.Text.Trim()))
                    ForceValidShareName(tpogPrinter, txtTPOGShareName);

                // Each property set below is a change request. The checks that follow read the
                // same properties back to see whether the change took effect.
                TPOGPrinter tpog = new TPOGPrinterWMI(virt, native, isCluster);

                // apply only the changed values
                if (native.IsShared != cbNativeShare.Checked)
                    tpog.NativeNetworkSharing = cbNativeShare.Checked;

                if (virt.IsShared != cbTPOGShare.Checked)
                    tpog.VirtualNetworkSharing = cbTPOGShare.Checked;

                // Name and share name are sent together when either one differs. For example,
                // renaming "A" to "B" with an unchanged share name still resends the share name.
                if (txtNativeName.Text != native.Name || txtNativeShareName.Text != native.ShareName)
                {
                    tpog.NativeName = txtNativeName.Text;
                    tpog.NativeShareName = txtNativeShareName.Text;
                }

                if (txtTPOGName.Text != virt.Name || txtTPOGShareName.Text != virt.ShareName)
                {
                    tpog.VirtualName = txtTPOGName.Text;
                    tpog.VirtualShareName = txtTPOGShareName.Text;
                }
                
                winErrMsg = "";
          
                // OS details are appended only when the code is positive and the text is
                // non-empty. For example, code 5 with text "X" gives "\nX (5)", which is added to
                // every message shown below.
                if (tpog.LastError != null && tpog.LastError.OsErrorCode > 0 && !string.IsNullOrEmpty(tpog.LastError.OsErrorText))
                {
                    winErrMsg = "\n" + tpog.LastError.OsErrorText.Trim() + " (" + Convert.ToString(tpog.LastError.OsErrorCode) + ")";
                }

                // Assumes success; any failing check in the invoked block clears it.
                // Control.Invoke is synchronous, so those writes finish before the return.
                bInternalRet = true;

                    // Marshals to the UI thread, blocking the worker until it finishes, because
                    // message boxes, Focus and SelectAll need the thread that owns the controls.
                    // Each check shows its own message, so up to four can appear in one run.
                    txtTPOGName.Invoke
                    (
                        (MethodInvoker)delegate
                        {
                            // A name counts as failed when the value TPOGPrinterWMI reports
                            // differs from the text box. The box is then focused and selected for
                            // correction.
                            if (txtNativeName.Text != tpog.NativeName)
                            {
                                MsgBox.Show
                                    (
                                        IntPtr.Zero,
                                        string.Format(LocalizedResources.GetString("MSG_ERROR_NAMING"), txtNativeName.Text) + winErrMsg, LocalizedResources.GetString("MSG_CAPTION"),
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Exclamation
                                    );

                                txtNativeName.Focus();
                                txtNativeName.SelectAll();

                                bInternalRet = false;
                            }

                            if (txtTPOGName.Text != tpog.VirtualName)
                            {
                                MsgBox.Show
                                    (
                                        IntPtr.Zero,
                                        string.Format(LocalizedResources.GetString("MSG_ERROR_NAMING"), txtTPOGName.Text) + winErrMsg, LocalizedResources.GetString("MSG_CAPTION"),
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Exclamation
                                    );

                                txtTPOGName.Focus();
                                txtTPOGName.SelectAll();

                                bInternalRet = false;
                            }


                            // Sharing is checked only when the box is ticked, so a request to stop
                            // sharing is never read back.
                            if (cbNativeShare.Checked)
                            {
                                if (tpog.NativeNetworkSharing != cbNativeShare.Checked || tpog.NativeShareName != txtNativeShareName.Text)
                                {
                                    MsgBox.Show
                                        (
                                            IntPtr.Zero,
                                            string.Format(LocalizedResources.GetString("MSG_ERROR_NETWORKSHARE"), nativePrinter.Name) + winErrMsg, LocalizedResources.GetString("MSG_CAPTION"),
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Exclamation
                                        );

                                    bInternalRet = false;
                                }
                            }

                            if (cbTPOGShare.Checked)
                            {
                                if (tpog.VirtualNetworkSharing != cbTPOGShare.Checked || tpog.VirtualShareName != txtTPOGShareName.Text)
                                {
                                    MsgBox.Show
                                        (
                                            IntPtr.Zero,
                                            string.Format(LocalizedResources.GetString("MSG_ERROR_NETWORKSHARE"), tpogPrinter.Name) + winErrMsg, LocalizedResources.GetString("MSG_CAPTION"),
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Exclamation
                                        );

                                    bInternalRet = false;
                                }
                            }
                        }
                    );

            }

            return bInternalRet;
        }

        #region event handler
        /// <summary>
        /// Handles the CheckedChanged event of the cbNativeShare control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void cbNativeShare_CheckedChanged(object sender, EventArgs e)
        {
            // Runs on either toggle direction. A blank share name is filled whenever the printer
            // exists, even when sharing is being turned off.
            if (nativePrinter != null && txtNativeShareName.Text.Trim() == string.Empty)
                 ForceValidShareName(nativePrinter, txtNativeShareName);
         
            // The share-name label and box follow the checkbox, so they stay disabled while
            // sharing is off.
            lNativeShareName.Enabled = (sender as CheckBox).Checked;
            txtNativeShareName.Enabled = (sender as CheckBox).Checked;
            btnApply.Enabled = true;
        }

        /// <summary>
        /// Handles the CheckedChanged event of the cbTPOGShare control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void cbTPOGShare_CheckedChanged(object sender, EventArgs e)
        {
            if (tpogPrinter != null && txtTPOGShareName.Text.Trim() == string.Empty)
                ForceValidShareName(tpogPrinter, txtTPOGShareName);
           
            lTPOGShareName.Enabled = (sender as CheckBox).Checked;
            txtTPOGShareName.Enabled = (sender as CheckBox).Checked;
            btnApply.Enabled = true;
        }

        /// <summary>
        /// Uses the printer's share name if it has one, otherwise its name, cut to the first 80
        /// characters; for example, a 100-character name keeps characters 0 to 79. It is called
        /// from the UI handlers and from the worker thread, hence Invoke. Setting Text raises the
        /// share box's TextChanged, which strips characters.
        /// </summary>
        private void ForceValidShareName(Printer p, TextBox targetControl)
        {
            targetControl.Invoke
            (
                (MethodInvoker)delegate
                {
                    string txtSharedName = "";

                    if (!string.IsNullOrEmpty(p.ShareName))
                        txtSharedName = p.ShareName;
                    else
                        txtSharedName = p.Name;

                    if (!string.IsNullOrEmpty(txtSharedName) && txtSharedName.Length > 80)
                        txtSharedName = txtSharedName.Substring(0, 80);

                    targetControl.Text = txtSharedName;
                }
            );
        }


        /// <summary>
        /// Handles the Click event of the btnApply control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void btnApply_Click(object sender, EventArgs e)
        {
            // The delegate is the worker argument that DoWork checks for. While it runs, DoWork
            // disables all three buttons and both group boxes.
            bgWorker.RunWorkerAsync(new ApplySettingsToDataSource(ApplySettingsToDataSourceImpl));
        }

        /// <summary>
        /// Handles the Click event of the btnOk control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void btnOk_Click(object sender, EventArgs e)
        {
            // Setting this after starting the worker is still in time. RunWorkerCompleted is
            // raised on the UI thread and cannot run until this click handler returns.
            bgWorker.RunWorkerAsync(new ApplySettingsToDataSource(ApplySettingsToDataSourceImpl));
            dialogResult = System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>
        /// Handles the Load event of the PrinterConfig control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void PrinterConfig_Load(object sender, EventArgs e)
        {
            // Appends the TPOG printer's name to the window caption.
            if (tpogPrinter != null)
                Text += " - " + tpogPrinter.Name;
        }

        /// <summary>
        /// Handles the TextChanged event of the txtTPOGShareName control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void txtTPOGShareName_TextChanged(object sender, EventArgs e)
        {
            // enable the Apply Button
            btnApply.Enabled = true;

            // Wired to both share-name boxes. For example, "a:b?" becomes "ab" with the caret at
            // the end. Setting Text raises this handler again, but the second pass finds nothing
            // to remove and stops.
            if (sender is TextBox)
            {
                char[] removeChars = {
									     '\\',
									     ',',
									     '[', ']',
									     '"',
									     '=','?','+',
									     '*',':',';',
									     '<','>','|',
									     
									 };

                string newText = (sender as TextBox).Text;

                if (!string.IsNullOrEmpty(newText) && newText.IndexOfAny(removeChars) >= 0)
                {
                    foreach (char c in removeChars)
                        newText = newText.Replace(c.ToString(), "");

                    (sender as TextBox).Text = newText;
                    (sender as TextBox).Select(newText.Length, 0);
                }
            }
        }

        /// <summary>
        /// Handles the TextChanged event of the txtNativeName control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void txtNativeName_TextChanged(object sender, EventArgs e)
        {
            // enable the Apply Button
            btnApply.Enabled = true;

            // Wired to both printer-name boxes, and it strips a shorter set than the share-name
            // handler. For example, "P,1!" becomes "P1".
            if (sender is TextBox)
            {
                char[] removeChars = {
									     ',',
									     '\\',
									     '!',
									 };

                string newText = (sender as TextBox).Text;

                if (!string.IsNullOrEmpty(newText) && newText.IndexOfAny(removeChars) >= 0)
                {
                    foreach (char c in removeChars)
                        newText = newText.Replace(c.ToString(), "");

                    (sender as TextBox).Text = newText;
                    (sender as TextBox).Select(newText.Length, 0);
                }
            }
        }
        #endregion
        
        /// <summary>
        /// Called from DoWork on the worker thread, so the changes are marshalled through a
        /// control's Invoke.
        /// </summary>
        private void DisableControls()
        {
            txtNativeName.Invoke
            (
                (MethodInvoker)delegate
                {
                    btnApply.Enabled = false;
                    btnOk.Enabled = false;
                    btnCancel.Enabled = false;
                    gbNative.Enabled = false;
                    gbTPOG.Enabled = false;
                    this.Cursor = Cursors.WaitCursor;
                }
            );
        }

        /// <summary>
        /// Restores only the group boxes and cursor. OK and Cancel are re-enabled in
        /// RunWorkerCompleted, and Apply only by the change handlers.
        /// </summary>
        private void EnableControls()
        {
            txtNativeName.Invoke
            (
                (MethodInvoker)delegate
                {
                    gbNative.Enabled = true;
                    gbTPOG.Enabled = true;
                    this.Cursor = Cursors.Default;
                }
            );
        }

        /// <summary>
        /// If ApplySettingsToDataSourceImpl throws, EnableControls here is skipped.
        /// RunWorkerCompleted then sees e.Error and calls it instead. If the argument is not the
        /// delegate, Result stays null and completion treats it as not failed.
        /// </summary>
        private void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            DisableControls();

            if (e.Argument is ApplySettingsToDataSource)
            {
                e.Result = (e.Argument as ApplySettingsToDataSource).Invoke(nativePrinter, tpogPrinter);
            }

            EnableControls();
        }

        /// <summary>
        /// Runs on the UI thread after DoWork, whether it succeeded or threw.
        /// </summary>
        private void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            btnOk.Enabled = true;
            btnCancel.Enabled = true;

            if (e.Error != null)
            {
                EnableControls();
                dialogResult = System.Windows.Forms.DialogResult.None;
            }
            else if (e.Result is bool && (bool)e.Result == false)
                dialogResult = System.Windows.Forms.DialogResult.None;

            // Setting the form's DialogResult closes a modal form. For example, if OK is pressed
            // and the apply returns false, dialogResult is None and the form stays open for
            // correction.
            if (dialogResult != System.Windows.Forms.DialogResult.None)
                DialogResult = dialogResult;
        }
    }
}

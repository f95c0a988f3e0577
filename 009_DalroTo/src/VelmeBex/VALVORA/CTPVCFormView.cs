/*
 * An MMC form view that adds three actions to its scope node's actions pane and runs them: editing
 * settings through the node's property sheet, restarting the "TPVCGateway" service on the node's
 * server, and pushing the control's TCP port and IP list to computers picked from Active
 * Directory. For sending, the picker runs first, then a BackgroundWorker expands groups into
 * computer names and calls WMIMethods for each one, while a modal progress dialog waits until the
 * completion handler sets its DialogResult. Names that fail collect in m_failedServer, and
 * SendConfig reads it after the dialog closes to pick its message.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.DirectoryServices;
using System.Collections.Generic;
using System.ServiceProcess;
using System.ComponentModel;

using Microsoft.ManagementConsole;

using DalroTo.Common;
using DalroTo.Common.UIComponents;
using DalroTo.Common.UIComponents.ObjectPicker;


namespace DalroTo.VelmeBex.VALVORA
{
	public class CTPVCFormView : FormView
	{
		/// <summary>
		/// These values are also the image indices of the pane items, and OnAction switches on
		/// ImageIndex to tell which action was chosen.
		/// </summary>
		private enum ActionImageID
		{
			EDIT_SETTINGS = 1,
			RESTART_SERVICE = 2,
			SEND_CONFIG = 3
		}

		public CTPVCFormView() : base()
		{
			m_hasFailed = false;
			m_wasCanceled = false;
		}

		public string GetServerName()
		{
			return ((CTPVCNode)ScopeNode).GetServerName();
		}

		public void SendConfig()
		{
			// The message shown after the dialog closes depends on this string holding only this
			// run's failures.
			m_failedServer = "";
				
			DalroTo.Common.UIComponents.ObjectPicker.ComputerPicker picker = 
				new DalroTo.Common.UIComponents.ObjectPicker.ComputerPicker(false);

			Process procCurrent = Process.GetCurrentProcess();
			try
			{
				IntPtr hwndMain = procCurrent.MainWindowHandle;
				IntPtr hwndParent = hwndMain;

				// A null result skips the whole send, and no message is shown.
				ObjectPicker.ADItem[] items = picker.ShowComputerPickerAD(hwndMain);
				if (items != null)
				{
					
					//prepare progress  form
					InitBackroundWorker();
					// The worker and the dialog are rebuilt on every send, so each run gets fresh
					// handlers and a new form.
					InitProgressForm();

					//show progress form
					m_brWorker.RunWorkerAsync(items);

                    // This call blocks until the worker's completion handler sets the dialog's
                    // DialogResult, so m_failedServer is fully written before it is read below.
                    ScopeNode.SnapIn.Console.ShowDialog(m_Progress);

					if (!String.IsNullOrEmpty(m_failedServer))
					{
                        MessageBox.Show(Localization.GetInstance().GetResourceString("FAIL_SEND_CONF") + "\n\n" + m_failedServer,
					                Localization.GetInstance().GetResourceString("MESSAGEBOX_Header"),
					                MessageBoxButtons.OK, 
					                MessageBoxIcon.Error);
						object[] args = new object[]{};
						CDbgLog.GetInstance().Log("TPVCFormView.cpp", 207, LogLevel.Error, 
						                          Localization.GetInstance().GetResourceString("FAIL_SEND_CONF") + "\n\n" + m_failedServer, args);
					}
					else
					{
                        MessageBox.Show(Localization.GetInstance().GetResourceString("SEND_SUCCESS"),
					                Localization.GetInstance().GetResourceString("MESSAGEBOX_Header"),
					                MessageBoxButtons.OK, 
					                MessageBoxIcon.Information);
						
					}
				}
			}
			catch (System.Exception ex)
			{
				// An exception from the picker, the worker start or the dialog is only logged, and
				// no message box is shown.
				object[] args = new object[]{};
				CDbgLog.GetInstance().Log("TPVCFormView.cpp", 217, LogLevel.Error, "Fail to open ComputerPicker: " + ex.Message, args);
			}
		}

		public void RestartService()
		{
			// This starts as an unbound controller so the final Close has an object even if the
			// lookup throws, and it is replaced by the matching service.
			ServiceController sc = new ServiceController();

			try
			{
				ServiceController[] services = ServiceController.GetServices(GetServerName());
	
				bool bServiceFound = false;
				foreach(ServiceController service in services)
				{
					// The name is matched case-insensitively, and the first match wins.
					if (String.Compare(service.ServiceName, "TPVCGateway", true) == 0)
					{
						sc = service;
						bServiceFound = true;
						break;
					}
				}
				if(bServiceFound == false)
				{
                    MessageBox.Show(Localization.GetInstance().GetResourceString("FAIL_FOUND_SERVICE"), Localization.GetInstance().GetResourceString("MESSAGEBOX_Header"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					object[] empty = {};
                    CDbgLog.GetInstance().Log("TPVCFormView.cpp", 155, LogLevel.Error, Localization.GetInstance().GetResourceString("FAIL_FOUND_SERVICE"), empty);
					return;
				}

				// Each of the stop and start waits gets 15000 ms. WaitForStatus throws when that
				// time runs out, and the exception is handled in the catch below.
				TimeSpan timeout = TimeSpan.FromMilliseconds(15000);
				if (sc.Status != ServiceControllerStatus.Stopped)
				{
					sc.Stop();
					sc.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
					sc.Close();
				}
				System.Threading.Thread.Sleep(1000);
				// A service that was already stopped goes straight to this start.
				if (sc.Status != ServiceControllerStatus.Running) 
				{
					TimeSpan timeoutTest = TimeSpan.FromMilliseconds(15000);
					sc.Start();
					sc.WaitForStatus(ServiceControllerStatus.Running, timeoutTest);
					sc.Refresh();
				} 
			}
			catch (Exception exc)
			{
				MessageBox.Show(Localization.GetInstance().GetResourceString("FAIL_RESTART_SERVICE")  + "\"" + exc.Message + "\"", Localization.GetInstance().GetResourceString("MESSAGEBOX_Header"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				object[] empty = {};
                CDbgLog.GetInstance().Log("TPVCFormView.cpp", 180, LogLevel.Error, Localization.GetInstance().GetResourceString("FAIL_RESTART_SERVICE") + "\"" + exc.Message + "\"", empty);
				System.Threading.Thread.Sleep(1000);
			}
			// This runs on the success and error paths, but the early return for a missing service
			// skips it.
			sc.Close();
		}

		protected override void OnInitialize(AsyncStatus status)
		{
			object[] args = new object[]{};
			CDbgLog.GetInstance().Log("TPVCFormView.cpp", 52, LogLevel.Info, "Initialize FormView", args);
			base.OnInitialize(status);

			// The control is cached here because OnAction and the worker read the port, the IP
			// list and the selection from it.
			m_TPVCControl = (CTPVCControl)Control;
			((CTPVCControl)m_TPVCControl).SelectedComputer =
				((CTPVCNode)ScopeNode).GetServerName();

			// Add taskpad items
            ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action(Localization.GetInstance().GetResourceString("EDIT_SETTINGS"), 
			                                                            Localization.GetInstance().GetResourceString("EDIT_SETTINGS_DESC"), (int)ActionImageID.EDIT_SETTINGS));
            ActionsPaneItems.Add(new ActionSeparator());
            ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action(Localization.GetInstance().GetResourceString("SEND_CONF"), 
                                                                        Localization.GetInstance().GetResourceString("SEND_CONF_DESC"), (int)ActionImageID.SEND_CONFIG));
            ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action(Localization.GetInstance().GetResourceString("RESTART_SERVICE"), 
                                                                        Localization.GetInstance().GetResourceString("RESTART_SERVICE_DESC"), (int)ActionImageID.RESTART_SERVICE));
		}

		protected override void OnAction(Microsoft.ManagementConsole.Action action,
		                                 AsyncStatus status)
		{
			// An index that is not in ActionImageID falls through the switch and does nothing.
			switch (((ActionsPaneExtendedItem)action).ImageIndex)
			{
				case (int)ActionImageID.EDIT_SETTINGS:
					// Editing happens only when ListViewTag is true. The node receives the
					// selected item and the current port and IP list before the sheet opens.
					if(((CTPVCControl)m_TPVCControl).ListViewTag == true)
					{
						((CTPVCNode)ScopeNode).SetSelectedItem(((CTPVCControl)m_TPVCControl).GetSelectedItem());
						((CTPVCNode)ScopeNode).SetSettingsData(((CTPVCControl)m_TPVCControl).GetTCPPort(), ((CTPVCControl)m_TPVCControl).GetIPList());
                        ((CTPVCNode)ScopeNode).ShowPropertySheet(Localization.GetInstance().GetResourceString("PROPPAGE_DLGNAME"));
					}
					break;
				case (int)ActionImageID.RESTART_SERVICE:
					// The restart runs synchronously and can block for about 31 s (15000 ms stop +
					// 1000 ms pause + 15000 ms start).
					Cursor.Current = Cursors.WaitCursor;
					RestartService();
					Cursor.Current = Cursors.Default;
					break;
				case (int)ActionImageID.SEND_CONFIG:
					SendConfig();
					break;
			}
		}

		protected override void OnShow()
		{
			// This adds Refresh to the verbs already enabled and leaves the others unchanged.
			ScopeNode.EnabledStandardVerbs |= StandardVerbs.Refresh;
		}

		protected override void OnHide()
		{
		}

		protected override void OnShutdown(SyncStatus syncStatus)
		{
			((CTPVCControl)Control).RemoveEventHandler();
		}
		
		protected void InitBackroundWorker()
		{
			m_brWorker = null;
			m_brWorker = new BackgroundWorker();
			m_brWorker.DoWork += 
				new DoWorkEventHandler(OnBackgroundWorker_DoWork);
			m_brWorker.RunWorkerCompleted += 
				new RunWorkerCompletedEventHandler(OnBackgroundWorker_RunWorkerCompleted);
			m_brWorker.ProgressChanged +=
				new ProgressChangedEventHandler(OnBackgroundWorker_ProgressChanged);
			m_brWorker.WorkerReportsProgress = true;
			// The cancel button depends on this, because CancelAsync throws when cancellation
			// support is off.
			m_brWorker.WorkerSupportsCancellation = true;
			// Both flags are reset for each run, and the completion handler sets at most one of
			// them.
			m_wasCanceled = false;
			m_hasFailed = false;
		}

		protected void InitProgressForm()
		{
			m_Progress = null;
			m_Progress = new FormProgress();
            m_Progress.Text = Localization.GetInstance().GetResourceString("MESSAGE_PROGRESS");
            m_Progress.MessageText = Localization.GetInstance().GetResourceString("MESSAGE_PROGRESS");
			m_Progress.TitleText = Localization.GetInstance().GetResourceString("TITLE_PROGRESS");
			m_Progress.ProgressBarStyle = ProgressBarStyle.Marquee;
			m_Progress.CancelButtonPressedEvent += 
				new EventHandler(OnFormProgress_CancelButtonPressedEvent);
		}

		/// <summary>
		/// Resolves an AD path. A computer adds its short name to ChildrenList, a group resolves
		/// each "member" DN by prefixing strAdRoot and recurses, and other classes are ignored.
		/// Nothing is done once cancellation is pending.
		/// </summary>
		private void AddChildren(string strAdRoot, string strEntryPath, List<string> ChildrenList)
		{
			if(m_brWorker.CancellationPending == false)
			{
				DirectoryEntry rootEntry = new DirectoryEntry(strEntryPath);

				if(rootEntry != null)
				{
					string schema = rootEntry.SchemaClassName.ToLower();
					
					if(schema.CompareTo("computer") == 0)
					{
						ObjectPicker.ADItem item = new ObjectPicker.ADItem();
		                
						// For example, "CN=SRV01" has '=' at index 2, so Substring(3) gives
						// "SRV01". A name of three or fewer characters is kept whole.
						if(rootEntry.Name.Length > 3)
						{
							if(rootEntry.Name[2] == '=')
							{
								item.Name = rootEntry.Name.Substring(3);
							}
							else
							{
								item.Name = rootEntry.Name;
							}
						} 
						else
						{
							item.Name = rootEntry.Name;
						}

						item.ClassName = rootEntry.SchemaClassName;
						item.Path = rootEntry.Path;

                        ChildrenList.Add(item.Name);
					}
					else if(schema.CompareTo("group") == 0 && !m_visitedGroups.Contains(strEntryPath))
					{
						// The group is marked before its members are walked, so a group that
						// contains itself, directly or through nesting, is expanded only once per
						// run.
						m_visitedGroups.Add(strEntryPath);
						System.Collections.IEnumerator members =
							rootEntry.Properties["member"].GetEnumerator();

						// The do/while runs only after a first successful MoveNext, so an empty
						// member list adds nothing. The loop also stops when cancellation is
						// pending.
						if(members.MoveNext())
						{
							do
							{
								// Each member DN is resolved under the same provider and server
								// prefix as the picked item. Nested groups recurse here, and a
								// group already walked in this run is skipped.
								AddChildren(strAdRoot, strAdRoot + members.Current.ToString(), ChildrenList);
							}
							while((m_brWorker.CancellationPending == false) && 
							      (members.MoveNext()));
						}
					}
				}
			}
		}

		private void OnBackgroundWorker_DoWork(
			object sender, DoWorkEventArgs e)
		{
			m_failedServer = "";
			// The visited list is cleared for each run, so groups expanded in an earlier send are
			// walked again.
			m_visitedGroups.Clear();

			//build list of computer from groups
			List<string> items = new List<string>();
			foreach(ObjectPicker.ADItem adItem in (DalroTo.Common.UIComponents.ObjectPicker.ObjectPicker.ADItem[])e.Argument)
			{
				// An exception for one picked item is logged, and the remaining items still run.
				try
				{
					string strAdRoot = adItem.Path.Substring(0, adItem.Path.LastIndexOf("/") + 1);
					AddChildren(strAdRoot, adItem.Path, items);
				}
				catch(Exception exc)
				{
					object[] empty = {};
					CDbgLog.GetInstance().Log("TPVCFormView.cpp", 272, LogLevel.Error, exc.Message, empty);
				}
				// This sets e.Cancel, which the send loop below also tests.
				if (m_brWorker.CancellationPending)
				{
					e.Cancel = true;
					break;
				}
			}

			//walk over build computer list and send the configuration
			int items_count = items.Count;
			// The list is not de-duplicated, so a computer reached through several groups is sent
			// to once for each entry.
			for(int i=0; i < items_count; i++)
			{
				WMIMethods wmi = new WMIMethods(items[i]);

				// Because set starts false, a computer skipped after cancellation is also listed
				// in m_failedServer.
				bool set = false;
				//set the tcp port
				if (e.Cancel == false)
				{
					// Convert.ToInt32 throws on non-numeric port text. That exception leaves
					// DoWork and reaches the completion handler as e.Error.
					set = 
						wmi.SetTCPPort(Convert.ToInt32(((CTPVCControl)m_TPVCControl).GetTCPPort()));
					//set ip list
					if(set && e.Cancel == false)
					{
						set = wmi.SetIPList(((CTPVCControl)m_TPVCControl).GetIPList());
					}
				}
				if(!set)
				{
					m_failedServer += items[i] + "\n";
				}

				// After cancellation the loop keeps going but skips the WMI calls, so the
				// remaining names are recorded as failed.
				if (m_brWorker.CancellationPending)
				{
					e.Cancel = true;
				}
			}
		}

		private void OnBackgroundWorker_RunWorkerCompleted(
			object sender, RunWorkerCompletedEventArgs e)
		{
			// Cancellation is checked before the error and result checks, so a cancelled run is
			// logged only as canceled.
			if (e.Cancelled == true)
			{
				object[] empty = {};
                CDbgLog.GetInstance().Log("TPVCFormView.cpp", 372, LogLevel.Info, "Send Config was canceled", empty);
				m_wasCanceled = true;
			}
			else if (e.Error != null || e.Result == null)
			{
				object[] empty = {};
                CDbgLog.GetInstance().Log("TPVCFormView.cpp", 377, LogLevel.Info, "Send Config failed", empty);
				m_hasFailed = true;
			}
			else
			{
				object[] empty = {};
                CDbgLog.GetInstance().Log("TPVCFormView.cpp", 382, LogLevel.Info, "Send Config finished successfully", empty);
			}
			// Setting DialogResult closes the modal form, which lets ShowDialog in SendConfig
			// return.
			m_Progress.DialogResult = DialogResult.OK;
		}

		private void OnBackgroundWorker_ProgressChanged(object sender,
		                                                ProgressChangedEventArgs e)
		{
			if(m_Progress != null) m_Progress.MessageText = e.UserState.ToString();
		}

		private void OnFormProgress_CancelButtonPressedEvent(object sender,
		                                                     EventArgs e)
		{
			BackgroundWorker backgroundWorker = m_brWorker;
			if(backgroundWorker != null)
			{
				// CancelAsync only sets CancellationPending. The worker sees it at its next check,
				// and the dialog stays open until the worker completes.
				backgroundWorker.CancelAsync();
			}
		}

		private bool m_wasCanceled;
		private bool m_hasFailed;
		/// <summary>
		/// Holds newline-separated names of computers whose settings were not applied. The worker
		/// writes it and SendConfig reads it.
		/// </summary>
		private string m_failedServer;
		/// <summary>
		/// Holds the group paths already expanded in the current run, which stops cycles between
		/// nested groups.
		/// </summary>
		private List<string> m_visitedGroups = new List<string>();
		private BackgroundWorker m_brWorker;
		private FormProgress m_Progress;
		private Control m_TPVCControl;
		private string m_ServerName;
	}
}

/*
 * MMC form view hosting the main control of the failover snap-in. On initialization it keeps a
 * reference to the hosted MainFormControl, and each time it is shown it turns on the scope node's
 * Refresh verb. The remaining overrides pass straight through to FormView, so actions, deletes,
 * refreshes, shared data and custom-data save and load keep the base behavior.
 */
using System;
using System.Management.Instrumentation;
using Microsoft.ManagementConsole;
using DalroTo.FailOver.MMC.Data;
using DalroTo.FailOver.MMC.SnapIn.Controls.NodeControls;
namespace DalroTo.FailOver.MMC.SnapIn.Controls.FormViews
{
	public class MainFormFormView : FormView
	{
		private MainFormControl mainControl_;

		protected override void OnInitialize(AsyncStatus status)
		{
			base.OnInitialize(status);
			// Holds null if the hosted control is not a MainFormControl.
			mainControl_ = (base.Control as MainFormControl);
		}

		protected override void OnAction(Microsoft.ManagementConsole.Action action, AsyncStatus status)
		{
			base.OnAction(action, status);
		}

		protected override void OnDelete(SyncStatus status)
		{
			base.OnDelete(status);
		}

		protected override void OnRefresh(AsyncStatus status)
		{
			base.OnRefresh(status);
		}

		protected override void OnShow()
		{
	        // Refresh is added to the scope node's verbs each time the view is shown; the OR keeps
	        // any verbs already enabled.
	        base.ScopeNode.EnabledStandardVerbs |= StandardVerbs.Refresh;
		}

		protected override byte[] OnGetSharedData(object selectionValue, WritableSharedDataItem item, SyncStatus status)
		{
			return base.OnGetSharedData(selectionValue, item, status);
		}

		/// <summary>
		/// Returns the base result unchanged, so this view adds no data of its own to what is
		/// saved.
		/// </summary>
		protected override byte[] OnSaveCustomData(SyncStatus status)
		{
			return base.OnSaveCustomData(status);
		}

		protected override void OnLoadCustomData(AsyncStatus status, byte[] customData)
		{
			base.OnLoadCustomData(status, customData);
		}

		protected override void OnShutdown(SyncStatus status)
		{
			base.OnShutdown(status);
		}
	}
}

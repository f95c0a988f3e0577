/*
 * Shows every extension held by EVTERIARegister as a vertically stacked list of items in an MMC
 * form view. OnInitialize subscribes AddRegisteredItems to the static NewExtensionRegistered
 * event, and OnShutdown removes that subscription. OnShow raises the event itself, so the list is
 * rebuilt each time the view is shown. The rebuild also re-attaches extensions persisted in
 * TPSnapIn, and it does that only once, because it then empties that list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using Microsoft.ManagementConsole.Internal;

using DalroTo.Common.Logging;
using DalroTo.Common.Localization;

namespace DalroTo.VelmeBex
{
	public partial class TPFormView : FormView
	{
		/// <summary>
		/// Same signature as AddRegisteredItems, so the handler can be passed to Control.Invoke and
		/// run again on the UI thread.
		/// </summary>
		private delegate void AddRegisteredItemsCallback( object sender, EventArgs e );

		protected override void OnInitialize( AsyncStatus status )
		{
			object[] logArgs = new object[0];
			DbgLog.GetInstance( ).Log( DbgLog.LogLevel.Trace, "TPFormView.cpp", 45, "Entered TPFormView::OnInitialize()", logArgs );
			status.Title = LocalizedResources.GetString( "TPFORMVIEW_ONINIT_STATUS" );
			// The event is static, so this subscription outlives the view unless OnShutdown
			// removes it.
			EVTERIARegister.NewExtensionRegistered += new EventHandler( AddRegisteredItems );
			status.Complete( string.Empty, true );
			DbgLog.GetInstance( ).Log( DbgLog.LogLevel.Trace, "TPFormView.cpp", 53, "Leaved TPFormView::OnInitialize()", logArgs );
		}

		protected override void OnShow( )
		{
			object[] logArgs = new object[0];
			DbgLog.GetInstance( ).Log( DbgLog.LogLevel.Trace, "TPFormView.cpp", 61, "Entered TPFormView::OnShow()", logArgs );
			// Raising the event here runs AddRegisteredItems through the subscription made in
			// OnInitialize.
			EVTERIARegister.Instance.TriggerNewExtensionRegistered( );
			DbgLog.GetInstance( ).Log( DbgLog.LogLevel.Trace, "TPFormView.cpp", 66, "Leaved TPFormView::OnShow()", logArgs );
		}

		protected override void OnShutdown( SyncStatus status )
		{
			object[] logArgs = new object[0];
			DbgLog.GetInstance( ).Log( DbgLog.LogLevel.Trace, "TPFormView.cpp", 74, "Entered TPFormView::OnShutdown()", logArgs );
			// A new delegate still removes the handler, because delegate equality compares the
			// target and the method.
			EVTERIARegister.NewExtensionRegistered -= new EventHandler( AddRegisteredItems );
			DbgLog.GetInstance( ).Log( DbgLog.LogLevel.Trace, "TPFormView.cpp", 79, "Leaved TPFormView::OnShutdown()", logArgs );
		}

		private void AddRegisteredItems( object sender, EventArgs e )
		{
			object[] logArgs = new object[0];
			DbgLog.GetInstance( ).Log( DbgLog.LogLevel.Trace, "TPFormView.cpp", 87, "Entered TPFormView::AddRegisteredItems()", logArgs );
			// Until the view's control exists there is no panel to fill, so the call does nothing.
			if( Control != null )
			{
				// The event can be raised from another thread; Invoke re-enters this method on the
				// control's thread, where the else branch does the work.
				if( Control.InvokeRequired )
				{
					AddRegisteredItemsCallback d = new AddRegisteredItemsCallback( AddRegisteredItems );
					Control.Invoke( d, new object[] { sender, e } );
				}
				else
				{
					TPFormViewItem tpFormViewItem = null;
					TPFormViewContent tpFormViewContentContent = (TPFormViewContent)Control;
					((TPFormViewContent)Control).TPPanel.Controls.Clear( );
					// The registry's dictionary is replaced with the SortDictionary result, so
					// items appear in that order.
					EVTERIARegister.Instance.RegisteredExtensions = SortDictionary( EVTERIARegister.Instance.RegisteredExtensions );
					TPSnapIn tpSnapIn = (TPSnapIn)SnapIn;
					int count = 0;
					foreach( KeyValuePair<string, Extension> pair in EVTERIARegister.Instance.RegisteredExtensions )
					{
						logArgs = new object[0];
						DbgLog.GetInstance( ).Log( DbgLog.LogLevel.Trace, "TPFormView.cpp", 115, "Add Registered Extension with name: " + pair.Value._displayName, logArgs );
						try
						{
							tpFormViewItem = new TPFormViewItem( SnapIn.Console );
							tpFormViewItem.TPText = pair.Value._displayName;
							tpFormViewItem.TPGuid = pair.Key;
							tpFormViewItem.TPImage = pair.Value._image;
							// set selected items
							for( int i = 0; i < tpSnapIn._persistedExtensions.Count; i++ )
							{
								// A persisted extension is attached again as a child node; a
								// singleton one also gets a disabled item so it can't be added
								// twice.
								if( tpSnapIn._persistedExtensions[i]._guid == pair.Key )
								{
									EVTERIARegister.Instance.AddChildNode( tpSnapIn._persistedExtensions[i]._guid, tpSnapIn._persistedExtensions[i]._machine );
									if( pair.Value._singleton )
									{
										tpFormViewItem.TPEnabled = false;
									}
								}
							}
							// if extension is singleton and a extension is already mounted, it must be disabled
							if( tpFormViewItem.IsSingletonAndAlreadyMounted )
							{
								tpFormViewItem.TPEnabled = false;
							}
							// Set the location of the item
							Point newLocation = tpFormViewItem.Location;
							// Items stack by index: with Height 40 and a start at (0,0), the third
							// item (count 2) goes to (5, 90).
							int tmp = tpFormViewItem.Height * count;
							Point newNext = new Point( newLocation.X + 5, tmp + newLocation.Y + 10 );
							tpFormViewItem.Location = newNext;
							count++;
						}
						catch( Exception exp )
						{
							logArgs = new object[0];
							DbgLog.GetInstance( ).Log( DbgLog.LogLevel.Error, "TPFormView.cpp", 162, "Exception in TPFormView::OnInitialize(). Exception: " + exp.ToString( ), logArgs );
						}

						// add item to panel
						tpFormViewContentContent.TPPanel.Controls.Add( tpFormViewItem );
					}

					// The persisted list is emptied so later rebuilds don't attach the same child
					// nodes again.
					tpSnapIn._persistedExtensions.Clear( );
					logArgs = new object[0];
					DbgLog.GetInstance( ).Log( DbgLog.LogLevel.Trace, "TPFormView.cpp", 178, "Leaved TPFormView::AddRegisteredItems()", logArgs );
				}
			}
		}
	}
}

using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DalroTo.Common.UIComponents
{
	/// <summary>
	/// Adds support for hotkeys to the normal LinkLabel control.  The hotkey
	/// correlates to the beginning of any "&" characters in the text of the
	/// control.
	/// </summary>
	internal class LinkLabelHotKey : LinkLabel
	{
		/// <summary>
		/// This is the cursor that the label returns to when the user moves 
		/// the mouse off the label
		/// </summary>
		protected Cursor labelCursor;

		/// <summary>
		/// This is the cursor that the label uses when the user moves the
		/// mouse over the label.
		/// </summary>
		protected Cursor alternateCursor;

		/// <summary>
		/// Mouse-over cursor. Setting it to null falls back to the cursor the label had when it was
		/// built, so the override is never left pointing at a cursor that was cleared.
		/// </summary>
		public Cursor AlternateCursor {
			get {
				return alternateCursor;
			}
			set {
				alternateCursor = value;
				OverrideCursor = ((alternateCursor == null) ? labelCursor : alternateCursor);
			}
		}

		/// <summary>
		/// Basic constructor for the control.  Enables Mnemonics and uses
		/// hover over behavior to underline links.
		/// </summary>
		public LinkLabelHotKey() {
			// The flag stays false if any property assignment throws, so the finally block
			// disposes the partly built control before the exception leaves the constructor.
			bool successfulConstruction = false;
			try {
				UseMnemonic = true;
				LinkBehavior = LinkBehavior.HoverUnderline;
				alternateCursor = null;
				// Captured after the link behavior is set, this becomes the fallback cursor for
				// AlternateCursor.
				labelCursor = Cursor;
				successfulConstruction = true;
			}
			finally {
				if(!successfulConstruction) {
					Dispose(true);
				}
			}
		}

		/// <summary>
		/// This method actually processes the hotkey.  If we have a hotkey
		/// associated with our control, then we fire the LinkClicked event.
		/// </summary>
		/// <param name="charCode">The character that raised the mnemonic event.</param>
		/// <returns>true if the key is the mnemonic, else false</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		protected override bool ProcessMnemonic([MarshalAs(UnmanagedType.U2)] char charCode) {
			// The mnemonic always fires the first link. A label with no links would fail on
			// Links[0].
			if(CanSelect && IsMnemonic(charCode, Text)) {
				OnLinkClicked(new LinkLabelLinkClickedEventArgs(Links[0]));
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Whenever the user moves the mouse over our control, we change the 
		/// cursor to the alternate cursor.
		/// </summary>
		/// <param name="e">MouseEventArgs based on the user movement of the mouse</param>
		protected override void OnMouseMove(MouseEventArgs e) {
			// The base call runs first so that the link label's own hover cursor handling cannot
			// overwrite the alternate cursor afterwards.
			base.OnMouseMove(e);			
			if(alternateCursor != null) {
				OverrideCursor = alternateCursor;
			}
		}
	}
}

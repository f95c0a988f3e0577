/*
 * Options an editor opens with: initial focus, preselected row indexes, and whether groups and
 * mode may be edited.
 */
using System;
using System.Collections.Generic;

namespace DalroTo.FailOver.MMC.SnapIn.Forms.Editing
{
	public class EditorStartSettings
	{
		public  EditorStartFocus                StartWithFocus          { get; set; }
		/// <summary>
		/// Read-only list, created empty; callers add indexes instead of replacing it.
		/// </summary>
		public	IList<Int32>					RowSelection			{ get; } = new List<Int32>();
		public  bool                            AllowGroupModification  { get; set; }
		public	bool							AllowModeModification  { get; set; }
	}
}

/*
 * Chooses which control an editor focuses first; DataGrid is 0 and so is the default value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using DalroTo.FailOver.MMC.Data;

#pragma warning disable CS0108 // hides inherited member; missing new keyword

namespace DalroTo.FailOver.MMC.SnapIn.Forms.Editing
{
	/// <summary>
	/// EditorStartFocus Enum.
	/// </summary>
	public enum EditorStartFocus
	{
		DataGrid,
		ModeBox,
	}
}

#pragma warning restore CS0108 // hides inherited member; missing new keyword

/*
 * Lists two entity modes as uint values, each with a resource key for its localized display name.
 */
using System;
using System.Windows.Forms;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.MMC.CoreUI.UserControls;
using DalroTo.FailOver.MMC.Data.Bindings;

namespace DalroTo.FailOver.MMC.SnapIn.Controls.SpecializedControls
{
/// <summary>
	/// EntityDataType Enum.
	/// </summary>
	public enum EntityDataType : uint
	{
		/// <summary>
		/// Zero, so a default value reads as LoadBalanced.
		/// </summary>
		[LocalizedDisplayName("MODE_LoadBalanced")]
		LoadBalanced = 0,

		[LocalizedDisplayName("MODE_FailOver")]
		FailOver = 1
	}
}

/*
 * Enumerates validation kinds: None plus three named categories, numbered 0 to 3 in declaration
 * order because no values are given.
 */
using System;
using System.Timers;
using System.Windows.Forms;
using DalroTo.FailOver.MMC.Data.Bindings;
using DalroTo.FailOver.MMC.SnapIn;
using DalroTo.FailOver.MMC.SnapIn.Controls.NodeControls;
using DalroTo.FailOver.MMC.SnapIn.Controls.SpecializedControls;
using DalroTo.MMC.AutoConnect.Data.Retriever;
using DalroTo.MMC.AutoConnect.Data.Tools;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.MMC.CoreUI.ThirdParty.ActiveDirectoryObjectPicker;
using DalroTo.MMC.CoreUI.Tools.ContainerExtensions;
using DalroTo.MMC.CoreUI.Types;


#pragma warning disable CS0108	// hides inherited member; missing new keyword

namespace DalroTo.FailOver.MMC.Data
{
	/// <summary>
	/// ValidationType Enum.
	/// </summary>
	public enum ValidationType
	{
		/// <summary>
		/// None is 0, so a default-initialized ValidationType field or variable reads as None.
		/// </summary>
		None,
		Clients,
		ActiveClient,
		KeyName,
	}
}
#pragma warning restore CS0108	// hides inherited member; missing new keyword

using DalroTo.FailOver.MMC.Data;
namespace DalroTo.FailOver.MMC
{
	// -----------------------------------------------------------------------
	/// <summary>
	/// SnapinGuid Class.
	/// </summary>
	internal static class SnapinGuid
	{
		#region variables

		/// <summary> SnapIn GUID </summary>
		public	const		string OwnGuid			= "{614ED486-532E-451C-A886-3C5C4F1BE46D}";
		/// <summary> Node GUID </summary>
		public	const		string	NodeIdTpPrintNode	= "{C9296E3E-F649-4d14-A1FA-E22A34D5865C}";

		#endregion
	}

}

/*
 * Notification layout that puts an NMHDR header first, followed by two integer fields.
 */
namespace DalroTo.Common.UIComponents
{
	public struct NMIPADDRESS
	{
		public NMHDR hdr;

		public int iField;

		public int iValue;
	}
}

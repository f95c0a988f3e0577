/*
 * Holds the snap-in name as a const; callers embed its value when compiled.
 */
namespace DalroTo.FailOver.MMC
{
	public static class SnapInGlobals
	{
		public	const		string			SnapinName			= "BrilaRa";
	}
}

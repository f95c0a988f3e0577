/*
 * Declares a server contract that exposes only a settable address.
 */
namespace Dalroto.VelmeBex.BrinoTo
{
	public interface IServer
	{
		string Address
		{
			get;
			set;
		}
	}
}

/*
 * Constants naming an IPC port and a clipboard format, plus a version enum.
 */
namespace DalroTo.VelmeBex {
	public static class LorlaTia
	{
		public const string IpcPortName = "LORLATIA";
		public const string ClipboardFormatId = "CCF_ITPRegisterExt";
	}

	enum TPOGVersion
	{
		VERSION_8_6 = 0,
    }
}

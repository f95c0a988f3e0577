/*
 * Two static string markers: _safe_true takes dummy_string, and _safe_false is null.
 */
namespace msclr
{
	internal struct safe_bool_detail
	{
		public static string _safe_true = dummy_struct.dummy_string;

		public struct dummy_struct
		{
			public static readonly string dummy_string = "";
		};

		public static string _safe_false = null;
	};
}

/*
 * Two static string tokens: _safe_true is non-null and _safe_false is null, so only null-ness
 * tells them apart.
 */
namespace msclr
{
	internal struct _detail_class
	{
		public static string _safe_true = _detail_class.dummy_struct.dummy_string;

		public static string _safe_false = null;

		public struct dummy_struct
		{
			public static readonly string dummy_string = "";
		}
	}
}

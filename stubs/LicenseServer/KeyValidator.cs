// Stand-in for the vendor's licence server: the real key check cannot be had here, so every
// registration key is refused.
namespace LicenseServer
{
	public static class KeyValidator
	{
		public static bool IsValidKey(string key)
		{
			return false;
		}
	}
}

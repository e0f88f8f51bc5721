using System.Diagnostics;

namespace BDUT.Utilities
{
	/// <summary>
	/// Small helpers shared by the windows: file sizes for display and the web links of the menus.
	/// </summary>
	public static class MPUtilities
	{
		/// <summary>
		/// Appended to every web link the menus open, so the site can tell the visit came from the
		/// program.
		/// </summary>
		public const string utmString = "?utm_source=app&utm_medium=menu";

		/// <summary>
		/// Decimal units like the rest of the code: 512 gives "512 bytes", 1,500 gives "1.5 KB" and
		/// 2,500,000 gives "2.5 MB".
		/// </summary>
		public static string getSizeAsString(ulong size)
		{
			if (size < 1000)
				return string.Format("{0} bytes", size);
			if (size < 1000000)
				return string.Format("{0:F1} KB", size / 1000.0);
			if (size < 1000000000)
				return string.Format("{0:F1} MB", size / 1000000.0);
			return string.Format("{0:F1} GB", size / 1000000000.0);
		}

		/// <summary>
		/// Opens the page in the default browser.
		/// </summary>
		public static void OpenWebpageURL(string url)
		{
			Process.Start(url);
		}
	}
}

// Stand-in for the vendor's updater library: it reads the newest version from a plain-text answer
// (see the README).
using System;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;

namespace MPUpdater_WPF
{
	public interface UpdaterCallback
	{
		void finishedCheckingForUpdate(bool shouldCloseWindow);
	}

	/// <summary>
	/// The answer at the URL holds the newest version on its first line and the page to download
	/// it from on its second.
	/// </summary>
	public class Updater
	{
		/// <summary>
		/// The icon is accepted for the caller's sake; a message box cannot show it.
		/// </summary>
		public Updater(BitmapImage icon)
		{
		}

		public static Updater New(BitmapImage icon)
		{
			return new Updater(icon);
		}

		/// <summary>
		/// Checks on a background thread and tells the callback whether the program should close
		/// because a download was started. Only a newer version is mentioned to the user.
		/// </summary>
		public void checkUrlForUpdateWithCallbackDelegate(string url, UpdaterCallback callback)
		{
			new Thread(() => callback.finishedCheckingForUpdate(Check(url, false))) { IsBackground = true }.Start();
		}

		/// <summary>
		/// Checks on a background thread and also says when there is nothing newer or the check
		/// failed.
		/// </summary>
		public void manualUpdateCheck(string url)
		{
			new Thread(() => Check(url, true)) { IsBackground = true }.Start();
		}

		/// <summary>
		/// True when the user chose to download a newer version. The environment variable
		/// UPDATE_URL, when set, takes the place of the given URL.
		/// </summary>
		private static bool Check(string url, bool manual)
		{
			url = Environment.GetEnvironmentVariable("UPDATE_URL") ?? url;
			Version current = Assembly.GetEntryAssembly().GetName().Version;
			Version newest;
			string downloadPage;
			try
			{
				string[] answer;
				using (WebClient client = new WebClient())
				{
					answer = client.DownloadString(url).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
				}
				newest = Version.Parse(answer[0].Trim());
				downloadPage = answer[1].Trim();
			}
			catch (Exception e)
			{
				if (manual)
					MessageBox.Show("Could not check for updates: " + e.Message);
				return false;
			}

			if (newest <= current)
			{
				if (manual)
					MessageBox.Show(string.Format("You have the latest version ({0}).", current));
				return false;
			}

			if (MessageBox.Show(string.Format("Version {0} is available. Download it now?", newest), "Update", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
				return false;

			Process.Start(downloadPage);
			return true;
		}
	}
}

// Stand-in for the iOS phone library: phones are folders on this machine (see the README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Threading;

namespace IDeviceLibrary
{
	/// <summary>
	/// Watches the root folder: each subfolder named with 40 hex characters is a plugged-in phone.
	/// </summary>
	public class IDIDeviceManager
	{
		private static readonly Regex DeviceFolderName = new Regex("^[0-9a-fA-F]{40}$");

		private readonly EventHandler<ConnectEventArgs> _connected;
		private readonly EventHandler<ConnectEventArgs> _disconnected;
		private readonly HashSet<string> _present = new HashSet<string>();
		private Dispatcher _dispatcher;
		private IDSafeUpdateDelegate _safeDelegate;

		public IDIDeviceManager(EventHandler<ConnectEventArgs> connected, EventHandler<ConnectEventArgs> disconnected, IDIDeviceManagerDelegate managerDelegate)
		{
			_connected = connected;
			_disconnected = disconnected;
			ManagerDelegate = managerDelegate;

			Thread watch = new Thread(Watch);
			watch.IsBackground = true;
			watch.Start();
		}

		/// <summary>
		/// IDEVICE_ROOT, else "IDeviceLibrary" in the temp folder.
		/// </summary>
		public static string Root
		{
			get { return Environment.GetEnvironmentVariable("IDEVICE_ROOT") ?? Path.Combine(Path.GetTempPath(), "IDeviceLibrary"); }
		}

		internal IDIDeviceManagerDelegate ManagerDelegate { get; private set; }

		/// <summary>
		/// From now on both events are raised on the dispatcher, and what a handler throws goes to
		/// the delegate instead of ending the watch.
		/// </summary>
		public void SetSafeDelegate(Dispatcher dispatcher, IDSafeUpdateDelegate safeDelegate)
		{
			_safeDelegate = safeDelegate;
			_dispatcher = dispatcher;
		}

		private void Watch()
		{
			while (true)
			{
				Thread.Sleep(500);

				string[] found = new string[0];
				if (Directory.Exists(Root))
				{
					found = Directory.GetDirectories(Root).Select(Path.GetFileName).Where(name => DeviceFolderName.IsMatch(name)).ToArray();
				}

				foreach (string id in _present.Except(found).ToList())
				{
					_present.Remove(id);
					Raise(_disconnected, id);
				}
				foreach (string id in found.Except(_present).ToList())
				{
					_present.Add(id);
					Raise(_connected, id);
				}
			}
		}

		private void Raise(EventHandler<ConnectEventArgs> handler, string deviceID)
		{
			Action raise = () =>
			{
				try
				{
					handler(this, new ConnectEventArgs(deviceID));
				}
				catch (Exception e)
				{
					if (_safeDelegate != null)
						_safeDelegate.CaptureASyncEvent(e);
				}
			};

			if (_dispatcher == null)
				raise();
			else
				_dispatcher.BeginInvoke(DispatcherPriority.Normal, raise);
		}
	}
}

// Stand-in for the iOS phone library: phones are folders on this machine (see the README).
using System;
using System.IO;
using System.Linq;

namespace IDeviceLibrary
{
	/// <summary>
	/// One phone: the folder Root/deviceID. Each of its subfolders is the container of the
	/// installed app whose bundle ID is its name, and device paths lie inside that container.
	/// </summary>
	public class IDIDevice
	{
		private const int ChunkSize = 64 * 1024;

		private readonly IDIDeviceDelegate _deviceDelegate;
		private IDIDeviceManager _manager;
		private volatile bool _cancel;

		/// <summary>
		/// While true, a copy onto an existing file is refused.
		/// </summary>
		public static bool AskBeforeOverwritingSameFile = true;

		public IDIDevice(ConnectEventArgs args, bool useWifi, IDIDeviceDelegate deviceDelegate)
		{
			_deviceDelegate = deviceDelegate;
		}

		public string deviceID { get; private set; }
		public string deviceName { get; private set; }

		private string PhoneFolder
		{
			get { return Path.Combine(IDIDeviceManager.Root, deviceID); }
		}

		/// <summary>
		/// True when the phone is plugged in; fills deviceID and deviceName ("iPhone" unless the
		/// phone's folder holds a file "name").
		/// </summary>
		public bool ConnectToPhone(ConnectEventArgs args, bool useWifi)
		{
			deviceID = args.DeviceID;
			if (!Directory.Exists(PhoneFolder))
				return false;

			string nameFile = Path.Combine(PhoneFolder, "name");
			deviceName = File.Exists(nameFile) ? File.ReadAllText(nameFile).Trim() : "iPhone";
			return true;
		}

		public void SetManager(IDIDeviceManager manager)
		{
			_manager = manager;
		}

		public bool eventArgsContainDeviceHandle(ConnectEventArgs args)
		{
			return args.DeviceID == deviceID;
		}

		/// <summary>
		/// The bytes in the file "capacity" less those of every file on the phone; without that
		/// file, the free space of the disk.
		/// </summary>
		public long getFreeDeviceCapacity()
		{
			string capacityFile = Path.Combine(PhoneFolder, "capacity");
			if (!File.Exists(capacityFile))
				return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(PhoneFolder))).AvailableFreeSpace;

			long used = new DirectoryInfo(PhoneFolder).GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
			return long.Parse(File.ReadAllText(capacityFile).Trim()) - used;
		}

		private string AppContainer(string app)
		{
			return Path.Combine(PhoneFolder, app);
		}

		/// <summary>
		/// No app has an empty bundle ID.
		/// </summary>
		private bool IsInstalled(string app)
		{
			return !string.IsNullOrEmpty(app) && Directory.Exists(AppContainer(app));
		}

		private string LocalPath(string devPath, string app)
		{
			return Path.Combine(AppContainer(app), devPath.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
		}

		public bool Exists(string path, string app)
		{
			string local = LocalPath(path, app);
			return File.Exists(local) || Directory.Exists(local);
		}

		/// <summary>
		/// False when the app is not installed.
		/// </summary>
		public bool CreateDirectory(string dir, string app)
		{
			if (!IsInstalled(app))
				return false;

			Directory.CreateDirectory(LocalPath(dir, app));
			return true;
		}

		public string[] GetContents(string dir, string app, bool includeHidden)
		{
			return Directory.GetFileSystemEntries(LocalPath(dir, app)).Select(Path.GetFileName).ToArray();
		}

		/// <summary>
		/// Removes a file, or a folder with its contents.
		/// </summary>
		public void DeleteFile(string path, string app, bool recursive)
		{
			string local = LocalPath(path, app);
			if (Directory.Exists(local))
				Directory.Delete(local, true);
			else
				File.Delete(local);
		}

		public void CancelTransfer()
		{
			_cancel = true;
		}

		/// <summary>
		/// Copies in chunks and reports the fraction done after each one. False when the app is
		/// missing, the source cannot be read, the file exists while AskBeforeOverwritingSameFile
		/// is set, or CancelTransfer was called meanwhile (the partial file is then removed).
		/// </summary>
		public bool CopyFromComputerToDevice(string compPath, string devPath, string app)
		{
			_cancel = false;
			string local = LocalPath(devPath, app);
			if (!IsInstalled(app) || (AskBeforeOverwritingSameFile && File.Exists(local)))
				return false;

			try
			{
				using (FileStream source = File.OpenRead(compPath))
				using (FileStream target = File.Create(local))
				{
					byte[] buffer = new byte[ChunkSize];
					int read;
					while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
					{
						if (_cancel)
							break;

						target.Write(buffer, 0, read);
						double fraction = (double)source.Position / source.Length;
						_deviceDelegate.HandleTransferUpdate(false, deviceID, compPath, devPath, app, fraction);
						if (_manager != null && _manager.ManagerDelegate != null)
							_manager.ManagerDelegate.UpdateFileTransferProgress(fraction * 100);
					}
				}
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				return false;
			}

			if (_cancel)
			{
				File.Delete(local);
				return false;
			}
			return true;
		}
	}
}

// Stand-in for the iOS phone library: phones are folders on this machine (see the README).
using System;

namespace IDeviceLibrary
{
	/// <summary>
	/// Names the phone that was plugged in or unplugged by its 40-character ID.
	/// </summary>
	public class ConnectEventArgs : EventArgs
	{
		public ConnectEventArgs(string deviceID)
		{
			DeviceID = deviceID;
		}

		public string DeviceID { get; private set; }
	}

	/// <summary>
	/// Receives what goes wrong in an event handler raised on the safe dispatcher.
	/// </summary>
	public interface IDSafeUpdateDelegate
	{
		void CaptureASyncEvent(Exception e);
		void CaptureASyncMessage(string message);
	}

	public interface IDIDeviceDelegate
	{
		void HandleTransferUpdate(bool isFromDevToComp, string devID, string compPath, string devPath, string devService, double fraction);
	}

	public interface IDIDeviceManagerDelegate
	{
		void UpdateFileTransferProgress(double percentComplete);
	}
}

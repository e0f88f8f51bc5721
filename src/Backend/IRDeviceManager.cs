using System;
using System.Windows.Threading;
using System.Collections.Generic;
using System.ComponentModel;
using IDeviceLibrary;

using BDUT.Properties;
using BDUT.UI.Main_Window;

namespace BDUT.Backend
{
	/// <summary>
	/// Singleton that connects device events to the per-device records and applies the device limit
	/// and the block/allow lists.
	/// </summary>
	public class IRDeviceManager : INotifyPropertyChanged, IDSafeUpdateDelegate, IDIDeviceDelegate, IDIDeviceManagerDelegate
	{
		private static IRDeviceManager _singleton;

		public enum TransferState { Waiting, ReadyToTransfer, Error_NoSourcePath, Error_MobileDevice }

		/// <summary>
		/// _devices keeps records of disconnected phones so a phone that returns is matched by ID;
		/// _connectedDevices holds only present ones.
		/// </summary>
		private List<IRDevice> _devices          = new List<IRDevice>();
		private List<IRDevice> _connectedDevices = new List<IRDevice>();

		private IRDeviceManager()
		{
			_idManager = new IDIDeviceManager(DeviceConnected, DeviceDisconnected, this);
			Console.Out.WriteLine("Initing the device manager...");
		}

		public static void SetupManager(Dispatcher uiDispatcher)
		{
			// Instance is null until this runs, and it must run before any device event or state
			// call.
			_singleton = new IRDeviceManager();
			_singleton._idManager.SetSafeDelegate (uiDispatcher, _singleton);
		}

		public static IRDeviceManager Instance
		{
			get { return _singleton; }
		}

		private TransferState     _currentTransferState;
		
		private IDIDeviceManager  _idManager;

		public TransferState CurrentTransferState
		{
			get { return _currentTransferState; }
			set { ChangeTransferState(value); }
		}

		#region Transfer Handling

		private void ChangeTransferState(TransferState state)
		{
			if (state != _currentTransferState)
			{
				_currentTransferState   = state;

				// The engine starts or stops only on an actual change; setting the same state
				// again only refreshes the button.
				if (state == TransferState.Waiting)
				{
					// Stop all transfers!
					StopTransferEngine();
				}
				else if (state == TransferState.ReadyToTransfer)
				{
					StartTransferEngine();
				}

				NotifyPropertyChanged("CurrentTransferState");
			}

            if (IRBottomControl.SharedInstance != null)
            {
                IRBottomControl.SharedInstance.UpdateGoButton();
			}   
		}
		
		private void StartTransferEngine()
		{
			foreach (IRDevice dev in _connectedDevices)
			{
				if (dev.DeviceIsConnected)
				{
					dev.StartTransfers(IRSourceFileManager.Instance.SourceFiles);
				}
			}
		}
		
		private void StopTransferEngine()
		{
			foreach (IRDevice dev in _connectedDevices)
			{
				dev.StopTransfer();
			}
		}
		
		#endregion
		
		#region Device Management
		
		public void DeviceConnected(object sender, ConnectEventArgs args)
		{
			IDIDevice devNew = new IDIDevice(args, false, this);

			if (devNew.ConnectToPhone (args, false))
			{
				devNew.SetManager(_idManager);
				IRDevice irDev = null;
				foreach (IRDevice dev in _devices)
				{
					// Only disconnected records are matched, so an ID that is already attached
					// gets a new record.
					if (dev.DeviceIsConnected == false && dev.DeviceID == devNew.deviceID)
					{
						irDev = dev;
						break;
					}
				}
				
				// couldn't find a match, must be a new device
				if (irDev == null)
				{
					irDev = new IRDevice(devNew);

					_devices.Add(irDev);
					lock (_connectedDevices)
					{
						_connectedDevices.Add(irDev);
					}
				}
				else
				{
					irDev.HandleNewDeviceConnection(devNew);
					lock (_connectedDevices)
					{
						_connectedDevices.Add(irDev);
					}
				}
				
				NotifyPropertyChanged("Devices");
				
				// We need to start the transfer in case the user is hotplugging the device
				// during transfer engine run!
				if (_currentTransferState == TransferState.ReadyToTransfer)
				{
					irDev.StartTransfers(IRSourceFileManager.Instance.SourceFiles);
				}
			}
		}
		
		public void DeviceDisconnected(object sender, ConnectEventArgs args)
		{
			lock (_devices)
			{
				foreach (IRDevice dev in _connectedDevices)
				{
					// The connection check must come first because IOSDevice is null on a
					// disconnected record.
					if (dev.DeviceIsConnected && dev.IOSDevice.eventArgsContainDeviceHandle(args))
					{
						dev.HandleDisconnect();
						// Removing inside foreach is allowed only because the loop breaks right
						// after. The lock keeps transfer threads from reading the list meanwhile.
						lock (_connectedDevices)
						{
							_connectedDevices.Remove(dev);
						}
						NotifyPropertyChanged("Devices");
						break;
					}
				}
			}
		}
		#endregion
		
		#region IDelegate
		
		public void UpdateFileTransferProgress(double percentComplete)
		{
			// No op
		}

		/// <summary>
		/// Handles the transfer update.
		/// </summary>
		public void HandleTransferUpdate(bool isFromDevToComp, string devID, string compPath, string devPath, string devService, double fraction)
		{
			// Updates for an ID that is not connected are dropped. A copy of the list is walked,
			// so a phone plugged in or out meanwhile does not break the walk.
			IRDevice[] devices;
			lock (_connectedDevices)
			{
				devices = _connectedDevices.ToArray();
			}
			foreach (IRDevice dev in devices)
			{
				if (dev.DeviceID == devID)
				{
					dev.HandleTransferUpdate(compPath, devPath, devService, fraction);
				}
			}
		}
		#endregion
		
		#region INotifyPropertyChanged Implementation
		
		public event PropertyChangedEventHandler PropertyChanged;

		public void NotifyPropertyChanged(string name)
    	{
			try
			{
				if (PropertyChanged != null)
                {
				    IRMainWindow.InvokeOnMain(false, true, () => PropertyChanged(this, new PropertyChangedEventArgs(name)));
                }
			}
			catch (Exception err)
			{
				Console.WriteLine("Err updating property: " + err.ToString());
			}
		}		
		#endregion

		/// <summary>
		/// Returns the live connected list itself.
		/// </summary>
		public List<IRDevice> Devices 
		{
			get { return _connectedDevices; }
		}

		public List<IRDevice> AllDevice
		{
			get { return _devices; }
		}

		public string GetDeviceNameFromID(string devID)
		{
			string name = null;
			
			lock (_connectedDevices)
			{
				foreach (IRDevice dev in _connectedDevices)
				{
					if (dev.DeviceID == devID)
					{
						name = dev.DeviceName;
						break;
					}
				}
			}
			
			return name;
		}
		
		/// <summary>
		/// This is the heart of the anti-traffic checker. It keeps a count of active devices and returns true depending on the setting for total number.
		/// </summary>
		/// <returns>
		/// The <see cref="System.Boolean"/>.
		/// </returns>
		public bool IsDeviceOkayToBegin(IRDevice device)
		{
			if (Settings.Default.DoLimitNumDevices == false)
				return true;

			bool islegit = false;
				
			lock (_connectedDevices)
			{
				int numActive = 0;
				foreach (IRDevice otherDevice in _connectedDevices)
				{
					if (otherDevice.State == IRDevice.ActionState.ConfirmingDestination ||
						otherDevice.State == IRDevice.ActionState.Transfering)
					{
						numActive++;
					}
					else if (otherDevice.MarkedByTrafficCop &&
						otherDevice.State == IRDevice.ActionState.WaitingInLine)
					{
						numActive++;
					}
				}
				
				if (numActive < Settings.Default.DeviceLimitNumber)
				{
					// The mark is set only when a slot is granted and is never cleared here.
					device.MarkedByTrafficCop = true;
					islegit       = true;
				}
			}
			
			return islegit;
		}
		
		public bool IsDeviceBlacklisted(IRDevice device)
		{
			bool useBlacklist = Settings.Default.BlacklistDevices;
			bool useWhitelist = Settings.Default.WhitelistDevices;
			
			if (useBlacklist == false && useWhitelist == false)
				return false;

			bool inList = false;
			lock (_connectedDevices)
			{
				if (Settings.Default.BlacklistDeviceList != null)
				{
					foreach (string sn in Settings.Default.BlacklistDeviceList)
					{
						// An entry is the 40-character ID followed by a name, so it matches when it
						// starts with the device's ID; a shorter entry matches nothing.
						if (sn.StartsWith(device.DeviceID, StringComparison.Ordinal))
						{
							inList = true;
							break;
						}
					}
				}
			}
			
			if (useBlacklist && inList)
			{
				return true;
			}
			else if (useWhitelist && !inList)
			{
				return true;
			}
			
			return false;
		}
		
#region IDSafeUpdateDelegate implementation
		public void CaptureASyncEvent (Exception e)
		{
			
		}
		
		public void CaptureASyncMessage (string message)
		{
			
		}
#endregion

	}
}

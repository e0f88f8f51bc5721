/*
 * Copies a list of computer files into a folder of an app on one phone, and publishes its progress
 * and status to the user interface. StartTransfers builds one IRTransferItem per source file and
 * starts a background thread. That thread's loop moves the device through WaitingInLine,
 * ConfirmingDestination and Transfering, asking IRDeviceManager for a slot and copying one file
 * per pass. Progress arrives from outside through HandleTransferUpdate, which recomputes byte
 * totals from the item list and refreshes the rate and time estimates in UpdateTimeMeasures. The
 * item list is also the lock shared by the transfer thread, progress callbacks and AddFiles, and
 * change events are raised through IRMainWindow.InvokeOnMain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using BDUT.Properties;
using BDUT.UI.Main_Window;
using IDeviceLibrary;

namespace BDUT.Backend
{
	/// <summary>
	/// The IRDevice is simply an Info Wrapper around the IDIDevice. When it exists without a handle,
	/// the device will just be set to null until a new device is connected again.
	/// </summary>
	public class IRDevice : INotifyPropertyChanged
	{
		/// <summary>
		/// Kept when the object is built from an ID alone, until HandleNewDeviceConnection supplies
		/// the handle's name.
		/// </summary>
		private string _deviceName = "Unkown Device";
		/// <summary>
		/// Current means the file being copied and overall means the whole item list;
		/// HandleTransferUpdate rewrites all four from the items.
		/// </summary>
		private long _currentBytesSoFar;
		private long _currentTotalBytes;
		private long _overallBytesSoFar;
		private long _overallTotalBytes;
		/// <summary>
		/// The 1-based position in the item list of the file being copied, set by
		/// thread_HandleTransfer.
		/// </summary>
		private int _currentFileNum;

		private string _deviceID;

		/// <summary>
		/// Null while the phone is disconnected; DeviceIsConnected tests exactly this.
		/// </summary>
		private IDIDevice          _iOSDevice;
		/// <summary>
		/// Set by IRDeviceManager.IsDeviceOkayToBegin when it grants a slot. A marked device still
		/// in WaitingInLine counts as active there, so no other device takes the same slot before
		/// this one's state moves on.
		/// </summary>
		public  bool               MarkedByTrafficCop;

		private List<IRTransferItem> _currentTransfers = new List<IRTransferItem>(); 

		/// <summary>
		/// Order matters: StartTransfers treats every value from Error_Unknown onward as a
		/// restartable error, so new error states belong at the end.
		/// </summary>
		public enum ActionState {Waiting, WaitingInLine, ConfirmingDestination, Transfering, Done, Canceled,
			DeviceBlacklisted, Error_Unknown, Error_NoAppOrNoAccess, Error_NotEnoughSpace, Error_SourceBlockedOrMissing}
		
		// Advertised interface for user:
		public IRDevice(IDIDevice iDevice)
		{
			_iOSDevice = iDevice;
			_deviceID = iDevice.deviceID;
			_deviceName = iDevice.deviceName;
			_currentTransferItem = "";
			
			Console.Out.WriteLine("debuggin... inited new IRDevice from iDevice");
		}

		/// <summary>
		/// Builds a record with no handle, so DeviceIsConnected is false and DeviceName keeps its
		/// default until a phone with this ID connects.
		/// </summary>
		public IRDevice(string deviceID)
		{
			_deviceID = deviceID;
			
			Console.Out.WriteLine("debuggin... inited new IRDevice from device ID {0}", deviceID);
		}
		
		/// <summary>
		/// Starts as Waiting, one of the states from which StartTransfers may begin.
		/// </summary>
		private ActionState _currentState;
		/// <summary>
		/// Read by the transfer loop and the copy retries; once set, the thread ends at its next
		/// check.
		/// </summary>
		private bool        _stopThreadNow;

		/// <summary>
		/// Null when no thread runs. StartTransfers refuses to start while it is set, and the loop
		/// runs only while it equals the running thread.
		/// </summary>
		private Thread   _transferThread;
		private string   _currentTransferItem;

		/// <summary>
		/// Set when the destination is confirmed; TimeElapseStr measures from here.
		/// </summary>
		private DateTime _allTransferStartTime;
		/// <summary>
		/// DateTime.MinValue marks that the next UpdateTimeMeasures call takes a baseline sample
		/// instead of measuring a rate.
		/// </summary>
		private DateTime _lastTransferUpdateTime;
		private long     _lastTransferUpdateByteTotal;
		private double   _estimBytesPerSecond;
		private double   _estimSecondsRemaining;
		private double   _elapsedSeconds;

		public string DeviceName
		{
			get { return _deviceName; }
		}

		public string CurrentFileName
		{
			get { return _currentTransferItem; }
		}
		
		public double OverallFractionDone
		{
			get 
			{
				// An empty list, or only zero-length files, reports 0 instead of dividing by zero.
				if (_overallTotalBytes == 0) { return 0; }
				return (double)_overallBytesSoFar / _overallTotalBytes; 
			}
		}

		public double CurrentFractionDone
		{
			get
			{
				if (_currentTotalBytes == 0) { return 0; }
				return (double)_currentBytesSoFar / _currentTotalBytes; 
			}
		}

		public long CurrentBytesTransferred
		{
			get { return _currentBytesSoFar; }
		}

		public long TotalBytesToTransfer
		{
			get { return _overallTotalBytes; }
		}

		public long CurrentFileSize
		{
			get { return _currentTotalBytes; }
		}

		/// <summary>
		/// Estimated transfer rate in MB converted from bytes per second
		/// </summary>
		public string TransferRateStr
		{
			get 
			{
				// Uses decimal megabytes: 2,500,000 bytes per second shows "2.5 MB/s".
				return string.Format ("{0:F1} MB/s", _estimBytesPerSecond / 1000000.0);
			}
		}

		public string EstimateTimeLeftStr
		{
			get
			{ 
				// The cast truncates, so 12.9 seconds shows "About 12 seconds remaining".
				return string.Format("About {0} seconds remaining", (int)_estimSecondsRemaining);
			}
		}

		public int CurrentFileNum
		{
			get { return _currentFileNum; }
		}

		public int TotalFilesNum
		{
			// Counts every item, including ones skipped or already done.
			get { return _currentTransfers.Count; }
		}

		public string DeviceID
		{
			get { return _deviceID; }
		}
		
		public string StatusStr
		{
			get 
			{
				// Error_Unknown and any state without a case fall through to the final return.
				switch (_currentState)
				{
					case ActionState.Waiting:
						return "Not started";
					case ActionState.WaitingInLine:
						return "Waiting";
					case ActionState.ConfirmingDestination:
						return "Confirming paths...";
					case ActionState.Transfering:
						return string.Format("Transferring file {0} ({1}/{2})", _currentTransferItem, _currentFileNum, _currentTransfers.Count);
					case ActionState.Done:
						return "Done!";
					case ActionState.Canceled:
						return "Canceled";
					case ActionState.DeviceBlacklisted:
						return "Blacklisted";
					case ActionState.Error_NoAppOrNoAccess:
						return "Error: the app does not exist, or the destination folder is read-only";
					case ActionState.Error_NotEnoughSpace:
						// Queries the device's free capacity each time this text is read, shown in
						// decimal MB with two decimals.
						return "Error: not enough space on device (only " + 
								        string.Format("{0:F2}", _iOSDevice.getFreeDeviceCapacity() / 1000000.0) + " MB)";
					case ActionState.Error_SourceBlockedOrMissing:
						return "The source file is missing, or we don't have access permissions";
				}
				return "Error (unknown)";
			}
		}

		public string TimeElapseStr
		{
			get
			{
				// Minutes and zero-padded seconds: 125 seconds shows "2:05".
				return string.Format("{0}:{1:D2}", (int)(_elapsedSeconds / 60), (int)_elapsedSeconds % 60);
			}
		}
		
		public IDIDevice IOSDevice
		{
			get { return _iOSDevice; }
		}
		
		public bool DeviceIsConnected
		{
			get { return _iOSDevice != null; }
		}

		public void HandleNewDeviceConnection(IDIDevice ioDev)
		{
			// Reuses this record for a phone that reconnected; the ID is unchanged because the
			// manager matched on it.
			_iOSDevice = ioDev;
			_deviceName = _iOSDevice.deviceName;
			NotifyPropertiesChanged(new string[] {"DeviceName", "DeviceID", "DeviceIsConnected"});
		}

		/// <summary>
		/// fraction is the share of one matching file done. For a 1,000,000-byte file, 0.4 gives
		/// 400,000; a later 0.3 keeps 400,000, and 1.2 is capped at 1,000,000.
		/// </summary>
		public void HandleTransferUpdate(string compPath, string devPath, string devService, double fraction)
		{
			long totalTransfered = 0;
			long totalFileBytes = 0;
			long currentFileBytes = 0;
			long currentTotalBytes = 0;
			// bookkeeping
			lock (_currentTransfers)
			{
				foreach (IRTransferItem item in _currentTransfers)
				{
					// An item must match source, destination path and service. With no match, the
					// current-file counts stay 0 while the overall sums are still refreshed.
					if (item.SourcePath == compPath && item.DestinationPath == devPath && item.DestinationService == devService)
					{
						currentTotalBytes = item.FileSize;
						currentFileBytes = (long)(currentTotalBytes * fraction);
						// bounds checking
						if (currentFileBytes > currentTotalBytes) {                    currentFileBytes = currentTotalBytes; }
						// Progress for a file only moves forward, even if a later report is lower.
						if (currentFileBytes < item.BytesTransfered) {                 currentFileBytes = item.BytesTransfered; }
						item.BytesTransfered = currentFileBytes;
					}
					// Summed over every item, so files skipped and credited with their full size
					// count as done.
					totalTransfered += item.BytesTransfered;
					totalFileBytes  += item.FileSize;
				}
			}
			
			_currentBytesSoFar   = currentFileBytes;
			_currentTotalBytes   = currentTotalBytes;
			_overallBytesSoFar   = totalTransfered;
			_overallTotalBytes   = totalFileBytes;

			// Must follow the field updates, because the estimates read _overallBytesSoFar.
			UpdateTimeMeasures();

			NotifyPropertiesChanged(new string[] {
				"OverallFractionDone", "CurrentFractionDone", "CurrentBytesTransferred", "TotalBytesToTransfer", "CurrentFileSize",
				"TransferRateStr", "EstimateTimeLeftStr", "TimeElapseStr"});
			
			Console.Out.WriteLine("Rate: {0}, time left: {1}", TransferRateStr, EstimateTimeLeftStr);
		}
		
		public ActionState State
		{
			get { return _currentState; }
		}

		/// <summary>
		/// Both names are raised because StatusStr is derived from the state.
		/// </summary>
		private void ChangeStateAndNotify(ActionState st)
		{
			_currentState = st;
			NotifyPropertyChanged("State");
			NotifyPropertyChanged("StatusStr");
		}

		public void StartTransfers(IEnumerable<IRSourceFile> sourceFiles)
		{
			if (_transferThread != null)
			{
				throw new Exception("Cannot start a transfer while in the middle of transferring");
			}

			// A run starts only from Waiting, Canceled or an error state; from any other state,
			// including Done, the call does nothing.
			if (_currentState == ActionState.Waiting || _currentState == ActionState.Canceled || _currentState >= ActionState.Error_Unknown)
			{
				// The list is rebuilt from scratch, so an earlier run's per-file progress is
				// dropped.
				_currentTransfers.Clear();
				
				// Settings are read once per call and copied into every item.
				string destinationDir = PrefDestPath();
				string destinationApp = PrefDestAppName();
				
				foreach (IRSourceFile sfile in sourceFiles)
				{
					IRTransferItem item = new IRTransferItem();
					item.SourcePath = sfile.Path;
					string fname    = Path.GetFileName(sfile.Path);
					// With targetDir "Photos", source "C:\x\a.jpg" becomes
					// "/Documents/Photos/a.jpg".
					item.DestinationPath = destinationDir + "/" + fname;
					item.DestinationService = destinationApp;
					item.BytesTransfered = 0;
					// A source file missing by now counts as empty; thread_HandleTransfer reports
					// it when its turn comes.
					FileInfo info = new FileInfo(sfile.Path);
					item.FileSize = info.Exists ? info.Length : 0;
					item.TriedTransfer = false;
					
					_currentTransfers.Add(item);
				}
			
				_stopThreadNow    = false;
				// A slot granted in an earlier run is not held any more.
				MarkedByTrafficCop = false;
				// The state is set before the thread starts, so its first pass runs
				// thread_HandleWaitInLine.
				ChangeStateAndNotify(ActionState.WaitingInLine);
				_transferThread   = new Thread(TransferThread);
				_transferThread.Start();	
			}
		}

		/// <summary>
		/// Appends items under the lock, so a running thread reaches them because it takes the
		/// first untried item each pass. A new thread is started only when the device is Done; in
		/// other states the items are only added.
		/// </summary>
		public void AddFiles(IEnumerable<IRSourceFile> sourceFiles)
		{
			string destinationDir = PrefDestPath();
			string destinationApp = PrefDestAppName();

			lock (_currentTransfers)
			{
				foreach (IRSourceFile sfile in sourceFiles)
				{
					IRTransferItem item = new IRTransferItem();
					item.SourcePath         = sfile.Path;
					string fname            = Path.GetFileName(sfile.Path);
					item.DestinationPath    = destinationDir + "/" + fname;
					item.DestinationService = destinationApp;
					item.BytesTransfered    = 0;
					var info                = new FileInfo(sfile.Path);
					item.FileSize           = info.Length;
					item.TriedTransfer      = false;
					
					_currentTransfers.Add(item);
					
					// Keeps the overall total current, so fractions are right before the next
					// progress update.
					_overallTotalBytes += item.FileSize;
				}
			}
			
			if (_currentState == ActionState.Done)
			{                                            
				_stopThreadNow    = false;
				// Goes straight to Transfering, skipping the slot request, blacklist check and
				// destination checks.
				ChangeStateAndNotify(ActionState.Transfering);
				_transferThread   = new Thread(TransferThread);
				_transferThread.Start();	
            }
			UpdateTimeMeasures();
			NotifyPropertiesChanged(new string[] {
				"OverallFractionDone", "CurrentFractionDone", "CurrentBytesTransferred", "TotalBytesToTransfer", "CurrentFileSize",
				"TransferRateStr", "EstimateTimeLeftStr", "TimeElapseStr"});
		}

		public void StopTransfer()
		{
			// A finished run stays Done rather than turning into Canceled.
			if (_currentState == ActionState.Done)
			{
				return;
			}

			// stop the thread
			_stopThreadNow = true;
			if (_iOSDevice != null)
			{
				_iOSDevice.CancelTransfer();
			}
			if (_transferThread != null) 
			{
				// Waits at most one second; the reference is dropped either way so a later start
				// is possible, and a thread still running then ends at its next check.
				_transferThread.Join(1000);
			}
			
			_transferThread = null;
			
			// Canceled is also a state from which StartTransfers may begin again.
			ChangeStateAndNotify(ActionState.Canceled);
		}
		
		/// <summary>
		/// Turns on _stopThreadNow, then calls join and waits for the thread to terminate naturally.
		/// </summary>
		private void StopThreadAndWaitForJoin()
		{
			if (_transferThread != null)
			{
				_stopThreadNow = true;
				// Waits at most five seconds, and unlike StopTransfer it leaves _transferThread
				// set.
				_transferThread.Join(5000);
			}
		}

		/// <summary>
		/// Each pass runs one step for the current state and picks up any state change on the next
		/// pass. The loop ends when the stop flag is set, when another thread has taken this one's
		/// place, or on Done and every other state with no step of its own.
		/// </summary>
		private void TransferThread()
		{
			while (_stopThreadNow == false && _transferThread == Thread.CurrentThread)
			{
				switch (_currentState)
				{
				case ActionState.WaitingInLine:
					thread_HandleWaitInLine();
					break;
				case ActionState.ConfirmingDestination:
					thread_HandleConfirmDest();
					break;
				case ActionState.Transfering:
					thread_HandleTransfer();
					break;
				case ActionState.Done:
				default:
					thread_HandleDone();
					break;
				}

				// In WaitingInLine, this makes the thread ask IRDeviceManager for a slot about
				// every 10 ms.
				Thread.Sleep(10);
			}
			
			// Clearing the reference lets StartTransfers or AddFiles create a new thread; one they
			// have created already keeps its reference.
			Interlocked.CompareExchange(ref _transferThread, null, Thread.CurrentThread);
		}

		private static string PrefDestAppName()
		{
			// The bundle ID names the app whose folder receives the files; it becomes every item's
			// DestinationService.
			return Settings.Default.bundleID;
		}

		private static string PrefDestPath()
		{
			// With targetDir "Photos", this gives "/Documents/Photos".
			return "/Documents/" + Settings.Default.targetDir;
		}

		private void thread_HandleWaitInLine()
		{
			// The blacklist is checked before a slot is requested, so a listed device ends here
			// without taking a slot.
			if (IRDeviceManager.Instance.IsDeviceBlacklisted(this))
			{
				ChangeStateAndNotify(ActionState.DeviceBlacklisted);
				return;
			}
			// Without a slot the state stays WaitingInLine and the next pass asks again.
			if (IRDeviceManager.Instance.IsDeviceOkayToBegin(this))
			{
				ChangeStateAndNotify(ActionState.ConfirmingDestination);
			}
		}

		private void thread_HandleConfirmDest()
		{
			string app = PrefDestAppName();
			string dir = PrefDestPath();
			// HandleDisconnect may drop the handle while this step runs, so the step keeps its own.
			IDIDevice iOSDevice = _iOSDevice;
			// Makes up to 11 creation attempts, one plus ten retries 400 ms apart, or about 4
			// seconds.
			if (iOSDevice.Exists(dir, app) == false)
			{
				int countDown = 10;
				bool created = iOSDevice.CreateDirectory(dir, app);
				while (created == false && countDown > 0)
				{
					Thread.Sleep(400);
					created = iOSDevice.CreateDirectory(dir, app);
					countDown--;
				}

				if (created == false)
				{
					ChangeStateAndNotify(ActionState.Error_NoAppOrNoAccess);
					return;
				}
			}

			// Deletes each entry GetContents returns, joining its name onto the folder path.
			if (Settings.Default.eraseTargetDirBeforeTransfer)
			{
				foreach (string child in iOSDevice.GetContents(dir, app, false))
				{
					string path = dir + "/" + child;
					iOSDevice.DeleteFile(path, app, false);
				}
			}

			// verify that we have enough capacity on the device
			long overallBytesTransferring = 0;
			// Sums every item's size, whether or not a later step skips that file.
			lock (_currentTransfers)
			{
				foreach (IRTransferItem item in _currentTransfers)
				{
					overallBytesTransferring += item.FileSize;
				}
			}
			
			// For example, 500,000,000 bytes free against 600,000,000 queued ends in
			// Error_NotEnoughSpace, and the loop stops.
			if (iOSDevice.getFreeDeviceCapacity() < overallBytesTransferring)
			{
				ChangeStateAndNotify(ActionState.Error_NotEnoughSpace);
				return;
			}
			
			// we're in the clear, blast off!
			_allTransferStartTime         = DateTime.UtcNow;
			// Forces a fresh baseline, so the first rate does not measure from an earlier run's
			// time.
			_lastTransferUpdateTime       = DateTime.MinValue;
			ChangeStateAndNotify(ActionState.Transfering);
		}

		private void thread_HandleTransfer()
		{
			IRTransferItem nextTransfer = null;
			// HandleDisconnect may drop the handle while this step runs, so the step keeps its own.
			IDIDevice iOSDevice = _iOSDevice;
			// Counts the items passed over before the first untried one, so the third item yields
			// 3.
			int transferItemIndex = 1;
			
			lock (_currentTransfers)
			{	foreach (IRTransferItem item in _currentTransfers)
				{
					// TriedTransfer is set before copying, so a file that failed or was skipped is
					// not picked again.
					if (item.BytesTransfered == 0 && item.TriedTransfer == false)
					{
						nextTransfer = item;
						break;
					}
					
					transferItemIndex++;
				}
			}

			// No untried item is left, so every file has been handled.
			if (nextTransfer == null)
			{
				lock (_currentTransfers)
				{
					_currentTransferItem = "";
					// A file's last progress update may fall short of its full size, so the
					// fractions done are completed here.
					_overallBytesSoFar = _overallTotalBytes;
				}
				
				// done!
				ChangeStateAndNotify(ActionState.Done);
				NotifyPropertyChanged("OverallFractionDone");

				return;
			}
			
			nextTransfer.TriedTransfer = true;
			// A missing source ends the run in an error state, and later items are not attempted.
			if (File.Exists(nextTransfer.SourcePath) == false) 
			{
				lock(_currentTransfers)
				{
					_currentTransferItem = "";
					
				}
				ChangeStateAndNotify(ActionState.Error_SourceBlockedOrMissing);
				return;
			} 
			else 
			{
				lock (_currentTransfers)
				{
					_currentTransferItem = Path.GetFileName(nextTransfer.SourcePath);
					_currentFileNum      = transferItemIndex;
				}
				NotifyPropertiesChanged(new string[] {"CurrentFileName", "CurrentFileNum"});
			}
			
			bool proceedWithTransfer = true;
			if (iOSDevice.Exists(nextTransfer.DestinationPath, nextTransfer.DestinationService))
			{
				// An existing file that may not be overwritten is credited as fully sent, so the
				// overall fraction can still reach 1.
				if (Settings.Default.ifExistsAutoOverwrite == false)
				{
					proceedWithTransfer = false;
					nextTransfer.BytesTransfered = nextTransfer.FileSize;
					// HandleTransferUpdate later recomputes this sum from the items, which now
					// hold this file's full size.
					_overallBytesSoFar += nextTransfer.FileSize;
				}
			}
			
			// After a successful copy the state stays Transfering, and the next pass takes the
			// next item.
			if (proceedWithTransfer)
			{
				int retry = 5;
				// This is set on IDIDevice itself rather than on one handle; whether to overwrite
				// has already been decided above.
				IDIDevice.AskBeforeOverwritingSameFile = false;
				// Up to 5 attempts, 100 ms apart. After the last failure the device is in an error
				// state; a stopped or replaced thread tries no more and reports nothing.
				while (!iOSDevice.CopyFromComputerToDevice(nextTransfer.SourcePath, nextTransfer.DestinationPath, nextTransfer.DestinationService))
				{
					retry--;
					if (_stopThreadNow || _transferThread != Thread.CurrentThread)
						break;
					if (retry <= 0)
					{
						ChangeStateAndNotify(ActionState.Error_Unknown);
						break;
					}
					Thread.Sleep(100);
				}
			}
		}

		private void thread_HandleDone()
		{
			// Done, a block or an error ends this thread's loop; AddFiles starts a new thread if more
			// files arrive, and that thread keeps running.
			Interlocked.CompareExchange(ref _transferThread, null, Thread.CurrentThread);
		}

		/// <summary>
		/// The rate comes from bytes added since the previous call. For example, 2,000,000 more
		/// bytes in 0.5 s gives 4,000,000 B/s, and 8,000,000 bytes left then gives 2 seconds. With
		/// no new bytes, the previous estimates stay.
		/// </summary>
		private void UpdateTimeMeasures()
		{
			DateTime now = DateTime.UtcNow;
			if (_lastTransferUpdateTime == DateTime.MinValue)
			{
				// The "first" call
				_lastTransferUpdateTime       = now;
				_estimBytesPerSecond          = 0;
				_estimSecondsRemaining        = 0;
				_lastTransferUpdateByteTotal  = _overallBytesSoFar;
				return;
			}
			
			TimeSpan dT         = now - _lastTransferUpdateTime;
			double   dSeconds   = dT.TotalSeconds;
			long     dBytes     = _overallBytesSoFar - _lastTransferUpdateByteTotal;
			double   estimBytes = 0;
			
			if (dSeconds > 0)
			{
				estimBytes      = dBytes / dSeconds;
			}
			if (estimBytes > 0)
			{
				double estimSecondsRemaining  = (this._overallTotalBytes - this._overallBytesSoFar) / estimBytes;
				lock (_currentTransfers)
				{
					_estimBytesPerSecond          = estimBytes;
					_estimSecondsRemaining        = estimSecondsRemaining;
				}
			}
			
			_lastTransferUpdateByteTotal  = _overallBytesSoFar;
			_lastTransferUpdateTime       = now;

			// Elapsed time is not updated on the baseline path above, which returns early.
			_elapsedSeconds = (now - _allTransferStartTime).TotalSeconds;
		}
		
		public void HandleDisconnect()
		{
			// Stopping first shows Canceled; then the handle is dropped, while running steps keep
			// their own copy.
			StopTransfer();
			_iOSDevice = null;
		}

		#region INotifyPropertyChanged implementation

		public event PropertyChangedEventHandler PropertyChanged;

           /// <summary>
           /// For Updating Progress Bars
           /// </summary>
		public void NotifyPropertiesChanged(IEnumerable<string> names)
		{
			try
			{
                // The handler is checked on the calling thread, but the event is raised inside the
                // lambda on the main thread.
                if (PropertyChanged != null)
                {
					IRMainWindow.InvokeOnMain (false, true, () => {
						foreach (string name in names)
						{
							PropertyChanged(this, new PropertyChangedEventArgs(name));
						}
					});
                }
			}
			catch (Exception err)
			{
				// Failures that reach here are logged and not rethrown, so the caller, often the
				// transfer thread, carries on.
				Console.WriteLine("Err updating properties: " + err.ToString());
			}
		}

		public void NotifyPropertyChanged(string name)
    	{
			try
			{
				IRMainWindow.InvokeOnMain (false, true, () => {
	                // Here the handler check runs inside the lambda, on the main thread.
	                if (PropertyChanged != null)
	                {
	                    PropertyChanged(this, new PropertyChangedEventArgs(name));
	                }
				});
			}
			catch (Exception err)
			{
				Console.WriteLine("Err updating property: " + err.ToString());
			}
		}		

		#endregion
	}
}

/*
 * Wraps one file chosen as a transfer source and reads its creation time and size from disk for
 * display. Each value is read on first access and then cached, so later changes to the file do not
 * show.
 */
using System;
using System.ComponentModel;
using System.IO;

using BDUT.Utilities;

namespace BDUT.Backend
{
	public class IRSourceFile : INotifyPropertyChanged
	{
		private readonly string _path;
		private DateTime? _dateCreated;
		private string _fileSizeStr;

		public IRSourceFile(string filePath)
		{
			_path = filePath;
		}

		#region INotifyPropertyChanged Implementation
		public event PropertyChangedEventHandler PropertyChanged;
		public void NotifyPropertyChanged(string name)
		{
			try
			{
				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs(name));
				}
			}
			catch (Exception err)
			{
				Console.WriteLine("Err updating property: " + err.ToString());
			}
		}
		#endregion

		public string Path
		{
			get { return _path; }
		}

		public DateTime DateCreated
		{
			get 
			{
				if (_dateCreated.HasValue == false)
				{
					_dateCreated = File.GetCreationTime(_path);
				}

				return _dateCreated.Value;
			}
		}

		/// <summary>
		/// Stays 0 until FileSizeStr is first read, which sets it.
		/// </summary>
		public long FileLength { get; set; }
		
		public string FileSizeStr
		{
			get
			{
				// A null text means the size has not been read yet; after the first read, the
				// cached text is returned without touching the disk.
				if (_fileSizeStr == null)
				{
					var info = new FileInfo(_path);
					FileLength = info.Length;
					_fileSizeStr = MPUtilities.getSizeAsString((ulong)FileLength);
				}

				return _fileSizeStr;
			}			
		}
	}
}

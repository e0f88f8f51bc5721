/*
 * Holds the one shared, observable list of source files, so a bound view sees additions and
 * removals. IRDeviceManager hands this list to each device when transfers start.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace BDUT.Backend
{
	public class IRSourceFileManager : INotifyPropertyChanged
	{
		private ObservableCollection<IRSourceFile> _sourceFiles = new ObservableCollection<IRSourceFile>(); 

		private IRSourceFileManager() { }

		/// <summary>
		/// Built when the type is first used; the private constructor means this is the only
		/// instance.
		/// </summary>
		private static IRSourceFileManager _singleton = new IRSourceFileManager();

		public static IRSourceFileManager Instance
		{
			get { return _singleton; }
		}

		public ObservableCollection<IRSourceFile> SourceFiles
		{
			get { return _sourceFiles; }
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
			catch (System.Exception err)
			{
				System.Console.WriteLine("Err updating property: " + err.ToString());	
			}
		}
		#endregion
	}
}

/*
 * Keeps at most one about window open, created on first use of SharedInstance and labelled with
 * the executing assembly's version. ShowAboutWindow shows and focuses that instance, and
 * Window_Closed_1 drops the cached reference so that the next call builds a new window, because
 * WPF cannot show a closed window again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;

namespace BDUT.UI.About
{
	/// <summary>
	/// Interaction logic for IRAboutWindow.xaml
	/// </summary>
	public partial class IRAboutWindow : Window
	{
		#region Private Members

		private static IRAboutWindow _sharedInstance;

		#endregion

		#region Public Members

		public static IRAboutWindow SharedInstance
		{
			get
			{
				if (_sharedInstance == null)
					_sharedInstance = new IRAboutWindow();

				return _sharedInstance;
			}
		}

		#endregion

		#region Constructors

		public IRAboutWindow()
		{
			InitializeComponent();

            lbl_version.Content = string.Format("Version: {0}",Assembly.GetExecutingAssembly().GetName().Version.ToString());
		}

		#endregion

		#region Event Handlers

		private void btn_Close_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		#endregion

		#region Public Methods

		public static void ShowAboutWindow()
		{
			SharedInstance.Show();
			SharedInstance.Focus();
		}

		#endregion

        private void Window_Closed_1(object sender, EventArgs e)
        {
            // Clearing the reference here means SharedInstance creates a new window the next time
            // it is read.
            _sharedInstance = null;
        }
	}
}

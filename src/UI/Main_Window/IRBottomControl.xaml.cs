/*
 * Drives the main window's bottom Go button: a click checks that source files exist and that
 * registration is not DemoExpired, then sets the device manager's transfer state to
 * ReadyToTransfer. UpdateGoButton maps the current transfer state and the source file count to a
 * label and colour. A static reference to the most recently constructed instance lets other
 * controls refresh the button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BDUT.UI.Main_Window
{
    public partial class IRBottomControl : UserControl
    {
        /// <summary>
        /// Set by the constructor, so each new instance replaces the previous one; it stays null
        /// until one is constructed.
        /// </summary>
        private static IRBottomControl _sharedInstance;

        public static IRBottomControl SharedInstance
        {
            get
            {
                return _sharedInstance;
            }
        }

        public IRBottomControl()
        {
            _sharedInstance = this;

            InitializeComponent();
        }

        private void btn_Go_Click_1(object sender, RoutedEventArgs e)
        {
            if (Backend.IRSourceFileManager.Instance.SourceFiles.Count <= 0)
            {
                MessageBox.Show("You must add files to the source file list before activating the transfer.");
                return;
            }

            if (Registration.IRRegistrationManager.RegistrationStatus == Registration.IRRegistrationManager.IRRegistrationStatus.DemoExpired)
            {
                // The message and the registration window are queued on the dispatcher rather than
                // shown inline, so the click handler returns first.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show("Please register Bulk Device USB Transfer.");

                    Registration.IRRegistrationWindow.SharedInstance.Show();
                }));

                return;
            }

            // Only reached when there is at least one source file and the registration status is
            // anything other than DemoExpired.
            Backend.IRDeviceManager.Instance.CurrentTransferState = Backend.IRDeviceManager.TransferState.ReadyToTransfer;

            UpdateGoButton();
        }

        public void UpdateGoButton()
        {
            int sourceFilesCount = Backend.IRSourceFileManager.Instance.SourceFiles.Count;

            // These defaults stay in place for any transfer state that the switch does not match.
            string btnText = "Go";

            SolidColorBrush btnColor = Brushes.LightGray;

            switch (Backend.IRDeviceManager.Instance.CurrentTransferState)
            {
                case Backend.IRDeviceManager.TransferState.Waiting:

                    // For example, Waiting with 3 source files gives "Start" on blue, and Waiting
                    // with 0 gives "Not Ready" on gray.
                    if (sourceFilesCount > 0)
                    {
                        btnText = "Start";
                        btnColor = Brushes.DeepSkyBlue;
                    }
                    else            // no source files, can't transfer
                    {
                        btnText = "Not Ready";
                        btnColor = Brushes.LightGray;
                    }

                    break;
                case Backend.IRDeviceManager.TransferState.ReadyToTransfer:

                    btnText = "Active";
                    btnColor = Brushes.LightGreen;

                    break;
                case Backend.IRDeviceManager.TransferState.Error_NoSourcePath:

                    btnText = "Error (no source)";

                    btnColor = Brushes.Red;
                    break;
                case Backend.IRDeviceManager.TransferState.Error_MobileDevice:

                    btnText = "Device Error";

                    btnColor = Brushes.Red;
                    break;
            }


            // The button is changed through the dispatcher so that callers do not have to be on
            // the control's UI thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                btn_Go.Content = btnText;
                btn_Go.Background = btnColor;
            }));
        }
    }
}

/*
 * Shows and edits the general transfer settings through one shared window. ShowPrefsWindow shows
 * it and copies the current settings into its controls on every call; Done validates the maximum
 * device count, writes every control back and saves, while Cancel closes without saving. Closing
 * clears the shared instance so the next call builds a new window, and the blacklist button opens
 * the separate device window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BDUT.Properties;
using BDUT.UI.Preferences;

namespace BDUT.UI.Preferences
{
    /// <summary>
    /// Interaction logic for IRPreferencesWindow.xaml
    /// </summary>
    public partial class IRPreferencesWindow : Window
    {
        /// <summary>
        /// singleton instance
        /// </summary>
        private static IRPreferencesWindow _sharedInstance = null;
        /// <summary>
        /// Creates the window on first access; after Window_Closed_1 clears the field, the next
        /// access creates a new one.
        /// </summary>
        public static IRPreferencesWindow SharedInstance
        {
            get
            {
                if (_sharedInstance == null)
                {
                    _sharedInstance = new IRPreferencesWindow();
                }
                return _sharedInstance;
            }
        }

        public static void ShowPrefsWindow()
        {
            // Controls are filled after Show on every call, so reopening a window that is already
            // showing discards unsaved edits.
            SharedInstance.Show();
            SharedInstance.Focus();

            //set prefs
            SharedInstance.tb_bundleIdentifier.Text = Settings.Default.bundleID;
            SharedInstance.tb_transferDir.Text = Settings.Default.targetDir;
            SharedInstance.chkbx_eraseTargetDirBeforeTransfer.IsChecked = Settings.Default.eraseTargetDirBeforeTransfer;
            SharedInstance.rbtn_autoOverwrite.IsChecked = Settings.Default.ifExistsAutoOverwrite;
            SharedInstance.chkbx_checkForUpdatesOnStart.IsChecked = Settings.Default.CheckForUpdatesAtStartup;
            SharedInstance.chkbx_limitDevicesAtSameTime.IsChecked = Settings.Default.DoLimitNumDevices;
            SharedInstance.tb_maxDeviceTransfers.Text = Settings.Default.DeviceLimitNumber.ToString();

            // Same enable logic as the checkbox click handler, applied here to the value just
            // loaded from settings.
            if (SharedInstance.chkbx_limitDevicesAtSameTime.IsChecked == false)
            {
                SharedInstance.lbl_maxTransfers.IsEnabled = false;
                SharedInstance.lbl_maxTransfers.Foreground = Brushes.Gray;
                SharedInstance.tb_maxDeviceTransfers.IsEnabled = false;
            }
            else
            {
                SharedInstance.lbl_maxTransfers.IsEnabled = true;
                SharedInstance.lbl_maxTransfers.Foreground = Brushes.Black;
                SharedInstance.tb_maxDeviceTransfers.IsEnabled = true;
            }
        }

        /// <summary>
        /// constructor
        /// </summary>
        public IRPreferencesWindow()
        {
            InitializeComponent();
        }

        private void btn_done_Click_1(object sender, RoutedEventArgs e)
        {
            Int32 maxNumDevices;
            // Validation runs before any setting is written, so bad input saves nothing; "0", "-3"
            // or "abc" show the message, reset the box to 10 and leave the window open.
            if (!Int32.TryParse(tb_maxDeviceTransfers.Text, out maxNumDevices) || maxNumDevices <= 0)
            {
                MessageBox.Show("Max number of devices must be a number bigger than zero");
                tb_maxDeviceTransfers.Text = "10";
                return;
            }

            // Every field is written back, including the device limit even when limiting is
            // unchecked.
            Settings.Default.bundleID = tb_bundleIdentifier.Text;
            Settings.Default.targetDir = tb_transferDir.Text;
            Settings.Default.eraseTargetDirBeforeTransfer = (Boolean)chkbx_eraseTargetDirBeforeTransfer.IsChecked;
            Settings.Default.ifExistsAutoOverwrite = (Boolean)rbtn_autoOverwrite.IsChecked;
            Settings.Default.CheckForUpdatesAtStartup = (Boolean)chkbx_checkForUpdatesOnStart.IsChecked;
            Settings.Default.DoLimitNumDevices = (Boolean)chkbx_limitDevicesAtSameTime.IsChecked;
            Settings.Default.DeviceLimitNumber = maxNumDevices;

            // Save writes the values so they survive a restart.
            Settings.Default.Save();

            this.Close();
        }

        private void btn_cancel_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closed_1(object sender, EventArgs e)
        {
            // A closed window cannot be shown again, so the field is cleared for SharedInstance to
            // build a fresh one.
            _sharedInstance = null;
        }

        private void chkbx_limitDevicesAtSameTime_Click_1(object sender, RoutedEventArgs e)
        {
            // Unchecking only disables and greys the label and box; the number in the box is still
            // validated and saved by Done.
            if (chkbx_limitDevicesAtSameTime.IsChecked == false)
            {
                lbl_maxTransfers.IsEnabled = false;
                lbl_maxTransfers.Foreground = Brushes.Gray;
                tb_maxDeviceTransfers.IsEnabled = false;
            }
            else
            {
                lbl_maxTransfers.IsEnabled = true;
                lbl_maxTransfers.Foreground = Brushes.Black;
                tb_maxDeviceTransfers.IsEnabled = true;
            }
        }

        private void btn_blacklistDevices_Click_1(object sender, RoutedEventArgs e)
        {
            // The device window keeps its own settings and saves them only through its own OK
            // button, separately from Done here.
            IRBlacklistDevicePref.OpenBlacklistWindow();
        }

    }
}

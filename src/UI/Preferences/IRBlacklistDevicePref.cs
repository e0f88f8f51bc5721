/*
 * Edits the allow-all, blacklist or whitelist mode and the device list held in the application
 * settings, through one window shared by callers of OpenBlacklistWindow. Each open reloads the
 * window from settings: stored entries are split into ID and name for one grid, while devices
 * reported by IRDeviceManager fill a second grid, rebuilt whenever the manager raises a "Devices"
 * property change. Adding, deleting and clearing change only the in-memory list; nothing reaches
 * the settings until OK calls SaveSettings, which rewrites the whole stored list. Closing unhooks
 * the manager event and drops the shared instance, so the next open builds a new window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using BDUT.Properties;
using BDUT.Backend;
using BDUT.UI.Preferences;

namespace BDUT.UI.Preferences
{
    /// <summary>
    /// Interaction logic for IRBlacklistDevicePref.xaml
    /// </summary>
    public partial class IRBlacklistDevicePref : Window
    {
        /// <summary>
        /// Shared window, set by OpenBlacklistWindow and cleared in OnClosed, so that method reuses
        /// one live window until it is closed.
        /// </summary>
        static IRBlacklistDevicePref g_singleton = null;

        //members

        /// <summary>
        /// list of known devices
        /// </summary>
        List<IRBlacklistDevice> KnownDevices;

        /// <summary>
        /// list of blacklisted/whitelisted devices
        /// </summary>
        List<IRBlacklistDevice> BlacklistedDevices;

        /// <summary>
        /// constructor
        /// </summary>
        public IRBlacklistDevicePref()
        {
            InitializeComponent();
        }

        /// <summary>
        /// open the dialog window
        /// </summary>
        public static void OpenBlacklistWindow()
        {
            // A closed window cannot be shown again, so OnClosed nulls the field and a fresh
            // window is created here.
            if (g_singleton == null)
            {
                g_singleton = new IRBlacklistDevicePref();
            }

            // Setup runs on every open, even for a window that is already showing, so unsaved
            // edits are replaced by the saved settings.
            g_singleton.SetupFromPrefs();

            //display window
            g_singleton.Show();
        }

        #region methods

        /// <summary>
        /// setup the UI from the current saved prefs
        /// </summary>
        void SetupFromPrefs()
        {
            // Allow-all has no stored flag of its own; it is checked only when neither the
            // blacklist nor the whitelist flag is set.
            rb_allowAll.IsChecked = ((!Settings.Default.BlacklistDevices) && (!Settings.Default.WhitelistDevices));
            rb_blacklist.IsChecked = Settings.Default.BlacklistDevices;
            rb_whitelist.IsChecked = Settings.Default.WhitelistDevices;

            //collect blacklisted devices
            this.BlacklistedDevices = new List<IRBlacklistDevice>();
            // The stored collection is null until something has been saved; an empty one is
            // created so the loop below and the Clear in SaveSettings can use it.
            if (Settings.Default.BlacklistDeviceList == null)
            {
                Settings.Default.BlacklistDeviceList = new System.Collections.Specialized.StringCollection();
            }

            // Each entry is the 40-character ID followed by the name stored with it; a shorter
            // entry is taken whole as the ID. For example, 40 hex characters plus "Phone" gives
            // that ID and "Phone".
            foreach (String device in Settings.Default.BlacklistDeviceList)
            {
                //parse device id and device name
                String deviceID = device.Substring(0, Math.Min(40, device.Length));
                // A name known to the device manager takes precedence over the name stored after
                // the ID, which is used only as a fallback.
                String deviceName = IRDeviceManager.Instance.GetDeviceNameFromID(deviceID);
                if (deviceName == null)
                {
                    deviceName = "";
                    if (device.Length > 40)
                    {
                        deviceName = device.Substring(40);
                    }
                }

                IRBlacklistDevice bd = new IRBlacklistDevice();
                bd.DeviceID = deviceID;
                bd.DeviceName = deviceName;
                this.BlacklistedDevices.Add(bd);
            }

            // Setting ItemsSource to null first forces the grid to rebuild, because a plain List
            // raises no change notifications and reassigning the same reference would not refresh
            // it.
            dg_blacklistedDevices.ItemsSource = null;
            dg_blacklistedDevices.ItemsSource = this.BlacklistedDevices;

            //get current device list
            SetupCurrentDeviceList();

            // Removing before adding keeps exactly one subscription even though SetupFromPrefs
            // runs on every open of the same window.
            IRDeviceManager.Instance.PropertyChanged -= this.DeviceManager_PropertyChanged;
            IRDeviceManager.Instance.PropertyChanged += this.DeviceManager_PropertyChanged;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Unhooking stops the manager from calling into this closed window; clearing
            // g_singleton makes the next open create a new one.
            IRDeviceManager.Instance.PropertyChanged -= this.DeviceManager_PropertyChanged;
            g_singleton = null;
        }

        //handle events when device list changes
        void DeviceManager_PropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only changes to the Devices property rebuild the known-device grid; other property
            // changes are ignored.
            if (e.PropertyName == "Devices")
            {
                SetupCurrentDeviceList();
            }
        }

        /// <summary>
        /// get the current device list and display 
        /// </summary>
        void SetupCurrentDeviceList()
        {
            // The rebuild is queued on this window's dispatcher so it runs on the UI thread
            // whichever thread raised the event; BeginInvoke returns at once, so the grid updates
            // after the caller has returned.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (KnownDevices == null)
                {
                    KnownDevices = new List<IRBlacklistDevice>();
                }
                else
                {
                    KnownDevices.Clear();
                }

                // Each device is copied into a new IRBlacklistDevice, so the grid shows a snapshot
                // of ID and name taken at this moment.
                foreach (IRDevice device in IRDeviceManager.Instance.Devices)
                {
                    IRBlacklistDevice bd = new IRBlacklistDevice();
                    bd.DeviceID = device.DeviceID;
                    bd.DeviceName = device.DeviceName;

                    this.KnownDevices.Add(bd);
                }

                dg_knownDevices.ItemsSource = null;
                dg_knownDevices.ItemsSource = this.KnownDevices;



            }));

        }

        private void RadioButton_Click_1(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// when okay is clicked write the current values to prefs
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_okay_Click_1(object sender, RoutedEventArgs e)
        {
            //save settings
            SaveSettings();

            // Settings are written before closing; OnClosed then unhooks the manager event and
            // clears the shared instance.
            Close();
        }

        private void btn_clearAll_Click_1(object sender, RoutedEventArgs e)
        {
            // Only the in-memory list is emptied; the stored list keeps its entries unless OK
            // saves afterwards.
            this.BlacklistedDevices.Clear();
            dg_blacklistedDevices.ItemsSource = null;
            dg_blacklistedDevices.ItemsSource = this.BlacklistedDevices;
        }

        private void btn_clearSelected_Click_1(object sender, RoutedEventArgs e)
        {
            DeleteSelectedDevices();
        }

        private void btn_add_Click_1(object sender, RoutedEventArgs e)
        {
            //check hex string
            Boolean isValidHex = true;
            String deviceID = tb_deviceID.Text;
            // An ID must be exactly 40 characters, each 0-9, a-f or A-F; a 39-character string, or
            // one containing 'g', fails and shows the message below.
            if (deviceID.Length != 40)
            {
                isValidHex = false;
            }
            else
            {
                for (int i = 0; i < 40; ++i)
                {
                    Char ch = deviceID[i];
                    // The nested checks reject a character only when it lies outside all three
                    // ranges.
                    if (ch < '0' || ch > '9')
                    {
                        if (ch < 'a' || ch > 'f')
                        {
                            if (ch < 'A' || ch > 'F')
                            {
                                isValidHex = false;
                                break;
                            }
                        }
                    }
                }
            }

            if (isValidHex)
            {
                //check for device name
                String deviceName = IRDeviceManager.Instance.GetDeviceNameFromID(deviceID);
                // IDs the manager does not know are added with an empty name, so only the ID is
                // stored for them.
                if (deviceName == null)
                {
                    deviceName = "";
                }

                //check if device id exists
                Boolean found = false;
                // Matching is exact, case-sensitive string equality, so the same ID typed in upper
                // and lower case counts as two entries.
                foreach (IRBlacklistDevice device in BlacklistedDevices)
                {
                    if (device.DeviceID == deviceID)
                    {
                        found = true;
                        break;
                    }
                }

                // A duplicate ID is ignored without any message.
                if (!found)
                {
                    //add to list
                    IRBlacklistDevice bd = new IRBlacklistDevice();
                    bd.DeviceID = deviceID;
                    bd.DeviceName = deviceName;
                    this.BlacklistedDevices.Add(bd);

                    dg_blacklistedDevices.ItemsSource = null;
                    dg_blacklistedDevices.ItemsSource = this.BlacklistedDevices;
                }

            }
            else
            {
                MessageBox.Show("Valid iOS devices IDs are 40 characters of numbers and letters a-f");
            }


        }

        private void dg_knownDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //get selected device into text box
            IRBlacklistDevice bd = dg_knownDevices.SelectedItem as IRBlacklistDevice;
            if (bd != null)
            {
                // Selecting a known device only fills the ID box; the user still has to click add
                // to put it on the list.
                tb_deviceID.Text = bd.DeviceID;
            }

        }

        private void dg_blacklistedDevices_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.IsDown)
            {
                // Pressing Delete in the list grid removes its selected rows, the same as the
                // clear-selected button.
                if (e.Key == Key.Delete)
                {
                    DeleteSelectedDevices();
                }
            }
        }

        /// <summary>
        /// delete the devices selected in the blacklisted datagrid
        /// </summary>
        void DeleteSelectedDevices()
        {
            foreach (Object item in dg_blacklistedDevices.SelectedItems)
            {
                // Selected items that are not IRBlacklistDevice objects are skipped; Remove drops
                // the matching entry from the in-memory list.
                IRBlacklistDevice bd = item as IRBlacklistDevice;
                if (bd != null)
                {
                    BlacklistedDevices.Remove(bd);
                }
            }

            dg_blacklistedDevices.ItemsSource = null;
            dg_blacklistedDevices.ItemsSource = this.BlacklistedDevices;
        }


        /// <summary>
        /// save the current settings
        /// </summary>
        void SaveSettings()
        {
            //set blacklist prefs
            if (rb_blacklist.IsChecked.Value)
            {
                // Blacklist is checked first, then whitelist; with neither checked both flags are
                // cleared, which SetupFromPrefs reads back as allow-all.
                Settings.Default.BlacklistDevices = true;
                Settings.Default.WhitelistDevices = false;
            }
            else if (rb_whitelist.IsChecked.Value)
            {
                Settings.Default.BlacklistDevices = false;
                Settings.Default.WhitelistDevices = true;
            }
            else
            {
                Settings.Default.BlacklistDevices = false;
                Settings.Default.WhitelistDevices = false;
            }

            // The stored list is rebuilt from scratch so entries removed in the window also
            // disappear from settings.
            Settings.Default.BlacklistDeviceList.Clear();
            foreach (IRBlacklistDevice device in BlacklistedDevices)
            {
                // ID and name are joined with no separator, which is why SetupFromPrefs takes the
                // first 40 characters as the ID.
                String deviceEntry = device.DeviceID + device.DeviceName;
                Settings.Default.BlacklistDeviceList.Add(deviceEntry);
            }
            // Without Save the changes would stay in memory only and be lost when the application
            // exits.
            Settings.Default.Save();
        }


        #endregion

        private void btn_cancel_Click_1(object sender, RoutedEventArgs e)
        {
            // Cancel skips SaveSettings, so all edits are discarded and the next open reloads from
            // settings.
            Close();
        }


    }
}

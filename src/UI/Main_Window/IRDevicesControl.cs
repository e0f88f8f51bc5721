/*
 * Binds the device grid to the device manager's devices, and rebinds and refreshes it whenever the
 * manager raises PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace BDUT.UI.Main_Window
{
    public partial class IRDevicesControl : UserControl
    {
        public IRDevicesControl()
        {
            InitializeComponent();

            // If this throws, the exception is only written to the console, and the grid stays
            // unbound.
            try
            {
                dg_deviceList.ItemsSource = Backend.IRDeviceManager.Instance.Devices;
                Backend.IRDeviceManager.Instance.PropertyChanged += new PropertyChangedEventHandler(DeviceManager_PropertyChanged);
            }
            catch (Exception e)
            {
                Console.Out.WriteLine("Caught exception: {0}", e);
            }
        }

        private void DeviceManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            dg_deviceList.ItemsSource = Backend.IRDeviceManager.Instance.Devices;

            dg_deviceList.Items.Refresh();

            // The drag-files hint is visible only while the device list is empty.
            grid_DragFilesHere.Visibility = Backend.IRDeviceManager.Instance.Devices.Count > 0 ? Visibility.Hidden : Visibility.Visible;

            // Requires an IRBottomControl to have been constructed already.
            IRBottomControl.SharedInstance.UpdateGoButton();
        }
    }
}

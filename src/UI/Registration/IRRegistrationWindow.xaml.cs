/*
 * Stores the key the user types and checks it through IRRegistrationManager; on success the main
 * window's registration menu is refreshed and this window closes, otherwise it stays open for
 * another try.
 */
using System;
using System.Windows;
using BDUT.UI.Main_Window;

namespace BDUT.UI.Registration
{
    /// <summary>
    /// Interaction logic for IRRegistrationWindow.xaml
    /// </summary>
    public partial class IRRegistrationWindow : Window
    {
        private static IRRegistrationWindow _sharedInstance;

        public static IRRegistrationWindow SharedInstance
        {
            get
            {
                if (_sharedInstance == null)
                    _sharedInstance = new IRRegistrationWindow();

                return _sharedInstance;
            }
        }

        public IRRegistrationWindow()
        {
            InitializeComponent();
        }

        private void btn_register_Click_1(object sender, RoutedEventArgs e)
        {
            // The key is saved before the check, so a refused key still replaces the stored one.
            IRRegistrationManager.SetRegistryRegKey(tb_regKey.Text);

            if (IRRegistrationManager.RegistrationStatus == IRRegistrationManager.IRRegistrationStatus.IsRegistered)
            {
                MessageBox.Show("Thank you for registering Bulk Device USB Transfer.");
                IRMainWindow.SharedInstance.SetRegistrationMenuVisibility();
                Close();
            }
            else
            {
                MessageBox.Show("That registration key is not valid.");
            }
        }

        private void btn_cancel_Click_1(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed_1(object sender, EventArgs e)
        {
            // Clearing the field makes SharedInstance build a fresh window next time, since a
            // closed WPF window cannot be shown again.
            _sharedInstance = null;
        }
    }
}

/*
 * The application's main window, created once and registered as a static shared instance that
 * other code reaches through SharedInstance and InvokeOnMain to run work on its UI thread. At
 * construction it can start an automatic update check, builds the XAML content and sets menu
 * visibility from the registration status. Once loaded, it shows a trial or expired-trial message
 * according to that status. Menu handlers open the preferences, about, registration and licence
 * windows or web pages. Closing the window ends the whole process.
 */
using System;
using System.Runtime;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Threading;

using BDUT.UI.Preferences;
using BDUT.UI.Registration;
using BDUT.UI.About;
using BDUT.Utilities;

using MPUpdater_WPF;

namespace BDUT.UI.Main_Window
{
    /// <summary>
    /// Interaction logic for IRMainWindow.xaml
    /// </summary>
    public partial class IRMainWindow : System.Windows.Window, UpdaterCallback
    {
        public const string URL_UPGRADE = "http://www.vendor.example/enterprise/bulk-device-usb-transfer/upgrade.php";

        //instance variable - the instance of this window that we use
        private static IRMainWindow _sharedInstance;

        #region Main Window Updater Callback Delegate Methods
        /// <summary>
        /// Close is marshalled through the dispatcher with a blocking Invoke, so this callback can
        /// be made from any thread.
        /// </summary>
        void UpdaterCallback.finishedCheckingForUpdate(bool shouldCloseWindow)
        {
            if(shouldCloseWindow)
            {
                this.Dispatcher.Invoke(new Action(delegate()
                {
                    Close();
                }));
            }
        }
        #endregion
        
        #region Accessor Method for Shared Instance
        /// <summary>
        /// Holds the most recently constructed window and stays null until the constructor runs.
        /// </summary>
        public static IRMainWindow SharedInstance
        {
            get
            {
                return _sharedInstance;
            }
        }
        #endregion

        #region Invoke On Main

        /// <summary>
        /// With no window yet, there is no dispatcher to use: func runs synchronously on the
        /// calling thread only when alwaysInvoke is true, and is otherwise dropped. Once the window
        /// exists, async chooses between BeginInvoke, which queues func and returns at once, and
        /// Invoke, which blocks the caller until func has run on the UI thread.
        /// </summary>
        public static void InvokeOnMain(bool async, bool alwaysInvoke, Action func)
        {
            if (_sharedInstance == null)
            {
                if (alwaysInvoke)
                    func();
                return;
            }

            if (async)
                _sharedInstance.Dispatcher.BeginInvoke(func);
            else
                _sharedInstance.Dispatcher.Invoke(func);
        }

        #endregion

        #region Initializer
        public IRMainWindow()
        {
            // The instance is registered before anything else, so the update callback and
            // InvokeOnMain callers can reach this window during construction.
            IRMainWindow._sharedInstance = this;

            if (BDUT.Properties.Settings.Default.CheckForUpdatesAtStartup)
            {
                MPUpdater_WPF.Updater newUpdater = MPUpdater_WPF.Updater.New(new BitmapImage(new Uri("pack://application:,,,/BDUT-icon.ico")));
                // This window is passed as the callback, so the check's result comes back through
                // finishedCheckingForUpdate and may close the window.
                newUpdater.checkUrlForUpdateWithCallbackDelegate(URL_UPGRADE, this);
            }


            InitializeComponent();

            // The debug menu is collapsed on every start, whatever is declared in XAML.
            mi_DebugMenu.Visibility = Visibility.Collapsed;
            SetRegistrationMenuVisibility();
        }

        #endregion
        
        #region Demo Notice
        /// <summary>
        /// Runs on a worker thread but does all its work inside a blocking Invoke, so the message
        /// box is shown on the UI thread while the worker waits for it to be dismissed.
        /// </summary>
        private void DemoNotice_threadStart()
        {
            this.Dispatcher.Invoke(new Action(delegate()
            {
                int trialDaysLeft = IRRegistrationManager.DaysLeftInTrial();
                // Chooses the plural ending, so a count of 1 reads "1 day" and any other count, 0
                // included, reads "days".
                string trialDaysLeftSuffix = "s";

                if (trialDaysLeft == 1)
                {
                    trialDaysLeftSuffix = "";
                }


                
                MessageBox.Show(string.Format("This software is in demo mode and licensed for evaluation purposes only.  You have {0} day{1} remaining in the trial.", trialDaysLeft, trialDaysLeftSuffix),
                    "Bulk Device USB Transfer - DEMO MODE",
                    MessageBoxButton.OK);
            }));
        }

        private void DemoExpiredNotice_threadStart()
        {
            this.Dispatcher.Invoke(new Action(delegate()
            {
                MessageBox.Show("The trial for this software has expired.  Please register it now.",
                    "Bulk Device USB Transfer - DEMO EXPIRED",
                    MessageBoxButton.OK);
            }));
        }
        #endregion

        #region Event Handlers

        private void mi_Prefs_Click(object sender, RoutedEventArgs e)
        {
            IRPreferencesWindow.ShowPrefsWindow();
        }

        private void mi_Exit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #region Help Menu Items Click

        private void mi_About_Click(object sender, RoutedEventArgs e)
        {
            IRAboutWindow.ShowAboutWindow();
        }

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            // Each notice is started on its own thread, which queues the message box on the
            // dispatcher, so this handler returns without waiting for it. A registered status
            // shows nothing.
            switch (IRRegistrationManager.RegistrationStatus)
            {
                case IRRegistrationManager.IRRegistrationStatus.DemoExpired:
                    new Thread(new ThreadStart(this.DemoExpiredNotice_threadStart)).Start();
                break;

                case IRRegistrationManager.IRRegistrationStatus.IsNotRegistered:
                    new Thread(new ThreadStart(this.DemoNotice_threadStart)).Start();
                    break;
            }
        }

        #endregion


        private void mi_CheckForUpdates_Click_1(object sender, RoutedEventArgs e)
        {

            // Unlike the startup check, this passes no callback, so the result is never reported
            // back to this window.
            MPUpdater_WPF.Updater newUpdater = new MPUpdater_WPF.Updater(new BitmapImage(new Uri("pack://application:,,,/BDUT-icon.ico")));
            newUpdater.manualUpdateCheck(URL_UPGRADE);
        }

        public void SetRegistrationMenuVisibility()
        {
            // Queued with BeginInvoke, so callers on any thread return at once and the visibility
            // is applied later on the UI thread.
            Dispatcher.BeginInvoke(new Action(delegate()
            {
                if (IRRegistrationManager.RegistrationStatus == IRRegistrationManager.IRRegistrationStatus.IsRegistered)
                {
                    mi_RegistrationMenu.Visibility = Visibility.Collapsed;
                }
                else
                {
                    mi_RegistrationMenu.Visibility = Visibility.Visible;
                }
            }));
        }

        private void mi_BuyRegKey_Click_1(object sender, RoutedEventArgs e)
        {
            MPUtilities.OpenWebpageURL("http://www.vendor.example/enterprise/bulk-device-usb-transfer/buy-now/" + MPUtilities.utmString);
        }

        private void mi_RegisterNow_Click_1(object sender, RoutedEventArgs e)
        {
            IRRegistrationWindow.SharedInstance.ShowDialog();
        }

        private void mi_InstantRegister_Click_1(object sender, RoutedEventArgs e)
        {
            // Toggles the stored key between two values according to the current status, then
            // refreshes the registration menu so it matches the new status.
            if (IRRegistrationManager.RegistrationStatus == IRRegistrationManager.IRRegistrationStatus.IsRegistered)
            {
                IRRegistrationManager.SetRegistryRegKey("");
            }
            else
            {
                IRRegistrationManager.SetRegistryRegKey("XXXXX-XXXXX-XXXXX-XXXXX-XXXXX");
            }

            SetRegistrationMenuVisibility();
        }

        private void mi_ShowEULA_Click_1(object sender, RoutedEventArgs e)
        {
            new IREULAWindow().ShowDialog();
        }

        private void mi_GoToSelmelinCOM_Click_1(object sender, RoutedEventArgs e)
        {
            MPUtilities.OpenWebpageURL("http://www.vendor.example/" + MPUtilities.utmString);
        }

        private void mi_GoToBDUTWebpage_Click_1(object sender, RoutedEventArgs e)
        {
            MPUtilities.OpenWebpageURL("http://www.vendor.example/enterprise/bulk-device-usb-transfer/" + MPUtilities.utmString);
        }

        private void Window_Closed_1(object sender, EventArgs e)
        {
            // Ends the process with exit code 0 when this window closes, taking any other open
            // windows and running threads with it.
            System.Environment.Exit(0);
        }

        #endregion

    }

}

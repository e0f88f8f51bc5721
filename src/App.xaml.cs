using System.Windows;
using BDUT.Backend;

namespace BDUT
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // The device manager must exist before the main window, whose IRDevicesControl reads
            // IRDeviceManager.Instance in its constructor.
            IRDeviceManager.SetupManager(Dispatcher);

            base.OnStartup(e);
        }
    }
}

namespace BDUT.UI.Preferences
{
    /// <summary>
    /// One row of the device list window's grids.
    /// </summary>
    public class IRBlacklistDevice
    {
        public string DeviceID { get; set; }
        public string DeviceName { get; set; }
    }
}

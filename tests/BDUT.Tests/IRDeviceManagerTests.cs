/*
 * Checks IRDeviceManager.IsDeviceBlacklisted against the settings that choose between block-list
 * and allow-list mode, with each test running against its own empty device folder and the settings
 * reloaded afterwards.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Windows.Threading;
using BDUT.Backend;
using BDUT.Properties;
using Xunit;

namespace BDUT.Tests
{
    public class IRDeviceManagerTests : IDisposable
    {
        private const string ListedID = "0123456789abcdef0123456789abcdef01234567";
        private const string OtherID  = "fedcba9876543210fedcba9876543210fedcba98";

        private readonly string _root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public IRDeviceManagerTests()
        {
            // The device stand-in watches an empty folder, so no phone connects during the test.
            Directory.CreateDirectory(_root);
            // IDIDeviceManager reads Root from this variable on every poll, so the watch sees only
            // the empty folder.
            Environment.SetEnvironmentVariable("IDEVICE_ROOT", _root);
            IRDeviceManager.SetupManager(Dispatcher.CurrentDispatcher);
        }

        public void Dispose()
        {
            // Reload discards the in-memory setting changes the tests made, since they are never
            // saved.
            Settings.Default.Reload();
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// Neither mode blocks a listed ID, block-list mode blocks it, and allow-list mode blocks
        /// an ID missing from the list.
        /// </summary>
        [Theory]
        [InlineData(false, false, ListedID, false)]
        [InlineData(true, false, ListedID, true)]
        [InlineData(false, true, OtherID, true)]
        public void IsDeviceBlacklistedFollowsTheListMode(bool blockList, bool allowList, string deviceID, bool expected)
        {
            Settings.Default.BlacklistDevices = blockList;
            Settings.Default.WhitelistDevices = allowList;
            // An entry is an ID followed by a name, as in ListedID + "Phone".
            Settings.Default.BlacklistDeviceList = new StringCollection { ListedID + "Phone" };

            Assert.Equal(expected, IRDeviceManager.Instance.IsDeviceBlacklisted(new IRDevice(deviceID)));
        }

        [Fact]
        public void AnEntryShorterThanAnIDIsPassedOver()
        {
            Settings.Default.BlacklistDevices = true;
            Settings.Default.BlacklistDeviceList = new StringCollection { "Phone", ListedID + "Phone" };

            Assert.True(IRDeviceManager.Instance.IsDeviceBlacklisted(new IRDevice(ListedID)));
        }
    }
}

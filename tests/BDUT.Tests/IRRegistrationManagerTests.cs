/*
 * Tests IRRegistrationManager's trial and key logic on the real HKCU\Software\BDUT key; the
 * constructor saves and removes the stored key and trial start so each test starts as a first run,
 * and Dispose restores them.
 */
using System;
using System.Globalization;
using BDUT.UI.Registration;
using Microsoft.Win32;
using Xunit;

namespace BDUT.Tests
{
    public class IRRegistrationManagerTests : IDisposable
    {
        private const string RegistryPath = @"Software\BDUT";

        private readonly object _regKey;
        private readonly object _trialStart;

        public IRRegistrationManagerTests()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryPath))
            {
                _regKey = key.GetValue("RegKey");
                _trialStart = key.GetValue("TrialStart");
                key.DeleteValue("RegKey", false);
                key.DeleteValue("TrialStart", false);
            }
        }

        public void Dispose()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryPath))
            {
                Restore(key, "RegKey", _regKey);
                Restore(key, "TrialStart", _trialStart);
            }
        }

        private static void Restore(RegistryKey key, string name, object value)
        {
            // A null saved value means the value was absent before, so it is deleted rather than
            // written.
            if (value == null)
                key.DeleteValue(name, false);
            else
                key.SetValue(name, value);
        }

        [Fact]
        public void AFreshTrialHasThirtyDaysLeft()
        {
            // Reading the status stores today as the trial start, so the next call computes 30 - 0
            // = 30.
            Assert.Equal(IRRegistrationManager.IRRegistrationStatus.IsNotRegistered, IRRegistrationManager.RegistrationStatus);
            Assert.Equal(30, IRRegistrationManager.DaysLeftInTrial());
        }

        [Fact]
        public void TheTrialExpiresAfterThirtyDays()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryPath))
            {
                // Thirty-one days back gives 30 - 31 = -1, which DaysLeftInTrial clamps to 0, and
                // a count not above 0 means DemoExpired.
                key.SetValue("TrialStart", DateTime.Today.AddDays(-31).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            }

            Assert.Equal(IRRegistrationManager.IRRegistrationStatus.DemoExpired, IRRegistrationManager.RegistrationStatus);
            Assert.Equal(0, IRRegistrationManager.DaysLeftInTrial());
        }

        [Fact]
        public void TheDebugMenuKeyDoesNotRegister()
        {
            // The key check refuses this stored key, so the status falls back to the trial.
            IRRegistrationManager.SetRegistryRegKey("XXXXX-XXXXX-XXXXX-XXXXX-XXXXX");

            Assert.NotEqual(IRRegistrationManager.IRRegistrationStatus.IsRegistered, IRRegistrationManager.RegistrationStatus);
        }
    }
}

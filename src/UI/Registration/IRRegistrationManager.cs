using System;
using System.Globalization;
using Microsoft.Win32;
using LicenseServer;

namespace BDUT.UI.Registration
{
    /// <summary>
    /// Keeps the registration key and the first day of the trial in HKCU\Software\BDUT.
    /// </summary>
    public static class IRRegistrationManager
    {
        public enum IRRegistrationStatus { IsRegistered, IsNotRegistered, DemoExpired }

        private const string RegistryPath = @"Software\BDUT";
        private const string TrialStartFormat = "yyyy-MM-dd";
        private const int TrialDays = 30;

        /// <summary>
        /// Registered only when the stored key passes the key check; otherwise the trial decides.
        /// </summary>
        public static IRRegistrationStatus RegistrationStatus
        {
            get
            {
                string key;
                using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(RegistryPath))
                {
                    key = regKey.GetValue("RegKey") as string;
                }

                if (key != null && KeyValidator.IsValidKey(key))
                    return IRRegistrationStatus.IsRegistered;

                return DaysLeftInTrial() > 0 ? IRRegistrationStatus.IsNotRegistered : IRRegistrationStatus.DemoExpired;
            }
        }

        /// <summary>
        /// "" clears the key.
        /// </summary>
        public static void SetRegistryRegKey(string key)
        {
            using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(RegistryPath))
            {
                regKey.SetValue("RegKey", key);
            }
        }

        /// <summary>
        /// The trial runs 30 days from the first day this was asked, which is stored on the first
        /// call; never below 0.
        /// </summary>
        public static int DaysLeftInTrial()
        {
            using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(RegistryPath))
            {
                string trialStart = regKey.GetValue("TrialStart") as string;
                if (trialStart == null)
                {
                    trialStart = DateTime.Today.ToString(TrialStartFormat, CultureInfo.InvariantCulture);
                    regKey.SetValue("TrialStart", trialStart);
                }

                DateTime start = DateTime.ParseExact(trialStart, TrialStartFormat, CultureInfo.InvariantCulture);
                return Math.Max(0, TrialDays - (DateTime.Today - start).Days);
            }
        }
    }
}

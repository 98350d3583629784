namespace a
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using PelviRix;

    /// <summary>
    /// The licence provider of ScanLauncher. A stored key counts only when it decodes, through
    /// Crypto, to this machine's licence information. Without one it shows the registration
    /// dialog, checks again, and refuses.
    /// </summary>
    internal class LicenseKeyAttribute : LicenseProvider
    {
        /// <summary>
        /// The registration dialog stores an accepted key in this file beside the executable.
        /// </summary>
        public static readonly string KeyFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ScanHost.key");

        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            if (!IsValidKey(ReadKey()))
            {
                RegisterDialog.ShowMessage("No valid licence key is registered for this machine.");
                if (!IsValidKey(ReadKey()))
                {
                    throw new LicenseException(type, instance, "No valid licence key is registered for this machine.");
                }
            }
            return new KeyLicense(ReadKey());
        }

        /// <summary>
        /// The licence information of this machine and program, as name and value rows.
        /// </summary>
        public static List<KeyValuePair<string, string>> GetLicenseInfo()
        {
            return new Dictionary<string, string>
            {
                { "Product", "ScanHost" },
                { "Version", typeof(LicenseKeyAttribute).Assembly.GetName().Version.ToString() },
                { "Machine", Environment.MachineName },
                { "User", Environment.UserName }
            }.ToList();
        }

        public static string GetLicenseText()
        {
            return string.Join(Environment.NewLine, GetLicenseInfo().Select(row => row.Key + ": " + row.Value));
        }

        public static bool IsValidKey(string key)
        {
            try
            {
                return !string.IsNullOrEmpty(key) && Crypto.DecryptStringAES(key, AppSupport.pa(1647)) == GetLicenseText();
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string ReadKey()
        {
            return File.Exists(KeyFile) ? File.ReadAllText(KeyFile) : null;
        }

        private class KeyLicense : License
        {
            private readonly string key;

            public KeyLicense(string key)
            {
                this.key = key;
            }

            public override string LicenseKey
            {
                get { return key; }
            }

            public override void Dispose()
            {
            }
        }
    }
}

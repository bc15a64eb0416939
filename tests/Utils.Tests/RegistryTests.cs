using System;
using Microsoft.Win32;
using Xunit;

namespace Utils.Tests
{
    public class RegistryTests
    {
        [Fact]
        public void RegistryUtilsFindSeededKeysAndValues()
        {
            // A fresh GUID-named key per run keeps values seeded by an earlier or parallel run
            // from matching.
            string root = @"SOFTWARE\UtilsTests\" + Guid.NewGuid().ToString("N");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(root))
            {
                key.SetValue("Version", "1.2.3");
                using (RegistryKey a = key.CreateSubKey("0001")) { a.SetValue("DriverDesc", "Adapter A"); }
                using (RegistryKey b = key.CreateSubKey("0002")) { b.SetValue("DriverDesc", "Adapter B"); }
                using (RegistryKey c = key.CreateSubKey("0003")) { c.SetValue("DriverDesc", "Adapter A"); }
            }
            string hklmRoot = @"HKEY_LOCAL_MACHINE\" + root;
            Assert.Equal("1.2.3", RegistryUtils.FindRegistryKeyValue(hklmRoot, "Version"));
            // Only 0001 and 0003 hold "Adapter A", so the result is exactly those two full HKLM
            // paths, in subkey order.
            Assert.Equal(new[] { hklmRoot + @"\0001", hklmRoot + @"\0003" }, RegistryUtils.FindRegistryKeyByRecognizedValueMultiple(hklmRoot, "DriverDesc", "Adapter A"));
            // A missing HKLM root gives an empty result. The same path under HKEY_CURRENT_USER
            // must throw instead.
            Assert.Empty(RegistryUtils.FindRegistryKeyByRecognizedValueMultiple(hklmRoot + @"\None", "DriverDesc", "Adapter A"));
            Assert.Throws<Exception>(() => RegistryUtils.FindRegistryKeyByRecognizedValueMultiple(@"HKEY_CURRENT_USER\" + root, "DriverDesc", "Adapter A"));

            string userKey = @"Software\UtilsTests\" + Guid.NewGuid().ToString("N");
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(userKey))
            {
                key.SetValue("Other", "x");
                // The empty name sets the key's default value. That is what GetSubRegistryKeyValue
                // must return, not the named "Other".
                key.SetValue("", "default value");
            }
            Assert.Equal("default value", RegistryUtils.GetSubRegistryKeyValue(userKey));
            // A missing key gives an empty string, not null.
            Assert.Equal(string.Empty, RegistryUtils.GetSubRegistryKeyValue(userKey + @"\None"));
        }
    }
}

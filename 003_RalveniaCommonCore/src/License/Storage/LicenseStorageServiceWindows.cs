/*
 * Windows registry back end for license storage: string and binary values are read and written
 * under HKEY_CLASSES_ROOT subkeys named by path, and two more methods read fixed keys under
 * HKEY_LOCAL_MACHINE. Each method opens a key, does one read or write and closes it again.
 */
using Microsoft.Win32;

namespace Ralvenia.Common.Core.License.Storage
{
    public class LicenseStorageServiceWindows : ILicenseStorageService
    {
        private RegistryKey GetRegistryKeyMachineChain()
        {
            // Opens HKEY_LOCAL_MACHINE through the 64-bit view, so a 32-bit process reaches the
            // real key instead of the redirected one; ReadProductID uses it as its second attempt.
            return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
        }

        /// <summary>
        /// Returns true whenever the key exists, even if the value is absent, in which case value
        /// becomes null; if the key is missing, value keeps whatever the caller passed in.
        /// </summary>
        public bool GetStringInfo(string path, string name, ref string value)
        {
            bool success = false;
            RegistryKey registryKey = Registry.ClassesRoot.OpenSubKey(path, false);
            if (registryKey != null)
            {
                value = registryKey.GetValue(name)?.ToString();
                registryKey.Close();
                success = true;
            }
            return success;
        }

        public void PutStringInfo(string path, string name, string value)
        {
            // CreateSubKey opens the key or creates it, so the first write also creates the path
            // that the Get methods later open.
            RegistryKey registryKey = Registry.ClassesRoot.CreateSubKey(path);
            registryKey.SetValue(name, value);
            registryKey.Close();
        }

        /// <summary>
        /// Success needs both the key and a non-null value; a value of another type makes the cast
        /// throw InvalidCastException.
        /// </summary>
        public bool GetBinaryInfo2(string path, string name, ref byte[] value)
        {
            bool success = false;
            RegistryKey registryKey = Registry.ClassesRoot.OpenSubKey(path, false);
            if (registryKey != null)
            {
                value = (byte[])registryKey.GetValue(name);
                registryKey.Close();
                if (value != null)
                {
                    success = true;
                }
            }
            return success;
        }

        public void PutBinaryInfo2(string path, string name, byte[] value)
        {
            RegistryKey registryKey = Registry.ClassesRoot.CreateSubKey(path);
            registryKey.SetValue(name, value);
            registryKey.Close();
        }

        public string[] GetSubEntries(string path)
        {
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            // Reads subkey names of one fixed key under HKEY_LOCAL_MACHINE; if the key cannot be
            // opened the result is an empty array.
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\WPA", false);
            if (registryKey != null)
            {
                string[] subKeyNames = registryKey.GetSubKeyNames();
                if (subKeyNames != null)
                {
                    list.AddRange(subKeyNames);
                }
            }
            return list.ToArray();
        }

        public bool ReadProductID(out byte[] product)
        {
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(
                @"SOFTWARE\Microsoft\Windows NT\CurrentVersion",
                RegistryKeyPermissionCheck.ReadSubTree,
                System.Security.AccessControl.RegistryRights.ExecuteKey);

            // Tries the default registry view first and falls back to the 64-bit view only when no
            // value came back; returns true only when a byte array was obtained.
            product = (byte[])registryKey.GetValue("DigitalProductId");
            registryKey.Close();

            //https://stackoverflow.com/questions/15272045/getting-the-product-id-of-installed-windows-on-64-bit-machine
            //Registry key in HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion\DigitalProductId, where the product code is stored, is being redirected to HKLM\SOFTWARE\Wow6432Node\Microsoft\Windows NT\CurrentVersion
            //That's why the product code is there instead of the original location.

            if (product == null)
            {
                string valueKey = "DigitalProductId";
                string path = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

                var machineRegistry = GetRegistryKeyMachineChain();
                if (machineRegistry != null)
                {
                    registryKey = machineRegistry.OpenSubKey(path, false);
                }

                if (registryKey != null)
                {
                    product = (byte[])registryKey.GetValue(valueKey);
                    registryKey.Close();
                }
                else
                {
                    product = null;
                }
            }

            return (product != null);
        }
    }
}

/*
 * Decides whether a product is licensed or still in an evaluation period, and installs or removes
 * license keys, through a storage service that holds named string values under two paths and an
 * encoding service that checks keys and builds machine identifiers. Each instance is bound to one
 * License value, whose integer value indexes the four-entry name arrays, so it must be 0 to 3.
 * Validate first looks for a stored key and, without one, counts evaluation days from a timestamp
 * written on first run. Install either grants a one-time extension or authenticates and stores a
 * key, then clears any uninstall key; UnInstall stores an uninstall key and clears the product
 * key.
 */
using System;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.License.Storage;
using Ralvenia.Common.Core.License.Encoding;

namespace Ralvenia.Common.Core.License
{
    internal class LicenseKey : ILicenseKey
    {
        private const string StoragePath = "MelviNex";
        private const string TimePath = "System.Options";
        private const string ExtendKey = "Extension";
        private const string ExtendPassword = "extendmyeval";

        private readonly ILogSource logSource;
        private readonly ILicenseStorageService licenseStorageService;
        private readonly ILicenseEncodingService licenseEncodingService;

        private readonly License license;
        private readonly LicenseOptions[] options;
        private readonly string[] license_key;
        private readonly string[] uninstall_key;
        private readonly string[] time_key;
        /// <summary>
        /// Integer values of the accepted options; AuthenticateKey accepts a key only when the
        /// option number decoded from it, plus one, equals one of these.
        /// </summary>
        private readonly int[] opt_bits;

        public LicenseKey(ILogService logService, ILicenseStorageService licenseStorageService, ILicenseEncodingService licenseEncodingService,
            License license, LicenseOptions[] options)
        {
            logSource = logService.GetLogSource("LicenseKey");
            this.licenseStorageService = licenseStorageService;
            this.licenseEncodingService = licenseEncodingService;

            this.license = license;
            this.options = options;
            // All three name arrays are read with (int)license as the index, so a license value
            // outside 0..3 throws IndexOutOfRangeException wherever they are used.
            license_key = new string[4];
            license_key[0] = "PVOption";
            license_key[1] = "Options";
            license_key[2] = "Options2";
            license_key[3] = "Options3";
            uninstall_key = new string[4];
            uninstall_key[0] = "Uninstall";
            uninstall_key[1] = "Uninstall1";
            uninstall_key[2] = "Uninstall2";
            uninstall_key[3] = "Uninstall3";
            time_key = new string[4];
            time_key[0] = "bios2";
            time_key[1] = "bios";
            time_key[2] = "bios2x";
            time_key[3] = "bios3";
            opt_bits = new int[options.Length];
            for (int i = 0; i < opt_bits.Length; i++)
            {
                opt_bits[i] = (int)options[i];
            }
        }

        /// <summary>
        /// Returns true only when a stored key authenticates, with daysLeft -1; otherwise daysLeft
        /// is the evaluation days left, and 0 after a rejected key, a clock set back, or any
        /// exception. An empty stored key counts as no key.
        /// </summary>
        public bool Validate(out int daysLeft)
        {
            daysLeft = -1;
            bool result = false;

            DateTime dateTime;
            int num;
            int licenseType = (int)license;
            try
            {
                string text = null;
                string text2 = null;
                licenseStorageService.GetStringInfo(StoragePath, license_key[licenseType], ref text2);
                if (text2 == null || text2.Length == 0)
                {
                    licenseStorageService.GetStringInfo(TimePath, time_key[licenseType], ref text);
                    if (text == null)
                    {
                        // First run: the current time in the culture-dependent "G" format is
                        // stored with every character shifted up by 2, so '1' is stored as '3';
                        // the else branch shifts back by 2 and parses it.
                        string text3 = DateTime.Now.ToString("G");
                        int num3;
                        string text4 = "";
                        int num4;
                        for (num4 = text3.Length - 1, num3 = 0; num3 <= num4; num3++)
                        {
                            text4 += ((char)(text3[num3] + 2)).ToString();
                        }

                        licenseStorageService.PutStringInfo(TimePath, time_key[licenseType], text4);
                        dateTime = DateTime.Now;
                    }
                    else
                    {
                        string text5 = text;
                        string text6 = "";
                        int num5;
                        int num6 = text5.Length - 1;
                        for (num5 = 0; num5 <= num6; num5++)
                        {
                            text6 += ((char)(text5[num5] - 2)).ToString();
                        }

                        // Parsing uses the current culture, like the "G" format that wrote the
                        // value; text that does not parse throws and ends in the catch with
                        // daysLeft 0.
                        dateTime = DateTime.Parse(text6);
                    }

                    // Elapsed days are rounded: a start 10.6 days ago gives 11, so 30 - 11 = 19
                    // days left, or 109 once the extension marker is stored. A negative count
                    // means the clock now reads earlier than the stored start.
                    num = (int)Math.Round(DateTime.Now.Subtract(dateTime).TotalDays);
                    if (num < 0)
                    {
                        daysLeft = 0;
                        Log("License: Clock set back to " + DateTime.Now.ToString("G"));
                    }
                    else
                    {
                        daysLeft = 30 - num;
                        string text7 = null;
                        licenseStorageService.GetStringInfo(TimePath, ExtendKey, ref text7);
                        if (!string.IsNullOrEmpty(text7))
                        {
                            daysLeft += 90;
                        }
                        if (daysLeft < 0)
                        {
                            daysLeft = 0;
                        }
                    }
                    Log("License: Evaluation mode, " + daysLeft.ToString() + " days remaining.");
                }
                else
                {
                    bool flag2 = false;
                    // A stored key is authenticated again on every call, so a key the encoding
                    // service no longer accepts ends evaluation with 0 days.
                    AuthenticateKey(text2, ref flag2);
                    if (flag2)
                    {
                        daysLeft = -1;
                        result = true;
                    }
                    else
                    {
                        daysLeft = 0;
                    }
                }
            }
            catch (Exception innerEx)
            {
                logSource.Log(innerEx);
                daysLeft = 0;
            }

            return result;
        }

        /// <summary>
        /// Only the exact extension password takes the extension path; any other string is treated
        /// as a license key. Success clears the uninstall key, so IsUnInstalled turns false.
        /// </summary>
        public bool Install(string key)
        {
            bool isOkay = false;
            if (key == ExtendPassword)
            {
                AuthenticateExtension(ref isOkay);
            }
            else
            {
                AuthenticateKey(key, ref isOkay);
            }
            if (isOkay == true)
            {
                ClearUninstallKey();
            }

            return isOkay;
        }

        public bool UnInstall(string key)
        {
            int licenseType = (int)license;

            string uninstall_keyName = uninstall_key[licenseType];
            string currentUninstallKey = GetUnInstallKey();

            // An uninstall key is created only when none is stored, so repeated calls keep the
            // first one; if the system identifier is empty, nothing is stored but the product key
            // is still cleared and true is returned.
            if (string.IsNullOrEmpty(currentUninstallKey))
            {
                string systemId = GetSystemIdentifier();
                if (!string.IsNullOrEmpty(systemId))
                {
                    currentUninstallKey = licenseEncodingService.GetUnInstallKey(systemId);
                    licenseStorageService.PutStringInfo(StoragePath, uninstall_keyName, currentUninstallKey);
                }
            }
            
            licenseEncodingService.ClearProductKey(licenseType);

            return true;
        }

        /// <summary>
        /// Passes bCreate true to Key and discards the status, so after an exception the returned
        /// text is the fixed error message rather than an identifier.
        /// </summary>
        public string GetSystemIdentifier()
        {
            int licenseType = (int)license;

            int num = 0;
            return Key(licenseType, true, ref num);
        }

        public string GetLicenseKey()
        {
            int licenseType = (int)license;

            string result = null;
            licenseStorageService.GetStringInfo(StoragePath, license_key[licenseType], ref result);
            // A missing value or a missing path both give an empty string, never null.
            return result ?? string.Empty;
        }

        public string GetUnInstallKey()
        {
            int licenseType = (int)license;

            string result = null;
            licenseStorageService.GetStringInfo(StoragePath, uninstall_key[licenseType], ref result);
            return result ?? string.Empty;
        }

        /// <summary>
        /// Uninstalled means a non-empty uninstall key is stored; Install and ClearUninstallKey
        /// reset it to an empty string.
        /// </summary>
        public bool IsUnInstalled()
        {
            var unInstallKey = GetUnInstallKey();
            return !string.IsNullOrEmpty(unInstallKey);
        }

        public void ChangeNetwork(string networkName)
        {
            int licenseType = (int)license;
            licenseEncodingService.UpdateIdentifierForNetwork(licenseType, networkName);
        }


        /// <summary>
        /// The extension can be granted once per storage: if the marker is already present it
        /// fails, otherwise it writes "1", which Validate reads to add 90 days.
        /// </summary>
        private void AuthenticateExtension(ref bool isOkay)
        {
            string result = null;
            licenseStorageService.GetStringInfo(TimePath, ExtendKey, ref result);
            if (!string.IsNullOrEmpty(result))
            {
                isOkay = false;
                return;
            }
            isOkay = true;
            licenseStorageService.PutStringInfo(TimePath, ExtendKey, "1");
        }

        private void AuthenticateKey(string Key, ref bool Okay)
        {
            int licenseType = (int)license;

            try
            {
                int status = 0;
                int num = 0;
                // GetOptBit returns 0 on success and outputs an option number; that number plus
                // one must match opt_bits, so a decoded 2 is accepted when the options include the
                // value 3.
                int r = licenseEncodingService.GetOptBit(licenseType, Key, false, ref num, ref status);
                Okay = false;
                if (r == 0)
                {
                    num++;
                    int num2 = this.opt_bits.Length - 1;
                    for (int i = 0; i <= num2; i++)
                    {
                        if (num == this.opt_bits[i])
                        {
                            Okay = true;
                            break;
                        }
                    }
                }
                string text = null;
                licenseStorageService.GetStringInfo(StoragePath, this.license_key[licenseType], ref text);
                // A valid key is written only when none is stored or the stored one differs, so an
                // unchanged key causes no write. Any exception leaves Okay false.
                if (Okay)
                {
                    if (text == null)
                    {
                        licenseStorageService.PutStringInfo(StoragePath, this.license_key[licenseType], Key);
                    }
                    else if (text != Key)
                    {
                        licenseStorageService.PutStringInfo(StoragePath, this.license_key[licenseType], Key);
                    }
                }
            }
            catch (Exception innerEx)
            {
                logSource.Log(innerEx);
                Okay = false;
            }
        }

        private string Key(int App, bool bCreate, ref int Status)
        {
            string text = "";
            try
            {
                // Wraps KeyInt with the fixed arguments 1 and 1; on an exception Status becomes -3
                // and the returned text is a message instead of an identifier.
                Status = licenseEncodingService.KeyInt(App, 1, 1, bCreate, ref text);
            }
            catch (Exception innerEx)
            {
                logSource.Log(innerEx);
                Status = -3;
                text = "Exception reading computer ID";
            }

            return text;
        }

        private void ClearUninstallKey()
        {
            string currentKey = this.GetUnInstallKey();
            if (currentKey != null && ((currentKey.Length > 0)))
            {
                int licenseType = (int)license;
                // The value is overwritten with an empty string rather than deleted;
                // GetUnInstallKey then returns empty, which IsUnInstalled reads as not
                // uninstalled.
                this.licenseStorageService.PutStringInfo(StoragePath, uninstall_key[licenseType], "");
            }
        }

        private void Log(string text)
        {
            logSource.Log(LogLevel.Warning, text);
        }
    }
}

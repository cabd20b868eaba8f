/*
 * Checks a 17-character product key against computer identifiers built from stored system data and
 * network adapter addresses, and returns option and flag bytes carried in the key. GetOptBit
 * unpacks the key's 5-bit characters into bytes, runs EncDec over bytes 2 to 8, and compares the
 * result with bytes 0 and 1 and with byte 8. It then asks KeyInt for up to 100 computer ID
 * strings, first with Version 1 and then with Version 0. KeyInt gets raw bytes from GetBinaryInfo1
 * and formats them with MakeKeyStr. GetBinaryInfo1 reads SigningHash entries and a stored
 * DefaultInfo blob, then matches or creates the blob's trailing network address.
 */
using System;
using System.Threading;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.License.Storage;
using Ralvenia.Common.Core.License.Network;

namespace Ralvenia.Common.Core.License.Encoding
{
    public class LicenseEncodingService : ILicenseEncodingService
    {
        private readonly ILogSource logSource;
        private readonly ILicenseStorageService licenseStorageService;
        private readonly ILicensingNetworkSource licenseNetworkSource;
        public LicenseEncodingService(ILogService logService, ILicenseStorageService licenseStorageService, ILicensingNetworkSource licenseNetworkSource)
        {
            this.logSource = logService.GetLogSource("LicenseEncodingService");
            this.licenseStorageService = licenseStorageService;
            this.licenseNetworkSource = licenseNetworkSource;
        }
        /// <summary>
        /// Returns 0 and fills OptBit and Flags on success; otherwise returns -1 with OptBit -1 and
        /// Flags 0.
        /// </summary>
        public int GetOptBit(int App, string Pass, bool bCreate, ref int OptBit, ref int Flags)
        {
            try
            {
                this.Log("License: Check license: " + Pass, false);
                byte[] keyBytes = new byte[11];
                int charPosition = 1;
                string computerId = "";
                int[] idBytes = new int[9];
                // Exactly 15 characters are consumed from the key, so a valid key has two
                // characters with code 45, which are skipped. If the key contains more of them,
                // Substring runs past the end, throws, and the catch returns -1.
                if (Pass.Length == 17)
                {
                    bool isParsed = true;
                    // Packs 15 five-bit values, 75 bits in all, into keyBytes 0 to 9. For i = 3,
                    // byteIndex is 15 / 8 = 1 and bitOffset is 7, so the value is shifted left by
                    // 4. It then lands in the lowest bit of byte 1 and the top four bits of byte
                    // 2.
                    for (int i = 0; i <= 14; i++)
                    {
                        int byteIndex = i * 5 / 8;
                        int bitOffset = i * 5 - byteIndex * 8;
                        byte keyChar;
                        do
                        {
                            keyChar = (byte)Pass.Substring(charPosition - 1, 1)[0];
                            charPosition++;
                        }
                        while (keyChar == 45);
                        int value;
                        // Character codes 65 and above map to code - 65 (65 gives 0, 90 gives 25).
                        // Lower codes map to code - 24 (50 gives 26, 55 gives 31). Any result
                        // above 31 rejects the key.
                        if (keyChar >= 65)
                        {
                            value = keyChar - 65;
                        }
                        else
                        {
                            value = keyChar - 24;
                        }
                        if (value > 31)
                        {
                            isParsed = false;
                            break;
                        }
                        value <<= 11 - bitOffset;
                        keyBytes[byteIndex] = (byte)(keyBytes[byteIndex] | value >> 8);
                        keyBytes[byteIndex + 1] = (byte)(keyBytes[byteIndex + 1] | (value & 255));
                    }
                    if (isParsed)
                    {
                        // The expected check value is the big-endian 16-bit word in bytes 0 and 1;
                        // for example, bytes 0x12 and 0x34 give 0x1234.
                        int highByte = keyBytes[0];
                        highByte <<= 8;
                        int checksum = highByte + keyBytes[1];
                        // EncDec rewrites keyBytes 2 to 8 in place on each call. The byte checks
                        // below and OptBit and Flags read the bytes as they are after both calls.
                        int decoded = this.EncDec(checksum, true, keyBytes, 2, 7);
                        decoded = this.EncDec(48813, true, keyBytes, 2, 7);
                        if (decoded == checksum && keyBytes[8] == 83)
                        {
                            bool isMatched = false;
                            // j is passed as Sel, the 1-based SigningHash entry to use. A negative
                            // status from KeyInt ends the search.
                            for (int j = 1; j <= 100; j++)
                            {
                                int status = this.KeyInt(App, j, 1, bCreate, ref computerId);
                                if (status < 0)
                                {
                                    break;
                                }
                                // The ID string has the form XXXX-XXXX-XXXX-XXXX-XXXX-XXXX.
                                // Offsets 0, 2, 5, 7, 10, 12, 15 and 17 skip the dashes and read
                                // the first four groups as eight bytes.
                                idBytes[0] = this.ParseHexString(computerId.Substring(0, 2));
                                idBytes[1] = this.ParseHexString(computerId.Substring(2, 2));
                                idBytes[2] = this.ParseHexString(computerId.Substring(5, 2));
                                idBytes[3] = this.ParseHexString(computerId.Substring(7, 2));
                                idBytes[4] = this.ParseHexString(computerId.Substring(10, 2));
                                idBytes[5] = this.ParseHexString(computerId.Substring(12, 2));
                                idBytes[6] = this.ParseHexString(computerId.Substring(15, 2));
                                idBytes[7] = this.ParseHexString(computerId.Substring(17, 2));
                                // Each of key bytes 2 to 5 must equal the sum of ID bytes n and n
                                // + 4, modulo 256. For example, 0xF0 + 0x20 = 0x110, and masking
                                // with 255 gives 0x10; addition binds before the mask.
                                if (keyBytes[2] == (idBytes[0] + idBytes[4] & 255) && keyBytes[3] == (idBytes[1] + idBytes[5] & 255) && keyBytes[4] == (idBytes[2] + idBytes[6] & 255) && keyBytes[5] == (idBytes[3] + idBytes[7] & 255))
                                {
                                    isMatched = true;
                                    break;
                                }
                            }
                            if (!isMatched)
                            {
                                // Falls back to Version 0, where GetBinaryInfo1 returns only the
                                // SigningHash data, without the stored DefaultInfo blob.
                                for (int k = 1; k <= 100; k++)
                                {
                                    int status = this.KeyInt(App, k, 0, bCreate, ref computerId);
                                    if (status < 0)
                                    {
                                        break;
                                    }
                                    idBytes[0] = this.ParseHexString(computerId.Substring(0, 2));
                                    idBytes[1] = this.ParseHexString(computerId.Substring(2, 2));
                                    idBytes[2] = this.ParseHexString(computerId.Substring(5, 2));
                                    idBytes[3] = this.ParseHexString(computerId.Substring(7, 2));
                                    idBytes[4] = this.ParseHexString(computerId.Substring(10, 2));
                                    idBytes[5] = this.ParseHexString(computerId.Substring(12, 2));
                                    idBytes[6] = this.ParseHexString(computerId.Substring(15, 2));
                                    idBytes[7] = this.ParseHexString(computerId.Substring(17, 2));
                                    if (keyBytes[2] == (idBytes[0] + idBytes[4] & 255) && keyBytes[3] == (idBytes[1] + idBytes[5] & 255) && keyBytes[4] == (idBytes[2] + idBytes[6] & 255) && keyBytes[5] == (idBytes[3] + idBytes[7] & 255))
                                    {
                                        isMatched = true;
                                        break;
                                    }
                                }
                            }
                            if (isMatched)
                            {
                                this.Log("License: Key authenticated", false);
                                OptBit = keyBytes[6];
                                Flags = keyBytes[7];
                                return 0;
                            }
                            this.Log("License: Key does not match", true);
                        }
                    }
                }
                this.Log("License: Invalid key", true);
                // The one-second pause happens only on this rejection path, not in the exception
                // handler.
                Thread.Sleep(1000);
                OptBit = -1;
                Flags = 0;
                return -1;
            }
            catch (Exception ex)
            {
                this.logSource.Log(ex, string.Empty);
                this.Log("License: Exception checking key", true);
                OptBit = -1;
                Flags = 0;
                return -1;
            }
        }
        public int KeyInt(int App, int Sel, int Version, bool bCreate, ref string KeyStr)
        {
            byte[] info = null;
            int status = this.GetBinaryInfo1(App, Sel, Version, bCreate, ref info);
            // Maps GetBinaryInfo1 statuses to text. For -4, the ID is still formatted when bytes
            // exist, but -4 is returned, so GetOptBit stops its search.
            switch (status)
            {
                case -5:
                    {
                        KeyStr = "*Computer ID generation cancelled*";
                        break;
                    }
                case -4:
                case 0:
                    {
                        // A success status with no bytes is turned into -4, so callers never see 0
                        // without a formatted ID.
                        if (info == null)
                        {
                            KeyStr = "*Cannot create computer ID*";
                            status = -4;
                        }
                        else
                        {
                            this.MakeKeyStr(info, ref KeyStr);
                        }
                        break;
                    }
                case -3:
                    {
                        KeyStr = "*Exception reading computer ID*";
                        break;
                    }
                case -2:
                    {
                        KeyStr = "*Cannot create computer ID*";
                        break;
                    }
                default:
                    {
                        KeyStr = "*Cannot read computer ID*";
                        break;
                    }
            }
            this.Log("License: Computer ID " + KeyStr, false);
            return status;
        }
        private int GetBinaryInfo1(int App, int Sel, int Version, bool bCreate, ref byte[] Info)
        {
            int status = -1;
            int hashCount = 0;
            byte[] storedInfo = null;
            byte[] address = null;
            try
            {
                bool hasSigningHash = false;
                // Counts sub-entries whose lowercased name starts with "signinghash", and reads
                // the Sel-th one.
                string[] subEntries = this.licenseStorageService.GetSubEntries("SYSTEM\\WPA");
                for (int i = 0; i < subEntries.Length; i++)
                {
                    string entry = subEntries[i];
                    if (entry.ToLower().StartsWith("signinghash"))
                    {
                        hashCount++;
                        if (hashCount == Sel && !this.licenseStorageService.GetBinaryInfo2("SYSTEM\\WPA\\" + entry, "SigningHashData", ref Info))
                        {
                            hasSigningHash = Info != null;
                            break;
                        }
                    }
                }
                if (!hasSigningHash)
                {
                    Info = null;
                }
                // Without hash data, only Sel 1 continues, with Info null; every other Sel returns
                // -1, which ends GetOptBit's loop.
                if (!hasSigningHash && Sel != 1)
                {
                    status = -1;
                }
                else if (Version == 0)
                {
                    status = 0;
                }
                else
                {
                    string valueName = "Data";
                    // The value name is "Data" plus the app number when App is positive; for
                    // example, App 3 gives "Data3".
                    if (App > 0)
                    {
                        valueName += App.ToString();
                    }
                    status = (this.licenseStorageService.GetBinaryInfo2("DefaultInfo", valueName, ref storedInfo) ? 0 : -1);
                    bool hasStoredInfo = true;
                    if (status < 0)
                    {
                        if (App <= 0)
                        {
                            this.Log("License: Id not found #4", true);
                            hasStoredInfo = false;
                        }
                        else
                        {
                            // When the app-specific value is missing, the plain "Data" value is
                            // used and copied under the app-specific name, so the next read finds
                            // it directly.
                            status = (this.licenseStorageService.GetBinaryInfo2("DefaultInfo", "Data", ref storedInfo) ? 0 : -1);
                            if (status < 0)
                            {
                                this.Log("License: Id not found #5", true);
                                hasStoredInfo = false;
                            }
                            else
                            {
                                this.licenseStorageService.PutBinaryInfo2("DefaultInfo", valueName, storedInfo);
                            }
                        }
                    }
                    // A blob of six bytes or fewer counts as absent.
                    if (hasStoredInfo && storedInfo.Length <= 6)
                    {
                        this.Log("License: Id not found #6", true);
                        hasStoredInfo = false;
                    }
                    if (hasStoredInfo)
                    {
                        this.log_info("GBI1 default: ", ref storedInfo);
                        // A blob of up to 164 bytes is accepted with no address check.
                        if (storedInfo.Length <= 164)
                        {
                            this.Log("License: MACID not checked", false);
                            status = 0;
                        }
                        else
                        {
                            string addressInfo = "";
                            bool isDone = false;
                            string[] names = this.licenseNetworkSource.GetNames();
                            for (int j = 0; j < names.Length; j++)
                            {
                                string networkName = names[j];

                                address = this.licenseNetworkSource.GetAddress(networkName);
                                this.log_info("GBI1 mac " + networkName + ": ", ref address);
                                // A null address for any listed name ends the check with -4 at
                                // once, even if a later name would have matched.
                                if (address == null)
                                {
                                    this.Log("License: MACID not matched", true);
                                    status = -4;
                                    isDone = true;
                                    break;
                                }
                                this.Log("License: Checking MACID " + this.licenseNetworkSource.FormatNetworkAddress(address) + ", " + addressInfo, false);
                                // A match needs the blob to end exactly with the address. If
                                // address[0] is 6, the blob must be 171 bytes long, and bytes 165
                                // to 170 must equal address[1] to address[6].
                                if (storedInfo.Length == 165 + address[0])
                                {
                                    int addressLength = address[0];
                                    bool isSame = true;
                                    for (int k = 1; k <= addressLength; k++)
                                    {
                                        if (storedInfo[164 + k] != address[k])
                                        {
                                            isSame = false;
                                            break;
                                        }
                                    }
                                    if (isSame)
                                    {
                                        this.Log("License: Matched MACID", false);
                                        status = 0;
                                        isDone = true;
                                        break;
                                    }
                                }
                            }
                            if (!isDone)
                            {
                                this.Log("License: No MACID matched", true);
                                status = -4;
                            }
                        }
                        // Runs even after a failed address check, so Info holds the blob while the
                        // status is -4.
                        this.ba_append(ref Info, storedInfo);
                        this.log_info("GBI1 match done: ", ref Info);
                    }
                    else if (!bCreate)
                    {
                        status = -1;
                    }
                    else
                    {
                        string[] names = this.licenseNetworkSource.GetNames();
                        // Tries each network name until one yields an address. If none does, the
                        // identifier from the last attempt is written without an address.
                        for (int l = 0; l < names.Length; l++)
                        {
                            string networkName2 = names[l];

                            if (this.CreateIdentifierForNetwork(networkName2, out storedInfo))
                            {
                                break;
                            }
                        }
                        this.licenseStorageService.PutBinaryInfo2("DefaultInfo", valueName, storedInfo);
                        // Reads the value back after writing it. If the read fails, the result is
                        // -2 and Info is left unchanged.
                        if (!this.licenseStorageService.GetBinaryInfo2("DefaultInfo", valueName, ref storedInfo))
                        {
                            status = -2;
                        }
                        else
                        {
                            this.ba_append(ref Info, storedInfo);
                            status = 0;
                            this.log_info("GBI1 create done: ", ref Info);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.logSource.Log(ex, string.Empty);
                // Any exception from storage or network access becomes -3.
                status = -3;
            }
            return status;
        }
        public void UpdateIdentifierForNetwork(int App, string networkName)
        {
            string valueName = "Data";
            if (App > 0)
            {
                valueName = valueName + App.ToString();
            }
            byte[] info;
            // The result is ignored, so an identifier is stored even when the named network has no
            // address.
            this.CreateIdentifierForNetwork(networkName, out info);
            this.licenseStorageService.PutBinaryInfo2("DefaultInfo", valueName, info);
        }
        public string GetUnInstallKey(string key)
        {
            string unInstallKey = "";
            this.MekeUKeyStr(key, false, ref unInstallKey);
            return unInstallKey;
        }
        public void ClearProductKey(int App)
        {
            string valueName = "Data";
            if (App > 0)
            {
                valueName = valueName + App.ToString();
            }
            byte[] info = null;
            // If no blob is stored, nothing changes. Otherwise only the first byte is set to zero
            // and the rest is written back.
            int status = this.licenseStorageService.GetBinaryInfo2("DefaultInfo", valueName, ref info) ? 0 : -1;
            if (status >= 0)
            {
                info[0] = 0;
                this.licenseStorageService.PutBinaryInfo2("DefaultInfo", valueName, info);
            }
        }
        private bool CreateIdentifierForNetwork(string networkName, out byte[] identifier)
        {
            // The first six bytes are overwritten with the low-order bytes of the current tick
            // count, least significant first, so ReadProductID must return at least six bytes.
            this.licenseStorageService.ReadProductID(out identifier);
            long ticks = DateTime.Now.Ticks;
            for (int i = 0; i <= 5; i++)
            {
                identifier[i] = (byte)(ticks & 255L);
                ticks >>= 8;
            }
            byte[] address = this.licenseNetworkSource.GetAddress(networkName);
            bool result;
            if (address == null)
            {
                result = false;
            }
            else
            {
                // The whole address array is appended, including its element 0, which
                // GetBinaryInfo1 uses as the address length.
                this.ba_append(ref identifier, address);
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Walks forward over Length bytes from DataIndex1, or backward when Length is negative;
        /// with DataIndex1 9 and Length -10 it visits indices 9 down to 0. Each byte is XORed in
        /// place with the low 8 bits of accum. In both modes accum is updated from the unencoded
        /// byte, so encoding and decoding with the same seed undo each other. The return value is
        /// accum masked to 16 bits.
        /// </summary>
        private int EncDec(int accum, bool bDec, byte[] Data, int DataIndex1, int Length)
        {
            int first = DataIndex1;
            int last = DataIndex1 + Length - 1;
            int step = 1;
            if (Length < 0)
            {
                last = DataIndex1 + Length + 1;
                step = -1;
            }
            int end = last;
            int i = first;
            while (step >= 0 ? i <= end : i >= end)
            {
                byte value = Data[i];
                Data[i] = this.ToByte(value ^ accum);
                if (bDec)
                {
                    value = this.ToByte(value ^ accum);
                }
                accum = this.crc_16_1(value, accum);
                i += step;
            }
            return accum & 65535;
        }
        private byte ToByte(int Num)
        {
            return (byte)(Num & 255);
        }
        private void MakeKeyStr(byte[] Data, ref string KeyStr)
        {
            string keyText = "";
            int chunkTail = 0;
            // For 10 bytes, 10 / 4 = 2.5 rounds to 2, because Math.Round rounds halves to even.
            // The groups are bytes 0–1, 2–3 and 4–5, and the fourth covers bytes 6–9.
            int dataLength = (int)Math.Round((Data.Length / 4d));
            int i = 0;
            // Arithmetic in this block throws on overflow instead of wrapping.
            checked
            {
                while (i <= 2)
                {
                    int crc = this.crc_16_sub_array(Data, i * dataLength, (i + 1) * dataLength - 1);
                    keyText = keyText + crc.ToString("X4") + "-";
                    if (i == 0)
                    {
                        chunkTail = crc;
                    }
                    i++;
                }
                int crc2 = this.crc_16_sub_array(Data, 3 * dataLength, Data.Length - 1);
                keyText += crc2.ToString("X4");
                i = 0;
                // Adds two more groups made from the last four bytes as two big-endian words, each
                // XORed with the first group's value, giving six dash-separated four-digit groups.
                while (i <= 1)
                {
                    int at = Data[Data.Length + 2 * i - 4] * 256 + Data[Data.Length + 2 * i - 3];
                    at ^= chunkTail;
                    keyText = keyText + "-" + at.ToString("X4");
                    i++;
                }
                KeyStr = keyText;
            }
        }
        private void MekeUKeyStr(string KeyStr, bool bDec, ref string UKeyStr)
        {
            string[] parts = KeyStr.Split(new char[]
            {
                '-'
            });
            // Dashes are removed before hex parsing. An odd trailing digit is ignored, because the
            // loop stops before a lone last character.
            KeyStr = string.Join("", parts).Trim();
            byte[] bytes = new byte[KeyStr.Length / 2];
            int position = 0;
            int byteIndex = 0;
            while (position < KeyStr.Length - 1)
            {
                string hexPair = KeyStr.Substring(position, 2);
                bytes[byteIndex] = (byte)Convert.ToInt32(hexPair, 16);
                byteIndex++;
                position += 2;
            }
            // The decode path runs the two passes in the opposite order to the encode path, so
            // each undoes the other. GetUnInstallKey uses only the encode path.
            if (bDec)
            {
                this.EncDec(0, true, bytes, bytes.Length - 1, -bytes.Length);
                this.EncDec(165, true, bytes, 0, bytes.Length);
            }
            else
            {
                this.EncDec(165, false, bytes, 0, bytes.Length);
                this.EncDec(0, false, bytes, bytes.Length - 1, -bytes.Length);
            }
            string result = "";
            int index = 0;
            while (index < bytes.Length)
            {
                // A dash goes before every even byte index except the first, so 4 bytes come out
                // as "AABB-CCDD".
                if (index > 0 && (index & 1) == 0)
                {
                    result += "-";
                }
                string hex = bytes[index].ToString("X2");
                result += hex;
                index++;
            }
            UKeyStr = result;
        }
        private int crc_16_1(byte c, int accum)
        {
            // Takes the byte's bits least significant first. For each bit, accum shifts right and
            // is XORed with 40961 when the bit differs from accum's low bit.
            for (int i = 0; i <= 7; i++)
            {
                byte bit = (byte)((c ^ accum) & 1);
                accum >>= 1;
                if (bit != 0)
                {
                    accum ^= 40961;
                }
                c >>= 1;
            }
            return accum & 65535;
        }
        /// <summary>
        /// Both bounds are inclusive and the range can run either way. accum always starts from 0.
        /// </summary>
        private int crc_16_sub_array(byte[] Data, int First, int Last)
        {
            int accum = 0;
            checked
            {
                int i;
                if (First <= Last)
                {
                    int end = Last;
                    i = First;
                    while (i <= end)
                    {
                        accum = this.crc_16_1(Data[i], accum);
                        i++;
                    }
                }
                else
                {
                    int end = Last;
                    i = First;
                    while (i >= end)
                    {
                        accum = this.crc_16_1(Data[i], accum);
                        i--;
                    }
                }
                return accum;
            }
        }
        private void ba_append(ref byte[] old, byte[] more)
        {
            checked
            {
                // A null array to append is ignored, and a null target is treated as empty.
                // Array.Resize keeps the existing bytes before the copy.
                if (more != null)
                {
                    int oldLength = 0;
                    if (old != null)
                    {
                        oldLength = old.Length;
                    }
                    int moreLength = more.Length;
                    Array.Resize<byte>(ref old, oldLength + moreLength);
                    int lastIndex = moreLength - 1;
                    for (int i = 0; i <= lastIndex; i++)
                    {
                        old[oldLength + i] = more[i];
                    }
                }
            }
        }
        private void log_info(string title, ref byte[] info)
        {

        }
        private int ParseHexString(string text)
        {
            // Throws on text that is not hex; in GetOptBit this ends up in its catch and returns
            // -1.
            return int.Parse(text, System.Globalization.NumberStyles.HexNumber);
        }
        private void Log(string text, bool isError = false)
        {
            // true selects the Error level, and false selects Information.
            LogLevel logLevel = isError ? LogLevel.Error : LogLevel.Information;
            this.logSource.Log(logLevel, text, string.Empty);
        }
    }
}

using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

namespace Talsatec.Protection
{
    public enum UsbProtectionResult
    {
        Ok,
        RegKeyMissing,
        RegKeyInvalid
    }

    public class UsbProtect
    {
        [DllImport("kernel32", CharSet = CharSet.Ansi)]
        private static extern UInt32 GetPrivateProfileString([MarshalAs(UnmanagedType.LPStr)] String lpAppName, [MarshalAs(UnmanagedType.LPStr)] String lpKeyName, [MarshalAs(UnmanagedType.LPStr)] String lpDefault, [MarshalAs(UnmanagedType.LPStr)] StringBuilder lpReturnedString, UInt32 nSize, [MarshalAs(UnmanagedType.LPStr)] String lpFileName);

        /// <summary>
        /// Bit flags from GetVolumeInformation; GetVolumeInfo stores them only as a raw uint.
        /// </summary>
        public enum FileSystemFeature : uint
        {
            CaseSensitiveSearch = 1 << 0,
            CasePreservedNames = 1 << 1,
            UnicodeOnDisk = 1 << 2,
            PersistentACLS = 1 << 3,
            FileCompression = 1 << 4,
            VolumeQuotas = 1 << 5,
            SupportsSparseFiles = 1 << 6,
            SupportsReparsePoints = 1 << 7,
            VolumeIsCompressed = 1 << 15,
            SupportsObjectIDs = 1 << 16,
            SupportsEncryption = 1 << 17,
            NamedStreams = 1 << 18,
            ReadOnlyVolume = 1 << 19,
            SequentialWriteOnce = 1 << 20,
            SupportsTransactions = 1 << 21,
        }

        [StructLayout(LayoutKind.Sequential)]
        struct VolumeInformation
        {
            public string Name;
            public uint SerialNumber;
            public uint MaximumComponentLength;
            public uint FileSystemFlags;
            public string FileSystemName;
        }

        [DllImport("Kernel32", SetLastError = true, CharSet = CharSet.Auto)]
        private extern static bool GetVolumeInformation(
            string RootPathName,
            StringBuilder VolumeNameBuffer,
            int VolumeNameSize,
            out uint VolumeSerialNumber,
            out uint MaximumComponentLength,
            out FileSystemFeature FileSystemFlags,
            StringBuilder FileSystemNameBuffer,
            int nFileSystemNameSize);

        public static UsbProtectionResult CheckUSB(string keyFilePath)
        {
            string KeyFileName = keyFilePath + "\\key.ini";
            if (File.Exists(KeyFileName))
            {
                StringBuilder iniValue = new StringBuilder(1024);
                // If the entry is missing, the default "-1" is used, and ClarifyKey reduces it to
                // "1".
                GetPrivateProfileString("Licence", "RegKey", "-1", iniValue, 1024, KeyFileName);

                if (GenerateKey(KeyFileName).Equals(ClarifyKey(iniValue.ToString())))
                {
                    return UsbProtectionResult.Ok;
                }

                return UsbProtectionResult.RegKeyInvalid;
            }

            return UsbProtectionResult.RegKeyMissing;
        }

        public static string GenerateKey(string keyFileName)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[0-9]");

            VolumeInformation volInfo = GetVolumeInfo(Path.GetPathRoot(keyFileName));
            // A uint has at most 10 digits, so the last 11 characters always exist and parse back
            // to the serial: 1234 gives "00000001234", which is 1234.
            string volJuice = "0000000000" + volInfo.SerialNumber;

            // Hours, minutes and seconds are not zero-padded, so 9:05:07 on the 3rd becomes "9:5:7
            // 03", and keeping only the digits gives "95703".
            string fileDate = File.GetCreationTime(keyFileName).ToString("H:m:s dd");

            MatchCollection matches = regex.Matches(fileDate);

            fileDate = "";

            foreach (Match match in matches)
                fileDate += match.Value;

            // At most 8 digits ("23595931") fit in an int; the sum is a long, for example 95703 +
            // 1234 = "96937".
            string res = (int.Parse(fileDate) + long.Parse(volJuice.Substring(volJuice.Length - 11))).ToString();

            return res;
        }

        /// <summary>
        /// The pattern keeps every character that is not an ASCII letter or a hyphen, so digits and
        /// any other symbols stay.
        /// </summary>
        public static string ClarifyKey(string key)
        {
            string clarifiedKey = "";

            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^a-zA-Z\\-]");
            MatchCollection matches = regex.Matches(key);

            foreach (Match match in matches)
                clarifiedKey += match.Value;

            return clarifiedKey;
        }

        /// <summary>
        /// One shared generator is used for both insert positions and filler characters.
        /// </summary>
        private static Random mRnd = new Random();
        public static string ObfuscateKey(string key)
        {
            int pos;
            // Positions run from 0 to Length−1, so the original last character always stays last;
            // an empty key starts at position 0.
            while (key.Length < 32)
            {
                pos = mRnd.Next(key.Length);
                key = key.Substring(0, pos) + GetRandomCharacter() + key.Substring(pos);
            }

            // A 32-character key becomes groups of 8-4-4-4-12; a longer input leaves all its extra
            // characters in the last group.
            return key.Substring(0, 8) + "-" + key.Substring(8, 4) + "-" + key.Substring(12, 4) + "-" + key.Substring(16, 4) + "-" + key.Substring(20);
        }

        private static string GetRandomCharacter() {
            // Next(10, 16) gives 10–15, which "X" formats as A–F, letters that ClarifyKey later
            // removes.
            int a = mRnd.Next(10, 16);
            return a.ToString("X");
        }

        private static VolumeInformation GetVolumeInfo(string rootPath)
        {
            StringBuilder volumeName = new StringBuilder(255);
            StringBuilder fileSystemName = new StringBuilder(255);

            VolumeInformation volInfo = new VolumeInformation();

            FileSystemFeature flags;
            Boolean retVal;

            retVal = GetVolumeInformation(rootPath, volumeName, 255, out volInfo.SerialNumber, out volInfo.MaximumComponentLength, out flags, fileSystemName, 255);

            // Turns the last Win32 error into an HRESULT and throws the matching exception instead
            // of returning partial data.
            if (!retVal)
            {
                int code = Marshal.GetHRForLastWin32Error();
                Marshal.ThrowExceptionForHR(code);
            }

            volInfo.Name = volumeName.ToString();
            volInfo.FileSystemName = fileSystemName.ToString();
            volInfo.FileSystemFlags = (uint)flags;

            return volInfo;
        }        
    }
}

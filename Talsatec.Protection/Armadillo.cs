/*
 * Reads and writes licence data kept by the native library by starting a helper executable from
 * the given folder and swapping fixed 256-byte ASCII buffers through imported functions.
 * GetArmInfo starts the helper and then polls the library until the user string no longer begins
 * with '#'. SetArmUserString works in the other order: it hands the buffer to the library first,
 * then runs the helper and waits for it to exit. ArmInfo carries the three cleaned strings back to
 * callers.
 */
using System;

using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;

namespace Talsatec.Protection
{
    public class Armadillo
    {
        [DllImport("michelle.dll", EntryPoint = "GetArmInfo")]
        private static extern void _GetArmInfo(byte[] userKey, byte[] fingerprint);

        [DllImport("michelle.dll", EntryPoint = "GetArmUserString")]
        private static extern void _GetArmUserString(byte[] userString);

        [DllImport("michelle.dll", EntryPoint = "SetArmUserString")]
        private static extern void _SetArmUserString(byte[] userString);

        public static ArmInfo GetArmInfo(string path)
        {
            Process proc = Process.Start(path + "\\micCall.exe", "ARMINFO");
            // Gives the helper a moment to start before polling; the process is not checked again
            // afterwards.
            System.Threading.Thread.Sleep(100);
            byte[] buffUserKey = new byte[256];
            byte[] buffFingerprint = new byte[256];
            byte[] buffUserString = new byte[256];

            // The loop has no pause and no limit; it repeats for as long as the first byte of the
            // user string is '#'.
            do
            {
                _GetArmInfo(buffUserKey, buffFingerprint);
                _GetArmUserString(buffUserString);
            } while (buffUserString[0] == '#');

            ArmInfo ret = new ArmInfo();

            // Removes every NUL and every '#', including any inside the text, so "AB#C\0\0"
            // becomes "ABC".
            ret.UserKey = Encoding.ASCII.GetString(buffUserKey).Replace("\0", "").Replace("#", "");
            ret.Fingerprint = Encoding.ASCII.GetString(buffFingerprint).Replace("\0", "").Replace("#", "");
            ret.UserString = Encoding.ASCII.GetString(buffUserString).Replace("\0", "").Replace("#", "");

            return ret;
        }

        public static void SetArmUserString(string path, string userString)
        {
            byte[] buffUserString = new byte[256];
            byte[] tmp = Encoding.ASCII.GetBytes(userString);

            // Copies at most 256 bytes, so longer strings are cut off and shorter ones are padded
            // with zeros.
            for (int i = 0; i < 256; i++)
            {
                if (i < tmp.Length)
                {
                    buffUserString[i] = tmp[i];
                }
                else
                {
                    buffUserString[i] = 0;
                }
            }

            // The buffer must be stored before the helper starts with SETUSER, and WaitForExit
            // keeps the call blocked until the helper is done.
            _SetArmUserString(buffUserString);
            Process proc = Process.Start(path + "\\micCall.exe", "SETUSER");
            proc.WaitForExit();
        }
    }

    public struct ArmInfo
    {
        public string UserKey;
        public string Fingerprint;
        public string UserString;
    }
}

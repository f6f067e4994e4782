/*
 * Starts the helper in DEMO mode, polls the library until its 21-byte code buffer stops holding
 * the placeholder pattern or the helper exits, then writes the buffer back with its first byte set
 * to 1. Returns true only if the text read matches a fixed expected value; any exception returns
 * false.
 */
using System;

using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Talsatec.Protection
{
    public class DemoProtect
    {
        [DllImport("michelle.dll")]
        private static extern void GetCode(byte[] code);

        [DllImport("michelle.dll")]
        private static extern void SetCode(byte[] code);

        public static bool Check(string path)
        {
            try
            {
                byte[] buffer = new byte[21];
                string val;
                Process proc = Process.Start(path + "\\micCall.exe", "DEMO");

                do
                {
                    GetCode(buffer);
                    val = Encoding.ASCII.GetString(buffer);
                } while (val == "####################\x00" && !proc.HasExited);

                // val was captured before this change, so the flag byte affects only what the
                // library gets back and not the comparison below.
                buffer[0] = 1;
                SetCode(buffer);

                if (val != "f$s&*dnOm'!p%>,p+~\"]\x00")
                {
                    return false;
                }

                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}

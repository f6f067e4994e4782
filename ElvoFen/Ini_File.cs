/*
 * Reads and writes string values in one INI file through the Windows private profile functions,
 * using a file path set per instance that can be changed through Path.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ElvoFen
{
    public class ini_File
    {
        private string mPath;

        #region Standard Value Pair functions
        // This is the WritePrivateProfileString API (declared to use with C#) 
        // Note: AS documented, WritePrivateProfileString and GetPrivateProfileString support Unicode as
        // of Windows NT 4.0 and Windows 95.
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section,
            string key, string val, string filePath);
        // This is the GetPrivateProfileString API (declared to use with C#) 
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section,
            string key, string def, StringBuilder retVal, int size, string filePath);
        #endregion

        public ini_File(string ini_path)
        {
            mPath = ini_path;
        }
        public string Path
        {
            get { return mPath; }
            set { mPath = value; }
        }
        /// <summary>
        /// Writes a value into an INI (ini_File() object must be set for this to work)
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void IniWriteValue(string section, string key, string value)
        {
            // The API's return value is ignored, so a failed write goes unnoticed; a missing file,
            // section or key is created by the call.
            WritePrivateProfileString(section, key, value, mPath);
        }

        /// <summary>
        /// Reads a value from the ini_File() object set.
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public string IniReadValue(string section, string key, string defaultValue)
        {
            StringBuilder retVal = new StringBuilder(255);
            // The API default is empty, so a missing key and a key with an empty value both return
            // defaultValue; for example, reading an absent key with default 10 returns 10. The
            // 255-character buffer cuts values longer than 254 characters.
            GetPrivateProfileString(section, key, string.Empty, retVal, 255, mPath);
            if (retVal.ToString().Equals(string.Empty))
                return defaultValue;
            return retVal.ToString();
        }
    }
}

/*
 * Decides and performs activation on top of Armadillo's stored licence data. IsActivated reads
 * that data and treats a non-empty user string as activated. Activate sends the fingerprint and
 * user key to a licensing server and reads the XML reply. It then computes its own MD5 of those
 * values plus a fixed suffix, and stores the hash as the user string only if the server returned
 * the same hash. That stored hash is what later makes IsActivated return true.
 */
using System;

using System.Text;
using System.Net;
using System.IO;
using System.Xml.Linq;
using System.Security.Cryptography;

namespace Talsatec.Protection
{
    public class OnlineProtect
    {
        public static bool IsActivated(string path)
        {
            ArmInfo info = Armadillo.GetArmInfo(path);
            return info.UserString != "";
        }

        public static bool IsActivated(string path, out ArmInfo info)
        {
            info = Armadillo.GetArmInfo(path);
            return info.UserString != "";
        }

        public static ActivateResult Activate(string path, string productName)
        {
            ArmInfo armInfo = Armadillo.GetArmInfo(path);

            // The query values are inserted as they are, with no encoding.
            string url = "http://downloads.example/licensing/license1.php?product=" + productName + "&fingerprint=" + armInfo.Fingerprint + "&key=" + armInfo.UserKey;

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            Stream resStream = response.GetResponseStream();

            byte[] resBuffer = new byte[8192];
            int bytesRead = 0;
            string responseStr = "";

            // Reads 8 KB chunks until Read returns 0, decoding each chunk as ASCII and appending
            // it.
            do
            {
                bytesRead = resStream.Read(resBuffer, 0, resBuffer.Length);
                if (bytesRead > 0)
                {
                    responseStr += Encoding.ASCII.GetString(resBuffer, 0, bytesRead);
                }
            } while (bytesRead > 0);

            // Parse throws on a reply that is not XML, and this method catches nothing, so network
            // and parse errors reach the caller as exceptions.
            XElement responseXml = XElement.Parse(responseStr);

            if (responseXml.Name == "p")
            {
               // can't find the response xml file
                return new ActivateResult(ActivateResultType.Failed, responseStr);
            }

            // If the root has no "result" child, Element returns null and reading Value throws.
            responseStr = responseXml.Element("result").Value;

            if (responseStr == "Too many uses")
            {
                return new ActivateResult(ActivateResultType.TooManyActivations, responseStr);
            }

            // The server's answer is checked against a hash built locally from the same
            // fingerprint and key.
            string str_md5 = armInfo.Fingerprint + armInfo.UserKey + "I reckon this'll work.";

            MD5 md5 = new MD5CryptoServiceProvider();

            byte[] bytes_md5_in = System.Text.Encoding.Default.GetBytes(str_md5);
            byte[] bytes_md5_out = md5.ComputeHash(bytes_md5_in);
            // BitConverter gives uppercase hex pairs joined by dashes, such as "0A-1B-…"; removing
            // the dashes leaves 32 hex characters.
            str_md5 = BitConverter.ToString(bytes_md5_out);

            str_md5 = str_md5.Replace("-", "");
            // Upper-casing both sides makes the match independent of the case the server uses.
            if (str_md5.ToUpper() == responseStr.ToUpper())
            {
                Armadillo.SetArmUserString(path, str_md5);
                return new ActivateResult(ActivateResultType.Success, responseStr);
            }

            return new ActivateResult(ActivateResultType.Failed, responseStr);
        }


        public enum ActivateResultType
        {
            Success,
            TooManyActivations,
            NetworkError,
            Failed
        }

        /// <summary>
        /// Read-only pair of an outcome and the server text behind it, or the raw reply when the
        /// root was "p".
        /// </summary>
        public class ActivateResult
        {
            private ActivateResultType mResultType;
            private string mResult;

            public ActivateResultType ResultType
            {
                get { return mResultType; }
            }

            public string Result
            {
                get { return mResult; }
            }

            public ActivateResult(ActivateResultType resultType, string result)
            {
                mResultType = resultType;
                mResult = result;
            }
        }
    }
}

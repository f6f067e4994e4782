/*
 * Checks the shared Talsatec libraries: the translation loader under both XML layouts it reads,
 * the ini file class, and the licence checks. All of the licence checks are expected to refuse,
 * one of them against a local server started from licence_server.py.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Talsatec.Internationalisation;
using Talsatec.Protection;
using Xunit;

namespace ElvoFen.Tests
{
    public class LibraryTests
    {
        private static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Nests items under language and country, with a default language for the file and a
        /// default country for each language.
        /// </summary>
        private const string MainLayout =
            "<internationalisation defaultLanguage=\"en\">" +
            "<language code=\"en\" defaultcountry=\"GB\">" +
            "<country code=\"GB\"><item key=\"Colour\">Colour</item><item key=\"lblName\">Name</item></country>" +
            "<country code=\"US\"><item key=\"Colour\">Color</item></country></language>" +
            "<language code=\"de\" defaultcountry=\"DE\"><country code=\"DE\"><item key=\"Colour\">Farbe</item></country></language>" +
            "</internationalisation>";

        /// <summary>
        /// Gives each key one content element per full locale code.
        /// </summary>
        private const string AltLayout =
            "<language>" +
            "<item><key>Colour</key><content language=\"en-GB\">Colour</content><content language=\"en-US\">Color</content>" +
            "<content language=\"de-DE\">Farbe</content></item>" +
            "<item><key>lblName</key><content language=\"en-GB\">Name</content></item>" +
            "</language>";

        private static I18N Load(string xml, string locale)
        {
            return new I18N(new MemoryStream(Encoding.UTF8.GetBytes(xml)), locale);
        }

        [Theory]
        [InlineData(MainLayout)]
        [InlineData(AltLayout)]
        public void BothLayoutsServeTextForTheLocaleAndFallBack(string layout)
        {
            Assert.Equal("Colour", Load(layout, "en-GB")["Colour"]);
            Assert.Equal("Color", Load(layout, "en-US")["Colour"]);
            // de-AT has no entry of its own and is expected to get the German text, Farbe.
            Assert.Equal("Farbe", Load(layout, "de-AT")["Colour"]);
            // HasLanguage is expected to be true for de-CH, whose language de the file has, and
            // false for fr.
            Assert.True(Load(layout, "en-US").HasLanguage("de-CH"));
            Assert.False(Load(layout, "en-US").HasLanguage("fr"));
            Assert.True(Load(layout, "en-GB").Contains("lblName"));

            // A language the file lacks is checked against the default language, and takes it
            // once Apply has run.
            I18N french = Load(layout, "fr-FR");
            Assert.True(french.Contains("Colour"));
            Label label = new Label { Name = "lblName" };
            Panel panel = new Panel();
            panel.Controls.Add(label);
            // Apply is expected to set the label named lblName to the default language's text,
            // Name.
            french.Apply(panel);
            Assert.Equal("Name", label.Text);
            Assert.Equal("Colour", french["Colour"]);
        }

        [Fact]
        public void IniFileWritesAndReadsBackThroughTheStandIn()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");
            // Writes through a backslash path and reads back through the forward-slash one, with
            // the section name in lower case, and expects the same value.
            ini_File ini = new ini_File(path.Replace("/", "\\"));
            ini.IniWriteValue("Items", "Total", "3");
            ini.IniWriteValue("Tags", "0", "1");
            // A second write to the same key replaces its value, so 4 is read back rather than 3.
            ini.IniWriteValue("Items", "Total", "4");
            Assert.Equal("4", ini.IniReadValue("Items", "Total", "0"));
            Assert.Equal("1", new ini_File(path).IniReadValue("tags", "0", "0"));
            // An absent key or section gives back the default passed in.
            Assert.Equal("10", ini.IniReadValue("Tags", "9", "10"));
            Assert.Equal("x", ini.IniReadValue("Missing", "Total", "x"));
            File.Delete(path);
        }

        [Fact]
        public void LicenceChecksRefuse()
        {
            Assert.False(Talsatec.Protection.DemoProtect.Check(Folder));
            Assert.False(OnlineProtect.IsActivated(Folder));

            string keyFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(keyFolder);
            Assert.Equal(UsbProtectionResult.RegKeyMissing, UsbProtect.CheckUSB(keyFolder));
            // Adding a key.ini with a RegKey in its Licence section turns the missing-key result
            // into an invalid-key one.
            File.WriteAllText(Path.Combine(keyFolder, "key.ini"), "[Licence]\r\nRegKey=ABCDEFGH-ABCD-ABCD-ABCD-ABCDEFABCDEF\r\n");
            Assert.Equal(UsbProtectionResult.RegKeyInvalid, UsbProtect.CheckUSB(keyFolder));
            Directory.Delete(keyFolder, true);
        }

        [Fact]
        public void OnlineActivationIsRefusedByTheLicenceServer()
        {
            // Binds to port 0 so the system picks a free port, then frees that port for the
            // server.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            using (Process server = Process.Start(new ProcessStartInfo("python3", "licence_server.py " + port)
                { WorkingDirectory = Folder, UseShellExecute = false }))
            {
                try
                {
                    // Gives the server a second to start listening.
                    System.Threading.Thread.Sleep(1000);
                    // Routes web requests through the local server as a proxy, so the activation
                    // request reaches it.
                    WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);
                    OnlineProtect.ActivateResult result = OnlineProtect.Activate(Folder, "ElvoFen");
                    Assert.Equal(OnlineProtect.ActivateResultType.Failed, result.ResultType);
                }
                finally
                {
                    // Kills the server whether the assert passes or not.
                    server.Kill();
                }
            }
        }
    }
}

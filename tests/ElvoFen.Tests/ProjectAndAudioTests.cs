/*
 * Tests that drive the main window and its item collection through private fields, menu items and
 * methods reached with the Ui helpers. One test records an audio note and deletes it. Three save a
 * project to a zip and open it again in a new window, checking item order, indent, notes, titles,
 * dates and text. One loads an English-labelled item into a collection running a German copy of
 * the language file. Each window is shown and its messages pumped before items are read.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Ionic.Zip;
using Talsatec.Internationalisation;
using Xunit;

namespace ElvoFen.Tests
{
    public class ProjectAndAudioTests
    {
        /// <summary>
        /// Clicks the item's record menu entry, waits while the recording form stays open, then
        /// stops it, so the length of the written wav follows the sleep.
        /// </summary>
        private static string Record(frmElvoFen window, CaptureItem item, int milliseconds)
        {
            Ui.Click(item, "tsMRecord");
            Form recording = Ui.Get<Form>(window, "mFrmRecording");
            Assert.True(recording.Visible);
            System.Threading.Thread.Sleep(milliseconds);
            Ui.Click(recording, "btnStop");
            return item.ItemData.AudioNote;
        }

        /// <summary>
        /// Saves as the save dialog would: to the file, under the file's name.
        /// </summary>
        private static void SaveAs(frmElvoFen window, string path)
        {
            Ui.Items(window).SavePath = path;
            // The private project name is set to the file name without extension, as the save
            // dialog would; the window title checked later is built from it.
            typeof(frmElvoFen).GetField("mProjectName", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(window, Path.GetFileNameWithoutExtension(path));
            Assert.True(window.SaveProject(false));
        }

        [Fact]
        public void RecordingBecomesTheItemsNoteAndDeleteRemovesIt()
        {
            using (frmElvoFen window = Ui.WindowWithItems("A", "B"))
            {
                CaptureItem item = Ui.Items(window)[1];
                string note = Record(window, item, 1500);
                Assert.True(item.HasCurrentAudioNote);
                // The recording belongs to the item at index 1, and its note path is expected to
                // end in that index.
                Assert.EndsWith("1.wav", note);
                byte[] wav = File.ReadAllBytes(note);
                Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(wav, 0, 4));
                // In the canonical 44-byte WAV header, byte 28 holds the byte rate and byte 40 the
                // data size. For 1.5 s of 16-bit mono at 44100 Hz, that is 132300 / 88200 = 1.5.
                double seconds = BitConverter.ToInt32(wav, 40) / (double)BitConverter.ToInt32(wav, 28);
                // The range leaves room for the delay in starting and stopping around the 1500 ms
                // sleep.
                Assert.InRange(seconds, 1.3, 2.5);

                Ui.Click(item, "tsMDeleteAudio");
                Assert.False(item.HasCurrentAudioNote);
                // Deleting the note removes its file from disk as well as from the item.
                Assert.False(File.Exists(note));
                window.Close();
            }
        }

        [Fact]
        public void SavedProjectOpensWithOrderIndentAndNote()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ccp");
            using (frmElvoFen window = Ui.WindowWithItems("A", "B", "C"))
            {
                C_CapturedCollection items = Ui.Items(window);
                // B is indented, C gets a note and then moves to the top, so the saved order is C,
                // A, B with B indented.
                Ui.Click(items[1], "tsMIndent");
                Record(window, items[2], 300);
                Ui.Click(items[2], "tsMToTop");
                SaveAs(window, path);
                window.Close();
            }
            using (ZipFile zip = ZipFile.Read(path))
                Assert.Equal(new[] { "0.rtf", "0.wav", "1.rtf", "2.rtf", "config.ini" }, zip.EntryFileNames.OrderBy(n => n));

            using (frmElvoFen window = new frmElvoFen(path))
            {
                window.Show();
                // Pumping lets the project finish loading before items are read.
                Ui.Pump();
                C_CapturedCollection items = Ui.Items(window);
                Assert.Equal(new[] { "C", "A", "B" }, items.Cast<CaptureItem>().Select(i => i.ItemData.Title));
                Assert.True(items[2].Indented);
                Assert.True(items[0].HasCurrentAudioNote && File.Exists(items[0].ItemData.AudioNote));
                Assert.Equal("ElvoFen - " + Path.GetFileNameWithoutExtension(path), window.Text);

                // A file that is not a project leaves the open one as it was.
                window.OpenProjectFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ElvoFen.lang.xml"));
                // The collection object read before the failed open still holds all three items.
                Assert.Equal(3, items.Count);
                window.Close();
            }
            File.Delete(path);
        }

        [Fact]
        public void ReopenedItemsKeepTitleAndDateAndAFailedSaveKeepsTheFile()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ccp");
            using (frmElvoFen window = new frmElvoFen(""))
            {
                window.Show();
                // Captured on a single-digit day, with a bracket further down the text.
                Ui.Call(window, "AddItem", new C_CaptureItemData("A", "see (below)", new DateTime(2014, 3, 5), "src"), "");
                // An item whose text was cut down to a word and an unfinished bracket.
                CaptureItem cut = (CaptureItem)Ui.Call(window, "AddItem", new C_CaptureItemData("B", "b", DateTime.Now, "src"), "");
                // The text is replaced directly, leaving a bracket that is never closed.
                cut.GetTextArea().Text = "Idea (see";
                SaveAs(window, path);

                // Once the temp folder has gone, a save fails and leaves the saved project alone.
                Directory.Delete(Ui.Get<string>(window, "mTempDir"), true);
                // The save is expected to return false, and the earlier file must still exist.
                Assert.False(window.SaveProject(false));
                Assert.True(File.Exists(path));
                window.Close();
            }
            using (frmElvoFen window = new frmElvoFen(path))
            {
                window.Show();
                Ui.Pump();
                C_CapturedCollection items = Ui.Items(window);
                Assert.Equal("A", items[0].ItemData.Title);
                // The date of 5 March survives the round trip through the file.
                Assert.Equal(new DateTime(2014, 3, 5), items[0].ItemData.DateTime);
                Assert.Equal(2, items.Count);
                // Every reopened item is placed in the window's table layout panel.
                Assert.All(items.Cast<CaptureItem>(), i => Assert.Same(Ui.Get<C_TableLayoutPanel>(window, "tblItems"), i.Parent));
                Assert.Contains("Idea (see", items[1].GetTextArea().Text);
                window.Close();
            }
            File.Delete(path);
        }

        [Fact]
        public void ProjectWithASpacedNameSavedTwiceReopensWithTheSecondSave()
        {
            // A fresh folder holds the spaced file name and is deleted whole at the end.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "Biology notes.ccp");
            using (frmElvoFen window = Ui.WindowWithItems("A"))
            {
                RichTextBox text = Ui.Items(window)[0].GetTextArea();
                text.AppendText(" Edit one.");
                SaveAs(window, path);
                text.AppendText(" Edit two.");
                // The second save reuses the path set by SaveAs, with no dialog.
                Assert.True(window.SaveProject(false));
                window.Close();
            }
            using (frmElvoFen window = new frmElvoFen(path))
            {
                window.Show();
                Ui.Pump();
                Assert.Contains("Edit one. Edit two.", Ui.Items(window)[0].GetTextArea().Text);
                window.Close();
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void TranslatedInterfaceReadsAnItemSavedInEnglish()
        {
            // The program's texts with a German copy whose source tag is translated.
            string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ElvoFen.lang.xml"));
            int start = xml.IndexOf("<language ");
            // The "+ 11" takes in the closing tag itself. The codes and country change to German,
            // and the source label becomes "Quelle:".
            string german = xml.Substring(start, xml.IndexOf("</language>") + 11 - start)
                .Replace("\"en\" defaultcountry=\"GB\"", "\"de\" defaultcountry=\"DE\"").Replace("\"GB\"", "\"DE\"").Replace(">Source:<", ">Quelle:<");
            // The German copy goes in before the root's closing tag and is loaded with the de-DE
            // culture.
            I18N i18n = new I18N(new MemoryStream(Encoding.UTF8.GetBytes(xml.Replace("</internationalisation>", german + "</internationalisation>"))), "de-DE");
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".rtf");
            // The file uses the English layout: a bold title with its date in brackets, a body,
            // then a bold "Source:" label.
            File.WriteAllText(file, @"{\rtf1\ansi{\b A (12 Mar 2014)}\par body\par\par{\b Source: } src}");
            using (Form host = new Form())
            {
                C_CapturedCollection items = new C_CapturedCollection(host, i18n, new C_UndoRedo(), null, new ImageList(), new ImageList(),
                    Path.GetTempPath(), new DataObject());
                // LoadedItem marks the item as read from the given rtf file, not built from a
                // capture.
                CaptureItem item = items.AddNewItem(new C_CaptureItemData { LoadedItem = true }, file);
                Assert.Same(items[0], item);
                Assert.Equal("A", item.ItemData.Title);
                // The title and source are still found in the English file although the interface
                // labels are German.
                Assert.StartsWith("Source:", item.ItemData.Source);
            }
            File.Delete(file);
        }
    }
}

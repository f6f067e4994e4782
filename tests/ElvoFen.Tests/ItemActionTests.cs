/*
 * Checks the per-item menu actions in a main window: moves, delete with undo and redo, indent and
 * typing with undo and redo, copy and paste through the clipboard, and files dropped onto an item.
 * Order compares the collection's titles with the table's rows, so every move or delete is also
 * checked to keep the two in step.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ElvoFen.Tests
{
    public class ItemActionTests
    {
        private static string Order(frmElvoFen window)
        {
            C_CapturedCollection items = Ui.Items(window);
            string collection = string.Join(",", items.Cast<CaptureItem>().Select(i => i.ItemData.Title));
            string rows = string.Join(",", Ui.Get<C_TableLayoutPanel>(window, "tblItems").Controls.Cast<CaptureItem>().Select(i => i.ItemData.Title));
            // A mismatch fails the test here, before the caller compares the order itself.
            Assert.Equal(collection, rows);
            return collection;
        }

        [Fact]
        public void MovesAndDeleteKeepRowsInOrderAndUndoBringsItemBack()
        {
            using (frmElvoFen window = Ui.WindowWithItems("A", "B", "C"))
            {
                C_CapturedCollection items = Ui.Items(window);
                // Indexes follow the collection's current order: moving A to the bottom gives
                // B,C,A.
                Ui.Click(items[0], "tsMToBottom");
                Assert.Equal("B,C,A", Order(window));
                // items[2] is now A, which moves up past C.
                Ui.Click(items[2], "tsMUp");
                Assert.Equal("B,A,C", Order(window));
                // items[2] is now C, which goes in front of B.
                Ui.Click(items[2], "tsMToTop");
                Assert.Equal("C,B,A", Order(window));
                // items[0] is C, which moves down past B.
                Ui.Click(items[0], "tsMDown");
                Assert.Equal("B,C,A", Order(window));

                // items[1] is C, so deleting it leaves B,A.
                Ui.Click(items[1], "tsMDelete");
                Assert.Equal("B,A", Order(window));
                window.Undo();
                Assert.Equal("B,C,A", Order(window));
                // Undo is expected to restore the deleted item's text as well as its place.
                Assert.Contains("C text", items[1].GetTextArea().Text);
                window.Redo();
                Assert.Equal("B,A", Order(window));
                window.Close();
            }
        }

        [Fact]
        public void IndentAndTypingAreUndoneAndRedone()
        {
            using (frmElvoFen window = Ui.WindowWithItems("A", "B"))
            {
                CaptureItem item = Ui.Items(window)[1];
                Ui.Click(item, "tsMIndent");
                Assert.True(item.Indented);
                // An indented item is expected to have a left margin of 40.
                Assert.Equal(40, item.Margin.Left);
                window.Undo();
                Assert.False(item.Indented);
                window.Redo();
                Assert.True(item.Indented);

                // Typing goes into the other item: under Mono an indent raises no TextChanged, so
                // the item's next change is still taken for the indent's.
                item = Ui.Items(window)[0];
                Ui.Call(item, "TextArea_MouseUp", item.GetTextArea(), new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                item.GetTextArea().AppendText(" typed");
                // The typing is expected to mark the collection as changed.
                Assert.True(Ui.Items(window).Changed);
                window.Undo();
                Assert.DoesNotContain("typed", item.GetTextArea().Text);
                window.Redo();
                Assert.Contains("typed", item.GetTextArea().Text);
                window.Close();
            }
        }

        [Fact]
        public void PasteAndClipboardGoThroughTheSelectedItem()
        {
            using (frmElvoFen window = Ui.WindowWithItems("A", "B"))
            {
                CaptureItem item = Ui.Items(window)[0];
                Ui.Click(item, "tsMClipboard");
                Assert.Contains("A text", Clipboard.GetText());

                Clipboard.SetText("pasted words");
                Ui.Call(item, "btnMore_Click", Ui.Get<Button>(item, "btnMore"), EventArgs.Empty);
                Ui.Click(item, "tsMPaste");
                Assert.Contains("pasted words", item.GetTextArea().Text);
                window.Close();
            }
        }

        private static void Drop(CaptureItem item, string file)
        {
            // Wraps the one path as file-drop data, dropped at (10, 10) with Copy as both the
            // allowed effect and the effect.
            var data = new System.Windows.Forms.DataObject(DataFormats.FileDrop, new[] { file });
            Ui.Call(item, "CaptureItem_DragDrop", item, new DragEventArgs(data, 0, 10, 10, DragDropEffects.Copy, DragDropEffects.Copy));
            Ui.Pump(20);
        }

        [Fact]
        public void DroppedFilesLandInTheItem()
        {
            // Names built from new GUIDs keep each run's files apart. The picture's extension is
            // in capitals.
            string text = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            string picture = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".PNG");
            string wav = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav");
            string notAProject = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ccp");
            File.WriteAllText(text, "dropped words");
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(4, 4))
                bitmap.Save(picture, System.Drawing.Imaging.ImageFormat.Png);
            // The audio file holds just four bytes, which is enough for the byte-for-byte
            // comparison below.
            File.WriteAllBytes(wav, new byte[] { 82, 73, 70, 70 });
            File.WriteAllText(notAProject, "not a project");
            // A web address with a capitalised extension is expected to count as an image.
            Assert.True(C_CaptureUtils.FileIsImage("http://example.org/photo.JPEG"));
            using (frmElvoFen window = Ui.WindowWithItems("A", "B"))
            {
                CaptureItem item = Ui.Items(window)[1];
                Drop(item, text);
                Assert.Contains("dropped words", item.GetTextArea().Text);

                // An image whose extension is in capitals is pasted as an image.
                Clipboard.Clear();
                Drop(item, picture);
                Assert.True(Clipboard.ContainsImage());
                // A dropped image is expected on the clipboard for pasting, not as the item's
                // image.
                Assert.False(item.HasCurrentImage);

                Drop(item, wav);
                Assert.True(item.HasCurrentAudioNote);
                Assert.Equal(File.ReadAllBytes(wav), File.ReadAllBytes(item.ItemData.AudioNote));
                // The audio note is stored as a copy whose name ends in 1.wav.
                Assert.EndsWith("1.wav", item.ItemData.AudioNote);

                // A missing file, or a .ccp that is no project, brings back no earlier drop.
                Ui.Click(item, "tsMDeleteAudio");
                foreach (string file in new[] { text + ".missing", notAProject })
                {
                    // The changed flag is cleared before each drop.
                    Ui.Items(window).Changed = false;
                    Drop(item, file);
                    Assert.False(item.HasCurrentAudioNote);
                }
                window.Close();
            }
            // Removes the temporary files after the window has closed.
            foreach (string file in new[] { text, picture, wav, notAProject })
                File.Delete(file);
        }
    }
}

/*
 * The main window. It loads the translation file beside the program and applies it, creates the
 * program's parts (C_Capture, C_WindowManager, C_UndoRedo, C_Export, C_CapturedCollection and the
 * capture, notice and recording forms) and joins them: every event they raise is handled here. The
 * items sit one a row in tblItems, in the collection's order, so that the rows, the collection,
 * C_Export's walk and SaveProject's numbering agree. Audio notes live in the project's temp folder
 * as <index>.wav and are renumbered whenever items move. Settings (hot keys, export options, last
 * directory) live in ElvoFen.ini beside the program.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Ionic.Zip;
using Talsatec.Internationalisation;

namespace ElvoFen
{
    public class frmElvoFen : Form
    {
        #region Constants

        private const int WM_HOTKEY = 0x0312;
        private const int HOTKEY_TEXT = 1;
        private const int HOTKEY_HIGHLIGHTS = 2;
        private const int HOTKEY_AREA = 3;
        private const int HOTKEY_DESKTOP = 4;
        /// <summary>
        /// Left margin of an indented row.
        /// </summary>
        private const int INDENT_MARGIN = 40;

        #endregion

        #region Imported functions

        [DllImport("user32.dll")]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, int fsModifiers, int vk);

        [DllImport("user32.dll")]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        [DllImport("winmm.dll")]
        private static extern int mciSendString(string command, StringBuilder returnValue, int returnLength, IntPtr callback);

        #endregion

        #region Private Member Variables

        /// <summary>
        /// Text of the last captured item, shown by frmCaptured.
        /// </summary>
        private static string mLastText = string.Empty;

        /// <summary>
        /// The folder of ElvoFen.exe, where the translation file and ElvoFen.ini lie.
        /// </summary>
        private static readonly string mProgramFolder = Path.GetDirectoryName(typeof(frmElvoFen).Assembly.Location);

        private I18N mI18N;
        private ini_File mSettings;
        private C_Capture mCapture;
        private C_WindowManager mWindowManager;
        private C_UndoRedo mUndoRedo;
        private C_Export mExport;
        private C_CapturedCollection mCapturedCollection;
        private DataObject mDataObject;
        private frmCaptured mFrmCaptured;
        private frmCaptureRectangle mFrmCaptureRectangle;
        private frmRecording mFrmRecording;

        /// <summary>
        /// The project's temp folder, with a trailing separator: the numbered .rtf and .wav files,
        /// config.ini and captured pictures.
        /// </summary>
        private string mTempDir;
        private string mProjectName;
        private string mLastDirectory;
        private bool mExportHeadings;
        private bool mExportContents;
        private bool mExportBibliography;
        private KeyCombo mTextKey;
        private KeyCombo mHighlightsKey;
        private KeyCombo mAreaKey;
        private KeyCombo mDesktopKey;

        /// <summary>
        /// The item last clicked, and its text as it was then, kept for the undo of typing.
        /// </summary>
        private CaptureItem mSelectedItem;
        private string mSelectedRtf = string.Empty;

        private ImageList imlPopup;
        private ImageList imlMore;
        private RichTextBox rtbTemp;
        private C_TableLayoutPanel tblItems;
        private C_CaptureToolStrip tsMain;
        private ToolStripSplitButton tsbCapture;
        private ToolStripMenuItem tsmiCaptureText;
        private ToolStripMenuItem tsmiCaptureHighlights;
        private ToolStripMenuItem tsmiCaptureArea;
        private ToolStripMenuItem tsmiCaptureDesktop;
        private ToolStripButton tsbNew;
        private ToolStripButton tsbOpen;
        private ToolStripButton tsbSave;
        private ToolStripButton tsbSaveAs;
        private ToolStripButton tsbUndo;
        private ToolStripButton tsbRedo;
        private ToolStripButton tsbPaste;
        private C_CaptureToolStrip tsExport;
        private ToolStripLabel tslSend;
        private ToolStripButton tsbWord;
        private ToolStripButton tsbPowerPoint;
        private ToolStripButton tsbTalsatecIdeas;
        private ToolStripButton tsbHeadings;
        private ToolStripButton tsbContents;
        private ToolStripButton tsbBibliography;

        #endregion

        #region Constructor

        public frmElvoFen(string projectPath)
        {
            // The translation is applied before any part is created, so that a machine culture
            // the file lacks has already fallen back to the default language when the parts read
            // their text.
            mI18N = new I18N(File.OpenRead(Path.Combine(mProgramFolder, "ElvoFen.lang.xml")));
            InitializeComponent();
            mI18N.Apply(this);
            InternationaliseControls();

            mSettings = new ini_File(Path.Combine(mProgramFolder, "ElvoFen.ini"));
            LoadSettings();

            mTempDir = Path.Combine(Path.GetTempPath(), "ElvoFen", Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(mTempDir);
            mProjectName = mI18N["Untitled"];

            CreateParts();

            if (projectPath != string.Empty)
                OpenProjectFile(projectPath);

            UpdateTitle();
        }

        /// <summary>
        /// Creates the program's parts and joins their events to this window.
        /// </summary>
        private void CreateParts()
        {
            mCapture = new C_Capture(mI18N);
            mWindowManager = new C_WindowManager();
            mUndoRedo = new C_UndoRedo();
            mDataObject = new DataObject();

            mExport = new C_Export(mCapture, null, mI18N, mProjectName, tblItems.Controls, mTempDir,
                mExportHeadings, mExportBibliography, mExportContents, rtbTemp);
            mExport.NotifyTalsatecIdeasMenu += new NotifyTalsatecIdeasMenuEventHandler(Export_NotifyTalsatecIdeasMenu);

            mCapturedCollection = new C_CapturedCollection(this, mI18N, mUndoRedo, mExport, imlPopup, imlMore, mTempDir, mDataObject);
            mCapturedCollection.AddLoadedItem += new AddLoadedItemEventHandler(Collection_AddLoadedItem);
            mCapturedCollection.SendNewProjectName += new SendNewProjectNameEventHandler(Collection_SendNewProjectName);
            mCapturedCollection.UpdateLastDirectory += new UpdateLastDirectoryEventHandler(Collection_UpdateLastDirectory);
            mCapturedCollection.SendNewProject += new SendNewProjectEventHandler(NewProject);
            mExport.ItemList = mCapturedCollection;

            // The export resolved the companion program in its constructor, before anyone could
            // listen; asking again lets a missing one disable its menu entry.
            mExport.GetTalsatecIdeasPath();

            mFrmCaptured = new frmCaptured(mI18N, this);
            mFrmCaptureRectangle = new frmCaptureRectangle(this);
            mFrmCaptureRectangle.SendPicture += new SendPictureEventHandler(CaptureRectangle_SendPicture);
            mFrmCaptureRectangle.AddPicture += new AddPictureEventHandler(CaptureRectangle_AddPicture);
            mFrmRecording = new frmRecording(mI18N);
            mFrmRecording.StopRecording += new StopRecordingEventHandler(Recording_StopRecording);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the text of the last captured item.
        /// </summary>
        public static string GetLastText()
        {
            return mLastText;
        }

        /// <summary>
        /// Scrolls the item table to the newest item.
        /// </summary>
        public void UpdateScrollPosition()
        {
            try
            {
                if (tblItems.Controls.Count > 0)
                    tblItems.ScrollControlIntoView(tblItems.Controls[tblItems.Controls.Count - 1]);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Asks for the scroll to the newest item once the current message is handled.
        /// </summary>
        public void NotifyScrollUpdate()
        {
            try
            {
                if (IsHandleCreated)
                    BeginInvoke(new MethodInvoker(UpdateScrollPosition));
            }
            catch
            {
            }
        }

        #endregion

        #region Captures

        /// <summary>
        /// Captures the text selected in the window that was active before ElvoFen: the window
        /// manager's current window, or its last one when the current one is ElvoFen itself.
        /// </summary>
        public void CaptureText()
        {
            try
            {
                IntPtr own = C_Capture.GetAncestor(this.Handle, C_Capture.GetAncestor_Flags.Root);
                IntPtr target = (mWindowManager.CurrentWinHandle != own && mWindowManager.CurrentWinHandle != this.Handle)
                    ? mWindowManager.CurrentWinHandle : mWindowManager.LastWinHandle;

                C_CaptureItemData data = mCapture.CaptureSelectedText(target);
                if (data != null)
                    AddCapturedItem(data);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Captures the highlights of the active Word document, one item per colour.
        /// </summary>
        public void CaptureHighlights()
        {
            try
            {
                System.Collections.Generic.List<C_CaptureItemData> highlights = mCapture.CaptureHighlightedText();
                if (highlights == null)
                {
                    ShowProgramMissing(mI18N["Microsoft Word"]);
                    return;
                }
                foreach (C_CaptureItemData data in highlights)
                {
                    data.IsHighlighted = true;
                    AddCapturedItem(data);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Hides the window and lets the user drag an area of the screen in frmCaptureRectangle.
        /// </summary>
        public void CaptureArea()
        {
            try
            {
                HideForGrab();
                mFrmCaptureRectangle.ShowPicture(new ScreenCapture().CaptureScreen(false));
                mFrmCaptureRectangle.Activate();
            }
            catch
            {
                this.Show();
            }
        }

        /// <summary>
        /// Captures the whole desktop as an image item.
        /// </summary>
        public void CaptureDesktop()
        {
            try
            {
                HideForGrab();
                mFrmCaptureRectangle.CaptureDesktop();
            }
            catch
            {
            }
            this.Show();
        }

        /// <summary>
        /// Hides this window and waits for the screen behind it to be redrawn.
        /// </summary>
        private void HideForGrab()
        {
            this.Hide();
            Application.DoEvents();
            System.Threading.Thread.Sleep(300);
            Application.DoEvents();
        }

        /// <summary>
        /// Adds a captured item, records its text as the last text and announces it.
        /// </summary>
        private void AddCapturedItem(C_CaptureItemData data)
        {
            AddItem(data, string.Empty);

            try
            {
                if (data.Text.StartsWith("{\\rtf"))
                {
                    rtbTemp.Rtf = data.Text;
                    mLastText = rtbTemp.Text;
                }
                else
                {
                    mLastText = (data.Text != string.Empty) ? data.Text : data.Title;
                }
            }
            catch
            {
                mLastText = data.Title;
            }

            if (mFrmCaptured.Visible)
                mFrmCaptured.Hide();
            mFrmCaptured.Show();
        }

        private void CaptureRectangle_SendPicture(Image picture, int index, bool cropped)
        {
            try
            {
                // Each picture gets its own file, which the image item keeps.
                string path = mTempDir + "Capture-" + Guid.NewGuid().ToString("N") + ".png";
                picture.Save(path, System.Drawing.Imaging.ImageFormat.Png);
                AddCapturedItem(new C_CaptureItemData(mI18N["Screen Capture"], path));
            }
            catch
            {
            }
        }

        private void CaptureRectangle_AddPicture()
        {
            this.Show();
            this.Activate();
        }

        #endregion

        #region Items

        /// <summary>
        /// Adds an item through the collection, joins its events and places it in the last row.
        /// </summary>
        private CaptureItem AddItem(C_CaptureItemData data, string loadPath)
        {
            CaptureItem item = mCapturedCollection.AddNewItem(data, loadPath);

            // An item the collection failed to list is not shown either.
            if (mCapturedCollection.ReturnIndex(item) < 0)
                return item;

            item.ItemDeleted += new ItemDeletedEventHandler(Item_ItemDeleted);
            item.ItemMovedTop += new ItemMovedTopEventHandler(Item_ItemMovedTop);
            item.ItemMovedBottom += new ItemMovedBottomEventHandler(Item_ItemMovedBottom);
            item.ItemMovedUp += new ItemMovedUpEventHandler(Item_ItemMovedUp);
            item.ItemMovedDown += new ItemMovedDownEventHandler(Item_ItemMovedDown);
            item.SendItemToWord += new SendItemToWordEventHandler(Item_SendItemToWord);
            item.SendItemToPowerPoint += new SendItemToPowerPointEventHandler(Item_SendItemToPowerPoint);
            item.RecordAudioNote += new RecordAudioNoteEventHandler(Item_RecordAudioNote);
            item.PlayAudioNote += new PlayAudioNoteEventHandler(Item_PlayAudioNote);
            item.StopAudioNote += new StopAudioNoteEventHandler(Item_StopAudioNote);
            item.SaveAudioNoteAsFile += new SaveAudioNoteAsFileEventHandler(Item_SaveAudioNoteAsFile);
            item.DeleteAudioNote += new DeleteAudioNoteEventHandler(Item_DeleteAudioNote);
            item.NewAudioEvent += new NewAudioItemEventHandler(Item_NewAudioEvent);
            item.OpenSourceURL += new OpenSourceURLEventHandler(Item_OpenSourceURL);
            item.CheckPasteEnabled += new CheckPasteEnabledEventHandler(Item_CheckPasteEnabled);
            item.CheckForRunningApps += new CheckForRunningAppsEventHandler(Item_CheckForRunningApps);
            item.NotifyTextChanged += new NotifyTextChangedEventHandler(Item_NotifyTextChanged);
            item.NotifyAudioDropped += new NotifyAudioDroppedEventHandler(Item_NotifyAudioDropped);
            item.SendSelectedIndex += new SendSelectedIndexEventHandler(Item_SendSelectedIndex);
            item.OpenProject += new OpenProjectEventHandler(OpenProject);
            item.ParentPaste += new ParentPasteEventHandler(PasteIntoSelectedItem);
            item.NotifyIndentation += new NotifyIndentationEventHandler(Item_NotifyIndentation);

            item.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tblItems.Controls.Add(item);
            ArrangeItems();
            mCapturedCollection.Changed = true;
            return item;
        }

        /// <summary>
        /// Takes the item at index out of the table and the collection. Its audio note is moved
        /// aside, so that an undo can bring it back.
        /// </summary>
        private void RemoveItem(int index)
        {
            CaptureItem item = mCapturedCollection[index];
            StopAudio();
            tblItems.Controls.Remove(item);
            mCapturedCollection.Remove(index);
            if (mSelectedItem == item)
                mSelectedItem = null;

            if (item.HasCurrentAudioNote && File.Exists(item.ItemData.AudioNote))
            {
                string aside = mTempDir + "Deleted-" + Guid.NewGuid().ToString("N") + ".wav";
                File.Move(item.ItemData.AudioNote, aside);
                item.ItemData.AudioNote = aside;
            }
            ArrangeItems();
            mCapturedCollection.Changed = true;
        }

        /// <summary>
        /// Moves an item and puts the rows and audio notes in the collection's new order.
        /// </summary>
        private void MoveItem(int from, int to)
        {
            mCapturedCollection.SwapItems(from, to);
            ArrangeItems();
            mCapturedCollection.Changed = true;
        }

        /// <summary>
        /// Puts the table's rows in the collection's order and renames the audio notes that are not
        /// at their items' positions, by way of temporary names so that no note overwrites another.
        /// </summary>
        private void ArrangeItems()
        {
            tblItems.SuspendLayout();
            for (int i = 0; i < mCapturedCollection.Count; i++)
            {
                tblItems.Controls.SetChildIndex(mCapturedCollection[i], i);
                tblItems.SetCellPosition(mCapturedCollection[i], new TableLayoutPanelCellPosition(0, i));
            }
            tblItems.ResumeLayout();

            try
            {
                for (int i = 0; i < mCapturedCollection.Count; i++)
                {
                    CaptureItem item = mCapturedCollection[i];
                    if (item.HasCurrentAudioNote && File.Exists(item.ItemData.AudioNote) && item.ItemData.AudioNote != mTempDir + i + ".wav")
                    {
                        string moving = mTempDir + "Moving-" + Guid.NewGuid().ToString("N") + ".wav";
                        File.Move(item.ItemData.AudioNote, moving);
                        item.ItemData.AudioNote = moving;
                    }
                }
                for (int i = 0; i < mCapturedCollection.Count; i++)
                {
                    CaptureItem item = mCapturedCollection[i];
                    if (item.HasCurrentAudioNote && File.Exists(item.ItemData.AudioNote) && item.ItemData.AudioNote != mTempDir + i + ".wav")
                    {
                        File.Move(item.ItemData.AudioNote, mTempDir + i + ".wav");
                        item.ItemData.AudioNote = mTempDir + i + ".wav";
                    }
                }
            }
            catch
            {
            }
        }

        private void Item_ItemDeleted(object sender, EventArgs e, bool undoing, int index, bool addToUndo)
        {
            try
            {
                if (addToUndo)
                    mUndoRedo.Additem(new C_Command("Delete", index.ToString(), sender));
                RemoveItem(index);
            }
            catch
            {
            }
        }

        private void Item_ItemMovedTop(object sender, EventArgs e, int index)
        {
            MoveItem(index, 0);
        }

        private void Item_ItemMovedUp(object sender, EventArgs e, int index)
        {
            MoveItem(index, index - 1);
        }

        private void Item_ItemMovedDown(object sender, EventArgs e, int index)
        {
            MoveItem(index, index + 1);
        }

        private void Item_ItemMovedBottom(object sender, EventArgs e, int index)
        {
            MoveItem(index, mCapturedCollection.Count - 1);
        }

        private void Item_NotifyIndentation(CaptureItem item)
        {
            item.Margin = new Padding(item.Indented ? INDENT_MARGIN : 3, 3, 3, 3);
            mCapturedCollection.Changed = true;
        }

        /// <summary>
        /// Marks the project changed; the first change to the selected item is recorded for undo
        /// with the text it had when it was selected.
        /// </summary>
        private void Item_NotifyTextChanged()
        {
            mCapturedCollection.Changed = true;
            if (mSelectedItem != null && !mSelectedItem.AddedTypingToUndo)
            {
                mUndoRedo.Additem(new C_Command("Typing", mCapturedCollection.ReturnIndex(mSelectedItem).ToString(), mSelectedRtf));
                mSelectedItem.AddedTypingToUndo = true;
            }
        }

        private void Item_SendSelectedIndex(IContainerControl item)
        {
            mSelectedItem = item as CaptureItem;
            if (mSelectedItem != null && !mSelectedItem.AddedTypingToUndo)
                mSelectedRtf = mSelectedItem.GetTextArea().Rtf;
        }

        /// <summary>
        /// Every item's Paste entry, and the toolbar's, follow what the clipboard holds.
        /// </summary>
        private void Item_CheckPasteEnabled()
        {
            bool enable = Clipboard.ContainsText() || Clipboard.ContainsImage() || Clipboard.ContainsAudio();
            tsbPaste.Enabled = enable;
            foreach (CaptureItem item in mCapturedCollection)
                item.UpdatePasteMenuItem(enable);
        }

        /// <summary>
        /// Pastes the clipboard into the item that has the focus, or else the one last clicked.
        /// </summary>
        private void PasteIntoSelectedItem()
        {
            try
            {
                CaptureItem target = mSelectedItem;
                foreach (CaptureItem item in mCapturedCollection)
                    if (item.ContainsFocus)
                        target = item;
                if (target != null)
                    target.GetTextArea().Paste();
            }
            catch
            {
            }
        }

        private void Item_CheckForRunningApps(object sender, EventArgs e)
        {
            CaptureItem item = (CaptureItem)sender;
            item.HasWordDoc = mCapture.HasMWordRunning();
            item.HasPPointPres = mCapture.HasPPointRunning();
        }

        /// <summary>
        /// Opens the item's source, a web address or a file, with its handler.
        /// </summary>
        private void Item_OpenSourceURL(object sender, EventArgs e, int index)
        {
            try
            {
                Process.Start(((CaptureItem)sender).ItemData.Source.Replace("Source:", string.Empty).Trim());
            }
            catch
            {
            }
        }

        private void Item_SendItemToWord(object sender, EventArgs e, int index)
        {
            if (!mCapture.WordIsInstalled())
            {
                ShowProgramMissing(mI18N["Microsoft Word"]);
                return;
            }
            mExport.InsertItemInWord((CaptureItem)sender, mTempDir, mExportHeadings, mExportContents, mExportBibliography);
        }

        private void Item_SendItemToPowerPoint(object sender, EventArgs e, int index)
        {
            if (!mCapture.PowerPointIsInstalled())
            {
                ShowProgramMissing(mI18N["Microsoft PowerPoint"]);
                return;
            }
            mExport.InsertItemInPowerPoint((CaptureItem)sender, mTempDir, mExportHeadings);
        }

        /// <summary>
        /// The message C_Export shows when Word or PowerPoint can't be reached.
        /// </summary>
        private void ShowProgramMissing(string program)
        {
            MessageBox.Show(mI18N["Error. Cannot find program:"] + " " + program, "ElvoFen", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        #endregion

        #region Audio notes

        private void Item_RecordAudioNote(object sender, EventArgs e, int index)
        {
            StopAudio();
            mciSendString("close recsound", null, 0, IntPtr.Zero);
            mciSendString("open new type waveaudio alias recsound", null, 0, IntPtr.Zero);
            mciSendString("record recsound", null, 0, IntPtr.Zero);
            mFrmRecording.Index = index;
            mFrmRecording.Show();
        }

        /// <summary>
        /// Saves the recording as &lt;index&gt;.wav, the name that saving and the exports use, and
        /// marks the item as having a note.
        /// </summary>
        private void Recording_StopRecording()
        {
            try
            {
                CaptureItem item = mCapturedCollection[mFrmRecording.Index];
                string path = mTempDir + mFrmRecording.Index + ".wav";
                mciSendString("stop recsound", null, 0, IntPtr.Zero);
                mciSendString("save recsound \"" + path + "\"", null, 0, IntPtr.Zero);
                mciSendString("close recsound", null, 0, IntPtr.Zero);

                item.ItemData.AudioNote = path;
                item.HasCurrentAudioNote = File.Exists(path);
                item.IsInPlay = false;
                item.UpdateAudioImage();
                mCapturedCollection.Changed = true;
            }
            catch
            {
            }
        }

        private void Item_PlayAudioNote(object sender, EventArgs e, int index)
        {
            StopAudio();
            mciSendString("open \"" + ((CaptureItem)sender).ItemData.AudioNote + "\" type waveaudio alias playsound", null, 0, IntPtr.Zero);
            mciSendString("play playsound", null, 0, IntPtr.Zero);
        }

        private void Item_StopAudioNote(object sender, EventArgs e, int index)
        {
            StopAudio();
        }

        /// <summary>
        /// Stops and closes any note that is playing.
        /// </summary>
        private void StopAudio()
        {
            try
            {
                mciSendString("stop playsound", null, 0, IntPtr.Zero);
                mciSendString("close playsound", null, 0, IntPtr.Zero);
            }
            catch
            {
            }
        }

        private void Item_SaveAudioNoteAsFile(object sender, EventArgs e, int index)
        {
            try
            {
                SaveFileDialog saveDlg = new SaveFileDialog();
                saveDlg.Filter = "Wave files|*.wav";
                saveDlg.Title = mI18N["Save as file"];
                saveDlg.InitialDirectory = mLastDirectory;
                if (saveDlg.ShowDialog() == DialogResult.OK)
                    File.Copy(((CaptureItem)sender).ItemData.AudioNote, saveDlg.FileName, true);
            }
            catch
            {
            }
        }

        private void Item_DeleteAudioNote(object sender, EventArgs e, int index, bool replacing)
        {
            try
            {
                CaptureItem item = (CaptureItem)sender;
                StopAudio();
                if (File.Exists(item.ItemData.AudioNote))
                    File.Delete(item.ItemData.AudioNote);
                item.ItemData.AudioNote = string.Empty;
                item.HasCurrentAudioNote = false;
                item.UpdateDeleteButton();
                item.UpdateAudioImage();
                mCapturedCollection.Changed = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// A dropped .wav file becomes the item's note, replacing any old one.
        /// </summary>
        private void Item_NewAudioEvent(object sender, EventArgs e, int index, string path)
        {
            try
            {
                CaptureItem item = (CaptureItem)sender;
                StopAudio();
                File.Copy(path, mTempDir + index + ".wav", true);
                item.ItemData.AudioNote = mTempDir + index + ".wav";
                item.HasCurrentAudioNote = true;
                item.UpdateAudioImage();
                mCapturedCollection.Changed = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// A .wav file dragged over an item may replace a note, so playing stops.
        /// </summary>
        private void Item_NotifyAudioDropped()
        {
            StopAudio();
        }

        #endregion

        #region Undo and redo

        public void Undo()
        {
            if (mUndoRedo.CanUndo)
                Replay(mUndoRedo.Undo(), true);
        }

        public void Redo()
        {
            if (mUndoRedo.CanRedo)
                Replay(mUndoRedo.Redo(), false);
        }

        /// <summary>
        /// Carries out a recorded command backwards (undoing) or forwards again: an indent undone
        /// is an outdent, typing swaps the texts either way, and a delete undone restores the item.
        /// </summary>
        private void Replay(C_Command command, bool undoing)
        {
            try
            {
                switch (command.Name)
                {
                    case "Indent":
                    case "Outdent":
                        CaptureItem item = mCapturedCollection[command.Index];
                        if ((command.Name == "Indent") != undoing)
                            item.Indent_Click(this, null, false, command.Index);
                        else
                            item.Outdent_Click(this, null, false, command.Index);
                        break;
                    case "Typing":
                        SwapText(command);
                        break;
                    case "Delete":
                        if (undoing)
                            RestoreItem(command);
                        else
                            RemoveItem(command.Index);
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Exchanges the item's text with the one the command keeps, so the same command serves
        /// undo and redo.
        /// </summary>
        private void SwapText(C_Command command)
        {
            RichTextBox textArea = mCapturedCollection[command.Index].GetTextArea();
            string current = textArea.Rtf;
            textArea.Rtf = (string)command.Data;
            command.Data = current;
        }

        /// <summary>
        /// Brings a deleted item back at its place, with its text, indent and audio note; the
        /// command then holds the new item for a redo.
        /// </summary>
        private void RestoreItem(C_Command command)
        {
            CaptureItem deleted = (CaptureItem)command.Data;
            CaptureItem item = AddItem(new C_CaptureItemData(deleted.ItemData), string.Empty);
            item.GetTextArea().Rtf = deleted.GetTextArea().Rtf;
            item.HasCurrentImage = deleted.HasCurrentImage;
            item.AddedTypingToUndo = deleted.AddedTypingToUndo;
            MoveItem(mCapturedCollection.Count - 1, command.Index);
            if (deleted.Indented)
                item.Indent_Click(this, null, false, command.Index);
            item.UpdateAudioImage();
            command.Data = item;
        }

        #endregion

        #region Projects

        /// <summary>
        /// Offers to save a changed project; false when the user cancels.
        /// </summary>
        private bool ConfirmSaveChanges()
        {
            if (!mCapturedCollection.Changed || mCapturedCollection.Count == 0)
                return true;
            DialogResult answer = MessageBox.Show(mI18N["Save changes to the current project?"], "ElvoFen",
                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (answer == DialogResult.Cancel)
                return false;
            return answer == DialogResult.No || SaveProject(false);
        }

        /// <summary>
        /// Empties the collection, the table, the undo history and the temp folder.
        /// </summary>
        private void ClearProject()
        {
            StopAudio();
            while (mCapturedCollection.Count > 0)
            {
                tblItems.Controls.Remove(mCapturedCollection[0]);
                mCapturedCollection.Remove(0);
            }
            mSelectedItem = null;
            mUndoRedo.Clear();
            foreach (string file in Directory.GetFiles(mTempDir))
                File.Delete(file);
            mCapturedCollection.Changed = false;
            mCapturedCollection.Saved = false;
        }

        public void NewProject()
        {
            try
            {
                if (!ConfirmSaveChanges())
                    return;
                ClearProject();
                mCapturedCollection.SavePath = string.Empty;
                mProjectName = mI18N["Untitled"];
                UpdateTitle();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Asks for a project file and opens it.
        /// </summary>
        public void OpenProjectWithDialog()
        {
            if (!ConfirmSaveChanges())
                return;
            string path = mCapturedCollection.SelectFileToLoad();
            if (path != string.Empty)
                OpenProjectFile(path);
        }

        /// <summary>
        /// Opens a project dropped on an item.
        /// </summary>
        private void OpenProject(string path)
        {
            if (ConfirmSaveChanges())
                OpenProjectFile(path);
        }

        /// <summary>
        /// Extracts the project into the temp folder and loads its items in file order; a file
        /// that is not a project leaves the current one as it is.
        /// </summary>
        public void OpenProjectFile(string path)
        {
            try
            {
                if (!File.Exists(path) || !ZipFile.IsZipFile(path))
                    return;
                ClearProject();
                mCapturedCollection.ExtractZip(path, mTempDir);
                mCapturedCollection.LoadProject(mTempDir);
                ArrangeItems();
                mCapturedCollection.Changed = false;
                mCapturedCollection.SavePath = Path.GetFullPath(path);
                mProjectName = Path.GetFileNameWithoutExtension(path);
                Collection_UpdateLastDirectory(mCapturedCollection.SavePath);
                UpdateTitle();
            }
            catch
            {
            }
        }

        private void Collection_AddLoadedItem(object sender, EventArgs e, bool highlighted, int fileNumber, bool indented)
        {
            CaptureItem loaded = (CaptureItem)sender;
            CaptureItem item = AddItem(loaded.ItemData, mTempDir + fileNumber + ".rtf");
            if (indented)
                item.Indent_Click(this, null, false, mCapturedCollection.ReturnIndex(item));
            item.UpdateAudioImage();
            loaded.Dispose();
        }

        /// <summary>
        /// Saves the project; a project without a file, or withDialog, asks where.
        /// </summary>
        public bool SaveProject(bool withDialog)
        {
            StopAudio();
            return mCapturedCollection.SaveProject(withDialog ? string.Empty : mCapturedCollection.SavePath,
                mProjectName, mTempDir, tblItems.Controls);
        }

        private void Collection_SendNewProjectName(string projectName, bool saved, bool changed)
        {
            mProjectName = Path.GetFileNameWithoutExtension(projectName);
            UpdateTitle();
        }

        private void Collection_UpdateLastDirectory(string path)
        {
            try
            {
                mLastDirectory = Path.GetDirectoryName(path);
                mSettings.IniWriteValue("Settings", "LastDirectory", mLastDirectory);
            }
            catch
            {
            }
        }

        private void UpdateTitle()
        {
            this.Text = "ElvoFen - " + mProjectName;
            mExport.ProjectName = mProjectName;
        }

        #endregion

        #region Export

        private void SendProjectToWord()
        {
            mExport.SendProjectToWord(mTempDir, mExportHeadings, mExportContents, mExportBibliography);
        }

        private void SendProjectToPowerPoint()
        {
            mExport.SendProjectToPowerPoint(mTempDir, mExportHeadings);
        }

        private void SendProjectToTalsatecIdeas()
        {
            mExport.SendProjectToTalsatecIdeas(mProjectName, mExportHeadings);
        }

        private void Export_NotifyTalsatecIdeasMenu()
        {
            tsbTalsatecIdeas.Enabled = false;
        }

        #endregion

        #region Settings and hot keys

        private void LoadSettings()
        {
            mExportHeadings = mSettings.IniReadValue("Export", "Headings", "1") == "1";
            mExportContents = mSettings.IniReadValue("Export", "TableOfContents", "1") == "1";
            mExportBibliography = mSettings.IniReadValue("Export", "Bibliography", "0") == "1";
            mLastDirectory = mSettings.IniReadValue("Settings", "LastDirectory", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            mTextKey = ReadKeyCombo("CaptureText", new KeyCombo(Keys.D1, KeyModifiers.Control, KeyModifiers.Alt));
            mHighlightsKey = ReadKeyCombo("CaptureHighlights", new KeyCombo(Keys.D2, KeyModifiers.Control, KeyModifiers.Alt));
            mAreaKey = ReadKeyCombo("CaptureArea", new KeyCombo(Keys.D3, KeyModifiers.Control, KeyModifiers.Alt));
            mDesktopKey = ReadKeyCombo("CaptureDesktop", new KeyCombo(Keys.D4, KeyModifiers.Control, KeyModifiers.Alt));
            tsbHeadings.Checked = mExportHeadings;
            tsbContents.Checked = mExportContents;
            tsbBibliography.Checked = mExportBibliography;
        }

        private void SaveSettings()
        {
            mSettings.IniWriteValue("Export", "Headings", mExportHeadings ? "1" : "0");
            mSettings.IniWriteValue("Export", "TableOfContents", mExportContents ? "1" : "0");
            mSettings.IniWriteValue("Export", "Bibliography", mExportBibliography ? "1" : "0");
            WriteKeyCombo("CaptureText", mTextKey);
            WriteKeyCombo("CaptureHighlights", mHighlightsKey);
            WriteKeyCombo("CaptureArea", mAreaKey);
            WriteKeyCombo("CaptureDesktop", mDesktopKey);
        }

        /// <summary>
        /// A hot key is kept as its two modifiers and its key, for example "Control,Alt,D1".
        /// </summary>
        private KeyCombo ReadKeyCombo(string name, KeyCombo defaultCombo)
        {
            try
            {
                string[] parts = mSettings.IniReadValue("Hotkeys", name, string.Empty).Split(',');
                return new KeyCombo((Keys)Enum.Parse(typeof(Keys), parts[2]),
                    (KeyModifiers)Enum.Parse(typeof(KeyModifiers), parts[0]), (KeyModifiers)Enum.Parse(typeof(KeyModifiers), parts[1]));
            }
            catch
            {
                return defaultCombo;
            }
        }

        private void WriteKeyCombo(string name, KeyCombo combo)
        {
            mSettings.IniWriteValue("Hotkeys", name, combo.Modifier_1 + "," + combo.Modifier_2 + "," + combo.Key);
        }

        private void RegisterHotKeys()
        {
            try
            {
                RegisterHotKey(this.Handle, HOTKEY_TEXT, (int)(mTextKey.Modifier_1 | mTextKey.Modifier_2), (int)mTextKey.Key);
                RegisterHotKey(this.Handle, HOTKEY_HIGHLIGHTS, (int)(mHighlightsKey.Modifier_1 | mHighlightsKey.Modifier_2), (int)mHighlightsKey.Key);
                RegisterHotKey(this.Handle, HOTKEY_AREA, (int)(mAreaKey.Modifier_1 | mAreaKey.Modifier_2), (int)mAreaKey.Key);
                RegisterHotKey(this.Handle, HOTKEY_DESKTOP, (int)(mDesktopKey.Modifier_1 | mDesktopKey.Modifier_2), (int)mDesktopKey.Key);
            }
            catch
            {
            }
        }

        private void UnregisterHotKeys()
        {
            try
            {
                for (int id = HOTKEY_TEXT; id <= HOTKEY_DESKTOP; id++)
                    UnregisterHotKey(this.Handle, id);
            }
            catch
            {
            }
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_HOTKEY)
            {
                switch (m.WParam.ToInt32())
                {
                    case HOTKEY_TEXT:
                        CaptureText();
                        break;
                    case HOTKEY_HIGHLIGHTS:
                        CaptureHighlights();
                        break;
                    case HOTKEY_AREA:
                        CaptureArea();
                        break;
                    case HOTKEY_DESKTOP:
                        CaptureDesktop();
                        break;
                }
                return;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Ctrl+Z and Ctrl+Y undo and redo ElvoFen's recorded actions.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == (Keys.Control | Keys.Z))
            {
                Undo();
                return true;
            }
            if (keyData == (Keys.Control | Keys.Y))
            {
                Redo();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion

        #region Form events

        private void frmElvoFen_Load(object sender, EventArgs e)
        {
            RegisterHotKeys();
        }

        /// <summary>
        /// Stops the window manager's thread, autosaves the project (an untitled one as
        /// Untitled.ccp in the application data folder) and keeps the settings.
        /// </summary>
        private void frmElvoFen_FormClosing(object sender, FormClosingEventArgs e)
        {
            mWindowManager.StopTracking();
            UnregisterHotKeys();
            StopAudio();
            try
            {
                if (mCapturedCollection.SavePath == string.Empty)
                    Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                        "Talsatec Software", "ElvoFen", Application.ProductVersion));
                mCapturedCollection.SaveProject(mCapturedCollection.SavePath, mProjectName, mTempDir, tblItems.Controls, true);
                SaveSettings();
                mCapture.Dispose();
                Directory.Delete(mTempDir, true);
            }
            catch
            {
            }
        }

        #endregion

        #region Initialisation

        private void InternationaliseControls()
        {
            try
            {
                tsbCapture.Text = mI18N["Capture text"];
                tsmiCaptureText.Text = mI18N["Capture text"];
                tsmiCaptureHighlights.Text = mI18N["Capture Word highlights"];
                tsmiCaptureArea.Text = mI18N["Capture area"];
                tsmiCaptureDesktop.Text = mI18N["Capture desktop"];
                tsbNew.Text = mI18N["New project"];
                tsbOpen.Text = mI18N["Open Project"];
                tsbSave.Text = mI18N["Save"];
                tsbSaveAs.Text = mI18N["Save as"];
                tsbUndo.Text = mI18N["Undo"];
                tsbRedo.Text = mI18N["Redo"];
                tsbPaste.Text = mI18N["Paste"];
                tslSend.Text = mI18N["Send project to"];
                tsbWord.Text = mI18N["Microsoft Word"];
                tsbPowerPoint.Text = mI18N["Microsoft PowerPoint"];
                tsbTalsatecIdeas.Text = mI18N["Talsatec Ideas"];
                tsbHeadings.Text = mI18N["Export headings"];
                tsbContents.Text = mI18N["Table of Contents"];
                tsbBibliography.Text = mI18N["Bibliography"];
            }
            catch
            {
            }
        }

        private void InitializeComponent()
        {
            this.imlPopup = new ImageList();
            this.imlMore = new ImageList();
            // Blank placeholders at every index that CaptureItem.LoadIcons reads.
            for (int i = 0; i < 37; i++)
                this.imlPopup.Images.Add(new Bitmap(16, 16));
            for (int i = 0; i < 2; i++)
                this.imlMore.Images.Add(new Bitmap(16, 16));

            this.rtbTemp = new RichTextBox();
            this.rtbTemp.Name = "rtbTemp";
            this.rtbTemp.Visible = false;

            this.tblItems = new C_TableLayoutPanel();
            this.tblItems.Name = "tblItems";
            this.tblItems.Dock = DockStyle.Fill;
            this.tblItems.AutoScroll = true;
            this.tblItems.ColumnCount = 1;
            this.tblItems.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tblItems.GrowStyle = TableLayoutPanelGrowStyle.AddRows;
            this.tblItems.BackColor = SystemColors.Window;

            this.tsmiCaptureText = new ToolStripMenuItem("Capture text", null, (s, e) => CaptureText());
            this.tsmiCaptureHighlights = new ToolStripMenuItem("Capture Word highlights", null, (s, e) => CaptureHighlights());
            this.tsmiCaptureArea = new ToolStripMenuItem("Capture area", null, (s, e) => CaptureArea());
            this.tsmiCaptureDesktop = new ToolStripMenuItem("Capture desktop", null, (s, e) => CaptureDesktop());
            this.tsbCapture = new ToolStripSplitButton("Capture text");
            this.tsbCapture.DropDownItems.AddRange(new ToolStripItem[] { this.tsmiCaptureText, this.tsmiCaptureHighlights,
                this.tsmiCaptureArea, this.tsmiCaptureDesktop });
            this.tsbCapture.Name = "tsbCapture";
            this.tsbCapture.ButtonClick += (s, e) => CaptureText();

            this.tsbNew = new ToolStripButton("New project", null, (s, e) => NewProject());
            this.tsbOpen = new ToolStripButton("Open project", null, (s, e) => OpenProjectWithDialog());
            this.tsbSave = new ToolStripButton("Save", null, (s, e) => SaveProject(false));
            this.tsbSaveAs = new ToolStripButton("Save as", null, (s, e) => SaveProject(true));
            this.tsbUndo = new ToolStripButton("Undo", null, (s, e) => Undo());
            this.tsbRedo = new ToolStripButton("Redo", null, (s, e) => Redo());
            this.tsbPaste = new ToolStripButton("Paste", null, (s, e) => PasteIntoSelectedItem());

            // The exports and their options sit on a second toolbar of plain buttons.
            this.tslSend = new ToolStripLabel("Send project to");
            this.tsbWord = new ToolStripButton("Microsoft Word", null, (s, e) => SendProjectToWord());
            this.tsbPowerPoint = new ToolStripButton("Microsoft PowerPoint", null, (s, e) => SendProjectToPowerPoint());
            this.tsbTalsatecIdeas = new ToolStripButton("Talsatec Ideas", null, (s, e) => SendProjectToTalsatecIdeas());
            this.tsbHeadings = new ToolStripButton("Export headings", null, (s, e) => mExportHeadings = tsbHeadings.Checked);
            this.tsbContents = new ToolStripButton("Table of Contents", null, (s, e) => mExportContents = tsbContents.Checked);
            this.tsbBibliography = new ToolStripButton("Bibliography", null, (s, e) => mExportBibliography = tsbBibliography.Checked);
            this.tsbHeadings.CheckOnClick = true;
            this.tsbContents.CheckOnClick = true;
            this.tsbBibliography.CheckOnClick = true;
            this.tsExport = new C_CaptureToolStrip();
            this.tsExport.Name = "tsExport";
            this.tsExport.Renderer = new C_ToolStripRenderer();
            this.tsExport.Items.AddRange(new ToolStripItem[] { this.tslSend, this.tsbWord, this.tsbPowerPoint, this.tsbTalsatecIdeas,
                new ToolStripSeparator(), this.tsbHeadings, this.tsbContents, this.tsbBibliography });

            this.tsMain = new C_CaptureToolStrip();
            this.tsMain.Name = "tsMain";
            this.tsMain.Renderer = new C_ToolStripRenderer();
            this.tsMain.Items.AddRange(new ToolStripItem[] { this.tsbCapture, new ToolStripSeparator(), this.tsbNew, this.tsbOpen,
                this.tsbSave, this.tsbSaveAs, new ToolStripSeparator(), this.tsbUndo, this.tsbRedo, this.tsbPaste });

            this.Controls.Add(this.tblItems);
            this.Controls.Add(this.tsExport);
            this.Controls.Add(this.tsMain);
            this.Controls.Add(this.rtbTemp);
            this.Name = "frmElvoFen";
            this.Text = "ElvoFen";
            this.ClientSize = new Size(1000, 640);
            this.Load += new EventHandler(this.frmElvoFen_Load);
            this.FormClosing += new FormClosingEventHandler(this.frmElvoFen_FormClosing);
        }

        #endregion
    }
}

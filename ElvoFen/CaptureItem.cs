/*
 * Shows one captured entry in a rich text box and turns nearly every user action into an event for
 * the parent, passing the item's current index in Parent.Controls. The constructor runs
 * Initialise, which builds the controls, sets menu icons and localised labels and wires the drag
 * handlers, then fills the text from the data's RTF, plain text or image. The context menu is
 * re-enabled item by item each time it opens, from flags exposed as public properties. Every drag
 * event is forwarded to the shared shell drag helper; dropped files are inserted one timer tick
 * later, and web images go through a temp file and the clipboard.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElvoFen.Properties;
using System.Globalization;
using Talsatec.Internationalisation;
using System.IO;
using Ionic.Zip;
using System.Net;
using System.Windows.Automation;
using mshtml;

namespace ElvoFen
{
	public partial class CaptureItem : UserControl
	{
		#region Constants
		
        // Constants
        private const int PADDING = 2;
        /// <summary>
        /// Left indent that Indent_Click applies to every paragraph through SelectionIndent;
        /// Outdent_Click sets it back to 0.
        /// </summary>
        private const int TEXTINDENT = 30;
        /// <summary>
        /// Margin inside the item's screen bounds that CaptureItem_DragOver still counts as
        /// outside, so a cursor within one pixel of an edge is treated as having left.
        /// </summary>
        private const int BORDER_DRAG = 1;
        
        #endregion

		#region Private Member Variables
		
        /// <summary>
        /// Data passed to the constructor and never replaced; GetContentText, the right-click
        /// source check and the clipboard copy all read it.
        /// </summary>
        private C_CaptureItemData mData;

        private I18N mI18N;
       	private C_Export mExport;
		private C_UndoRedo mUndoRedo;
        /// <summary>
        /// Shared shell drag helper. Every drag event is forwarded to it, and every path that ends
        /// a drag over this item (crossing an edge, Escape, DragLeave, the mouse-position timer)
        /// calls DoShellDragLeave on it.
        /// </summary>
        private DataObject mDataObject;

        /// <summary>
        /// Read by LoadIcons at fixed positions, so the order of images in this list must match
        /// those indexes.
        /// </summary>
        private ImageList mIconListPopup;
        private ImageList mIconListbtnMore;

        /// <summary>
        /// Type and path of the last dropped file. CaptureItem_DragDrop sets them and
        /// tmrDragUpdate_Tick consumes them a tick later; they keep their earlier values when the
        /// dropped path does not exist or is a video, and the timer is then not started.
        /// </summary>
        private DroppedItemType mItemType;

        /// <summary>
        /// Notification form shown at the drop point during a file drop;
        /// bgWorker_RunWorkerCompleted disposes whatever form this field holds when the worker
        /// finishes.
        /// </summary>
        private frmNotify loading;

        private string mItemPath;

        /// <summary>
        /// String-format data of the current drag, captured at DragEnter so it can be tested for an
        /// absolute http URL.
        /// </summary>
        private string mURLContent;

        private bool mIndented;
        private bool mHasCurrentWordDoc;
        private bool mHasCurrentPowerPoint;
        /// <summary>
        /// Starts from the data's AudioNote, becomes true when recording is passed up and false
        /// when the note is deleted; it drives the audio menu items and btnMore's icon.
        /// </summary>
        private bool mHasCurrentAudioNote;
        private bool mHasCurrentImage;
        /// <summary>
        /// True after Record or Play has been passed to a handler, false after Stop, Save as or
        /// Delete; while true the menu enables Stop and disables audio Delete.
        /// </summary>
        private bool mIsInPlay;

        /// <summary>
        /// Set just before SelectionIndent changes so that a TextChanged raised by the change is
        /// not reported as typing; TextArea_TextChanged clears it again.
        /// </summary>
        private bool mIndenting;
        /// <summary>
        /// Keeps one right click from opening the menu twice: MouseDown sets it when the menu opens
        /// and the matching right-button MouseUp clears it.
        /// </summary>
        private bool mHandlingRightClick;
        private bool mAddedTypingToUndo;
        /// <summary>
        /// Makes NotifyAudioDropped fire once per drag of a .wav file; it is reset only when a .wav
        /// file is actually dropped.
        /// </summary>
        private bool mAudioDroppedSent;
        /// <summary>
        /// Set at DragEnter when a plain http link that is not an image is dragged in, and cleared
        /// when the cursor crosses an edge. While it is set, message 32 in WndProc ends the shell
        /// drag unless mDraggedURL is also set.
        /// </summary>
        private bool mURLCopied;
        /// <summary>
        /// Set at DragEnter when the HTML data's SourceURL begins with one particular scheme
        /// prefix; it keeps mURLCopied from being set and is cleared at the end of every drop.
        /// </summary>
        private bool mBypass;
        /// <summary>
        /// Result of the last DragOver bounds test; when true, tmrCheckMousePos is started to watch
        /// for the cursor leaving.
        /// </summary>
        private bool mDragInProgress;
        /// <summary>
        /// True when the drag carries both HTML and string data, as a link dragged out of a web
        /// page does; while true, WndProc does not end the shell drag.
        /// </summary>
        private bool mDraggedURL;
        private bool mMouseOver;

        private int mXLoc;
        private int mYLoc;

        /// <summary>
        /// One minimum shared by every item, 200 by 138 pixels, the same as the designer's TextArea
        /// minimum; the constructor applies it and MinSize returns it.
        /// </summary>
        private static Size mMinSize = new Size(200, 138);
		
        #endregion

        #region Events

        /// <summary>
        /// Every event below is raised with this item and its index in Parent.Controls, looked up
        /// at the moment of raising, so the index follows any reordering. Each raise is skipped
        /// when nobody has subscribed.
        /// </summary>
        public event ItemDeletedEventHandler ItemDeleted;
        public event ItemMovedTopEventHandler ItemMovedTop;
        public event ItemMovedBottomEventHandler ItemMovedBottom;
        public event ItemMovedUpEventHandler ItemMovedUp;
        public event ItemMovedDownEventHandler ItemMovedDown;
        public event SendItemToWordEventHandler SendItemToWord;
        public event SendItemToPowerPointEventHandler SendItemToPowerPoint;
        /// <summary>
        /// The handlers do the actual recording, playback, saving and deleting; this control only
        /// updates mHasCurrentAudioNote, mIsInPlay and the btnMore icon around each raise.
        /// </summary>
        public event RecordAudioNoteEventHandler RecordAudioNote;
        public event PlayAudioNoteEventHandler PlayAudioNote;
        public event StopAudioNoteEventHandler StopAudioNote;
        public event SaveAudioNoteAsFileEventHandler SaveAudioNoteAsFile;
        public event DeleteAudioNoteEventHandler DeleteAudioNote;
        public event NewAudioItemEventHandler NewAudioEvent;
        public event OpenSourceURLEventHandler OpenSourceURL;
        /// <summary>
        /// CheckPasteEnabled and CheckForRunningApps take no item arguments and are raised just
        /// before the menu is shown or updated, giving a handler the chance to call
        /// UpdatePasteMenuItem or set HasWordDoc and HasPPointPres first.
        /// </summary>
        public event CheckPasteEnabledEventHandler CheckPasteEnabled;
        public event CheckForRunningAppsEventHandler CheckForRunningApps;
        public event NotifyTextChangedEventHandler NotifyTextChanged;
        public event NotifyAudioDroppedEventHandler NotifyAudioDropped;
        public event SendSelectedIndexEventHandler SendSelectedIndex;
        public event OpenProjectEventHandler OpenProject;
        public event ParentPasteEventHandler ParentPaste;
        public event NotifyIndentationEventHandler NotifyIndentation;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a capture item for the given data, filling the rich text box with its text or captured image.
        /// </summary>
        public CaptureItem(C_CaptureItemData data, I18N inI18N, ImageList inIconsPopup, ImageList inIconsMore, C_UndoRedo inUndoRedo, C_Export inExport, DataObject dataObjectIn)
        {
            mI18N = inI18N;
            this.MinimumSize = mMinSize;
            // An empty AudioNote or CapturedImage string means no attached note or image; the
            // image flag decides which fill path runs below.
            mHasCurrentAudioNote = !data.AudioNote.Equals(string.Empty);
            mHasCurrentImage = !data.CapturedImage.Equals(string.Empty);
            mUndoRedo = inUndoRedo;
            mExport = inExport;
            mIconListPopup = inIconsPopup;
            mIconListbtnMore = inIconsMore;
            mDataObject = dataObjectIn;

            if (data != null)
            {
                // Any exception in Initialise or in the fill is swallowed, leaving the control
                // partly filled with nothing reported to the caller.
                try
                {
                    mData = data;
                    // Must run before anything touches TextArea or the menu items, because
                    // InitializeComponent creates them.
                    Initialise();

                    // Three fill paths: a captured image is pasted in by AddImageToRTF, data
                    // without the LoadedItem flag renders its own RTF, and data with the flag
                    // restores only its plain Text, losing formatting.
                    if (mHasCurrentImage)
                    {
                        AddImageToRTF(data);
                    }
                    else if (!data.LoadedItem)
                    {
                        TextArea.Rtf = data.ToRTF;
                    }
                    else
                    {
                        TextArea.Text = data.Text;
                    }
                }
                catch
                {
                }
            }

            // Drops are enabled on both the control and the text box; EnableAutoDragDrop also lets
            // the text box move selected text by dragging it within itself.
            this.AllowDrop = true;
            TextArea.EnableAutoDragDrop = true;
        }

        #endregion

		#region Properties
		
        /// <summary>
        /// Gettable property to return the current data stored in this control.
        /// </summary>
        public C_CaptureItemData ItemData
        {
            get
            {
                return mData;
            }
        }

        /// <summary>
        /// Gettable and settable property to check if the current item is linked to a word document.
        /// </summary>
        public bool HasWordDoc
        {
            get
            {
                // Read by DisableIllegalMenuItems to enable or disable the word-processor send
                // item; nothing in this control sets it.
                return mHasCurrentWordDoc;
            }

            set
            {
                mHasCurrentWordDoc = value;
            }
        }

        /// <summary>
        /// Gettable and settable property to check if the current item is linked to a PowerPoint presentation.
        /// </summary>
        public bool HasPPointPres
        {
            get
            {
                // Read by DisableIllegalMenuItems to enable or disable the presentation send item;
                // nothing in this control sets it.
                return mHasCurrentPowerPoint;
            }

            set
            {
                mHasCurrentPowerPoint = value;
            }
        }

        /// <summary>
        /// Gettable and settable property that denotes whether the current item has an attached audio note.
        /// </summary>
        public bool HasCurrentAudioNote
        {
            get
            {
                // Setting this does not refresh btnMore's icon; call UpdateAudioImage afterwards
                // so the icon matches the flag.
                return mHasCurrentAudioNote;
            }
            set
            {
                mHasCurrentAudioNote = value;
            }
        }

        /// <summary>
        /// Gettable and settable property that denotes whether the current item has an attached image
        /// </summary>
        public bool HasCurrentImage
        {
            get
            {
                // Also set to true by AddDraggedItem when a file of an unrecognised type is
                // dropped.
                return mHasCurrentImage;
            }
            set
            {
                mHasCurrentImage = value;
            }
        }

        /// <summary>
        /// Gettable and settable property denoting whether the item has been indented.
        /// </summary>
        public bool Indented
        {
            get
            {
                // Setting this only changes the flag that picks between Indent and Outdent in the
                // menu; the text indent and picIndent change only through Indent_Click and
                // Outdent_Click.
                return mIndented;
            }
            set
            {
                mIndented = value;
            }
        }

        /// <summary>
        /// Gettable and settable property denoting whether the item is currently being indentation-manipulated.
        /// </summary>
        public bool Indenting
        {
            get
            {
                // While true, the next TextChanged is swallowed instead of raising
                // NotifyTextChanged.
                return mIndenting;
            }
            set
            {
                mIndenting = value;
            }
        }

        /// <summary>
        /// Gettable and settable property denoting whether this item has yet had its 'Typing' events added to the undo stack.
        /// </summary>
        public bool AddedTypingToUndo
        {
            get
            {
                return mAddedTypingToUndo;
            }
            set
            {
                mAddedTypingToUndo = value;
            }
        }

        /// <summary>
        /// Gettable and settable property controlling the visibility of the indentation picture box. Note that this also exposed implicitly as
        /// a part of the CaptureItem class.
        /// </summary>
        public bool IndentVisible
        {
            get
            {
                // Shows or hides only the indent marker image; SelectionIndent and the Indented
                // flag are left as they are.
                return picIndent.Visible;
            }
            set
            {
                picIndent.Visible = value;
            }
        }

        /// <summary>
        /// Gettable and settable property. Used to determine whether the current audio associated with this item has been interrupted. 
        /// Note that this is overriden almost immediately after its set as part of the "finite state machine" type approach of this project.
        /// </summary>
        public bool IsInPlay
        {
            get
            {
                return mIsInPlay;
            }
            set
            {
                mIsInPlay = value;
            }
        }

		#endregion

		#region Public Static Methods
		
        /// <summary>
        /// Gets the minimum size for any newly created captue items.
        /// </summary>
        /// <returns>The MinSize class attribute, providing a default minimum size for any newly created capture item.</returns>
        public static Size MinSize()
        {
            // Size is a struct, so callers receive a copy and cannot change the shared minimum
            // through it.
            return mMinSize;
        }
		
        #endregion

		#region Public Methods
		
        /// <summary>
        /// Load each of the popup context menu items with its respective icon.
        /// </summary>
        public void LoadIcons()
        {
            // Icons come from fixed positions in the popup image list. If the list is shorter than
            // an index used, the exception stops the assignments at that point and every later
            // item keeps its designer image. Both delete items share one icon position.
            try
            {
                #region Load Popup Icons
                
                tsMCopy.Image = mIconListPopup.Images[5];
                tsMPaste.Image = mIconListPopup.Images[22];
                tsMDelete.Image = mIconListPopup.Images[7];

                tsMIndent.Image = mIconListPopup.Images[16];
                tsMOutdent.Image = mIconListPopup.Images[15];

                tsMMoveItem.Image = mIconListPopup.Images[12];
                tsMSendItem.Image = mIconListPopup.Images[31];
                tsMAudioNote.Image = mIconListPopup.Images[1];
                tsMViewSource.Image = mIconListPopup.Images[35];

                tsMToTop.Image = mIconListPopup.Images[17];
                tsMUp.Image = mIconListPopup.Images[18];
                tsMDown.Image = mIconListPopup.Images[14];
                tsMToBottom.Image = mIconListPopup.Images[13];

                tsMMWord.Image = mIconListPopup.Images[36];
                tsMMPower.Image = mIconListPopup.Images[24];
                tsMClipboard.Image = mIconListPopup.Images[4];

                tsMRecord.Image = mIconListPopup.Images[25];
                tsMPlay.Image = mIconListPopup.Images[23];
                tsMStop.Image = mIconListPopup.Images[32];
                tsMSaveAs.Image = mIconListPopup.Images[28];
                tsMDeleteAudio.Image = mIconListPopup.Images[7];
                
                #endregion
            }
            catch
            {
            }
        }

        /// <summary>
        /// Updates the menu item "view source" with an enabled state of false.
        /// </summary>
        public void UpdateSourceMenuItem()
        {
            try
            {
                // TextArea_MouseDown recomputes this item on every right click, so the disable
                // only lasts until the next right-click menu.
                tsMViewSource.Enabled = false;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Update this item's image for the audio file that is stored lower down in the chain. 
        /// If none had been set, then use the normal btnMore.Image setting, otherwise this function takes the ownership.
        /// </summary>
        public void UpdateAudioImage()
        {
            try
            {
                // The icon is loaded from the icons/Other folder under the start-up directory on
                // every call and the one it replaces is released; if the file is missing, the
                // exception is swallowed and the previous image stays.
                Image previousImage = btnMore.Image;
                btnMore.Image = HasCurrentAudioNote ? Image.FromFile(System.Windows.Forms.Application.StartupPath + "/icons/Other/moreaudio.ico") : Image.FromFile(System.Windows.Forms.Application.StartupPath + "/icons/Other/more.ico");
                if (previousImage != null)
                    previousImage.Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Function to update the delete of the audio and stop any playback.
        /// </summary>
        public void UpdateDeleteButton()
        {
            try
            {
                // Clears mIsInPlay first and then clicks Stop, whose handler raises StopAudioNote
                // and clears the flag again when a handler is attached.
                tsMDeleteAudio.Enabled = true;
                mIsInPlay = false;
                tsMStop.PerformClick();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Function to update the paste within the Popup menu.
        /// </summary>
        /// <param name="enable">Whether this menu item should be enabled.</param>
        public void UpdatePasteMenuItem(bool enable)
        {
            try
            {
                // DisableIllegalMenuItems also sets this item from its own clipboard test, so
                // whichever of the two runs last decides.
                tsMPaste.Enabled = enable;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Function to copy the current capture item.
        /// </summary>
        public void CopyCaptureItem()
        {
            try
            {
                // Selecting everything copies the whole item, title and source included, in the
                // text box's clipboard formats; collapsing the selection to the start afterwards
                // removes the highlight.
                TextArea.SelectAll();
                TextArea.Copy();
                TextArea.Select(0, 0);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Store the contents of the capture item.
        /// </summary>
        /// <param name="filename">The local file system path for the desired save to be placed.</param>
        public void SaveContentAsRTF(string filename)
        {
            // SaveFile given only a path writes RTF; an invalid path or an IO error is passed
            // on, so the caller knows the file was not written.
            TextArea.SaveFile(filename);
        }

        /// <summary>
        /// Return the content of the actual capture piece (not the title or footer).
        /// </summary>
        /// <returns>The content of the text kept within the RTB retained within this user control, attempting to mask the menta-info such as the title and source. If this did not succeed (or no text).</returns>
        public string GetContentText()
        {
            try
            {
                // The header and footer are stripped by character counts: the header is the title
                // plus the short date string plus 3, and the footer is the source plus 9, none of
                // them counting line breaks. The short date string's length depends on the current
                // culture. Example: a 5-character title, a 10-character date string and a
                // 20-character source over 100 cleaned characters give openIndex 18, footerOffset
                // 29 and Substring(18, 53).
                int openIndex = mData.Title.Count() + mData.DateTime.ToShortDateString().Count() + 3;
                int footerOffset = mData.Source.Count() + 9;

                string allText = GetTextArea().Text;

                //Clean the new-lines from our string
                string cleanedText = allText.Replace("\r\n", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty);
                // If the text is shorter than header plus footer, the length comes out negative
                // and Substring throws; the catch then returns an empty string, as it does for a
                // null Title or Source.
                return cleanedText.Substring(openIndex, cleanedText.Length - footerOffset - openIndex);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Return the RTBox embedded within the user control.
        /// </summary>
        public RichTextBox GetTextArea()
        {
            // Returns the live control, so callers can change its text and formatting directly.
            return this.TextArea;
        }

        /// <summary>
        /// Return the panel of padding encapsulating all of the content. Was a part of the early design which
        /// had the gray-area making up the BG, for use with effects.
        /// </summary>
        public Panel GetBGPanel()
        {
            return this.panBGPanel;
        }

        /// <summary>
        /// Simple accessor to the class constant PADDING.
        /// </summary>
        public int GetItemPadding()
        {
            return PADDING;
        }

        /// <summary>
        /// Function to return the text from the RichTextBox as a string.
        /// </summary>
        public string GetTextFromRTB()
        {
            // Plain text only; all formatting is dropped.
            return TextArea.Text;
        }
		#endregion

		#region Private Event Handler Class Methods
		
        /// <summary>
        /// Delegate class method handling the 'Click' event of the delete button. Calls the appropriate delegates if they have been handled in the parent control.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                if (ItemDeleted != null)
                {
                    // The third and fifth arguments are fixed at false and true, and their meaning
                    // lies with the handler. An item without a parent throws at IndexOf, and the
                    // catch means nothing is raised.
                    ItemDeleted(this, null, false, this.Parent.Controls.IndexOf(this), true);
                }
            }
            catch
            { 
                
            }
           
        }

        /// <summary>
        /// Delegate class method to prepar the panel housing the btnMore (and thus our popout context menu), ready for use after a size change.
        /// </summary>
        private void Text_ClientSizeChanged(object sender, EventArgs e)
        {
            try
            {
                // Keeps both buttons at the top right of the text box's client area, PADDING
                // pixels in. Example: a client width of 400 puts btnDelete at x 400 − 18 − 2 = 380
                // and btnMore one button width further left at 360.
                this.btnDelete.Location = new Point(TextArea.ClientSize.Width - btnDelete.Width - PADDING, PADDING);
                this.btnMore.Location = new Point(btnDelete.Location.X - btnDelete.Width - PADDING, PADDING);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Delegate class method to handle the btnMore click, showing contextMenuStrip at the corner of btnMore.
        /// </summary>
        private void btnMore_Click(object sender, EventArgs e)
        {
            try
            {
                // GetContainerControl walks up from the button to the nearest container control,
                // which is this item, so the parent is told which item is selected before the menu
                // appears.
                if (SendSelectedIndex != null)
                {
                    SendSelectedIndex(((Button)sender).GetContainerControl());
                }
                // Shows the menu at btnMore's right edge and then updates its items, so the items
                // change while the menu is already open.
                DisableIllegalMenuItems(true);

                if (CheckPasteEnabled != null)
                {
                    CheckPasteEnabled();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Event to handle the copying of the current capture item.
        /// </summary>
        private void tsMCopy_Click(object sender, EventArgs e)
        {
            CopyCaptureItem();
        }

        /// <summary>
        /// Event to delegate the the deletion of the current capture item up.
        /// </summary>
        private void tsMDelete_Click(object sender, EventArgs e)
        {
            try
            {
                if (ItemDeleted != null)
                {
                    // Same call as btnDelete_Click, so the button and the menu item delete in the
                    // same way.
                    ItemDeleted(this, null, false, this.Parent.Controls.IndexOf(this), true);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Function the handle the Indent_Click event by turning on the indentation 
        /// rendering, moving the controls *30 pixels.
        /// </summary>
        public void Indent_Click(object sender, EventArgs e, bool addToUndo, int index)
        {
            try
            {
                // Callers pass false to apply the indent without recording it, and the menu
                // handler passes true. The command stores the index as a string, with an empty
                // third field.
                if (addToUndo)
                {
                    mUndoRedo.Additem(new C_Command("Indent", index.ToString(), string.Empty));
                }

                // SelectAll followed by SelectionIndent indents every paragraph. mIndenting is set
                // first so that a TextChanged raised by the change is not passed on as typing.
                TextArea.SelectAll();
                this.mIndenting = true;
                TextArea.SelectionIndent = TEXTINDENT;

                // The width is forced to 300 pixels on every indent, and the selection is left
                // covering all the text.
                this.Width = 300;
                this.mIndented = true;
                picIndent.Visible = true;

                // Raised after the flags and the marker have changed, so a handler already sees
                // Indented as true.
                if (NotifyIndentation != null)
                {
                    NotifyIndentation(this);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// An event to handle the popup menu item methods by creting a new undo item and calling Indent_Click.
        /// </summary>
        public void tsMIndent_Click(object sender, EventArgs e)
        {
            try
            {
                // Passes true so the indent is recorded for undo along with the item's current
                // position.
                Indent_Click(sender, e, true, this.Parent.Controls.IndexOf(this));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Function to handle the Outdent_Click event.
        /// </summary>
        public void Outdent_Click(object sender, EventArgs e, bool addToUndo, int index)
        {
            try
            {
                if (addToUndo)
                {
                    mUndoRedo.Additem(new C_Command("Outdent", index.ToString(), string.Empty));
                }

                TextArea.SelectAll();
                this.mIndenting = true;

                // An indent of 0 removes the left indent from every paragraph; the width set by
                // Indent_Click is not changed back.
                TextArea.SelectionIndent = 0;

                this.mIndented = false;

                picIndent.Visible = false;
                // Focusing the text box and collapsing the selection to the start removes the
                // select-all highlight.
                TextArea.Focus();
                TextArea.Select(0,0);

                if (NotifyIndentation != null)
                {
                    NotifyIndentation(this);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Event handler for the popup menu item "Outdent", that calls Outdent_Click.
        /// </summary>
        public void tsMOutdent_Click(object sender, EventArgs e)
        {
            try
            {
                Outdent_Click(sender, e, true, this.Parent.Controls.IndexOf(this));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Event handler to delegate up the opening of the text file (URL).
        /// </summary>
        private void tsMViewSource_Click(object sender, EventArgs e)
        {
            try
            {
                if (OpenSourceURL != null)
                {
                    // The handler opens the item's source. On a right click, TextArea_MouseDown
                    // enables this item only for Internet sources or for file sources that exist.
                    OpenSourceURL(this, null, this.Parent.Controls.IndexOf(this));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Event handler for moving the current item to the top of the CC.
        /// </summary>
        private void tsMToTop_Click(object sender, EventArgs e)
        {
            try
            {
                if (ItemMovedTop != null)
                {
                    // DisableIllegalMenuItems disables Top and Up at index 0, so from the menu
                    // this handler is not reached for the first item.
                    ItemMovedTop(this, null, this.Parent.Controls.IndexOf(this));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Event handler for moving the current item to index-1 of its current position in the outer CC
        /// </summary>
        private void tsMUp_Click(object sender, EventArgs e)
        {
            try
            {
                if (ItemMovedUp != null)
                {
                    ItemMovedUp(this, null, this.Parent.Controls.IndexOf(this));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Event handler for moving the current item to item index+1 of its current positoin in the outer CC
        /// </summary>
        private void tsMDown_Click(object sender, EventArgs e)
        {
            try
            {
                if (ItemMovedDown != null)
                {
                    // Down and To bottom are disabled for the last control in Parent.Controls, so
                    // from the menu this is not reached for the last item.
                    ItemMovedDown(this, null, this.Parent.Controls.IndexOf(this));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Event handler for moving the current item to the bottom of the CC.
        /// </summary>
        private void tsMToBottom_Click(object sender, EventArgs e)
        {
            try
            {
                if (ItemMovedBottom != null)
                {
                    ItemMovedBottom(this, null, this.Parent.Controls.IndexOf(this));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Event handler to delegate the sending of item to M.Word up the chain.
        /// </summary>
        private void tsMMWord_Click(object sender, EventArgs e)
        {
            try
            {
                if (SendItemToWord != null)
                {
                    // Enabled only while HasWordDoc is true; the handler does the sending.
                    SendItemToWord(this, null, this.Parent.Controls.IndexOf(this));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Event handler to delegate the sending of item to M.PowerPoint up the chain.
        /// </summary>
        private void tsMMPower_Click(object sender, EventArgs e)
        {
            try
            {
                if (SendItemToPowerPoint != null)
                {
                    SendItemToPowerPoint(this, null, this.Parent.Controls.IndexOf(this));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Event handler to handle the sending of the current item to the windows clipboard.
        /// </summary>
        private void tsMClipboard_Click(object sender, EventArgs e)
        {
            if (mData != null)
            {
                try
                {
                    // Copies plain text only, unlike Copy, which copies the rich content of the
                    // whole item.
                    InsertItemInClipboard(mData);
                }
                catch
                {
                }
            }
        }
     
        /// <summary>
        /// Event to start the recording of an audio note, asking before overwriting an existing one.
        /// </summary>
        private void tsMRecord_Click(object sender, EventArgs e)
        {
            try
            {
                // Without a note, the handler is asked to record and both flags become true. With
                // a note, the user is asked to confirm; Yes clears the flag and calls this method
                // again, which then takes the first branch, and No changes nothing. If no handler
                // is attached, the flag cleared by Yes stays false.
                if (!mHasCurrentAudioNote)
                {
                    if (RecordAudioNote != null)
                    {
                        RecordAudioNote(this, null, this.Parent.Controls.IndexOf(this));
                        mHasCurrentAudioNote = true;
                        mIsInPlay = true;

                    }
                }
                else
                {
                    var resultOverwrite = MessageBox.Show("Overwrite current audio note?",
                  "Overwrite audio?",
                  MessageBoxButtons.YesNo);
                    if (resultOverwrite == System.Windows.Forms.DialogResult.Yes)
                    {
                        mHasCurrentAudioNote = false;
                        tsMRecord_Click(sender, e);
                    }
                }

                // Runs after either branch so the icon matches the flag; after a Yes, both the
                // inner call and this one refresh it.
                UpdateAudioImage();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Dummy function to call the above record method implicitly. Intended for calling from keypress.
        /// </summary>
        public void ItemRecord()
        {
            // The handler reads neither sender nor e, so passing this and null is enough.
            tsMRecord_Click(this, null);
        }

        /// <summary>
        /// function to start the playback of the current record in the linked pane.
        /// </summary>
        private void tsMPlay_Click(object sender, EventArgs e)
        {
            try
            {
                if (PlayAudioNote != null)
                {
                    // Called through ItemPlay, this runs even when there is no note; from the
                    // menu, Play is disabled in that case. mIsInPlay is set only when a handler is
                    // attached.
                    PlayAudioNote(this, null, this.Parent.Controls.IndexOf(this));
                    mIsInPlay = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Dummy function to call the above play method implicitly. Intended for calling from keypress.
        /// </summary>
        public void ItemPlay()
        {
            tsMPlay_Click(this, null);
        }

        /// <summary>
        /// Method to stop the playback of an audio note.
        /// </summary>
        private void tsMStop_Click(object sender, EventArgs e)
        {
            try
            {
                if (StopAudioNote != null)
                {
                    // Called through ItemStop, this runs whatever the menu state; the flag is
                    // cleared only when a handler is attached.
                    StopAudioNote(this, null, this.Parent.Controls.IndexOf(this));
                    mIsInPlay = false;

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Dummy function to call the above stop method implicitly. Intended for calling from keypress.
        /// </summary>
        public void ItemStop()
        {
            tsMStop_Click(this, null);
        }

        /// <summary>
        /// Event handler to delegate saving the current audio note as a file up the chain.
        /// </summary>
        private void tsMSaveAs_Click(object sender, EventArgs e)
        {
            try
            {
                if (SaveAudioNoteAsFile != null)
                {
                    // Saving also clears mIsInPlay, so afterwards the menu treats playback as
                    // stopped.
                    SaveAudioNoteAsFile(this, null, this.Parent.Controls.IndexOf(this));
                    mIsInPlay = false;

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Function to handle the deleete of an audio note, delegates the deletion up the chain and fixes up the image.
        /// </summary>
        private void tsMDeleteAudio_Click(object sender, EventArgs e)
        {
            try
            {
                if (DeleteAudioNote != null)
                {
                    // The fourth argument is always false from here. The flags are cleared only
                    // when a handler is attached, but the icon is refreshed either way.
                    DeleteAudioNote(this, null, this.Parent.Controls.IndexOf(this), false);
                    mHasCurrentAudioNote = false;
                    mIsInPlay = false;
                }
                UpdateAudioImage();
            }
            catch
            {
            }
        }
        #endregion

        #region Private Class Methods
        /// <summary>
        /// Method to disable menu items, that could potentially be illegal (send item while nothing is open etc.).
        /// </summary>
        /// <param name="buttonClicked">Whether this has been called as a result of a button click (handles showing of the context menu).</param>
        private void DisableIllegalMenuItems(bool buttonClicked)
        {
            try
            {
                // When called from btnMore the menu is shown first; the right-click caller passes
                // false and shows the menu itself afterwards at the mouse position.
                if (buttonClicked)
                {
                    contextMenuStrip.Show(btnMore, new Point(btnMore.Width, 0));
                }

                if (CheckForRunningApps != null)
                {
                    // Raised before the send items are set, so a handler can update HasWordDoc and
                    // HasPPointPres in time for the checks below.
                    CheckForRunningApps(this, null);
                }

                if (mIndented)
                {
                    tsMIndent.Enabled = false;
                    tsMOutdent.Enabled = true;
                }
                else
                {
                    tsMIndent.Enabled = true;
                    tsMOutdent.Enabled = false;
                }

                // Position checks use the current index in Parent.Controls: index 0 disables To
                // top and Up, and the last index disables Down and To bottom, so a lone item has
                // all four disabled. A null Parent throws here, and the catch skips every later
                // update, the audio items included.
                if (this.Parent.Controls.IndexOf(this) == 0)
                {
                    tsMToTop.Enabled = false;
                    tsMUp.Enabled = false;
                }
                else
                {
                    tsMToTop.Enabled = true;
                    tsMUp.Enabled = true;
                }

                if (this.Parent.Controls.IndexOf(this) == this.Parent.Controls.Count - 1)
                {
                    tsMToBottom.Enabled = false;
                    tsMDown.Enabled = false;
                }
                else
                {
                    tsMToBottom.Enabled = true;
                    tsMDown.Enabled = true;
                }

                if (!mHasCurrentWordDoc)
                {
                    tsMMWord.Enabled = false;
                }
                else
                {
                    tsMMWord.Enabled = true;
                }

                if (!mHasCurrentPowerPoint)
                {
                    tsMMPower.Enabled = false;
                }
                else
                {
                    tsMMPower.Enabled = true;
                }

                // The audio items first follow the note flag, then the play state overrides Stop
                // and Delete. Example: a note while playing leaves Play, Save as and Stop enabled
                // with Delete disabled; a note while not playing disables only Stop; no note
                // disables all four, except that Stop is enabled while still flagged as playing.
                if (!mHasCurrentAudioNote)
                {
                    tsMPlay.Enabled = false;
                    tsMStop.Enabled = false;
                    tsMSaveAs.Enabled = false;
                    tsMDeleteAudio.Enabled = false;
                }
                else
                {
                    tsMPlay.Enabled = true;
                    tsMStop.Enabled = true;
                    tsMSaveAs.Enabled = true;
                    tsMDeleteAudio.Enabled = true;
                }

                if (mIsInPlay)
                {
                    tsMStop.Enabled = true;
                    tsMDeleteAudio.Enabled = false;
                }
                else
                {
                    tsMStop.Enabled = false;
                    if (mHasCurrentAudioNote)
                    {
                        tsMDeleteAudio.Enabled = true;
                    }
                }
            }
            catch
            {
            }

            // A separate try, so the Paste item is still refreshed after a failure above. Paste is
            // enabled for text, an image, audio or a metafile picture; if GetDataObject returns
            // null, GetFormats throws and Paste keeps its previous state.
            try
            {
                IDataObject iData = Clipboard.GetDataObject();

                string[] formats = iData.GetFormats();

                if (Clipboard.ContainsText() || Clipboard.ContainsImage() || Clipboard.ContainsAudio() || formats.Contains("MetaFilePict"))
                {
                    tsMPaste.Enabled = true;
                }
                else
                {
                    tsMPaste.Enabled = false;
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Private Class Method to place the captured image of the item into the rich text box, restoring the previous clipboard content afterwards.
        /// </summary>
        /// <param name="data">The Capture item data holding the image path and its RTF header.</param>
        private void AddImageToRTF(C_CaptureItemData data)
        {
            try
            {
                // The clipboard is borrowed: its current data object is saved, the image is put on
                // it and pasted after the header RTF, then the saved object is put back.
                IDataObject previousClipboard = Clipboard.GetDataObject();

                // A missing or unreadable image file throws here, before the text box has been
                // touched; the using block releases the file once the image is on the clipboard.
                using (Image capturedImage = Image.FromFile(data.CapturedImage))
                {
                    Clipboard.SetImage(capturedImage);
                }

                TextArea.Rtf = data.ToRTFImage;
                TextArea.SelectionStart = data.ToRTFImage.Length;
                TextArea.Paste();

                // Putting back the saved object restores whatever the user had on the clipboard
                // before the item was built.
                Clipboard.SetDataObject(previousClipboard);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Anchors the item for the indented layout.
        /// </summary>
        private void IndentAnchor()
        {
            try
            {
                this.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Anchors the item for the outdented layout.
        /// </summary>
        private void OutdentAnchor()
        {
            try
            {
                this.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Private Class Method to insert the text of the current item in the clipboard.
        /// </summary>
        /// <param name="data">The Capture item data for the current item being handled.</param>
        private void InsertItemInClipboard(object data)
        {
            // data is only tested for null; the text comes from the text box, so edits made since
            // construction are included.
            if (data != null)
            {
                try
                {
                    Clipboard.SetText(TextArea.Text);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Event handler delegating up the text-changed events as they arrive.
        /// </summary>
        private void TextArea_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // The else branch clears mIndenting, so exactly one change is swallowed per indent
                // or outdent. With no handler attached, the else branch runs on every change and
                // the flag is cleared at once.
                if (NotifyTextChanged != null && !mIndenting)
                {
                    NotifyTextChanged();
                }
                else
                {
                    mIndenting = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Private Class Method to internationalize the control, called once in its constructor.
        /// </summary>
        private void InternationaliseControl()
        {
            try
            {
                // Keys without a Contains guard are read directly; if the indexer throws for a
                // missing key, the catch skips every later label, and those keep their designer
                // text.
                this.tsMCopy.Text = mI18N["Copy"];
                this.tsMPaste.Text = mI18N["Paste"];
                this.tsMDelete.Text = mI18N["Delete"];

                if (this.mI18N.Contains("Indent"))
                {
                    this.tsMIndent.Text = mI18N["Indent"];
                }

                if (this.mI18N.Contains("Outdent"))
                {
                    this.tsMOutdent.Text = mI18N["Outdent"];
                }

                this.tsMMoveItem.Text = mI18N["Move item"];
                this.tsMUp.Text = mI18N["Up"];
                this.tsMToTop.Text = mI18N["To top"];
                this.tsMToBottom.Text = mI18N["To bottom"];
                this.tsMDown.Text = mI18N["Down"];

                if (this.mI18N.Contains("Send item to the current"))
                {
                    tsMSendItem.Text = mI18N["Send item to the current"];
                }

                if (this.mI18N.Contains("Microsoft Word document"))
                {
                    tsMMWord.Text = mI18N["Microsoft Word document"];
                }

                if (this.mI18N.Contains("Microsoft PowerPoint presentation"))
                {
                    tsMMPower.Text = mI18N["Microsoft PowerPoint presentation"];
                }

                this.tsMClipboard.Text = mI18N["Clipboard"];
                
                if (this.mI18N.Contains("Audio note"))
                {
                    tsMAudioNote.Text = mI18N["Audio note"];
                }

                if (this.mI18N.Contains("Record"))
                {
                    tsMRecord.Text = mI18N["Record"];
                }

                if (this.mI18N.Contains("Play"))
                {
                    tsMPlay.Text = mI18N["Play"];
                }

                if (this.mI18N.Contains("Stop"))
                {
                    tsMStop.Text = mI18N["Stop"];
                }

                if (this.mI18N.Contains("Save as file"))
                {
                    tsMSaveAs.Text = mI18N["Save as file"];
                }

                // The audio Delete item reuses the general Delete label.
                this.tsMDeleteAudio.Text = mI18N["Delete"];

                if (this.mI18N.Contains("View source"))
                {
                    this.tsMViewSource.Text = mI18N["View source"];
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Event Handler for the MouseUp action on TextBox.
        /// </summary>
        private void TextArea_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                // Any mouse-up in the text, with either button, reports this item as selected;
                // GetContainerControl walks up from the text box to this control.
                if (SendSelectedIndex != null)
                {
                    SendSelectedIndex(((RichTextBox)sender).GetContainerControl());
                }
                // Clearing the flag here lets the next right press open the menu again.
                if (e.Button == MouseButtons.Right && mHandlingRightClick)
                {
                    mHandlingRightClick = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Event Handler for the MouseDown action on TextBox.
        /// </summary>
        private void TextArea_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
            
                // Only the first right press before its matching MouseUp is handled. The menu
                // opens at the press position; the text box and this control share an origin
                // because the text box and the panel both fill from 0,0.
                if (e.Button == MouseButtons.Right && !mHandlingRightClick)
                {
                    DisableIllegalMenuItems(false);

                    // The 'Source:' prefix is removed before testing. An empty remainder or the
                    // words 'screen capture' in any case disable View source, an Internet source
                    // enables it, and a file source enables it only if File.Exists finds the
                    // remainder, which is passed to it untrimmed.
                    if (mData.Source != null)
                    {
                        //We clum a view source option into any capture item, but only enable it if its a supported source.
                        string localPath = mData.Source.Replace("Source:", string.Empty);
                        if (localPath.Trim().Equals(string.Empty) || 
                            localPath.ToLower(CultureInfo.CurrentCulture).Equals("screen capture"))
                        {
                            tsMViewSource.Enabled = false;
                        }
                        else if (ItemData.SourceType == SourceTypes.Internet)
                        {
                            tsMViewSource.Enabled = true;
                        }
                        else if (ItemData.SourceType == SourceTypes.File && File.Exists(localPath))
                        {
                            tsMViewSource.Enabled = true;
                        }
                        else
                        {
                            tsMViewSource.Enabled = false;
                        }
                    }
                    // Set before the menu opens, so another MouseDown arriving before MouseUp does
                    // not rebuild the menu.
                    mHandlingRightClick = true;

                    if (CheckPasteEnabled != null)
                    {
                        CheckPasteEnabled();
                    }
                    contextMenuStrip.Show(this, new Point(e.X, e.Y));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Function to initialise private attributesd that would have been passed in the constructor, for easy dictation of which
        /// attributes going forward.
        /// </summary>
        private void Initialise()
        {
            // InitializeComponent must run first, because LoadIcons and InternationaliseControl
            // write to the menu items it creates.
            InitializeComponent();
            LoadIcons();
            InternationaliseControl();

            this.AllowDrop = true;
            TextArea.AllowDrop = true;
            // The text box takes the drag events itself, so the control's drag handlers are
            // attached to it here; DragLeave stays on the control, as wired in the designer.
            TextArea.DragEnter += new DragEventHandler(CaptureItem_DragEnter);
            TextArea.DragDrop += new DragEventHandler(CaptureItem_DragDrop);
            TextArea.DragOver += new DragEventHandler(CaptureItem_DragOver);
        }

        /// <summary>
        /// A method to add the dropped item to the clipboard for passing as a datastream on to the inner CC.
        /// </summary>
        /// <param name="itemPath">The string-value of the opened items physical path out of the arguments variable.</param>
        /// <param name="itemType">The dropped items type, allowing an appropriately strict conditional branch.</param>
        private void AddDraggedItem(string itemPath, DroppedItemType itemType)
        {
            try
            {
                // Called by tmrDragUpdate_Tick after the drop has completed. Text and images go in
                // through the clipboard and Paste at the caret, and the dropped content stays on
                // the clipboard afterwards.
                switch (itemType)
                {
                    #region Handle Text
                    
                    case DroppedItemType.Text:
                        try
                        {
                            // The whole file is read with encoding detection and pasted at the
                            // caret; a file that cannot be read is skipped without a message.
                            string dataText = File.ReadAllText(itemPath);
                            Clipboard.SetText(dataText);
                            TextArea.Paste();
                        }
                        catch
                        {
                        }
                        break;
                    
                    #endregion

                    #region Handle Image
                    
                    case DroppedItemType.Image:
                        try
                        {
                            // A copy of the image is put on the clipboard and pasted inside the
                            // using block, and the file is released only after both steps; the
                            // clipboard keeps its copy, which stays whole after the release.
                            using (Image droppedImage = Image.FromFile(itemPath))
                            {
                                Clipboard.SetImage(new Bitmap(droppedImage));
                                TextArea.Paste();
                            }
                        }
                        catch
                        {
                        }
                        break;
                    
                    #endregion

                    #region Handle Audio
                    
                    case DroppedItemType.Audio:
                        if (NewAudioEvent != null)
                        {
                            // Audio is not inserted into the text; the path goes to the parent
                            // along with this item's index.
                            NewAudioEvent(this, null, this.Parent.Controls.IndexOf(this), itemPath);
                        }
                        break;
                    
                    #endregion

                    #region Handle Other Potential CCP
                    
                    case DroppedItemType.Other:
                        // For an unrecognised type only the image flag is set and nothing is
                        // inserted; tmrDragUpdate_Tick also skips its Undo for this type.
                        HasCurrentImage = true;
                        break;
                    
                    #endregion

                    #region Handle Potential Other CCPs
                    
                    // Do nothing, this should have been caught many previous instances before finally arriving at this block. 
                    case DroppedItemType.CCP:
                        // CaptureItem_DragDrop hands project files to OpenProject and sets this
                        // type, so the timer inserts nothing for them.
                        break;

                    #endregion
                }
            }
            catch
            {
            }
        }  
         
        /// <summary>
        /// Delegate class method to check the type of effect permitted for the object underneath the cursor.
        /// </summary>
        private void CaptureItem_DragEnter(object sender, DragEventArgs e)
        {
            //Allow all
            e.Effect = DragDropEffects.Copy | DragDropEffects.Move;

            // Every drag is accepted as Copy or Move before its data is inspected. The HTML and
            // string formats are read to classify it: both present marks a link dragged out of a
            // page and sets mDraggedURL.
            string htmlContent = string.Empty;
            string linkContent = string.Empty;

            try
            {
                htmlContent = e.Data.GetData(DataFormats.Html) as string;
                linkContent = e.Data.GetData(DataFormats.StringFormat) as string;
                //Quick check here to avoid unbelievable bugs, if we're dragging a link.
                if (!string.IsNullOrEmpty(linkContent) && !string.IsNullOrEmpty(htmlContent))
                {
                    this.mDraggedURL = true;
                }
                else 
                {
                    this.mDraggedURL = false;
                }

                // mBypass is set only here and cleared only at the end of DragDrop, so a drag that
                // enters but never drops leaves it set for the next drag.
                if (htmlContent != null && htmlContent.Contains("SourceURL:chrome"))
                {
                   this.mBypass = true; 
                }
            }
            catch
            {
            }

            try
            {
                // A URL counts only if it parses as absolute with the http scheme, so https links
                // fail this test; an image URL or a set mBypass also leaves mURLCopied unchanged.
                mURLContent = e.Data.GetData(DataFormats.StringFormat) as string;

                #region Conditionally Handle URL Drag And Drop
               
                Uri uriResult;
                bool validURL = Uri.TryCreate(mURLContent, UriKind.Absolute, out uriResult)
                    && uriResult.Scheme == Uri.UriSchemeHttp;

                if (validURL && !C_CaptureUtils.FileIsImage(mURLContent) && !this.mBypass)
                {
                    mURLCopied = true;
                    // Processes pending window messages before the shell helper is told about the
                    // drag.
                    Application.DoEvents();
                }
                
                #endregion
            }
            catch
            {
                // Not a URL, so nothing required
            }

            // Forwarded outside both try blocks and whatever the checks found, so an exception
            // from the helper is not caught here.
            mDataObject.DoShellDragEnter(this.Handle, e, 1);
            
        }

        /// <summary>
        /// Delegate class method to handle holding the item being dragged over.
        /// </summary>
        private void CaptureItem_DragOver(object sender, DragEventArgs e)
        {
            this.AllowDrop = true;
            mXLoc = TextArea.PointToClient(Cursor.Position).X;
            mYLoc = TextArea.PointToClient(Cursor.Position).Y;

            // The bounds use the text box's location converted to screen coordinates together with
            // this control's width and height; e.X and e.Y are already screen coordinates.
            Point pt = PointToScreen(TextArea.Location);
            int xLoc = pt.X;
            int yLoc = pt.Y; 

            // The horizontal and vertical tests run in turn. The vertical one runs last, so
            // mDragInProgress ends up showing only whether the cursor is inside vertically, while
            // either test failing clears mURLCopied and ends the shell drag. Example: with the
            // text box at screen x 100 and width 293, x from 101 to 392 passes.
            if (e.X >= xLoc + BORDER_DRAG && e.X <= xLoc + this.Width - BORDER_DRAG)
            {
                mDragInProgress = true;
            }
            else
            {
                mDragInProgress = false;
                mURLCopied = false;
                mDataObject.DoShellDragLeave();
            }
            if (e.Y >= yLoc + BORDER_DRAG && e.Y <= yLoc + this.Height - BORDER_DRAG)
            {
                mDragInProgress = true;
            }
            else
            {
                mDragInProgress = false;
                mURLCopied = false;
                mDataObject.DoShellDragLeave();

            }

            // A cursor on the one-pixel edge band also ends the shell drag, but only when the
            // vertical test has failed.
            if (e.X <= xLoc + BORDER_DRAG ||
                e.X >= xLoc + this.Width - BORDER_DRAG)
            {
                if (!mDragInProgress)
                {
                    mDataObject.DoShellDragLeave();
                }
            }


            // Over is forwarded on every DragOver, after any Leave above.
            mDataObject.DoShellDragOver(e);

            // Only file drags continue past this point; a link or text drag returns here.
            var files = e.Data.GetData(DataFormats.FileDrop) as string[];

            if (files == null)
            {
                return;
            }

            // Only the first file is checked, and the extension test ignores case, so '.WAV'
            // matches too.
            if (Path.GetExtension(files[0]).Equals(".wav", StringComparison.OrdinalIgnoreCase))
            {
                if (!mAudioDroppedSent)
                {
                    if (NotifyAudioDropped != null)
                    {
                        NotifyAudioDropped();
                    }
                    mAudioDroppedSent = true;
                }
            }

            //Check mouse has left every CP
            if (mDragInProgress)
            {
                // Once started, tmrCheckMousePos polls every 10 ms and ends the shell drag when
                // the cursor leaves.
                tmrCheckMousePos.Enabled = true;
            }

        }

        /// <summary>
        /// Delegate class method to handle actually placing the dropped item into the embedded rich text box.
        /// </summary>
        void CaptureItem_DragDrop(object sender, DragEventArgs e)
        {
           
            // isVideo marks a video drop, which skips the delayed insert; linkIsText is set
            // for links that are not images, and while it is set the Undo below does not run.
            bool isVideo = false;
            bool linkIsText = false;

            e.Effect = DragDropEffects.Copy;

            try
            {
                var files = e.Data.GetData(DataFormats.FileDrop) as string[];
                var html = e.Data.GetData(DataFormats.Html) as string;

                // This MSHTML step sits in the outer try ahead of both branches, so an exception
                // here abandons the whole drop apart from the final reset.
                object[] args = { html };
                IHTMLDocument2 doc = (IHTMLDocument2)(new HTMLDocument());
                doc.write(args);
                HTMLImg image = (HTMLImg)doc.images.item(Type.Missing, 0);

                if (files != null)
                {
                    // Only the first file of a multi-file drop is considered, and extensions are
                    // compared in lower case. A path that does not exist skips the switch, and the
                    // timer below is not started for it.
                    var ext = Path.GetExtension(files[0]).ToLowerInvariant();

                    if (File.Exists(files[0]))
                    {
                        switch (ext)
                        {
                            #region Handle Potential Other CCPs
                            // A project file is handed to the parent at once; its type makes the
                            // timer insert nothing.
                            case ".ccp":
                                mItemType = DroppedItemType.CCP;
                                if (OpenProject != null)
                                {
                                    OpenProject(files[0].Trim());
                                }
                                break;
                            #endregion

                            #region Handle Text
                            case ".txt":
                                mItemType = DroppedItemType.Text;
                                mItemPath = files[0].Trim();
                                break;
                            #endregion

                            #region Handle Image
                            case ".jpg":
                            case ".jpeg":
                                mItemType = DroppedItemType.Image;
                                mItemPath = files[0].Trim();
                                break;
                            case ".jpe":
                                mItemType = DroppedItemType.Image;
                                mItemPath = files[0].Trim();
                                break;
                            case ".bmp":
                                mItemType = DroppedItemType.Image;
                                mItemPath = files[0].Trim();
                                break;
                            case ".gif":
                                mItemType = DroppedItemType.Image;
                                mItemPath = files[0].Trim();
                                break;
                            case ".png":
                                mItemType = DroppedItemType.Image;
                                mItemPath = files[0].Trim();
                                break;
                            #endregion

                            #region Handle Audio
                            case ".wav":
                                mItemType = DroppedItemType.Audio;
                                mItemPath = files[0].Trim();
                                // Resetting this lets the next .wav drag raise NotifyAudioDropped
                                // again.
                                mAudioDroppedSent = false;
                                break;
                            #endregion

                            #region Handle Potential Other CCPs
                            case ".avi":
                                // Video files set only isVideo, which later keeps
                                // tmrDragUpdate from starting, so nothing is inserted.
                                isVideo = true;
                                break;
                            case ".flv":
                                isVideo = true;
                                break;
                            case ".mov":
                                isVideo = true;
                                break;
                            case ".mp4":
                                isVideo = true;
                                break;
                            case ".mpg":
                                isVideo = true;
                                break;
                            case ".wmv":
                                isVideo = true;
                                break;
                            #endregion

                            #region Handle More Potential Other CCPs
                            default:
                                // Any other extension is recorded as Other; AddDraggedItem then
                                // only sets HasCurrentImage.
                                mItemType = DroppedItemType.Other;
                                mItemPath = files[0].Trim();
                                break;
                        } 
                            #endregion
                    }
                    
                        // Runs for every file drop, whether or not the path exists. The worker
                        // completes at once, and its completion handler runs on the UI thread
                        // after this handler returns, when loading already holds the form shown
                        // below, so that form is disposed.
                        loading = new frmNotify();

                        BackgroundWorker bgWorker = new BackgroundWorker();
                        bgWorker.WorkerReportsProgress = false;
                        bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorker_RunWorkerCompleted);
                        bgWorker.RunWorkerAsync(loading);

                        loading = new frmNotify();
                        loading.Location = new Point(e.X, e.Y);
                        loading.Show(this);

                        // The drop is forwarded to the shell helper after the notification form
                        // appears.
                        mDataObject.DoShellDragDrop(e);
                    

                }
                
                #region Handle URL Drag And Drop
                
                else
                {
                    try
                    {
                        
                        // A drop without a file list is treated as a link, and
                        // C_CaptureUtils.FileIsImage decides between downloading an image and
                        // copying the URL text.
                        string url = e.Data.GetData(DataFormats.StringFormat) as string;

                        if (C_CaptureUtils.FileIsImage(url))
                        {
                            
                            try
                            {
                                // An image link is downloaded synchronously to a temp file named
                                // with a new GUID plus the URL's extension, pasted through the
                                // clipboard, and the temp file is then deleted. The UI thread
                                // waits for the download to finish.
                                string filenameTmp = Guid.NewGuid().ToString();
                                string ext = Path.GetExtension(url);
                                string savePath = Path.GetTempPath() + "\\" + filenameTmp + ext;

                                using (var webClient = new WebClient())
                                {
                                    this.Cursor = Cursors.WaitCursor;
                                    webClient.DownloadFile(url, savePath);
                                    this.Cursor = Cursors.Default;
                                }

                                // The using block disposes the image before the delete below,
                                // releasing the lock Image.FromFile keeps on the file; the
                                // clipboard keeps a copy of its own.
                                using (Image droppedImageFromURL = Image.FromFile(savePath))
                                {
                                    Clipboard.SetImage(new Bitmap(droppedImageFromURL));
                                    TextArea.Paste();
                                }

                                //Try to dispose of this file, if we cant, who cares?
                                try
                                {
                                    if (File.Exists(savePath))
                                    {
                                        File.Delete(savePath);
                                    }
                                }
                                catch
                                {
                                }
                            }
                            catch
                            {
                                // A failed download or paste leaves no wait cursor behind.
                                this.Cursor = Cursors.Default;
                            }
                        }
                        else              
                        {
                            // For a link that is not an image, the URL text goes on the clipboard,
                            // and the flag set here keeps the Undo below from running.
                            linkIsText = true;
                            Clipboard.SetText(url);
                        }

                        // To handle links drag / dropt

                        mDataObject.DoShellDragDrop(e);
                        
                        // Undo of any system acts (ie. link-clicks etc.).
                        if (!linkIsText)
                        {
                            // Runs only on the image-link path, where it reverts the text box's
                            // most recent undoable action.
                            TextArea.Undo();
                        }
                    }
                    catch
                    {
                    }
                }

                #endregion
                
                // File drops, videos and missing paths excepted, are inserted one tick of the 50 ms
                // timer later, after the drop has completed; links never start the timer.
                if (!isVideo)
                {
                    if (files != null && File.Exists(files[0]))
                    {
                        tmrDragUpdate.Enabled = true;
                    }
                    
                }
                
               
            }
            catch
            {
            }
            
            // Runs even after an exception, so mBypass never outlives a drop and the effect is
            // always reported as Copy.
            mBypass = false;
            e.Effect = DragDropEffects.Copy;
        }
        
        /// <summary>
        /// Event handler disposing the loading notification once the background worker completes.
        /// </summary>
        void bgWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Disposes whatever form loading holds when the worker completes; a form the field no
            // longer refers to is not disposed here.
            loading.Dispose();
        }

        /// <summary>
        /// function to start the embedded browser upon link being clicked within the RTBox.
        /// </summary>
        void TextArea_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            try
            {
                // Process.Start opens the link text with its associated handler; any failure is
                // swallowed and the click does nothing.
                Process.Start(e.LinkText);
            }
            catch
            {
                //Probably not an application or website. Leave the user be
            }
        }

        /// <summary>
        /// Event Handler for the DragLeave user-control class method.
        /// </summary>
        private void CaptureItem_DragLeave(object sender, EventArgs e)
        {
            // Ends the shell drag feedback whenever a drag leaves the control.
            mDataObject.DoShellDragLeave();
        }

        /// <summary>
        /// Tick event for a timer, to catch cases of drops that dont handle resizing etc properly
        /// </summary>
        private void tmrDragUpdate_Tick(object sender, EventArgs e)
        {
            try
            {
                // The timer disables itself first, so each drop is inserted once. Except for the
                // Other type, the text box's most recent undoable action is reverted before
                // AddDraggedItem inserts the file by its type.
                tmrDragUpdate.Enabled = false;

                if (mItemType != DroppedItemType.Other)
                {
                    TextArea.Undo();
                }

                AddDraggedItem(mItemPath, mItemType);
            }
            catch
            {
            }
        }

        /// <summary>
        /// An event handler to trigget a callback to the parent, to check whether the windows
        /// buffer has a valid paste item as outlined in CaptureContainer.
        /// </summary>
        private void tsMPaste_Click(object sender, EventArgs e)
        {
            try
            {
                if (ParentPaste != null)
                {
                    // The parent does the pasting; this item only raises the request.
                    ParentPaste();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Event to keep the box housing the image the same size as the panel.
        /// </summary>
        private void TextArea_Resize(object sender, EventArgs e)
        {
            try
            {
                // Keeps the indent marker as tall as the whole control.
                picIndent.Height = this.Height;
            }
            catch
            {
            }
        }
        #endregion

        #region protected methods
        /// <summary>
        /// Overriden methdod to remove the created sub/outer form on finishing.
        /// </summary>
        /// <param name="disposing">If there's a need to dispose.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container owns the context menu and both timers, so they are disposed
            // here; the base call then disposes the child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Override the WndProc to handle custom windows messages that have been triggered and then 
        /// dealt with outside of c#.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // The base handler runs first, then message number 32 is checked on every occurrence:
            // while a plain link drag has set mURLCopied and the drag did not come from a page,
            // the shell drag is ended.
            base.WndProc(ref m);

            switch (m.Msg)
            {
                //Tick while dragging, to remove the need for loads of conditionals etc for a one-off case.
                case 32:
                    if (mURLCopied)
                    {
                        try
                        {
                            if (!mDraggedURL)
                            {
                                mDataObject.DoShellDragLeave();
                            }
                        }
                        catch
                        { }
                    }

                    break;
            }
        }

        /// <summary>
        /// A Text Area KeyDown method to remove the dragged item when escape is pressed.
        /// </summary>
        private void TextArea_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape only ends the shell drag feedback; it clears neither mURLCopied nor the
            // mouse-position timer.
            if (e.KeyCode == Keys.Escape)
            {
                mDataObject.DoShellDragLeave();
            }
        }


        /// <summary>
        /// Holds the RTF of the current selection and is refreshed on every selection change.
        /// </summary>
        string mSelectedRTF = string.Empty;
        private void TextArea_SelectionChanged(object sender, EventArgs e)
        {
            mSelectedRTF = TextArea.SelectedRtf;
        }

        /// <summary>
        /// Tick to ensure that the drop image type is erased when we leave this control
        /// </summary>
        private void tmrCheckMousePos_Tick(object sender, EventArgs e)
        {
           
       
            //If we've finished dragging, erase
            Point pt = PointToScreen(TextArea.Location);
            // Uses the same screen rectangle as DragOver, but with strict bounds and no border
            // margin. Leaving horizontally or vertically stops the timer and ends the shell drag,
            // while inside both it keeps polling. Example: a text box at screen y 200 with a
            // height of 141 keeps the timer running for y 201 to 340.
            int xLoc = pt.X;
            int yLoc = pt.Y;


            if (Cursor.Position.X > xLoc && Cursor.Position.X < xLoc + this.Width)
            {
            }
            else
            {
                tmrCheckMousePos.Enabled = false;
                mDataObject.DoShellDragLeave();

                return;
            }

            if (Cursor.Position.Y > yLoc && Cursor.Position.Y < yLoc + this.Height)
            {
            }
            else
            {
                tmrCheckMousePos.Enabled = false;
                mDataObject.DoShellDragLeave();
            }
        }
    }
}

/*
 * Keeps the project's capture items in order in a CollectionBase list, also placing each item on
 * the host form, and moves whole projects between that list and disk. A project is a zip of
 * numbered files: i.rtf for item i, an optional i.wav audio note, and config.ini with the item
 * total and each item's indent flag, where i is the item's current list position. Loading runs
 * ExtractZip into a folder and then LoadProject, which raises AddLoadedItem once per file.
 * AddNewItem parses a loaded file's text back into title, date, source and body. Saving rewrites
 * the numbered files in the temp folder, zips them, copies the archive to the save path and clears
 * Changed.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using Talsatec.Internationalisation;

namespace ElvoFen
{
    /// <summary>
    /// The collection of CaptureItems, this class provides the primary container for the capture items.
    /// </summary>
    public class C_CapturedCollection : CollectionBase
    {
        #region Private Constants

        /// <summary>
        /// The pattern is one or two digits, whitespace, any three characters, whitespace and four
        /// digits, anchored at both ends. "12 Mar 2014" and "5 Mar 2014" match, while "12 March
        /// 2014" does not; the middle three characters are not limited to letters.
        /// </summary>
        private static readonly Regex DateFormat = new Regex(@"^\d{1,2}\s...\s\d{4}$");

        #endregion

        #region Private Vars

        /// <summary>
        /// Every added item is placed on this form as a control, and Remove takes it off again.
        /// </summary>
        private readonly Form mHostForm;

        private I18N mI18N;

        private C_UndoRedo mUndoRedo;

        private C_Export mExport;

        /// <summary>
        /// This is set by the save dialog and by SelectFileToLoad. SaveProject decides whether to
        /// show its dialog from its savePath argument, not from this field.
        /// </summary>
        private string mSavePath = string.Empty;

        private ImageList mIconListPopup;

        private ImageList mIconListbtnMore;

        /// <summary>
        /// SaveProject writes the archive into this folder, and LoadProject reads config.ini from
        /// it.
        /// </summary>
        private string mTempDir = string.Empty;

        /// <summary>
        /// This is passed unchanged to every CaptureItem this class creates.
        /// </summary>
        private DataObject mDataObject;

        private bool mSaved;

        /// <summary>
        /// LoadProject and SaveProject clear this flag; otherwise only the Changed property sets
        /// it.
        /// </summary>
        private bool mChanged;

        #endregion

        #region Events

        /// <summary>
        /// Raised by LoadProject once per file read, with the item, null, its highlight flag, its
        /// file number and its indent flag.
        /// </summary>
        public event AddLoadedItemEventHandler AddLoadedItem;

        /// <summary>
        /// Raised with the chosen file name and the flags true, false after a file is picked in the
        /// save or open dialog.
        /// </summary>
        public event SendNewProjectNameEventHandler SendNewProjectName;

        /// <summary>
        /// Receives the path after a save, and the new save path after an open when a
        /// SendNewProjectName handler exists.
        /// </summary>
        public event UpdateLastDirectoryEventHandler UpdateLastDirectory;

        /// <summary>
        /// Raised when the open dialog throws.
        /// </summary>
        public event SendNewProjectEventHandler SendNewProject;

        #endregion

        #region Public Properties

        /// <summary>
        /// Path to the project at which it has last been saved at.
        /// </summary>
        public string SavePath
        {
            get { return mSavePath; }
            set { mSavePath = value; }
        }

        /// <summary>
        /// Flag for changes to the project.
        /// </summary>
        public bool Changed
        {
            get { return mChanged; }
            set { mChanged = value; }
        }

        /// <summary>
        /// Flag for a project save.
        /// </summary>
        public bool Saved
        {
            get { return mSaved; }
            set { mSaved = value; }
        }

        /// <summary>
        /// Temporary directory in which the project will be loaded to and saved from locally.
        /// </summary>
        public string TempPath
        {
            get { return mTempDir; }
            set { mTempDir = value; }
        }

        /// <summary>
        /// Gets the capture item at the given index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public CaptureItem this[int index]
        {
            // The stored object is cast back; an index outside 0..Count-1 throws from the
            // underlying list.
            get { return (CaptureItem) List[index]; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="host"></param>
        /// <param name="inI18N"></param>
        /// <param name="inUndoRedo"></param>
        /// <param name="inExport"></param>
        /// <param name="inIconsPopup"></param>
        /// <param name="inIconsMore"></param>
        public C_CapturedCollection(Form host, I18N inI18N, C_UndoRedo inUndoRedo, C_Export inExport,
                                    ImageList inIconsPopup, ImageList inIconsMore, string tempDir,
                                    DataObject dataObjectIn)
        {
            mHostForm = host;
            mI18N = inI18N;
            mUndoRedo = inUndoRedo;
            mExport = inExport;
            mIconListPopup = inIconsPopup;
            mIconListbtnMore = inIconsMore;
            mTempDir = tempDir;
            mDataObject = dataObjectIn;
        }

        #endregion

        #region Attribute Extraction

        /// <summary>
        /// Extracts the title, highlight and image attributes from the saved RTF content of an item.
        /// </summary>
        /// <param name="cItem"></param>
        /// <param name="text"></param>
        public void ExtractAttributes(CaptureItem cItem, string text)
        {
            // This fills the title, highlight flag and image RTF from a saved file. A title needs
            // the colour table and the highlight marker; any other missing marker makes an IndexOf
            // return -1 and a Substring throw. The exception is swallowed, keeping whatever was
            // assigned before it.
            try
            {
                /*
                 * 1. Extract Title
                 */
                if (text.Contains(@"colortbl") && text.Contains("red") && text.Contains("blue") &&
                    text.Contains("green") && text.Contains("highlight0"))
                {
                    //Extract the title
                    int startPosRTF = 0;

                    // The colour table is taken from the second line. The slice runs from just
                    // after the first newline to the first ";}" after it, inclusive, such as
                    // "{\colortbl ;\red0\green0\blue255;}", which is the form GetColourForWord
                    // maps to a number.
                    startPosRTF = text.IndexOf("\n") + 1;
                    int endPosRTF = text.IndexOf(";}", startPosRTF);
                    string rtfBegin = text.Substring(startPosRTF, (endPosRTF - startPosRTF) + 2);
                    cItem.ItemData.Title = rtfBegin;

                    //Extract the source / highlight
                    int highlightStart = text.IndexOf("highlight0") + 10;
                    // The title becomes the colour table, a "{\highlight1   } " group and the text
                    // from just after "highlight0" up to the first "(", so "highlight0 My note ("
                    // contributes " My note ". bracketPos is the first "(" after the marker, and
                    // the item is flagged only once its title is taken.
                    int bracketPos = text.IndexOf("(", highlightStart);
                    cItem.ItemData.Title = rtfBegin + "{\\highlight1   } " + text.Substring(highlightStart, bracketPos - highlightStart);
                    cItem.ItemData.IsHighlighted = true;
                }

                /*
                 * 2. Extract Image, if the content contains it
                 */
                if (text.Contains(@"\pic") && text.Contains("\\pich") && text.Contains("\\picw"))
                {
                    // The flag is set before the cut below, so it stays set even if that cut
                    // throws.
                    cItem.HasCurrentImage = true;

                    // The image group is taken from "{\pict" to the first "}" after it, inclusive.
                    int endImageTag = text.IndexOf("}", text.IndexOf(@"{\pict"));

                    string imageRTF = text.Substring(text.IndexOf(@"{\pict"), (endImageTag - text.IndexOf(@"{\pict")) + 1);

                    cItem.ItemData.ImageAsRTF = imageRTF;
                }
            }
            catch
            {
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a new CaptureItem to the collection.
        /// </summary>
        /// <returns></returns>
        public CaptureItem AddNewItem(C_CaptureItemData newItemData, string loadPath)
        {
            // New captures are only wrapped, listed and shown. Items with LoadedItem set also have
            // their saved file loaded and parsed into DateTime, Title, Source and Text.
            CaptureItem retItem = null;
            try
            {
                string date = string.Empty;
                retItem = new CaptureItem(newItemData, mI18N, mIconListPopup, mIconListbtnMore, mUndoRedo,
                                          mExport, mDataObject);
                // The item is listed and placed on the host form before parsing, so a later
                // exception still leaves it in both. The catch then returns that same item.
                List.Add(retItem);

                mHostForm.Controls.Add(retItem);

                // An image is recognised only when all three picture keywords appear in
                // ImageAsRTF.
                if (newItemData.ImageAsRTF.Contains(@"\pic") && newItemData.ImageAsRTF.Contains(@"\pich") &&
                    newItemData.ImageAsRTF.Contains(@"\picw"))
                    retItem.HasCurrentImage = true;

                if (newItemData.LoadedItem)
                {
                    bool added = false;

                    retItem.GetTextArea().LoadFile(loadPath);

                    // added means the file already has a source tag, either in the current
                    // language or in English.
                    if (retItem.GetTextArea().Text.Contains(mI18N["Source:"]) ||
                        retItem.GetTextArea().Text.Contains("Source:"))
                        added = true;

                    // Without a tag, one is appended after three line breaks: "Word doc:" for
                    // highlighted items and "Screen Capture" for image items. Translations are
                    // used only when the I18N table has the keys checked.
                    if (newItemData.IsHighlighted && !added)
                    {
                        //Add source tag
                        retItem.GetTextArea().AppendText(" \n\n\n");
                        retItem.GetTextArea().AppendText(mI18N.Contains("Source") && mI18N.Contains("Word doc:")
                                                             ? mI18N["Source:"] + mI18N["Word doc:"]
                                                             : "Source:Word doc:");
                    }
                    else if (retItem.HasCurrentImage)
                    {
                        //Add source tag
                        retItem.GetTextArea().AppendText(" \n\n\n");
                        retItem.GetTextArea().AppendText(mI18N.Contains("Source") && mI18N.Contains("Screen Capture")
                                                             ? mI18N["Source:"] + mI18N["Screen Capture"]
                                                             : "Source:Screen Capture");
                    }

                    int dateStart = 0;
                    string dateText = "";

                    // dateStart ends as the position of the chosen "(", or -1 if there is none,
                    // and stays 0 for empty text. The checks below treat any value up to 0 as no
                    // date.
                    if (retItem.GetTextArea().Text != string.Empty)
                    {
                        //Beginning of the first date, creates inconsistency if there is more than one date provided.
                        dateStart = retItem.GetTextArea().Text.IndexOf('(');

                        if (dateStart >= 0)
                        {
                            //Extract what should be the date; a single-digit day brings the closing
                            //bracket into the eleven characters, and it is trimmed off
                            dateText = retItem.GetTextArea().Text.Substring(dateStart + 1, 11).TrimEnd(')');

                            //Check the date format for an exact match
                            if (!VerifyDate(dateText))
                            {
                                dateStart = retItem.GetTextArea().Text.LastIndexOf('(');
                                dateText = retItem.GetTextArea().Text.Substring(dateStart + 1, 11).TrimEnd(')');
                                VerifyDate(dateText);
                            }
                        }

                        // Non-highlighted items take the trimmed text before the bracket as their
                        // title, "Title" in the example. Highlighted items keep the title set by
                        // ExtractAttributes.
                        if ((!retItem.ItemData.IsHighlighted) && (dateStart > 0))
                            retItem.ItemData.Title = retItem.GetTextArea().Text.Substring(0, dateStart).Trim();

                        // Taking twelve characters from the bracket and stripping both brackets
                        // works for either day width: "(12 Mar 2014" and "(5 Mar 2014)" both give
                        // the bare date.
                        if (dateStart > 0)
                            date = retItem.GetTextArea().Text.Substring(dateStart, 12).Replace("(", string.Empty);

                        date = date.Replace(")", string.Empty);
                    }

                    // The date text is tried against every culture and the first that parses it
                    // wins, so month abbreviations saved in another language still read. If none
                    // parses, DateTime keeps its earlier value; text with no valid date gets the
                    // current time.
                    if (VerifyDate(date))
                    {
                        //Parse the date through to the date time format
                        foreach (var culture in CultureInfo.GetCultures(CultureTypes.AllCultures))
                        {
                            DateTime result;

                            if (DateTime.TryParseExact(date, "d MMM yyyy", culture, DateTimeStyles.None, out result))
                            {
                                retItem.ItemData.DateTime = result;
                                break;
                            }
                        }
                    }
                    else
                    {
                        retItem.ItemData.DateTime = DateTime.Now;
                    }

                    // Highlighted items with a tag have the date rewritten in the invariant "d MMM
                    // yyyy" form, whose length feeds the body arithmetic below.
                    if (newItemData.IsHighlighted)
                    {
                        if (added)
                            date = retItem.ItemData.DateTime.ToString("d MMM yyyy", CultureInfo.InvariantCulture);
                    }

                    #region Text and Source

                    // Source is everything from the last source tag to the end, so a "Source:"
                    // typed into the body is not taken. For example, "...\nSource:Word doc:" gives
                    // "Source:Word doc:".
                    if (added)
                    {
                        //Get the position of the last Source:, as a person using ElvoFen may use that in their project, repeatedly calling that causes problems
                        //Either the translated or the English tag counts, as it does for added
                        int sourcePos = Math.Max(retItem.GetTextArea().Text.LastIndexOf(mI18N.Contains("Source")
                                                                                   ? mI18N["Source:"]
                                                                                   : "Source:"),
                                                 retItem.GetTextArea().Text.LastIndexOf("Source:"));
                        retItem.ItemData.Source =
                            retItem.GetTextArea().Text.Substring(sourcePos,
                                                                 retItem.GetTextArea().Text.Length - sourcePos);
                    }
                    else
                    {
                        //Add source string and if it doesn't exist we can just apply it from the Text
                        if (retItem.ItemData.IsHighlighted)
                            retItem.ItemData.Source = mI18N.Contains("Source") && mI18N.Contains("Word doc:")
                                                          ? mI18N["Source:"] + mI18N["Word doc:"]
                                                          : "Source:Word doc:";
                        else
                            retItem.ItemData.Source = mI18N.Contains("Source") && mI18N.Contains("Screen Capture")
                                                          ? mI18N["Source:"] + mI18N["Screen Capture"]
                                                          : "Source:Screen Capture";

                        // The item is marked as added so the body length below also subtracts the
                        // source string.
                        added = true;
                    }

                    //Calculate the text block in between the opening \n and the title, the date offset and our source offset, this gets us the main body of our text
                    int bodyLength = 0;

                    int titleLength = 0;

                    if (dateStart > 0)
                    {
                        // This is the length of the text before the space that precedes "(", which
                        // is 5 for "Title (".
                        titleLength = retItem.GetTextArea().Text.Substring(0, dateStart - 1).Length;
                    }

                    if (added)
                    {
                        // The body length is the total minus the title, date, two
                        // brackets, source and 5 separator characters. For a 60-character text
                        // with a 5-character title, an 11-character date and a 16-character source
                        // it is 60 − 5 − 11 − 2 − 16 − 5 = 21.
                        bodyLength = retItem.GetTextArea().Text.Length - titleLength - date.Length - 2 -
                                         retItem.ItemData.Source.Length - 5;
                    }
                    else if (retItem.GetTextArea().Text.Length > 0)
                    {
                        bodyLength = retItem.GetTextArea().Text.Length - titleLength - date.Length;
                    }

                    if (bodyLength > 0)
                    {
                        // The body starts two characters after the first newline; a zero or
                        // negative length leaves Text empty.
                        retItem.ItemData.Text = retItem.GetTextArea().Text.Substring(retItem.GetTextArea().Text.IndexOf("\n") + 2,
                                                                                     bodyLength);
                    }
                    else
                    {
                        retItem.ItemData.Text = string.Empty;
                    }

                    #endregion

                    // Image items load their file again once parsing is done, so the text area
                    // holds the saved content rather than the appended source tag.
                    if (retItem.HasCurrentImage)
                        retItem.GetTextArea().LoadFile(loadPath);
                }

                return retItem;
            }
            catch (Exception e)
            {
                // Failures are only written to the console. An item already listed and placed on
                // the form is returned; one that failed before that is built again unlisted.
                Console.WriteLine("EXCEPTION: {0}", e.StackTrace + " : " + e.Message);
                return retItem ??
                    new CaptureItem(newItemData, mI18N, mIconListPopup, mIconListbtnMore, mUndoRedo, mExport,
                                    mDataObject);
            }
        }

        /// <summary>
        /// Loads an existing project using the saved files and RTF to populate the collection, creating a copy of the last saved project.
        /// </summary>
        /// <param name="folderName">Folder location on disk.</param>
        public bool LoadProject(string folderName)
        {
            // folderName is joined to file names without a separator, so it has to end with one:
            // "C:\p\" and 2 give "C:\p\2.rtf".
            try
            {
                // Files are read by number from 0 up to the count of .rtf files. A missing number
                // is skipped without an event, so with 0, 1 and 3 present only 0 and 1 are loaded.
                int count = Directory.GetFiles(folderName, "*.rtf").Count();

                // Indent flags come from config.ini in the temp folder given at construction, not
                // from folderName.
                ini_File iniFile = new ini_File(mTempDir + "config.ini");

                for (int i = 0; i < count; i++)
                {
                    CaptureItem ci = null;
                    C_CaptureItemData newItem = new C_CaptureItemData();

                    try
                    {
                        if (File.Exists(folderName + i + ".rtf"))
                        {
                            ci = new CaptureItem(newItem, mI18N, mIconListPopup, mIconListbtnMore, mUndoRedo, mExport,
                                                 mDataObject);

                            string bufferContent = File.ReadAllText(folderName + i + ".rtf");

                            ExtractAttributes(ci, bufferContent);

                            // This marks the item data as loaded, which is the flag AddNewItem
                            // checks before loading and parsing a file.
                            newItem.LoadedItem = true;

                            // An audio note is a .wav file with the same number.
                            if (File.Exists(folderName + i + ".wav"))
                            {
                                ci.HasCurrentAudioNote = true;
                                ci.ItemData.AudioNote = folderName + i + ".wav";
                            }

                            /** Restore tag indentation from the config file **/
                            ci.Indented = iniFile.IniReadValue("Tags", i.ToString(), "0").Equals("1");
                        }
                    }
                    catch (Exception)
                    {
                        // A failure on one file stops the load and returns false; items already
                        // raised stay loaded.
                        return false;
                    }
                    // Nothing is added to this list here; the AddLoadedItem handler receives the
                    // item and its file number.
                    if (AddLoadedItem != null && ci != null)
                        AddLoadedItem(ci, null, ci.ItemData.IsHighlighted, i, ci.Indented);
                }
                // A freshly loaded project counts as unchanged. Errors such as a missing folder
                // land in the outer catch, which returns false.
                mChanged = false;
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Save a project.
        /// </summary>
        /// <param name="savePath"></param>
        /// <param name="currentProjectFileName"></param>
        /// <param name="tempDir"></param>
        /// <param name="tblItems"></param>
        /// <returns></returns>
        public bool SaveProject(string savePath, string currentProjectFileName, string tempDir,
                                Control.ControlCollection tblItems, bool autosave = false)
        {
            // The save runs in this order: pick the path, rewrite config.ini and the numbered RTF
            // files in tempDir, zip them with the audio notes, then replace the file at savePath
            // with the archive. Any exception, a failing item included, returns false.
            try
            {
                string fileName = string.Empty;

                //If we haven't saved too yet then excute the SaveFileDialog
                if ((savePath.Equals(string.Empty)) && (!autosave))
                {
                    // The dialog appears only when no path is known and this is not an autosave.
                    // Cancelling returns false before anything is written.
                    SaveFileDialog saveDlg = new SaveFileDialog();

                    saveDlg.Filter = @"ElvoFen Projects|*.ccp";
                    saveDlg.FilterIndex = 0;
                    saveDlg.RestoreDirectory = true;
                    saveDlg.Title = mI18N.Contains("Save Project") ? mI18N["Save Project"] : "Save project";
                    saveDlg.FileName = currentProjectFileName;

                    //Last directory and filename
                    if (saveDlg.ShowDialog() == DialogResult.OK)
                    {
                        fileName = saveDlg.FileName;
                        
                        mSavePath = fileName;
                        savePath = fileName;
                        // The project name drops its .ccp extension, and the archive below is
                        // named from it.
                        currentProjectFileName = Path.GetFileName(fileName).Replace(".ccp", string.Empty);

                        if (SendNewProjectName != null)
                            SendNewProjectName(fileName, true, false);

                        //Set the saved path
                        SavePath = savePath;

                        mChanged = false;
                        mSaved = true;
                    }
                    else
                        return false;
                }
                else if (currentProjectFileName.Equals(mI18N["Untitled"]))
                {
                    // An untitled project is saved as Untitled.ccp in a fixed place under the
                    // user's application data folder, in a subfolder named after the running
                    // product version.
                    savePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                               "\\Talsatec Software\\ElvoFen\\" + Application.ProductVersion + "\\" +
                               mI18N["Untitled"] + ".ccp";
                }

                //Deal with our config ini tag
                if (File.Exists(tempDir + "config.ini"))
                    File.Delete(tempDir + "config.ini");

                // config.ini is deleted first so that Tags entries of items removed since the last
                // save do not survive. Total is the item count.
                ini_File iniFile = new ini_File(tempDir + "config.ini");
                iniFile.IniWriteValue("Items", "Total", List.Count.ToString());

                foreach (CaptureItem ci in List)
                {
                    try
                    {
                        //Clear out the file
                        string rtfFilename = tempDir + List.IndexOf(ci) + ".rtf";
                        // Each item is saved under its current list position, so reordering or
                        // removing items renumbers the files, and an old file of that name is
                        // deleted first. A failing item ends the save before the project file is
                        // touched.
                        if (File.Exists(rtfFilename))
                            File.Delete(rtfFilename);

                        ci.SaveContentAsRTF(rtfFilename);
                        iniFile.IniWriteValue("Tags", List.IndexOf(ci).ToString(), ci.Indented ? "1" : "0");
                    }
                    catch
                    {
                        return false;
                    }
                }

				if (Count > 0)
				{
					// The array has one slot per item, one per audio note and one for config.ini.
					// For three items with an audio note on the second, it holds 0.rtf, 1.rtf,
					// 1.wav, 2.rtf and config.ini.
					string[] fileArray = new string[Count + NumAudioItems() + 1];

					if (Count > 0)
					{
						int j = 0;
						int audioOffset = 0;

						//Cycle through what tags can be here and compress them with the og content
						for (int i = 0; i < Count; i++)
						{
							fileArray[j] = tempDir + i + ".rtf";
							j++;

							// Audio flags are read from tblItems at the same index rather than
							// from this list, and indexes past its end get no audio check.
							if (i >= tblItems.Count) continue;

						    var captureItem = ((CaptureItem)tblItems[i]);
						    if (captureItem.HasCurrentAudioNote)
							{
                                //If we have an audio note ensure we pass that too
                                fileArray[j] = tempDir + i + ".wav";
								j++;
								audioOffset++;
							}
						}

						// config.ini always takes the last slot.
						fileArray[Count + NumAudioItems()] = tempDir + "config.ini";
					}

					// The archive is written under mTempDir, but the copy below reads it from
					// tempDir, so it is found only when both name the same folder.
					mExport.ZipFiles(fileArray, mTempDir + currentProjectFileName + ".ccp");
					mChanged = false;
					mSaved = true;

					//Delete old version of the temporary file and copy the new one to the saving location
					try
					{
						// File.Copy without overwrite fails on an existing target, so the old
						// project is deleted first. A failed delete is ignored and then surfaces
						// at the copy.
						if (File.Exists(savePath))
							File.Delete(savePath);
					}
					catch
					{
					}

					//After a save has taken place the sourcepath is copied from the temp folder to the path provided, this is overwritten from the file path of the project first loaded then the current session began with.
					File.Copy(tempDir + currentProjectFileName + ".ccp", savePath);
				}
				else if (Count == 0)
				{
				    // An empty project is archived from a single "blank" entry and copied the same
				    // way.
				    string[] blank = {"blank"};
					mExport.ZipFiles(blank, mTempDir + currentProjectFileName + ".ccp");

					//Delete old version of the temporary file and copy the new one to the saving location
					if (File.Exists(savePath))
						File.Delete(savePath);

					File.Copy(tempDir + currentProjectFileName + ".ccp", savePath);
				}

                if (UpdateLastDirectory != null)
                    UpdateLastDirectory(savePath);

                return true;
			}
			catch
			{
				return false;
			}
        }

        /// <summary>
        /// Retrieves a .ccp file name.
        /// </summary>
        /// <returns></returns>
        public string SelectFileToLoad()
        {
            string fName = string.Empty;

            //Open dialog to request ccp file
            OpenFileDialog openFileForm = new OpenFileDialog();

            openFileForm.Title = mI18N["Open Project"];
            openFileForm.Filter = @"ElvoFen projects (*.ccp)|*ccp";
            openFileForm.RestoreDirectory = true;
            // The dialog accepts names of files that do not exist; the existence check before
            // returning decides the result.
            openFileForm.CheckFileExists = false;

            try
            {
                if (openFileForm.ShowDialog() == DialogResult.OK)
                {
                	fName = openFileForm.FileName;
                    
                    // The save path and last directory are updated only when a SendNewProjectName
                    // handler is attached.
                    if (SendNewProjectName != null)
                    {
						SendNewProjectName(fName, true, false);

                        // A chosen file that exists becomes the save path; otherwise the save path
                        // is cleared.
                        if (File.Exists(Path.GetFullPath(openFileForm.FileName)))
                            mSavePath = Path.GetFullPath(openFileForm.FileName);
                        else
                            mSavePath = string.Empty;

                        if (UpdateLastDirectory != null)
                            UpdateLastDirectory(mSavePath);
                    }
                }
                else
                {
                    // Cancelling returns the current save path rather than an empty string.
                    return mSavePath;
                }

            }
            catch
            {
                // A dialog failure raises SendNewProject.
                if (SendNewProject != null)
                    SendNewProject();
            }

            // Only a file that exists is returned; anything else gives an empty string.
            if (File.Exists(fName))
                return fName;

            return string.Empty;
        }

        /// <summary>
        /// Extracts the zipped ccp project file and loads its content into the capture item collection.
        /// </summary>
        /// <param name="filename"></param>
        public void ExtractZip(string filename, string destination)
        {
            try
            {
                // ExtractFiles takes the destination first and the archive second. Errors are
                // swallowed, so a failed extraction shows up only when LoadProject later finds no
                // files.
                mExport.ExtractFiles(destination, filename);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Removes a capture item from the collection by its position (index).
        /// </summary>
        /// <param name="index"></param>
        public void Remove(int index)
        {
            try
            {
                // An index at or past Count returns without change; a negative one throws on the
                // indexer and is swallowed.
                if (Count <= index) return;

                // The control leaves the form before its list entry goes, keeping form and list in
                // step. Later items move down one place and get lower file numbers at the next
                // save.
                mHostForm.Controls.Remove(this[index]);

                //Remove the actual collection item last
                List.RemoveAt(index);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Obtain a capture items position index
        /// </summary>
        /// <param name="itemData"></param>
        /// <returns></returns>
        public int ReturnIndex(CaptureItem itemData)
        {
            // Returns -1 when the item is not in the collection.
            return List.IndexOf(itemData);
        }

        /// <summary>
        /// Takes the movefrom position and swaps it with the moveto position in the array.
        /// </summary>
        /// <param name="movefrom"></param>
        /// <param name="moveto"></param>
        public void SwapItems(int movefrom, int moveto)
        {
            try
            {
                int moveNum = 0;

                // Out-of-range indexes do nothing, as does movefrom equal to moveto.
                if (ValidSwap(movefrom, moveto))
                {
                    //Simple movement
                    if (Math.Abs(movefrom - moveto) == 1)
                    {
                        // Neighbours are exchanged directly.
                        CaptureItem item = (CaptureItem) List[movefrom];
                        List[movefrom] = List[moveto];
                        List[moveto] = item;
                    }
                        //Else we need to move the numbers up and down in sequence causing a full refresh of the format strings to be applied in the program
                    else
                    {
                        if (moveto > movefrom)
                        {
                            // A longer move is a chain of neighbour swaps that carries the item
                            // along and shifts the ones between by one. Moving 1 to 4 swaps (1,2),
                            // (2,3) and (3,4), leaving the old items 2, 3 and 4 at 1, 2 and 3.
                            moveNum = moveto - movefrom;
                            for (int j = 0; j < moveNum; j++)
                            {
                                SwapItems(movefrom + j, movefrom + j + 1);
                            }
                        }
                        else if (moveto < movefrom)
                        {
                            // Moving back works the same way downward: 4 to 1 swaps (4,3), (3,2)
                            // and (2,1). Only this list is reordered; the host form's controls are
                            // untouched.
                            moveNum = movefrom - moveto;
                            for (int j = 0; j < moveNum; j++)
                            {
                                SwapItems(movefrom - j, movefrom - j - 1);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Determines if the index are within collection limits.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public bool ValidSwap(int from, int to)
        {
            // Both indexes have to lie in 0..Count-1.
            if (from >= 0 && from < List.Count && to >= 0 && to < List.Count)
                return true;

            return false;
        }

        /// <summary>
        /// Count the number of audio notes the current project contains.
        /// </summary>
        /// <returns></returns>
        private int NumAudioItems()
        {
            // Counts items with an audio note; SaveProject uses this to size its file array.
            try
            {
                int counter = 0;

                foreach (CaptureItem captureItem in List)
                {
                    if (captureItem.HasCurrentAudioNote) counter++;
                }

                return counter;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Count the number of images the current project contains.
        /// </summary>
        /// <returns></returns>
        private int NumImageItems()
        {
            // Counts items flagged as holding an image.
            try
            {
                int counter = 0;

                foreach (CaptureItem captureItem in List)
                {
                    if (captureItem.HasCurrentImage) counter++;
                }

                return counter;
            }
            catch
            {
                return 0;
            }
        }

        #endregion

        public static bool VerifyDate(string dateText)
        {
            // Returns true only when the whole string matches DateFormat; a null string throws
            // from Regex.IsMatch.
            return DateFormat.IsMatch(dateText);
        }
    }
}

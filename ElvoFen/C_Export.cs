/*
 * Sends captured note items out of the application in several forms: into Word as styled text,
 * audio objects and citation fields; onto PowerPoint slides; or into a temporary folder of RTF and
 * WAV files handed to a companion program. It can also zip and unzip file sets. The Send* methods
 * drive each export: they pick or create the target document, walk the CaptureItem controls in
 * order and call the per-item Insert* methods. Those in turn call AddWordText, AddPowerPointText,
 * AddCitation and the audio helpers. All per-item work shares one scratch RichTextBox and fixed
 * temporary file names, so items are exported one at a time and each step overwrites what the
 * previous one left. Audio is found by convention as "<index>.wav" in the temporary directory, and
 * the companion program's path is resolved once, at construction, through Windows Installer
 * queries.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Reflection;
using System.Media;
using Talsatec.Internationalisation;
using Microsoft.Win32;

using Microsoft.Office.Interop.Word;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Core;

using Ionic.Zip;

namespace ElvoFen
{
    /// <summary>
    /// Summary description for C_Export.
    /// </summary>
    public partial class C_Export : System.IDisposable
    {
        /// <summary>
        /// Source of the running Word and PowerPoint application, document, presentation and
        /// version objects used by every export method.
        /// </summary>
        private C_Capture mCapture;
        /// <summary>
        /// Ordered item list; ReturnIndex on it gives the number that the audio helpers turn into
        /// "&lt;index&gt;.wav" file names.
        /// </summary>
        private C_CapturedCollection mItemList;
        /// <summary>
        /// The form's control collection; exports walk it in display order, and InsertAudioInWord
        /// and InsertAudioInPP use a control's position in it to find its WAV file.
        /// </summary>
        private System.Windows.Forms.Control.ControlCollection controls;
        private I18N mI18N;
        private String mCurrentProjectName;
        private String mTempDir;
        private String mTalsatecIdeasPath;
        private Boolean mExportHeadings;
        private Boolean mExportBibliography;
        private Boolean mExportContentsTable;
        /// <summary>
        /// True when Word or PowerPoint was not already running when an export began; in that case
        /// the current document or presentation is written into instead of a new one being added.
        /// </summary>
        private Boolean mLoadedInitialDoc;
        /// <summary>
        /// Shared scratch box: each step clears it, reloads an item's RTF, cuts part of it and
        /// saves or copies the rest, so its contents are only valid until the next step.
        /// </summary>
        private RichTextBox mRichTextTemp;
        /// <summary>
        /// Slide number addressed on the PowerPoint path for versions below 12.0 in
        /// AddPowerPointText.
        /// </summary>
        private Int32 mSlideCount;
        /// <summary>
        /// Counter behind the "Cap&lt;n&gt;" source tags; AddCitation increments it before building
        /// a tag, so a value of 0 yields "Cap1" first.
        /// </summary>
        private Int32 mCitationIndex;

        public event NotifyTalsatecIdeasMenuEventHandler NotifyTalsatecIdeasMenu;

        #region Constructors
        /// <summary>
        /// Stores the arguments. The companion program's path is also looked up here, which reads
        /// the ini file and queries Windows Installer once per instance.
        /// </summary>
        public C_Export(C_Capture inCapture, C_CapturedCollection inItemList, 
            I18N inI18N, String projectName, System.Windows.Forms.Control.ControlCollection itemControlList, 
            String tempDir, Boolean exportHeadings, Boolean exportBibliography, 
            Boolean exportContents, RichTextBox inRichTextTemp)
        {
            mCapture = inCapture;
            mItemList = inItemList;
            controls = itemControlList;
            mI18N = inI18N;
            mCurrentProjectName = projectName;
            mTempDir = tempDir;
            mExportHeadings = exportHeadings;
            mExportBibliography = exportBibliography;
            mExportContentsTable = exportContents;
            mRichTextTemp = inRichTextTemp;
            mTalsatecIdeasPath = GetTalsatecIdeasPath();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Settable so a caller can continue or restart citation numbering; SendProjectToWord also
        /// resets it to 0 itself.
        /// </summary>
        public Int32 CitationIndex
        {
            get
            {
                return mCitationIndex;
            }
            set
            {
                mCitationIndex = value;
            }
        }

        public String ProjectName
        {
            get
            {
                return mCurrentProjectName;
            }
            set
            {
                mCurrentProjectName = value;
            }
        }

        public C_CapturedCollection ItemList
        {
            get
            {
                return mItemList;
            }
            set
            {
                mItemList = value;
            }
        }

        public String TempPath
        {
            get
            {
                return mTempDir;
            }
            set
            {
                mTempDir = value;
            }
        }
        #endregion

        /// <summary>
        /// Windows Installer functions used by getProductPath and GetProductPath. They enumerate
        /// products sharing an upgrade code, check whether each is installed and read its install
        /// folder.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint MsiEnumRelatedProducts(string strUpgradeCode, int reserved, int iIndex, StringBuilder sbProductCode);

        [DllImport("msi.dll", SetLastError = true)]
        private static extern INSTALLSTATE MsiQueryProductState(string product);

        [DllImport("msi.dll",CharSet=CharSet.Unicode)]
        private static extern int MsiGetProductInfo(string product, string property, [Out] StringBuilder valueBuf, ref int len);
        
        #region Original code for inserting items (citations, notes, tags, sub-items) as objects
        /// <summary>
        /// Types an item at Word's current selection through ApplyRangeStylesWord with style
        /// numbers 0, 1 and 2 for title with date, text and source, with any audio between the
        /// title and the text. Items with an image are passed whole to InsertToWord instead.
        /// Overtype is switched off first so the typed text inserts rather than overwriting what
        /// follows the caret.
        /// </summary>
        public void InsertItemInWordAsObjects(CaptureItem cItem)
        {
            try
            {
                Microsoft.Office.Interop.Word.Selection s = mCapture.GetWordApp().Selection;

                bool oldOvertype = mCapture.GetWordApp().Options.Overtype;
                if (mCapture.GetWordApp().Options.Overtype)
                    mCapture.GetWordApp().Options.Overtype = false;
                
                // wdSelectionIP is a collapsed caret and wdSelectionNormal is a range of text; any
                // other kind of selection inserts nothing.
                if (s.Type == WdSelectionType.wdSelectionIP)
                {
                    // Note
                    if (cItem.HasCurrentImage == false)
                    {
                        // The title RTF is reduced to plain text before the date is appended, and
                        // the highlight flag is applied only to this title line.
                        ApplyRangeStylesWord(cItem, C_CaptureUtils.ConvertFromRTF(cItem.ItemData.Title)
                            + " " + cItem.ItemData.DateTime.ToShortDateString(), 0, cItem.ItemData.IsHighlighted);

                        InsertAudioInWord(s, cItem);

                        ApplyRangeStylesWord(cItem, C_CaptureUtils.ConvertFromRTF(cItem.ItemData.Text), 1, false);
                        ApplyRangeStylesWord(cItem, cItem.ItemData.Source, 2, false);
                        s.TypeParagraph();
                    }
                    else
                    {
                        InsertToWord(cItem);
                    }
                }
                else
                {
                    if (s.Type == WdSelectionType.wdSelectionNormal)
                    {
                        // When Word is set to replace selected text on typing, the selection is
                        // first collapsed to its start, so the selected text is kept and the item
                        // goes in ahead of it.
                        if (mCapture.GetWordApp().Options.ReplaceSelection)
                        {
                            Object collapseStart = WdCollapseDirection.wdCollapseStart;
                            s.Collapse(ref collapseStart);
                        }

                        ApplyRangeStylesWord(cItem, cItem.ItemData.Title + " " + cItem.ItemData.DateTime.ToShortDateString(), 0, false);

                        InsertAudioInWord(s, cItem);

                        ApplyRangeStylesWord(cItem, C_CaptureUtils.ConvertFromRTF(cItem.ItemData.Text), 1, false);
                        ApplyRangeStylesWord(cItem, cItem.ItemData.Source, 2, false);
                        s.TypeParagraph();
                    }
                    mCapture.GetWordApp().Options.Overtype = oldOvertype;
                }

                Object missingValue = System.Reflection.Missing.Value;
                s.Collapse(ref missingValue); // Set cursor position at end of pasted note.
            }
            catch
            {
            }
        }
        #endregion

        #region Code for inserting items (citations, notes, tags, sub-items) in Words

        /// <summary>
        /// Copies the item that is passed from Materlog to MS Word.
        /// </summary>
        /// <param name="cItem">Item to be copied across.</param>
        /// <param name="tempDir">Temporary directory.</param>
        public void InsertItemInWord(CaptureItem cItem, String tempDir, Boolean exportingHeadings, 
            Boolean exportingContentsTable, Boolean exportingBibliography)
        {
            // Splits the item into its first line and the rest by cutting the scratch box twice.
            // The body is saved to ElvoFenTempText.rtf and the first line to
            // ElvoFenTempTitle.rtf, and both files are passed to AddWordText as normal text and
            // Heading 1. Any exception abandons the item silently, and the temporary files are
            // then overwritten by the next item.
            try
            {
                string textString = string.Empty;
                string firstLineString;
                string bibString = string.Empty;
                string styleString = string.Empty;
                // The plain text only measures the first line; the cuts below are made on the RTF
                // loaded into the scratch box, so both must describe the same text.
                string textWithHeading = cItem.GetTextArea().Text;
                string rtf = cItem.GetTextArea().Rtf;
                Microsoft.Office.Interop.Word.Document currentWordDoc = mCapture.GetWordApp().ActiveDocument;

                // Check textString to make sure it will add a newline at the end.
                if (!textWithHeading.Contains("\n"))
                    textWithHeading += "\n";

                // Get the title line from textString.
                firstLineString = textWithHeading.Substring(0, textWithHeading.IndexOf("\n"));
                // The first line is kept as styleString for the website test and for AddWordText.
                // For example, a text of "Idea" becomes "Idea\n" above and gives firstLineString
                // "Idea".
                styleString = firstLineString;

                // This will remove the item heading from a note. Note items
                // are automatically assigned headings, (by adding a ">" at the
                // beginning), and the system will insert this heading as well.
                // It needs to be removed.
                if (!exportingHeadings && cItem.ItemData.IsHighlighted)
                {
                    // With headings off, highlighted items lose firstLineString.Length - 3
                    // characters starting at position 4. For a 12-character first line, 9
                    // characters are removed and the first four stay.
                    mRichTextTemp.Text = string.Empty;
                    mRichTextTemp.Rtf = cItem.GetTextArea().Rtf;
                    mRichTextTemp.Select(4, firstLineString.Length - 3);
                    mRichTextTemp.SelectedText = string.Empty;
                    mRichTextTemp.SaveFile(tempDir + "ElvoFenTempText.rtf");
                }
                else
                {
                    // Otherwise the whole first line is cut, and its newline stays at the start of
                    // the body.
                    mRichTextTemp.Text = string.Empty;
                    mRichTextTemp.Rtf = cItem.GetTextArea().Rtf;
                    mRichTextTemp.Select(0, firstLineString.Length);
                    mRichTextTemp.SelectedText = string.Empty;
                    mRichTextTemp.SaveFile(tempDir + "ElvoFenTempText.rtf");
                }

                // So, we have written the text without the heading 
                // to a file ElvoFenTempText.rtf, and now need to find out
                // exactly what text we need to write with a Heading style so
                // we can iterate through the remaining text and format it correctly.
                // In other words, we're taking the heading text from the line and
                // writing that to another temporary file with a different name so
                // we can iterate over the remaining text and write each paragraph
                // properly. That is, write a heading or a bullet without causing
                // an entire new document full of headings to be written.
                mRichTextTemp.Text = string.Empty;
                // The box is reloaded from the item, so this cut starts from the full text rather
                // than from the body saved just before.
                mRichTextTemp.Rtf = cItem.GetTextArea().Rtf;
                // Deleting from the end of the first line onward leaves only the title line, which
                // is what the Heading 1 insert receives.
                mRichTextTemp.Select(firstLineString.Length, mRichTextTemp.Text.Length - mRichTextTemp.SelectedText.Length);
                mRichTextTemp.SelectedText = string.Empty;
                mRichTextTemp.SaveFile(tempDir + "ElvoFenTempTitle.rtf");

                // Anyway, back to the text without a heading...
                // Writing a file directly to Word will allow us to retain the
                // formatting and make Word's own proper old Compatibility fields.
                Object Unit = System.Reflection.Missing.Value;
                Object Extend = System.Reflection.Missing.Value;
                currentWordDoc.ActiveWindow.Selection.MoveEnd(ref Unit, ref Extend);
                
                // If the exportingHeadings parameter is true (the user has 
                // checked to export the item heading), do so and one can see 
                // that the AddWordText subroutine will also format the title 
                // by making it a Heading 1.
                if (exportingHeadings)
                    AddWordText(tempDir + "ElvoFenTempTitle.rtf", WordTextStyle.WTSHeading1,
                        mItemList.ReturnIndex(cItem), tempDir, exportingHeadings, exportingContentsTable, exportingBibliography, "");

                // Citations need Word's bibliography support, checked as version 12.0 or later,
                // and a requested bibliography. The first line is passed on as styleString only in
                // this branch.
                if (exportingBibliography && mCapture.GetWordVersion() >= 12.0)
                {
                    bibString = cItem.ItemData.Source;
                    if (bibString != string.Empty)
                    {
                        // An item counts as a web source when its Source contains "http" or its
                        // first line contains the localised "Website:" label.
                        if (bibString.Contains("http") || styleString.Contains(mI18N["Website:"]))
                        {
                            mRichTextTemp.Text = string.Empty;
                            mRichTextTemp.LoadFile(tempDir + "ElvoFenTempText.rtf");
                            textString = mRichTextTemp.Text;

                            // Keeps the text after the first newline. For "abc\ndef" the length is
                            // 7 - 3 - 1 = 3, giving "def"; with no newline IndexOf is -1 and the
                            // whole string is kept.
                            textString = StringRight(textString, textString.Length - textString.IndexOf("\n") - 1).Trim();

                            // When the remaining text begins with the Source text, the trailing
                            // block is cut from the saved body. If the text is shorter than
                            // Source, Substring throws and the outer catch drops the item.
                            if (textString.Substring(0, cItem.ItemData.Source.Length).Equals(cItem.ItemData.Source))
                            {
                                // The cut starts textString.Length + 3 characters before the end
                                // and spans textString.Length + 4. For a 100-character body and
                                // 40-character text it starts at 57 and spans 44 characters.
                                mRichTextTemp.Select(mRichTextTemp.Text.Length - textString.Length - 3, textString.Length + 4);
                                mRichTextTemp.SelectedText = string.Empty;
                                mRichTextTemp.SaveFile(tempDir + "ElvoFenTempText.rtf");
                            }
                        }
                    }

                    AddWordText(tempDir + "ElvoFenTempText.rtf", WordTextStyle.WTSNormalText, 
                        mItemList.ReturnIndex(cItem), tempDir, exportingHeadings, exportingContentsTable, 
                        exportingBibliography, styleString);
                }
                else
                {
                    // Clears the instance flag, so this export is marked as having no bibliography
                    // when the option is off or Word is older than 12.0.
                    mExportBibliography = false;
                    AddWordText(tempDir + "ElvoFenTempText.rtf", WordTextStyle.WTSNormalText, 
                        mItemList.ReturnIndex(cItem), tempDir, exportingHeadings, exportingContentsTable, 
                        exportingBibliography, "");
                }

                // Word is made visible after every item, not only at the end of the export.
                mCapture.GetWordApp().Visible = true;
                mCapture.GetWordApp().ShowMe();

                // Removing both files keeps the next item from reloading stale content; this is
                // only reached when the item completed without an exception.
                if (File.Exists(tempDir + "ElvoFenTempText.rtf"))
                    File.Delete(tempDir + "ElvoFenTempText.rtf");
                if (File.Exists(tempDir + "ElvoFenTempTitle.rtf"))
                    File.Delete(tempDir + "ElvoFenTempTitle.rtf");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies an audio note to Word.
        /// </summary>
        /// <param name="index">Selected item index.</param>
        /// <param name="tempDir">Temporary directory.</param>
        public void InsertAudioNoteInWord(Int32 index, String tempDir)
        {
            // Audio is stored under a zero-based index and copied to a one-based display name:
            // index 2 reads "2.wav" and embeds "Audio note 3.wav".
            String originalPath = tempDir + index.ToString() + ".wav";
            String newPath = tempDir + "Audio note " + (index + 1).ToString() + ".wav";

            try
            {
                if (File.Exists(originalPath))
                {
                    Object missingValue = System.Reflection.Missing.Value;
                    // The selection is collapsed, so the object is inserted at a point instead of
                    // replacing selected text.
                    mCapture.GetWordApp().Selection.Collapse(ref missingValue);

                    // File.Copy here does not overwrite, so any earlier copy under the display
                    // name is removed first.
                    if (File.Exists(newPath))
                        File.Delete(newPath);

                    File.Copy(originalPath, newPath);

                    // Only the file name is given; every other AddOLEObject argument is left to
                    // Word's default.
                    Object classType = string.Empty;
                    Object filename = newPath;
                    Object linkToFile = System.Reflection.Missing.Value;
                    Object saveWithDocument = System.Reflection.Missing.Value;
                    Object range = System.Reflection.Missing.Value;
                    Object iconified = System.Reflection.Missing.Value;
                    Object doDisplayAsIcon = System.Reflection.Missing.Value;
                    Object iconFileName = System.Reflection.Missing.Value;


                    mCapture.GetWordApp().Selection.InlineShapes.AddOLEObject
                        (ref classType, ref filename, ref linkToFile, ref saveWithDocument,
                        ref range, ref iconified, ref doDisplayAsIcon, ref iconFileName);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Code for inserting items (citations, notes, tags, sub-items) in PowerPoint
        /// <summary>
        /// Copies the item that is passed from Materlog to MS PowerPoint.
        /// </summary>
        /// <param name="cItem">Item to be copied across.</param>
        /// <param name="tempDir">Temporary directory.</param>
        public void InsertItemInPowerPoint(CaptureItem cItem, string tempDir, Boolean exportHeadings)
        {
            // Builds one slide per item. The first line becomes the slide title, and the body goes
            // in as pasted RTF or, for items with an image, as an embedded RTF file object.
            try
            {
                int colourIndex;
                String firstLineString = String.Empty, rtf = String.Empty, completeString;
                completeString = cItem.GetTextArea().Text;

                // Check textString to make sure it will add a newline at the end.
                if (!completeString.Contains("\n"))
                    completeString += "\n";

                // Get the first line from textString.
                firstLineString = completeString.Substring(0, completeString.IndexOf("\n"));

                mRichTextTemp.Text = string.Empty;
                mRichTextTemp.Rtf = cItem.GetTextArea().Rtf;
                // Cutting everything after the first line leaves only the heading.
                // GetColourForWord scans that heading's RTF for the title fill colour, and a
                // negative result skips the fill.
                mRichTextTemp.Select(firstLineString.Length, mRichTextTemp.Text.Length - firstLineString.Length);
                mRichTextTemp.SelectedText = string.Empty;

                rtf = mRichTextTemp.Rtf;
                colourIndex = C_CaptureUtils.GetColourForWord(rtf, mI18N);

                mRichTextTemp.Text = string.Empty;
                mRichTextTemp.Rtf = cItem.GetTextArea().Rtf;
                // The box is reloaded and cut again, this time removing the first line and its
                // newline, so it holds only the body.
                mRichTextTemp.Select(0, firstLineString.Length + 1);
                mRichTextTemp.SelectedText = string.Empty;

                // With headings off the title is blank, which also stops AddPowerPointText from
                // setting the title text and from adding audio to the slide.
                if(!exportHeadings)
                    firstLineString = string.Empty;

                if (cItem.HasCurrentImage == true)
                {
                    // Image items go through a file, because style 2 embeds ElvoFenTemp.rtf as an
                    // object.
                    mRichTextTemp.SaveFile(tempDir + "ElvoFenTemp.rtf");
                    AddPowerPointText(firstLineString, 2, colourIndex, mItemList.ReturnIndex(cItem), tempDir);
                }
                else
                {
                    // Text items go through the clipboard, which style 1 pastes as RTF; this
                    // replaces whatever the user had copied.
                    Clipboard.SetText(mRichTextTemp.Rtf, TextDataFormat.Rtf);

                    AddPowerPointText(firstLineString, 1, colourIndex, mItemList.ReturnIndex(cItem), tempDir);
                }

                mCapture.GetPPointApp().Visible = MsoTriState.msoTrue;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds text to the PowerPoint presentation with the given style.
        /// </summary>
        /// <param name="title">String to be saved.</param>
        /// <param name="slideStyle">Style for the new text.</param>
        public void AddPowerPointText(String title, Int32 slideStyle, Int32 colourIndex, Int32 itemIndex, String tempDir)
        {
            // Style 0 fills a title slide. Style 1 adds a title-and-content slide with clipboard
            // RTF pasted into its second shape. Style 2 adds the same layout, embeds
            // ElvoFenTemp.rtf where the second shape sits and then deletes that shape. Any
            // exception ends the call silently.
            String[] colour;
            try
            {
                Microsoft.Office.Interop.PowerPoint.Presentation pres = mCapture.GetPPointPres();

                // Version 12.0 and later add a new slide from the master's custom layouts at index
                // 1 or 2 at the end; earlier versions write into slides addressed by number.
                if (mCapture.GetPPointVersion() >= 12.0f)
                {
                    Microsoft.Office.Interop.PowerPoint.Slide slide = null;
                    Microsoft.Office.Interop.PowerPoint.CustomLayout customLayout;

                    switch (slideStyle)
                    {
                        case 0:
                            customLayout = (Microsoft.Office.Interop.PowerPoint.CustomLayout)pres.SlideMaster.CustomLayouts._Index(1);
                            slide = pres.Slides.AddSlide(pres.Slides.Count + 1, customLayout);
                            slide.Shapes.Title.TextFrame.TextRange.Text = title;
                            break;
                        case 1:
                            customLayout = (Microsoft.Office.Interop.PowerPoint.CustomLayout)pres.SlideMaster.CustomLayouts._Index(2);
                            slide = pres.Slides.AddSlide(pres.Slides.Count + 1, customLayout);

                            if (colourIndex > -1)
                            {
                                // IndexToColour returns a comma-separated "r,g,b" string; for
                                // example, "0,128,255" becomes a fill of red 0, green 128 and blue
                                // 255.
                                colour = C_CaptureUtils.IndexToColour(colourIndex, true).Split(',');
                                slide.Shapes.Title.Fill.Solid();
                                slide.Shapes.Title.Fill.ForeColor.RGB = Color.FromArgb(System.Convert.ToInt32(colour[0]),
                                    System.Convert.ToInt32(colour[1]), System.Convert.ToInt32(colour[2])).ToArgb();

                                // A fill that reads back as pure black gets a white title font, so
                                // the title text does not vanish against the fill.
                                if (slide.Shapes.Title.Fill.ForeColor.RGB == Color.FromArgb
                                    (0, 0, 0).ToArgb())
                                {
                                    slide.Shapes.Title.TextFrame.TextRange.Font.Color.RGB =
                                        Color.FromArgb(255,
                                        255, 255).ToArgb();
                                }
                                
                            }

                            if (title.Length > 0)
                                slide.Shapes.Title.TextFrame.TextRange.Text = title;

                            // Shape 2 is the layout's content placeholder; the clipboard is pasted
                            // into it as RTF with the link and icon options off.
                            slide.Shapes[2].TextFrame.TextRange.PasteSpecial(PpPasteDataType.ppPasteRTF, MsoTriState.msoFalse,
                                "", 0, "", MsoTriState.msoFalse);

                            if (title.Length > 0)
                                InsertAudioNoteInPP(itemIndex, slide, tempDir);
                            break;
                        case 2:
                            customLayout = (Microsoft.Office.Interop.PowerPoint.CustomLayout)pres.SlideMaster.CustomLayouts._Index(2);
                            slide = pres.Slides.AddSlide(pres.Slides.Count + 1, customLayout);
                            slide.Shapes.Title.TextFrame.TextRange.Text = title;

                            try
                            {
                                // A width and height of -1 ask PowerPoint for the object's own
                                // size. A failed embed is ignored, and the placeholder is still
                                // deleted afterwards.
                                slide.Shapes.AddOLEObject(slide.Shapes[2].Left, slide.Shapes[2].Top,
                                    -1.0f, -1.0f, "", tempDir + "ElvoFenTemp.rtf", MsoTriState.msoFalse);
                            }
                            catch
                            {
                            }

                            slide.Shapes[2].Delete();

                            if (title.Length > 0)
                                InsertAudioNoteInPP(itemIndex, slide, tempDir);
                            break;
                    }
                }
                else
                {
                    switch (slideStyle)
                    {
                        case 0:
                            // On this path the title always goes into the first shape of slide 1.
                            mSlideCount = 1;
                            pres.Slides[1].Shapes[1].TextFrame.TextRange.Text = title;
                            break;
                        case 1:
                            mSlideCount = pres.Slides.Count + 1;

                            if (colourIndex > -1)
                            {
                                colour = C_CaptureUtils.IndexToColour(colourIndex).Split(',');
                                pres.Slides[mSlideCount].Shapes[1].Fill.ForeColor.RGB =
                                    Color.FromArgb(System.Convert.ToInt32(colour[0]),
                                    System.Convert.ToInt32(colour[1]), System.Convert.ToInt32(colour[2])).ToArgb();

                                if (pres.Slides[mSlideCount].Shapes[1].Fill.ForeColor.RGB ==
                                    Color.FromArgb(0, 0,
                                    0).ToArgb())
                                {
                                    pres.Slides[mSlideCount].Shapes.Title.TextFrame.TextRange.Font.Color.RGB =
                                        Color.FromArgb(255,
                                        255, 255).ToArgb();
                                }
                            }

                            if (title.Length > 0)
                                pres.Slides[mSlideCount].Shapes[1].TextFrame.TextRange.Text = title;

                            pres.Slides[mSlideCount].Shapes[2].TextFrame.TextRange.PasteSpecial(PpPasteDataType.ppPasteRTF,
                                MsoTriState.msoFalse, "", 0, "", MsoTriState.msoFalse);

                            if (title.Length > 0)
                                InsertAudioNoteInPP(itemIndex, pres.Slides[mSlideCount], tempDir);

                            break;
                        case 2:
                            mSlideCount = pres.Slides.Count + 1;
                            pres.Slides[mSlideCount].Shapes[1].TextFrame.TextRange.Text = title;
                            pres.Slides[mSlideCount].Shapes.AddOLEObject(pres.Slides[mSlideCount].Shapes[2].Left,
                                pres.Slides[mSlideCount].Shapes[2].Top, 10.0f, 10.0f,
                                string.Empty, mTempDir + "ElvoFenTemp.rtf", MsoTriState.msoFalse);

                            pres.Slides[mSlideCount].Shapes[2].Delete();

                            if (title.Length > 0)
                                InsertAudioNoteInPP(itemIndex, pres.Slides[mSlideCount], tempDir);
                            break;
                    }
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Uses the same naming as InsertAudioNoteInWord: "&lt;index&gt;.wav" is copied to "Audio
        /// note &lt;index+1&gt;.wav" and embedded at the slide's top-left at its default size. A
        /// negative index returns at once.
        /// </summary>
        public void InsertAudioNoteInPP(Int32 index, Microsoft.Office.Interop.PowerPoint.Slide slide, String tempDir)
        {
            try
            {
                if (index < 0 || index > mItemList.Count)
                    return;

                String originalPath = tempDir + index.ToString() + ".wav";
                String newPath = tempDir + "Audio note " + (index + 1).ToString() + ".wav";

                if (File.Exists(originalPath))
                {
                    if (File.Exists(newPath))
                        File.Delete(newPath);

                    File.Copy(originalPath, newPath);

                    slide.Shapes.AddOLEObject(0, 0, -1, -1, "", newPath, MsoTriState.msoFalse);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds a Word bibliography source as an XML fragment tagged "Cap&lt;n&gt;" and adds it
        /// to the document's sources. It then inserts a citation field naming the same tag at the
        /// selection, moves past the paragraph and starts a new one. Any exception is swallowed,
        /// leaving the document as far as it got.
        /// </summary>
        public void AddCitation(String title, Int32 index)
        {
            try
            {
                Microsoft.Office.Interop.Word.Application app = mCapture.GetWordApp();
                Microsoft.Office.Interop.Word.Document doc = mCapture.GetWordDoc();
                string bibItem = string.Empty, source = string.Empty, accessDate = string.Empty;

                if (index < 0 || index > mItemList.Count)
                    return;
                
                Object collapseToEnd = WdCollapseDirection.wdCollapseEnd;
                app.Selection.Collapse(ref collapseToEnd);
                // Incremented before use, so the first citation after a reset is Cap1; an
                // exception further down still leaves this number consumed.
                mCitationIndex++;
                source = mItemList[index].ItemData.Source;

                // Items with no Source, or whose Source lacks "http" and whose title lacks the
                // "Website:" label, become ElectronicSource entries that carry only a title.
                if (source == string.Empty || (!source.Contains("http") && !title.Contains(mI18N["Website:"])))
                {
                    // Text up to the first colon is dropped: "Note: Idea" gives a length of 10 - 4
                    // - 1 = 5 and keeps " Idea", which is trimmed below to "Idea".
                    if (title.Contains(":"))
                        title = StringRight(title, title.Length - title.IndexOf(":") - 1);

                    // The title is XML-escaped, so characters such as & and < in a note title do
                    // not break the fragment passed to Sources.Add.
                    bibItem = "<b:Source><b:Tag>Cap" + mCitationIndex.ToString() + "</b:Tag><b:SourceType>ElectronicSource</b:SourceType><b:Title>" + System.Security.SecurityElement.Escape(title.Trim())
                        + "</b:Title><b:Year></b:Year><b:City></b:City><b:Publisher></b:Publisher></b:Source>";
                }
                else
                {
                    source = source.Replace("&", "&amp;");
                    title = title.Replace(mI18N["Website:"] + " ", string.Empty);
                    // The access date runs from the first "(" to the end of the title. It is
                    // stripped of parentheses and split on spaces into day, month and year in that
                    // order. With fewer than three parts, or no "(" at all, the array index below
                    // throws and the citation is dropped.
                    accessDate = StringRight(title, title.Length - title.IndexOf("("));
                    accessDate = accessDate.Replace(")", string.Empty).Trim();
                    accessDate = accessDate.Replace("(", string.Empty).Trim();
                    string[] accessDateParts = accessDate.Split(' ');
                    // Removing the bracketed date leaves only the page title for the b:Title
                    // element.
                    title = title.Replace("(" + accessDate + ")", string.Empty).Trim();

                    bibItem = "<b:Source><b:Tag>Cap" + mCitationIndex.ToString() + "</b:Tag><b:SourceType>InternetSite</b:SourceType><b:Title>" + System.Security.SecurityElement.Escape(title.Trim())
                        + "</b:Title><b:YearAccessed>" + accessDateParts[2] + "</b:YearAccessed><b:MonthAccessed>" + accessDateParts[1] + "</b:MonthAccessed><b:DayAccessed>" +
                        accessDateParts[0] + "</b:DayAccessed><b:URL>" + source.Trim() + "</b:URL></b:Source>";
                }

                doc.Bibliography.Sources.Add(bibItem);

                Object Type = WdFieldType.wdFieldCitation;
                Object Text = "Cap" + mCitationIndex.ToString();
                Object PreserveFormatting = System.Reflection.Missing.Value;

                // The field text is the tag alone, matching the b:Tag of the source added just
                // above, which is how the citation refers to its source.
                app.Selection.Fields.Add(app.Selection.Range, ref Type, ref Text, ref PreserveFormatting);

                // Moving one paragraph and then inserting a paragraph after it keeps the next item
                // from being typed into the citation's paragraph.
                Object Unit = WdUnits.wdParagraph;
                Object Count = System.Reflection.Missing.Value;
                app.Selection.Move(ref Unit, ref Count);

                Object collapseAfterMove = WdCollapseDirection.wdCollapseEnd;
                app.Selection.Collapse(ref collapseAfterMove);
                app.Selection.InsertParagraphAfter();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Looks for the WAV named after the item's position in the control collection, for example
        /// "3.wav" for the fourth control, and embeds it at the collapsed selection with Word's
        /// default options.
        /// </summary>
        public void InsertAudioInWord(Microsoft.Office.Interop.Word.Selection current, CaptureItem cItem)
        {
            String audioNote;

            if (File.Exists(mTempDir + controls.IndexOf(cItem).ToString() + @".wav"))
            {
                try
                {
                    audioNote = mTempDir + controls.IndexOf(cItem).ToString() + @".wav";

                    Object missingValue = System.Reflection.Missing.Value;
                    current.Collapse(ref missingValue);

                    Object classType = String.Empty;
                    Object filename = audioNote;
                    Object linkToFile = System.Reflection.Missing.Value;
                    Object saveWithDocument = System.Reflection.Missing.Value;
                    Object range = System.Reflection.Missing.Value;
                    Object iconified = System.Reflection.Missing.Value;
                    Object doDisplayAsIcon = System.Reflection.Missing.Value;
                    Object iconFileName = System.Reflection.Missing.Value;
                    
                    current.InlineShapes.AddOLEObject
                        (ref classType, ref filename, ref linkToFile, ref saveWithDocument,
                        ref range, ref iconified, ref doDisplayAsIcon, ref iconFileName);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Uses the control's position minus one, so the control at position 3 reads "2.wav"; the
        /// object is placed at the slide's top-left with zero width and height.
        /// </summary>
        public void InsertAudioInPP(Microsoft.Office.Interop.PowerPoint.Slide slide, CaptureItem cItem)
        {
            String audioNote;
            if (File.Exists(mTempDir + (controls.IndexOf(cItem) - 1).ToString() + @".wav"))
            {
                try
                {
                    audioNote = mTempDir + (controls.IndexOf(cItem) - 1).ToString() + @".wav";

                    slide.Shapes.AddOLEObject(0, 0, 0, 0, String.Empty, audioNote, MsoTriState.msoFalse, String.Empty);
                }
                catch
                {
                }
            }
        }
        #endregion

        /// <summary>
        /// Saves the current project as a Microsoft Word document.
        /// </summary>
        /// <param name="tempDir">Temporary directory.</param>
        public void SendProjectToWord(String tempDir, Boolean exportingHeadings, 
            Boolean exportingContentsTable, Boolean exportingBibliography)
        {
            // Checks first whether Word was already running. If it was, a new document is added
            // for the export; otherwise the current document of the session reached through
            // GetWordApp is used.
            mLoadedInitialDoc = !mCapture.HasMWordRunning();

            if (!mCapture.WordIsInstalled())
            {
                MessageBox.Show(mI18N["Error. Cannot find program:"] + " " + mI18N["Microsoft Word"], "ElvoFen",
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            // A null application means no Word session could be reached, and the export stops
            // without a message.
            Microsoft.Office.Interop.Word.Application app = mCapture.GetWordApp();
            if (app == null)
                return;

            try
            {
                app.ActiveWindow.WindowState = Microsoft.Office.Interop.Word.WdWindowState.wdWindowStateMaximize;
                Microsoft.Office.Interop.Word.Document tempDoc = app.ActiveDocument;
                Microsoft.Office.Interop.Word.Document currentWordDoc;
                int endOfDoc;
                Object missingValue = System.Reflection.Missing.Value;

                if (!mLoadedInitialDoc)
                    currentWordDoc = app.Documents.Add(ref missingValue, 
                        ref missingValue, ref missingValue, ref missingValue);
                else
                    currentWordDoc = tempDoc;

                Object Unit = System.Reflection.Missing.Value;
                Object Extend = System.Reflection.Missing.Value;
                currentWordDoc.ActiveWindow.Selection.MoveEnd(ref Unit, ref Extend);

                // endOfDoc counts the characters written before the first item, so the table of
                // contents can later be inserted at that offset. Project "Notes" gives 5 + 1 = 6,
                // and an English "Table of Contents" heading adds 17 + 1, for 24.
                endOfDoc = 0;

                // An empty project name is replaced by the localised "Untitled" before it is
                // written and measured.
                mCurrentProjectName = (mCurrentProjectName == string.Empty) ? mI18N["Untitled"] : mCurrentProjectName;
                AddWordText(mCurrentProjectName, WordTextStyle.WTSTitle, -1, tempDir, 
                    exportingHeadings, exportingContentsTable, exportingBibliography, "");
                endOfDoc += mCurrentProjectName.Length + 1;
                
                if (exportingContentsTable)
                {
                    if (exportingHeadings)
                    {
                        AddWordText(mI18N["Table of Contents"], WordTextStyle.WTSHeading2, -1, tempDir,
                            exportingHeadings, exportingContentsTable, exportingBibliography, "");
                        endOfDoc += mI18N["Table of Contents"].Length + 1;
                    }
                }

                // Reset so this document's source tags begin at Cap1 and cannot collide with an
                // earlier export's numbering.
                mCitationIndex = 0;

                try
                {
                    // Only controls whose runtime type name is exactly "CaptureItem" are exported,
                    // in collection order. An exception stops the loop but not the bibliography
                    // and contents steps that follow.
                    foreach (System.Windows.Forms.Control c in controls)
                        if (c.GetType().Name.Equals("CaptureItem"))
                            InsertItemInWord((CaptureItem)c, tempDir, exportingHeadings, exportingContentsTable, exportingBibliography);
                }
                catch (Exception)
                {
                }

                // The bibliography goes on a new page at the end: the selection jumps to the end
                // of the story and a page break is inserted. A heading and a bibliography field
                // then follow, listing the sources AddCitation added.
                if (exportingBibliography && mCapture.GetWordVersion() >= 12.0)
                {
                    Object UnitStory = WdUnits.wdStory;
                    Object MoveType = WdMovementType.wdMove;
                    app.Selection.EndKey(ref UnitStory, ref MoveType);

                    Object objPageBreak = WdBreakType.wdPageBreak;
                    app.Selection.InsertBreak(ref objPageBreak);

                    AddWordText(mI18N["Bibliography"] + "\n", WordTextStyle.WTSHeading2, -1, tempDir,
                        exportingHeadings, exportingContentsTable, exportingBibliography, "");

                    Object type = WdFieldType.wdFieldBibliography;
                    Object text = System.Reflection.Missing.Value;
                    Object preserveFormat = System.Reflection.Missing.Value;

                    app.Selection.Fields.Add(app.Selection.Range, ref type, ref text, ref preserveFormat);
                }
                else
                {
                    mExportBibliography = false;
                }
                
                // Table of Contents is left till last because it seems to have to be added after
                // all the other stuff (like citations and fields).
                if (exportingContentsTable)
                {
                    if (exportingHeadings)
                    {
                        // A zero-length range at the counted offset places the table right after
                        // the title and contents heading lines; every other Add argument takes
                        // Word's default.
                        System.Object Start = endOfDoc;
                        System.Object End = endOfDoc;
                        Microsoft.Office.Interop.Word.Range tocLocation = 
                            currentWordDoc.Range(ref Start, ref End);

                        System.Object DocumentType = System.Reflection.Missing.Value;
                        System.Object TabLeader = System.Reflection.Missing.Value;
                        System.Object RightAlignPageNumbers = System.Reflection.Missing.Value;
                        System.Object UseHeadingStyles = System.Reflection.Missing.Value;
                        System.Object UpperHeadingLevel = System.Reflection.Missing.Value;
                        System.Object LowerHeadingLevel = System.Reflection.Missing.Value;
                        System.Object UseFields = System.Reflection.Missing.Value;
                        System.Object TableID = System.Reflection.Missing.Value;
                        System.Object Separator = System.Reflection.Missing.Value;
                        System.Object IncludePageNumbers = System.Reflection.Missing.Value;
                        System.Object AddedStyles = System.Reflection.Missing.Value;

                        currentWordDoc.TablesOfContents.Add(tocLocation, ref DocumentType, ref TabLeader, 
                            ref RightAlignPageNumbers, ref UseHeadingStyles, ref UpperHeadingLevel, 
                            ref LowerHeadingLevel, ref UseFields, ref TableID, ref Separator, 
                            ref IncludePageNumbers, ref AddedStyles);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Saves the current project as a Microsoft PowerPoint presentation.
        /// </summary>
        /// <param name="tempDir">Temporary directory.</param>
        public void SendProjectToPowerPoint(String tempDir, Boolean exportHeadings)
        {
            // Same running check as the Word export: with PowerPoint already running a new
            // presentation is added, otherwise the current one is used.
            mLoadedInitialDoc = !mCapture.HasPPointRunning();

            if (!mCapture.PowerPointIsInstalled())
            {
                MessageBox.Show(mI18N["Error. Cannot find program:"] + " " + mI18N["Microsoft PowerPoint"], 
                    "ElvoFen", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            // A null application stops the export silently, as in the Word path.
            Microsoft.Office.Interop.PowerPoint._Application app = mCapture.GetPPointApp();
            if (app == null)
                return;

            try
            {
                app.WindowState = Microsoft.Office.Interop.PowerPoint.PpWindowState.ppWindowMaximized;

                Microsoft.Office.Interop.PowerPoint.Presentation tempPres = app.ActivePresentation;

                if (!mLoadedInitialDoc)
                    app.Presentations.Add(MsoTriState.msoTrue);

                // The title slide uses style 0 with no colour and an item index of -1, so no audio
                // is looked up for it.
                AddPowerPointText(mCurrentProjectName, 0, -1, -1, tempDir);

                // Each item then adds its slide through InsertItemInPowerPoint, in control order;
                // an exception ends the whole loop.
                foreach (System.Windows.Forms.Control c in controls)
                    if (c.GetType().Name.Equals("CaptureItem"))
                        InsertItemInPowerPoint((CaptureItem)c, tempDir, exportHeadings);
            }
            catch
            {
            }
        }

        public void SendProjectToTalsatecIdeas(String projectName, Boolean exportHeadings)
        {
            
            // The hand-off folder lives under the user's temp path and is named from the project,
            // so the same project always reuses one folder; project "Trip" gives
            // ElvoFenTemp\CI_ElvoFen-Trip there.
            String destPath = Path.GetTempPath() + @"ElvoFenTemp\CI_" + 
                "ElvoFen-" + projectName;
            
            // An existing folder is emptied and removed so files from an earlier, longer item list
            // cannot remain. A failure here is ignored, and the export continues into the existing
            // folder.
            if (Directory.Exists(destPath))
            {
                DirectoryInfo tempDirInfo = new DirectoryInfo(destPath);

                try
                {
                    foreach (FileInfo f in tempDirInfo.GetFiles())
                    {
                        f.Delete();
                    }

                    Directory.Delete(destPath);
                }
                catch
                {
                }
            }


            try
            {
                Directory.CreateDirectory(destPath);

                if (mItemList.Count > 0) {
                    // config.ini records the item count under Items/Total and, under Tags, a 1 or
                    // 0 per index for whether that item is indented.
                    ini_File iniDefaultProps = new ini_File(destPath + @"\config.ini");
                    iniDefaultProps.IniWriteValue("Items", "Total", mItemList.Count.ToString());

                    for (int i = 0; i < mItemList.Count; i++) {
                        iniDefaultProps.IniWriteValue("Tags", i.ToString(), (mItemList[i].Indented) ? "1" : "0");

                        // Items are written as 0.rtf, 1.rtf and so on, and any "<index>.wav" in
                        // mTempDir is copied alongside, overwriting an older copy.
                        mItemList[i].GetTextArea().SaveFile(destPath + @"\" + i.ToString() + ".rtf");

                        if (File.Exists(mTempDir + i.ToString() + ".wav"))
                            File.Copy(mTempDir + i.ToString() + ".wav", destPath + @"\" + i.ToString() + ".wav", true);
                    }
                    // The companion program is started with the folder path as its argument, only
                    // when there was at least one item; a failure to start is swallowed by the
                    // catch. The path is quoted, so a project name with spaces stays one argument.
                    Process.Start(mTalsatecIdeasPath, "\"" + destPath + "\"");
                }
            }
            catch
            {
            }            
        }

        public String GetTalsatecIdeasPath()
        {
            try
            {
                // Reads the lookup settings from ElvoFen.ini in the application folder, each with
                // a built-in default, then resolves the executable through Windows Installer by
                // upgrade code. An empty result raises NotifyTalsatecIdeasMenu when a handler is
                // attached, and any exception returns the bare name "TalsatecIdeas" instead.
                ini_File iniDefaultProps 
                    = new ini_File(System.Windows.Forms.Application.StartupPath + @"\ElvoFen.ini");

                String result = String.Empty;
                String pathString = String.Empty;
                String productCode = String.Empty;
                String upgradeCode = string.Empty;
                String exeName = string.Empty;

                productCode = iniDefaultProps.IniReadValue("TalsatecIdeas", "ProductCode", "{74BEA966-153B-4462-9441-731363557062}");
                upgradeCode = iniDefaultProps.IniReadValue("TalsatecIdeas", "UpgradeCode", "{4F6892D4-7D31-40E2-8E44-668C65CC70CB}");
                exeName = iniDefaultProps.IniReadValue("TalsatecIdeas", "AppName", "TalsatecIdeas.exe");
                pathString = iniDefaultProps.IniReadValue("TalsatecIdeas", "Path",
                    Environment.GetEnvironmentVariable("ProgramFiles") +
                    @"\Talsatec Software\TalsatecIdeas\TalsatecIdeas.exe");

                result = getProductPath(upgradeCode, exeName, pathString);

                if (result == string.Empty && NotifyTalsatecIdeasMenu != null)
                    NotifyTalsatecIdeasMenu();

                return result;
            }
            catch
            {
                return "TalsatecIdeas";
            }
        }

        private string getProductPath(string upgradeCode, string exeName, string fullPath)
        {
            try
            {
                // A product code in braces is 38 characters, so a capacity of 39 leaves room for
                // the terminator.
                StringBuilder sbProductCode = new StringBuilder(39);
                List<string> installedProducts = new List<string>();

                int MAX_PATH = 512;
                StringBuilder valueBuf = new StringBuilder(MAX_PATH);
                string installLocation = string.Empty;

                int index = 0;
                // MsiEnumRelatedProducts returns 0 while a product exists at the given index, so
                // the loop collects every product registered under the upgrade code and stops at
                // the first nonzero return.
                while (MsiEnumRelatedProducts(upgradeCode, 0, index++, sbProductCode) == 0)
                {
                   installedProducts.Add(sbProductCode.ToString());
                }

                // Only the first product is examined, because every path through the loop body
                // returns.
                foreach (string product in installedProducts)
                {
                   if(MsiQueryProductState(product) == INSTALLSTATE.INSTALLSTATE_DEFAULT)
                   {
                      // The install folder is read only for a product in the default installed
                      // state; MAX_PATH is passed by reference because the call uses it as the
                      // buffer size and writes back a length.
                      MsiGetProductInfo(product, "InstallLocation", valueBuf, ref MAX_PATH);
                      installLocation = valueBuf.ToString();
                   }

                   if (installLocation != string.Empty)
                   {
                        // The executable name is appended directly, so this relies on
                        // InstallLocation ending with a separator, such as "C:\Apps\Tool\" plus
                        // "Tool.exe".
                        if (File.Exists(installLocation + exeName))
                            return installLocation + exeName;
                        else
                            return string.Empty;
                   }
                   else
                   {
                        return string.Empty;
                   }
                }

                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the last length characters: StringRight("abcdef", 2) is "ef" and a length of 0
        /// gives an empty string. A length above the string's length or below zero makes Substring
        /// throw, and an empty string is returned.
        /// </summary>
        public String StringRight(String value, Int32 length)
        {
            try
            {
                return value.Substring(value.Length - length);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Added for Version 2.0. Will zip up all files that were copied to the temporary
        /// directory into one compressed file that can be saved and passed to an external
        /// party.
        /// </summary>
        /// <param name="filesToZip">String array.</param>
        /// <param name="zipPath">Path of the archive to write.</param>
        public void ZipFiles(String[] filesToZip, String zipPath)
        {
            // Saves the archive under a space-free name and, when the name had spaces, copies it
            // back to the requested name and deletes the underscored file. For example, "My
            // notes.zip" is saved as "My_notes.zip" and then copied to "My notes.zip".
            Boolean filenameHasSpaces = false;
            String filename = Path.GetFileName(zipPath);
            String filenameWithUnderscores = filename.Replace(" ", "_");

            if (filename.Contains(" "))
            {
                // Replace works on the whole path string, so every occurrence of the file name
                // inside zipPath is changed, not just the last segment.
                zipPath = zipPath.Replace(filename, filenameWithUnderscores);
                filenameHasSpaces = true;
            }

            try
            {
                using (ZipFile zip = new ZipFile())
                {
                    foreach (String f in filesToZip)
                    {
                        // Missing files are skipped, and each file is placed at the archive root
                        // under its name alone, with its folder dropped.
                        if (File.Exists(f))
                            zip.AddFile(f, "");
                    }

                    zip.Save(zipPath);

                    if (File.Exists(zipPath))
                    {
                        if (filenameHasSpaces)
                        {
                            // The copy overwrites the spaced name's archive of an earlier save.
                            File.Copy(zipPath, zipPath.Replace(filenameWithUnderscores, filename), true);
                            File.Delete(zipPath);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Extracts all files from a zip file into the target directory.
        /// </summary>
        /// <param name="targetDir">Directory the files will be extracted to.</param>
        /// <param name="zipPath">Zip file to read.</param>
        public void ExtractFiles(String targetDir, String zipPath)
        {
            // ZipFile.Read throws for a missing or unreadable archive, and nothing here catches
            // it, so the caller receives the exception.
            using (ZipFile zip = ZipFile.Read(zipPath))
            {
                // baseDir is the absolute target, defaulting to the current directory, with a
                // trailing separator added so the prefix test cannot match a sibling such as
                // C:\outside against C:\out.
                String baseDir = Path.GetFullPath(String.IsNullOrEmpty(targetDir)
                    ? Directory.GetCurrentDirectory() : targetDir);
                if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    baseDir += Path.DirectorySeparatorChar;

                foreach (ZipEntry entry in zip)
                {
                    // Each entry name is resolved against baseDir; an entry such as "..\x.txt"
                    // resolves outside it and is skipped, and the comparison ignores case as
                    // Windows paths do.
                    String entryPath = Path.GetFullPath(Path.Combine(baseDir, entry.FileName));
                    if (!entryPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                        continue;

                    entry.Extract(targetDir);
                }
            }
        }

        /// <summary>
        /// Repeats the lookup in getProductPath step for step: it collects the products under the
        /// upgrade code, reads the first one's install folder and returns it joined with exeName,
        /// or an empty string.
        /// </summary>
        private String GetProductPath(String upgradeCode, String exeName, String fullPath)
        {
            try {
                StringBuilder sbProductCode = new StringBuilder(39);
                List<string> installedProducts = new List<string>();

                int MAX_PATH = 512;
                StringBuilder valueBuf = new StringBuilder(MAX_PATH);
                string installLocation = string.Empty;

                int index = 0;
                while (MsiEnumRelatedProducts(upgradeCode, 0, index++, sbProductCode) == 0) {
                    installedProducts.Add(sbProductCode.ToString());
                }

                foreach (string product in installedProducts) {
                    if (MsiQueryProductState(product) == INSTALLSTATE.INSTALLSTATE_DEFAULT) {
                        MsiGetProductInfo(product, "InstallLocation", valueBuf, ref MAX_PATH);
                        installLocation = valueBuf.ToString();
                    }

                    if (installLocation != string.Empty) {
                        if (File.Exists(installLocation + exeName))
                            return installLocation + exeName;
                        else
                            return string.Empty;
                    } else {
                        return string.Empty;
                    }
                }

                return string.Empty;
            } catch {
                return string.Empty;
            }
        }

        public void Dispose()
        {
            // Clearing the collection removes every control from the form that owns it; any
            // exception is ignored.
            try {
                controls.Clear();
            } catch { }
        }
    }
}

/*
 * Copies the user's selection from another window by bringing that window to the front, sending a
 * synthetic Ctrl+C and reading the clipboard. It labels the result with a source name cut from the
 * window title and an address found through MSHTML, UI Automation or Word interop. It also
 * attaches to running Word and PowerPoint instances through the running object table and can start
 * either one when none is running. The application, document, presentation and version it finds
 * are cached in fields that later calls reuse. CaptureHighlightedText walks Word's highlighted
 * ranges and returns one item per highlight colour, each headed by an RTF colour table. Captures
 * return C_CaptureItemData objects or null and swallow failures rather than throwing, and Dispose
 * releases the cached COM objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Office = Microsoft.Office.Core;
using Word = Microsoft.Office.Interop.Word;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using mshtml;
using System.Windows.Automation;
using Talsatec.Internationalisation;
using Process = System.Diagnostics.Process;  

namespace ElvoFen
{
    /// <summary>
    /// All methods are for capturing highlights from various different screens. 
    /// </summary>
    public class C_Capture : IDisposable
    {
        /*********
         * Needed for setting window to active through process name
         * ***********/

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hwnd);

        /*******************************
         * Needed for getting Window title and file name if ProtectedView used in WORD
         ******************************/
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int GetWindowText(IntPtr hWnd, System.Text.StringBuilder Text, int Count);

        /*******************************
         * Needed for sending key combos like CTRL-C to windows
         ******************************/
        private const int KEYEVENTF_EXTENDEDKEY = 0x1;
        /// <summary>
        /// Passed as the flags argument of keybd_event to release a key; a flags value of 0, as the
        /// first two calls in CaptureSelectedText use, presses it instead.
        /// </summary>
        private const int KEYEVENTF_KEYUP = 0x2;

        /*******************************
         * Process names used to find browser and reader windows
         ******************************/
        private const string ADOBE_PROCESS = "AcroRd32";
        /// <summary>
        /// Both names are matched by Process.GetProcessesByName, which compares against the
        /// executable name without its extension; the reader name feeds GetAdobeDocumentName and
        /// the browser name feeds the automation lookup in GetURLFromWeb.
        /// </summary>
        private const string FIREFOX_PROCESS = "firefox";

        /// <summary>
        /// Synthesises one key transition at system input level, so the keystroke goes to whichever
        /// window has focus at that moment; this is why CaptureSelectedText calls
        /// SetForegroundWindow first.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern void keybd_event(byte vk, byte scan, int flags, int extrainfo);


        /*******************************
        *  Flags to get the root window handle from a child window handle.
         *******************************/        
        
        public enum GetAncestor_Flags
        {
            // Retrieves the parent window. This does not include the owner,
            // as it does with the GetParent function.
            Parent = 1,
            // Retrieves the root window by walking the chain of parent windows.
            Root = 2,
            // Retrieves the owned root window by walking the chain of parent
            // windows and owner windows alternately.
            RootOwner = 3
        }

        /// <summary>
        /// Values mirror the Win32 SendMessageTimeout flags and can be combined; only
        /// SMTO_ABORTIFHUNG is used here, so a target whose thread appears hung returns without
        /// waiting out the timeout.
        /// </summary>
        [Flags]
        public enum SendMessageTimeoutFlags : uint
        {
            SMTO_NORMAL = 0x0,
            SMTO_BLOCK = 0x1,
            SMTO_ABORTIFHUNG = 0x2,
            SMTO_NOTIMEOUTIFNOTHUNG = 0x8
        }

        /*******************************
        * Importing methods to get IE address
        ******************************/
        [DllImport("user32.dll")]
        public static extern UInt32 RegisterWindowMessage(string lpstring);

        /// <summary>
        /// Sends a message and waits at most uTimeout milliseconds for the reply; the reply lands
        /// in lpdwResult, which GetWebAddress hands straight to ObjectFromLresult.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr SendMessageTimeout(IntPtr hWnd, UInt32 Msg, UIntPtr wParam, IntPtr lParam, SendMessageTimeoutFlags fuFlags, UInt32 uTimeout, out UIntPtr lpdwResult);

        /// <summary>
        /// With PreserveSig false a failing HRESULT is raised as an exception instead of being
        /// returned, so the catch block in GetWebAddress handles every failure of the document
        /// lookup.
        /// </summary>
        [DllImport("oleacc.dll", PreserveSig = false)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public static extern object ObjectFromLresult(UIntPtr lResult, [MarshalAs(UnmanagedType.LPStruct)]
            Guid refiid, IntPtr wParam);

        /*******************************
        * Importing methods to gain root handle
        ******************************/
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr GetAncestor(IntPtr hWnd, GetAncestor_Flags gaFlags);


        /*******************************
         * Documents we can actually connect to
         ******************************/
        private int mCurrentListIndex = 0;

        /*******************************
         * Attributes
         * ****************************/
        private string wordSourcePrefix = "Word: ";

        /// <summary>
        /// Backs the Text property and holds the text of the last successful CaptureSelectedText;
        /// Dispose sets it to null, after which Text returns null rather than an empty string.
        /// </summary>
        private string mCapturedText = string.Empty;
        private string mlastGot = string.Empty;
        /// <summary>
        /// Highlight colours met in the last CaptureHighlightedText run, each listed once in
        /// first-seen order; that order decides the order of the items added after the search loop.
        /// Cleared at the start of every run and in Dispose.
        /// </summary>
        private List<Word.WdColorIndex> lstHighlightColours = new List<Word.WdColorIndex>();

        /*******************************
       * Source - Word, Internet Explorer, Adobe Reader, Power Point etc
       * 0 = Web pages
       * 1 = Document file types such as Word, PDF etc
       * 2 = Desktop items such as Paint, Progman, Power Point, Access, Excel etc
       * ****************************/
        private int mCurrentSourceType = 0;

        /*******************************
         * Word application and document handling
         * **************/
        private Word.Application mWordApp = null;
        /// <summary>
        /// Active document at the last CaptureHighlightedText or GetWordDoc call; it is a COM
        /// reference that Dispose releases.
        /// </summary>
        private Word.Document mWordDoc = null;
        /// <summary>
        /// Set by every successful AssignPPointObj, so GetPPointApp, HasPPointRunning and
        /// PowerPointIsInstalled all refresh it; GetPPointPres reads it directly and attaches only
        /// when it is still null.
        /// </summary>
        private PowerPoint.Application mPPointApp = null;
        /// <summary>
        /// Cached by GetPPointPres, which adds a new presentation when PowerPoint has none active.
        /// </summary>
        private PowerPoint.Presentation mPPointPres = null;
        /// <summary>
        /// Parsed from Word's Version string with the invariant culture, for example "16.0" gives
        /// 16.0; it stays 0 until Word has been attached once, and Dispose resets it to 0.
        /// </summary>
        private float mWordVersion = 0;
        /// <summary>
        /// Same rule as mWordVersion, filled by AssignPPointObj from PowerPoint's Version string.
        /// </summary>
        private float mPPointVersion = 0;

        //internationalisation variables
        private I18N mI18N;

        private bool wordWasNewInstance = false; //keeps track of whether word was opened by ElvoFen
        private bool ppWasNewInstance = false;//keeps track of Powerpoint was opened by ElvoFen

        /// <summary>
        /// Constructor that takes in the internationalisation object.
        /// </summary>
        public C_Capture(I18N inI18N)
        {
            this.mI18N = inI18N;
        }

        /// <summary>
        /// Get the text property
        /// </summary>
        public string Text
        {
            get { return mCapturedText; }
        }

        /// <summary>
        /// Get the current source type property
        /// </summary>
        public int CurrentSourceType
        {
            get
            {
                // Reflects the last DetermineSource call: 0 for a recognised browser title, 1 for
                // a word-processor or reader title, 2 for anything else.
                return mCurrentSourceType;
            }
        }

        /// <summary>
        /// Capture the text currently selected by the user.
        /// </summary>
        ///<param name="hWnd">IntPtr The window handle that the user is copying to</param>
        /// <returns>C_CaptureItemData object containing the captured text</returns>
        public C_CaptureItemData CaptureSelectedText(IntPtr hWnd)
        {
            string source = string.Empty;
            string text = string.Empty;
            string url = string.Empty;
            // The timestamp is taken before the copy, so it records when the capture began.
            DateTime captureTime = DateTime.Now;
            C_CaptureItemData retVal = null;

            try
            {
                // The target must hold keyboard focus before the synthetic keystrokes, because
                // keybd_event delivers input to the foreground window; the pause gives the window
                // time to activate.
                SetForegroundWindow(hWnd);
                System.Threading.Thread.Sleep(100);

                // Ctrl down, C down, message pump, C up, Ctrl up: this order reproduces a real
                // Ctrl+C chord, and the short sleeps with DoEvents give the target time to place
                // its selection on the clipboard before it is read.
                keybd_event((byte)System.Windows.Forms.Keys.ControlKey, 0, 0, 0);
                keybd_event((byte)System.Windows.Forms.Keys.C, 0, 0, 0);
                System.Threading.Thread.Sleep(50);
                Application.DoEvents();
                keybd_event((byte)System.Windows.Forms.Keys.C, 0, KEYEVENTF_KEYUP, 0);
                keybd_event((byte)System.Windows.Forms.Keys.ControlKey, 0, KEYEVENTF_KEYUP, 0);
                System.Threading.Thread.Sleep(50);
                Application.DoEvents();

                // Formats are tried richest first, so an application that puts RTF on the
                // clipboard keeps its formatting; Unicode and then ANSI plain text are fallbacks.
                // Windows Forms clipboard calls require an STA thread.
                if (System.Windows.Forms.Clipboard.ContainsText(System.Windows.Forms.TextDataFormat.Rtf))
                {
                    text = System.Windows.Forms.Clipboard.GetText(System.Windows.Forms.TextDataFormat.Rtf);
                }
                else if (System.Windows.Forms.Clipboard.ContainsText(System.Windows.Forms.TextDataFormat.UnicodeText))
                {
                    text = System.Windows.Forms.Clipboard.GetText(System.Windows.Forms.TextDataFormat.UnicodeText);
                }
                else if (System.Windows.Forms.Clipboard.ContainsText(System.Windows.Forms.TextDataFormat.Text))
                {
                    text = System.Windows.Forms.Clipboard.GetText(System.Windows.Forms.TextDataFormat.Text);
                }

                // Empty text and a single space both end in null, which tells the caller nothing
                // was captured.
                if (text.Length > 0 && !text.Equals(" ")) //Clipboard.GetText can return space when nothing selected on some programs
                {
                    // DetermineSource has to run before the item is built because it also sets
                    // mCurrentSourceType, which is copied onto the result below.
                    source = DetermineSource(hWnd);
                    // Address lookup failures are swallowed so the text is still returned; url
                    // then stays empty, while a window type with no address lookup gives null.
                    try
                    {
                        url = GetWebAddress(hWnd);

                    }
                    catch (Exception)
                    {
                        
                    }
                    // Backslashes are doubled, so a path such as a\b.docx becomes a\\b.docx; web
                    // addresses without backslashes pass through unchanged.
                    if(url != null)
                    {
                        url = url.Replace("\\", "\\\\");
                    }
                    // The source label, the raw clipboard text (which may be RTF), the start time
                    // and the address are packed into one item.
                    retVal = new C_CaptureItemData(source, text, captureTime, url, Word.WdColorIndex.wdAuto, "");
                    retVal.SourceType = CurrentSourceType;
                    mCapturedText = text;
                    return retVal;
                }
                else
                {
                    return null;
                }

            }
            catch (Exception e)
            {
                // Any failure, including a clipboard access error, is written to the console and
                // reported to the caller as null, the same result as an empty selection.
                System.Console.WriteLine(e.Message + " : " + e.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Capture all the highlights currently in the word document (or its selection), grouped by highlight colour
        /// </summary>
        /// <returns>A list of C_CaptureItemData objects containing the highlighted text </returns>
        public List<C_CaptureItemData> CaptureHighlightedText()
        {
            // True when the user had a non-empty selection; only then is each colour run turned
            // into its own item while scanning.
            bool selected = false;
            List<C_CaptureItemData> retVal = new List<C_CaptureItemData>();
            // Starts as the prefix held in wordSourcePrefix and gets the document name appended, for
            // example "Word: " followed by "Notes.docx".
            string source = wordSourcePrefix;
            DateTime captureTime = DateTime.Now;
            string url = string.Empty;
            // wdByAuthor serves as a marker for no previous match: the flush test below skips it,
            // so the first highlight found never triggers a flush.
            Word.WdColorIndex lastColor = Word.WdColorIndex.wdByAuthor;

            // One accumulator per supported highlight colour; each holds that colour's matched
            // texts joined by RTF paragraph marks.
            string strblack = string.Empty;
            string strblue = string.Empty;
            string strturquoise = string.Empty;
            string strbrightGreen = string.Empty;
            string strpink = string.Empty;
            string strred = string.Empty;
            string stryellow = string.Empty;
            string strdarkBlue = string.Empty;
            string strTeal = string.Empty;
            string strgreen = string.Empty;
            string strviolet = string.Empty;
            string strdarkRed = string.Empty;
            string strdarkYellow = string.Empty;
            string strgray50 = string.Empty;
            string strgray25 = string.Empty;

            try
            {
                // Attaches to a running Word instance; if none is found the method returns null
                // without starting Word.
                if (AssignWordObj())
                {
                    mWordDoc = mWordApp.ActiveDocument;
                    source += mWordDoc.Name;
                    // The active document's FullName becomes the address of every item this run
                    // produces.
                    url = mWordDoc.ActiveWindow.Document.FullName; 
                    bool saved = mWordDoc.ActiveWindow.Document.Saved;
                    if (url != null)
                    {
                        // Same backslash doubling as in CaptureSelectedText.
                        url = url.Replace("\\", "\\\\");
                    }

                    // Two range objects are fetched with the same bounds so that rgSelection keeps
                    // the original end while Find moves rgHighlight from match to match.
                    Word.Range rgSelection;
                    Word.Range rgHighlight;
                    // An empty selection, where Start equals End at a bare insertion point, means
                    // the whole document body is scanned.
                    if (mWordApp.Selection.Start == mWordApp.Selection.End)
                    {
                        //selection is empty
                        rgSelection = mWordDoc.Range(); //get all text in doc
                        rgHighlight = mWordDoc.Range(); //get all text in doc

                        selected = false;

                    }
                    else
                    {
                        //there is a selection so only get the text in the selection
                        rgSelection = mWordApp.Selection.Range;
                        rgHighlight = mWordApp.Selection.Range;

                        selected = true;
                    }
                    // Setting Find.Highlight to 1 (true) with no search text makes Execute match
                    // only highlighted text; each successful Execute redefines rgHighlight to
                    // cover the matched run.
                    rgHighlight.Find.Highlight = 1;
                    rgHighlight.Find.Forward = true;

                    // Cleared for each run so that colours from an earlier capture produce no
                    // items now.
                    lstHighlightColours.Clear();

                    // Each Execute searches forward from rgHighlight's current start and returns
                    // false once no further highlight is found.
                    while (rgHighlight.Find.Execute())
                    {
                        // A match ending past the original end means the search has left the
                        // captured area, so scanning stops there; a match that straddles the end
                        // is dropped as well.
                        if (rgHighlight.End > rgSelection.End)
                        {
                            break;
                        }
                        else
                        {
                            //check if this highlight colour is different from last one
                            if ((selected) && (lastColor != rgHighlight.HighlightColorIndex) &&
                                (lastColor != Word.WdColorIndex.wdByAuthor))
                            {
                                // In selection mode a change of colour closes the previous
                                // colour's run: its accumulated text becomes an item and its
                                // accumulator is emptied. Each item is headed by an RTF colour
                                // table holding only that colour and a highlight group using entry
                                // 1, followed by the source label. Example: yellow, yellow, green
                                // gives no flush for the first yellow (marker), none for the
                                // second (same colour), and one yellow item when green arrives.
                                switch (lastColor)
                                {
                                    //add the last colours text in to list and save again
                                    case Word.WdColorIndex.wdAuto:
                                        break;
                                    case Word.WdColorIndex.wdBlack:

                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.BLACK_RTF + @"{\highlight1" + "    } " + source, strblack, captureTime, url, Word.WdColorIndex.wdAuto, 
                                            ""));
                                        strblack = string.Empty;
                                        break;
                                    case Word.WdColorIndex.wdBlue:
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.BLUE_RTF + @"{\highlight1" + "    } " +  source, strblue, captureTime, url, Word.WdColorIndex.wdAuto,
                                            ""));
                                        strblue = string.Empty;
                                        break;
                                    case Word.WdColorIndex.wdTurquoise:
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.TURQUOISE_RTF + @"{\highlight1" + "    } " + source, strturquoise, captureTime, url, Word.WdColorIndex.wdAuto,
                                            ""));
                                        strturquoise = string.Empty;
                                        break;
                                    case Word.WdColorIndex.wdBrightGreen:
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.BRIGHT_GREEN_RTF + @"{\highlight1" + "    } " + source, strbrightGreen, captureTime, url, Word.WdColorIndex.wdAuto,
                                            ""));
                                        strbrightGreen = string.Empty;
                                        break;
                                    case Word.WdColorIndex.wdPink:
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.PINK_RTF + @"{\highlight1" + "    } " + source, strpink, captureTime, url, Word.WdColorIndex.wdAuto,
                                            ""));
                                        strpink = string.Empty;
                                        break;
                                    case Word.WdColorIndex.wdRed:
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.RED_RTF + @"{\highlight1" + "    } " + source, strred, captureTime, url, Word.WdColorIndex.wdAuto,
                                            ""));
                                        strred = string.Empty;
                                        break;
                                    case Word.WdColorIndex.wdYellow:
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.YELLOW_RTF + @"{\highlight1" + "    } " + source, stryellow, captureTime, url, Word.WdColorIndex.wdAuto,
                                            ""));
                                        stryellow = string.Empty;

                                        break;
                                    case Word.WdColorIndex.wdDarkBlue:
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.DARK_BLUE_RTF + @"{\highlight1" + "    } " + source, strdarkBlue, captureTime, url, Word.WdColorIndex.wdAuto,
                                            ""));
                                        strdarkBlue = string.Empty;
                                        break;
                                    case Word.WdColorIndex.wdTeal:
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.TEAL_RTF + @"{\highlight1" + "    } " + source, strTeal, captureTime, url, Word.WdColorIndex.wdAuto,
                                            ""));
                                        strTeal = string.Empty;
                                        break;

                                    case Word.WdColorIndex.wdGreen:
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.GREEN_RTF + @"{\highlight1" + "    } " + source, strgreen, captureTime, url, Word.WdColorIndex.wdAuto,
                                            ""));
                                        strgreen = string.Empty;
                                        break;
                                    case Word.WdColorIndex.wdViolet:
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.VIOLET_RTF + @"{\highlight1" + "    } " + source, strviolet, captureTime, url, Word.WdColorIndex.wdAuto,
                                            ""));
                                        strviolet = string.Empty;
                                        break;
                                    case Word.WdColorIndex.wdDarkRed:
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.DARK_RED_RTF + @"{\highlight1" + "    } " + source, strdarkRed, captureTime, url, Word.WdColorIndex.wdAuto,
                                            ""));
                                        strdarkRed = string.Empty;
                                        break;
                                    case Word.WdColorIndex.wdDarkYellow:
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.DARK_YELLOW_RTF + @"{\highlight1" + "    } " + source, strdarkYellow, captureTime, url, Word.WdColorIndex.wdAuto,
                                            ""));
                                        strdarkYellow = string.Empty;
                                        break;
                                    case Word.WdColorIndex.wdGray50:
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.GREY_50_RTF + @"{\highlight1" + "    } " + source, strgray50, captureTime, url, Word.WdColorIndex.wdAuto,
                                            ""));
                                        strgray50 = string.Empty;
                                        break;
                                    case Word.WdColorIndex.wdGray25:
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.GREY_25_RTF + @"{\highlight1" + "    } " + source, strgray25, captureTime, url, Word.WdColorIndex.wdAuto,
                                            ""));
                                        strgray25 = string.Empty;
                                        break;
                                    default:
                                        break;

                                }
                            }
                            //add this new one to our list
                            if (!lstHighlightColours.Contains(rgHighlight.HighlightColorIndex))
                            {
                                lstHighlightColours.Add(rgHighlight.HighlightColorIndex);
                            }
                            // Appends the match and two RTF paragraph marks, so consecutive
                            // highlights of one colour appear as separate paragraphs; colours
                            // outside these fifteen cases are ignored.
                            switch (rgHighlight.HighlightColorIndex)
                            {

                                case Word.WdColorIndex.wdBlack:
                                    strblack = strblack + rgHighlight.Text + @" \par\par ";
                                    break;
                                case Word.WdColorIndex.wdBlue:
                                    strblue = strblue + rgHighlight.Text + @" \par\par ";
                                    break;
                                case Word.WdColorIndex.wdTurquoise:
                                    strturquoise = strturquoise + rgHighlight.Text + @" \par\par ";
                                    break;
                                case Word.WdColorIndex.wdBrightGreen:
                                    strbrightGreen = strbrightGreen + rgHighlight.Text + @" \par\par ";
                                    break;
                                case Word.WdColorIndex.wdPink:
                                    strpink = strpink + rgHighlight.Text + @" \par\par ";
                                    break;
                                case Word.WdColorIndex.wdRed:
                                    strred = strred + rgHighlight.Text + @" \par\par ";
                                    break;
                                case Word.WdColorIndex.wdYellow:
                                    stryellow = stryellow + rgHighlight.Text + @" \par\par ";
                                    break;
                                case Word.WdColorIndex.wdDarkBlue:
                                    strdarkBlue = strdarkBlue + rgHighlight.Text + @" \par\par ";
                                    break;
                                case Word.WdColorIndex.wdTeal:
                                    strTeal = strTeal + rgHighlight.Text + @" \par\par ";
                                    break;
                                case Word.WdColorIndex.wdGreen:
                                    strgreen = strgreen + rgHighlight.Text + @" \par\par ";
                                    break;
                                case Word.WdColorIndex.wdViolet:
                                    strviolet = strviolet + rgHighlight.Text + @" \par\par ";
                                    break;
                                case Word.WdColorIndex.wdDarkRed:
                                    strdarkRed = strdarkRed + rgHighlight.Text + @" \par\par ";
                                    break;
                                case Word.WdColorIndex.wdDarkYellow:
                                    strdarkYellow = strdarkYellow + rgHighlight.Text + @" \par\par ";
                                    break;
                                case Word.WdColorIndex.wdGray50:
                                    strgray50 = strgray50 + rgHighlight.Text + @" \par\par ";
                                    break;
                                case Word.WdColorIndex.wdGray25:
                                    strgray25 = strgray25 + rgHighlight.Text + @" \par\par ";
                                    break;
                                default:
                                    break;
                            }
                            // Updated after every match so the next iteration can detect a change
                            // of colour.
                            lastColor = rgHighlight.HighlightColorIndex; //save last colour for next iteration
                            // Collapsing the range to its end makes the next Execute start after
                            // this match instead of finding it again.
                            rgHighlight.Start = rgHighlight.End;
                        }
                    }//end loop

                    // All accumulators being empty means nothing highlighted was found in range;
                    // the system beep is then the only feedback, and an empty list is returned.
                    if ((strblack.Length + strblue.Length + strturquoise.Length + strbrightGreen.Length +
                        strpink.Length + strred.Length + stryellow.Length + strdarkBlue.Length + strTeal.Length +
                        strgreen.Length + strviolet.Length + strdarkRed.Length + strdarkYellow.Length + strgray50.Length +
                        strgray25.Length) == 0)
                    {
                        //no text
                        System.Media.SystemSounds.Beep.Play();
                    }
                    else
                    {
                        //at least some text
                        for (int i = 0; i < lstHighlightColours.Count(); i++)
                        {
                            // Emits whatever each colour still holds, in first-seen order. With no
                            // selection no flushes happened, so this gives exactly one item per
                            // colour; with a selection it adds the last run of each colour, and
                            // colours already flushed and emptied are skipped by the length
                            // checks. Continuing the example, yellow is empty and skipped while
                            // green becomes the second item.
                            switch (lstHighlightColours[i])
                            {
                                //add the remaining text of each colour to the list
                                case Word.WdColorIndex.wdAuto:
                                    break;

                                case Word.WdColorIndex.wdBlack:
                                    if (strblack.Length > 0)
                                    {
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.BLACK_RTF + @"{\highlight1" + "    } " + source, strblack, captureTime, url, Word.WdColorIndex.wdAuto, ""));
                                    }
                                    break;
                                case Word.WdColorIndex.wdBlue:
                                    if (strblue.Length > 0)
                                    {
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.BLUE_RTF + @"{\highlight1" + "    } " + source, strblue, captureTime, url, Word.WdColorIndex.wdAuto, ""));
                                    }
                                    break;
                                case Word.WdColorIndex.wdTurquoise:
                                    if (strturquoise.Length > 0)
                                    {
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.TURQUOISE_RTF + @"{\highlight1" + "    } " + source, strturquoise, captureTime, url, Word.WdColorIndex.wdAuto, ""));
                                    }
                                    break;
                                case Word.WdColorIndex.wdBrightGreen:
                                    if (strbrightGreen.Length > 0)
                                    {
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.BRIGHT_GREEN_RTF + @"{\highlight1" + "    } " + source, strbrightGreen, captureTime, url, Word.WdColorIndex.wdAuto, ""));
                                    }
                                    break;
                                case Word.WdColorIndex.wdPink:
                                    if (strpink.Length > 0)
                                    {
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.PINK_RTF + @"{\highlight1" + "    } " + source, strpink, captureTime, url, Word.WdColorIndex.wdAuto, ""));
                                    }
                                    break;
                                case Word.WdColorIndex.wdRed:
                                    if (strred.Length > 0)
                                    {
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.RED_RTF + @"{\highlight1" + "    } " + source, strred, captureTime, url, Word.WdColorIndex.wdAuto, ""));
                                    }
                                    break;
                                case Word.WdColorIndex.wdYellow:
                                    if (stryellow.Length > 0)
                                    {
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.YELLOW_RTF + @"{\highlight1" + "    } " + source, stryellow, captureTime, url, Word.WdColorIndex.wdAuto, ""));
                                    }
                                    break;
                                case Word.WdColorIndex.wdDarkBlue:
                                    if (strdarkBlue.Length > 0)
                                    {
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.DARK_BLUE_RTF + @"{\highlight1" + "    } " + source, strdarkBlue, captureTime, url, Word.WdColorIndex.wdAuto, ""));
                                    }
                                    break;
                                case Word.WdColorIndex.wdTeal:
                                    if (strTeal.Length > 0)
                                    {
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.TEAL_RTF + @"{\highlight1" + "    } " + source, strTeal, captureTime, url, Word.WdColorIndex.wdAuto, ""));
                                    }
                                    break;
                                case Word.WdColorIndex.wdGreen:
                                    if (strgreen.Length > 0)
                                    {
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.GREEN_RTF + @"{\highlight1" + "    } " + source, strgreen, captureTime, url, Word.WdColorIndex.wdAuto, ""));
                                    }
                                    break;
                                case Word.WdColorIndex.wdViolet:
                                    if (strviolet.Length > 0)
                                    {
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.VIOLET_RTF + @"{\highlight1" + "    } " + source, strviolet, captureTime, url, Word.WdColorIndex.wdAuto, ""));
                                    }
                                    break;
                                case Word.WdColorIndex.wdDarkRed:

                                    if (strdarkRed.Length > 0)
                                    {
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.DARK_RED_RTF + @"{\highlight1" + "    } " + source, strdarkRed, captureTime, url, Word.WdColorIndex.wdAuto, ""));
                                    }
                                    break;
                                case Word.WdColorIndex.wdDarkYellow:
                                    if (strdarkYellow.Length > 0)
                                    {
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.DARK_YELLOW_RTF + @"{\highlight1" + "    } " + source, strdarkYellow, captureTime, url, Word.WdColorIndex.wdAuto, ""));
                                    }
                                    break;
                                case Word.WdColorIndex.wdGray50:
                                    if (strgray50.Length > 0)
                                    {
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.GREY_50_RTF + @"{\highlight1" + "    } " + source, strgray50, captureTime, url, Word.WdColorIndex.wdAuto, ""));
                                    }
                                    break;
                                case Word.WdColorIndex.wdGray25:
                                    if (strgray25.Length > 0)
                                    {
                                        retVal.Add(new C_CaptureItemData(C_CaptureUtils.GREY_25_RTF + @"{\highlight1" + "    } " + source, strgray25, captureTime, url, Word.WdColorIndex.wdAuto, ""));
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    // The two Find ranges are released explicitly so their COM references are not
                    // held until garbage collection; errors from the release are ignored.
                    try
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(rgHighlight);
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(rgSelection);

                    }
                    catch
                    { }
                    // A list, even an empty one, means Word was reached; null means it was not, or
                    // that an error occurred.
                    return retVal;
                }//end AssignWordObj()

            }
            catch
            {
                return null;
            }
            // Reached only when no running Word instance could be attached.
            return null;
        }

        /// <summary>
        /// Converts the line breaks of highlighted text to RTF paragraph marks
        /// </summary>
        /// <param name="text">Highlighted text</param>
        /// <param name="rtfColourText">1 of highlight colour text in RTF</param>
        /// <param name="wordDocName">WordDoc file name</param>
        protected void AddHighlightedItem(string text, string rtfColourText, string wordDocName)
        {
            try
            {
                text = text.TrimEnd('\n');
                text = text.Replace("\n", @"\par ");
            }
            catch
            { }
        }

        /// <summary>
        /// Checks to see if Word is running or can be started, used to determine if we can do word things
        /// or not.
        /// </summary>
        /// <returns>true if we can do word things, false otherwise</returns>
        public bool WordIsInstalled()
        {
            try
            {
                //check if word is running
                if (HasMWordRunning() == false)
                {
                    //Create a visible Word app with a new document
                    try
                    {
                        // Starts Word through its ProgID and adds a blank document, passing
                        // Missing for every optional argument, so the new instance is visible with
                        // a document open; any failure here, such as Word being absent, returns
                        // false.
                        Word.Application appWord = (Word.Application)Activator.CreateInstance(Type.GetTypeFromProgID("Word.Application"));
                        appWord.Visible = true;
                        object template = System.Reflection.Missing.Value;
                        object newTemplate = System.Reflection.Missing.Value;
                        object documentType = System.Reflection.Missing.Value;
                        object visible = System.Reflection.Missing.Value;
                        var doc = appWord.Documents.Add(ref template, ref newTemplate, ref documentType, ref visible);

                    }
                    catch (Exception)
                    {
                        return false;
                    }

                    // Success is confirmed only by attaching again through the running object
                    // table, which also stores the instance in mWordApp for later calls.
                    return HasMWordRunning();
                }
                else
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Check to see if PowerPoint is running or can be started, used to determine if we can do powerpoint things.
        /// </summary>
        /// <returns>true if we can do powerpoint things, false otherwise.</returns>
        public bool PowerPointIsInstalled()
        {
            try
            {
                //check if powerpoint is running
                if (HasPPointRunning() == false)
                {
                     //Create a visible PPoint app with a new presentation
                    try
                    {
                        // Same approach as for Word: create through the ProgID, make it visible
                        // and add a visible presentation; msoTrue is the Office tri-state value
                        // used where the API takes a boolean.
                        PowerPoint.Application ppApp = (PowerPoint.Application)Activator.CreateInstance(Type.GetTypeFromProgID("PowerPoint.Application"));
                        ppApp.Visible = Office.MsoTriState.msoTrue;
                        ppApp.Presentations.Add(Office.MsoTriState.msoTrue);
                        
                    }
                    catch (Exception)
                    {
                        return false;
                    }

                    // Attaching again confirms the start and stores the instance in mPPointApp.
                    return HasPPointRunning();
                }
                else
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the WordApp object address
        /// </summary>
        public Word.Application GetWordApp()
        {
            // Attaches again on every call; if attaching fails the previously cached reference,
            // possibly null, is returned unchanged.
            AssignWordObj();
            return mWordApp;
        }

        /// <summary>
        /// Returns the WordDoc object address
        /// </summary>
        public Word.Document GetWordDoc()
        {
            try
            {
                // Relies on mWordApp having been set by an earlier attach; a missing application
                // or no open document both give null here.
                mWordDoc = mWordApp.ActiveDocument;
                return mWordDoc;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Returns the WordDoc object Selection Range
        /// </summary>
        public Word.Selection GetSelection()
        {
            // No attach happens here, so an earlier call such as GetWordApp or HasMWordRunning
            // must already have set mWordApp.
            return mWordApp.Selection;
        }


        /// <summary>
        /// Returns the PPointApp object address
        /// </summary>
        public PowerPoint.Application GetPPointApp()
        {
            // Attaches again on every call; on failure the previously cached application, possibly
            // null, is returned.
            AssignPPointObj();
            return mPPointApp;
        }

        /// <summary>
        /// Returns the active presentation, adding a new one if there is none
        /// </summary>
        public PowerPoint.Presentation GetPPointPres()
        {
            // Unlike GetPPointApp, this attaches only when nothing is cached yet.
            if (mPPointApp == null)
            {
                AssignPPointObj();
            }
            try
            {
                // ActivePresentation throws when PowerPoint has nothing open; the catch then adds
                // a visible presentation, so the caller gets one whenever PowerPoint is reachable.
                mPPointPres = mPPointApp.ActivePresentation;
            }
            catch
            {
                mPPointPres = mPPointApp.Presentations.Add(Office.MsoTriState.msoTrue);
            }
            return mPPointPres;
        }

        /// <summary>
        /// Returns the PowerPoint version found when attaching
        /// </summary>
        public float GetPPointVersion()
        {
            return mPPointVersion;
        }

        /// <summary>
        /// Returns the Word version found when attaching
        /// </summary>
        public float GetWordVersion()
        {
            return mWordVersion;
        }

        /// <summary>
        /// Determines if there is a running word instance and assigns mWordApp if found
        /// </summary>
        /// <returns>true if word found running, otherwise, false.</returns>
        public bool HasMWordRunning()
        {
            // Attaching has the side effect of refreshing mWordApp and mWordVersion.
            if (AssignWordObj())
                return true;
            return false;
        }

        /// <summary>
        /// Determines if there is a running powerpoint instance and assigns mPPointApp if found
        /// </summary>
        /// <returns>true if powerpoint found running, otherwise, false.</returns>
        public bool HasPPointRunning()
        {
            // Attaching has the side effect of refreshing mPPointApp and mPPointVersion.
            if (AssignPPointObj())
                return true;
            return false;
        }

        /// <summary>
        /// Tries to assign a word object to mWordApp and checks the word version
        /// </summary>
        /// <returns>true if Active Object is found and assignment succeeds, otherwise returns false.</returns>
        protected bool AssignWordObj()
        {
            try
            {
                // GetActiveObject looks Word up in the running object table and throws when none
                // is registered, which lands in the catch and returns false.
                mWordApp = (Word.Application)Marshal.GetActiveObject("Word.Application");
                // Parsing with the invariant culture keeps a version string such as "16.0" reading
                // as 16.0 even where the user's culture uses a comma as the decimal separator.
                mWordVersion = float.Parse(mWordApp.Version, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Tries to assign a power point object to mPPointApp and checks the version.
        /// </summary>
        /// <returns>true if Active Object is found and assignment succeeds, otherwise returns false.</returns>
        protected bool AssignPPointObj()
        {
            try
            {
                // Same lookup and parse as AssignWordObj, applied to PowerPoint.
                mPPointApp = (PowerPoint.Application)Marshal.GetActiveObject("PowerPoint.Application");
                mPPointVersion = float.Parse(mPPointApp.Version, System.Globalization.CultureInfo.InvariantCulture);
                
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Turns a window title into a source label and sets mCurrentSourceType as a side effect: a
        /// recognised title suffix is stripped and gives 0 for browsers or 1 for document
        /// applications, while any other title is returned whole with type 2. Example: "Notes.docx
        /// - Word" returns "Notes.docx" with type 1.
        /// </summary>
        protected string DetermineSource(IntPtr hWnd)
        {
            try
            {
                // A null title from GetWindowTitle throws on Contains and is caught, returning an
                // empty label and leaving mCurrentSourceType as it was.
                string title = GetWindowTitle(hWnd);
                if (title.Contains(" - Windows Internet Explorer"))
                {
                    mCurrentSourceType = SourceTypes.Internet;
                    return title.Replace(" - Windows Internet Explorer", string.Empty);
                }
                else if (title.EndsWith(" - Microsoft Word") || title.EndsWith(" - Word"))
                {
                    mCurrentSourceType = SourceTypes.File;
                    // Replace removes every occurrence of a suffix, not only the trailing one, so
                    // a title containing it twice loses both.
                    return title.Replace(" - Microsoft Word", string.Empty).Replace(" - Word", string.Empty);
                }
                else if (title.Contains(" - Adobe Reader"))
                {
                    mCurrentSourceType = SourceTypes.File;
                    return title.Replace(" - Adobe Reader", string.Empty);
                }
                else if (title.Contains(" - Mozilla Firefox"))
                {
                    mCurrentSourceType = SourceTypes.Internet;
                    return title.Replace(" - Mozilla Firefox", string.Empty);
                }
                else if (title.Contains(" - Opera"))
                {
                    mCurrentSourceType = SourceTypes.Internet;
                    return title.Replace(" - Opera", string.Empty);
                }
                else if (title.Contains(" - Google Chrome"))
                {
                    mCurrentSourceType = SourceTypes.Internet;
                    return title.Replace(" - Google Chrome", string.Empty);
                }
                else
                {
                    mCurrentSourceType = 2;
                    return title;
                }
            }
            catch
            { return string.Empty; }
        }

        private void AddItem(ContentType typeIndex, string textOrFilename, string tagText, bool addToUndo, string title = "", string source = "")
        {
            try
            {
                if ((mlastGot != textOrFilename) || (mlastGot.Length <= 0))
                {
                    mCurrentListIndex++;
                    switch (typeIndex)
                    {
                        case ContentType.CT_RichTextFile:
                            break;
                        case ContentType.CT_Text:
                            break;
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Get the window title for this handle
        /// </summary>
        /// <param name="hWnd">window handle</param>
        /// <returns>string window title</returns>
        private string GetWindowTitle(IntPtr hWnd)
        {
            try
            {
                // A 256-character buffer caps the title, since GetWindowText copies at most one
                // less than the count; a window with no title, where the call returns 0, gives
                // null.
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(256);
                if (GetWindowText(hWnd, stringBuilder, 256) > 0)
                {
                    return stringBuilder.ToString();
                }
            }
            catch
            { 
                return null;
            }
            return null;

        }

        /// <summary>
        /// Tries to get a web address from a browser handle.  Does an ok job for Internet Explorer and not much else.
        /// </summary>
        /// <param name="hWnd">IntPtr browser handle</param>
        /// <returns>the url of the node or "Internet Explorer" if that fails or an empty string.</returns>
        private string GetWebAddress(IntPtr hWnd)
        {
            /*use hwnd here since we will try and grab this info again after getting the hwnd
             * when we send ctrl-C*/
              IHTMLDocument2 doc;

            // Root window handle.
            IntPtr root;

            // Root automation element on which to operate. 
            AutomationElement rootElement;

            // Condition used to find Internet Explorer_Server.
            Condition condition;

            // Internet Explorer_Server automation element.
            AutomationElement serverElement;

            // Message ID for the "WM_HTML_GETOBJECT" method.
            UInt32 msgid;

            UIntPtr res;

            string title = string.Empty;
            int suffixStart;

            // The last "- " in the title marks the application suffix, for example "Doc - Part -
            // App" yields "- App"; a title without that marker, or a null title, throws here and
            // the exception reaches the catch in CaptureSelectedText.
            title = GetWindowTitle(hWnd);
            suffixStart = title.LastIndexOf("- ");
            string furthestRight = title.Substring(suffixStart);
            if (furthestRight.Contains("Internet Explorer"))
            {
                
                try
                {
                    // The lookup works from the top-level window: UI Automation finds the first
                    // descendant of the MSHTML server window class, and the registered
                    // WM_HTML_GETOBJECT message asks that window for its document.
                    root = GetAncestor(hWnd, GetAncestor_Flags.Root);
                    rootElement = AutomationElement.FromHandle(root);
                    condition = new PropertyCondition(
                        AutomationElement.ClassNameProperty,
                        "Internet Explorer_Server");
                    serverElement = rootElement.FindFirst(
                        TreeScope.Descendants, condition);
                    msgid = RegisterWindowMessage("WM_HTML_GETOBJECT");
                    // The reply is an LRESULT that ObjectFromLresult converts into an
                    // IHTMLDocument2 interface; SMTO_ABORTIFHUNG with a one-second limit keeps a
                    // hung page from blocking the capture.
                    SendMessageTimeout(
                        new IntPtr(serverElement.Current.NativeWindowHandle),
                        msgid,
                        UIntPtr.Zero,
                        IntPtr.Zero,
                        SendMessageTimeoutFlags.SMTO_ABORTIFHUNG, 1000, out res);
                    doc = ObjectFromLresult(
                                        res,
                                        typeof(IHTMLDocument2).GUID,
                                        IntPtr.Zero) as IHTMLDocument2;

                    return doc.url;
                }
                catch
                {
                    // Any failing step yields a fixed label instead of an address, so the item
                    // still names the kind of window it came from.
                    return "Internet Explorer";
                }
            }
            else if(furthestRight.Contains("Firefox"))
            {
                // Other browsers are read through UI Automation in GetURLFromWeb.
                return GetURLFromWeb(BrowserType.FIREFOX);
            }
            else if(furthestRight.Contains("Google Chrome"))
            {
                return GetURLFromWeb(BrowserType.GOOGLE_CHROME);
            }
            else if (furthestRight.EndsWith("Word"))
            {
                // The address is the full path of the active document in the running Word
                // instance; CaptureSelectedText then doubles its backslashes.
                mWordApp = GetWordApp();
                return mWordApp.ActiveDocument.FullName.ToString();
            }
            else if (furthestRight.Contains("Adobe Reader"))
            {
                
                string docName = GetAdobeDocumentName();
                // An empty name from the automation lookup falls back to a fixed label.
                if (docName.Equals( string.Empty))
                {
                    return "Adobe Reader";
                }
                else
                {
                    return docName;
                }
            }
            else
            {
                // Unrecognised windows return null, and CaptureSelectedText stores that null as
                // the item's address.
                return null;
            }
        }

        /// <summary>
        /// get the name of an Adobe document via automation
        /// </summary>
        private string GetAdobeDocumentName()
        {
            // Scans the reader processes in order and keeps the first one for which the automation
            // helper returns an element; with none running the loop never runs and an empty string
            // comes back.
            Process[] adobe = Process.GetProcessesByName(ADOBE_PROCESS);
            AutomationElement el = null;

            int i = 0;
            for (; i < adobe.Length; i++)
            {
                el = AutomationExtensions.FindChildByProcessId(AutomationElement.RootElement, adobe[i].Id);
                if (el != null)
                {
                    break;
                }
            }
            
            if(el == null)
            {
                return string.Empty;
            }
            var elCondition = new PropertyCondition(AutomationElement.ControlTypeProperty, ControlType.TitleBar);
            // The document name is read from the first title-bar child of that element; if there
            // is none, reading Current.Name throws to the caller.
            var docTitleBar = el.FindFirst(TreeScope.Children, elCondition);

            return docTitleBar.Current.Name;
        }

        /// <summary>
        /// Use automation to get the URL from an open Web Browser
        /// </summary>
        /// <param name="browser"></param>
        private string GetURLFromWeb(BrowserType browser)
        {
            try
            {
                AutomationElement root = AutomationElement.RootElement;

                // The cache request adds ControlType to elements fetched while it is active, and
                // the Edit-type condition picks the first text box in the browser's tree, which is
                // read as the address.
                var cacheRequest = new CacheRequest();
                cacheRequest.Add(AutomationElement.ControlTypeProperty);
                var textBoxConditions = new PropertyCondition(AutomationElement.ControlTypeProperty, ControlType.Edit);

                // Disposing the activation at the end of the using block ends the caching,
                // including on the early returns inside the switch.
                using (cacheRequest.Activate())
                {
                    switch (browser)
                    {
                        case BrowserType.FIREFOX:
                            try
                            {
                                // Only the first matching process is used; an empty process array
                                // throws, and the catch returns an empty string.
                                Process[] ffs = Process.GetProcessesByName(FIREFOX_PROCESS);

                                AutomationElement ff = AutomationExtensions.FindChildByProcessId(root, ffs[0].Id);

                                AutomationElement urlbox = ff.FindFirst(TreeScope.Descendants, textBoxConditions);
                                ValuePattern vp = urlbox.GetCurrentPattern(ValuePattern.Pattern) as ValuePattern;

                                return vp.Current.Value;
                            }
                            catch
                            {
                                return string.Empty;
                            }
                        case BrowserType.GOOGLE_CHROME:

                            try
                            {
                                // This browser's window is found by its window class name rather
                                // than by process, and its first descendant edit box is read the
                                // same way.
                                PropertyCondition classCondition = new PropertyCondition(AutomationElement.ClassNameProperty, "Chrome_WidgetWin_1");
                                AutomationElement chrome = AutomationExtensions.FindChildByCondition(root, classCondition);
                                AutomationElement chromeURLEdit = chrome.FindFirst(TreeScope.Descendants, textBoxConditions);
                                
                                ValuePattern chromeVP = chromeURLEdit.GetCurrentPattern(ValuePattern.Pattern) as ValuePattern;
                                return chromeVP.Current.Value;
                            }
                            catch
                            {
                                return string.Empty;
                            }
                        default:
                            // Only the two browser types handled above have a lookup; any other
                            // value yields an empty string.
                            return string.Empty;

                    }
                }
            }
            catch
            {
                // A failure outside the browser-specific blocks gives a generic label instead of
                // an empty string.
                return "Internet Web page";
            }
        }

        /// <summary>
        /// IDisposable method to clean up any references
        /// </summary>
        public void Dispose()
        {
            // Clears cached state and releases the COM references held for PowerPoint and then
            // Word, all inside one try; a field that is still null is passed over, and an
            // exception at any step ends the clean-up at that point and is swallowed.
            try
            {
                lstHighlightColours.Clear();
                mCapturedText = null;
                mCurrentListIndex = 0;
                mlastGot = null;

                if (mPPointApp != null)
                    Marshal.ReleaseComObject(mPPointApp);
                if (mPPointPres != null)
                    Marshal.ReleaseComObject(mPPointPres);
                mPPointVersion = 0;


                if (mWordApp != null)
                    Marshal.ReleaseComObject(mWordApp);
                if (mWordDoc != null)
                    Marshal.ReleaseComObject(mWordDoc);
                mWordVersion = 0;
                wordSourcePrefix = null;
                
            }
            catch
            { 
            
            }

        }
    }
}

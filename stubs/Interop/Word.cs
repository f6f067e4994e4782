/*
 * Stand-in for the Word interop assembly (Microsoft.Office.Interop.Word), which no package
 * registry serves: the interfaces and enums that ElvoFen calls, with the enum values Word uses.
 * Nothing implements them here; C_Capture reaches Word through Marshal.GetActiveObject and
 * Type.GetTypeFromProgID, which find no Word under Mono, so every Word path ends at its "cannot
 * find program" branch.
 */
namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Declares only the Word interop members that ElvoFen uses, with most enums cut to the few
    /// values it passes or compares.
    /// </summary>
    public enum WdColorIndex
    {
        wdByAuthor = -1, wdAuto = 0, wdBlack = 1, wdBlue = 2, wdTurquoise = 3, wdBrightGreen = 4,
        wdPink = 5, wdRed = 6, wdYellow = 7, wdWhite = 8, wdDarkBlue = 9, wdTeal = 10, wdGreen = 11,
        wdViolet = 12, wdDarkRed = 13, wdDarkYellow = 14, wdGray50 = 15, wdGray25 = 16
    }
    public enum WdSelectionType { wdSelectionIP = 1, wdSelectionNormal = 2 }
    public enum WdCollapseDirection { wdCollapseEnd = 0, wdCollapseStart = 1 }
    public enum WdUnits { wdParagraph = 4, wdStory = 6 }
    public enum WdMovementType { wdMove = 0 }
    public enum WdBreakType { wdPageBreak = 7 }
    public enum WdFieldType { wdFieldCitation = 96, wdFieldBibliography = 97 }
    public enum WdWindowState { wdWindowStateMaximize = 1 }
    public enum WdBuiltinStyle { wdStyleNormal = -1, wdStyleHeading1 = -2, wdStyleHeading2 = -3, wdStyleTitle = -63 }

    public interface Application
    {
        string Version { get; }
        bool Visible { get; set; }
        Document ActiveDocument { get; }
        Window ActiveWindow { get; }
        Selection Selection { get; }
        Documents Documents { get; }
        Options Options { get; }
        void ShowMe();
    }

    public interface Documents
    {
        Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible);
    }

    public interface Document
    {
        string Name { get; }
        string FullName { get; }
        bool Saved { get; }
        Window ActiveWindow { get; }
        Bibliography Bibliography { get; }
        TablesOfContents TablesOfContents { get; }
        Range Range();
        Range Range(ref object Start, ref object End);
    }

    public interface Window
    {
        Document Document { get; }
        Selection Selection { get; }
        WdWindowState WindowState { get; set; }
    }

    public interface Options
    {
        bool Overtype { get; set; }
        bool ReplaceSelection { get; set; }
    }

    public interface Selection
    {
        int Start { get; set; }
        int End { get; set; }
        WdSelectionType Type { get; }
        Range Range { get; }
        Fields Fields { get; }
        InlineShapes InlineShapes { get; }
        void Collapse(ref object Direction);
        void TypeText(string Text);
        void TypeParagraph();
        /// <summary>
        /// Takes only the file name, where Word's InsertFile also takes optional Range,
        /// ConfirmConversions, Link and Attachment arguments.
        /// </summary>
        void InsertFile(string FileName);
        void InsertParagraphAfter();
        int Move(ref object Unit, ref object Count);
        int MoveEnd(ref object Unit, ref object Count);
        int EndKey(ref object Unit, ref object Extend);
        void InsertBreak(ref object Type);
    }

    public interface Range
    {
        int Start { get; set; }
        int End { get; set; }
        string Text { get; set; }
        WdColorIndex HighlightColorIndex { get; set; }
        int Italic { get; set; }
        Find Find { get; }
        void set_Style(ref object Style);
    }

    public interface Find
    {
        int Highlight { get; set; }
        bool Forward { get; set; }
        /// <summary>
        /// Takes no arguments here, where Word's Find.Execute takes optional ones for the search
        /// text, the replacement and the match settings.
        /// </summary>
        bool Execute();
    }

    public interface Fields
    {
        object Add(Range Range, ref object Type, ref object Text, ref object PreserveFormatting);
    }

    public interface InlineShapes
    {
        object AddOLEObject(ref object ClassType, ref object FileName, ref object LinkToFile, ref object DisplayAsIcon,
            ref object IconFileName, ref object IconIndex, ref object IconLabel, ref object Range);
    }

    public interface Bibliography
    {
        Sources Sources { get; }
    }

    public interface Sources
    {
        void Add(string Data);
    }

    public interface TablesOfContents
    {
        object Add(Range Range, ref object UseHeadingStyles, ref object UpperHeadingLevel, ref object LowerHeadingLevel,
            ref object UseFields, ref object TableID, ref object RightAlignPageNumbers, ref object IncludePageNumbers,
            ref object AddedStyles, ref object UseHyperlinks, ref object HidePageNumbersInWeb, ref object UseOutlineLevels);
    }
}

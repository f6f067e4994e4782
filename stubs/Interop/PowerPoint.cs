/*
 * Stand-in for the PowerPoint interop assembly (Microsoft.Office.Interop.PowerPoint), which no
 * package registry serves: the interfaces and enums that ElvoFen calls. Nothing implements them
 * here; C_Capture finds no running or creatable PowerPoint under Mono, so every PowerPoint path
 * ends at its "cannot find program" branch.
 */
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    /// <summary>
    /// Declares only the PowerPoint interop members that ElvoFen uses, as interfaces that no class
    /// here implements, with each enum cut to a single value.
    /// </summary>
    public enum PpPasteDataType { ppPasteRTF = 6 }
    public enum PpWindowState { ppWindowMaximized = 3 }

    public interface _Application
    {
        string Version { get; }
        MsoTriState Visible { get; set; }
        PpWindowState WindowState { get; set; }
        Presentation ActivePresentation { get; }
        Presentations Presentations { get; }
    }

    public interface Application : _Application
    {
    }

    public interface Presentations
    {
        Presentation Add(MsoTriState WithWindow);
    }

    public interface Presentation
    {
        Master SlideMaster { get; }
        Slides Slides { get; }
    }

    public interface Master
    {
        CustomLayouts CustomLayouts { get; }
    }

    public interface CustomLayouts
    {
        CustomLayout _Index(int Index);
    }

    public interface CustomLayout
    {
    }

    public interface Slides
    {
        int Count { get; }
        Slide this[int Index] { get; }
        Slide AddSlide(int Index, CustomLayout pCustomLayout);
    }

    public interface Slide
    {
        Shapes Shapes { get; }
    }

    public interface Shapes
    {
        Shape Title { get; }
        Shape this[int Index] { get; }
        /// <summary>
        /// Stops at IconFileName, where PowerPoint's AddOLEObject also takes IconIndex, IconLabel
        /// and Link.
        /// </summary>
        Shape AddOLEObject(float Left, float Top, float Width, float Height, string ClassName, string FileName,
            MsoTriState DisplayAsIcon, string IconFileName = "");
    }

    public interface Shape
    {
        float Left { get; }
        float Top { get; }
        TextFrame TextFrame { get; }
        FillFormat Fill { get; }
        void Delete();
    }

    public interface TextFrame
    {
        TextRange TextRange { get; }
    }

    public interface TextRange
    {
        string Text { get; set; }
        Font Font { get; }
        TextRange PasteSpecial(PpPasteDataType DataType, MsoTriState DisplayAsIcon, string IconFileName, int IconIndex,
            string IconLabel, MsoTriState Link);
    }

    public interface Font
    {
        ColorFormat Color { get; }
    }

    public interface FillFormat
    {
        ColorFormat ForeColor { get; }
        void Solid();
    }

    public interface ColorFormat
    {
        int RGB { get; set; }
    }
}

/*
 * C_Export's Word writing: the text, files and styled lines that the Word exports put at Word's
 * current selection, reached through C_Capture. AddWordText writes a plain string or inserts a
 * saved RTF file and gives it the style asked for; a normal-text item is followed by its audio note
 * and, when a bibliography is exported, by its citation. ApplyRangeStylesWord types one line of an
 * item in the style numbered 0 (title), 1 (text) or 2 (source). InsertToWord inserts an item whole,
 * as items holding an image are.
 */
using System;
using System.IO;
using Word = Microsoft.Office.Interop.Word;

namespace ElvoFen
{
    public partial class C_Export
    {
        /// <summary>
        /// Writes textOrFile at the selection in the given style: an existing file is inserted
        /// with its formatting, anything else is typed as a paragraph. For an item (index 0 or
        /// more) in normal text, its audio note follows, then its citation when a bibliography is
        /// exported and styleString holds the item's first line.
        /// </summary>
        public void AddWordText(String textOrFile, WordTextStyle style, Int32 index, String tempDir,
            Boolean exportingHeadings, Boolean exportingContentsTable, Boolean exportingBibliography, String styleString)
        {
            try
            {
                Word.Selection s = mCapture.GetWordApp().Selection;
                Object start = s.Start;

                if (File.Exists(textOrFile))
                {
                    s.InsertFile(textOrFile);
                }
                else
                {
                    s.TypeText(textOrFile.TrimEnd('\n'));
                    s.TypeParagraph();
                }

                // Headings and the title take Word's built-in styles, which the table of contents
                // is built from; normal text keeps the formatting it came with.
                if (style != WordTextStyle.WTSNormalText)
                {
                    Object end = s.End;
                    Object wordStyle = (style == WordTextStyle.WTSTitle) ? Word.WdBuiltinStyle.wdStyleTitle
                        : (style == WordTextStyle.WTSHeading1) ? Word.WdBuiltinStyle.wdStyleHeading1
                        : Word.WdBuiltinStyle.wdStyleHeading2;
                    mCapture.GetWordDoc().Range(ref start, ref end).set_Style(ref wordStyle);
                }
                else if (index >= 0)
                {
                    InsertAudioNoteInWord(index, tempDir);

                    if (exportingBibliography && styleString != string.Empty)
                        AddCitation(styleString, index);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Types one line of an item as its own paragraph: style 0 is the title as Heading 1,
        /// highlighted in the item's highlight colour when highlighted is set; style 1 is the text
        /// in the normal style; style 2 is the source line in italics.
        /// </summary>
        public void ApplyRangeStylesWord(CaptureItem cItem, String text, Int32 style, Boolean highlighted)
        {
            try
            {
                Word.Selection s = mCapture.GetWordApp().Selection;
                Object start = s.Start;

                s.TypeText(text);
                s.TypeParagraph();

                Object end = s.End;
                Word.Range range = mCapture.GetWordDoc().Range(ref start, ref end);
                Object wordStyle = (style == 0) ? Word.WdBuiltinStyle.wdStyleHeading1 : Word.WdBuiltinStyle.wdStyleNormal;
                range.set_Style(ref wordStyle);

                if (style == 2)
                    range.Italic = 1;

                // The title's colour table gives the highlight number, which is Word's own
                // numbering of its highlight colours.
                if (highlighted)
                {
                    int colour = C_CaptureUtils.GetColourForWord(cItem.ItemData.Title, mI18N);
                    if (colour > 0)
                        range.HighlightColorIndex = (Word.WdColorIndex)colour;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Inserts the item's whole content, pictures included, at the selection by way of
        /// ElvoFenTemp.rtf in the temporary directory, followed by a paragraph mark.
        /// </summary>
        public void InsertToWord(CaptureItem cItem)
        {
            try
            {
                String tempFile = mTempDir + "ElvoFenTemp.rtf";
                cItem.SaveContentAsRTF(tempFile);

                Word.Selection s = mCapture.GetWordApp().Selection;
                s.InsertFile(tempFile);
                s.TypeParagraph();

                if (File.Exists(tempFile))
                    File.Delete(tempFile);
            }
            catch
            {
            }
        }
    }
}

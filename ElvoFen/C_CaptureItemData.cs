/*
 * Holds one captured item, either titled text with its source and date or a screenshot loaded from
 * a file, and renders it as RTF or plain text. The text constructors first swap Times New Roman
 * for Arial in the incoming RTF and then cache the result of ToRTF in dataToRTF. The image
 * constructor caches the title line from ToRTFImage and copies the picture into mScreenCap. That
 * cache is a snapshot, while ToRTF, TitleRTF and ToPlainText are rebuilt from the current fields
 * on every read.
 */
using System;
using System.IO;
using System.Drawing;
using System.Xml.Serialization ;
using Microsoft.Office.Interop.Word;

namespace ElvoFen
{
    public class C_CaptureItemData
    {
		private string mTitle = string.Empty;
        private string mSource = string.Empty;
        private string mText = string.Empty;
		private DateTime mDate;
        private string mImgPath = string.Empty;
        private string dataToRTF = string.Empty;
        /// <summary>
        /// Starts as wdAuto, which is the only value for which TitleRTF produces any output.
        /// </summary>
        private WdColorIndex mHighlightColour;

        private Bitmap mScreenCap;
        private bool loadedItem;
        private bool isHighlighted;
        private string mAudioPath = string.Empty;
        private string mImgAsRTF = string.Empty;
        private int mSourceType;

        #region Constructor

        public C_CaptureItemData()
        {
            mTitle = string.Empty;
            mSource = string.Empty;
            mText = string.Empty;
			mDate = System.DateTime.Now;
            mImgPath = string.Empty;
            mAudioPath = string.Empty;
            mHighlightColour = WdColorIndex.wdAuto;
        }

        /// <summary>
        /// The cached RTF uses only the title and date, so it is set even when imgpath does not
        /// exist; in that case mScreenCap stays null.
        /// </summary>
        public C_CaptureItemData(string inTitle, string imgpath)
        {
            mTitle = inTitle;
			mDate = System.DateTime.Now;
            mImgPath = imgpath;
            dataToRTF = this.ToRTFImage;
            mHighlightColour = WdColorIndex.wdAuto;

            //create the image ready for saving
            if ((System.IO.File.Exists(imgpath)))
            {
                // Image.FromFile keeps the file open until the image is disposed, so copying it
                // into a new Bitmap inside the using block keeps the picture while releasing the
                // file.
                using (Image tmpImg = Bitmap.FromFile(imgpath))
                {
                    mScreenCap = new Bitmap(tmpImg);
                }
            }
        }

        /// <summary>
        /// inText is placed into the RTF as is and must not be null, because the font swap calls
        /// Replace on it. The swap and the mDate assignment both run before ToRTF, so the cached
        /// RTF has Arial and the given date.
        /// </summary>
        public C_CaptureItemData(string inTitle, string inText, System.DateTime inDateTime, string inSource = "",
            WdColorIndex inHighlight = WdColorIndex.wdAuto, string audioPath = "")
        {
            mTitle = inTitle;
            mSource = inSource;
            mText = inText;
            //change the text font to Arial, default 'Times New Roman'
            ChangeTextFont();
            mDate = inDateTime;
            dataToRTF = this.ToRTF;
            mHighlightColour = inHighlight;
            mAudioPath = audioPath;
        }

        public C_CaptureItemData(string inTitle, string inText, string inSource = "", 
            Microsoft.Office.Interop.Word.WdColorIndex inHighlight = WdColorIndex.wdAuto)
        {
            mTitle = inTitle;
            mText = inText;
            //change the text font to Arial, default 'Times New Roman'
            ChangeTextFont();
            mDate = System.DateTime.Now;
            mSource = inSource;
            dataToRTF = ToRTF;
            mHighlightColour = inHighlight;
        }

        /// <summary>
        /// Takes over the title, source, text, date, highlight, audio path and image.
        /// CapturedImage, GetDataToRTF, ImageAsRTF, SourceType and both flags start at their
        /// defaults.
        /// </summary>
        public C_CaptureItemData(C_CaptureItemData inData)
        {
            mTitle = inData.Title;
            mSource = inData.Source;
            mText = inData.Text;
            //change the text font to Arial, default 'Times New Roman'
            ChangeTextFont();
            mDate = inData.DateTime;
            mHighlightColour = inData.HighlightColour;
            mAudioPath = inData.AudioNote;

            if (inData.ItemImage != null)
            {
                // Clone gives this item its own bitmap, so calling DisposeImage on either item
                // leaves the other item's image usable.
                mScreenCap = (Bitmap)inData.ItemImage.Clone();
            }
            else { mScreenCap = null; }

        }
        #endregion

        public string TitleRTF
        {
            get
            {
                if (mHighlightColour == WdColorIndex.wdAuto)
                {
					return "{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0\\fnil\\fcharset0 Arial;}}\\fs20{\\b " + mTitle + "}\\par}";
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Reads the picture again from mImgPath, encodes it as PNG in memory and embeds the bytes
        /// as hex in an RTF picture group sized from ItemImage. It returns an empty string when no
        /// bitmap is held or when any step throws, such as for a missing file.
        /// </summary>
        public string GetImgToRtf()
        {
            try
            {
                MemoryStream ms = new MemoryStream();

                // Save into memory stream in the approiate format
                using (var img = Image.FromFile(mImgPath))
                {
                    
                    // The hex text is the whole PNG byte stream, two digits per byte; for example,
                    // bytes 0x0A and 0xFF come out of BitConverter as 0A-FF, and removing the dash
                    // leaves 0AFF.
                    img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);

                }
                
                // Get byte array
                Byte[] imgBytes = ms.ToArray();
                    
                // Convert to a hex string for the RTF file format
                string rtfHex = BitConverter.ToString(imgBytes, 0).Replace("-", string.Empty);
                string retVal = string.Empty;

                if (this.mScreenCap == null)
                {
                    retVal = string.Empty;
                }
                else
                {
                    retVal =
                        "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang2057{\\fonttbl{\\f0\\fnil\\fcharset0 Microsoft Sans Serif;}}" +
                        "\\viewkind4\\uc1\\pard\\f0\\fs17{\\pict\\pngblip\\picw" + this.ItemImage.Width + "\\pich" + this.ItemImage.Height + "\\picwgoal700\\pichgoal700 " +
                        rtfHex + "}\\par}";
                }

                return retVal;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds the bold title with a d MMM yyyy date, then the text, then a bold Source line.
        /// Reading this property also rewrites mText so every fs24 becomes fs20, which turns 12 pt
        /// text into 10 pt to match the header; further reads change nothing more.
        /// </summary>
        public string ToRTF
        {
            get
            {
				mText = mText.Replace("fs24", "fs20");
				// With the format d, day 5 prints as 5, while ToRTFImage uses dd and prints 05;
				// the month abbreviation follows the current culture.
				return "{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0\\fnil\\fcharset0 Arial;}}\\fs20{\\b " + mTitle + " (" + mDate.ToString("d MMM yyyy"
					) + ")}\\par " + mText + "\\par\\par{\\b Source: } " + mSource + "}";
            }
        }

        /// <summary>
        /// Like ToRTF but without the title and date: the text comes first, then the Source line,
        /// and the fs24 tags are left untouched.
        /// </summary>
        public string ToRTFNoTitle
        {
            get
            {
                return "{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0\\fnil\\fcharset0 Arial;}}\\fs20 " + mText + "\\par{\\b Source: } " +
                        mSource + "}";
            }
        }

        public string ToRTFImage
        {
            get
            {
				return "{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0\\fnil\\fcharset0 Arial;}}\\fs20{\\b " + mTitle + " (" + mDate.ToString("dd MMM yyyy"
					) + ")}\\par " ;
            }
        }

        public string ToPlainText()
        {
            return mTitle + " (" + mDate.ToShortDateString() + ")" +
                     "\r\n" + mText + "\r\nSource: " + mSource;
        }

        /// <summary>
        /// Accessor for the mTitle field.
        /// </summary>
        public string Title
        {
            get { return mTitle; }
            set { mTitle = value; }
        }

        /// <summary>
        /// Accessor for the mSource field.
        /// </summary>
        public string Source
        {
            get { return mSource; }
            set { mSource = value; }
        }

        /// <summary>
        /// Accessor for the mText field.
        /// </summary>
        public string Text
        {
            get { return mText; }
            set { mText = value; }
        }

        /// <summary>
        /// Accessor for the mDate field.
        /// </summary>
        public DateTime DateTime
        {
            get { return mDate; }
            set { mDate = value; }
        }

        public string CapturedImage
        {
            get { return mImgPath; }
            set { mImgPath = value; }
        }

        public string AudioNote
        {
            get { return mAudioPath; }
            set { mAudioPath = value; }
        }
        
        /// <summary>
        /// Returns the snapshot taken in the constructor. Setting it replaces that snapshot, and
        /// later changes to Title or Text never update it.
        /// </summary>
        public string GetDataToRTF
        {
            get { return dataToRTF; }
            set { dataToRTF = value; }
        }

        public WdColorIndex HighlightColour
        {
            get { return mHighlightColour; }
            set { mHighlightColour = value; }
        }

        public Bitmap ItemImage
        {
            get { return mScreenCap; }
            set { mScreenCap = value; }
        }

        public bool LoadedItem
        {
            get { return loadedItem; }
            set { loadedItem = value; }
        }

        public bool IsHighlighted
        {
            get { return isHighlighted; }
            set { isHighlighted = value; }
        }

       
        public string ImageAsRTF
        {
            get { return mImgAsRTF; }
            set { mImgAsRTF = value; }
        }

        public int SourceType
        {
            get { return mSourceType; }
            set { mSourceType = value; }
        }

        /// <summary>
        /// Releases the GDI+ bitmap but keeps the reference, so ItemImage then returns a disposed
        /// object; any exception during disposal is ignored.
        /// </summary>
        public void  DisposeImage()
        {
            try
            {
                if (mScreenCap != null)
                    mScreenCap.Dispose();
            }
            catch
            {
            }
        }

        private void ChangeTextFont()
        {
            ChangeFontTo(ref mText, "Arial");
        }

        /// <summary>
        /// Replaces every exact occurrence of fcharset0 Times New Roman. For example, a font table
        /// entry f0 fnil fcharset0 Times New Roman becomes f0 fnil fcharset0 Arial, and other fonts
        /// are left alone.
        /// </summary>
        private void ChangeFontTo(ref string rtfIn, string fontToChangeTo)
        {
            rtfIn = rtfIn.Replace(@"fcharset0 Times New Roman" , @"fcharset0 " + fontToChangeTo);
        }
    }
}

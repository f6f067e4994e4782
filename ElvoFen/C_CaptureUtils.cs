/*
 * Maps RTF colour tables, colour numbers and "r,g,b" strings onto one another, turns RTF into
 * plain text, and checks file extensions and files dropped on the clipboard. GetColourForWord
 * reads a colour number from a fragment's colour table. IndexToColour(int) turns that same number
 * back into its "r,g,b" string; both use 1–7 and 9–16, and 8 is never produced. The two-argument
 * IndexToColour counts one lower from dark blue onward. Every method is static and keeps no state,
 * and most catch all exceptions and return -1, white, black, false or an empty string.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Windows.Automation;

/*
 * This class provides various image and text based utility code.
 */

namespace ElvoFen
{
	/// <summary>
	/// Each _RTF constant is a whole colour-table group: the empty default entry, then a single
	/// red/green/blue entry, closed by ";}". Because the closing brace is part of the match, a
	/// table listing two or more colours matches none of them.
	/// </summary>
	public static class C_CaptureUtils
	{
		#region Constants

		//These are the colour tables within the RTF code
        public const string BLACK_RTF = @"{\colortbl ;\red0\green0\blue0;}";

        public const string BLUE_RTF = @"{\colortbl ;\red0\green0\blue255;}";

        public const string TURQUOISE_RTF = @"{\colortbl ;\red0\green255\blue255;}";

        public const string BRIGHT_GREEN_RTF = @"{\colortbl ;\red0\green255\blue0;}";

        public const string PINK_RTF = @"{\colortbl ;\red255\green0\blue255;}";

        public const string RED_RTF = @"{\colortbl ;\red255\green0\blue0;}";

        public const string YELLOW_RTF = @"{\colortbl ;\red255\green255\blue0;}";

        public const string DARK_BLUE_RTF = @"{\colortbl ;\red0\green0\blue128;}";

        public const string TEAL_RTF = @"{\colortbl ;\red0\green128\blue128;}";

        public const string GREEN_RTF = @"{\colortbl ;\red0\green128\blue0;}";

        public const string VIOLET_RTF = @"{\colortbl ;\red128\green0\blue128;}";

        public const string DARK_RED_RTF = @"{\colortbl ;\red128\green0\blue0;}";

        public const string DARK_YELLOW_RTF = @"{\colortbl ;\red128\green128\blue0;}";

        public const string GREY_50_RTF = @"{\colortbl ;\red128\green128\blue128;}";

        public const string GREY_25_RTF = @"{\colortbl ;\red192\green192\blue192;}";

		#endregion

		 #region Colour and Conversion Methods

		/// <summary>
		/// Handles the task of going through the RTF code to identify the colour at a certain point.
		/// </summary>
		/// <param name="rtfCode"></param>
		/// <returns></returns>
		 public static int GetColourForWord(string rtfCode, Talsatec.Internationalisation.I18N inI18N)
		 {
			 try
			 {
				 // This pre-check returns -1 unless there is a colour table whose first real entry
				 // starts with \red.
				 if (rtfCode.Contains(@"{\colortbl ;\red"))
				 {
                     // The tables are checked in this order and the first match wins. Each number
                     // is the one IndexToColour(int) maps back: a fragment containing TEAL_RTF
                     // returns 10, and IndexToColour(10) gives "0,128,128".
                     if (rtfCode.Contains(BLACK_RTF))
						 return 1;
                     if (rtfCode.Contains(BLUE_RTF))
						 return 2;
                     if (rtfCode.Contains(TURQUOISE_RTF))
						 return 3;
                     if (rtfCode.Contains(BRIGHT_GREEN_RTF))
						 return 4;
                     if (rtfCode.Contains(PINK_RTF))
						 return 5;
                     if (rtfCode.Contains(RED_RTF))
						 return 6;
                     if (rtfCode.Contains(YELLOW_RTF))
						 return 7;
                     if (rtfCode.Contains(DARK_BLUE_RTF))
						 return 9;
                     if (rtfCode.Contains(TEAL_RTF))
						 return 10;
                     if (rtfCode.Contains(GREEN_RTF))
						 return 11;
                     if (rtfCode.Contains(VIOLET_RTF))
						 return 12;
                     if (rtfCode.Contains(DARK_RED_RTF))
						 return 13;
                     if (rtfCode.Contains(DARK_YELLOW_RTF))
						 return 14;
                     if (rtfCode.Contains(GREY_50_RTF))
						 return 15;
                     if (rtfCode.Contains(GREY_25_RTF))
						 return 16;
				 }
				 // A fragment with no table, or with a table that is not exactly one of the
				 // fifteen single-colour groups above, gives -1.
				 return -1;
			 }
			 catch
			 {
				 // A null rtfCode throws on Contains and ends here as -1.
				 return -1;
			 }
		 }

		/// <summary>
        /// Converts a colour id (number) to a colour (RGB)
		/// </summary>
        /// <param name="index"></param>
		public static string IndexToColour(int index)
		{
			try
            {
                string retVal = string.Empty;
				// This uses the same numbering as GetColourForWord, 1–7 and 9–16. Any other value,
				// including 0, 8 and the -1 of a failed lookup, falls to white.
				switch (index)
				{
					case 1:
                        retVal = "0,0,0";
						break;
					case 2:
                        retVal = "0,0,255";
						break;
					case 3:
                        retVal = "0,255,255";
						break;
					case 4:
                        retVal = "0,255,0";
						break;
					case 5:
                        retVal = "255,0,255";
						break;
					case 6:
                        retVal = "255,0,0";
						break;
					case 7:
                        retVal = "255,255,0";
						break;
                    case 9:
                        retVal = "0,0,128";
						break;
                    case 10:
                        retVal = "0,128,128";
						break;
                    case 11:
                        retVal = "0,128,0";
						break;
                    case 12:
                        retVal = "128,0,128";
						break;
                    case 13:
                        retVal = "128,0,0";
						break;
                    case 14:
                        retVal = "128,128,0";
						break;
                    case 15:
                        retVal = "128,128,128";
						break;
                    case 16:
                        retVal = "192,192,192";
						break;
					default:
                        retVal = "255,255,255";
						break;
				}

                return retVal;
			}
			catch
            {
                return "255,255,255";
            }
		} 

        /// <summary>
        /// Converts a colour id (number) to a colour (RGB)
        /// </summary>
        /// <param name="index"></param>
        public static string IndexToColour(int index, bool convertToPP)
        {
            try
            {
				// Numbers 1–7 match the one-argument overload, but from dark blue onward every
				// colour sits one lower (8 is dark blue, 15 is light grey) and 16 falls to the
				// default. When convertToPP is true the first and third components are swapped, so
				// 2 gives "255,0,0" instead of "0,0,255". Greys and symmetric colours such as 4,
				// 5, 10 and 11 are the same either way.
				switch (index)
				{
					case 1:
                        return "0,0,0";
					case 2:
                        return convertToPP ? "255,0,0" : "0,0,255";
					case 3:
                        return convertToPP ? "255,255,0" : "0,255,255";
					case 4:
                        return "0,255,0";
					case 5:
                        return "255,0,255";
					case 6:
                        return convertToPP ? "0,0,255" : "255,0,0";
					case 7:
                        return convertToPP ? "0,255,255" : "255,255,0";
                    case 8:
                        return convertToPP ? "128,0,0" : "0,0,128";
                    case 9:
                        return convertToPP ? "128,128,0" : "0,128,128";
                    case 10:
                        return "0,128,0";
                    case 11:
                        return "128,0,128";
                    case 12:
                        return convertToPP ? "0,0,128" : "128,0,0";
                    case 13:
                        return convertToPP ? "0,128,128" : "128,128,0";
                    case 14:
                        return "128,128,128";
                    case 15:
                        return "192,192,192";
					// Unknown numbers give black here, not the white of the one-argument overload.
					default:
                        return "0,0,0";
				}
			}
			catch
            {
                return "0,0,0";
            }
        } 

        /// <summary>
        /// Converts RTF code to plain text.
        /// </summary>
        /// <param name="rtfstring"></param>
        /// <returns></returns>
        public static string ConvertFromRTF(string rtfstring)
        {
            try
            {
                // The fragment is wrapped in a minimal \rtf1 document so that the RichTextBox
                // accepts it, and the trailing \par closes it as a paragraph.
                string rtfDoc = @"{\rtf1\ansi " + rtfstring + @" \par}";
                using (RichTextBox rt = new RichTextBox())
                {
                    rt.Rtf = rtfDoc;
                    // Text returns the parsed content with control words and formatting dropped.
                    return rt.Text;
                }
            }
            catch
            {
                // Malformed RTF makes the Rtf setter throw, which ends here as an empty string.
                return string.Empty;
            }
        } 

        /// <summary>
        /// Converts highlighted RTF code to plain text.
        /// </summary>
        /// <param name="rtfString"></param>
        /// <returns></returns>
        public static string ConvertFromRTFHighlight(string rtfString)
        {
            // This returns everything after the first "highlight0", skipping its 10 characters.
            // For "x\highlight0 Hi" the marker is at 2, so the result starts at 12 and is " Hi".
            // If the marker is missing, IndexOf gives -1 and the text from index 9 on is returned.
            // There is no try block, so null input throws.
            return rtfString.Substring(rtfString.IndexOf("highlight0") + 10,
                                       rtfString.Length - (rtfString.IndexOf("highlight0") + 10));
        }

        #endregion

        #region Public Methods

        /// <summary>
		/// Determines if the filepath provided is a valid and compatable image.
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		public static bool FileIsImage(string filePath)
		{
			// Path.GetExtension keeps the dot, and the case is ignored, so .jpg, .jpeg, .jpe, .bmp,
			// .gif and .png pass in any case. A null path yields a null extension, whose
			// ToLowerInvariant call throws and is caught as false.
			try
			{
				//Get file extension
                string fileExtension = Path.GetExtension(filePath).ToLowerInvariant();

                //Check the extension
                if (fileExtension.Equals(".jpg") || fileExtension.Equals(".jpeg") || fileExtension.Equals(".jpe") ||
                    fileExtension.Equals(".bmp") || fileExtension.Equals(".gif") || fileExtension.Equals(".png"))
                    return true;

                return false;
			}
			catch
            {
                return false;
            }
		} 

        /// <summary>
		/// Determines if the filepath provided is a valid audio note.
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		public static bool FileIsAudio(string filePath)
		{
			// Only a ".wav" extension, in any case, counts; any other extension, a null path or an
			// invalid path returns false.
			try
			{
				//Get file extension
				string fileExtension = Path.GetExtension(filePath).ToLowerInvariant();

				//Check the extension
                if (fileExtension.Equals(".wav"))
					return true;

				return false;
			}
			catch
            {
                return false;
            }
		} 

        /// <summary>
        /// Checks for a file path within the items on the Clipboard
        /// </summary>
        /// <returns></returns>
        public static string GetFilePathOfClipboardItem()
        {
        	// Clipboard access throws when the calling thread is not a single-threaded apartment
        	// or there is no data object. Every failure ends as an empty string.
        	try
            {
            	//Get the information about the item
                IDataObject iData = Clipboard.GetDataObject();

                //Get the files in the clipboard
                iData.GetFormats();

                //Get the file drop list from the clipboard
                String[] fileDrops = iData.GetData(DataFormats.FileDrop) as String[];

                // Only the first dropped file is returned. If the clipboard holds no file-drop
                // list, the cast gives null and the empty string is returned.
                if (fileDrops != null)
                    return fileDrops[0];
			}
			catch
            {
            }
        	return string.Empty;   
        }

        /// <summary>
        /// Checks for a file path within the items on the Clipboard
        /// </summary>
        /// <returns></returns>
        public static string GetFileExtOfClipboardItem()
        {
        	try
            {
            	//Get the information about the item
                IDataObject iData = Clipboard.GetDataObject();

                //Get the files in the clipboard
                iData.GetFormats();

                //Get the file drop list from the clipboard
                String[] fileDrops = iData.GetData(DataFormats.FileDrop) as String[];

                // This gives the extension of the first dropped file with its dot, so
                // "C:\notes\a.wav" gives ".wav". As in GetFilePathOfClipboardItem, a clipboard
                // without files gives an empty string.
                if (fileDrops != null)
                    return Path.GetExtension(fileDrops[0]);
			}
			catch
            {
            }
        	return string.Empty;   
        }

		#endregion
	}
}

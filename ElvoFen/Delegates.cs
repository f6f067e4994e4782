/*
 * The delegates behind the events that CaptureItem, C_CapturedCollection, C_Export,
 * frmCaptureRectangle and frmRecording raise for the main window, and the small enums and
 * constants those classes share.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElvoFen
{
    #region CaptureItem events

    /// <summary>
    /// Item_ItemDeleted uses addToUndo to record a "Delete" command holding the sender before
    /// RemoveItem; a redo deletes again without recording anything new.
    /// </summary>
    public delegate void ItemDeletedEventHandler(object sender, EventArgs e, bool undoing, int index, bool addToUndo);
    /// <summary>
    /// In this and the next three, index is the item's current position; the handler moves it to 0,
    /// index - 1, index + 1 or Count - 1, and ArrangeItems then renames the audio notes to match.
    /// </summary>
    public delegate void ItemMovedTopEventHandler(object sender, EventArgs e, int index);
    public delegate void ItemMovedBottomEventHandler(object sender, EventArgs e, int index);
    public delegate void ItemMovedUpEventHandler(object sender, EventArgs e, int index);
    public delegate void ItemMovedDownEventHandler(object sender, EventArgs e, int index);
    public delegate void SendItemToWordEventHandler(object sender, EventArgs e, int index);
    public delegate void SendItemToPowerPointEventHandler(object sender, EventArgs e, int index);
    public delegate void RecordAudioNoteEventHandler(object sender, EventArgs e, int index);
    public delegate void PlayAudioNoteEventHandler(object sender, EventArgs e, int index);
    public delegate void StopAudioNoteEventHandler(object sender, EventArgs e, int index);
    public delegate void SaveAudioNoteAsFileEventHandler(object sender, EventArgs e, int index);
    /// <summary>
    /// The handler stops playback, deletes the file in ItemData.AudioNote and clears the item's
    /// note.
    /// </summary>
    public delegate void DeleteAudioNoteEventHandler(object sender, EventArgs e, int index, bool replacing);
    /// <summary>
    /// path is the dropped .wav file, copied over &lt;index&gt;.wav in the temp folder.
    /// </summary>
    public delegate void NewAudioItemEventHandler(object sender, EventArgs e, int index, string path);
    public delegate void OpenSourceURLEventHandler(object sender, EventArgs e, int index);
    public delegate void CheckPasteEnabledEventHandler();
    public delegate void CheckForRunningAppsEventHandler(object sender, EventArgs e);
    public delegate void NotifyTextChangedEventHandler();
    public delegate void NotifyAudioDroppedEventHandler();
    /// <summary>
    /// The handler casts with as, so a control that is not a CaptureItem clears the selection.
    /// </summary>
    public delegate void SendSelectedIndexEventHandler(IContainerControl item);
    public delegate void OpenProjectEventHandler(string path);
    public delegate void ParentPasteEventHandler();
    /// <summary>
    /// The handler sets a left margin of 40 for an indented item and 3 otherwise.
    /// </summary>
    public delegate void NotifyIndentationEventHandler(CaptureItem item);

    #endregion

    #region Collection, export and form events

    /// <summary>
    /// sender is a throwaway item whose ItemData is reused; the new item loads
    /// &lt;fileNumber&gt;.rtf from the temp folder before the sender is disposed.
    /// </summary>
    public delegate void AddLoadedItemEventHandler(object sender, EventArgs e, bool highlighted, int fileNumber, bool indented);
    /// <summary>
    /// Only projectName is used, reduced to its file name without extension.
    /// </summary>
    public delegate void SendNewProjectNameEventHandler(string projectName, bool saved, bool changed);
    public delegate void UpdateLastDirectoryEventHandler(string path);
    public delegate void SendNewProjectEventHandler();
    public delegate void NotifyTalsatecIdeasMenuEventHandler();
    public delegate void AddPictureEventHandler();
    /// <summary>
    /// The handler saves picture as a new PNG in the temp folder and adds it as an image item.
    /// </summary>
    public delegate void SendPictureEventHandler(Image picture, int index, bool cropped);
    public delegate void StopRecordingEventHandler();

    #endregion

    #region Enums and constants

    public enum ContentType { CT_RichTextFile, CT_Text }

    public enum BrowserType { FIREFOX, GOOGLE_CHROME }

    public enum DroppedItemType { Text, Image, Audio, Other, CCP }

    /// <summary>
    /// Windows Installer product state; INSTALLSTATE_DEFAULT means installed for the current user.
    /// </summary>
    public enum INSTALLSTATE { INSTALLSTATE_DEFAULT = 5 }

    /// <summary>
    /// AddWordText gives WTSTitle Word's Title style, WTSHeading1 Heading 1 and WTSHeading2 Heading
    /// 2; WTSNormalText keeps its formatting and may be followed by the item's audio note and
    /// citation.
    /// </summary>
    public enum WordTextStyle { WTSTitle, WTSHeading1, WTSHeading2, WTSNormalText }

    /// <summary>
    /// Modifier flags as RegisterHotKey takes them.
    /// </summary>
    [Flags]
    public enum KeyModifiers { None = 0, Alt = 1, Control = 2, Shift = 4, Windows = 8 }

    /// <summary>
    /// Values of C_CaptureItemData.SourceType, as C_Capture sets them: 0 web pages, 1 documents,
    /// 2 desktop items.
    /// </summary>
    public static class SourceTypes
    {
        public const int Internet = 0;
        public const int File = 1;
    }

    #endregion
}

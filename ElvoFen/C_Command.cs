/*
 * One recorded action for undo and redo: its name ("Indent", "Outdent", "Typing", "Delete"), the
 * item's index as text and whatever the action needs to be reversed (the earlier text of a typed
 * item, the deleted item).
 */
namespace ElvoFen
{
    public class C_Command
    {
        private string mName;
        private string mIndex;
        private object mData;

        public C_Command(string name, string index, object data)
        {
            mName = name;
            mIndex = index;
            mData = data;
        }

        public string Name
        {
            get { return mName; }
        }

        public int Index
        {
            get { return int.Parse(mIndex); }
        }

        /// <summary>
        /// Settable, so that undoing typing can keep the text it replaces for the redo.
        /// </summary>
        public object Data
        {
            get { return mData; }
            set { mData = value; }
        }
    }
}

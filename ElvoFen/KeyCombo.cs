/*
 * Holds one hot-key definition: a key plus up to two modifiers, each readable and writable through
 * its property. Constructors fill any part not given with None, so a default combo has no key and
 * no modifiers.
 */
using System.Windows.Forms;

namespace ElvoFen
{
    /// <summary>
    /// A keyboard key + modifiers combo for defining hot keys
    /// </summary>
    public class KeyCombo
    {
        Keys mKey;
        KeyModifiers mMod_1;
        KeyModifiers mMod_2;

        /// <summary>
        /// This is equivalent to new KeyCombo(Keys.None); each following constructor adds one more
        /// part.
        /// </summary>
        public KeyCombo()
        {
            mKey = Keys.None;
            mMod_1 = KeyModifiers.None;
            mMod_2 = KeyModifiers.None;
        }

        public KeyCombo(Keys inKey)
        {
            mKey = inKey;
            mMod_1 = KeyModifiers.None;
            mMod_2 = KeyModifiers.None;
        }

        public KeyCombo(Keys inKey, KeyModifiers inMod_1)
        {
            mKey = inKey;
            mMod_1 = inMod_1;
            mMod_2 = KeyModifiers.None;
        }

        public KeyCombo(Keys inKey, KeyModifiers inMod_1, KeyModifiers inMod_2)
        {
            mKey = inKey;
            mMod_1 = inMod_1;
            mMod_2 = inMod_2;
        }

        public Keys Key
        {
            get { return mKey; }
            set { mKey = value; }
        }

        public KeyModifiers Modifier_1
        {
            get { return mMod_1; }
            set { mMod_1 = value; }
        }

        public KeyModifiers Modifier_2
        {
            get { return mMod_2; }
            set { mMod_2 = value; }
        }
    }
}

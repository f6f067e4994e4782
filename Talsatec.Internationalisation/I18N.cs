/*
 * Reads a translation file into a tree of languages, each holding countries, each holding
 * key-to-text items, and serves text for the current locale. The constructors set the locale and
 * then load the stream. The main layout nests country elements under language elements under an
 * internationalisation root. When that root is absent, the stream is rewound and read in the
 * item-and-content layout. That layout rereads the stream from the start once to list languages,
 * once per language to list its countries and once per country to fill its items, so the stream
 * must support seeking.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Security.Cryptography;

namespace Talsatec.Internationalisation
{
    public class I18N
    {
        private string mLocale;
        public string Locale
        {
            get { return mLocale; }
            set { mLocale = value; }
        }

        private string mDefaultLanguage;
        public string DefaultLanguage
        {
            get { return mDefaultLanguage; }
            set { mDefaultLanguage = value; }
        }

        private List<Language> mLanguages = new List<Language>();
        
        public I18N(Stream languageFile)
        {
            // The locale comes from the current culture's name, so a machine set to French
            // (Canada) starts with "fr-CA".
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CurrentCulture;
            mLocale = ci.Name;
            LoadLanguageFile(languageFile);
        }

        public I18N(Stream languageFile, string locale)
        {
            mLocale = locale;
            LoadLanguageFile(languageFile);
        }

        /// <summary>
        /// Splits the locale at the hyphen. For "fr-CA", if "fr" is loaded it takes country "CA",
        /// or fr's default country when "CA" is absent. If "fr" is not loaded it takes the default
        /// language's default country. A locale without a hyphen must name a loaded language, or
        /// IndexOf returns -1 and the list indexer throws.
        /// </summary>
        public string this[string key]
        {
            get
            {
                Country country;
                if (mLocale.Contains("-"))
                {
                    string[] split = mLocale.Split(new char[] { '-' });
                    if (mLanguages.Contains(split[0]))
                        country = mLanguages[mLanguages.IndexOf(split[0])][split[1]];
                    else
                        country = mLanguages[mLanguages.IndexOf(mDefaultLanguage)].DefaultCountry;
                }
                else
                    country = mLanguages[mLanguages.IndexOf(mLocale)].DefaultCountry;
                // Throws KeyNotFoundException for an unknown key, so callers can check Contains
                // first.
                return country[key];
            }
        }

        public bool Contains(string key)
        {
            Country country;
            if (mLocale.Contains("-"))
            {
                string[] split = mLocale.Split(new char[] { '-' });
                // Like the indexer, an unloaded language is checked in the default language's
                // default country, while an unknown country falls back inside Language's indexer.
                if (mLanguages.Contains(split[0]))
                    country = mLanguages[mLanguages.IndexOf(split[0])][split[1]];
                else
                    country = mLanguages[mLanguages.IndexOf(mDefaultLanguage)].DefaultCountry;
            }
            else
                country = mLanguages[mLanguages.IndexOf(mLocale)].DefaultCountry;
            return country.Contains(key);
        }

        public bool HasLanguage(string language)
        {
            // Only the part before the first hyphen is compared, so "en-GB" and "en" both match a
            // language coded "en". The comparison is case-sensitive.
            Language find = new Language(language.Split(new char[] { '-' })[0]);
            return mLanguages.Contains(find);
        }

        public void Apply(Control control)
        {
            Apply(control, true);
        }

        public void Apply(Control control, bool applyToChildren)
        {
            Country country;
            try
            {
                if (mLocale.Contains("-"))
                {
                    string[] split = mLocale.Split(new char[] { '-' });
                    if (mLanguages.Contains(split[0]))
                        country = mLanguages[mLanguages.IndexOf(split[0])][split[1]];
                    else
                        country = mLanguages[mLanguages.IndexOf(mDefaultLanguage)].DefaultCountry;
                }
                else
                    country = mLanguages[mLanguages.IndexOf(mLocale)].DefaultCountry;
            }
            catch
            {
                // Any failure in the lookup above lands here. The locale is then rewritten as the
                // default language's code plus its default country's code, for example "en-gb", so
                // later lookups use that pair.
                country = mLanguages[mLanguages.IndexOf(mDefaultLanguage)].DefaultCountry;
                mLocale = mLanguages[mLanguages.IndexOf(mDefaultLanguage)].Code + "-" + country.Code;
            }
            Apply(control, applyToChildren, country);
        }

        /// <summary>
        /// Sets Text only on controls whose Name is a key in the country. It walks all descendants
        /// depth first with the same country, so nested panels are translated too.
        /// </summary>
        private void Apply(Control control, bool applyToChildren, Country country)
        {
            if (country.Contains(control.Name))
                control.Text = country[control.Name];
            if (applyToChildren)
                foreach (Control c in control.Controls)
                {
                    Apply(c, true, country);
                }
        }

        private void LoadLanguageFile(Stream languageFile)
        {
            XmlTextReader reader = new XmlTextReader(languageFile);
            reader.XmlResolver = null;
            reader.WhitespaceHandling = WhitespaceHandling.None;
            reader.ReadToFollowing("internationalisation");
            // ReadToFollowing leaves the reader at end of file with NodeType None when no root
            // element exists, which marks the alternative layout.
            if (reader.NodeType == XmlNodeType.None)
            { // Alternative storage
                languageFile.Seek(0, SeekOrigin.Begin);
                LoadAltLanguageFile(languageFile);
                languageFile.Close();
                return;
            }
            // The default language is read from the root element before any language entry.
            mDefaultLanguage = reader.GetAttribute("defaultLanguage");
            mLanguages.Clear();
            while (reader.ReadToFollowing("language"))
            {
                Language l = new Language();
                l.Load(reader);
                mLanguages.Add(l);
            }
            reader.Close();
        }

        private void LoadAltLanguageFile(Stream languageFile)
        {
            XmlTextReader reader = new XmlTextReader(languageFile);
            reader.XmlResolver = null;
            reader.WhitespaceHandling = WhitespaceHandling.None;
            reader.ReadToFollowing("language");
            // The alternative layout carries no default, so English, keyed like every language
            // by the part before the hyphen, is set here.
            mDefaultLanguage = "en";
            mLanguages.Clear();
            // First pass: collects each distinct part before the hyphen of every content element's
            // language attribute. Contains compares codes through the implicit string-to-Language
            // conversion.
            while(reader.ReadToFollowing("content"))
            {
                string loc = reader.GetAttribute("language");
                string lang = loc.Split(new char[] {'-'})[0];
                if(!mLanguages.Contains(lang))
                {
                    Language l = new Language(lang);
                    mLanguages.Add(l);
                }
            }
            foreach(Language l in mLanguages)
            {
                // Each language rescans the whole file, so the stream is rewound before every
                // pass.
                languageFile.Seek(0, SeekOrigin.Begin);
                l.LoadAlt(languageFile);
            }
            languageFile.Close();
        }
    }

    internal class Language : IEquatable<Language>, IEquatable<string>
    {
        /// <summary>
        /// Allows strings to be passed to Contains and IndexOf on language lists, which then
        /// compare by code through IEquatable&lt;Language&gt;.
        /// </summary>
        public static implicit operator Language(string src)
        {
            return new Language(src);
        }

        List<Country> mCountries = new List<Country>();

        public Language()
        { }

        public Language(string code)
        {
            mCode = code;
        }

        private string mCode;
        public Country this[string code]
        {
            get
            {
                // The string converts to a Country and is matched by code. A missing code retries
                // with the default country, and a missing default returns null. For example, "US"
                // absent with default "GB" returns GB.
                int i = mCountries.IndexOf(code);
                if (i < 0)
                {
                    if (code.Equals(mDefaultCountry))
                        return null;
                    return this[mDefaultCountry];
                }
                return mCountries[i];
            }
        }

        private string mDefaultCountry;
        public Country DefaultCountry
        {
            get { return this[mDefaultCountry]; }
        }

        public string Code { get { return mCode; } }

        public void Load(XmlTextReader reader)
        {
            mCountries.Clear();
            // The reader must be positioned on a language element, since code and defaultcountry
            // are read from its attributes.
            mCode = reader.GetAttribute("code");
            mDefaultCountry = reader.GetAttribute("defaultcountry");
            // Reads every country child in document order; a Country with a repeated code is still
            // added.
            if (reader.ReadToDescendant("country"))
                do
                {
                    Country country = new Country();
                    country.Load(reader);
                    mCountries.Add(country);
                } while (reader.ReadToNextSibling("country"));
        }

        internal void LoadAlt(Stream languageFile)
        {
            XmlTextReader reader = new XmlTextReader(languageFile);
            reader.XmlResolver = null;
            reader.WhitespaceHandling = WhitespaceHandling.None;
            mCountries.Clear();
            while (reader.ReadToFollowing("content"))
            {
                string loc = reader.GetAttribute("language");
                string lang = loc, country;
                if (loc.Contains("-"))
                {
                    country = loc.Split(new char[] { '-' })[1];
                    lang = loc.Split(new char[] { '-' })[0];
                }
                else
                {
                    // A language attribute with no country part gets a code derived from the MD5
                    // hash of its UTF-16 bytes read as ASCII. Country.LoadAlt computes the same
                    // value, so its items still match.
                    country = Encoding.ASCII.GetString(MD5.Create().ComputeHash(Encoding.Unicode.GetBytes(loc)));
                }
                if (lang == mCode && !mCountries.Contains(country))
                {
                    // The first country found for this language becomes its default.
                    if (mDefaultCountry == null)
                        mDefaultCountry = country;
                    Country co = new Country(country);
                    mCountries.Add(co);
                }
            }

            foreach (Country co in mCountries)
            {
                languageFile.Seek(0, SeekOrigin.Begin);
                // Each country rereads the file from the start and keeps only content for its own
                // language and country.
                co.LoadAlt(languageFile, mCode);
            }
        }

        public bool Equals(string other)
        {
            return mCode.Equals(other);
        }

        public bool Equals(Language other)
        {
            // Ordinal, case-sensitive comparison of codes. A Language made with the parameterless
            // constructor has no code until Load runs.
            return mCode.Equals(other.mCode);
        }
    }

    internal class Country : IEquatable<Country>, IEquatable<string>
    {
        private string mCode;
        public string Code { get { return mCode; } }

        public static implicit operator Country(string src)
        {
            return new Country(src);
        }

        public Country()
        { }

        public Country(string code)
        {
            mCode = code;
        }
        private Dictionary<string, string> mItems = new Dictionary<string, string>();

        public string this[string key]
        {
            get
            {
                // Throws KeyNotFoundException when the key is absent.
                return mItems[key];
            }
        }

        public bool Contains(string key)
        {
            return mItems.ContainsKey(key);
        }

        public void Load(XmlTextReader reader)
        {
            mItems.Clear();
            mCode = reader.GetAttribute("code");
            if (reader.ReadToDescendant("item"))
                do
                {
                    string key = reader.GetAttribute("key");
                    // ReadString returns the item's text. Read then steps past the end tag, and
                    // the loop continues while the next node is another item. A repeated key makes
                    // Dictionary.Add throw ArgumentException.
                    string content = reader.ReadString();
                    mItems.Add(key, content);
                    reader.Read();
                } while (reader.Name == "item");
        }

        internal void LoadAlt(Stream languageFile, string baseLang)
        {
            XmlTextReader reader = new XmlTextReader(languageFile);
            reader.XmlResolver = null;
            reader.WhitespaceHandling = WhitespaceHandling.None;
            mItems.Clear();
            while (reader.ReadToFollowing("item"))
            {
                // The subtree reader is confined to one item element, so the key and content
                // searches cannot run into the next item.
                XmlReader subReader = reader.ReadSubtree();
                subReader.ReadToFollowing("key");
                string key = subReader.ReadString();
                while (subReader.ReadToFollowing("content"))
                {
                    // The attribute is read through the outer reader, which sits on the same
                    // content element as the subtree reader.
                    string loc = reader.GetAttribute("language");
                    string lang = loc, country;
                    if (loc.Contains("-"))
                    {
                        country = loc.Split(new char[] { '-' })[1];
                        lang = loc.Split(new char[] { '-' })[0];
                    }
                    else
                    {
                        country = Encoding.ASCII.GetString(MD5.Create().ComputeHash(Encoding.Unicode.GetBytes(loc)));
                    }
                    // Only the first content matching this language and country is kept for a key.
                    // Later duplicates are skipped instead of throwing.
                    if (lang == baseLang && country == mCode && !mItems.ContainsKey(key))
                        mItems.Add(key, reader.ReadString());
                }
            }
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison; List.IndexOf and Contains rely on it when strings
        /// convert to Country.
        /// </summary>
        public bool Equals(Country other)
        {
            return mCode.Equals(other.mCode);
        }

        public bool Equals(string other)
        {
            return mCode.Equals(other);
        }
    }
}

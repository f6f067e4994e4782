/*
 * Stand-in for the MSHTML interop assembly (Microsoft.mshtml), which no package registry serves
 * and whose browser engine exists only on Windows. HTMLDocument keeps the markup written to it and
 * lists its <img> tags, which is all CaptureItem's drop handling reads; url is empty, as for a
 * document that was never loaded from an address.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace mshtml
{
    public interface IHTMLDocument2
    {
        string url { get; }
        IHTMLElementCollection images { get; }
        void write(params object[] psarray);
    }

    public interface IHTMLElementCollection
    {
        int length { get; }
        object item(object name, object index);
    }

    public interface HTMLImg
    {
        string outerHTML { get; }
    }

    public class HTMLDocument : IHTMLDocument2, IHTMLElementCollection
    {
        private StringBuilder mMarkup = new StringBuilder();

        private class ImgElement : HTMLImg
        {
            public string outerHTML { get; set; }
        }

        public string url
        {
            get { return string.Empty; }
        }

        public IHTMLElementCollection images
        {
            get { return this; }
        }

        public void write(params object[] psarray)
        {
            foreach (object part in psarray)
                mMarkup.Append(part);
        }

        private List<HTMLImg> Images()
        {
            List<HTMLImg> found = new List<HTMLImg>();
            string markup = mMarkup.ToString();
            int start = markup.IndexOf("<img", StringComparison.OrdinalIgnoreCase);
            while (start >= 0)
            {
                int end = markup.IndexOf('>', start);
                if (end < 0)
                    break;
                found.Add(new ImgElement { outerHTML = markup.Substring(start, end - start + 1) });
                start = markup.IndexOf("<img", end, StringComparison.OrdinalIgnoreCase);
            }
            return found;
        }

        public int length
        {
            get { return Images().Count; }
        }

        /// <summary>
        /// The image at the given position, or null past the last one.
        /// </summary>
        public object item(object name, object index)
        {
            List<HTMLImg> found = Images();
            int i = Convert.ToInt32(index);
            return i >= 0 && i < found.Count ? found[i] : null;
        }
    }
}

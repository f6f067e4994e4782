/*
 * Stand-in for the MSHTML interop assembly (Microsoft.mshtml), which no package registry serves
 * and whose browser engine exists only on Windows. HTMLDocument keeps the markup written to it and
 * counts its <img> tags, which is all CaptureItem's drop handling reads; url is empty, as for a
 * document that was never loaded from an address.
 */
using System;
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
        object item(object name, object index);
    }

    public interface HTMLImg
    {
    }

    public class HTMLDocument : IHTMLDocument2, IHTMLElementCollection
    {
        private StringBuilder mMarkup = new StringBuilder();

        private class ImgElement : HTMLImg
        {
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

        /// <summary>
        /// The image at the given position among the written markup's img tags, or null past the
        /// last one.
        /// </summary>
        public object item(object name, object index)
        {
            string markup = mMarkup.ToString();
            int count = 0;
            for (int start = markup.IndexOf("<img", StringComparison.OrdinalIgnoreCase); start >= 0;
                 start = markup.IndexOf("<img", start + 4, StringComparison.OrdinalIgnoreCase))
                count++;
            int i = Convert.ToInt32(index);
            return i >= 0 && i < count ? new ImgElement() : null;
        }
    }
}

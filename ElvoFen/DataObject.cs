/*
 * Hands a drag over an item to the Windows shell's drag-image helper (CLSID_DragDropHelper), so the
 * dragged file's image follows the cursor. Where the helper can't be created (no shell, Mono) every
 * call does nothing, and no call throws.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ComDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

namespace ElvoFen
{
    public class DataObject
    {
        [ComImport, Guid("4657278B-411B-11D2-839A-00C04FD918D0"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IDropTargetHelper
        {
            void DragEnter(IntPtr hwndTarget, ComDataObject dataObject, ref System.Drawing.Point pt, int effect);
            void DragLeave();
            void DragOver(ref System.Drawing.Point pt, int effect);
            void Drop(ComDataObject dataObject, ref System.Drawing.Point pt, int effect);
            void Show(bool show);
        }

        private IDropTargetHelper mHelper;

        public DataObject()
        {
            // Only Windows has the shell; elsewhere creating a COM class aborts the runtime.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return;
            try
            {
                mHelper = (IDropTargetHelper)Activator.CreateInstance(
                    Type.GetTypeFromCLSID(new Guid("4657278A-411B-11D2-839A-00C04FD918D0")));
            }
            catch
            {
                mHelper = null;
            }
        }

        public void DoShellDragEnter(IntPtr handle, DragEventArgs e, int effect)
        {
            try
            {
                System.Drawing.Point pt = new System.Drawing.Point(e.X, e.Y);
                if (mHelper != null)
                    mHelper.DragEnter(handle, (ComDataObject)e.Data, ref pt, effect);
            }
            catch { }
        }

        public void DoShellDragOver(DragEventArgs e)
        {
            try
            {
                System.Drawing.Point pt = new System.Drawing.Point(e.X, e.Y);
                if (mHelper != null)
                    mHelper.DragOver(ref pt, (int)e.Effect);
            }
            catch { }
        }

        public void DoShellDragDrop(DragEventArgs e)
        {
            try
            {
                System.Drawing.Point pt = new System.Drawing.Point(e.X, e.Y);
                if (mHelper != null)
                    mHelper.Drop((ComDataObject)e.Data, ref pt, (int)e.Effect);
            }
            catch { }
        }

        public void DoShellDragLeave()
        {
            try
            {
                if (mHelper != null)
                    mHelper.DragLeave();
            }
            catch { }
        }
    }
}

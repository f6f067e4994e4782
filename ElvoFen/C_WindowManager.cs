/*
 * Tracks which top-level window has focus by polling from a thread started in the constructor,
 * keeping the current foreground window and the one before it. CheckCurrentWindow runs on that
 * thread and writes the handle fields that the properties and title methods read from the caller's
 * thread, with no locking. StopTracking ends the loop within one polling interval, and Dispose
 * ends it too and clears the handles.
 */
using System.Runtime.InteropServices;

using System.Text;
using System;
using System.Threading;

namespace ElvoFen
{
    public class C_WindowManager : IDisposable
    {
        #region User32 ImportedFunctions

        [DllImport("user32.dll", EntryPoint = "GetWindow", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        public static extern nint GetWindow(nint hWnd, int wFlag);

        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        public static extern nint GetForegroundWindow();

        [DllImport("user32.dll", EntryPoint = "GetWindowText", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int GetWindowText(nint hWnd, StringBuilder Text, int Count);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(int hWnd, uint Msg, int wParam, int lParam);
        #endregion

        private Thread mTrackWindows = null;
        /// <summary>
        /// Set by StopTracking or Dispose and read by the polling loop. Once true it is never
        /// reset, and StartTracking runs only from the constructor, so tracking cannot restart on
        /// the same instance.
        /// </summary>
        private bool mKillThread = false;

        private nint mLastWindowHandle = System.IntPtr.Zero;
        private nint mCurrentWindowHandle = System.IntPtr.Zero;
        private nint mFGWindowHandle = System.IntPtr.Zero;

        public C_WindowManager()
        {
            // The window in the foreground at construction becomes the current one, so
            // LastWinHandle stays zero until the first focus change.
            mCurrentWindowHandle = GetForegroundWindow();
            mLastWindowHandle = System.IntPtr.Zero;
            //we start tracking by default to get the current window.
            StartTracking();
        }

        public nint LastWinHandle
        {
            get { return mLastWindowHandle; }
            set { mLastWindowHandle = value; }
        }

        public nint CurrentWinHandle
        {
            get { return mCurrentWindowHandle; }
            set { mCurrentWindowHandle = value; }
        }

        public void StopTracking()
        {
            try
            {
                mKillThread = true;
            }
            catch
            {
            }
        }

        public string GetLastWindowTitle()
        {
            return GetWindowTitle(mLastWindowHandle);
        }

        public string GetCurrentWindowTitle()
        {
            return GetWindowTitle(mCurrentWindowHandle);
        }

        protected void CheckCurrentWindow()
        {
            try
            {
                mFGWindowHandle = System.IntPtr.Zero;
                //fast loop to check for a change in the foreground/focussed window
                do
                {
                    // Only windows with a non-empty caption are recorded. For example, when focus
                    // moves from A to B, last becomes A and current becomes B; if an untitled
                    // window then takes focus, both stay unchanged. The window whose caption is
                    // checked is the one recorded.
                    mFGWindowHandle = GetForegroundWindow();
                    if (GetWindowTitle(mFGWindowHandle) != null)
                    {
                        if (mFGWindowHandle != mCurrentWindowHandle)
                        {
                            mLastWindowHandle = mCurrentWindowHandle;
                            mCurrentWindowHandle = mFGWindowHandle;
                        }
                    }

                    // Polls every 100 ms, so a focus change that lasts less than that can be
                    // missed.
                    Thread.Sleep(100);
                } while (!mKillThread);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the caption title of a window as a string
        /// </summary>
        /// <param name="hWnd"></param>
        /// <returns></returns>
        public static string GetWindowTitle(nint hWnd)
        {
            // GetWindowText copies at most 255 characters plus the terminating null, so longer
            // captions are cut. A zero return, for an empty caption or an invalid handle, gives
            // null rather than an empty string.
            StringBuilder buffer = new StringBuilder(256);
            if (GetWindowText(hWnd, buffer, 256) > 0)
            {
                return buffer.ToString();
            }
            return null;
        }

        private void StartTracking()
        {
            // A new Thread is a foreground thread by default, so it keeps the process alive until
            // StopTracking ends the loop.
            mTrackWindows = new Thread(CheckCurrentWindow);
            try
            {
                mTrackWindows.Start();
            }
            catch
            {
            }
        }

        public void Dispose()
        {
            try
            {
                mKillThread = true;
                mCurrentWindowHandle = System.IntPtr.Zero;
                mFGWindowHandle = System.IntPtr.Zero;
                mLastWindowHandle = System.IntPtr.Zero;
                mTrackWindows = null;
            }
            catch { }
        }
    }
}

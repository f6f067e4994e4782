/*
 * Provides a full-screen overlay where the user drags a dashed rectangle and gets back a cropped
 * screen image. Load sizes the form and its picture box to the primary screen. MouseDown records
 * the anchor, MouseMove fills an eight-point outline that Paint draws, and MouseUp turns those
 * points into a crop area, crops a fresh screen grab and raises SendPicture and then AddPicture.
 * The mbDown, cancelling and linePoints fields carry state between these handlers, so a drag must
 * run MouseDown, MouseMove and MouseUp in that order. CaptureDesktop sends an uncropped grab
 * instead, while Escape, a double click or a drag with no width or height ends without adding a
 * picture.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Automation;
using System.Windows.Forms;
using Talsatec.Internationalisation;

namespace ElvoFen
{
    /// <summary>
    /// Wraps the UI displayed when capture rectangle is selected
    /// </summary>
    public class frmCaptureRectangle : Form
    {

        #region " FIELDS "
        private bool mbDown;//Capture mode on/off
        private int nOldX;//starting X coordinate as starting point of rectangle
        private int nOldY;//starting Y coordinate as starting point of rectangle
        /// <summary>
        /// Set by a double click or by a release that did not move on one axis. While it is true,
        /// MouseUp sends and adds nothing, and MouseUp clears it again at its end.
        /// </summary>
        private bool cancelling = false;
        /// <summary>
        /// Stores the press point apart from nOldX/nOldY so MouseUp can compare the release point
        /// against it and detect a click without a drag.
        /// </summary>
        private int downX;
        private int downY;
        private int mX;
        private int mY;
        private Pen capturePen;
        /// <summary>
        /// Holds the outline corners in drawing order. Paint hands the whole array to DrawLines, so
        /// every slot must hold either a real corner or zero.
        /// </summary>
        private Point[] linePoints;
        private System.Drawing.Rectangle cropRectangle;
        private Form parentForm;
        /// <summary>
        /// Index passed with each SendPicture call; only CaptureDesktop advances it.
        /// </summary>
        private int imgIndex;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox picRectangle;
        #endregion

        /// <summary>
        /// The parent is kept so MouseUp and the Escape key can bring the main window back after
        /// the overlay hides.
        /// </summary>
        public frmCaptureRectangle(Form parent)
        {
            this.parentForm = parent;
            // Must run before the lines below because it creates pictureBox1 and picRectangle,
            // which the rest of the class uses.
            InitializeComponent();
            this.FormBorderStyle = FormBorderStyle.None;
            //allocate size to array of 7
            linePoints = new Point[7];
            imgIndex = 0;
        }

        #region " EVENTS "
        //Define an event which will be raised when some ui happens in this screen
        public event AddPictureEventHandler AddPicture;
        /// <summary>
        /// Handlers receive the image, its index, and true for a cropped selection or false for a
        /// whole-screen grab.
        /// </summary>
        public event SendPictureEventHandler SendPicture;
        #endregion

        #region " METHODS "
        /// <summary>
        /// Shows the given picture in the picturebox
        /// </summary>
        /// <param name="picBitmap">the picture that will be displayed</param>
        public void ShowPicture(Image picBitmap)
        {
            try
            {
                pictureBox1.Image = picBitmap;
                Show();
                // Cleared after Show so a mouse move before the next press draws no outline from
                // stale anchor values.
                mbDown = false;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Resets the points to null or 0 so that the rectangle on the picture gets erased
        /// </summary>
        public void ResetPoints()
        {
            try
            {
                // Setting every point to zero makes the next Paint draw only a degenerate line at
                // the origin, which is how the old outline disappears.
                for (int i = 0; i < linePoints.Length; i++)
                {
                    linePoints[i].X = 0;
                    linePoints[i].Y = 0;
                }
                // Refresh repaints at once, so the cleared outline is gone before the caller hides
                // or reuses the form.
                pictureBox1.Refresh();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Captures the whole monitor screen
        /// </summary>
        /// <returns><c>true</c>, if desktop was captured, <c>false</c> otherwise.</returns>
        public bool CaptureDesktop()
        {
            // With no SendPicture handler attached, the call throws. The exception lands in the
            // catch, which returns false without advancing imgIndex.
            try
            {
                //Take full screen pic
                SendPicture(CaptureScreen(false), imgIndex, false);
                imgIndex++;
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        //Window functions and enum for handling ui scaling
        [DllImport("user32.dll", EntryPoint = "GetDesktopWindow")]
        private static extern IntPtr GetDesktopWindow();

        /// <summary>
        /// GetDeviceCaps takes a device-context handle and one of the DeviceCap values and returns
        /// that capability of the device.
        /// </summary>
        [DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
        public static extern int GetDeviceCaps(IntPtr hDC, int nIndex);

        public enum DeviceCap : int
        {
            LOGPIXELSX = 88,  // Logical pixels/inch in X
            LOGPIXELSY = 90,  // Logical pixels/inch in Y
        }

        /// <summary>
        /// Crops the img image to the portion given by cropArea
        /// </summary>
        /// <param name="img">the image to be cropped</param>
        /// <param name="cropArea">the area to be cropped</param>
        /// <returns>the cropped image</returns>
        private static Image CropImage(Image img, Rectangle cropArea)
        {
            // The copy is made outside the try, so a failure building it reaches the caller. A
            // failure in Clone instead returns the input image unchanged.
            using (Bitmap bitmap = new Bitmap(img))
            {
                try
                {
                    // Clone keeps only cropArea. For example, a 1920×1080 image with area
                    // (41,51,59,69) yields a 59×69 bitmap.
                    return bitmap.Clone(cropArea, bitmap.PixelFormat);
                }
                catch //Return the original image if cropping fails
                {
                    return img;
                }
            }//end using
        }

        private void pictureBox1_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                // Marks the gesture as cancelled so the MouseUp that ends the double click sends
                // nothing, then hides the overlay.
                cancelling = true;
                this.Hide();
            }
            catch { }
        }

        //Event handlers
        private void pictureBox1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                // Starts a drag. The press point becomes the fixed corner of the outline in
                // nOldX/nOldY and the click-test point in downX/downY.
                mbDown = true;
                mX = e.X;
                mY = e.Y;
                nOldX = e.X;
                nOldY = e.Y;

                downX = e.X;
                downY = e.Y;

                //Clear the previously drawn rectangle in picturebox
                pictureBox1.Refresh();
            }
            catch { }
        }

        private void pictureBox1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // Paint draws whatever linePoints holds on every repaint, including after ResetPoints
            // when all points are zero.
            try
            {
                //draw lines in given color with points
                e.Graphics.DrawLines(capturePen, linePoints);
            }
            catch { }
        }

        private void pictureBox1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                if (mbDown)
                {
                    // The eight points trace a closed rectangle from the anchor (nOldX,nOldY) to
                    // the cursor. The top edge runs 0→1, the right edge 2→3, the bottom edge 4→5
                    // and the left edge 6→7, joined by the zero-length segments 1→2, 3→4 and 5→6.
                    // This fills slots 0 to 7 of the eight-slot array that Load allocates.
                    linePoints[0].X = nOldX;
                    linePoints[0].Y = nOldY;
                    linePoints[1].X = e.X;
                    linePoints[1].Y = nOldY;
                    linePoints[2].X = e.X;
                    linePoints[2].Y = nOldY;
                    linePoints[3].X = e.X;
                    linePoints[3].Y = e.Y;
                    linePoints[4].X = e.X;
                    linePoints[4].Y = e.Y;
                    linePoints[5].X = nOldX;
                    linePoints[5].Y = e.Y;
                    linePoints[6].X = nOldX;
                    linePoints[6].Y = e.Y;
                    linePoints[7].X = nOldX;
                    linePoints[7].Y = nOldY;

                    // Refresh forces Paint now so the outline follows the cursor on every move.
                    pictureBox1.Refresh();
                }
            }
            catch { }
        }

        private void pictureBox1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            bool capturingMouse = false;

            try
            {
                // A release at the press X or the press Y means there is no area on that axis, for
                // example a press at (100,50) and a release at (100,90). The overlay hides and
                // cancelling blocks the send below, but the rest of the method still runs.
                if (e.X == downX || e.Y == downY)
                {
                    cancelling = true;
                    this.Hide();
                }

                #region "Capture the area"
                int xTopLeft; // area to capture
                int yTopLeft; // area to capture
                int xBottomRight; // area to capture
                int yBottomRight; // area to capture

                // The corners come from linePoints as MouseMove last set them, not from the
                // release point. Points 0 to 3 hold both x values and both y values, so taking the
                // min and max gives the rectangle whichever way the drag went. For example, a
                // press at (100,50) with a last move to (40,120) gives top-left (40,50) and
                // bottom-right (100,120).
                xTopLeft = (linePoints[1].X < linePoints[0].X ? linePoints[1].X : linePoints[0].X);
                if (linePoints[2].X < xTopLeft)
                {
                    xTopLeft = linePoints[2].X;
                }
                if (linePoints[3].X < xTopLeft)
                {
                    xTopLeft = linePoints[3].X;
                }

                yTopLeft = (linePoints[1].Y < linePoints[0].Y ? linePoints[1].Y : linePoints[0].Y);
                if (linePoints[2].Y < yTopLeft)
                {
                    yTopLeft = linePoints[2].Y;
                }
                if (linePoints[3].Y < yTopLeft)
                {
                    yTopLeft = linePoints[3].Y;
                }

                xBottomRight = (linePoints[1].X > linePoints[0].X ? linePoints[1].X : linePoints[0].X);
                if (linePoints[2].X > xBottomRight)
                {
                    xBottomRight = linePoints[2].X;
                }
                if (linePoints[3].X > xBottomRight)
                {
                    xBottomRight = linePoints[3].X;
                }

                yBottomRight = (linePoints[1].Y > linePoints[0].Y ? linePoints[1].Y : linePoints[0].Y);
                if (linePoints[2].Y > yBottomRight)
                {
                    yBottomRight = linePoints[2].Y;
                }
                if (linePoints[3].Y > yBottomRight)
                {
                    yBottomRight = linePoints[3].Y;
                }


                if (xTopLeft == xBottomRight)//Left and right are the same
                {
                    xBottomRight++;//Prevent 0 width picture
                }
                if (yTopLeft == yBottomRight)//Top and bottom are the same
                {
                    yBottomRight++;//Prevent 0 height picture
                }

                picRectangle.Image = null;
                Application.DoEvents();
                ////Set the width and height
                picRectangle.Width = Math.Abs(linePoints[1].X - linePoints[0].X);
                // Width comes from points 0 and 1 and height from points 2 and 3. In the example
                // above that is |40−100| = 60 and |120−50| = 70.
                picRectangle.Height = Math.Abs(linePoints[3].Y - linePoints[2].Y);

                // The area starts one pixel right of and below the top-left corner and is one
                // pixel narrower and shorter, so it lies strictly inside the outline. In the
                // example it is (41,51) with size 59×69.
                cropRectangle = new Rectangle(new Point(xTopLeft + 1, yTopLeft + 1), new Size(picRectangle.Width - 1, picRectangle.Height - 1));
                ////!!undraw the line in preparation for the next rectangle
                Graphics gOff = Graphics.FromHwnd(IntPtr.Zero);
                gOff.GetHdc();//Get the device context
                gOff.ReleaseHdc();//A device context left held makes the Graphics fail when it is finalised
                gOff.Dispose();

                pictureBox1.Refresh();
                #endregion

                mbDown = false; //capturing is off

                // Nothing is grabbed when no SendPicture handler is attached or the gesture was
                // cancelled.
                if (SendPicture != null && !cancelling)
                {
                    // Each of these two steps takes its own screen grab and crop, so the preview
                    // in picRectangle and the image sent to handlers come from separate captures.
                    // CaptureScreen also sets picRectangle.Image itself, and the crop then
                    // replaces it. A grab is released once cropped, unless a failed crop returned
                    // the grab itself; the handlers are done with theirs when SendPicture returns.
                    Image grab = CaptureScreen(capturingMouse);
                    picRectangle.Image = CropImage(grab, cropRectangle);
                    if (picRectangle.Image != grab)
                        grab.Dispose();

                    //Add picture to imglist
                    grab = CaptureScreen(capturingMouse);
                    SendPicture(CropImage(grab, cropRectangle), imgIndex, true);
                    grab.Dispose();
                }
                // The parent is shown before the overlay hides, whether the gesture was cancelled
                // or sent.
                parentForm.Visible = true;

                ResetPoints();
                this.Hide();
                // AddPicture fires only for a completed selection, and only after the overlay is
                // hidden and the points reset.
                if (!cancelling && AddPicture != null)
                {
                    AddPicture();
                }
                // Cleared last so the next drag starts uncancelled, whether or not this one sent.
                cancelling = false;
            }
            catch { }
        }

        /// <summary>
        /// Returns the grab from ScreenCapture and also places it in picRectangle. Any exception
        /// yields null instead.
        /// </summary>
        private Image CaptureScreen(bool scale = false)
        {
            try {
                ScreenCapture sc = new ScreenCapture();
                Image img = sc.CaptureScreen(scale);                
                picRectangle.Image = img;
               

                return img;
            }
            catch
            { 
            }
            return null;
        }

        private void frmCaptureRectangle_Deactivate(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// KeyPreview is set in InitializeComponent, so Escape reaches this handler even while
        /// pictureBox1 has focus.
        /// </summary>
        private void frmCaptureRectangle_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Escape)
                {
                    //Prevent a capture and close the form 
                    ResetPoints();
                    this.pictureBox1.Refresh();
                    this.Hide();
                    // Unlike MouseUp, Escape neither sets cancelling nor raises either event. It
                    // only clears the outline and brings the parent back.
                    parentForm.Show();
                }
            }
            catch { }
        }

        /// <summary>
        /// Fits the form and pictureBox1 to the primary screen at (0,0), creates the dashed pen
        /// that Paint uses, and replaces linePoints with an eight-slot array.
        /// </summary>
        private void frmCaptureRectangle_Load(object sender, EventArgs e)
        {
            //Load the primary screen
            cancelling = false;

            this.Left = 0;
            this.Top = 0;
            this.Width = Screen.PrimaryScreen.Bounds.Width;
            this.Height = Screen.PrimaryScreen.Bounds.Height;

            mX = 0;
            mY = 0;

            //Set up the pen for drawing the capture lines
            capturePen = new Pen(Color.Black, 1f);
            capturePen.DashStyle = DashStyle.Dash;

            //Allocate the size to the lines
            linePoints = new Point[8];

            //Resize the picturebox to the window

            pictureBox1.Left = 0;
            pictureBox1.Top = 0;
            pictureBox1.Height = this.Height;
            pictureBox1.Width = this.Width;


        } 

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCaptureRectangle));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.picRectangle = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picRectangle)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Cursor = System.Windows.Forms.Cursors.Cross;
            this.pictureBox1.Location = new System.Drawing.Point(1, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(605, 251);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox1_Paint);
            this.pictureBox1.DoubleClick += new System.EventHandler(this.pictureBox1_DoubleClick);
            this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseDown);
            this.pictureBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseMove);
            this.pictureBox1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseUp);
            // 
            // picRectangle
            // 
            this.picRectangle.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.picRectangle.Location = new System.Drawing.Point(239, 292);
            this.picRectangle.Name = "picRectangle";
            this.picRectangle.Size = new System.Drawing.Size(100, 50);
            this.picRectangle.TabIndex = 1;
            this.picRectangle.TabStop = false;
            this.picRectangle.Visible = false;
            // 
            // frmCaptureRectangle
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(606, 436);
            this.Controls.Add(this.picRectangle);
            this.Controls.Add(this.pictureBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "frmCaptureRectangle";
            this.ShowInTaskbar = false;
            this.Text = "frmCaptureRectangle";
            this.Deactivate += new System.EventHandler(this.frmCaptureRectangle_Deactivate);
            this.Load += new System.EventHandler(this.frmCaptureRectangle_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmCaptureRectangle_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picRectangle)).EndInit();
            this.ResumeLayout(false);
        }

}// END CLASS
}// END NAMESPACE

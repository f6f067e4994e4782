/*
 * Shows a small top-most prompt while recording and reports when the user stops. On first load it
 * is placed at the mouse, its background picture is stretched to fill it and its text is
 * translated through mI18N. Each time it becomes visible it is centred on the cursor. Stop hides
 * the form rather than closing it, so the same instance can be shown again, and then raises
 * StopRecording.
 */
using System;
using System.Windows.Forms;
using Talsatec.Internationalisation;
using System.Drawing;


namespace ElvoFen
{
    public partial class frmRecording : Form
    {
        I18N mI18N;
        private int mIndex;
        public event StopRecordingEventHandler StopRecording;

        public frmRecording(I18N inI18N)
        {

            InitializeComponent();
            mI18N = inI18N;
        }

        public int Index
        {
            get { return mIndex; }
            set { mIndex = value; }
        }
       
        private void frmRecording_Load(object sender, EventArgs e)
        {
            //align this form near to the current mouse position
            this.Location = Control.MousePosition;

            //check placement to make sure form doesn't appear off the edge of the screen
            //to the right edge of the screen
            if (this.Left + this.Width > Screen.FromControl(this).Bounds.Right)
            {
                // Keeps the right edge on screen by comparing with the screen's right edge; for
                // example, a 250-wide form at x 1800 on a 1920-wide screen moves to x 1670.
                this.Left = Screen.FromControl(this).Bounds.Right - this.Width;
            }

            try
            {
                picRecord.Width = this.Width;
                picRecord.Height = this.Height;
                picRecord.Top = 0;
                picRecord.Left = 0;
                //align text centre for the recording label
                lblRecording.TextAlign = ContentAlignment.MiddleCenter;
                //align the stop button to the centre
                btnStop.Left = picRecord.Width / 2 - btnStop.Width / 2;

                //translate all the form controls
                lblRecording.Text = mI18N["Recording"] + "...";
                this.Text = mI18N["Recording"] + "...";
                this.btnStop.Text = mI18N["Stop"];
                this.Update();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Escape triggers this too, because btnStop is the form's CancelButton; the event is
        /// raised only when a handler is attached.
        /// </summary>
        private void btnStop_Click(object sender, EventArgs e)
        {
            //hide this form
            this.Hide();

            //tell the capture form to stop recording
            if (StopRecording != null)
                StopRecording();
        }

        private void frmRecording_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                // Uses integer halves of the size, so a 250 by 150 form appears with its top-left
                // corner 125 pixels left of and 75 above the cursor.
                Point offset = new Point(-this.Width/2, -this.Height/2);
                Point newLocation = System.Windows.Forms.Cursor.Position;
                newLocation.Offset(offset);
                this.Location = newLocation;
            }
        }
        
    }
}

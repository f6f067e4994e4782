/*
 * Shows a small always-on-top notice with the start of the last captured text for two seconds.
 * Load sets the translated heading. Load and every change to visible call ShowFormText, which
 * fills the label and starts the timer. The timer's first tick stops it, hides the form and asks
 * the main window to update its scroll position, while closing the form calls NotifyScrollUpdate
 * instead. The parent passed in must be a frmElvoFen, because both paths cast to it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Talsatec.Internationalisation;

namespace ElvoFen
{
    /// <summary>
    /// Wraps the captured notice that is shown when the pictures replaces the text on the item text bubble
    /// </summary>
    public class frmCaptured : Form
    {

        //Fields
        I18N mI18N;
        Form mParentForm;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblConfirm;
        private System.Windows.Forms.Label lblText;
        private System.Windows.Forms.PictureBox picConfirm;
        private System.Windows.Forms.Timer tmrCaptured;
        //Methods
        public frmCaptured(I18N inI18N, Form inParentForm)
        {
            InitializeComponent();

            mI18N = inI18N;
            mParentForm = inParentForm;
            //The ElvoFen Captures form will always be on top
            TopMost = true;
        }

        private void frmCaptured_Load(object sender, EventArgs e)
        {
            try
            {
                this.StartPosition = FormStartPosition.CenterScreen;
                // If the translation lookup throws, the catch still fills the text and starts the
                // timer, leaving the designer heading in place.
                this.lblConfirm.Text = mI18N["ElvoFen has captured:"];
                ShowFormText();
            }
            catch
            {
                ShowFormText();
            }
        }


        private void tmrCaptured_Tick(object sender, EventArgs e)
        {
            try
            {
                // Disabling the timer first makes it one-shot, so it fires once per showing, 2000
                // ms after ShowFormText enabled it.
                tmrCaptured.Enabled = false;
                this.Hide();
                ((frmElvoFen)mParentForm).UpdateScrollPosition();
            }
            catch { }
        }

        private void frmCaptured_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.Visible)
                {
                    ShowFormText();
                }
            }
            catch { }
        }

        private void frmCaptured_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                tmrCaptured.Enabled = false;
                this.Hide();
                ((frmElvoFen)mParentForm).NotifyScrollUpdate();
            }
            catch { }
        }

        private void ShowFormText()
        {
            try
            {
                // Text longer than 70 characters is cut to its first 70, trimmed and followed by
                // "...". A 100-character text shows 70 characters plus "...", while a 70-character
                // text is only trimmed.
                lblText.Text = (frmElvoFen.GetLastText().Length > 70 ? frmElvoFen.GetLastText().Substring(0, 70).Trim() + "..." : frmElvoFen.GetLastText().Trim());
                // Enabling the timer here restarts the countdown each time the notice is shown.
                tmrCaptured.Enabled = true;
            }
            catch { }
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCaptured));
            this.lblConfirm = new System.Windows.Forms.Label();
            this.lblText = new System.Windows.Forms.Label();
            this.picConfirm = new System.Windows.Forms.PictureBox();
            this.tmrCaptured = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.picConfirm)).BeginInit();
            this.SuspendLayout();
            // 
            // lblConfirm
            // 
            this.lblConfirm.AutoSize = true;
            this.lblConfirm.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.lblConfirm.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblConfirm.Location = new System.Drawing.Point(121, 9);
            this.lblConfirm.Name = "lblConfirm";
            this.lblConfirm.Size = new System.Drawing.Size(166, 16);
            this.lblConfirm.TabIndex = 0;
            this.lblConfirm.Text = "ElvoFen has captured:";
            this.lblConfirm.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblText
            // 
            this.lblText.AutoSize = true;
            this.lblText.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.lblText.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblText.Location = new System.Drawing.Point(61, 43);
            this.lblText.MaximumSize = new System.Drawing.Size(292, 90);
            this.lblText.MinimumSize = new System.Drawing.Size(292, 40);
            this.lblText.Name = "lblText";
            this.lblText.Size = new System.Drawing.Size(292, 40);
            this.lblText.TabIndex = 1;
            this.lblText.Text = "some text";
            this.lblText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // picConfirm
            // 
            this.picConfirm.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.picConfirm.Image = ((System.Drawing.Image)(resources.GetObject("picConfirm.Image")));
            this.picConfirm.Location = new System.Drawing.Point(14, 22);
            this.picConfirm.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.picConfirm.Name = "picConfirm";
            this.picConfirm.Size = new System.Drawing.Size(41, 44);
            this.picConfirm.TabIndex = 2;
            this.picConfirm.TabStop = false;
            // 
            // tmrCaptured
            // 
            this.tmrCaptured.Interval = 2000;
            this.tmrCaptured.Tick += new System.EventHandler(this.tmrCaptured_Tick);
            // 
            // frmCaptured
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.ClientSize = new System.Drawing.Size(391, 138);
            this.ControlBox = false;
            this.Controls.Add(this.picConfirm);
            this.Controls.Add(this.lblText);
            this.Controls.Add(this.lblConfirm);
            this.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximumSize = new System.Drawing.Size(409, 183);
            this.Name = "frmCaptured";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmCaptured_FormClosing);
            this.Load += new System.EventHandler(this.frmCaptured_Load);
            this.VisibleChanged += new System.EventHandler(this.frmCaptured_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.picConfirm)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }


    }
}

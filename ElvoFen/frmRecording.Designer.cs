namespace ElvoFen
{
    partial class frmRecording
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmRecording));
            this.btnStop = new System.Windows.Forms.Button();
            this.lblRecording = new System.Windows.Forms.Label();
            this.picRecord = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.picRecord)).BeginInit();
            this.SuspendLayout();
            // 
            // btnStop
            // 
            this.btnStop.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnStop.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnStop.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnStop.Location = new System.Drawing.Point(78, 61);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(93, 30);
            this.btnStop.TabIndex = 0;
            this.btnStop.Text = "Stop";
            this.btnStop.UseVisualStyleBackColor = false;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // lblRecording
            // 
            this.lblRecording.AutoSize = true;
            this.lblRecording.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.lblRecording.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRecording.Location = new System.Drawing.Point(85, 26);
            this.lblRecording.Name = "lblRecording";
            this.lblRecording.Size = new System.Drawing.Size(77, 16);
            this.lblRecording.TabIndex = 1;
            this.lblRecording.Text = "Recording...";
            this.lblRecording.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // picRecord
            // 
            this.picRecord.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.picRecord.Location = new System.Drawing.Point(-7, -29);
            this.picRecord.Name = "picRecord";
            this.picRecord.Size = new System.Drawing.Size(258, 144);
            this.picRecord.TabIndex = 2;
            this.picRecord.TabStop = false;
            // 
            // frmRecording
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnStop;
            this.ClientSize = new System.Drawing.Size(243, 111);
            this.ControlBox = false;
            this.Controls.Add(this.lblRecording);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.picRecord);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmRecording";
            this.ShowInTaskbar = false;
            this.Text = "Recording";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.frmRecording_Load);
            this.VisibleChanged += new System.EventHandler(this.frmRecording_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.picRecord)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.Label lblRecording;
        private System.Windows.Forms.PictureBox picRecord;
    }
}

namespace ElvoFen
{
    partial class CaptureItem
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.RichTextBox TextArea;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Button btnMore;
        private System.Windows.Forms.Panel panBGPanel;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem tsMCopy;
        private System.Windows.Forms.ToolStripMenuItem tsMDelete;
        private System.Windows.Forms.ToolStripMenuItem tsMIndent;
        private System.Windows.Forms.ToolStripMenuItem tsMOutdent;
        private System.Windows.Forms.ToolStripMenuItem tsMMoveItem;
        private System.Windows.Forms.ToolStripMenuItem tsMSendItem;
        private System.Windows.Forms.ToolStripMenuItem tsMAudioNote;
        private System.Windows.Forms.ToolStripMenuItem tsMViewSource;
        private System.Windows.Forms.ToolStripMenuItem tsMToTop;
        private System.Windows.Forms.ToolStripMenuItem tsMUp;
        private System.Windows.Forms.ToolStripMenuItem tsMDown;
        private System.Windows.Forms.ToolStripMenuItem tsMToBottom;
        private System.Windows.Forms.ToolStripMenuItem tsMMWord;
        private System.Windows.Forms.ToolStripMenuItem tsMMPower;
        private System.Windows.Forms.ToolStripMenuItem tsMClipboard;
        private System.Windows.Forms.ToolStripMenuItem tsMRecord;
        private System.Windows.Forms.ToolStripMenuItem tsMPlay;
        private System.Windows.Forms.ToolStripMenuItem tsMStop;
        private System.Windows.Forms.ToolStripMenuItem tsMSaveAs;
        private System.Windows.Forms.ToolStripMenuItem tsMDeleteAudio;
        private System.Windows.Forms.PictureBox picIndent;
        private System.Windows.Forms.Timer tmrDragUpdate;
        private System.Windows.Forms.ToolStripMenuItem tsMPaste;
        private System.ComponentModel.BackgroundWorker bgWorker;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Timer tmrCheckMousePos;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CaptureItem));
            this.TextArea = new System.Windows.Forms.RichTextBox();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnMore = new System.Windows.Forms.Button();
            this.panBGPanel = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.picIndent = new System.Windows.Forms.PictureBox();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsMCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMIndent = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMOutdent = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMMoveItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMToTop = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMUp = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMDown = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMToBottom = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMSendItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMMWord = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMMPower = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMClipboard = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMAudioNote = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMRecord = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMPlay = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMStop = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMSaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMDeleteAudio = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMViewSource = new System.Windows.Forms.ToolStripMenuItem();
            this.tmrDragUpdate = new System.Windows.Forms.Timer(this.components);
            this.bgWorker = new System.ComponentModel.BackgroundWorker();
            this.tmrCheckMousePos = new System.Windows.Forms.Timer(this.components);
            this.panBGPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picIndent)).BeginInit();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // TextArea
            // 
            this.TextArea.DetectUrls = false;
            this.TextArea.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TextArea.Location = new System.Drawing.Point(0, 0);
            this.TextArea.MinimumSize = new System.Drawing.Size(200, 138);
            this.TextArea.Name = "TextArea";
            this.TextArea.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical;
            this.TextArea.Size = new System.Drawing.Size(429, 138);
            this.TextArea.TabIndex = 0;
            this.TextArea.Text = " ";
            this.TextArea.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.TextArea_LinkClicked);
            this.TextArea.SelectionChanged += new System.EventHandler(this.TextArea_SelectionChanged);
            this.TextArea.ClientSizeChanged += new System.EventHandler(this.Text_ClientSizeChanged);
            this.TextArea.TextChanged += new System.EventHandler(this.TextArea_TextChanged);
            this.TextArea.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TextArea_KeyDown);
            this.TextArea.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TextArea_MouseDown);
            this.TextArea.MouseUp += new System.Windows.Forms.MouseEventHandler(this.TextArea_MouseUp);
            this.TextArea.Resize += new System.EventHandler(this.TextArea_Resize);
            // 
            // btnDelete
            // 
            this.btnDelete.Image = ((System.Drawing.Image)(resources.GetObject("btnDelete.Image")));
            this.btnDelete.Location = new System.Drawing.Point(397, 3);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(18, 18);
            this.btnDelete.TabIndex = 1;
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnMore
            // 
            this.btnMore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMore.Image = ((System.Drawing.Image)(resources.GetObject("btnMore.Image")));
            this.btnMore.Location = new System.Drawing.Point(1184, 3);
            this.btnMore.Name = "btnMore";
            this.btnMore.Size = new System.Drawing.Size(18, 18);
            this.btnMore.TabIndex = 2;
            this.btnMore.UseVisualStyleBackColor = true;
            this.btnMore.Click += new System.EventHandler(this.btnMore_Click);
            // 
            // panBGPanel
            // 
            this.panBGPanel.AutoScroll = true;
            this.panBGPanel.AutoSize = true;
            this.panBGPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panBGPanel.Controls.Add(this.pictureBox1);
            this.panBGPanel.Controls.Add(this.picIndent);
            this.panBGPanel.Controls.Add(this.btnDelete);
            this.panBGPanel.Controls.Add(this.btnMore);
            this.panBGPanel.Controls.Add(this.TextArea);
            this.panBGPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panBGPanel.Location = new System.Drawing.Point(0, 0);
            this.panBGPanel.Name = "panBGPanel";
            this.panBGPanel.Size = new System.Drawing.Size(293, 141);
            this.panBGPanel.TabIndex = 3;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(421, 3);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(8, 8);
            this.pictureBox1.TabIndex = 4;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Visible = false;
            // 
            // picIndent
            // 
            this.picIndent.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.picIndent.Enabled = false;
            this.picIndent.Image = ((System.Drawing.Image)(resources.GetObject("picIndent.Image")));
            this.picIndent.Location = new System.Drawing.Point(0, 0);
            this.picIndent.Name = "picIndent";
            this.picIndent.Size = new System.Drawing.Size(27, 138);
            this.picIndent.TabIndex = 3;
            this.picIndent.TabStop = false;
            this.picIndent.Visible = false;
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsMCopy,
            this.tsMPaste,
            this.tsMDelete,
            this.tsMIndent,
            this.tsMOutdent,
            this.tsMMoveItem,
            this.tsMSendItem,
            this.tsMAudioNote,
            this.tsMViewSource});
            this.contextMenuStrip.Name = "contextMoreStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(212, 224);
            // 
            // tsMCopy
            // 
            this.tsMCopy.Image = ((System.Drawing.Image)(resources.GetObject("tsMCopy.Image")));
            this.tsMCopy.Name = "tsMCopy";
            this.tsMCopy.Size = new System.Drawing.Size(211, 22);
            this.tsMCopy.Text = "Copy";
            this.tsMCopy.Click += new System.EventHandler(this.tsMCopy_Click);
            // 
            // tsMPaste
            // 
            this.tsMPaste.Image = ((System.Drawing.Image)(resources.GetObject("tsMPaste.Image")));
            this.tsMPaste.Name = "tsMPaste";
            this.tsMPaste.Size = new System.Drawing.Size(211, 22);
            this.tsMPaste.Text = "Paste";
            this.tsMPaste.Click += new System.EventHandler(this.tsMPaste_Click);
            // 
            // tsMDelete
            // 
            this.tsMDelete.Image = ((System.Drawing.Image)(resources.GetObject("tsMDelete.Image")));
            this.tsMDelete.Name = "tsMDelete";
            this.tsMDelete.Size = new System.Drawing.Size(211, 22);
            this.tsMDelete.Text = "Delete";
            this.tsMDelete.Click += new System.EventHandler(this.tsMDelete_Click);
            // 
            // tsMIndent
            // 
            this.tsMIndent.Image = ((System.Drawing.Image)(resources.GetObject("tsMIndent.Image")));
            this.tsMIndent.Name = "tsMIndent";
            this.tsMIndent.Size = new System.Drawing.Size(211, 22);
            this.tsMIndent.Text = "Indent";
            this.tsMIndent.Click += new System.EventHandler(this.tsMIndent_Click);
            // 
            // tsMOutdent
            // 
            this.tsMOutdent.Image = ((System.Drawing.Image)(resources.GetObject("tsMOutdent.Image")));
            this.tsMOutdent.Name = "tsMOutdent";
            this.tsMOutdent.Size = new System.Drawing.Size(211, 22);
            this.tsMOutdent.Text = "Outdent";
            this.tsMOutdent.Click += new System.EventHandler(this.tsMOutdent_Click);
            // 
            // tsMMoveItem
            // 
            this.tsMMoveItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsMToTop,
            this.tsMUp,
            this.tsMDown,
            this.tsMToBottom});
            this.tsMMoveItem.Image = ((System.Drawing.Image)(resources.GetObject("tsMMoveItem.Image")));
            this.tsMMoveItem.Name = "tsMMoveItem";
            this.tsMMoveItem.Size = new System.Drawing.Size(211, 22);
            this.tsMMoveItem.Text = "Move item";
            // 
            // tsMToTop
            // 
            this.tsMToTop.Image = ((System.Drawing.Image)(resources.GetObject("tsMToTop.Image")));
            this.tsMToTop.Name = "tsMToTop";
            this.tsMToTop.Size = new System.Drawing.Size(152, 22);
            this.tsMToTop.Text = "To top";
            this.tsMToTop.Click += new System.EventHandler(this.tsMToTop_Click);
            // 
            // tsMUp
            // 
            this.tsMUp.Image = ((System.Drawing.Image)(resources.GetObject("tsMUp.Image")));
            this.tsMUp.Name = "tsMUp";
            this.tsMUp.Size = new System.Drawing.Size(152, 22);
            this.tsMUp.Text = "Up";
            this.tsMUp.Click += new System.EventHandler(this.tsMUp_Click);
            // 
            // tsMDown
            // 
            this.tsMDown.Image = ((System.Drawing.Image)(resources.GetObject("tsMDown.Image")));
            this.tsMDown.Name = "tsMDown";
            this.tsMDown.Size = new System.Drawing.Size(152, 22);
            this.tsMDown.Text = "Down";
            this.tsMDown.Click += new System.EventHandler(this.tsMDown_Click);
            // 
            // tsMToBottom
            // 
            this.tsMToBottom.Image = ((System.Drawing.Image)(resources.GetObject("tsMToBottom.Image")));
            this.tsMToBottom.Name = "tsMToBottom";
            this.tsMToBottom.Size = new System.Drawing.Size(152, 22);
            this.tsMToBottom.Text = "To bottom";
            this.tsMToBottom.Click += new System.EventHandler(this.tsMToBottom_Click);
            // 
            // tsMSendItem
            // 
            this.tsMSendItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsMMWord,
            this.tsMMPower,
            this.tsMClipboard});
            this.tsMSendItem.Image = ((System.Drawing.Image)(resources.GetObject("tsMSendItem.Image")));
            this.tsMSendItem.Name = "tsMSendItem";
            this.tsMSendItem.Size = new System.Drawing.Size(211, 22);
            this.tsMSendItem.Text = "Send item to the current...";
            // 
            // tsMMWord
            // 
            this.tsMMWord.Image = ((System.Drawing.Image)(resources.GetObject("tsMMWord.Image")));
            this.tsMMWord.Name = "tsMMWord";
            this.tsMMWord.Size = new System.Drawing.Size(258, 22);
            this.tsMMWord.Text = "Microsoft Word document";
            this.tsMMWord.Click += new System.EventHandler(this.tsMMWord_Click);
            // 
            // tsMMPower
            // 
            this.tsMMPower.Image = ((System.Drawing.Image)(resources.GetObject("tsMMPower.Image")));
            this.tsMMPower.Name = "tsMMPower";
            this.tsMMPower.Size = new System.Drawing.Size(258, 22);
            this.tsMMPower.Text = "Microsoft PowerPoint presentation";
            this.tsMMPower.Click += new System.EventHandler(this.tsMMPower_Click);
            // 
            // tsMClipboard
            // 
            this.tsMClipboard.Image = ((System.Drawing.Image)(resources.GetObject("tsMClipboard.Image")));
            this.tsMClipboard.Name = "tsMClipboard";
            this.tsMClipboard.Size = new System.Drawing.Size(258, 22);
            this.tsMClipboard.Text = "Clipboard";
            this.tsMClipboard.Click += new System.EventHandler(this.tsMClipboard_Click);
            // 
            // tsMAudioNote
            // 
            this.tsMAudioNote.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsMRecord,
            this.tsMPlay,
            this.tsMStop,
            this.tsMSaveAs,
            this.tsMDeleteAudio});
            this.tsMAudioNote.Image = ((System.Drawing.Image)(resources.GetObject("tsMAudioNote.Image")));
            this.tsMAudioNote.Name = "tsMAudioNote";
            this.tsMAudioNote.Size = new System.Drawing.Size(211, 22);
            this.tsMAudioNote.Text = "Audio note";
            // 
            // tsMRecord
            // 
            this.tsMRecord.Image = ((System.Drawing.Image)(resources.GetObject("tsMRecord.Image")));
            this.tsMRecord.Name = "tsMRecord";
            this.tsMRecord.Size = new System.Drawing.Size(152, 22);
            this.tsMRecord.Text = "Record";
            this.tsMRecord.Click += new System.EventHandler(this.tsMRecord_Click);
            // 
            // tsMPlay
            // 
            this.tsMPlay.Image = ((System.Drawing.Image)(resources.GetObject("tsMPlay.Image")));
            this.tsMPlay.Name = "tsMPlay";
            this.tsMPlay.Size = new System.Drawing.Size(152, 22);
            this.tsMPlay.Text = "Play";
            this.tsMPlay.Click += new System.EventHandler(this.tsMPlay_Click);
            // 
            // tsMStop
            // 
            this.tsMStop.Image = ((System.Drawing.Image)(resources.GetObject("tsMStop.Image")));
            this.tsMStop.Name = "tsMStop";
            this.tsMStop.Size = new System.Drawing.Size(152, 22);
            this.tsMStop.Text = "Stop";
            this.tsMStop.Click += new System.EventHandler(this.tsMStop_Click);
            // 
            // tsMSaveAs
            // 
            this.tsMSaveAs.Image = ((System.Drawing.Image)(resources.GetObject("tsMSaveAs.Image")));
            this.tsMSaveAs.Name = "tsMSaveAs";
            this.tsMSaveAs.Size = new System.Drawing.Size(152, 22);
            this.tsMSaveAs.Text = "Save as file";
            this.tsMSaveAs.Click += new System.EventHandler(this.tsMSaveAs_Click);
            // 
            // tsMDeleteAudio
            // 
            this.tsMDeleteAudio.Image = ((System.Drawing.Image)(resources.GetObject("tsMDeleteAudio.Image")));
            this.tsMDeleteAudio.Name = "tsMDeleteAudio";
            this.tsMDeleteAudio.Size = new System.Drawing.Size(152, 22);
            this.tsMDeleteAudio.Text = "Delete";
            this.tsMDeleteAudio.Click += new System.EventHandler(this.tsMDeleteAudio_Click);
            // 
            // tsMViewSource
            // 
            this.tsMViewSource.Image = ((System.Drawing.Image)(resources.GetObject("tsMViewSource.Image")));
            this.tsMViewSource.Name = "tsMViewSource";
            this.tsMViewSource.Size = new System.Drawing.Size(211, 22);
            this.tsMViewSource.Text = "View source";
            this.tsMViewSource.Click += new System.EventHandler(this.tsMViewSource_Click);
            // 
            // tmrDragUpdate
            // 
            this.tmrDragUpdate.Interval = 50;
            this.tmrDragUpdate.Tick += new System.EventHandler(this.tmrDragUpdate_Tick);
            // 
            // tmrCheckMousePos
            // 
            this.tmrCheckMousePos.Interval = 10;
            this.tmrCheckMousePos.Tick += new System.EventHandler(this.tmrCheckMousePos_Tick);
            // 
            // CaptureItem
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.panBGPanel);
            this.Name = "CaptureItem";
            this.Size = new System.Drawing.Size(293, 141);
            this.DragLeave += new System.EventHandler(this.CaptureItem_DragLeave);
            this.panBGPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picIndent)).EndInit();
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}

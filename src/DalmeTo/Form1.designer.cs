namespace DalmeTo
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuRefresh = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuBigImages = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSmallImages = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuChooseCOMport = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuChooseCOMAuto = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.serialPort1 = new System.IO.Ports.SerialPort(this.components);
            this.Command_centre = new System.Windows.Forms.Timer(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.logger = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuOpenInNotepad = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuMakeWriteOnly = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDeleteFile = new System.Windows.Forms.ToolStripMenuItem();
            this.lblSpace = new System.Windows.Forms.Label();
            this.status_panel = new System.Windows.Forms.Panel();
            this.status_label = new System.Windows.Forms.Label();
            this.progressBar2 = new System.Windows.Forms.ProgressBar();
            this.listView1 = new System.Windows.Forms.ListView();
            this.contextMenuStrip2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.status_panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip2
            // 
            this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuRefresh,
            this.toolStripMenuItem2,
            this.mnuBigImages,
            this.mnuSmallImages,
            this.toolStripSeparator1,
            this.mnuChooseCOMport,
            this.toolStripSeparator2,
            this.mnuAbout});
            this.contextMenuStrip2.Name = "contextMenuStrip2";
            this.contextMenuStrip2.Size = new System.Drawing.Size(211, 164);
            // 
            // mnuRefresh
            // 
            this.mnuRefresh.Name = "mnuRefresh";
            this.mnuRefresh.Size = new System.Drawing.Size(210, 24);
            this.mnuRefresh.Text = "Обновить";
            this.mnuRefresh.Click += new System.EventHandler(this.mnuRefresh_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(207, 6);
            // 
            // mnuBigImages
            // 
            this.mnuBigImages.Name = "mnuBigImages";
            this.mnuBigImages.Size = new System.Drawing.Size(210, 24);
            this.mnuBigImages.Text = "Большие иконки";
            this.mnuBigImages.Click += new System.EventHandler(this.mnuBigImages_Click);
            // 
            // mnuSmallImages
            // 
            this.mnuSmallImages.Name = "mnuSmallImages";
            this.mnuSmallImages.Size = new System.Drawing.Size(210, 24);
            this.mnuSmallImages.Text = "Маленькие иконки";
            this.mnuSmallImages.Click += new System.EventHandler(this.mnuSmallImages_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(207, 6);
            // 
            // mnuChooseCOMport
            // 
            this.mnuChooseCOMport.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuChooseCOMAuto});
            this.mnuChooseCOMport.Name = "mnuChooseCOMport";
            this.mnuChooseCOMport.Size = new System.Drawing.Size(210, 24);
            this.mnuChooseCOMport.Text = "Выбор COM-порта";
            // 
            // mnuChooseCOMAuto
            // 
            this.mnuChooseCOMAuto.Checked = true;
            this.mnuChooseCOMAuto.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mnuChooseCOMAuto.Name = "mnuChooseCOMAuto";
            this.mnuChooseCOMAuto.Size = new System.Drawing.Size(184, 24);
            this.mnuChooseCOMAuto.Text = "Автоматически";
            this.mnuChooseCOMAuto.Click += new System.EventHandler(this.mnuChooseCOMAuto_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(207, 6);
            // 
            // mnuAbout
            // 
            this.mnuAbout.Name = "mnuAbout";
            this.mnuAbout.Size = new System.Drawing.Size(210, 24);
            this.mnuAbout.Text = "О программе...";
            this.mnuAbout.Click += new System.EventHandler(this.mnuAbout_Click);
            // 
            // serialPort1
            // 
            this.serialPort1.BaudRate = 115200;
            this.serialPort1.ReadBufferSize = 2048;
            this.serialPort1.WriteBufferSize = 512;
            this.serialPort1.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(this.serialPort1_DataReceived);
            // 
            // Command_centre
            // 
            this.Command_centre.Enabled = true;
            this.Command_centre.Tick += new System.EventHandler(this.Command_centre_Tick);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.logger);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Location = new System.Drawing.Point(397, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(200, 337);
            this.panel1.TabIndex = 2;
            this.panel1.Visible = false;
            // 
            // logger
            // 
            this.logger.Location = new System.Drawing.Point(0, 58);
            this.logger.Margin = new System.Windows.Forms.Padding(4);
            this.logger.Multiline = true;
            this.logger.Name = "logger";
            this.logger.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.logger.Size = new System.Drawing.Size(195, 278);
            this.logger.TabIndex = 7;
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label2.ForeColor = System.Drawing.Color.Black;
            this.label2.Location = new System.Drawing.Point(4, 11);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(192, 22);
            this.label2.TabIndex = 3;
            this.label2.Text = "Статус:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.ForeColor = System.Drawing.Color.Gray;
            this.label1.Location = new System.Drawing.Point(4, 32);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(192, 22);
            this.label1.TabIndex = 2;
            this.label1.Text = "Searching...";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // progressBar1
            // 
            this.progressBar1.ContextMenuStrip = this.contextMenuStrip2;
            this.progressBar1.ForeColor = System.Drawing.Color.Green;
            this.progressBar1.Location = new System.Drawing.Point(121, 310);
            this.progressBar1.Margin = new System.Windows.Forms.Padding(4);
            this.progressBar1.Maximum = 1000;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(263, 25);
            this.progressBar1.Step = 5;
            this.progressBar1.TabIndex = 3;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuOpen,
            this.mnuOpenInNotepad,
            this.mnuCopy,
            this.mnuPaste,
            this.mnuMakeWriteOnly,
            this.mnuDeleteFile});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(225, 148);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // mnuOpen
            // 
            this.mnuOpen.Name = "mnuOpen";
            this.mnuOpen.Size = new System.Drawing.Size(224, 24);
            this.mnuOpen.Text = "Открыть";
            this.mnuOpen.Click += new System.EventHandler(this.mnuOpen_Click);
            // 
            // mnuOpenInNotepad
            // 
            this.mnuOpenInNotepad.Name = "mnuOpenInNotepad";
            this.mnuOpenInNotepad.Size = new System.Drawing.Size(224, 24);
            this.mnuOpenInNotepad.Text = "Открыть в блокноте";
            this.mnuOpenInNotepad.Click += new System.EventHandler(this.mnuOpenInNotepad_Click);
            // 
            // mnuCopy
            // 
            this.mnuCopy.Name = "mnuCopy";
            this.mnuCopy.Size = new System.Drawing.Size(224, 24);
            this.mnuCopy.Text = "Копировать";
            this.mnuCopy.Click += new System.EventHandler(this.mnuCopy_Click);
            // 
            // mnuPaste
            // 
            this.mnuPaste.Name = "mnuPaste";
            this.mnuPaste.Size = new System.Drawing.Size(224, 24);
            this.mnuPaste.Text = "Вставить";
            this.mnuPaste.Click += new System.EventHandler(this.mnuPaste_Click);
            // 
            // mnuMakeWriteOnly
            // 
            this.mnuMakeWriteOnly.Name = "mnuMakeWriteOnly";
            this.mnuMakeWriteOnly.Size = new System.Drawing.Size(224, 24);
            this.mnuMakeWriteOnly.Text = "Защитить от чтения...";
            this.mnuMakeWriteOnly.Click += new System.EventHandler(this.mnuMakeWriteOnly_Click);
            // 
            // mnuDeleteFile
            // 
            this.mnuDeleteFile.Name = "mnuDeleteFile";
            this.mnuDeleteFile.Size = new System.Drawing.Size(224, 24);
            this.mnuDeleteFile.Text = "Удалить...";
            this.mnuDeleteFile.Click += new System.EventHandler(this.mnuDeleteFile_Click);
            // 
            // lblSpace
            // 
            this.lblSpace.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblSpace.ContextMenuStrip = this.contextMenuStrip2;
            this.lblSpace.Location = new System.Drawing.Point(0, 310);
            this.lblSpace.Margin = new System.Windows.Forms.Padding(0);
            this.lblSpace.Name = "lblSpace";
            this.lblSpace.Size = new System.Drawing.Size(117, 25);
            this.lblSpace.TabIndex = 4;
            this.lblSpace.Text = "Меню";
            this.lblSpace.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblSpace.Click += new System.EventHandler(this.lblSpace_Click);
            // 
            // status_panel
            // 
            this.status_panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.status_panel.Controls.Add(this.status_label);
            this.status_panel.Controls.Add(this.progressBar2);
            this.status_panel.Location = new System.Drawing.Point(160, 106);
            this.status_panel.Margin = new System.Windows.Forms.Padding(4);
            this.status_panel.Name = "status_panel";
            this.status_panel.Size = new System.Drawing.Size(353, 80);
            this.status_panel.TabIndex = 5;
            this.status_panel.Visible = false;
            // 
            // status_label
            // 
            this.status_label.Location = new System.Drawing.Point(24, 15);
            this.status_label.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.status_label.Name = "status_label";
            this.status_label.Size = new System.Drawing.Size(307, 22);
            this.status_label.TabIndex = 1;
            this.status_label.Text = "Чтение...";
            this.status_label.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // progressBar2
            // 
            this.progressBar2.ForeColor = System.Drawing.Color.SteelBlue;
            this.progressBar2.Location = new System.Drawing.Point(23, 41);
            this.progressBar2.Margin = new System.Windows.Forms.Padding(4);
            this.progressBar2.Name = "progressBar2";
            this.progressBar2.Size = new System.Drawing.Size(308, 20);
            this.progressBar2.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar2.TabIndex = 0;
            this.progressBar2.Value = 20;
            // 
            // listView1
            // 
            this.listView1.AllowDrop = true;
            this.listView1.Enabled = false;
            this.listView1.Location = new System.Drawing.Point(0, 0);
            this.listView1.Margin = new System.Windows.Forms.Padding(4);
            this.listView1.Name = "listView1";
            this.listView1.ShowItemToolTips = true;
            this.listView1.Size = new System.Drawing.Size(383, 302);
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.List;
            this.listView1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.listView1_MouseClick);
            this.listView1.DragDrop += new System.Windows.Forms.DragEventHandler(this.listView1_DragDrop);
            this.listView1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listView1_MouseDown);
            this.listView1.DragEnter += new System.Windows.Forms.DragEventHandler(this.listView1_DragEnter);
            this.listView1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listView1_KeyDown);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(615, 348);
            this.Controls.Add(this.status_panel);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.lblSpace);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.progressBar1);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "Form1";
            this.Text = "ZENVIRIX Explorer v1.2";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.Resize += new System.EventHandler(this.Form1_Resize);
            this.contextMenuStrip2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.status_panel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.IO.Ports.SerialPort serialPort1;
        private System.Windows.Forms.Timer Command_centre;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem mnuDeleteFile;
        private System.Windows.Forms.ToolStripMenuItem mnuMakeWriteOnly;
        private System.Windows.Forms.ToolStripMenuItem mnuCopy;
        private System.Windows.Forms.Label lblSpace;
        private System.Windows.Forms.TextBox logger;
        private System.Windows.Forms.Panel status_panel;
        private System.Windows.Forms.ProgressBar progressBar2;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip2;
        private System.Windows.Forms.ToolStripMenuItem mnuRefresh;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem mnuAbout;
        private System.Windows.Forms.ToolStripMenuItem mnuOpen;
        private System.Windows.Forms.ToolStripMenuItem mnuOpenInNotepad;
        public System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ToolStripMenuItem mnuBigImages;
        private System.Windows.Forms.ToolStripMenuItem mnuSmallImages;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem mnuPaste;
        public System.Windows.Forms.Label status_label;
        private System.Windows.Forms.ToolStripMenuItem mnuChooseCOMport;
        private System.Windows.Forms.ToolStripMenuItem mnuChooseCOMAuto;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    }
}

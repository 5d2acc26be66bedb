namespace DalmeTo
{
    partial class KeyLoader
    {
        /// <summary>
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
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
            this.txtURL = new System.Windows.Forms.TextBox();
            this.txtPort = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtSerial = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.btnLoad = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.txtPassw = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.lblCOM = new System.Windows.Forms.Label();
            this.mnuKeyloaderChooseCOMport = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnu_KeyLoader_ComPortAuto = new System.Windows.Forms.ToolStripMenuItem();
            this.label6 = new System.Windows.Forms.Label();
            this.txtRepeats = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.txtEKKApassw = new System.Windows.Forms.TextBox();
            this.cmbEKKAspeed = new System.Windows.Forms.ComboBox();
            this.mnuKeyloaderChooseCOMport.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtURL
            // 
            this.txtURL.Location = new System.Drawing.Point(50, 12);
            this.txtURL.MaxLength = 15;
            this.txtURL.Name = "txtURL";
            this.txtURL.Size = new System.Drawing.Size(93, 20);
            this.txtURL.TabIndex = 4;
            this.txtURL.Text = "203.0.113.10";
            this.txtURL.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtPort
            // 
            this.txtPort.Location = new System.Drawing.Point(190, 12);
            this.txtPort.MaxLength = 5;
            this.txtPort.Name = "txtPort";
            this.txtPort.Size = new System.Drawing.Size(44, 20);
            this.txtPort.TabIndex = 5;
            this.txtPort.Text = "787";
            this.txtPort.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(149, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Порт:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 15);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(32, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "URL:";
            // 
            // txtSerial
            // 
            this.txtSerial.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.txtSerial.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.txtSerial.Enabled = false;
            this.txtSerial.Location = new System.Drawing.Point(15, 90);
            this.txtSerial.Name = "txtSerial";
            this.txtSerial.Size = new System.Drawing.Size(344, 20);
            this.txtSerial.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 74);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(135, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Имя модема/терминала:";
            // 
            // btnLoad
            // 
            this.btnLoad.Location = new System.Drawing.Point(137, 172);
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Size = new System.Drawing.Size(222, 33);
            this.btnLoad.TabIndex = 3;
            this.btnLoad.Text = "Загрузить!";
            this.btnLoad.UseVisualStyleBackColor = true;
            this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.AutoEllipsis = true;
            this.lblStatus.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblStatus.Location = new System.Drawing.Point(2, 212);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(372, 22);
            this.lblStatus.TabIndex = 7;
            this.lblStatus.Text = "Подключите терминал..";
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtPassw
            // 
            this.txtPassw.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.txtPassw.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.txtPassw.Location = new System.Drawing.Point(15, 51);
            this.txtPassw.MaxLength = 30;
            this.txtPassw.Name = "txtPassw";
            this.txtPassw.Size = new System.Drawing.Size(344, 20);
            this.txtPassw.TabIndex = 0;
            this.txtPassw.UseSystemPasswordChar = true;
            this.txtPassw.TextChanged += new System.EventHandler(this.txtPassw_TextChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 35);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(48, 13);
            this.label4.TabIndex = 9;
            this.label4.Text = "Пароль:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(240, 15);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(60, 13);
            this.label5.TabIndex = 22;
            this.label5.Text = "COM-порт:";
            // 
            // lblCOM
            // 
            this.lblCOM.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblCOM.Location = new System.Drawing.Point(303, 12);
            this.lblCOM.Margin = new System.Windows.Forms.Padding(0);
            this.lblCOM.Name = "lblCOM";
            this.lblCOM.Size = new System.Drawing.Size(56, 20);
            this.lblCOM.TabIndex = 23;
            this.lblCOM.Text = "Авто";
            this.lblCOM.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblCOM.Click += new System.EventHandler(this.lblCOM_Click);
            // 
            // mnuKeyloaderChooseCOMport
            // 
            this.mnuKeyloaderChooseCOMport.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnu_KeyLoader_ComPortAuto});
            this.mnuKeyloaderChooseCOMport.Name = "mnuKeyloaderChooseCOMport";
            this.mnuKeyloaderChooseCOMport.Size = new System.Drawing.Size(164, 26);
            // 
            // mnu_KeyLoader_ComPortAuto
            // 
            this.mnu_KeyLoader_ComPortAuto.Name = "mnu_KeyLoader_ComPortAuto";
            this.mnu_KeyLoader_ComPortAuto.Size = new System.Drawing.Size(163, 22);
            this.mnu_KeyLoader_ComPortAuto.Text = "Автоматически";
            this.mnu_KeyLoader_ComPortAuto.Click += new System.EventHandler(this.mnu_KeyLoader_ComPortAuto_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(12, 169);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(119, 13);
            this.label6.TabIndex = 24;
            this.label6.Text = "Количество повторов:";
            // 
            // txtRepeats
            // 
            this.txtRepeats.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.txtRepeats.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.txtRepeats.Location = new System.Drawing.Point(15, 185);
            this.txtRepeats.Name = "txtRepeats";
            this.txtRepeats.Size = new System.Drawing.Size(116, 20);
            this.txtRepeats.TabIndex = 2;
            this.txtRepeats.Text = "5";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(12, 119);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(166, 13);
            this.label7.TabIndex = 25;
            this.label7.Text = "Пароль администратора ЭККА:";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(12, 146);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(148, 13);
            this.label8.TabIndex = 26;
            this.label8.Text = "Скорость COM-порта ЭККА:";
            // 
            // txtEKKApassw
            // 
            this.txtEKKApassw.Location = new System.Drawing.Point(184, 116);
            this.txtEKKApassw.Name = "txtEKKApassw";
            this.txtEKKApassw.Size = new System.Drawing.Size(174, 20);
            this.txtEKKApassw.TabIndex = 27;
            this.txtEKKApassw.Text = "12321";
            // 
            // cmbEKKAspeed
            // 
            this.cmbEKKAspeed.FormattingEnabled = true;
            this.cmbEKKAspeed.Items.AddRange(new object[] {
            "9600",
            "19200",
            "38400",
            "57600",
            "115200"});
            this.cmbEKKAspeed.Location = new System.Drawing.Point(184, 142);
            this.cmbEKKAspeed.Name = "cmbEKKAspeed";
            this.cmbEKKAspeed.Size = new System.Drawing.Size(174, 21);
            this.cmbEKKAspeed.TabIndex = 28;
            this.cmbEKKAspeed.Text = "38400";
            // 
            // KeyLoader
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(371, 235);
            this.Controls.Add(this.cmbEKKAspeed);
            this.Controls.Add(this.txtEKKApassw);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.txtRepeats);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.lblCOM);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txtPassw);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.btnLoad);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtSerial);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtPort);
            this.Controls.Add(this.txtURL);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.Name = "KeyLoader";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Unidex Key Loader 3.03";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.KeyLoader_Load);
            this.mnuKeyloaderChooseCOMport.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox txtURL;
        private System.Windows.Forms.TextBox txtPort;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtSerial;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnLoad;
        public System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.TextBox txtPassw;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label lblCOM;
        private System.Windows.Forms.ContextMenuStrip mnuKeyloaderChooseCOMport;
        private System.Windows.Forms.ToolStripMenuItem mnu_KeyLoader_ComPortAuto;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txtRepeats;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox txtEKKApassw;
        private System.Windows.Forms.ComboBox cmbEKKAspeed;
    }
}

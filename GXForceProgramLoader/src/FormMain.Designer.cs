namespace GX_Force_Program_Loader
{
    partial class FormMain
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.tbxAutoFile = new System.Windows.Forms.TextBox();
            this.gbxSFile = new System.Windows.Forms.GroupBox();
            this.chkUpdateCurr = new System.Windows.Forms.CheckBox();
            this.chkMain = new System.Windows.Forms.CheckBox();
            this.chkUpdateOther = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.tbxSFile = new System.Windows.Forms.TextBox();
            this.btnSFile = new System.Windows.Forms.Button();
            this.chkBoot = new System.Windows.Forms.CheckBox();
            this.btnGO = new System.Windows.Forms.Button();
            this.gbxSTATUS = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.lblSndData = new System.Windows.Forms.Label();
            this.lblWriteAddr = new System.Windows.Forms.Label();
            this.pbarTranse = new System.Windows.Forms.ProgressBar();
            this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.cbxPort = new System.Windows.Forms.ComboBox();
            this.btnOpen = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.rdoSub = new System.Windows.Forms.RadioButton();
            this.rdoMain = new System.Windows.Forms.RadioButton();
            this.staMain = new System.Windows.Forms.StatusStrip();
            this.tsslState = new System.Windows.Forms.ToolStripStatusLabel();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.gbxSFile.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.gbxSTATUS.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tlpMain.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.staMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbxAutoFile
            // 
            this.tbxAutoFile.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.tbxAutoFile.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbxAutoFile.Location = new System.Drawing.Point(0, 2);
            this.tbxAutoFile.Name = "tbxAutoFile";
            this.tbxAutoFile.Size = new System.Drawing.Size(410, 19);
            this.tbxAutoFile.TabIndex = 11;
            this.tbxAutoFile.Visible = false;
            // 
            // gbxSFile
            // 
            this.tlpMain.SetColumnSpan(this.gbxSFile, 2);
            this.gbxSFile.Controls.Add(this.chkUpdateCurr);
            this.gbxSFile.Controls.Add(this.chkMain);
            this.gbxSFile.Controls.Add(this.chkUpdateOther);
            this.gbxSFile.Controls.Add(this.tableLayoutPanel3);
            this.gbxSFile.Controls.Add(this.chkBoot);
            this.gbxSFile.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbxSFile.Location = new System.Drawing.Point(3, 35);
            this.gbxSFile.Name = "gbxSFile";
            this.gbxSFile.Padding = new System.Windows.Forms.Padding(5);
            this.gbxSFile.Size = new System.Drawing.Size(492, 74);
            this.gbxSFile.TabIndex = 10;
            this.gbxSFile.TabStop = false;
            this.gbxSFile.Text = "FILE";
            // 
            // chkUpdateCurr
            // 
            this.chkUpdateCurr.AutoSize = true;
            this.chkUpdateCurr.Checked = true;
            this.chkUpdateCurr.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkUpdateCurr.Location = new System.Drawing.Point(326, 15);
            this.chkUpdateCurr.Name = "chkUpdateCurr";
            this.chkUpdateCurr.Size = new System.Drawing.Size(62, 16);
            this.chkUpdateCurr.TabIndex = 1;
            this.chkUpdateCurr.Text = "Current";
            this.chkUpdateCurr.UseVisualStyleBackColor = true;
            // 
            // chkMain
            // 
            this.chkMain.AutoSize = true;
            this.chkMain.Checked = true;
            this.chkMain.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkMain.Location = new System.Drawing.Point(205, 15);
            this.chkMain.Name = "chkMain";
            this.chkMain.Size = new System.Drawing.Size(48, 16);
            this.chkMain.TabIndex = 1;
            this.chkMain.Text = "Main";
            this.chkMain.UseVisualStyleBackColor = true;
            // 
            // chkUpdateOther
            // 
            this.chkUpdateOther.AutoSize = true;
            this.chkUpdateOther.Checked = true;
            this.chkUpdateOther.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkUpdateOther.Location = new System.Drawing.Point(269, 15);
            this.chkUpdateOther.Name = "chkUpdateOther";
            this.chkUpdateOther.Size = new System.Drawing.Size(52, 16);
            this.chkUpdateOther.TabIndex = 1;
            this.chkUpdateOther.Text = "Other";
            this.chkUpdateOther.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 2;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 70F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Controls.Add(this.tbxSFile, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.btnSFile, 0, 0);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(5, 37);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.Padding = new System.Windows.Forms.Padding(2);
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(482, 32);
            this.tableLayoutPanel3.TabIndex = 0;
            // 
            // tbxSFile
            // 
            this.tbxSFile.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbxSFile.Location = new System.Drawing.Point(75, 7);
            this.tbxSFile.Margin = new System.Windows.Forms.Padding(3, 5, 3, 3);
            this.tbxSFile.Name = "tbxSFile";
            this.tbxSFile.Size = new System.Drawing.Size(402, 19);
            this.tbxSFile.TabIndex = 0;
            // 
            // btnSFile
            // 
            this.btnSFile.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnSFile.Location = new System.Drawing.Point(5, 5);
            this.btnSFile.Name = "btnSFile";
            this.btnSFile.Size = new System.Drawing.Size(64, 22);
            this.btnSFile.TabIndex = 1;
            this.btnSFile.Text = "SELECT";
            this.btnSFile.UseVisualStyleBackColor = true;
            // 
            // chkBoot
            // 
            this.chkBoot.AutoSize = true;
            this.chkBoot.Checked = true;
            this.chkBoot.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkBoot.Location = new System.Drawing.Point(396, 15);
            this.chkBoot.Name = "chkBoot";
            this.chkBoot.Size = new System.Drawing.Size(88, 16);
            this.chkBoot.TabIndex = 7;
            this.chkBoot.Text = "+BootLoader";
            this.chkBoot.UseVisualStyleBackColor = true;
            // 
            // btnGO
            // 
            this.btnGO.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnGO.Location = new System.Drawing.Point(419, 233);
            this.btnGO.Name = "btnGO";
            this.btnGO.Size = new System.Drawing.Size(76, 24);
            this.btnGO.TabIndex = 9;
            this.btnGO.Text = "GO";
            this.btnGO.UseVisualStyleBackColor = true;
            // 
            // gbxSTATUS
            // 
            this.tlpMain.SetColumnSpan(this.gbxSTATUS, 2);
            this.gbxSTATUS.Controls.Add(this.tableLayoutPanel2);
            this.gbxSTATUS.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbxSTATUS.Location = new System.Drawing.Point(3, 115);
            this.gbxSTATUS.Name = "gbxSTATUS";
            this.gbxSTATUS.Padding = new System.Windows.Forms.Padding(5);
            this.gbxSTATUS.Size = new System.Drawing.Size(492, 112);
            this.gbxSTATUS.TabIndex = 8;
            this.gbxSTATUS.TabStop = false;
            this.gbxSTATUS.Text = "STATUS";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.lblSndData, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.lblWriteAddr, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.pbarTranse, 0, 2);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(5, 17);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 3;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(482, 90);
            this.tableLayoutPanel2.TabIndex = 3;
            // 
            // lblSndData
            // 
            this.lblSndData.BackColor = System.Drawing.SystemColors.Window;
            this.lblSndData.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblSndData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblSndData.Location = new System.Drawing.Point(5, 5);
            this.lblSndData.Margin = new System.Windows.Forms.Padding(5);
            this.lblSndData.Name = "lblSndData";
            this.lblSndData.Size = new System.Drawing.Size(472, 20);
            this.lblSndData.TabIndex = 0;
            this.lblSndData.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblWriteAddr
            // 
            this.lblWriteAddr.BackColor = System.Drawing.SystemColors.Window;
            this.lblWriteAddr.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblWriteAddr.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblWriteAddr.Location = new System.Drawing.Point(5, 35);
            this.lblWriteAddr.Margin = new System.Windows.Forms.Padding(5);
            this.lblWriteAddr.Name = "lblWriteAddr";
            this.lblWriteAddr.Size = new System.Drawing.Size(472, 20);
            this.lblWriteAddr.TabIndex = 1;
            this.lblWriteAddr.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pbarTranse
            // 
            this.pbarTranse.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pbarTranse.Location = new System.Drawing.Point(3, 63);
            this.pbarTranse.Name = "pbarTranse";
            this.pbarTranse.Size = new System.Drawing.Size(476, 31);
            this.pbarTranse.TabIndex = 2;
            // 
            // tlpMain
            // 
            this.tlpMain.ColumnCount = 2;
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 82F));
            this.tlpMain.Controls.Add(this.gbxSFile, 0, 1);
            this.tlpMain.Controls.Add(this.btnGO, 1, 3);
            this.tlpMain.Controls.Add(this.gbxSTATUS, 0, 2);
            this.tlpMain.Controls.Add(this.panel1, 0, 3);
            this.tlpMain.Controls.Add(this.tableLayoutPanel1, 0, 0);
            this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpMain.Location = new System.Drawing.Point(0, 0);
            this.tlpMain.Name = "tlpMain";
            this.tlpMain.RowCount = 4;
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpMain.Size = new System.Drawing.Size(498, 260);
            this.tlpMain.TabIndex = 12;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.tbxAutoFile);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 233);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.panel1.Size = new System.Drawing.Size(410, 24);
            this.panel1.TabIndex = 11;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 7;
            this.tlpMain.SetColumnSpan(this.tableLayoutPanel1, 2);
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 70F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 70F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 70F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 70F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 70F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 70F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.cbxPort, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnOpen, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnClose, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.rdoSub, 6, 0);
            this.tableLayoutPanel1.Controls.Add(this.rdoMain, 5, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(492, 26);
            this.tableLayoutPanel1.TabIndex = 12;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.BackColor = System.Drawing.Color.LightSteelBlue;
            this.label1.Location = new System.Drawing.Point(3, 3);
            this.label1.Margin = new System.Windows.Forms.Padding(3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 20);
            this.label1.TabIndex = 5;
            this.label1.Text = "PORT";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // cbxPort
            // 
            this.cbxPort.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.cbxPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxPort.FormattingEnabled = true;
            this.cbxPort.Items.AddRange(new object[] {
            "Sirial"});
            this.cbxPort.Location = new System.Drawing.Point(73, 3);
            this.cbxPort.Name = "cbxPort";
            this.cbxPort.Size = new System.Drawing.Size(64, 20);
            this.cbxPort.TabIndex = 4;
            // 
            // btnOpen
            // 
            this.btnOpen.Location = new System.Drawing.Point(143, 3);
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Size = new System.Drawing.Size(64, 20);
            this.btnOpen.TabIndex = 7;
            this.btnOpen.Text = "Open";
            this.btnOpen.UseVisualStyleBackColor = true;
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(213, 3);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(64, 20);
            this.btnClose.TabIndex = 8;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // rdoSub
            // 
            this.rdoSub.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.rdoSub.Location = new System.Drawing.Point(422, 2);
            this.rdoSub.Margin = new System.Windows.Forms.Padding(2);
            this.rdoSub.Name = "rdoSub";
            this.rdoSub.Size = new System.Drawing.Size(63, 22);
            this.rdoSub.TabIndex = 6;
            this.rdoSub.Text = "Sub";
            this.rdoSub.UseVisualStyleBackColor = true;
            this.rdoSub.CheckedChanged += new System.EventHandler(this.rdoSub_CheckedChanged);
            // 
            // rdoMain
            // 
            this.rdoMain.Checked = true;
            this.rdoMain.Location = new System.Drawing.Point(352, 2);
            this.rdoMain.Margin = new System.Windows.Forms.Padding(2);
            this.rdoMain.Name = "rdoMain";
            this.rdoMain.Size = new System.Drawing.Size(66, 22);
            this.rdoMain.TabIndex = 6;
            this.rdoMain.TabStop = true;
            this.rdoMain.Text = "Main";
            this.rdoMain.UseVisualStyleBackColor = true;
            this.rdoMain.CheckedChanged += new System.EventHandler(this.rdoMain_CheckedChanged);
            // 
            // staMain
            // 
            this.staMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsslState});
            this.staMain.Location = new System.Drawing.Point(0, 260);
            this.staMain.Name = "staMain";
            this.staMain.Size = new System.Drawing.Size(498, 22);
            this.staMain.SizingGrip = false;
            this.staMain.TabIndex = 13;
            this.staMain.Text = "statusStrip1";
            // 
            // tsslState
            // 
            this.tsslState.AutoSize = false;
            this.tsslState.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsslState.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tsslState.Name = "tsslState";
            this.tsslState.Size = new System.Drawing.Size(483, 17);
            this.tsslState.Spring = true;
            this.tsslState.Text = "Ready";
            this.tsslState.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // timer2
            // 
            this.timer2.Interval = 1000;
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(498, 282);
            this.Controls.Add(this.tlpMain);
            this.Controls.Add(this.staMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FormMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "COM";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.gbxSFile.ResumeLayout(false);
            this.gbxSFile.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.gbxSTATUS.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tlpMain.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.staMain.ResumeLayout(false);
            this.staMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.TextBox tbxAutoFile;
        private System.Windows.Forms.GroupBox gbxSFile;
        private System.Windows.Forms.Button btnSFile;
        private System.Windows.Forms.TextBox tbxSFile;
        private System.Windows.Forms.Button btnGO;
        private System.Windows.Forms.GroupBox gbxSTATUS;
        private System.Windows.Forms.TableLayoutPanel tlpMain;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.StatusStrip staMain;
        private System.Windows.Forms.ToolStripStatusLabel tsslState;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label lblSndData;
        private System.Windows.Forms.Label lblWriteAddr;
        private System.Windows.Forms.ProgressBar pbarTranse;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.ComboBox cbxPort;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton rdoMain;
        private System.Windows.Forms.RadioButton rdoSub;
        private System.Windows.Forms.CheckBox chkBoot;
        private System.Windows.Forms.CheckBox chkUpdateOther;
        private System.Windows.Forms.CheckBox chkUpdateCurr;
        private System.Windows.Forms.CheckBox chkMain;
        private System.Windows.Forms.Button btnOpen;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Timer timer2;
    }
}

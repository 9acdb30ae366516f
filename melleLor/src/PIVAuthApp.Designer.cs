namespace melleLor
{
    partial class PIVAuthApp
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PIVAuthApp));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.registerCardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selfAutoRegCardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resetSmartcardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ezPivCardHelpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutEzPivCardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.pinLabel = new System.Windows.Forms.Label();
            this.pinTextBox = new System.Windows.Forms.TextBox();
            this.tokenLabel = new System.Windows.Forms.Label();
            this.tokenButton = new System.Windows.Forms.Button();
            this.clearButton = new System.Windows.Forms.Button();
            this.pinErrorMsg = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tokenDateTime = new System.Windows.Forms.Label();
            this.TimeHexValue = new System.Windows.Forms.Label();
            this.TimeDecValue = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lblReaders = new System.Windows.Forms.Label();
            this.comboReaders = new System.Windows.Forms.ComboBox();
            this.lblCredentialsError = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.historyLabel = new System.Windows.Forms.Label();
            this.closeButton = new System.Windows.Forms.Button();
            this.HashedSignature = new System.Windows.Forms.Label();
            this.EncryptedRACFID = new System.Windows.Forms.Label();
            this.selfAutomatedRegistrationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.previousButton = new System.Windows.Forms.Button();
            this.generatedLabel = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.GeneratorBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.label2 = new System.Windows.Forms.Label();
            this.InitializeReaderListBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.chkLogging = new System.Windows.Forms.CheckBox();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.toolsToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(823, 25);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Font = new System.Drawing.Font("Tahoma", 10F);
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(38, 21);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(99, 22);
            this.exitToolStripMenuItem.Text = "&Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // toolsToolStripMenuItem
            // 
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.configurationToolStripMenuItem,
            this.registerCardToolStripMenuItem,
            this.selfAutoRegCardToolStripMenuItem,
            this.resetSmartcardToolStripMenuItem});
            this.toolsToolStripMenuItem.Font = new System.Drawing.Font("Tahoma", 10F);
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            this.toolsToolStripMenuItem.Size = new System.Drawing.Size(52, 21);
            this.toolsToolStripMenuItem.Text = "&Tools";
            // 
            // configurationToolStripMenuItem
            // 
            this.configurationToolStripMenuItem.Name = "configurationToolStripMenuItem";
            this.configurationToolStripMenuItem.ShortcutKeyDisplayString = "";
            this.configurationToolStripMenuItem.Size = new System.Drawing.Size(245, 22);
            this.configurationToolStripMenuItem.Text = "&Configuration";
            this.configurationToolStripMenuItem.Click += new System.EventHandler(this.configurationToolStripMenuItem_Click);
            // 
            // registerCardToolStripMenuItem
            // 
            this.registerCardToolStripMenuItem.Enabled = false;
            this.registerCardToolStripMenuItem.Name = "registerCardToolStripMenuItem";
            this.registerCardToolStripMenuItem.Size = new System.Drawing.Size(245, 22);
            this.registerCardToolStripMenuItem.Text = "&Registration";
            this.registerCardToolStripMenuItem.Click += new System.EventHandler(this.registerCardToolStripMenuItem_Click);
            // 
            // selfAutoRegCardToolStripMenuItem
            // 
            this.selfAutoRegCardToolStripMenuItem.Enabled = false;
            this.selfAutoRegCardToolStripMenuItem.Name = "selfAutoRegCardToolStripMenuItem";
            this.selfAutoRegCardToolStripMenuItem.Size = new System.Drawing.Size(245, 22);
            this.selfAutoRegCardToolStripMenuItem.Text = "&Self Automated Registration";
            this.selfAutoRegCardToolStripMenuItem.Click += new System.EventHandler(this.selfAutoRegCardToolStripMenuItem_Click);
            // 
            // resetSmartcardToolStripMenuItem
            // 
            this.resetSmartcardToolStripMenuItem.Name = "resetSmartcardToolStripMenuItem";
            this.resetSmartcardToolStripMenuItem.Size = new System.Drawing.Size(245, 22);
            this.resetSmartcardToolStripMenuItem.Text = "Reset Smart Card Reader";
            this.resetSmartcardToolStripMenuItem.Click += new System.EventHandler(this.resetSmartcardToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ezPivCardHelpToolStripMenuItem,
            this.aboutEzPivCardToolStripMenuItem});
            this.helpToolStripMenuItem.Font = new System.Drawing.Font("Tahoma", 10F);
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(46, 21);
            this.helpToolStripMenuItem.Text = "&Help";
            // 
            // ezPivCardHelpToolStripMenuItem
            // 
            this.ezPivCardHelpToolStripMenuItem.Name = "ezPivCardHelpToolStripMenuItem";
            this.ezPivCardHelpToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.ezPivCardHelpToolStripMenuItem.Text = "ez/PivCard Hel&p";
            this.ezPivCardHelpToolStripMenuItem.Click += new System.EventHandler(this.ezPivCardHelpToolStripMenuItem_Click);
            // 
            // aboutEzPivCardToolStripMenuItem
            // 
            this.aboutEzPivCardToolStripMenuItem.Name = "aboutEzPivCardToolStripMenuItem";
            this.aboutEzPivCardToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.aboutEzPivCardToolStripMenuItem.Text = "&About ez/PivCard";
            this.aboutEzPivCardToolStripMenuItem.Click += new System.EventHandler(this.aboutEzPivCardToolStripMenuItem_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.AccessibleRole = System.Windows.Forms.AccessibleRole.Alert;
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 521);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(823, 22);
            this.statusStrip1.TabIndex = 1;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.AccessibleName = "Status";
            this.toolStripStatusLabel1.AccessibleRole = System.Windows.Forms.AccessibleRole.Alert;
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(0, 17);
            // 
            // pinLabel
            // 
            this.pinLabel.AutoSize = true;
            this.pinLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pinLabel.Location = new System.Drawing.Point(28, 105);
            this.pinLabel.Name = "pinLabel";
            this.pinLabel.Size = new System.Drawing.Size(93, 17);
            this.pinLabel.TabIndex = 7;
            this.pinLabel.Text = "PIV Card PIN:";
            // 
            // pinTextBox
            // 
            this.pinTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pinTextBox.Location = new System.Drawing.Point(163, 102);
            this.pinTextBox.Name = "pinTextBox";
            this.pinTextBox.PasswordChar = '*';
            this.pinTextBox.Size = new System.Drawing.Size(170, 23);
            this.pinTextBox.TabIndex = 8;
            this.pinTextBox.Click += new System.EventHandler(this.pinTextBox_Click);
            // 
            // tokenLabel
            // 
            this.tokenLabel.AutoSize = true;
            this.tokenLabel.Location = new System.Drawing.Point(28, 37);
            this.tokenLabel.Name = "tokenLabel";
            this.tokenLabel.Size = new System.Drawing.Size(119, 17);
            this.tokenLabel.TabIndex = 15;
            this.tokenLabel.Text = "Time Generated: ";
            // 
            // tokenButton
            // 
            this.tokenButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tokenButton.Location = new System.Drawing.Point(118, 452);
            this.tokenButton.Name = "tokenButton";
            this.tokenButton.Size = new System.Drawing.Size(127, 51);
            this.tokenButton.TabIndex = 17;
            this.tokenButton.Text = "Generate New PIV Pass";
            this.tokenButton.UseVisualStyleBackColor = true;
            this.tokenButton.Click += new System.EventHandler(this.tokenButton_Click);
            // 
            // clearButton
            // 
            this.clearButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.clearButton.Location = new System.Drawing.Point(420, 452);
            this.clearButton.Name = "clearButton";
            this.clearButton.Size = new System.Drawing.Size(127, 51);
            this.clearButton.TabIndex = 19;
            this.clearButton.Text = "Clear Fields";
            this.clearButton.UseVisualStyleBackColor = true;
            this.clearButton.Click += new System.EventHandler(this.clearButton_Click);
            // 
            // pinErrorMsg
            // 
            this.pinErrorMsg.AutoSize = true;
            this.pinErrorMsg.BackColor = System.Drawing.Color.White;
            this.pinErrorMsg.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pinErrorMsg.ForeColor = System.Drawing.Color.Red;
            this.pinErrorMsg.Location = new System.Drawing.Point(339, 105);
            this.pinErrorMsg.Name = "pinErrorMsg";
            this.pinErrorMsg.Size = new System.Drawing.Size(13, 17);
            this.pinErrorMsg.TabIndex = 36;
            this.pinErrorMsg.Text = "*";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F);
            this.label1.Location = new System.Drawing.Point(346, 39);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(131, 24);
            this.label1.TabIndex = 0;
            this.label1.Text = "Northwind IAM";
            // 
            // tokenDateTime
            // 
            this.tokenDateTime.AutoSize = true;
            this.tokenDateTime.Location = new System.Drawing.Point(554, 484);
            this.tokenDateTime.Name = "tokenDateTime";
            this.tokenDateTime.Size = new System.Drawing.Size(80, 13);
            this.tokenDateTime.TabIndex = 16;
            this.tokenDateTime.Text = "tokenDateTime";
            this.tokenDateTime.Visible = false;
            // 
            // TimeHexValue
            // 
            this.TimeHexValue.AutoSize = true;
            this.TimeHexValue.Location = new System.Drawing.Point(25, 484);
            this.TimeHexValue.Name = "TimeHexValue";
            this.TimeHexValue.Size = new System.Drawing.Size(76, 13);
            this.TimeHexValue.TabIndex = 17;
            this.TimeHexValue.Text = "TimeHexValue";
            // 
            // TimeDecValue
            // 
            this.TimeDecValue.AutoSize = true;
            this.TimeDecValue.Location = new System.Drawing.Point(151, 484);
            this.TimeDecValue.Name = "TimeDecValue";
            this.TimeDecValue.Size = new System.Drawing.Size(77, 13);
            this.TimeDecValue.TabIndex = 18;
            this.TimeDecValue.Text = "TimeDecValue";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.pinLabel);
            this.groupBox1.Controls.Add(this.pinTextBox);
            this.groupBox1.Controls.Add(this.lblReaders);
            this.groupBox1.Controls.Add(this.comboReaders);
            this.groupBox1.Controls.Add(this.lblCredentialsError);
            this.groupBox1.Controls.Add(this.pinErrorMsg);
            this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox1.Location = new System.Drawing.Point(50, 108);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(723, 243);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Credentials Collection";
            // 
            // lblReaders
            // 
            this.lblReaders.AutoSize = true;
            this.lblReaders.Location = new System.Drawing.Point(28, 170);
            this.lblReaders.Name = "lblReaders";
            this.lblReaders.Size = new System.Drawing.Size(134, 17);
            this.lblReaders.TabIndex = 11;
            this.lblReaders.Text = "Smart Card Reader:";
            // 
            // comboReaders
            // 
            this.comboReaders.CausesValidation = false;
            this.comboReaders.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboReaders.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboReaders.FormattingEnabled = true;
            this.comboReaders.Location = new System.Drawing.Point(163, 167);
            this.comboReaders.Name = "comboReaders";
            this.comboReaders.Size = new System.Drawing.Size(225, 24);
            this.comboReaders.TabIndex = 12;
            this.comboReaders.SelectedIndexChanged += new System.EventHandler(this.comboReaders_SelectedIndexChangedAsync);
            // 
            // lblCredentialsError
            // 
            this.lblCredentialsError.AccessibleRole = System.Windows.Forms.AccessibleRole.Alert;
            this.lblCredentialsError.AutoSize = true;
            this.lblCredentialsError.BackColor = System.Drawing.Color.White;
            this.lblCredentialsError.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCredentialsError.ForeColor = System.Drawing.Color.Red;
            this.lblCredentialsError.Location = new System.Drawing.Point(28, 200);
            this.lblCredentialsError.Name = "lblCredentialsError";
            this.lblCredentialsError.Size = new System.Drawing.Size(125, 17);
            this.lblCredentialsError.TabIndex = 13;
            this.lblCredentialsError.Text = "lblCredentialsError";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.historyLabel);
            this.groupBox2.Controls.Add(this.tokenLabel);
            this.groupBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox2.Location = new System.Drawing.Point(82, 357);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(659, 85);
            this.groupBox2.TabIndex = 14;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "PIV Pass Timestamp";
            // 
            // historyLabel
            // 
            this.historyLabel.AutoSize = true;
            this.historyLabel.Location = new System.Drawing.Point(147, 37);
            this.historyLabel.Name = "historyLabel";
            this.historyLabel.Size = new System.Drawing.Size(85, 17);
            this.historyLabel.TabIndex = 16;
            this.historyLabel.Text = "historyLabel";
            // 
            // closeButton
            // 
            this.closeButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.closeButton.Location = new System.Drawing.Point(571, 452);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(127, 51);
            this.closeButton.TabIndex = 20;
            this.closeButton.Text = "Close Window";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // HashedSignature
            // 
            this.HashedSignature.AutoSize = true;
            this.HashedSignature.Location = new System.Drawing.Point(25, 512);
            this.HashedSignature.Name = "HashedSignature";
            this.HashedSignature.Size = new System.Drawing.Size(89, 13);
            this.HashedSignature.TabIndex = 22;
            this.HashedSignature.Text = "HashedSignature";
            // 
            // EncryptedRACFID
            // 
            this.EncryptedRACFID.AutoSize = true;
            this.EncryptedRACFID.Location = new System.Drawing.Point(563, 512);
            this.EncryptedRACFID.Name = "EncryptedRACFID";
            this.EncryptedRACFID.Size = new System.Drawing.Size(94, 13);
            this.EncryptedRACFID.TabIndex = 23;
            this.EncryptedRACFID.Text = "EncryptedRACFID";
            // 
            // selfAutomatedRegistrationToolStripMenuItem
            // 
            this.selfAutomatedRegistrationToolStripMenuItem.Name = "selfAutomatedRegistrationToolStripMenuItem";
            this.selfAutomatedRegistrationToolStripMenuItem.Size = new System.Drawing.Size(220, 22);
            this.selfAutomatedRegistrationToolStripMenuItem.Text = "Self Automated Registration";
            // 
            // previousButton
            // 
            this.previousButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.previousButton.Location = new System.Drawing.Point(269, 452);
            this.previousButton.Name = "previousButton";
            this.previousButton.Size = new System.Drawing.Size(127, 51);
            this.previousButton.TabIndex = 18;
            this.previousButton.Text = "Last Generated PIV Pass";
            this.previousButton.UseVisualStyleBackColor = true;
            this.previousButton.Click += new System.EventHandler(this.previousButton_Click);
            // 
            // generatedLabel
            // 
            this.generatedLabel.Location = new System.Drawing.Point(0, 0);
            this.generatedLabel.Name = "generatedLabel";
            this.generatedLabel.Size = new System.Drawing.Size(100, 23);
            this.generatedLabel.TabIndex = 0;
            // 
            // GeneratorBackgroundWorker
            // 
            this.GeneratorBackgroundWorker.WorkerReportsProgress = true;
            this.GeneratorBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.GeneratorBackgroundWorker_DoWork);
            this.GeneratorBackgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.GeneratorBackgroundWorker_ProgressChanged);
            this.GeneratorBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.GeneratorBackgroundWorker_RunWorkerCompleted);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F);
            this.label2.Location = new System.Drawing.Point(317, 73);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(188, 24);
            this.label2.TabIndex = 1;
            this.label2.Text = "Northwind ez/PivCard";
            // 
            // InitializeReaderListBackgroundWorker
            // 
            this.InitializeReaderListBackgroundWorker.WorkerReportsProgress = true;
            this.InitializeReaderListBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.InitializeReaderListBackgroundWorker_DoWork);
            this.InitializeReaderListBackgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.InitializeReaderListBackgroundWorker_ProgressChanged);
            this.InitializeReaderListBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.InitializeReaderListBackgroundWorker_RunWorkerCompleted);
            // 
            // chkLogging
            // 
            this.chkLogging.AutoSize = true;
            this.chkLogging.CheckAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.chkLogging.Location = new System.Drawing.Point(707, 472);
            this.chkLogging.Name = "chkLogging";
            this.chkLogging.Size = new System.Drawing.Size(101, 31);
            this.chkLogging.TabIndex = 21;
            this.chkLogging.Text = "Enhanced Logging";
            this.chkLogging.UseVisualStyleBackColor = true;
            this.chkLogging.CheckedChanged += new System.EventHandler(this.chkLogging_CheckedChanged);
            // 
            // PIVAuthApp
            // 
            this.AcceptButton = this.tokenButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(823, 543);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.tokenButton);
            this.Controls.Add(this.previousButton);
            this.Controls.Add(this.clearButton);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.chkLogging);
            this.Controls.Add(this.statusStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.Name = "PIVAuthApp";
            this.Text = "Northwind ez/PivCard";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem registerCardToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem selfAutoRegCardToolStripMenuItem;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.Label pinLabel;
        private System.Windows.Forms.TextBox pinTextBox;
        private System.Windows.Forms.Label tokenLabel;
        private System.Windows.Forms.Button tokenButton;
        private System.Windows.Forms.Button clearButton;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.Label pinErrorMsg;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label tokenDateTime;
        private System.Windows.Forms.Label TimeHexValue;
        private System.Windows.Forms.Label TimeDecValue;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ToolStripMenuItem configurationToolStripMenuItem;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.Label HashedSignature;
        private System.Windows.Forms.Label EncryptedRACFID;
        private System.Windows.Forms.ToolStripMenuItem selfAutomatedRegistrationToolStripMenuItem;
        private System.Windows.Forms.Button previousButton;
        private System.Windows.Forms.Label historyLabel;
        private System.Windows.Forms.Label generatedLabel;
        private System.Windows.Forms.Timer timer1;
        private System.ComponentModel.BackgroundWorker GeneratorBackgroundWorker;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ezPivCardHelpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutEzPivCardToolStripMenuItem;
        private System.Windows.Forms.Label lblCredentialsError;
        private System.Windows.Forms.ComboBox comboReaders;
        private System.Windows.Forms.Label lblReaders;
        private System.ComponentModel.BackgroundWorker InitializeReaderListBackgroundWorker;
        private System.Windows.Forms.CheckBox chkLogging;
        private System.Windows.Forms.ToolStripMenuItem resetSmartcardToolStripMenuItem;
    }
}

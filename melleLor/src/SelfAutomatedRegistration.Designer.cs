namespace melleLor
{
    partial class SelfAutomatedRegistration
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelfAutomatedRegistration));
            this.racfid = new System.Windows.Forms.Label();
            this.idTextBox = new System.Windows.Forms.TextBox();
            this.passwordLabel = new System.Windows.Forms.Label();
            this.userPassTextBox = new System.Windows.Forms.TextBox();
            this.pinLabel = new System.Windows.Forms.Label();
            this.pinTextBox = new System.Windows.Forms.TextBox();
            this.hostLabel = new System.Windows.Forms.Label();
            this.hostTextBox = new System.Windows.Forms.TextBox();
            this.portLabel = new System.Windows.Forms.Label();
            this.portTextBox = new System.Windows.Forms.TextBox();
            this.addButton = new System.Windows.Forms.Button();
            this.removeButton = new System.Windows.Forms.Button();
            this.hashedSigLabel = new System.Windows.Forms.Label();
            this.racfHostRegBox = new System.Windows.Forms.TextBox();
            this.registerButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.racfHostArea = new System.Windows.Forms.Label();
            this.racfHostAreaErrorMsg = new System.Windows.Forms.Label();
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.friendTextBox = new System.Windows.Forms.TextBox();
            this.friendLabel = new System.Windows.Forms.Label();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.SelfRegistrationBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.updateButton = new System.Windows.Forms.Button();
            this.btnPing = new System.Windows.Forms.Button();
            this.UpperCasePasswordCheckbox = new System.Windows.Forms.CheckBox();
            this.comboReaders = new System.Windows.Forms.ComboBox();
            this.lblReaders = new System.Windows.Forms.Label();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.useRACFPassPhraseChk = new System.Windows.Forms.CheckBox();
            this.racfHostConfigSettingsBox = new System.Windows.Forms.GroupBox();
            this.racfAuthBox = new System.Windows.Forms.GroupBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.statusStrip1.SuspendLayout();
            this.racfHostConfigSettingsBox.SuspendLayout();
            this.racfAuthBox.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // racfid
            // 
            this.racfid.AutoSize = true;
            this.racfid.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.racfid.Location = new System.Drawing.Point(18, 32);
            this.racfid.Name = "racfid";
            this.racfid.Size = new System.Drawing.Size(59, 17);
            this.racfid.TabIndex = 5;
            this.racfid.Text = "User ID:";
            // 
            // idTextBox
            // 
            this.idTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.idTextBox.Location = new System.Drawing.Point(160, 26);
            this.idTextBox.MaxLength = 8;
            this.idTextBox.Name = "idTextBox";
            this.idTextBox.Size = new System.Drawing.Size(157, 23);
            this.idTextBox.TabIndex = 0;
            this.idTextBox.Click += new System.EventHandler(this.idTextBox_Click);
            // 
            // passwordLabel
            // 
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.passwordLabel.Location = new System.Drawing.Point(18, 61);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.Size = new System.Drawing.Size(73, 17);
            this.passwordLabel.TabIndex = 6;
            this.passwordLabel.Text = "Password:";
            // 
            // userPassTextBox
            // 
            this.userPassTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.userPassTextBox.Location = new System.Drawing.Point(160, 56);
            this.userPassTextBox.MaxLength = 8;
            this.userPassTextBox.Name = "userPassTextBox";
            this.userPassTextBox.PasswordChar = '*';
            this.userPassTextBox.Size = new System.Drawing.Size(157, 23);
            this.userPassTextBox.TabIndex = 1;
            this.userPassTextBox.Click += new System.EventHandler(this.userPassTextBox_Click);
            // 
            // pinLabel
            // 
            this.pinLabel.AutoSize = true;
            this.pinLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pinLabel.Location = new System.Drawing.Point(21, 112);
            this.pinLabel.Name = "pinLabel";
            this.pinLabel.Size = new System.Drawing.Size(93, 17);
            this.pinLabel.TabIndex = 7;
            this.pinLabel.Text = "PIV Card PIN:";
            // 
            // pinTextBox
            // 
            this.pinTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pinTextBox.Location = new System.Drawing.Point(160, 109);
            this.pinTextBox.Name = "pinTextBox";
            this.pinTextBox.PasswordChar = '*';
            this.pinTextBox.Size = new System.Drawing.Size(157, 23);
            this.pinTextBox.TabIndex = 4;
            this.pinTextBox.Click += new System.EventHandler(this.pinTextBox_Click);
            // 
            // hostLabel
            // 
            this.hostLabel.AutoSize = true;
            this.hostLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.hostLabel.Location = new System.Drawing.Point(18, 100);
            this.hostLabel.Name = "hostLabel";
            this.hostLabel.Size = new System.Drawing.Size(41, 17);
            this.hostLabel.TabIndex = 11;
            this.hostLabel.Text = "Host:";
            // 
            // hostTextBox
            // 
            this.hostTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.hostTextBox.Location = new System.Drawing.Point(122, 97);
            this.hostTextBox.Name = "hostTextBox";
            this.hostTextBox.Size = new System.Drawing.Size(235, 23);
            this.hostTextBox.TabIndex = 1;
            this.hostTextBox.Click += new System.EventHandler(this.hostTextBox_Click);
            // 
            // portLabel
            // 
            this.portLabel.AutoSize = true;
            this.portLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.portLabel.Location = new System.Drawing.Point(18, 133);
            this.portLabel.Name = "portLabel";
            this.portLabel.Size = new System.Drawing.Size(38, 17);
            this.portLabel.TabIndex = 11;
            this.portLabel.Text = "Port:";
            // 
            // portTextBox
            // 
            this.portTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.portTextBox.Location = new System.Drawing.Point(122, 130);
            this.portTextBox.MaxLength = 5;
            this.portTextBox.Name = "portTextBox";
            this.portTextBox.Size = new System.Drawing.Size(57, 23);
            this.portTextBox.TabIndex = 2;
            this.portTextBox.Click += new System.EventHandler(this.portTextBox_Click);
            // 
            // addButton
            // 
            this.addButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.addButton.Location = new System.Drawing.Point(398, 50);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(124, 27);
            this.addButton.TabIndex = 3;
            this.addButton.Text = "Add";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // removeButton
            // 
            this.removeButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.removeButton.Location = new System.Drawing.Point(398, 83);
            this.removeButton.Name = "removeButton";
            this.removeButton.Size = new System.Drawing.Size(124, 27);
            this.removeButton.TabIndex = 4;
            this.removeButton.Text = "Remove";
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // hashedSigLabel
            // 
            this.hashedSigLabel.AutoSize = true;
            this.hashedSigLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.hashedSigLabel.Location = new System.Drawing.Point(6, 22);
            this.hashedSigLabel.Name = "hashedSigLabel";
            this.hashedSigLabel.Size = new System.Drawing.Size(267, 17);
            this.hashedSigLabel.TabIndex = 0;
            this.hashedSigLabel.Text = "Hashed Signature Value for Registration:";
            // 
            // racfHostRegBox
            // 
            this.racfHostRegBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.racfHostRegBox.Location = new System.Drawing.Point(274, 19);
            this.racfHostRegBox.Name = "racfHostRegBox";
            this.racfHostRegBox.ReadOnly = true;
            this.racfHostRegBox.Size = new System.Drawing.Size(603, 23);
            this.racfHostRegBox.TabIndex = 1;
            // 
            // registerButton
            // 
            this.registerButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.registerButton.Location = new System.Drawing.Point(7, 57);
            this.registerButton.Name = "registerButton";
            this.registerButton.Size = new System.Drawing.Size(870, 32);
            this.registerButton.TabIndex = 2;
            this.registerButton.Text = "Register with Host";
            this.registerButton.UseVisualStyleBackColor = true;
            this.registerButton.Click += new System.EventHandler(this.registerButton_Click);
            // 
            // closeButton
            // 
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.closeButton.Location = new System.Drawing.Point(758, 5);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(136, 32);
            this.closeButton.TabIndex = 5;
            this.closeButton.Text = "Close Window";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // racfHostArea
            // 
            this.racfHostArea.AutoSize = true;
            this.racfHostArea.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.racfHostArea.Location = new System.Drawing.Point(525, 17);
            this.racfHostArea.Name = "racfHostArea";
            this.racfHostArea.Size = new System.Drawing.Size(75, 17);
            this.racfHostArea.TabIndex = 19;
            this.racfHostArea.Text = "Host Area:";
            // 
            // racfHostAreaErrorMsg
            // 
            this.racfHostAreaErrorMsg.AccessibleRole = System.Windows.Forms.AccessibleRole.Alert;
            this.racfHostAreaErrorMsg.AutoSize = true;
            this.racfHostAreaErrorMsg.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.racfHostAreaErrorMsg.ForeColor = System.Drawing.Color.Red;
            this.racfHostAreaErrorMsg.Location = new System.Drawing.Point(12, 521);
            this.racfHostAreaErrorMsg.Name = "racfHostAreaErrorMsg";
            this.racfHostAreaErrorMsg.Size = new System.Drawing.Size(107, 17);
            this.racfHostAreaErrorMsg.TabIndex = 23;
            this.racfHostAreaErrorMsg.Text = "Host Area Error";
            // 
            // listView1
            // 
            this.listView1.AllowColumnReorder = true;
            this.listView1.AutoArrange = false;
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.listView1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.listView1.FullRowSelect = true;
            this.listView1.GridLines = true;
            this.listView1.HideSelection = false;
            this.listView1.Location = new System.Drawing.Point(529, 37);
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(348, 146);
            this.listView1.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.listView1.TabIndex = 7;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Friendly Name";
            this.columnHeader1.Width = 100;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Host";
            this.columnHeader2.Width = 151;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Port";
            this.columnHeader3.Width = 95;
            // 
            // friendTextBox
            // 
            this.friendTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.friendTextBox.Location = new System.Drawing.Point(122, 64);
            this.friendTextBox.Name = "friendTextBox";
            this.friendTextBox.Size = new System.Drawing.Size(157, 23);
            this.friendTextBox.TabIndex = 0;
            // 
            // friendLabel
            // 
            this.friendLabel.AutoSize = true;
            this.friendLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.friendLabel.Location = new System.Drawing.Point(18, 67);
            this.friendLabel.Name = "friendLabel";
            this.friendLabel.Size = new System.Drawing.Size(103, 17);
            this.friendLabel.TabIndex = 10;
            this.friendLabel.Text = "Friendly Name:";
            // 
            // statusStrip1
            // 
            this.statusStrip1.AccessibleRole = System.Windows.Forms.AccessibleRole.Alert;
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 546);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(898, 22);
            this.statusStrip1.TabIndex = 27;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.AccessibleRole = System.Windows.Forms.AccessibleRole.Alert;
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(118, 17);
            this.toolStripStatusLabel1.Text = "toolStripStatusLabel1";
            // 
            // SelfRegistrationBackgroundWorker
            // 
            this.SelfRegistrationBackgroundWorker.WorkerReportsProgress = true;
            this.SelfRegistrationBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.SelfRegistrationBackgroundWorker_DoWork);
            this.SelfRegistrationBackgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.SelfRegistrationBackgroundWorker_ProgressChanged);
            this.SelfRegistrationBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.SelfRegistrationBackgroundWorker_RunWorkerCompleted);
            // 
            // updateButton
            // 
            this.updateButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.updateButton.Location = new System.Drawing.Point(398, 118);
            this.updateButton.Name = "updateButton";
            this.updateButton.Size = new System.Drawing.Size(124, 27);
            this.updateButton.TabIndex = 5;
            this.updateButton.Text = "Update";
            this.updateButton.UseVisualStyleBackColor = true;
            this.updateButton.Click += new System.EventHandler(this.updateButton_Click);
            // 
            // btnPing
            // 
            this.btnPing.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnPing.Location = new System.Drawing.Point(398, 155);
            this.btnPing.Name = "btnPing";
            this.btnPing.Size = new System.Drawing.Size(124, 27);
            this.btnPing.TabIndex = 6;
            this.btnPing.Text = "Test Connection";
            this.btnPing.UseVisualStyleBackColor = true;
            this.btnPing.Click += new System.EventHandler(this.btnPing_Click);
            // 
            // UpperCasePasswordCheckbox
            // 
            this.UpperCasePasswordCheckbox.AutoSize = true;
            this.UpperCasePasswordCheckbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.UpperCasePasswordCheckbox.Location = new System.Drawing.Point(338, 87);
            this.UpperCasePasswordCheckbox.Name = "UpperCasePasswordCheckbox";
            this.UpperCasePasswordCheckbox.Size = new System.Drawing.Size(167, 21);
            this.UpperCasePasswordCheckbox.TabIndex = 3;
            this.UpperCasePasswordCheckbox.Text = "Upper Case Password";
            this.UpperCasePasswordCheckbox.UseVisualStyleBackColor = true;
            // 
            // comboReaders
            // 
            this.comboReaders.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboReaders.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboReaders.FormattingEnabled = true;
            this.comboReaders.Location = new System.Drawing.Point(143, 10);
            this.comboReaders.Name = "comboReaders";
            this.comboReaders.Size = new System.Drawing.Size(240, 24);
            this.comboReaders.TabIndex = 4;
            this.comboReaders.SelectedIndexChanged += new System.EventHandler(this.comboReaders_SelectedIndexChanged);
            // 
            // lblReaders
            // 
            this.lblReaders.AutoSize = true;
            this.lblReaders.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblReaders.Location = new System.Drawing.Point(11, 13);
            this.lblReaders.Name = "lblReaders";
            this.lblReaders.Size = new System.Drawing.Size(127, 16);
            this.lblReaders.TabIndex = 3;
            this.lblReaders.Text = "Smart Card Reader:";
            this.lblReaders.Click += new System.EventHandler(this.lblReaders_Click);
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BackgroundWorker1_DoWork);
            this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.BackgroundWorker1_ProgressChanged);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.BackgroundWorker1_RunWorkerCompleted);
            // 
            // useRACFPassPhraseChk
            // 
            this.useRACFPassPhraseChk.AutoSize = true;
            this.useRACFPassPhraseChk.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.useRACFPassPhraseChk.Location = new System.Drawing.Point(21, 85);
            this.useRACFPassPhraseChk.Name = "useRACFPassPhraseChk";
            this.useRACFPassPhraseChk.Size = new System.Drawing.Size(256, 21);
            this.useRACFPassPhraseChk.TabIndex = 2;
            this.useRACFPassPhraseChk.Text = "Enable Passphrase (100 chars max)";
            this.useRACFPassPhraseChk.UseVisualStyleBackColor = true;
            this.useRACFPassPhraseChk.CheckedChanged += new System.EventHandler(this.useRACFPassPhraseChk_CheckedChanged);
            // 
            // racfHostConfigSettingsBox
            // 
            this.racfHostConfigSettingsBox.Controls.Add(this.friendTextBox);
            this.racfHostConfigSettingsBox.Controls.Add(this.portTextBox);
            this.racfHostConfigSettingsBox.Controls.Add(this.portLabel);
            this.racfHostConfigSettingsBox.Controls.Add(this.hostTextBox);
            this.racfHostConfigSettingsBox.Controls.Add(this.hostLabel);
            this.racfHostConfigSettingsBox.Controls.Add(this.friendLabel);
            this.racfHostConfigSettingsBox.Controls.Add(this.listView1);
            this.racfHostConfigSettingsBox.Controls.Add(this.racfHostArea);
            this.racfHostConfigSettingsBox.Controls.Add(this.btnPing);
            this.racfHostConfigSettingsBox.Controls.Add(this.updateButton);
            this.racfHostConfigSettingsBox.Controls.Add(this.addButton);
            this.racfHostConfigSettingsBox.Controls.Add(this.removeButton);
            this.racfHostConfigSettingsBox.Location = new System.Drawing.Point(7, 205);
            this.racfHostConfigSettingsBox.Name = "racfHostConfigSettingsBox";
            this.racfHostConfigSettingsBox.Size = new System.Drawing.Size(887, 198);
            this.racfHostConfigSettingsBox.TabIndex = 7;
            this.racfHostConfigSettingsBox.TabStop = false;
            this.racfHostConfigSettingsBox.Text = "Host Configuration Settings";
            // 
            // racfAuthBox
            // 
            this.racfAuthBox.Controls.Add(this.pinTextBox);
            this.racfAuthBox.Controls.Add(this.UpperCasePasswordCheckbox);
            this.racfAuthBox.Controls.Add(this.pinLabel);
            this.racfAuthBox.Controls.Add(this.userPassTextBox);
            this.racfAuthBox.Controls.Add(this.useRACFPassPhraseChk);
            this.racfAuthBox.Controls.Add(this.passwordLabel);
            this.racfAuthBox.Controls.Add(this.racfid);
            this.racfAuthBox.Controls.Add(this.idTextBox);
            this.racfAuthBox.Location = new System.Drawing.Point(7, 40);
            this.racfAuthBox.Name = "racfAuthBox";
            this.racfAuthBox.Size = new System.Drawing.Size(887, 157);
            this.racfAuthBox.TabIndex = 6;
            this.racfAuthBox.TabStop = false;
            this.racfAuthBox.Text = "Host Authentication";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.racfHostRegBox);
            this.groupBox1.Controls.Add(this.hashedSigLabel);
            this.groupBox1.Controls.Add(this.registerButton);
            this.groupBox1.Location = new System.Drawing.Point(7, 423);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(887, 95);
            this.groupBox1.TabIndex = 31;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Host Registration";
            // 
            // SelfAutomatedRegistration
            // 
            this.AcceptButton = this.registerButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(898, 568);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.racfAuthBox);
            this.Controls.Add(this.racfHostConfigSettingsBox);
            this.Controls.Add(this.comboReaders);
            this.Controls.Add(this.lblReaders);
            this.Controls.Add(this.racfHostAreaErrorMsg);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.statusStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SelfAutomatedRegistration";
            this.Text = "Self Automated Registration";
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.racfHostConfigSettingsBox.ResumeLayout(false);
            this.racfHostConfigSettingsBox.PerformLayout();
            this.racfAuthBox.ResumeLayout(false);
            this.racfAuthBox.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label racfid;
        private System.Windows.Forms.TextBox idTextBox;
        private System.Windows.Forms.Label passwordLabel;
        private System.Windows.Forms.TextBox userPassTextBox;
        private System.Windows.Forms.Label pinLabel;
        private System.Windows.Forms.TextBox pinTextBox;
        private System.Windows.Forms.Label hostLabel;
        private System.Windows.Forms.TextBox hostTextBox;
        private System.Windows.Forms.Label portLabel;
        private System.Windows.Forms.TextBox portTextBox;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button removeButton;
        private System.Windows.Forms.Label hashedSigLabel;
        private System.Windows.Forms.TextBox racfHostRegBox;
        private System.Windows.Forms.Button registerButton;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.Label racfHostArea;
        private System.Windows.Forms.Label racfHostAreaErrorMsg;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.TextBox friendTextBox;
        private System.Windows.Forms.Label friendLabel;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.ComponentModel.BackgroundWorker SelfRegistrationBackgroundWorker;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.Button updateButton;
        private System.Windows.Forms.Button btnPing;
        private System.Windows.Forms.CheckBox UpperCasePasswordCheckbox;
        private System.Windows.Forms.ComboBox comboReaders;
        private System.Windows.Forms.Label lblReaders;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.CheckBox useRACFPassPhraseChk;
        private System.Windows.Forms.GroupBox racfHostConfigSettingsBox;
        private System.Windows.Forms.GroupBox racfAuthBox;
        private System.Windows.Forms.GroupBox groupBox1;
    }
}

namespace melleLor
{
    partial class ChangePw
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangePw));
            this.lblNewPw = new System.Windows.Forms.Label();
            this.lblOldPw = new System.Windows.Forms.Label();
            this.txtNewPw = new System.Windows.Forms.TextBox();
            this.txtOldPW = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.txtConfirmPw = new System.Windows.Forms.TextBox();
            this.lblUserId = new System.Windows.Forms.Label();
            this.txtUid = new System.Windows.Forms.TextBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.message = new System.Windows.Forms.RichTextBox();
            this.NewPassErrMsg = new System.Windows.Forms.Label();
            this.ConfirmNewErrMsg = new System.Windows.Forms.Label();
            this.lblExpiredMsg = new System.Windows.Forms.Label();
            this.UpperCasePasswordCheckbox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lblNewPw
            // 
            this.lblNewPw.AutoSize = true;
            this.lblNewPw.Location = new System.Drawing.Point(45, 105);
            this.lblNewPw.Name = "lblNewPw";
            this.lblNewPw.Size = new System.Drawing.Size(81, 13);
            this.lblNewPw.TabIndex = 22;
            this.lblNewPw.Text = "New Password:";
            // 
            // lblOldPw
            // 
            this.lblOldPw.AutoSize = true;
            this.lblOldPw.Location = new System.Drawing.Point(45, 75);
            this.lblOldPw.Name = "lblOldPw";
            this.lblOldPw.Size = new System.Drawing.Size(75, 13);
            this.lblOldPw.TabIndex = 21;
            this.lblOldPw.Text = "Old Password:";
            // 
            // txtNewPw
            // 
            this.txtNewPw.AcceptsTab = true;
            this.txtNewPw.Location = new System.Drawing.Point(169, 101);
            this.txtNewPw.Name = "txtNewPw";
            this.txtNewPw.PasswordChar = '*';
            this.txtNewPw.Size = new System.Drawing.Size(102, 20);
            this.txtNewPw.TabIndex = 1;
            this.txtNewPw.TextChanged += new System.EventHandler(this.txtNewPw_TextChanged);
            // 
            // txtOldPW
            // 
            this.txtOldPW.AcceptsTab = true;
            this.txtOldPW.Location = new System.Drawing.Point(170, 71);
            this.txtOldPW.Name = "txtOldPW";
            this.txtOldPW.PasswordChar = '*';
            this.txtOldPW.ReadOnly = true;
            this.txtOldPW.Size = new System.Drawing.Size(102, 20);
            this.txtOldPW.TabIndex = 19;
            this.txtOldPW.TabStop = false;
            // 
            // btnOk
            // 
            this.btnOk.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOk.Location = new System.Drawing.Point(69, 249);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 18;
            this.btnOk.Text = "Submit";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(45, 136);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(116, 13);
            this.label2.TabIndex = 24;
            this.label2.Text = "Confirm new password:";
            // 
            // txtConfirmPw
            // 
            this.txtConfirmPw.AcceptsTab = true;
            this.txtConfirmPw.Location = new System.Drawing.Point(169, 132);
            this.txtConfirmPw.Name = "txtConfirmPw";
            this.txtConfirmPw.PasswordChar = '*';
            this.txtConfirmPw.Size = new System.Drawing.Size(102, 20);
            this.txtConfirmPw.TabIndex = 2;
            this.txtConfirmPw.TextChanged += new System.EventHandler(this.txtConfirmPw_TextChanged);
            // 
            // lblUserId
            // 
            this.lblUserId.AutoSize = true;
            this.lblUserId.Location = new System.Drawing.Point(45, 45);
            this.lblUserId.Name = "lblUserId";
            this.lblUserId.Size = new System.Drawing.Size(43, 13);
            this.lblUserId.TabIndex = 26;
            this.lblUserId.Text = "UserID:";
            // 
            // txtUid
            // 
            this.txtUid.AcceptsTab = true;
            this.txtUid.Location = new System.Drawing.Point(170, 41);
            this.txtUid.Name = "txtUid";
            this.txtUid.ReadOnly = true;
            this.txtUid.Size = new System.Drawing.Size(102, 20);
            this.txtUid.TabIndex = 25;
            this.txtUid.TabStop = false;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new System.Drawing.Point(169, 249);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 27;
            this.btnCancel.Text = "Close";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // message
            // 
            this.message.BackColor = System.Drawing.SystemColors.Control;
            this.message.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.message.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.message.Location = new System.Drawing.Point(6, 178);
            this.message.Name = "message";
            this.message.ReadOnly = true;
            this.message.Size = new System.Drawing.Size(304, 50);
            this.message.TabIndex = 28;
            this.message.Text = "";
            // 
            // NewPassErrMsg
            // 
            this.NewPassErrMsg.AutoSize = true;
            this.NewPassErrMsg.BackColor = System.Drawing.Color.White;
            this.NewPassErrMsg.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.NewPassErrMsg.ForeColor = System.Drawing.Color.Red;
            this.NewPassErrMsg.Location = new System.Drawing.Point(277, 103);
            this.NewPassErrMsg.Name = "NewPassErrMsg";
            this.NewPassErrMsg.Size = new System.Drawing.Size(13, 17);
            this.NewPassErrMsg.TabIndex = 30;
            this.NewPassErrMsg.Text = "*";
            this.NewPassErrMsg.Visible = false;
            // 
            // ConfirmNewErrMsg
            // 
            this.ConfirmNewErrMsg.AutoSize = true;
            this.ConfirmNewErrMsg.BackColor = System.Drawing.Color.White;
            this.ConfirmNewErrMsg.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ConfirmNewErrMsg.ForeColor = System.Drawing.Color.Red;
            this.ConfirmNewErrMsg.Location = new System.Drawing.Point(277, 134);
            this.ConfirmNewErrMsg.Name = "ConfirmNewErrMsg";
            this.ConfirmNewErrMsg.Size = new System.Drawing.Size(13, 17);
            this.ConfirmNewErrMsg.TabIndex = 31;
            this.ConfirmNewErrMsg.Text = "*";
            this.ConfirmNewErrMsg.Visible = false;
            // 
            // lblExpiredMsg
            // 
            this.lblExpiredMsg.AccessibleDescription = "expiredmessage";
            this.lblExpiredMsg.AccessibleName = "expiredmessage";
            this.lblExpiredMsg.AutoSize = true;
            this.lblExpiredMsg.Location = new System.Drawing.Point(45, 9);
            this.lblExpiredMsg.Name = "lblExpiredMsg";
            this.lblExpiredMsg.Size = new System.Drawing.Size(163, 13);
            this.lblExpiredMsg.TabIndex = 32;
            this.lblExpiredMsg.Text = "Your current password is expired:";
            // 
            // UpperCasePasswordCheckbox
            // 
            this.UpperCasePasswordCheckbox.AutoSize = true;
            this.UpperCasePasswordCheckbox.Location = new System.Drawing.Point(48, 158);
            this.UpperCasePasswordCheckbox.Name = "UpperCasePasswordCheckbox";
            this.UpperCasePasswordCheckbox.Size = new System.Drawing.Size(131, 17);
            this.UpperCasePasswordCheckbox.TabIndex = 33;
            this.UpperCasePasswordCheckbox.Text = "Upper Case Password";
            this.UpperCasePasswordCheckbox.UseVisualStyleBackColor = true;
            // 
            // ChangePw
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(317, 287);
            this.Controls.Add(this.UpperCasePasswordCheckbox);
            this.Controls.Add(this.lblExpiredMsg);
            this.Controls.Add(this.ConfirmNewErrMsg);
            this.Controls.Add(this.NewPassErrMsg);
            this.Controls.Add(this.message);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblUserId);
            this.Controls.Add(this.txtUid);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtConfirmPw);
            this.Controls.Add(this.lblNewPw);
            this.Controls.Add(this.lblOldPw);
            this.Controls.Add(this.txtNewPw);
            this.Controls.Add(this.txtOldPW);
            this.Controls.Add(this.btnOk);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ChangePw";
            this.Text = "ChangePw";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label lblNewPw;
        private System.Windows.Forms.Label lblOldPw;
        private System.Windows.Forms.TextBox txtNewPw;
        private System.Windows.Forms.TextBox txtOldPW;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtConfirmPw;
        private System.Windows.Forms.Label lblUserId;
        private System.Windows.Forms.TextBox txtUid;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.RichTextBox message;
        private System.Windows.Forms.Label NewPassErrMsg;
        private System.Windows.Forms.Label ConfirmNewErrMsg;
        private System.Windows.Forms.Label lblExpiredMsg;
        private System.Windows.Forms.CheckBox UpperCasePasswordCheckbox;
    }
}

/*
 * A dialog that changes a user's password on a remote host. The constructor fills the read-only
 * user ID and old-password boxes and disables Submit and the confirm box. Typing a new password
 * enables the confirm box, and typing a confirmation enables Submit. Submit runs VerifyFields,
 * which checks the match and may upper-case both entries, and then SubmitChange, which sends the
 * request through ezIntegAuthentication. Results are shown in message boxes and left in public
 * fields such as ChangeSuccess, NewPass and Cancelled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;

using com.pelberix.ezIntegrator;

namespace melleLor
{
    public partial class ChangePw : System.Windows.Forms.Form
    {
        /// <summary>
        /// One static logger shared by every instance of the dialog.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger("ezPIVCard");

        public ChangePw(string host,int port, string uid, string oldpw, string msg)
        {
            InitializeComponent();
            ChangePwLogger();

            message.Text = msg;
            Hostname = host;
            Hostport = port;

            UserID = uid;
            OldPw = oldpw;

            txtOldPW.Text = oldpw;
            txtUid.Text = uid;

            btnOk.Enabled = false;
            txtConfirmPw.Enabled = false;
        }
        private void ChangePwLogger()
        {
            // Loads the log4net configuration, then points only the first FileAppender found at
            // ezPIVCard.log under the user's Personal folder.
            path = System.Environment.GetFolderPath(
                            System.Environment.SpecialFolder.Personal) + @"\ezPIVCard";
            string physPath = path + @"\ezPIVCard.log";

            // Point the file appender at the log file
            log4net.Config.XmlConfigurator.Configure();
            Hierarchy hierarchy = (Hierarchy)log4net.LogManager.GetRepository();

            foreach (IAppender appender in hierarchy.GetAppenders())
            {
                if (appender is FileAppender)
                {
                    FileAppender fileAppender = (FileAppender)appender;
                    fileAppender.File = physPath;
                    // Without ActivateOptions, the new File value would not take effect on an
                    // appender that is already configured.
                    fileAppender.ActivateOptions();
                    break;
                }
            }

            logger.Info("Application started. -- ChangePw");
        }

        /// <summary>
        /// Public state written while the dialog runs.
        /// </summary>
        public string ezMsg = "";
        public string NewPass = "";
        public string UserID = "";
        public string OldPw = "";
        public bool InvalidPw = false;
        public bool Cancelled = false;
        public bool ChangeSuccess = false;
        
        public string MessagePassed = "";
        private string path = "";

        /// <summary>
        /// Reads and writes the rich text box directly, so setting it also changes the text on the
        /// form.
        /// </summary>
        public string pwMessage
        {
            get { return this.message.Text; }
            set { message.Text = value; }
        }

        public int Hostport;
        public string Hostname;

        protected bool SubmitChange()
        {
        
            // The request is built from the text boxes, not from the UserID and OldPw fields, so
            // changing those fields after construction has no effect here.
            ezIntegAuthentication newUser = new ezIntegAuthentication();

            newUser.setUserID(txtUid.Text);
            newUser.setPassword(txtOldPW.Text);
            newUser.setNewPassword(txtNewPw.Text);

            //set properties of ezService
            newUser.setServerName(Hostname);
            newUser.setPort(Hostport);

            //sending request to host
            newUser.sendRequest();


            
            
            // A zero or negative return code falls through to the success path. A positive code
            // shows the host's message and keeps the dialog open; the 081000 text also clears the
            // new password for another try.
            if (newUser.getReturnCode() > 0)
            {
                ezMsg = newUser.getMessage();
                if (ezMsg.Contains("081000 The new password is not valid"))
                {
                    // The boxes are cleared before pwMessage is set because their TextChanged
                    // handlers blank pwMessage.
                    this.txtConfirmPw.Text = "";
                    this.txtNewPw.Text = "";
                    txtNewPw.Focus();
                    pwMessage = "EZPIV185: The new password is not valid.  Try again." ;
                    ShowMeTheMessage(pwMessage);
                    return false;
                }
                pwMessage = ezMsg;
                ShowMeTheMessage(pwMessage);
                return false;
            }
            pwMessage = "EZPIV186: Password change successful.";
            ShowMeTheMessage(pwMessage);
            this.message.Width = 300;
            // NewPass keeps the text after VerifyFields may have upper-cased it.
            NewPass = txtNewPw.Text;
            this.ChangeSuccess = true;
            
            return true;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            
            if (VerifyFields())  // also convert to Upper Case
            {             
                if (!SubmitChange())  // returns false
                {
                    // After a failed change, Submit stays enabled so the user can retry.
                    btnOk.Enabled = true;
                }
                else // Returns True
                {
                    // After a successful change, Submit and both password boxes are disabled.
                    btnOk.Enabled = false;
                    txtNewPw.Enabled = false;
                    txtConfirmPw.Enabled = false;
                    
                }
            }
        
        }

        /// <summary>
        /// The match check runs before upper-casing. With the checkbox ticked, "abc" and "ABC"
        /// still fail to match. Two empty boxes match, so an empty new password goes through.
        /// </summary>
        protected bool VerifyFields()
        {
            
            if (txtConfirmPw.Text != txtNewPw.Text)
            {
                pwMessage = "EZPIV187: Confirming password does not match.  Try again.";
                ShowMeTheMessage(pwMessage);
               
                return false;
            }
            else
            {
                btnOk.Enabled = true;
                NewPassErrMsg.Visible = false;

                if (UpperCasePasswordCheckbox.Checked)
                {
                    // Writing changed text raises the TextChanged handlers, which clear pwMessage
                    // and re-enable the confirm box and Submit.
                    txtConfirmPw.Text = txtConfirmPw.Text.ToUpper();
                    txtNewPw.Text = txtNewPw.Text.ToUpper();
                    
                }
                return true;
            }
        }

        /// <summary>
        /// Shows a modal box with an empty caption and a single OK button.
        /// </summary>
        private void ShowMeTheMessage(string mess)
        {
            String caption = "";
            MessageBoxButtons buttons = MessageBoxButtons.OK;
            DialogResult result;

            result = MessageBox.Show(mess, caption, buttons);

        }
    
        private void btnCancel_Click(object sender, EventArgs e)
        {
            
            // After a successful change, closing the dialog leaves Cancelled false.
            if (!ChangeSuccess) {
                Cancelled = true;
            }
            
        }

        private void txtNewPw_TextChanged(object sender, EventArgs e)
        {
            // The confirm box becomes usable only once the new-password box has been edited.
            txtConfirmPw.Enabled = true;
            pwMessage = "";
            NewPassErrMsg.Visible = false;
            ConfirmNewErrMsg.Visible = false;
        }

        private void txtConfirmPw_TextChanged(object sender, EventArgs e)
        {
            // Any edit enables Submit, even a mismatch. Matching is checked only when Submit is
            // clicked.
            btnOk.Enabled = true;
            pwMessage = "";
            NewPassErrMsg.Visible = false;
            ConfirmNewErrMsg.Visible = false;
        }
    }
}

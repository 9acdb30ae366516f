/*
 * Registration form for producing a signature from a PIV card. On construction it sets up logging,
 * and a background worker lists readers through ReaderList to fill the combo box. Picking a reader
 * verifies the card on a thread-pool task, and Generate Signature is enabled only on success.
 * Clicking Generate validates the PIN, copies form state into a new RegistrationGen, and starts a
 * second worker. That worker's progress and completion handlers copy RegistrationGen's text fields
 * and button flags back onto the controls on the UI thread, so RegistrationGen is the state shared
 * by worker and form and must be built before RunWorkerAsync.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.IO;
using log4net.Core;
using System.Runtime.Remoting;
using System.Security.Cryptography;

namespace melleLor
{
    public partial class Registration : Form
    {
        public string toolStripStatusLabel1Text = "";
        public string pinTextBoxText = "";

        private IPivCard _pivCard;
        private string _eccType;
        private bool _enhancedTraceOn;

        /// <summary>
        /// _readerIndex is zero-based in the reader list, while the combo index is one higher
        /// because item 0 is a placeholder.
        /// </summary>
        public string _readerName = string.Empty;
        public int _readerIndex = 0;

        /// <summary>
        /// A new instance is built by RunThread for each run, and the registration worker's
        /// handlers read it, so they must fire only after RunThread.
        /// </summary>
        private RegistrationGen registrationThread;
        private ReaderList ReaderThread;

        private Message myMessage;

        /// <summary>
        /// Set by progress report 1 or by a failed run, and consumed once in RunWorkerCompleted.
        /// </summary>
        private bool showMessageBox = false;

        /// <summary>
        /// Set by RegistrationLogger and handed to each RegistrationGen.
        /// </summary>
        private string path = "";

        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("ezPIVCard");

        /// <summary>
        /// ControlBox is off until a reader is verified, so Close is the only way out. The
        /// placeholder item stays until the reader worker completes.
        /// </summary>
        public Registration(IPivCard pivCard, string eccType, bool enhancedTraceOn)
        {
            _pivCard = pivCard;
            _eccType = eccType;
            _enhancedTraceOn = enhancedTraceOn;

            myMessage = new Message();
            InitializeComponent();

            pinErrorMsg.Text = "";
            toolStripStatusLabel1.Text = "";
            registerButton.Enabled = false;
            copyButton.Enabled = false;
            RegistrationLogger();
            comboReaders.Items.Add("No Reader found");
            ReaderThread = new ReaderList(backgroundWorker1);
            toolStripStatusLabel1.Text = "Searching for PIVCard...";
            backgroundWorker1.RunWorkerAsync();

            registerButton.Enabled = false;
            closeButton.Enabled = true;
            ControlBox = false;
        }

        #region Events

        /// <summary>
        /// Loads log4net from the app config, then redirects the first FileAppender found to
        /// Documents\ezPIVCard\ezPIVCard.log. ActivateOptions applies the new path, and any later
        /// file appenders keep their settings.
        /// </summary>
        private void RegistrationLogger()
        {
            path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\ezPIVCard";
            string logFile = path + @"\ezPIVCard.log";
            log4net.Config.XmlConfigurator.Configure();
            log4net.Repository.Hierarchy.Hierarchy h = (log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository();
            foreach (log4net.Appender.IAppender a in h.GetAppenders())
            {
                if (a is log4net.Appender.FileAppender)
                {
                    log4net.Appender.FileAppender fa = (log4net.Appender.FileAppender)a;
                    fa.File = logFile;
                    fa.ActivateOptions();
                    break;
                }
            }
            logger.Info("Application started. -- Registration Page");
        }

        private void BackgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            // This runs on the worker thread, not the UI thread, so the status label is set before
            // the worker starts.
            ReaderThread.InitializeReaderList(_pivCard, logger);
            e.Result = ReaderThread.EndOfProcessResult;
        }

        private void BackgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }

        /// <summary>
        /// Runs on the UI thread. The combo is rebuilt with a placeholder at index 0, so reader i
        /// appears at i+1.
        /// </summary>
        private void BackgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IReaderInfo ReaderInfo = ReaderThread.ReaderInfo;
            comboReaders.Items.Clear();
            comboReaders.Items.Add("Select Card Reader");
            if (ReaderThread.EndOfProcessResult != "0" && !string.IsNullOrEmpty(ReaderThread.ErrorMessageToDisplay))
            {
                ShowMeTheMessage(ReaderThread.ErrorMessageToDisplay);
            }

            // If ReaderInfo is null because an exception came before it was set, the
            // null-conditional comparison is false and the else branch runs.
            if (ReaderInfo?.ReaderList.Count > 0)
            {
                _readerIndex = ReaderInfo.SelectedReaderIndex;
                _readerName = ReaderInfo.SelectedReaderName;

                foreach (var item in ReaderInfo.ReaderList)
                {
                    comboReaders.Items.Add(item);
                }

                // SelectedReaderIndex -1 gives index 0, the placeholder, and 2 gives 3. Changing
                // the index raises SelectedIndexChanged, which verifies the card in that reader.
                comboReaders.SelectedIndex = _readerIndex + 1;

                registerButton.Enabled = false;
            }
            else
            {
                registerButton.Enabled = false;
                comboReaders.SelectedIndex = 0;
                ShowMeTheMessage("EZPIV111: No Smart card Reader found");
                this.ActiveControl = comboReaders;
            }
        }

        /// <summary>
        /// Shows a modal box, then mirrors the text on the status bar. Newlines become spaces, and
        /// text over 120 characters is cut to 115 plus "...", so 130 characters show as 118.
        /// </summary>
        private void ShowMeTheMessage(string mess)
        {
            string caption = "";
            MessageBoxButtons buttons = MessageBoxButtons.OK;
            DialogResult result;

            /* Displays the MessageBox.*/

            result = MessageBox.Show(mess, caption, buttons);

            mess = mess.Replace("\n", " ");
            if (mess.Length > 120)
            {
                toolStripStatusLabel1.Text = mess.Substring(0, 115) + "...";
            }
            else
            {
                toolStripStatusLabel1.Text = mess;
            }
        }

        /// <summary>
        /// A variant using ezMessageBox. Multi-line text is left-aligned, and the status bar is
        /// updated only when the dialog returns OK.
        /// </summary>
        private void ShowMeTheMess(string mess)
        {
            ezMessageBox ezMb = new ezMessageBox();
            ezMb.TopMost = true;
            ezMb.ezMessage = mess;
            if (mess.Contains('\n'))
            {
                ezMb.hza = HorizontalAlignment.Left;
            }
            else
            {
                ezMb.hza = HorizontalAlignment.Center;
            }
            try
            {
                if (ezMb.ShowDialog() == DialogResult.OK)
                {
                    ezMb.Close();
                    // Display message on status bar
                    mess = mess.Replace("\n", " ");
                    if (mess.Length > 120)
                    {
                        toolStripStatusLabel1.Text = mess.Substring(0, 115) + "...";
                    }
                    else
                    {
                        toolStripStatusLabel1.Text = mess;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Messagebox error: " + ex.Message);
            }
        }

        //SubmitReader Button Methods
        private async void comboReaders_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 is the placeholder and only disables Generate. Any other index verifies the
            // named reader's card.
            try
            {
                toolStripStatusLabel1.Text = "";
                if (comboReaders.SelectedIndex == 0)
                {
                    registerButton.Enabled = false;
                }
                else
                {
                    _readerName = comboReaders.SelectedItem.ToString();

                    bool success = false;
                    string message = "EZPIV400: No valid pivcard in selected reader named " + _readerName + ". \nSelect the reader you want from the dropdown";

                    try
                    {
                        // Card verification runs off the UI thread. Any failure is turned into a
                        // message, so nothing escapes the async void handler.
                        success = await Task.Run(() => _pivCard.VerifyCard(_readerName, "leave"));
                    }

                    catch (Exception ex)
                    {
                        message = "EZPIV402: Unable to read card in reader named " + _readerName + ": " + ex.Message + " ";
                    }

                    if (success)
                    {
                        registerButton.Enabled = true;
                        // Subtracts one for the placeholder, e.g. combo index 3 gives reader index
                        // 2.
                        _readerIndex = comboReaders.SelectedIndex - 1;
                        toolStripStatusLabel1.Text = "EZPIV150: Smart card selected: " + _readerName;                        
                        closeButton.Enabled = true;
                        ControlBox = true;
                        logger.Info(toolStripStatusLabel1.Text);
                        this.ActiveControl = pinTextBox;
                    }
                    else
                    {
                        registerButton.Enabled = false;
                        ShowMeTheMessage(message);
                        // Setting index 0 raises this handler again, which disables Generate and
                        // clears the status label.
                        comboReaders.SelectedIndex = 0;
                        closeButton.Enabled = true;
                        ControlBox = true;
                        logger.Info(message);                        
                        this.ActiveControl = comboReaders;
                    }
                }
            }
            catch (ArgumentException ex)
            {
                var a = ex.Message;
                logger.Error("ComboReaders error: " + a);
            }
        }

        //Close Button Method
        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
            logger.Info("Application exited. -- Registration Page");
        }

        //Verify Fields Method
        private bool verifyFields()
        {
            // Controls are disabled first, and each failure path re-enables Generate so the user
            // can retry.
            registerButton.Enabled = false;
            copyButton.Enabled = false;
            comboReaders.Enabled = true;

            pinErrorMsg.Text = "";

            // check the pin if empty
            if (pinTextBox.Text.Length == 0)
            {
                ShowMeTheMessage("EZPIV104: PIN is empty.");
                 this.ActiveControl = pinTextBox;
                registerButton.Enabled = true;
                copyButton.Enabled = false;
                return false;
            }
            // check to make sure characters are numbers
            int intPin = -1;
            // NumberStyles.None accepts digits only, with no sign or whitespace, and values past
            // Int32.MaxValue fail. For example, "1234" passes, while "-1", " 1234" and
            // "99999999999" fail.
            if (!Int32.TryParse(pinTextBox.Text, System.Globalization.NumberStyles.None, null, out intPin))
            {
                ShowMeTheMessage("EZPIV105: Invalid PIN characters. Only numbers allowed.");
                pinTextBox.Text = "";
                this.ActiveControl = pinTextBox;
                registerButton.Enabled = true;
                copyButton.Enabled = true;

                return false;                
            }

            return true;
        }

        private void registerButton_Click(object sender, EventArgs e)
        {
            if (verifyFields())
            {
                RunThread();
            }
        }        
       

        protected void RunThread()
        {           
            // The flags start false so the first progress report locks the controls while the card
            // works.
            registrationThread = new RegistrationGen(RegistrationBackgroundWorker, _eccType, _enhancedTraceOn);
            registrationThread.path = path;
            registrationThread.registerButtonEnabled = false;
            registrationThread.closeButtonEnabled =  false;
            registrationThread.comboReadersEnabled = false;

            registrationThread.sigTextBoxText = sigTextBox.Text;
            registrationThread.toolStripStatusLabel1Text = toolStripStatusLabel1.Text;
            registrationThread.pinTextBoxText = pinTextBox.Text;
            registrationThread.ReaderName = _readerName;
            registrationThread.readerNumber = _readerIndex;
            registrationThread.logger = logger;
            // verifyFields has already disabled Generate, so a second click cannot restart the
            // busy worker.
            RegistrationBackgroundWorker.RunWorkerAsync();
        }

        private void RegistrationBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. An exception thrown here reaches the completion handler
            // as e.Error.
            registrationThread.GenerateRegistration(_pivCard);
            e.Result = registrationThread.EndOfProcessResult;
        }


        private void RegistrationBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A run that ended in an exception is shown, and Register and Close work again.
            if (e.Error != null)
            {
                registrationThread.msgboxMessage = e.Error.Message;
                showMessageBox = true;
                registrationThread.registerButtonEnabled = registrationThread.closeButtonEnabled = true;
            }
            if (showMessageBox)
            {
                ShowMeTheMessage(registrationThread.msgboxMessage);
                showMessageBox = false;
            }            

            registerButton.Enabled = registrationThread.registerButtonEnabled;
            copyButton.Enabled = registrationThread.copyButtonEnabled;
            closeButton.Enabled = registrationThread.closeButtonEnabled;

            // focusItem is set by RegistrationGen, and an unknown or null value falls to Close.
            switch (registrationThread.focusItem)
            {
                case "pin":
                    this.ActiveControl = pinTextBox;
                    break;
                case "close":
                    this.ActiveControl = closeButton;
                    break;
                case "comboReader":
                    this.ActiveControl = comboReaders;
                    break;
                case "copy":
                    this.ActiveControl = copyButton;
                    break;
                default:
                    this.ActiveControl = closeButton;
                    break;
            }
        }

        private void RegistrationBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // A progress value of 1 asks for msgboxMessage to be shown once the run completes.
            if(e.ProgressPercentage == 1)
            {
                showMessageBox = true;
            }
            // Runs on the UI thread, so it can touch controls, and it copies every shared field
            // back each time.
            pinTextBox.Text = registrationThread.pinTextBoxText;
            sigTextBox.Text = registrationThread.sigTextBoxText;
            toolStripStatusLabel1.Text = registrationThread.toolStripStatusLabel1Text;
            registerButton.Enabled = registrationThread.registerButtonEnabled;
            copyButton.Enabled = registrationThread.copyButtonEnabled;
            closeButton.Enabled = registrationThread.closeButtonEnabled;
            comboReaders.Enabled = registrationThread.comboReadersEnabled;
        }


        //Copy Button Methods
        private void copyButton_Click(object sender, EventArgs e)
        {
            // Selecting all the text is only visual. The clipboard is written only when the
            // signature box is not empty.
            sigTextBox.SelectionStart = 0;
            sigTextBox.SelectionLength = sigTextBox.Text.Length;
            if (sigTextBox.SelectionLength > 0)
            {
                Clipboard.SetText(sigTextBox.Text);
                toolStripStatusLabel1.Text = "Signature copied to clipboard";
            }
        }

        #endregion
    }
}

/*
 * Runs the main window that turns a smart card PIN into a PIV pass. At start-up it points the log
 * file under the user's Documents folder, and a background worker lists card readers. That
 * worker's result fills the reader combo and hooks a PC/SC monitor for each reader; inserting or
 * removing a card moves the combo selection, which in turn verifies the card off the UI thread.
 * Generating a pass checks the PIN, copies form state into a TokenGeneration object, runs it on a
 * second background worker, and copies its fields back into the controls as progress and
 * completion arrive. A successful pass is shown in a dialog and starts a timer that later disables
 * the button that shows it again.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using PCSC;
using PCSC.Exceptions;
using PCSC.Monitoring;
using PCSC.Utils;
using PCSC.Iso7816;
using ezIntegDotNetDemo;

namespace melleLor
{
    // ReSharper disable once InconsistentNaming
    public partial class PIVAuthApp : Form
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("ezPIVCard");
        /// <summary>
        /// MAX_PASSWORD_LEN is the limit StartTokenProcess applies to the PIN, so a PIN of up to 8
        /// digits is accepted.
        /// </summary>
        public const int MAX_USERID_LEN = 8;
        public const int MAX_PASSWORD_LEN = 8;
        public const int MAX_PASSPHRASE_LEN = 100;
        /// <summary>
        /// The same card object is handed to the reader-list worker, the token worker, card
        /// verification and the registration dialogs.
        /// </summary>
        private readonly IPivCard _pivCard;
        private readonly string _eccType;
        private string _middlewareType;
        private TokenGeneration tokenGenerationThread;
        private ReaderList ReaderThread;
        private readonly Message myMessage;
        private string path = "";
        private string configPath;
        private string xmlFile;
        private delegate void UpdateUi();
        private readonly XmlDocument doc = new XmlDocument();
        /// <summary>
        /// Holds the reader chosen in the combo, or null after the placeholder entry is selected or
        /// verification fails; it is copied into each token run.
        /// </summary>
        public string _readerName = string.Empty;
        /// <summary>
        /// Zero-based position in the reader list. The combo holds a placeholder at index 0, so
        /// reader i sits at combo index i + 1; for example, reader 0 is combo item 1.
        /// </summary>
        public int _readerIndex = 0;
        private bool passwordChanged = false;
        private bool useHostPw = false;
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();//timer disables previous usage
        /// <summary>
        /// Set by a progress report of 1 during token generation and consumed, then cleared, when
        /// the worker completes, so the message box appears only after the run ends.
        /// </summary>
        private bool showMessageBox = false;
        /// <summary>
        /// Written by the card monitor callbacks, which run off the UI thread, and read by
        /// UpdateComboIndex after it is marshalled back to the UI thread.
        /// </summary>
        private bool cardInReader = false;

        private delegate void readListofReaders(ComboBox combo);

        public PIVAuthApp(IPivCard pivCard, string eccType)
        {
            _pivCard = pivCard;
            _eccType = eccType;
            try
            {
                // The controls must exist before the following steps touch them, and the logger is
                // set up before the reader search starts so that its log lines reach the file. Any
                // exception here is logged and swallowed, so the form can still open partly set
                // up.
                InitializeComponent();
                InitializePIVPassLogger();
                SetAuthAppFormInitialState();
                InitializeReaderListInBackground();
                ActiveControl = pinTextBox;
            }
            catch (Exception x)
            {
                logger.Error("Unable to create PivAuthApp.", x);
            }
        }

        private void InitializePIVPassLogger()
        {
            // The log goes to an ezPIVCard folder under the user's Documents folder, for example
            // Documents\ezPIVCard\ezPIVCard.log.
            path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\ezPIVCard";
            string logFile = path + @"\ezPIVCard.log";
            // Loads the log4net settings from the application configuration; the loop below then
            // overrides only the file path.
            log4net.Config.XmlConfigurator.Configure();
            log4net.Repository.Hierarchy.Hierarchy hierarchy =
                (log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository();
            // Configure log Path
            foreach (var appender in hierarchy.GetAppenders())
            {
                // Only the first file appender is redirected; the break leaves any later ones as
                // configured. ActivateOptions is required for log4net to reopen the appender at
                // the new path.
                if (appender is log4net.Appender.FileAppender)
                {
                    log4net.Appender.FileAppender fileAppender = (log4net.Appender.FileAppender)appender;
                    fileAppender.File = logFile;
                    fileAppender.ActivateOptions();
                    break;
                }
            }
            logger.Info("Application started. -- PIV Pass Generator");
        }

        private void SetAuthAppFormInitialState()
        {
            pinErrorMsg.Text = "";
            lblCredentialsError.Text = "";
            tokenDateTime.Text = "";
            TimeHexValue.Text = "";
            TimeDecValue.Text = "";
            HashedSignature.Text = "";
            EncryptedRACFID.Text = "";
            historyLabel.Text = "";
            comboReaders.Items.Clear();
            // Placeholder shown until the reader worker completes and replaces the list. The
            // generate button stays disabled until a card verifies.
            comboReaders.Items.Add("No Reader found");
            previousButton.Enabled = false;
            tokenButton.Enabled = false;
            chkLogging.Checked = false;
        }

        private void EnableNavigationThatInitializesPivCard(bool enable)
        {
            registerCardToolStripMenuItem.Enabled = enable;
            selfAutoRegCardToolStripMenuItem.Enabled = enable;
        }

        private async Task InitializeReaderListAsync()
        {

        }
        private void InitializeReaderListInBackground()
        {
            // The registration menu entries stay disabled until a card is found, since both
            // dialogs use the card.
            EnableNavigationThatInitializesPivCard(false);
            ReaderThread = new ReaderList(InitializeReaderListBackgroundWorker);
            toolStripStatusLabel1.Text = "Searching for PIVCard...";
            // Starts the search on a thread-pool thread. BackgroundWorker throws
            // InvalidOperationException if RunWorkerAsync is called while it is already busy, so
            // this runs once, from the constructor.
            InitializeReaderListBackgroundWorker.RunWorkerAsync();
        }

        private void InitializeReaderListBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread, so it leaves the controls alone; the completion handler
            // reads ReaderThread's results on the UI thread.
            ReaderThread.InitializeReaderList(_pivCard, logger);
            e.Result = ReaderThread.EndOfProcessResult;
        }

        private void InitializeReaderListBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        private void myCardRemovedMethod(object sender, CardStatusEventArgs e)
        {
            cardInReader = false;
            UpdateUi x = UpdateComboIndex;
            // Monitor events arrive on a PC/SC monitor thread, so the combo update is queued to
            // the UI thread with BeginInvoke and the callback returns without waiting.
            if (comboReaders.InvokeRequired)
            {
                comboReaders.BeginInvoke(x);
            }
        }

        private void MyCardInsertedMethod(object sender, CardStatusEventArgs e)
        {
            cardInReader = true;
            UpdateUi x = UpdateComboIndex;
            if (comboReaders.InvokeRequired)
            {
                comboReaders.BeginInvoke(x);
            }
        }

        private void UpdateComboIndex()
        {
            // Changing SelectedIndex raises SelectedIndexChanged, so an inserted card triggers
            // verification in comboReaders_SelectedIndexChangedAsync, and a removal moves to the
            // placeholder and disables the generate button.
            if (cardInReader)
            {
                // The +1 skips the placeholder at index 0.
                comboReaders.SelectedIndex = _readerIndex + 1;
                toolStripStatusLabel1.Text = "EZPIV197: Smartcard found";
            }
            else
            {
                comboReaders.SelectedIndex = 0;
                toolStripStatusLabel1.Text = "EZPIV198: Smartcard removed";
            }
        }

        public void AddCardEvents(String readerName)
        {
            var contextFactory = ContextFactory.Instance;
            // Each call creates a separate monitor on a system-scope context, started for just the
            // named reader; the completion handler calls this once for every reader listed.
            var monitor = new SCardMonitor(contextFactory, SCardScope.System);
            monitor.CardInserted += MyCardInsertedMethod;
            monitor.CardRemoved += myCardRemovedMethod;
            monitor.Start(readerName);
        }

        private void InitializeReaderListBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var readerInfo = ReaderThread.ReaderInfo;
            comboReaders.Items.Clear();
            // Replaces the initial "No Reader found" entry so that index 0 is always the
            // placeholder, whichever branch follows.
            comboReaders.Items.Add("Select Card Reader");
            tokenButton.Enabled = false;
            // EndOfProcessResult is a string code: "1" means the search raised an exception and
            // carries a message to show, and "0" means a reader with a card was picked. Any other
            // value leads to the no-card branch below when readers exist.
            if (ReaderThread.EndOfProcessResult == "1") //exception was thrown
            {
                ShowMeTheMessage(ReaderThread.ErrorMessageToDisplay);
            }
            // The null-conditional makes a null ReaderInfo count as no readers, which falls to the
            // else branch.
            if (readerInfo?.ReaderList.Count > 0)
            {
                if (ReaderThread.EndOfProcessResult == "0")//good to go
                {
                    _readerIndex = readerInfo.SelectedReaderIndex;
                    _readerName = readerInfo.SelectedReaderName;
                    foreach (string str in readerInfo.ReaderList)
                    {
                        comboReaders.Items.Add(str);
                        AddCardEvents(str);
                    }
                    // Selecting the detected reader raises SelectedIndexChanged, so the card is
                    // verified right away; for example, SelectedReaderIndex 1 selects combo item
                    // 2.
                    comboReaders.SelectedIndex = _readerIndex + 1;
                    EnableNavigationThatInitializesPivCard(true);
                }
                else
                {
                    foreach (string str in readerInfo.ReaderList)
                    {
                        comboReaders.Items.Add(str);
                        AddCardEvents(str);
                    }
                    EnableNavigationThatInitializesPivCard(false);
                    // Readers exist but none holds a card; monitors are still hooked, so inserting
                    // a card later selects that reader.
                    comboReaders.SelectedIndex = 0;
                    toolStripStatusLabel1.Text = "EZPIV199: No Smartcard in any reader found";
                }
            }
            else
            {
                comboReaders.SelectedIndex = 0;
                ActiveControl = comboReaders;
                EnableNavigationThatInitializesPivCard(false);
            }
        }

        /// <summary>
        /// The handler is async so that card verification runs off the UI thread while the reader
        /// light blinks. A failure to verify is turned into a message, so nothing escapes the
        /// async void handler.
        /// </summary>
        private async void comboReaders_SelectedIndexChangedAsync(object sender, EventArgs e)
        {
            toolStripStatusLabel1.Text = "";
            // Index 0 is the placeholder. This branch also runs when the failure path below resets
            // the selection to 0.
            if (comboReaders.SelectedIndex == 0)//"Select Card Reader"; do nothing
            {
                _readerName = null;
                tokenButton.Enabled = false;
            }
            else//User has selected a valid cardReader into _readerName
            {
                _readerName = comboReaders.SelectedItem.ToString();
                bool success = false;
                // Preset for the case where VerifyCard returns false; the catch replaces it with
                // the exception text.
                string message = "EZPIV400: No valid pivcard in selected reader named " + _readerName + ". \nSelect the reader you want from the dropdown";
                try
                {
                    // The await resumes on the UI thread, so the control updates below run on it.
                    success = await Task.Run(() => _pivCard.VerifyCard(_readerName, "reset"));
                }
                catch (Exception x)
                {
                    message = "EZPIV402: Unable to read card in reader named " + _readerName + ": " + x.Message + " ";
                }
                if (success)
                {
                    tokenButton.Enabled = true;
                    // Stores the zero-based reader index; for example, combo item 2 gives index 1.
                    _readerIndex = comboReaders.SelectedIndex - 1;
                    ActiveControl = pinTextBox;
                    toolStripStatusLabel1.Text = "EZPIV150: SmartCard selected: " + _readerName + ".  If your card reader light is blinking then please wait ...";
                    logger.Info(toolStripStatusLabel1.Text);
                    EnableNavigationThatInitializesPivCard(true);
                }
                else
                {
                    tokenButton.Enabled = false;
                    EnableNavigationThatInitializesPivCard(false);
                    ActiveControl = comboReaders;
                    // Resetting to 0 raises SelectedIndexChanged again, and that nested call runs
                    // the placeholder branch.
                    comboReaders.SelectedIndex = 0;
                    _readerIndex = 0;
                    _readerName = null;
                    logger.Info(message);
                    ShowMeTheMessage(message);
                }
            }
        }

        private void clearButton_Click(object sender, EventArgs e)
        {
            pinTextBox.Text = "";
            toolStripStatusLabel1.Text = "";
            tokenDateTime.Text = "";
            TimeHexValue.Text = "";
            TimeDecValue.Text = "";
            HashedSignature.Text = "";
            EncryptedRACFID.Text = "";
            lblCredentialsError.Text = "";
            ShowMeTheMessage("Fields Cleared");
            ActiveControl = pinTextBox;
        }

        /// <summary>
        /// Checks the PIN in three steps, each showing a message and returning focus to the PIN
        /// box: empty, not a plain non-negative integer, then longer than MAX_PASSWORD_LEN. Only
        /// after all three pass is the token worker started.
        /// </summary>
        protected void StartTokenProcess(IPivCard pivCard)
        {
            pinErrorMsg.Text = "";
            toolStripStatusLabel1.Text = "";
            lblCredentialsError.Text = "";

            if (pinTextBox.Text.Length == 0)
            {
                string msg = "EZPIV104: PIN is empty.";
                ShowMeTheMessage(msg);
                ActiveControl = pinTextBox;
                return;
            }

            // TryParse also fails when the number exceeds Int32.MaxValue (2147483647). For
            // example, "12345678901" gets EZPIV105 rather than the length message, while
            // "123456789" parses and gets EZPIV117.
            int tempPin;
            // Digits only: no sign and no white space.
            if (!Int32.TryParse(pinTextBox.Text, System.Globalization.NumberStyles.None, null, out tempPin))
            {
                string msg = "EZPIV105: Invalid PIN characters. Only numbers allowed.";
                ShowMeTheMessage(msg);
                ActiveControl = pinTextBox;
                return;
            }

            if (pinTextBox.Text.Length > MAX_PASSWORD_LEN)
            {
                string msg = "EZPIV117: PIN is more than 8 characters.";
                ShowMeTheMessage(msg);
                ActiveControl = pinTextBox;
                return;
            }

            // Disabling the controls, including the generate button, keeps the user from starting
            // a second run while the worker is busy, which RunWorkerAsync would reject.
            SetControlState(false);

            tokenGenerationThread = new TokenGeneration(GeneratorBackgroundWorker, _eccType);
            // Copy the form state to the thread and then copy back what we've gotten from the thread.
            tokenGenerationThread.path = path;
            tokenGenerationThread.previousButtonEnabled = false;
            tokenGenerationThread.historyLabelText = historyLabel.Text;
            tokenGenerationThread.toolStripStatusLabel1Text = toolStripStatusLabel1.Text;
            tokenGenerationThread.pinTextBoxText = pinTextBox.Text;
            tokenGenerationThread.generatedLabelText = generatedLabel.Text;
            tokenGenerationThread.tokenDateTimeText = tokenDateTime.Text;
            tokenGenerationThread.sReaderText = _readerName;
            tokenGenerationThread.readerNumber = _readerIndex;

            // The x fields receive the same reader name and index as the s fields.
            tokenGenerationThread.xReaderText = _readerName;
            tokenGenerationThread.xreaderNumber = _readerIndex;
            tokenGenerationThread.EnhancedTraceOn = chkLogging.Checked;
            tokenGenerationThread.logger = logger;
            // The completion handler re-enables the controls disabled above.
            GeneratorBackgroundWorker.RunWorkerAsync();
        }

        private void tokenButton_Click(object sender, EventArgs e)
        {
            StartTokenProcess(_pivCard);
        }

        private void SetControlState(bool state)
        {
            tokenButton.Enabled = state;
            clearButton.Enabled = state;
            pinTextBox.Enabled = state;
            closeButton.Enabled = state;
            chkLogging.Enabled = state;
            comboReaders.Enabled = state;
        }

        private void SetTimer()
        {
            //determine how long the pin will remain active
            //set timer value
            int timerTime = 1200000;
            string timerConfigPath =
            Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\ezPIVCard\" + @"Config.xml";

            try
            {
                if (File.Exists(timerConfigPath))
                {
                    XmlDocument docX = new XmlDocument();
                    docX.Load(timerConfigPath);
                    XmlNode expMins = docX.SelectSingleNode("/Configuration/UserValues/PassTimeoutMins");

                    if (expMins != null)
                    {
                        if (!string.IsNullOrWhiteSpace(expMins.InnerText))
                        {
                            // Convert.ToInt32 throws on non-numeric text. The catch below logs it,
                            // and timerTime keeps the 20-minute default because the assignment
                            // never happened.
                            timerTime = Convert.ToInt32(expMins.InnerText);
                            if (timerTime > 0 && timerTime < 90)//must be less than 90 minutes
                            {
                                // The config value is in minutes; for example, 15 becomes 15 × 60
                                // × 1000 = 900000 ms.
                                timerTime = timerTime * 60 * 1000;//value is in minutes
                            }
                            else
                            {
                                // The fallback 1200000 ms equals 20 minutes. It is used for values
                                // of 0 or less or 90 or more, a blank value, or a missing node.
                                timerTime = 1200000;
                            }
                        }
                        else
                        {
                            timerTime = 1200000;
                        }
                    }
                    else
                    {
                        timerTime = 1200000;
                    }
                }
                else
                {
                    // When Config.xml is missing, timerTime keeps its initial value, the same
                    // 20 minutes as the other fallbacks.
                    logger.Info("EZPIV107: Failed to read xml configuration file: Timer routine.");
                }
            }
            catch (Exception e)
            {
                logger.Error("Timer issue: " + e.Message);
            }

            timer.Interval = timerTime;
            // Removing the handler before adding it keeps exactly one subscription when a pass is
            // generated more than once.
            timer.Tick -= disablePreviousPass;
            timer.Tick += disablePreviousPass;
            // Restarting the timer with each new pass begins the countdown again. The button to
            // show the last pass stays enabled until the first tick.
            timer.Start();
            previousButton.Enabled = true;
        }

        private void disablePreviousPass(object sender, EventArgs e)
        {
            previousButton.Enabled = false;
            // Stopping in the tick handler makes the timer fire once per pass.
            timer.Stop();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void configurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            loadConfigMenu();
        }

        private void loadConfigMenu()
        {
            toolStripStatusLabel1.Text = "";
            // The dialog is disposed when the using block ends. OK and Cancel log the same line;
            // any other result closes the dialog without logging.
            using (var configForm = new Configuration())
            {
                configForm.ShowDialog();
                if (configForm.DialogResult == DialogResult.OK)
                {
                    configForm.Close();
                    logger.Info("Application exited. -- PIV Pass Generator");
                }
                else
                {
                    if (configForm.DialogResult == DialogResult.Cancel)
                    {
                        configForm.Close();
                        logger.Info("Application exited. -- PIV Pass Generator");
                    }
                }
            }
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
            logger.Info("Application exited. -- PIV Pass Generator");
        }

        private void registerCardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            toolStripStatusLabel1.Text = "";
            // The enhanced logging check box state is passed to the dialog when it opens; later
            // changes to it do not reach the open dialog.
            Registration register = new Registration(_pivCard, _eccType, chkLogging.Checked);
            if (register.ShowDialog() == DialogResult.Cancel)
            {
                register.Close();
            }
        }

        private void selfAutoRegCardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            toolStripStatusLabel1.Text = "";

            SelfAutomatedRegistration selfAutoRegistration = new SelfAutomatedRegistration(_pivCard, _eccType, chkLogging.Checked);
            if (selfAutoRegistration.ShowDialog() == DialogResult.Cancel)
            {
                selfAutoRegistration.Close();
            }
        }
        private void pinTextBox_Click(object sender, EventArgs e)
        {
            toolStripStatusLabel1.Text = "";
            pinErrorMsg.Text = "";
            lblCredentialsError.Text = "";
        }

        private void previousButton_Click(object sender, EventArgs e)
        {
            ezMessageBoxOkCopy previousPIVTicketBox = new ezMessageBoxOkCopy();
            previousPIVTicketBox.TopMost = true;
            // generatedLabel is never added to the form's controls, so its Text only stores the
            // last pass for this dialog.
            previousPIVTicketBox.Text = "EZPIV106: Previously Generated at: " + historyLabel.Text;
            previousPIVTicketBox.ezMessage2 = generatedLabel.Text;
            if (previousPIVTicketBox.ShowDialog() == DialogResult.OK)
            {
                previousPIVTicketBox.Close();
            }
        }

        /// <summary>
        /// Shows the text in a modal box first, then mirrors it to the status bar. Newlines become
        /// spaces, and text over 120 characters is cut to 115 plus "..."; for example, a
        /// 150-character message appears as 118 characters.
        /// </summary>
        private void ShowMeTheMessage(string mess)
        {
            string messageBoxTitle = "";
            MessageBoxButtons buttons = MessageBoxButtons.OK;
            DialogResult result = MessageBox.Show(mess, messageBoxTitle, buttons);//display in messagebox
            mess = mess.Replace("\n", " ");
            if (mess.Length > 120)
            {
                toolStripStatusLabel1.Text = mess.Substring(0, 115) + "...";
            }
            else
            {
                toolStripStatusLabel1.Text = mess; //display in form label
            }            
        }

        private void ShowMeTheMess(string mess)
        {
            ezMessageBox myMessageBox = new ezMessageBox();
            myMessageBox.TopMost = true;
            myMessageBox.ezMessage = mess;
            // Multi-line text is left-aligned and single-line text centred. The status bar is
            // updated only when the dialog returns OK.
            if (mess.Contains('\n'))
            {
                myMessageBox.hza = HorizontalAlignment.Left;
            }
            else
            {
                myMessageBox.hza = HorizontalAlignment.Center;
            }
            if (myMessageBox.ShowDialog() == DialogResult.OK)
            {
                myMessageBox.Close();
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

        private void GeneratorBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread with the fields StartTokenProcess copied in. The worker
            // was passed to TokenGeneration's constructor, and any progress it reports reaches the
            // handler below on the UI thread.
            tokenGenerationThread.GenerateToken(_pivCard);
            e.Result = tokenGenerationThread.EndOfProcessResult;
        }


        private void GeneratorBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // A progress value of 1 asks for a message box, deferred to completion.
            if (e.ProgressPercentage == 1)
            {
                showMessageBox = true;
            }
            historyLabel.Text = tokenGenerationThread.historyLabelText;
            pinTextBox.Text = tokenGenerationThread.pinTextBoxText;
            generatedLabel.Text = tokenGenerationThread.generatedLabelText;
            pinErrorMsg.Text = tokenGenerationThread.pinErrorMsgText;
            previousButton.Enabled = tokenGenerationThread.previousButtonEnabled;
            toolStripStatusLabel1.Text = tokenGenerationThread.toolStripStatusLabel1Text;
            // The run can change the reader name, so it is copied back into the form's state.
            _readerName = tokenGenerationThread.sReaderText;
        }

        private void GeneratorBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (showMessageBox)
            {
                ShowMeTheMessage(tokenGenerationThread.msgboxMessage);
                showMessageBox = false;
            }
            historyLabel.Text = tokenGenerationThread.historyLabelText;
            generatedLabel.Text = tokenGenerationThread.generatedLabelText;
            // The chained assignments clear both the thread's fields and the labels in one step,
            // so these labels are always blank after a run.
            HashedSignature.Text = tokenGenerationThread.HashedSignatureText = "";
            EncryptedRACFID.Text = tokenGenerationThread.EncryptedRACFIDText = "";
            TimeHexValue.Text = tokenGenerationThread.TimeHexValueText = "";
            TimeDecValue.Text = tokenGenerationThread.TimeDecValueText = "";

            previousButton.Enabled = tokenGenerationThread.previousButtonEnabled;
            pinTextBox.Text = tokenGenerationThread.pinTextBoxText;

            // A non-empty pivTicket marks a successful run: the pass dialog opens and the timer
            // starts for the show-again button.
            if (tokenGenerationThread.pivTicket != "")
            {
                ezMessageBoxOkCopy pivTicketNewBox = new ezMessageBoxOkCopy();
                pivTicketNewBox.TopMost = true;
                pivTicketNewBox.Text = "Generated PIV Pass";
                pivTicketNewBox.ezMessage2 = tokenGenerationThread.generatedLabelText;
                // determine how long the pin will remain active
                SetTimer();
                if (pivTicketNewBox.ShowDialog() == DialogResult.OK) 
                {
                    pivTicketNewBox.Close();
                } 
                SetControlState(true);
            }
            // When passwordChanged is false, the controls disabled at the start are re-enabled
            // here. Otherwise the flag is reset and the control state is left as it is.
            if (!passwordChanged)
            {
                SetControlState(true);
            }
            else
            {
                passwordChanged = false;
            }
            ActiveControl = pinTextBox;
        }

        private void ezPivCardHelpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Help helpForm = new Help();
            {
                if (helpForm.ShowDialog() == DialogResult.Cancel)
                {
                    helpForm.Close();
                }
            }
        }

        private void aboutEzPivCardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutBox1 aboutForm = new AboutBox1();
            {
                if (aboutForm.ShowDialog() == DialogResult.Cancel)
                {
                    aboutForm.Close();
                }
            }
        }

        private void resetSmartcardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Passes the zero-based reader index, not the combo position.
            ResetSmartcard resetSmartcard = new ResetSmartcard(_readerIndex);
            {
                if (resetSmartcard.ShowDialog() == DialogResult.OK)
                {
                    resetSmartcard.Close();
                    logger.Info("EZPIV196: Smartcard reset.");
                }
            }
        }

        private void chkLogging_CheckedChanged(object sender, EventArgs e)
        {

        }
    }
}

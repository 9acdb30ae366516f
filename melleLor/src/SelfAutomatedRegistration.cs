/*
 * Collects a user ID, password or passphrase and card PIN, lets the user pick a smart card reader,
 * and keeps a list of hosts (friendly name, host, port) that is stored in Config.xml under the
 * user's Personal folder. The constructor loads the saved hosts, points log4net's file appender at
 * that same folder, and starts backgroundWorker1 to find readers; that worker's completion fills
 * comboReaders and enables the controls. Picking a reader verifies the card on a pool thread.
 * Register and Test Connection both copy the form's values into a new SelfRegistrationGen and run
 * SelfRegistrationBackgroundWorker. Progress events copy the worker's values back to the form, and
 * completion re-enables the controls, may ask for a password change and run again, and sets focus
 * from the worker's focusItem. Add, Update and Remove edit listView1 and then rewrite the whole
 * host list to the XML file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using log4net.Appender;
using log4net.Config;
using log4net.Repository.Hierarchy;
using System.Text.RegularExpressions;
using System.ComponentModel;

namespace melleLor
{
    public partial class SelfAutomatedRegistration : Form
    {
        /// <summary>
        /// One static logger shared by every instance; SelfRegistrationLogger redirects its file
        /// output, and the same object is handed to ReaderList and to each SelfRegistrationGen so
        /// all of them write to one log.
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("ezPIVCard");

        /// <summary>
        /// Card access supplied by the caller; used directly for VerifyCard and passed to both
        /// background workers.
        /// </summary>
        private IPivCard _pivCard;
        /// <summary>
        /// Passed unchanged to each SelfRegistrationGen created by RunThread.
        /// </summary>
        private string _eccType;
        private bool _enhancedTraceOn;
        /// <summary>
        /// RunThread replaces this with a new instance for every run; the DoWork, ProgressChanged,
        /// RunWorkerCompleted and ChangePassword code all read it, so they always see the most
        /// recently started run.
        /// </summary>
        SelfRegistrationGen selfRegistrationThread;
        /// <summary>
        /// Bound to backgroundWorker1 in the constructor; its ReaderInfo, EndOfProcessResult and
        /// ErrorMessageToDisplay are read once the reader search completes.
        /// </summary>
        ReaderList ReaderThread;
        Message myMessage;
        /// <summary>
        /// configPath and xmlFile are rebuilt on every read and save, so they always point at
        /// Config.xml inside the ezPIVCard folder under the Personal folder.
        /// </summary>
        string configPath;
        string xmlFile;
        /// <summary>
        /// Set by SelfRegistrationLogger to the ezPIVCard folder and copied into each
        /// SelfRegistrationGen; the constructor sets it before any run can start.
        /// </summary>
        string path = "";
        /// <summary>
        /// Reused by saveHost; each Load replaces its whole content with the file's current
        /// content.
        /// </summary>
        private XmlDocument doc = new XmlDocument();
        /// <summary>
        /// _readerIndex is zero-based into the reader list, while comboReaders has a placeholder at
        /// index 0, so combo index = reader index + 1; for example reader index 2 is shown at combo
        /// index 3. The registration worker can change both values through progress reports.
        /// </summary>
        public string _readerName = string.Empty;
        public int _readerIndex = 0;
        /// <summary>
        /// Set by a progress report of 1 and cleared once RunWorkerCompleted has shown the worker's
        /// msgboxMessage, so that message appears only after the run ends.
        /// </summary>
        private bool showMessageBox = false;
        /// <summary>
        /// Replaced in the constructor by the password box's width at startup; used as the lower
        /// bound when the box shrinks back to 8-character mode.
        /// </summary>
        private int DEFAULT_TF_WIDTH = 200;
        
        public SelfAutomatedRegistration(IPivCard pivCard, string eccType, bool enhancedTraceOn)
        {
            _pivCard = pivCard;
            _eccType = eccType;
            myMessage = new Message();
            _enhancedTraceOn = enhancedTraceOn;
            // InitializeComponent creates every control, so it has to run before any control
            // property below is touched.
            InitializeComponent();
            // Clears the designer text "Host Area Error" so that label starts blank.
            racfHostAreaErrorMsg.Text = "";
            registerButton.Enabled = true;
            addButton.Enabled = true;
            // Remove and Update need a selected host; listView1_SelectedIndexChanged turns them on
            // once an entry is selected.
            removeButton.Enabled = false;
            updateButton.Enabled = false;
        #region ReadXML

            // Fills listView1 and the host text boxes from Config.xml before the selection
            // keystrokes at the end of the constructor are processed.
            ReadRacfHostXML();

        #endregion

            // Sets path, which RunThread later passes to the registration worker, and sends log
            // output to the user's ezPIVCard folder before the reader worker starts logging.
            SelfRegistrationLogger();

            toolStripStatusLabel1.Text = "";

            // List readers in the user's machine.
            comboReaders.Items.Add("No Reader found");

            // Binds the reader search to backgroundWorker1; BackgroundWorker1_DoWork performs the
            // search and BackgroundWorker1_RunWorkerCompleted shows the results.
            ReaderThread = new ReaderList(backgroundWorker1);
            toolStripStatusLabel1.Text = "Searching for PIVCard...";

            #region ReaderWorker - this worker searches for Readers connected to PC

            // Returns at once; the rest of the constructor runs while readers are still being
            // found.
            backgroundWorker1.RunWorkerAsync();

            #endregion ReaderWorker - this worker searches for Readers connected to PC

            // To disable the registerButton
            registerButton.Enabled = false;
            // To disable the close button - to prevent interruption when a read/sign operation is in progress
            closeButton.Enabled = false;
            // These controls stay off until the reader search completes or a reader is chosen.
            // ControlBox false removes the title-bar close box, and only a successful card
            // verification in comboReaders_SelectedIndexChanged turns it back on.
            comboReaders.Enabled = false;
            addButton.Enabled = false;
            btnPing.Enabled = false;
            listView1.Enabled = true;
            this.ControlBox = false;

            // Records the width at startup before useRACFPassPhraseChk can resize the box.
            DEFAULT_TF_WIDTH = this.userPassTextBox.Width;

            // Puts focus on the host list and queues a Down then an Up keystroke. When the list
            // holds entries, processing them selects an entry, which raises
            // listView1_SelectedIndexChanged to fill the host text boxes and enable Remove and
            // Update.
            ActiveControl=listView1;
            SendKeys.Send("{Down}");
            SendKeys.Send("{Up}");
        } //SelfAutomatedRegistration

        /// <summary>
        /// XmlConfigurator.Configure() with no arguments loads log4net settings from the
        /// application configuration. The first FileAppender found is then redirected to
        /// ezPIVCard.log in the Personal folder; ActivateOptions is needed for the new file name to
        /// take effect, and the break leaves any other file appenders on their configured paths.
        /// </summary>
        private void SelfRegistrationLogger()
        {
            path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\ezPIVCard";
            string thePath = path + "\\ezPIVCard.log";

            XmlConfigurator.Configure();

            Hierarchy hierarchy = (Hierarchy)log4net.LogManager.GetRepository();
            foreach (IAppender iapp in hierarchy.GetAppenders())
            {
                if (iapp is FileAppender)
                {
                    FileAppender fileAppender = (FileAppender)iapp;
                    fileAppender.File = thePath;
                    fileAppender.ActivateOptions();
                    break;
                }
            }

            logger.Info("Application started. -- Self Automated Registration");
        }

        #region ReaderWorker  - the following area includes the events that use the ReaderWorker (ReaderList)

        /// <summary>
        /// Runs on a pool thread, so it must not touch controls; RunWorkerCompleted reads
        /// ReaderThread directly, and a result of "0" is treated there as success.
        /// </summary>
        private void BackgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            this.ReaderThread.InitializeReaderList(_pivCard, logger);

            e.Result = this.ReaderThread.EndOfProcessResult;

        } //backgroundWorker1_DoWork

        private void BackgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        } //BackgroundWorker1_ProgressChanged

        /// <summary>
        /// Runs on the UI thread after the search, so it can rebuild the combo box and enable
        /// controls.
        /// </summary>
        private void BackgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IReaderInfo readerInfo = ReaderThread.ReaderInfo;

            // Clearing also sets SelectedIndex to -1, so the assignment below always changes the
            // index and raises comboReaders_SelectedIndexChanged.
            comboReaders.Items.Clear();

            // Index 0 is a placeholder that every other handler treats as "no reader chosen",
            // which is why reader indexes are shifted by one.
            comboReaders.Items.Add("Select Card Reader");

            // to enable the CloseButton
            closeButton.Enabled = true;

            // A non-"0" result shows the worker's message but does not stop the list from being
            // filled, so any readers that were found can still be offered.
            if (ReaderThread.EndOfProcessResult != "0") //Something went wrong. We don't know what
            {
                registerButton.Enabled = false;

                ShowMeTheMessage(ReaderThread.ErrorMessageToDisplay);
            }

            //  let's check to see if there are readers, and if so, get their names and indices
            if (readerInfo != null && readerInfo.ReaderList.Count > 0)
            {
                _readerIndex = readerInfo.SelectedReaderIndex;
                _readerName = readerInfo.SelectedReaderName;

                foreach (string val in readerInfo.ReaderList)
                    comboReaders.Items.Add(val);

                // Raises comboReaders_SelectedIndexChanged, which verifies the card in that
                // reader; for example SelectedReaderIndex 0 selects combo index 1, the first real
                // reader.
                comboReaders.SelectedIndex = _readerIndex + 1;

                // to enable the registerButton
                registerButton.Enabled = true;
            }

            else //no reader found
            {
                // Selecting the placeholder runs the index-0 branch of
                // comboReaders_SelectedIndexChanged, which enables Add, Test Connection and the
                // list but keeps Register off.
                this.comboReaders.SelectedIndex = 0;

                ShowMeTheMessage("EZPIV111" + ": No Smart card Reader found");

                this.ActiveControl = comboReaders;
            }

        } //BackgroundWorker1_RunWorkerCompleted

        #endregion ReaderWorker  - the following area includes the events that use the ReaderWorker (ReaderList)

        /// <summary>
        /// Async handler: the card check runs on a pool thread through Task.Run, and the code after
        /// the await resumes on the UI thread, so it can update controls safely.
        /// </summary>
        private async void comboReaders_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                //clear the messages in the toolStrip Status Label
                toolStripStatusLabel1.Text = "";

                // The placeholder only allows host editing and connection tests; registration
                // stays disabled until a real reader passes verification.
                if (comboReaders.SelectedIndex == 0)
                {
                    this.registerButton.Enabled = false;
                    this.addButton.Enabled = true;
                    this.btnPing.Enabled = true;
                    this.listView1.Enabled = true;
                }
                else
                {
                    // The reader is identified by its displayed name, which is what VerifyCard
                    // receives.
                    _readerName = comboReaders.SelectedItem.ToString();

                    bool success = false;
                    // This default message is used when VerifyCard returns false; if it throws,
                    // the catch replaces it with one that includes the exception text.
                    string message = "EZPIV400: No valid pivcard in selected reader named " + this._readerName + ". \nSelect the reader you want from the dropdown";

                    try
                    {
                        // Runs on a pool thread so the UI stays responsive while the card is read;
                        // "leave" is passed to VerifyCard as-is.
                        success = await Task.Run(() => _pivCard.VerifyCard(_readerName, "leave"));
                    }
                    catch (Exception pe)
                    {
                        message = "EZPIV402: Unable to read card in reader named "
                                      + this._readerName + ": "
                                      + pe.Message + " ";
                    }

                    if (success)
                    {
                        // A new card invalidates earlier credentials, so both secret fields are
                        // cleared.
                        pinTextBox.Text = "";
                        userPassTextBox.Text = "";
                        this.comboReaders.Enabled = true;
                        this.addButton.Enabled = true;

                        this.registerButton.Enabled = true;
                        this.closeButton.Enabled = true;

                        ControlBox = true;

                        // Converts the combo index back to a zero-based reader index, for example
                        // combo index 1 becomes reader 0.
                        _readerIndex = comboReaders.SelectedIndex - 1;
                        this.ActiveControl = this.pinTextBox;

                        toolStripStatusLabel1.Text = "EZPIV150: Smart card selected: " + _readerName + ".";
                        logger.Info(toolStripStatusLabel1.Text);

                        // Focus ends on the host list, and the same Down/Up keystrokes as in the
                        // constructor re-select a host entry.
                        this.ActiveControl = listView1;
                        SendKeys.Send("{Down}");
                        SendKeys.Send("{Up}");
                    }

                    else
                    {
                        this.addButton.Enabled = true;
                        this.registerButton.Enabled = false;
                        this.closeButton.Enabled = true;

                        comboReaders.Enabled = true;
                        // Setting index 0 re-enters this handler synchronously through the
                        // placeholder branch before the following lines run; the name and index
                        // are then reset so no stale reader reaches RunThread.
                        comboReaders.SelectedIndex = 0; //Initialize to no reader selected
                        this.ActiveControl = comboReaders;
                        _readerIndex = 0;
                        _readerName = null;

                        logger.Error(message);
                        ShowMeTheMessage(message);
                    }
                } // comboReaders.SelectedIndex > 0
            } //try

            catch (ArgumentException ex)
            {
                // Only ArgumentException is caught here; failures from VerifyCard itself are
                // already turned into a message by the inner catch.
                logger.Error("Self Automated Reg-ComboReaders: error: " + ex.Message);
            }
        } //comboReaders_SelectedIndexChanged

        private void closeButton_Click(object sender, EventArgs e)
        {
            // Close does not end this method, so the exit line is still logged afterward.
            Close();

            logger.Info("Application exited. -- Self Automated Registration");
        }

        // to validate the fields before performing the registration.
        private bool verifyFields()
        {
            // Only used by the catch below to report unexpected errors.
            ezMessageBox myezMessage = new ezMessageBox();

            myezMessage.TopMost = true;

            try
            {
                bool tbret = false;

                racfHostRegBox.Text = "";
                racfHostAreaErrorMsg.Text = "";

                // To check for whether the RACF ID is empty
                if (idTextBox.Text.Length == 0)
                {
                    ShowMeTheMessage("EZPIV100" + ": RACF ID is empty.");
                    this.ActiveControl = this.idTextBox;
                    return tbret;
                } //userRACFIDTextBox.Text.Length

                // To check for whether the RACF ID has more than required or limited number of characters
                if (idTextBox.Text.Length > PIVAuthApp.MAX_USERID_LEN)
                {
                    ShowMeTheMessage("EZPIV101" + ": RACF ID cannot be more than " + PIVAuthApp.MAX_USERID_LEN + " characters.");
                    this.ActiveControl = this.idTextBox;
                    return tbret;
                } //userRACFIDTextBox.Text.Length

                // To check for whether the User Password (Not known by Host) is empty
                if (userPassTextBox.Text.Length == 0)
                {
                    ShowMeTheMessage("EZPIV102" + ": RACF password is empty.");
                    this.ActiveControl = this.userPassTextBox;
                    return tbret;
                } //userPassTextBox.Text.Length

                // To check for whether the password or passphrase is too long
                if (userPassTextBox.Text.Length > PIVAuthApp.MAX_PASSPHRASE_LEN)
                {
                    ShowMeTheMessage("EZPIV103" + ": RACF Password/Passphrase cannot be more than " + PIVAuthApp.MAX_PASSPHRASE_LEN + " characters.");
                    this.ActiveControl = this.userPassTextBox;
                    return tbret;
                } //userPassTextBox.Text.Length

                // To check for whether the User PIV Card PIN is Empty
                if (pinTextBox.Text.Length == 0)
                {
                    ShowMeTheMessage("EZPIV104" + ": PIN is empty.");
                    this.ActiveControl = this.pinTextBox;
                    return tbret;
                }

                int iretpin = -1;
                // int.TryParse with default settings allows surrounding whitespace and a leading
                // sign and rejects values above 2147483647, so "1234" passes and "12345678901"
                // fails even though it is all digits.
                if (!int.TryParse(this.pinTextBox.Text, out iretpin))
                {
                    ShowMeTheMessage("EPIV105" + ": Invalid PIN characters. Only numbers allowed.");
                    this.ActiveControl = this.pinTextBox;
                    return tbret;
                }

                // to check for empty host area
                if (listView1.Items.Count == 0)
                {
                    // With no hosts at all, Update and Remove cannot act, so they are switched off
                    // as well.
                    ShowMeTheMessage("EZPIV133" + ": RACF Host Area is empty.  You need to press the Add button to use your host.");
                    this.ActiveControl = this.hostTextBox;
                    updateButton.Enabled = false;
                    removeButton.Enabled = false;
                    return tbret;
                }

                // RunThread passes the selected entry to the worker, so registration requires a
                // selection.
                if (listView1.SelectedItems.Count < 1)
                {
                    ShowMeTheMessage("EZPIV134" + ": Select an item from the RACF Host area");                    
                    this.ActiveControl = this.listView1;
                    return tbret;
                }

                // Writes the uppercased value back into the box, so RunThread copies the
                // uppercased text; for example "abc12" is sent as "ABC12".
                if (this.UpperCasePasswordCheckbox.Checked)
                {
                    userPassTextBox.Text = this.userPassTextBox.Text.ToUpper();
                }


            }
            catch (Exception exc)
            {
                myezMessage.ezMessage = "EZPIV136" + ": Problem with registration: " + exc.Message;

                if (myezMessage.ShowDialog() == DialogResult.OK)
                {
                    myezMessage.Close();
                }
                this.toolStripStatusLabel1.Text = "EZPIV136" + ": Problem with registration: " + exc.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Switches the six controls that start or change work as one group; closeButton and
        /// listView1 are handled separately by the callers.
        /// </summary>
        private void changeButtonStatus(bool status)
        {
            registerButton.Enabled = status;
            comboReaders.Enabled = status;
            addButton.Enabled = status;
            removeButton.Enabled = status;
            updateButton.Enabled = status;
            btnPing.Enabled = status;
        }

        /// <summary>
        /// Validation runs on the UI thread before anything starts; on success the controls are
        /// locked and the registration worker takes over.
        /// </summary>
        private void registerButton_Click(object sender, EventArgs e)
        {
            toolStripStatusLabel1.Text = "EZPIV401: Registering user...";

            if (verifyFields())
            {
                changeButtonStatus(false);

                // disable close button
                closeButton.Enabled = false;
                listView1.Enabled = false;

                // false selects a registration run rather than a connection test, so focusItem is
                // not preset to "pingPressed".
                RunThread(false);
            }
            else 
            {
                // Clears the status text after a failed check, including the text ShowMeTheMessage
                // just placed there; the dialog has already shown that message.
                toolStripStatusLabel1.Text = "";        
            }
       
        }     

        /// <summary>
        /// The file is written only after the entry passes every check and has been added; saveHost
        /// rewrites the full list, not only the new row.
        /// </summary>
        private void addButton_Click(object sender, EventArgs e)
        {
            //clear the messages in the toolStrip Status Label
            toolStripStatusLabel1.Text = "";

            // to add entry into the RACF host area list View
            if (AddToListView())
            {
                this.btnPing.Enabled = true;
                saveHost();
                ShowMeTheMessage("EZPIV191" + ": Add successful.");
            }
        }

        /// <summary>
        /// Validates the name, host and port in order and adds one row to listView1. Returns false
        /// with a message and focus on the failing field, or true after adding; exceptions are
        /// logged and reported, not rethrown.
        /// </summary>
        private bool AddToListView()
        {
            try
            {
                // To check for empty friedly name field
                racfHostAreaErrorMsg.Text = "";
                // Names made only of spaces count as empty because of Trim.
                if (this.friendTextBox.Text.Trim().Length == 0)
                {
                    ShowMeTheMessage("EZPIV138" + ": Friendly Name value cannot be empty.");
                    this.ActiveControl = this.friendTextBox;
                    this.registerButton.Enabled = true;
                    return false;
                }

                // To check for empty host field
                if (hostTextBox.Text.Trim().Length == 0 && portTextBox.Text.Trim().Length > 0)
                {
                    ShowMeTheMessage("EZPIV139" + ": Host value cannot be empty.");
                    this.ActiveControl = this.hostTextBox;
                    this.addButton.Enabled = true;
                    return false;
                }

                //To check for empty port field
                if (portTextBox.Text.Trim().Length == 0 && hostTextBox.Text.Trim().Length > 0)
                {
                    ShowMeTheMessage("EZPIV140" + ": Port value cannot be empty.");
                    this.ActiveControl = this.portTextBox;
                    this.addButton.Enabled = true;
                    return false;
                }

                //To check for empty host and port fields (any entries) in the textbox
                if (hostTextBox.Text.Trim().Length == 0 && portTextBox.Text.Trim().Length == 0)
                {
                    ShowMeTheMessage("EZPIV141" + ": Cannot add blank Host and Port.");
                    this.ActiveControl = this.hostTextBox;
                    this.addButton.Enabled = true;
                    return false;
                }

                // To validate the host entry, test for IP address or dns name
                string msgs = "";
                string tstHost = hostTextBox.Text;
                // ValidateAddr returns "good" even for hosts that cannot be reached at the moment,
                // so only addresses that are too long or badly formed are rejected here.
                string addrType = ValidateAddr(tstHost, ref msgs);

                if (addrType != "good")
                {
                    ShowMeTheMessage("EZPIV142" + ": Not a valid host value or unable to resolve dns to verify. " + msgs);
                    this.ActiveControl = this.hostTextBox;
                    this.addButton.Enabled = true;
                    return false;
                }

                int p;

                // To validate the port entry, test for an integer value for port
                if (!int.TryParse(portTextBox.Text, out p))
                {
                    ShowMeTheMessage("EZPIV143" + ": Port value must be numeric.");
                    this.ActiveControl = this.portTextBox;
                    this.addButton.Enabled = true;
                    return false;
                }

                int IntPort = System.Convert.ToInt32(portTextBox.Text);

                // To validate the port entry, test for range of port number
                if (IntPort < 0 || IntPort > 65535)
                {
                    ShowMeTheMessage("EZPIV144" + ": Not a valid Port value.");
                    this.ActiveControl = this.portTextBox;
                    this.addButton.Enabled = true;
                    return false;
                }

                // This section checks for Duplicate Entry in ListView1 - for cases where friendtext and host text are same

                if (listView1.Items.Count > 0)
                {
                    // FindItemWithText returns the first item whose text begins with the given
                    // value, so the exact comparison below decides whether it is a duplicate: with
                    // "Prod2" listed, adding "Prod" finds "Prod2" but is not equal and is
                    // accepted.
                    ListViewItem chkfriendText = listView1.FindItemWithText(this.friendTextBox.Text);

                    // Raise the error message due to duplicate entry and disallow the user to add that entry
                    if (chkfriendText != null)
                    {
                        if ((this.friendTextBox.Text == chkfriendText.Text))
                        {
                            chkfriendText.Selected = true;
                            this.listView1.Select();
                            ShowMeTheMessage("EZPIV145" + ": Friendly Name already exists.");
                            this.ActiveControl = this.friendTextBox;
                            this.addButton.Enabled = true;
                            return false;
                        }
                    }
                }

                logger.Info("Item added to the RACF host area.");
                // End of section for duplicate entry checking

                // To add the new entry to the list view

                // No update - no highlight the item in the list view and update the saved list 
                this.listView1.BeginUpdate();
                string[] arr = new string[3];
                ListViewItem itm;
                //Add first item
                arr[0] = friendTextBox.Text;
                arr[1] = hostTextBox.Text;
                arr[2] = portTextBox.Text;
                // The first array element becomes the item text (Friendly Name) and the other two
                // become the Host and Port sub-items. Because the designer sets ascending sorting,
                // the row is placed in order by friendly name rather than at the end.
                itm = new ListViewItem(arr);
                listView1.Items.Add(itm);
                this.listView1.EndUpdate();

                return true;
            }

            catch (Exception ex)
            {
                logger.Info("EZPIV194: AddtoListView: error " + ex.Message);
                ShowMeTheMessage("EZPIV194" + ": Error in Add." + ex.Message);
                this.ActiveControl = this.friendTextBox;

                return false;
            }
        }

        /// <summary>
        /// saveHost runs even when nothing was removed, which just rewrites the unchanged list.
        /// </summary>
        private void removeButton_Click(object sender, EventArgs e)
        {
            RemoveFromListView();
            saveHost();
        }

        /// <summary>
        /// The designer sets MultiSelect to false, so at most one entry is selected and removed.
        /// Selecting the first remaining entry afterward raises listView1_SelectedIndexChanged,
        /// which refills the text boxes and keeps Remove and Update enabled.
        /// </summary>
        private void RemoveFromListView()
        {
            racfHostAreaErrorMsg.Text = "";

            if (listView1.SelectedItems.Count > 0)
            {
                foreach (ListViewItem eachItem in listView1.SelectedItems)
                {
                    listView1.Items.Remove(eachItem);
                }

                if (listView1.Items.Count > 0)
                {
                    listView1.Items[0].Selected = true;
                    listView1.Select();
                }

                ShowMeTheMessage("EZPIV193" + ": Entry removed.");

                logger.Info("EZPIV193: Item removed from the RACF Host area.");
            }
            else
            {
                ShowMeTheMessage("You must select a host from the RACF Host Area to remove.");
            }
        }

        /// <summary>
        /// Reads Config.xml as a forward-only stream. The text of each FriendlyName, HostIP and
        /// Port element is remembered, and a row is added to listView1 when a RacfHostEntry end tag
        /// is reached. Errors are logged and not rethrown, so any rows read before the error stay
        /// in the list.
        /// </summary>
        protected void ReadRacfHostXML()
        {
            try
            {
                //get config.xml file path
                configPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\ezPIVCard";

                xmlFile = configPath + @"\Config.xml";
                // A missing file is not an error; the list stays empty until the first saveHost
                // creates the file.
                if (!File.Exists(xmlFile)) return;

                using (FileStream fs = File.OpenRead(xmlFile))
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // Document conformance requires a single root element, which is the
                    // Configuration element that saveHost writes.
                    settings.ConformanceLevel = ConformanceLevel.Document;

                    int i = 0;
                    string pport = "";
                    string hhost = "";
                    string fname = "";

                    using (XmlReader reader = XmlReader.Create(fs, settings))
                    {
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                if (reader.Name == "FriendlyName")
                                {
                                    
                                    // Moves onto the element's content; for an empty element the
                                    // next node is not Text, so the previously held value is left
                                    // unchanged.
                                    reader.Read();
                                    if (reader.NodeType == XmlNodeType.Text)
                                    {
                                        fname = reader.Value;
                                    }
                                }

                                if (reader.Name == "HostIP")
                                {
                                    reader.Read();

                                    if (reader.NodeType == XmlNodeType.Text)
                                    {
                                        hhost = reader.Value;
                                    }
                                }

                                if (reader.Name == "Port")
                                {
                                    reader.Read();

                                    if (reader.NodeType == XmlNodeType.Text)
                                    {
                                       pport = reader.Value;
                                    }
                                }
                            }

                            if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                if (reader.Name == "RacfHostEntry")
                                {
                                    listView1.Items.Add(fname);
                                    listView1.Items[i].SubItems.Add(hhost);
                                    listView1.Items[i].SubItems.Add(pport);
                                    i++;
                                }
                            }
                        }

                        // Prefills the edit boxes from the first row in the list so Add, Update
                        // and Test Connection start with a saved host.
                        if (listView1.Items.Count > 0)
                        {
                            this.friendTextBox.Text = listView1.Items[0].SubItems[0].Text;
                            this.hostTextBox.Text = listView1.Items[0].SubItems[1].Text;
                            this.portTextBox.Text = listView1.Items[0].SubItems[2].Text;
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                logger.Info("ReadXML: error " + ex.Message);
            }
        }

        /// <summary>
        /// Saves the current list and reports success in the status bar; saveHost reports its own
        /// errors.
        /// </summary>
        private void saveButton_Click(object sender, EventArgs e)
        {
            //clear the messages in the toolStrip Status Label
            toolStripStatusLabel1.Text = "";

            //save the added entry in Listview to config.xml
            saveHost();

            toolStripStatusLabel1.Text = "EZPIV192" + ": Save successful";
        }

        /// <summary>
        /// Writes every listView1 row to Config.xml. Without a file, it creates the folder and a
        /// new document with a HostPws element and the entries. If the file has
        /// /Configuration/TimeServers, it loads the file, removes every RacfHostEntry and appends
        /// the current ones, keeping the rest of the document. Otherwise it replaces the file with
        /// a document holding only Configuration and the entries. Afterward it re-selects the row
        /// that matches friendTextBox.
        /// </summary>
        protected void saveHost()
        {
            ezMessageBox myezMessage = new ezMessageBox();

            myezMessage.TopMost = true;

            char[] delimitTab = { '\t' };
            int i = 0;

            //get config.xml file path
            configPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\ezPIVCard";

            xmlFile = configPath + @"\Config.xml";

            try
            {
                // Each row is flattened to one tab-joined string of name, host and port, then
                // split back on tabs when the XML is written.
                ArrayList al = new ArrayList();

                foreach (ListViewItem eachItem in listView1.Items)
                {
                    al.Add(eachItem.Text + "\t" + eachItem.SubItems[1].Text + "\t" + eachItem.SubItems[2].Text);
                }

                if (!File.Exists(xmlFile))
                {
                    if (!Directory.Exists(configPath)) Directory.CreateDirectory(configPath);

                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Indent = true;
                    settings.IndentChars = "\t";

                    using (XmlWriter writer = XmlWriter.Create(xmlFile, settings))
                    {
                        writer.WriteStartDocument();
                        writer.WriteStartElement("Configuration");
                        writer.WriteStartElement("HostPws");
                        // The HostPws element with Checked="0" is only written when the file is
                        // first created.
                        writer.WriteAttributeString("Checked", "0");
                        writer.WriteEndElement();

                        // to create a new config.xml file and write data from listview in bulk (first time)
                        foreach (string str in al)
                        {
                            writer.WriteStartElement("RacfHostEntry");
                            string[] strings = str.Split(delimitTab);
                            writer.WriteElementString("FriendlyName", strings[0]);
                            writer.WriteElementString("HostIP", strings[1]);
                            writer.WriteElementString("Port", strings[2]);
                            writer.WriteEndElement();
                            i++;
                        }

                        writer.WriteEndElement();
                        writer.WriteEndDocument();
                    }
                }

                else
                {
                    doc.Load(xmlFile);
                    XmlNode timeServNodes = doc.SelectSingleNode("/Configuration/TimeServers");

                    if (timeServNodes != null)
                    {
                        XmlNode configNode = doc.SelectSingleNode("/Configuration");
                        XmlNode newNode = doc.CreateNode(XmlNodeType.Element, "RacfHostEntry", null);
                        XmlElement friendName = doc.CreateElement("FriendlyName");
                        XmlElement hostip = doc.CreateElement("HostIP");
                        XmlElement port = doc.CreateElement("Port");
                        String xmlns = doc.DocumentElement.NamespaceURI;
                        XmlNode root = doc.DocumentElement;

                        // Removing a child while enumerating ChildNodes would break that
                        // enumeration, so each pass removes one RacfHostEntry and starts again;
                        // the loop stops after a pass that finds none.
                        while (true)
                        {
                            var removed = false;
                            foreach (XmlNode node in configNode.ChildNodes)
                            {
                                if (node.Name == "RacfHostEntry")
                                {
                                    configNode.RemoveChild(node);
                                    removed = true;
                                    break;
                                }
                            }

                            if (!removed)
                            {
                                break;
                            }
                        }

                        // AppendChild returns a writer that adds elements at the end of
                        // Configuration, so the new entries follow the kept settings; disposing it
                        // commits them before doc.Save.
                        using (XmlWriter hostWriter = configNode.CreateNavigator().AppendChild())
                        {
                            foreach (string str in al)
                            {
                                hostWriter.WriteStartElement("RacfHostEntry");
                                string[] strings = str.Split(delimitTab);
                                hostWriter.WriteElementString("FriendlyName", strings[0]);
                                hostWriter.WriteElementString("HostIP", strings[1]);
                                hostWriter.WriteElementString("Port", strings[2]);
                                hostWriter.WriteEndElement();
                            }
                        }

                        doc.Save(xmlFile);
                    }

                    else
                    {
                        // Created without settings, so this version of the file is written without
                        // indentation.
                        using (XmlWriter newWriter = XmlWriter.Create(xmlFile))
                        {
                            newWriter.WriteStartDocument();
                            newWriter.WriteStartElement("Configuration");
                            foreach (string str in al)
                            {
                                newWriter.WriteStartElement("RacfHostEntry");
                                string[] strings = str.Split(delimitTab);

                                newWriter.WriteElementString("FriendlyName", strings[0]);
                                newWriter.WriteElementString("HostIP", strings[1]);
                                newWriter.WriteElementString("Port", strings[2]);
                                newWriter.WriteEndElement();
                            }

                            newWriter.WriteEndElement();
                            newWriter.WriteEndDocument();
                        }
                    }
                }

                //to select destination listview entry
                if (listView1.Items.Count > 0)
                {
                    // After an add or update, friendTextBox holds the name just written, so that
                    // row becomes selected again; the exact comparison guards against a prefix
                    // match.
                    ListViewItem chkfriendText = listView1.FindItemWithText(this.friendTextBox.Text);

                    if (chkfriendText != null)
                    {
                        if ((this.friendTextBox.Text == chkfriendText.Text))
                        {
                            chkfriendText.Selected = true;
                            this.listView1.Select();
                        }
                    }
                }

                else
                {
                    // With an empty list there is nothing to update or remove.
                    removeButton.Enabled = false;
                    updateButton.Enabled = false;
                }

                racfHostAreaErrorMsg.Text = "";

                logger.Info("RACF Host Area saved.");
            }

            catch (Exception exc)
            {
                // Save errors are shown in a dialog and in the status bar; the list in memory is
                // left as it is.
                myezMessage.ezMessage = "EZPIV166" + ": Problem with save: " + exc.Message;

                if (myezMessage.ShowDialog() == DialogResult.OK)
                {
                    myezMessage.Close();
                }

                this.toolStripStatusLabel1.Text = "EZPIV166" + ": Problem with save: " + exc.Message;
            }
        }

        /// <summary>
        /// Clicking any input field clears stale error and status text.
        /// </summary>
        private void idTextBox_Click(object sender, EventArgs e)
        {
            racfHostAreaErrorMsg.Text = "";
            toolStripStatusLabel1.Text = "";
        }

        private void userPassTextBox_Click(object sender, EventArgs e)
        {
            racfHostAreaErrorMsg.Text = "";
            toolStripStatusLabel1.Text = "";
        }

        private void pinTextBox_Click(object sender, EventArgs e)
        {
            racfHostAreaErrorMsg.Text = "";
            toolStripStatusLabel1.Text = "";
        }

        private void hostTextBox_Click(object sender, EventArgs e)
        {
            racfHostAreaErrorMsg.Text = "";
            toolStripStatusLabel1.Text = "";

            // Test Connection is offered again once both host and port have text.
            if (hostTextBox.Text.Trim().Length > 0 && portTextBox.Text.Trim().Length > 0)
            {
                btnPing.Enabled = true;
            }
        }

        private void portTextBox_Click(object sender, EventArgs e)
        {
            racfHostAreaErrorMsg.Text = "";
            toolStripStatusLabel1.Text = "";
            if (hostTextBox.Text.Trim().Length > 0 && portTextBox.Text.Trim().Length > 0)
            {
                btnPing.Enabled = true;
            }
        }

        /// <summary>
        /// Also fires when a selection is cleared, which is why the else branch disables Remove and
        /// Update. Columns 0 to 2 are copied into the edit boxes, so Update edits the selected row
        /// and Test Connection tests it.
        /// </summary>
        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count > 0)
            {
                racfHostAreaErrorMsg.Text = "";
                //clear the messages in the toolStrip Status Label
                toolStripStatusLabel1.Text = "";

                ListViewItem newSelection = listView1.SelectedItems[0];
                friendTextBox.Text = newSelection.SubItems[0].Text;
                hostTextBox.Text = newSelection.SubItems[1].Text;
                portTextBox.Text = newSelection.SubItems[2].Text;

                removeButton.Enabled = true;
                updateButton.Enabled = true;
                btnPing.Enabled = true;
            }

            else
            {
                removeButton.Enabled = false;
                updateButton.Enabled = false;
            }
        }

        /// <summary>
        /// Checks the edit boxes and rewrites the selected row. The branches form one if/else
        /// chain, so an empty name or a blank host and port shows its message and skips the update
        /// even without a return. A valid edit is written into the selected row, re-sorted and
        /// saved.
        /// </summary>
        private void updateButton_Click(object sender, EventArgs e)
        {
            //clear the messages in the toolStrip Status Label
            toolStripStatusLabel1.Text = "";
            racfHostAreaErrorMsg.Text = "";

            // To check for empty friedly name field
            if (this.friendTextBox.Text.Trim().Length == 0)
            {
                ShowMeTheMessage("EZPIV138" + ": Friendly Name value cannot be empty");
                this.ActiveControl = this.friendTextBox;
                this.registerButton.Enabled = true;
            }

            else if (hostTextBox.Text.Trim().Length == 0 && portTextBox.Text.Trim().Length > 0)
            {
                if (hostTextBox.Text.Trim().Length == 0)
                {
                    ShowMeTheMessage("EZPIV139" + ": Host value cannot be empty.");
                    this.ActiveControl = this.hostTextBox;
                    this.addButton.Enabled = true;
                    return;
                }
            }

            // To check for empty port field
            else if (portTextBox.Text.Trim().Length == 0 && hostTextBox.Text.Trim().Length > 0)
            {
                if (portTextBox.Text.Trim().Length == 0)
                {
                    ShowMeTheMessage("EZPIV140" + ": Port value cannot be empty.");
                    this.ActiveControl = this.portTextBox;
                    this.addButton.Enabled = true;
                    return;
                }
            }

            // To check for empty host and port fields (any entries) in the textbox
            else if (hostTextBox.Text.Trim().Length == 0 && portTextBox.Text.Trim().Length == 0)
            {
                ShowMeTheMessage("EZPIV141" + ": Cannot add blank host and port.");
                this.ActiveControl = this.hostTextBox;
                this.addButton.Enabled = true;
            }

            else
            {
                // To validate the host entry, test for IP address or dns name
                string tstHost = hostTextBox.Text;
                string msgs = "";
                // As in AddToListView, only too-long or badly formed hosts fail here; unreachable
                // hosts are accepted.
                string addrType = ValidateAddr(tstHost, ref msgs);

                if (addrType != "good")
                {
                    ShowMeTheMessage("EZPIV142" + ": Not a valid host value or unable to resolve dns to verify. " + msgs);
                    this.ActiveControl = this.hostTextBox;
                    this.addButton.Enabled = true;
                    return;
                }

                int pp;

                // To validate the port entry, test for an integer value for port
                if (!int.TryParse(portTextBox.Text, out pp))
                {
                    ShowMeTheMessage("EZPIV143" + ": Port value must be numeric.");
                    this.ActiveControl = this.portTextBox;
                    this.addButton.Enabled = true;
                    return;
                }

                // Runs only after TryParse succeeded, so this conversion gives the same value;
                // ports outside 0 to 65535, for example 70000, are rejected.
                int tvintport = System.Convert.ToInt32(portTextBox.Text);
                // To validate the port entry, test for range of port number

                if (tvintport < 0 || tvintport > 65535)
                {
                    ShowMeTheMessage("EZPIV144" + ": Not a valid Port value.");
                    this.ActiveControl = this.portTextBox;
                    this.addButton.Enabled = true;
                    return;
                }

                string hname = null;

                if (listView1.Items.Count > 0)
                {
                    // Uses the current selection; updateButton is enabled by
                    // listView1_SelectedIndexChanged only while an entry is selected.
                    ListViewItem selectedItem = listView1.SelectedItems[0];
                    hname = selectedItem.SubItems[0].Text;

                    // The duplicate check only runs when the name changes, so keeping the name
                    // while changing the host or port is allowed.
                    if (hname != friendTextBox.Text)
                    {
                        ListViewItem chkfriendText = listView1.FindItemWithText(this.friendTextBox.Text);

                        if (chkfriendText != null)
                        {
                            if ((this.friendTextBox.Text == chkfriendText.Text))
                            {
                                chkfriendText.Selected = true;
                                this.listView1.Select();
                                ShowMeTheMessage("EZPIV145" + ": Friendly Name already exists.");
                                this.ActiveControl = this.friendTextBox;
                                this.addButton.Enabled = true;
                                return;
                            }
                        }
                    }
                }

                else
                {
                    ShowMeTheMessage("Please add a host before you try to update it.");
                    this.ActiveControl = this.hostTextBox;
                    return;
                }

                logger.Info("Item added to the RACF host area.");

                // No update - no highlight the item in the list view and update the saved list 
                listView1.BeginUpdate();
                // Writes through SelectedItems[0], so the same row is updated in place rather than
                // a new one being added.
                listView1.SelectedItems[0].SubItems[0].Text = friendTextBox.Text;
                listView1.SelectedItems[0].SubItems[1].Text = hostTextBox.Text;
                listView1.SelectedItems[0].SubItems[2].Text = portTextBox.Text;
                // A changed name can change the row's place in the ascending order, so the list is
                // sorted again.
                listView1.Sort();
                listView1.EndUpdate();

                // Saving after the edit keeps Config.xml in step with the list shown.
                saveHost();
                ShowMeTheMessage("EZPIV190" + ": Update successful.");
            }
        }

        /// <summary>
        /// Stores the rows in the same tab-joined form that saveHost uses, but in the application's
        /// user settings (myAL) rather than in Config.xml.
        /// </summary>
        private void saveListView()
        {
            racfHostAreaErrorMsg.Text = "";

            ArrayList al = new ArrayList();

            foreach (ListViewItem eachItem in listView1.Items)
            {
                al.Add(eachItem.Text + "\t" + eachItem.SubItems[1].Text + "\t" + eachItem.SubItems[2].Text);
            }

            Properties.Settings.Default.myAL = al;
            melleLor.Properties.Settings.Default.Save();

            logger.Info("RACF Host Area saved.");
        }

        /// <summary>
        /// Starts the background registration or connection test
        /// </summary>
        protected void RunThread(bool verify)
        {
            #region Backgroundworker - this thread calls the web service function and handles digital signing process.

            selfRegistrationThread = new SelfRegistrationGen(SelfRegistrationBackgroundWorker, _eccType, _enhancedTraceOn);

            selfRegistrationThread.path = path;
            selfRegistrationThread.idTextBoxText = idTextBox.Text;
            selfRegistrationThread.userPassTextBoxText = userPassTextBox.Text;
            selfRegistrationThread.pinTextBoxText = pinTextBox.Text;

            selfRegistrationThread.friendTextBoxText = friendTextBox.Text;
            selfRegistrationThread.hostTextBoxText = hostTextBox.Text;
            selfRegistrationThread.portTextBoxText = portTextBox.Text;
            // For a registration run verifyFields has just cleared this box, so an empty signature
            // is passed; a connection test passes whatever the box currently shows.
            selfRegistrationThread.sigTextBoxText = racfHostRegBox.Text;
            selfRegistrationThread._readerName = this._readerName;
            selfRegistrationThread.readerNumber = this._readerIndex;
            selfRegistrationThread.addButtonEnabled = false;
            selfRegistrationThread.removeButtonEnabled = false;
            selfRegistrationThread.updateButtonEnabled = false;
            selfRegistrationThread.registerButtonEnabled = false;
            selfRegistrationThread.comboReadersEnabled = false;

            // disable the Closed button
            selfRegistrationThread.closeButtonEnabled = false;

            // A connection test does not require a selection, so listView1SelectedItem is only set
            // when one exists.
            if (listView1.SelectedIndices.Count != 0)
            {
                selfRegistrationThread.listView1SelectedItem = listView1.SelectedItems[0];
            }

            selfRegistrationThread.racfHostAreaMsgText = racfHostArea.Text;
            selfRegistrationThread.toolStripStatusLabel1Text = toolStripStatusLabel1.Text;

            selfRegistrationThread.logger = logger;

            // false - ping button not pressed, true - ping button pressed
            if (verify)
            {
                selfRegistrationThread.verify = true;
                selfRegistrationThread.focusItem = "pingPressed";
            }
            // RunWorkerAsync throws if the worker is still busy; callers disable Register and Test
            // Connection before calling here, so a second run cannot be started from those
            // buttons.
            SelfRegistrationBackgroundWorker.RunWorkerAsync();

            #endregion Backgroundworker - this thread calls the web service function and handles digital signing process.
        }

        /// <summary>
        /// Runs on a pool thread; all UI updates from the run happen through ProgressChanged and
        /// RunWorkerCompleted.
        /// </summary>
        private void SelfRegistrationBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            selfRegistrationThread.GenerateRegistration(_pivCard);

            e.Result = selfRegistrationThread.EndOfProcessResult;
        } //SelfRegistrationBackgroundWorker_DoWork

        /// <summary>
        /// Runs on the UI thread after the worker ends. The deferred message is shown first, then
        /// an expired password is handled, and only then are the controls re-enabled. When a new
        /// password is accepted, a new run starts and this handler returns early, leaving the
        /// controls locked for that run.
        /// </summary>
        private void SelfRegistrationBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (showMessageBox == true)
            {
                ShowMeTheMessage(selfRegistrationThread.msgboxMessage);
                showMessageBox = false;

            }

            // Handling of the Password Expired message
            if (selfRegistrationThread.passwordExpired)
            {
                if (ChangePassword())
                {
                    // Automatically run the registration again after the user provides the new password;
                    // the controls stay disabled until that run completes.
                    changeButtonStatus(false);
                    RunThread(false);
                    return;
                }
            }

            // The group is re-enabled together, and the following checks then correct Update,
            // Remove and Register from the current selections.
            changeButtonStatus(true);

            // to enable close button
            closeButton.Enabled = true;
            this.listView1.Enabled = true;

            if (listView1.SelectedItems.Count > 0)
            {
                updateButton.Enabled = true;
                removeButton.Enabled = true;
            }

            else
            {
                updateButton.Enabled = false;
                removeButton.Enabled = false;
            }

            // Index 0 is the "Select Card Reader" placeholder, so registration stays off until a
            // real reader is chosen.
            if (this.comboReaders.SelectedIndex == 0)
            {
                this.registerButton.Enabled = false;
            }
            
            else
            {
                this.registerButton.Enabled = true;
            }

            // The worker's focusItem chooses where focus lands and which secrets are cleared:
            // "pin" keeps both fields for a retry, "close" and "password" clear only the password,
            // and "cardIssue", "pingPressed" and any other value clear both the password and the
            // PIN.
            switch(selfRegistrationThread.focusItem)
            {
                case "close":
                    this.ActiveControl = closeButton;
                    userPassTextBox.Text = "";
                    break;
                case "password":
                    this.ActiveControl = userPassTextBox;
                    userPassTextBox.Text = "";
                    break;
                case "pin":
                    this.ActiveControl = pinTextBox;
                    break;
                case "cardIssue":
                    this.ActiveControl = comboReaders;
                    userPassTextBox.Text = "";
                    pinTextBox.Text = "";
                    break;
                case "pingPressed":
                    this.ActiveControl = this.hostTextBox;
                    userPassTextBox.Text = "";
                    pinTextBox.Text = "";
                    break;
                default:
                    this.ActiveControl = this.registerButton;
                    userPassTextBox.Text = "";
                    pinTextBox.Text = "";
                    break;
            }


        } //SelfRegistrationBackgroundWorker_RunWorkerCompleted

        // Added on 12/14/2016 - to capture user input for Password Change
        protected bool ChangePassword()
        {
            ezMessageBox myezMessage = new ezMessageBox();

            myezMessage.TopMost = true;

            try
            {

                // Convert.ToInt32 throws on a non-numeric port; that case ends in the catch below,
                // which returns false and clears the password.
                ChangePw frmPw = new ChangePw(selfRegistrationThread.hostTextBoxText,
              System.Convert.ToInt32(selfRegistrationThread.portTextBoxText), idTextBox.Text,
              this.userPassTextBox.Text, "");

                if (frmPw.ShowDialog() == DialogResult.Cancel)
                {
                    frmPw.Close();

                    if (!frmPw.ChangeSuccess)
                    {
                        if (frmPw.Cancelled)
                        {
                            toolStripStatusLabel1.Text = "EZPIV180" + ": Change password cancelled.";

                        }
                        return false;
                    }
                    else
                    {
                        this.userPassTextBox.Text = frmPw.NewPass;
                        return true;
                    }
                }

                else
                {
                    return true;
                }
            }

            catch (Exception p)
            {
                myezMessage.ezMessage = "EZPIV182" + ": Password change error: " + p.Message;
                if (myezMessage.ShowDialog() == DialogResult.OK)
                {
                    myezMessage.Close();
                } 
                this.userPassTextBox.Text = "";
                return false;
            }
        } 

        /// <summary>
        /// MessageBox.Show is modal, so the status bar is updated only after the user closes it.
        /// Newlines become spaces and long text is cut: over 120 characters keeps the first 115
        /// plus "...", so a 130-character message shows 118 characters.
        /// </summary>
        private void ShowMeTheMessage(string mess)
        {
            string caption = "";
            MessageBoxButtons button = MessageBoxButtons.OK;

            DialogResult dr = System.Windows.Forms.MessageBox.Show(mess, caption, button);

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
        /// Same status-bar rule as ShowMeTheMessage, but uses ezMessageBox, left-aligns multi-line
        /// text and updates the status bar only when the dialog returns OK.
        /// </summary>
        private void ShowMeTheMess(string mess)
        {
            ezMessageBox myezMessage = new ezMessageBox();

            myezMessage.TopMost = true;

            myezMessage.ezMessage = mess;

            if (mess.Contains('\n'))
                myezMessage.hza = HorizontalAlignment.Left;
            else
                myezMessage.hza = HorizontalAlignment.Center;

            if (myezMessage.ShowDialog() == DialogResult.OK)
            {
                myezMessage.Close();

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

        /// <summary>
        /// Runs on the UI thread for each worker report. Progress value 1 only sets a flag, so the
        /// message is shown after the run ends instead of in the middle of it. The worker's current
        /// field values, such as the cleared secrets, the signature for racfHostRegBox, the status
        /// text, the button states and the reader choice, are copied back into the form.
        /// </summary>
        private void SelfRegistrationBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 1)
                showMessageBox = true;

            userPassTextBox.Text = selfRegistrationThread.userPassTextBoxText;
            pinTextBox.Text = selfRegistrationThread.pinTextBoxText;
            racfHostRegBox.Text = selfRegistrationThread.sigTextBoxText;
            toolStripStatusLabel1.Text = selfRegistrationThread.toolStripStatusLabel1Text;
            registerButton.Enabled = selfRegistrationThread.registerButtonEnabled;
            comboReaders.Enabled = selfRegistrationThread.comboReadersEnabled;
            _readerName = selfRegistrationThread._readerName;
            _readerIndex = selfRegistrationThread.readerNumber;
        }

        private void btnPing_Click(object sender, EventArgs e)
        {
            toolStripStatusLabel1.Text = "EZPIV171" + ": Checking host and port availability. Please wait...";
            btnPing.Enabled = false;

            // The non-short-circuit | is fine here because both sides are plain bool checks;
            // either empty field stops the test.
            if (hostTextBox.Text.Trim().Length == 0 | portTextBox.Text.Trim().Length == 0)
            {
                ShowMeTheMessage("You must have both a host and a port number in the textboxes to test the connection.");
                btnPing.Enabled = true;
            }
            else
            {
                // Checks the host first; the port checks below match AddToListView. Credentials
                // and a list selection are not required for a connection test.
                if (ValidatePingHost())
                {
                    try
                    {
                        int pintport;
                        if (!int.TryParse(portTextBox.Text, out pintport))
                        {
                            ShowMeTheMessage("EZPIV143" + ": Port value must be numeric.");
                            addButton.Enabled = true;
                            btnPing.Enabled = true;
                            return;
                        }

                        int IntPort = System.Convert.ToInt32(portTextBox.Text);
                        // To validate the port entry, test for range of port number

                        if (IntPort < 0 || IntPort > 65535)
                        {
                            ShowMeTheMessage("EZPIV144" + ": Not a valid Port value.");
                            addButton.Enabled = true;
                            btnPing.Enabled = true;
                            return;
                        }

                        // Register and the other actions wait until the test completes.
                        changeButtonStatus(false);
                        RunThread(true);

                    }

                    catch (Exception exc)
                    {
                        MessageBox.Show("EZPIV170" + ": Ping failed.");
                        this.toolStripStatusLabel1.Text = "EZPIV170" + ": Ping failed." + exc.Message;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the host box is non-empty and ValidateAddr returns "good", which
        /// includes hosts that cannot be reached at the moment.
        /// </summary>
        protected bool ValidatePingHost()
        {
            bool ValPingfields = false;

            // To check for empty host field
            if (hostTextBox.Text.Trim().Length > 0)
            {
                // To validate the host entry, test for IP address or dns name
                string tstHost = hostTextBox.Text;
                string msgs = "";
                string addrType = ValidateAddr(tstHost, ref msgs);

                if (addrType != "good")
                {
                    ShowMeTheMessage("EZPIV142" + ": Not a valid host value or unable to resolve dns to verify. " + msgs);
                    this.addButton.Enabled = true;
                    return false;
                }

                else
                {
                    ValPingfields = true;

                    return ValPingfields;
                }
            }

            else
            {
                ShowMeTheMessage("EZPIV139" + ": Host value cannot be empty.");
                this.ActiveControl = this.hostTextBox;

                return ValPingfields;
            }
        }

        /// <summary>
        /// Returns "tooLong" for more than 253 characters, "bad" when the text is not a parseable
        /// IP address and CryptoFuns.ValidateIPFormat rejects it, and "good" in every other case.
        /// "IPV4" and "IPV6" are only set internally. When a DNS lookup is tried and fails, msgs
        /// carries the reason but the result is still "good"; for example a 254-character string
        /// gives "tooLong".
        /// </summary>
        protected string ValidateAddr(string Address, ref string msgs )
        {
            string retType = "Unknown";

            if (Address.Length > 253)
            {
                retType = "tooLong";
                msgs = "Address greater than 253 characters.";

                return retType;
            }

            IPAddress parsedIP;
            
            if (IPAddress.TryParse(Address, out parsedIP))
            {
                if (parsedIP.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
                {
                    retType = "IPV6";
                }
                if (parsedIP.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    retType = "IPV4";
                }
            }
            else      
            {
                if (!CryptoFuns.ValidateIPFormat(Address))
                {
                    msgs = "Invalid IP or DNS address format: " + Address;
                    return "bad";
                }
            }

            try
            {
                if (parsedIP != null)
                {
                    // A lookup is only tried for parsed addresses that pass
                    // CryptoFuns.ValidateIPFormat or are IPv6; text that did not parse as an IP
                    // address leaves parsedIP null, skips the lookup and falls through to the "not
                    // reachable" message.
                    if (CryptoFuns.ValidateIPFormat(Address) | retType == "IPV6")
                    {
                        // validate brand new host ip value
                        parsedIP = Dns.GetHostEntry(Address).AddressList[0];
                        return "good";
                    }
                }

                msgs = "Host DNS entry not reachable. Added for future use: " + Address;
                return "good";
            }

            catch (Exception e)
            {
                msgs = "Host not currently reachable. " + Address + " " + e.Message;
                return "good";
            }
        }

        protected bool ValidateIPFormat(string Address)  
        {
            if (Address.Length > 253)
            {
                return false;
            }

            // Check for numeric values in IP address
            Regex digitOnlyOkay_regex = new Regex(@"^[0-9.]+$");
            Match checkDigitOnly = digitOnlyOkay_regex.Match(Address);

            // Create one regex for IP addresses first
            Regex IP_ValOkay_regex = new Regex(@"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$");
            Match checkIPValOkay = IP_ValOkay_regex.Match(Address);

            // Create one regex for dns names next
            Regex DNSName_regex = new Regex(@"^([a-zA-Z0-9]|[a-zA-Z0-9][a-zA-Z0-9\-]{0,62}[a-zA-Z0-9])(\.([a-zA-Z0-9]|[a-zA-Z0-9][a-zA-Z0-9\-]{0,61}[a-zA-Z0-9]))*$");
            Match checkDNSName = DNSName_regex.Match(Address);

            // Boolean for validating whether the one matches the other
            if (checkDigitOnly.Success)
            {
                // Just digits in host Address - should only match IP Address
                if (checkIPValOkay.Success)
                {
                    // inet decimal address has matched, so it's good to go.
                    return true;
                }
            }

            else if (checkDNSName.Success)
            {
                // Some or all alpha characters in host Address, so it is a dns name
                return true;
            }

            // General error - has errors that block IP or DNS matches
            return false;
        }

        private void chkHost_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void lblReaders_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Measures with the same 10pt font the text boxes use, so the returned width fits that
        /// text; the font is disposed after measuring.
        /// </summary>
        int getTextfieldWidthFor(string str)
        {
            using (Font textFont = new Font("Microsoft Sans Serif", 10f, FontStyle.Regular, GraphicsUnit.Point, 0))
                return TextRenderer.MeasureText(str, textFont).Width;
        }

        /// <summary>
        /// Switches the password box between passphrase mode (100 characters) and password mode (8
        /// characters). Both paths clear the box so a value typed under the old limit is not
        /// carried over, and uncheck the uppercase option. That option is hidden in passphrase
        /// mode, so verifyFields never uppercases a passphrase.
        /// </summary>
        private void useRACFPassPhraseChk_CheckedChanged(object sender, EventArgs e)
        {
            if (this.useRACFPassPhraseChk.Checked == true)
            {
                // Estimate a 100 character width area and set to a 100 character max length.
                string _100char = new string('*', 100);
                // Sized to fit 100 asterisks, the widest text that can be typed in this mode.
                userPassTextBox.Width = getTextfieldWidthFor(_100char);
                userPassTextBox.MaxLength = 100;
                this.userPassTextBox.Text = "";
                this.passwordLabel.Text = "PassPhrase:";
                this.UpperCasePasswordCheckbox.Checked = false;
                this.UpperCasePasswordCheckbox.Hide();
            }

            else
            {
                // Estimate an 8 character width area and set to an 8 character max length.
                string _8char = new string('*', 8);
                userPassTextBox.Width = getTextfieldWidthFor(_8char);
                // Eight asterisks can measure narrower than the box's starting width, so the
                // starting width is used as the minimum.
                if (userPassTextBox.Width < DEFAULT_TF_WIDTH) userPassTextBox.Width = DEFAULT_TF_WIDTH;
                userPassTextBox.MaxLength = 8;
                this.userPassTextBox.Text = "";
                this.passwordLabel.Text = "Password:";
                this.UpperCasePasswordCheckbox.Checked = false;
                this.UpperCasePasswordCheckbox.Show();
            }
        }
    }
}

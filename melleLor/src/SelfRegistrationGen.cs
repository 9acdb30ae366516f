/*
 * Runs a smart card self-registration on a BackgroundWorker thread. It logs the user in to a host,
 * has the card produce a hashed signed value, works out which of three command dialects the host
 * speaks, and then reads and writes that value on the user's host record. The caller sets the
 * public input fields and logger and then calls GenerateRegistration, which drives every other
 * step. Results go back only through shared public fields: each step sets status text, message box
 * text and button flags, then calls ReportProgress with 0 to publish the status or with 1 after it
 * has set msgboxMessage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using log4net;
using System.IO;
using System.Diagnostics;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509;
using System.Threading.Tasks;

namespace melleLor
{
    class SelfRegistrationGen
    {
        // Global vars
        public string EndOfProcessResult { get; private set; }
        /// <summary>
        /// Shared state between this worker and the code handling its progress events. The id,
        /// password, PIN, host and port fields are read as input. The status, message and button
        /// fields are written as output, and a later bw.ReportProgress call publishes each change.
        /// </summary>
        public string toolStripStatusLabel1Text = "";
        public string idTextBoxText = "";
        public string userPassTextBoxText = "";
        public string pinTextBoxText = "";
        public string friendTextBoxText = "";
        public string hostTextBoxText = "";
        public string portTextBoxText = "";
        public string sigTextBoxText = "";
        public string ECCType { get; private set; }
        /// <summary>
        /// Set to "cardIssue" after card, host or unexpected failures and to "password" after a
        /// failed login.
        /// </summary>
        public string focusItem = "";
        /// <summary>
        /// When true, GenerateRegistration only pings the host and port and skips the whole
        /// registration flow.
        /// </summary>
        public bool verify = false;

        public ListViewItem listView1SelectedItem;
        public bool addButtonEnabled = false;
        public bool removeButtonEnabled = false;
        public bool updateButtonEnabled = false;
        public bool registerButtonEnabled = false;
        public bool comboReadersEnabled = false;
        public bool closeButtonEnabled = false;
        public bool pingButtonEnabled = false;
        public bool EnhancedTraceOn = false;
        public string racfHostAreaMsgText = "";
        /// <summary>
        /// Folder passed to the hashing step and used by GetFP for its temporary files; it is also
        /// written to the log at the start of a run.
        /// </summary>
        public string path = "";

        /// <summary>
        /// Set by VerifyPassword or RetrievePivsig when the host message contains the
        /// expired-password text. Those paths return without a message box, so this flag is the
        /// only sign of that outcome.
        /// </summary>
        public bool passwordExpired = false;
        /// <summary>
        /// 0, 1 or 2, set only by SetESMData together with the matching command strings.
        /// </summary>
        public int EsmType { get; private set; }
        /// <summary>
        /// Holds the card's hashed signed value; it is assigned only when GetHashSignedSkid
        /// succeeds.
        /// </summary>
        public byte[] hashedSignedSKID { get; protected set; }
        /// <summary>
        /// The marker text and the three command fragments below stay null until SetESMData fills
        /// them, so FindESMType must succeed before RetrievePivsig or SavePivsig are given them.
        /// </summary>
        public string luResultsCompare { get; private set; }
        public string commandAssignSig { get; private set; }
        public string commandCompareSig { get; private set; }
        public string commandAssignEnd { get; private set; }
        /// <summary>
        /// The constructor does not set this, so the caller must assign it before running any
        /// method here; every error path logs through it without a null check.
        /// </summary>
        public ILog logger;
        /// <summary>
        /// An empty reader name stops GenerateRegistration with EZPIV147 before the card is
        /// touched.
        /// </summary>
        public string _readerName = "";
        public int readerNumber = 0;
        public string msgboxMessage = "";
        /// <summary>
        /// Every status update goes through this worker's ReportProgress. BackgroundWorker throws
        /// InvalidOperationException there unless WorkerReportsProgress is true.
        /// </summary>
        private BackgroundWorker bw;

        /// <summary>
        /// Stores the worker, the ECC type passed on to the hashing step and the trace flag.
        /// Everything else, including logger, is left for the caller to set.
        /// </summary>
        public SelfRegistrationGen(BackgroundWorker thisbw, string eccType, bool enhancedTraceOn)
        {
            this.bw = thisbw;
            this.ECCType = eccType;
            this.EnhancedTraceOn = enhancedTraceOn;

        }
        /// <summary>
        /// Writes two lowercase hex digits per byte, so { 0x0A, 0xFF } gives "0aff"; a null array
        /// throws when its Length is read.
        /// </summary>
        public static string ByteArrayToString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }
        /// <summary>
        /// Pings the configured host and port and reports one of three outcomes. A zero return code
        /// is success (EZPIV168), a nonzero code means the port is unavailable (EZPIV169), and an
        /// exception means the ping failed (EZPIV170). Each outcome sets msgboxMessage before
        /// ReportProgress(1).
        /// </summary>
        public void VerifyHost()
        {
            toolStripStatusLabel1Text = "EZPIV171: Checking host and port availability. Please wait...";
            bw.ReportProgress(0);
            // The port is converted here, outside the try, so a non-numeric port throws
            // FormatException to the caller rather than taking the EZPIV170 path.
            com.pelberix.ezIntegrator.ezIntegPing ping = new com.pelberix.ezIntegrator.ezIntegPing(hostTextBoxText, Convert.ToInt32(portTextBoxText));
            try
            {
                ping.sendRequest();
                if (ping.getReturnCode() == 0)
                {
                    msgboxMessage = "EZPIV168: Ping was successful for:\nHost: " + hostTextBoxText + "\nPort: " + portTextBoxText;
                    toolStripStatusLabel1Text = "EZPIV168: Ping was successful."; bw.ReportProgress(1);
                }
                else
                {
                    msgboxMessage = "EZPIV169:  Host not available on port: " + portTextBoxText;
                    toolStripStatusLabel1Text = "EZPIV169: Host not available on port: " + portTextBoxText;
                    logger.Error("EZPIV169: Vanguard ez/Integrator " + ping.Version + " Host not available on port: " + portTextBoxText);
                    bw.ReportProgress(1);
                }
            }
            //catch the "No connection could be made because the target machine actively refused it" Error
            catch (Exception ex)
            {

                // Only the status bar text is cut, to the first 80 characters plus "..."; the
                // message box and the log keep the full exception text.
                if (ex.Message.Length > 80)
                {
                    String errMsg = ex.Message.Substring(0, 80);
                    msgboxMessage = "EZPIV170:  Ping failed for:\nHost: " + hostTextBoxText + "\nPort: " + portTextBoxText + "\n" + ex.Message;
                    toolStripStatusLabel1Text = "EZPIV170: Ping failed for: Host: " + hostTextBoxText + " Port: " + portTextBoxText + " - " + errMsg + "...";
                    logger.Error("EZPIV170: Vanguard ez/Integrator " + ping.Version + " Ping failed for Host: " + hostTextBoxText + " port: " + Convert.ToInt32(portTextBoxText) + ex.Message); bw.ReportProgress(1);
                }
                else
                {
                    msgboxMessage = "EZPIV170:  Ping failed for:\nHost: " + hostTextBoxText + "\nPort: " + portTextBoxText + "\n" + ex.Message;
                    toolStripStatusLabel1Text = "EZPIV170: Ping failed for: Host: " + hostTextBoxText + " Port: " + portTextBoxText + " - " + ex.Message + "...";
                    logger.Error("EZPIV170: Vanguard ez/Integrator " + ping.Version + " Ping failed for Host: " + hostTextBoxText + " port: " + Convert.ToInt32(portTextBoxText) + ex.Message); bw.ReportProgress(1);
                }
            }            
        }
        
        /// <summary>
        /// Reads two hex characters per byte. For an odd length, the last character is
        /// dropped, so "abc" yields { 0xAB }. Any non-hex pair makes Convert.ToByte throw, and that
        /// exception is passed up to the caller.
        /// </summary>
        public static byte[] StringToByteArray(string hex)
        {
            try
            {
                int NumberChars = hex.Length;
                byte[] bytes = new byte[] { 255, 255 };
                if (odd(NumberChars) == true) 
                {
                    if (NumberChars > 0) 
                    { 
                        NumberChars = NumberChars - 1; 
                    } 
                }
                bytes = new byte[NumberChars / 2];
                for (int i = 0; i < NumberChars; i += 2)
                {
                    bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
                }
                return bytes;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// (input % 2) * 2 is zero only for even input: odd(5) gives 1 * 2 = 2 and returns true,
        /// odd(4) gives 0 and returns false, and odd(-3) gives -2 and also returns true.
        /// </summary>
        public static bool odd(int input)
        {
            int alteredInput = (input % 2) * 2;
            if (alteredInput == 0) return false;
            return true;
        }
        /// <summary>
        /// Common failure reporter. It sets msgboxMessage, logs with the exception when one is
        /// given, and by default turns register and reader selection back on and clears the
        /// password and PIN. It then sends ReportProgress(1).
        /// </summary>
        private void DisplayAndLogErrorMessage(String msg, Exception ex = null, bool reset = true)
        {
            // populate the message box for the main form
            msgboxMessage = msg;

            // log the message and exception (if avail)
            if (ex == null) {
                logger.Error(msg);
            }
            else {
                logger.Error(msg, ex);
            }

            // reset screen fields back to a point where they can try again
            if (reset) {
                registerButtonEnabled = true;
                comboReadersEnabled = true;
                userPassTextBoxText = "";
                pinTextBoxText = "";
            }

            // final touches
            if (msg.Length > 80)
            {
                // A message over 80 characters is cut to 79 plus "...", so a 100-character message
                // shows as 82 characters in the status bar.
                toolStripStatusLabel1Text = msg.Substring(0, 79) + "...";
            }
            else
            {
                toolStripStatusLabel1Text = msg;
            }
            bw.ReportProgress(1);
        }

        /// <summary>
        /// Main entry, run on the worker thread. Its order is: ping-only shortcut, host login,
        /// reader check, card hashing, then reading and writing the value on the host. Each step
        /// that fails returns early after setting its own messages. The finally block sends one
        /// last ReportProgress(0) on every path, including early returns and the catch.
        /// </summary>
        public void GenerateRegistration(IPivCard pivCard)
        {
            // Get version for log output
            Version version = new Version();
            string prodVersion = version.ProdVersion;
            logger.Info("EZPIV000: Version " + prodVersion + " Self Registration page.");

            // Create MessageBox object to enable TopMost
            ezMessageBox ezMB = new ezMessageBox();
            ezMB.TopMost = true;

            // Variables used for fingerprint logging
            String fpData = null;
            String fpInfo = "";
            bool displayFP = false;

            logger.Info("Current path = " + path);

            try
            {
                // Ping-only mode: nothing after this runs, so no login, card access or host
                // command takes place.
                if (verify == true)
                {
                    VerifyHost();
                    return;
                }

                // VerifyPassword reports its own errors. For an expired password it only sets
                // passwordExpired, so this return shows no message at all.
                if (!VerifyPassword())
                {
                    return;
                }

                // FOr creating a fingerprint log file
                if (displayFP == true)
                {
                    toolStripStatusLabel1Text = "EZPIV Fp0000: Creating test log for fingerprint debug.  May take several minutes...";
                    bw.ReportProgress(0);
                    fpData = CryptoFuns.GetFPData("2.16.840.1.101.3.7.2.96.16", pinTextBoxText, readerNumber, ref fpInfo);
                    if (fpData != null)
                    {
                        logger.Info("EZPIV Fp0001: Fingerprint info_01: " + fpData);
                    }
                }

                var readerName = _readerName;

                toolStripStatusLabel1Text = "EZPIV146: Looking for Smart card reader...";
                bw.ReportProgress(0);
                if (readerName == string.Empty)
                {
                    DisplayAndLogErrorMessage("EZPIV147: No Smart card reader selected!", null, true);
                    return;
                }

                // When hashing fails, GetHashSignedSkid has already shown its message. The flags
                // below then override what it set; registerButtonEnabled, for example, ends up
                // false even though the failure path turned it on.
                if (!GetHashSignedSkid(pivCard, readerName))
                {
                    userPassTextBoxText = "";
                    pinTextBoxText = "";
                    registerButtonEnabled = false;
                    closeButtonEnabled = true;
                    comboReadersEnabled = true;
                    focusItem = "cardIssue";
                    bw.ReportProgress(1);
                    return;
                }

                toolStripStatusLabel1Text = "EZPIV159: Checking user's previous PIV status...";
                bw.ReportProgress(0);

                // A true result means the value was read and a write was attempted; SavePivsig
                // reports its own success or failure, so nothing more is done here.
                if (ProcessPivsig(hashedSignedSKID))
                {
                    return;
                }

                userPassTextBoxText = "";
                pinTextBoxText = "";
                registerButtonEnabled = false;
                closeButtonEnabled = true;
                comboReadersEnabled = true;
                focusItem = "cardIssue";
                // The final message depends on the status text left by ProcessPivsig. EZPIV160 is
                // the user cancelling the overwrite prompt, and EZPIV157 keeps the host's error
                // already in msgboxMessage. Any other text, including the expired-password status
                // EZPIV174, is replaced with the generic EZPIV136.
                if (toolStripStatusLabel1Text.Contains("EZPIV160:"))
                {
                    msgboxMessage = "EZPIV160: Registration cancelled.";
                    toolStripStatusLabel1Text = "EZPIV160: Registration cancelled.";
                }
                // EZPIV157 carries the host's own message, which stays.
                else if (!toolStripStatusLabel1Text.Contains("EZPIV157"))
                {
                    msgboxMessage = "EZPIV136: Problem with registration: ";
                    toolStripStatusLabel1Text = "EZPIV136: Problem with registration: ";
                }
                bw.ReportProgress(1);
            }
            catch (Exception ex)
            {
                userPassTextBoxText = "";
                pinTextBoxText = "";
                registerButtonEnabled = false;
                closeButtonEnabled = true;
                comboReadersEnabled = true;
                focusItem = "cardIssue";
                msgboxMessage = "EZPIV136: Problem with registration: " + ex.Message;
                toolStripStatusLabel1Text = "EZPIV136: Problem with registration: " + ex.Message;
                bw.ReportProgress(1);
            }
            finally { bw.ReportProgress(0); }
        }

        /// <summary>
        /// Asks HashSignSkidGen to build the hashed signed value from the card in the given reader,
        /// using the PIN, reader number, ECC type and path. It returns false after showing a
        /// message on a generator failure or on any exception.
        /// </summary>
        protected bool GetHashSignedSkid(IPivCard pivCard, string readerName)
        {
            toolStripStatusLabel1Text = "Generating the Hashed Signature...";
            bw.ReportProgress(0);
            // This local hides the property; the property is assigned only after Generate returns
            // true, so a failed run never leaves a partial value in it.
            byte[] hashedSignedSKID = null;
            try
            {
                string errorMsg = "";
                HashSignSkidGen hashSignSkidGen = new HashSignSkidGen();
                if (!hashSignSkidGen.Generate(pivCard, logger, ref hashedSignedSKID, ref errorMsg, readerName, pinTextBoxText, EnhancedTraceOn, path, readerNumber, ECCType))
                {
                    DisplayAndLogErrorMessage("EZPIV358: Hashed Skid Generation error: \n" + errorMsg, null, true);
                    return false;
                }
                this.hashedSignedSKID = hashedSignedSKID;
                return true;
            }
            catch (PIVException pivEx)
            {
                // PIV errors whose text mentions "revoked" or "signature" get their own EZPIV372
                // message and do not go through DisplayAndLogErrorMessage, so reader selection is
                // not turned back on in this branch.
                if (pivEx.Message.Contains("revoked") || pivEx.Message.Contains("signature"))
                {
                    msgboxMessage = "EZPIV372: Hashed signature creation error: \n" + pivEx.Message;
                    logger.Error("EZPIV372: Hashed signature creation error: " + "\n" + pivEx.Message);
                    // The prefix before the card message is 44 characters long, so a total over 80
                    // means the card message has at least 37 characters. Taking its first 35
                    // therefore never runs past its end.
                    if (msgboxMessage.Length > 80)
                    {
                        toolStripStatusLabel1Text = "EZPIV372: Hashed signature creation error: " + pivEx.Message.Substring(0, 35) + "...";
                    }
                    else
                    {
                        toolStripStatusLabel1Text = "EZPIV372: Hashed signature creation error: " + pivEx.Message;
                    }
                    bw.ReportProgress(1);
                    userPassTextBoxText = "";
                    pinTextBoxText = "";
                    registerButtonEnabled = true;
                    return false;
                }

                // DisplayAndLogErrorMessage already enables the register button; the assignment
                // after it repeats that.
                DisplayAndLogErrorMessage("EZPIV371: " + "Hashed signature - exception...: " + pivEx.Message, pivEx);
                registerButtonEnabled = true;
                return false;
            }
            catch (Exception ex)
            {
                DisplayAndLogErrorMessage("EZPIV370: " + "Hashed signature - general exception...: " + ex.Message, ex);
                registerButtonEnabled = true;
                return false;
            }
        }

        
        /// <summary>
        /// Opens Config.xml under the user's Personal folder in the ezPIVCard subfolder. It sets
        /// every ECCType child of every UserValues element to "GUID" and saves the file back. A
        /// missing file is skipped silently, and any load or save error only logs EZPIV214.
        /// </summary>
        protected void setXML()
        {
            try
            {
                XmlDocument docXml = new XmlDocument();
                String sCommonAppDataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + @"\ezPIVCard";
                String fullPath = sCommonAppDataPath + "\\Config.xml";
                if (File.Exists(fullPath))
                {
                    docXml.Load(fullPath);
                    XmlNodeList eCCTypeList = docXml.GetElementsByTagName("UserValues");
                    foreach (XmlNode eCCType in eCCTypeList)
                    {
                        foreach (XmlNode childNode in eCCType.ChildNodes)
                        {
                            if (childNode.Name == "ECCType") { childNode.InnerText = "GUID"; }
                        }
                    }
                    docXml.Save(fullPath);
                }
            }
            catch (Exception) { logger.Error("EZPIV214: Failure to set ECCType for registration. "); }
        }
        /// <summary>
        /// Detects the host's command dialect, then runs the dialect's list command to see whether
        /// the user already has a value. It asks before overwriting an existing value, then writes
        /// the new one. It returns false when detection fails, the lookup fails or the user
        /// cancels, and true once a write has been attempted. Exceptions pass up to
        /// GenerateRegistration's handler.
        /// </summary>
        protected bool ProcessPivsig(byte[] hashedSignedSKID)
        {
            try
            {
                // Get Host ESM type.
                int portInt = Convert.ToInt32(portTextBoxText);
                // FindESMType fills luResultsCompare and the command strings, which every step
                // below depends on.
                if (!FindESMType(hostTextBoxText, portInt, idTextBoxText, userPassTextBoxText)) {
                    return false;
                }
                

                // Check the PivsigValue
                string pivResultsString = RetrievePivsig(commandCompareSig, hostTextBoxText, portInt);
                // RetrievePivsig returns an empty string only after reporting its own failure or
                // flagging an expired password, so nothing more is shown here.
                if (pivResultsString == "")
                {
                    return false;
                }
                // The marker is "PIVCARD" for type 0 and "PIVSIG" for types 1 and 2; finding it in
                // the listing is taken as the user already having a value.
                if (pivResultsString.Contains(luResultsCompare))
                {
                    string signaturepopup = "EZPIV135: This user already has a PIV Signature value. Continue registration?";
                    string signaturecaption = "Alert";
                    MessageBoxButtons signaturebuttons = MessageBoxButtons.OKCancel;
                    logger.Warn("EZPIV135: The user already contains a PIV Signature value.");
                    // The confirmation box is shown from the worker thread. Only OK leads on to
                    // the write; Cancel sets the EZPIV160 status that GenerateRegistration checks
                    // for.
                    DialogResult dialogResult = MessageBox.Show(signaturepopup, signaturecaption, signaturebuttons);
                    toolStripStatusLabel1Text = "EZPIV135: User already has a PIV Signature value...";
                    bw.ReportProgress(0);
                    if (dialogResult == DialogResult.Cancel)
                    {
                        logger.Info("EZPIV160: Registration cancelled.");
                        toolStripStatusLabel1Text = "EZPIV160: Registration cancelled.";
                        bw.ReportProgress(0);
                        return false;
                    }
                    else if (dialogResult == DialogResult.OK)
                    {
                        // BitConverter gives uppercase pairs joined by dashes, so { 0xAB, 0x01 }
                        // becomes "AB-01" and then "AB01". SavePivsig later looks for this same
                        // text in the host listing.
                        sigTextBoxText = BitConverter.ToString(hashedSignedSKID).Replace("-", string.Empty);
                        logger.Info("EZPIV161: Registering PIV Card on the system...");
                        toolStripStatusLabel1Text = "EZPIV161: Registering PIV Card on the system...";
                        bw.ReportProgress(0);
                        // With type 0 and user id "USER1" this sends "alu  USER1
                        // csdata(pivsig(AB01))"; types 1 and 2 close with a single ")".
                        SavePivsig(commandAssignSig + sigTextBoxText + commandAssignEnd, commandCompareSig, hostTextBoxText, portInt);
                    }
                }
                else
                {
                    sigTextBoxText = BitConverter.ToString(hashedSignedSKID).Replace("-", string.Empty);
                    toolStripStatusLabel1Text = "EZPIV161:Registering PIV Card on the system...";
                    bw.ReportProgress(0);
                    SavePivsig(commandAssignSig + sigTextBoxText + commandAssignEnd, commandCompareSig, hostTextBoxText, portInt);
                }
                // This returns true whether or not the write succeeded; SavePivsig has already
                // reported that outcome.
                return true;

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Shows a message box owned by a new TopMost form, on a thread-pool task. The calling
        /// thread keeps pumping Application.DoEvents until the task finishes, then returns the
        /// button pressed. A fault inside the task surfaces as an AggregateException from Result.
        /// </summary>
        protected DialogResult popMessage(string message, string caption, MessageBoxButtons buttons) {
            Task<DialogResult> popup = new Task<DialogResult>(() => {
                Form modelessParent = new Form();
                modelessParent.TopMost = true;
                DialogResult result = MessageBox.Show(modelessParent, message, caption, buttons);
                modelessParent.Dispose();
                return result;
            });
            popup.Start();
            while (!popup.IsCompleted && !popup.IsFaulted) Application.DoEvents();
            return popup.Result;
        }
        protected void GetESM() {
            EsmType = 0;
            if (EsmType == 2) {                   
                #region ACF2
                // create ACF2 command strings
                luResultsCompare = "PIVSIG";
                commandAssignSig = "CHANGE " + idTextBoxText + " PIVSIG(";
                commandAssignEnd = ")";
                commandCompareSig = "LIST " + idTextBoxText + " SECTION(HEADER)";
                #endregion                            
            }
            if (EsmType == 1)
            {
                #region TSS                
                // create Top Secret command strings
                luResultsCompare = "PIVSIG";
                commandAssignSig = "TSS REP(" + idTextBoxText + ") pivsig(";
                commandAssignEnd = ")";
                commandCompareSig = "TSS LIST(" + idTextBoxText + ") segment(csdata)";
                #endregion                
            }
          
            if (EsmType == 0)
            {
                #region RACF                
                // create RACF command strings - it's the default system.
                luResultsCompare = "PIVCARD";
                commandAssignSig = "alu  " + idTextBoxText + " csdata(pivsig(";
                commandAssignEnd = "))";
                commandCompareSig = "lu " + idTextBoxText + " noracf csdata";
                #endregion                
            }                      
        }
       /// <summary>
       /// Sends "QUERY" to the host and picks a dialect code from the reply. With a nonzero return
       /// code, the text of the host's error identifies type 2 or type 1. With a zero return code,
       /// an "ESM=" marker identifies it. Any other reply falls back to type 0. The result is
       /// whatever SetESMData returns.
       /// </summary>
       protected bool FindESMType(string hostTB, int portTB, string userId, string pw)
        {
            try
            {
                string queryReturn = "";
                com.pelberix.ezIntegrator.ezIntegAdministration ezAdmin = new com.pelberix.ezIntegrator.ezIntegAdministration();
                ezAdmin.sendRequest(hostTB, portTB, userId, pw, "QUERY");

                var returnCode = ezAdmin.getReturnCode();
                // Here the query itself failed, and the wording of the host's error is what tells
                // types 2 and 1 apart.
                if (returnCode != 0)
                {
                    queryReturn = ezAdmin.getReturnData();
                    if (queryReturn.Contains("ACF67001 COMMAND QUERY  INVALID OR AMBIGUOUS"))
                    {
                        return SetESMData(2, hostTB, portTB);
                    }
                    //TSS0598E TEXT MUST BEGIN WITH
                    if (queryReturn.Contains("TSS0598E TEXT MUST BEGIN WITH "))
                    {
                        return SetESMData(1, hostTB, portTB);
                    }
                    else
                    {
                        Console.WriteLine("EZPIV243: Host ESM is unavailable.  Defaulting to RACF.");
                        logger.Info("EZPIV243: Host ESM is unavailable.  Defaulting to RACF.");
                        return SetESMData(0, hostTB, portTB);
                    }
                }
                else
                {
                    // Here the query succeeded, and its returned data names the host type in an
                    // "ESM=" marker.
                    queryReturn = ezAdmin.getReturnData();
                    Console.WriteLine(queryReturn);
                    //ACF2
                    if (queryReturn.Contains("ESM=ACF2"))
                    {
                        return SetESMData(2, hostTB, portTB);
                    }
                    //TSS / RTSS
                    else if (queryReturn.Contains("ESM=RTSS"))
                    {
                        return SetESMData(1, hostTB, portTB);
                    }
                    else if (queryReturn.Contains("ESM=RACF"))
                    {
                        return SetESMData(0, hostTB, portTB);
                    }
                    else
                    {
                        logger.Info("EZPIV247: Host ESM not found. Defaulting to RACF.");
                        Console.WriteLine("RACF System");
                        return SetESMData(0, hostTB, portTB);
                    }
                }
            }
            catch (Exception ex)
            {
                // A refused connection is logged and returns false. Any other exception is
                // rethrown, after an extra log line when it is a header-read error.
                if (ex.Message.Contains("the target machine actively refused it"))
                {
                    logger.Error("EZPIV169: Vanguard ez/Integrator: Host " + hostTB + "not available on port: " + portTB); return false;
                }
                if (ex.Message.Contains("Error reading the message header from the host:")) { logger.Error("EZPIV249: ezIntegrator Query error.  Check VIPMAIN for errors."); }
                Console.WriteLine(ex);
                throw;
            }
        }
        /// <summary>
        /// The user id is pasted straight into the host command strings, where spaces and
        /// parentheses separate operands. Any id containing a space, parenthesis, comma, semicolon,
        /// quote, CR, LF or tab is refused, so "AB(C" gives false. A null value passes.
        /// </summary>
        private static bool IsSafeCommandOperand(string value)
        {
            return value == null || value.IndexOfAny(new char[] { ' ', '(', ')', ',', ';', '\'', '"', '\r', '\n', '\t' }) < 0;
        }
        /// <summary>
        /// Builds the list and assign command strings for the chosen dialect and records EsmType.
        /// Codes 2 and 1 have their own strings; 0 and any unknown code (for example 5) get the
        /// type-0 strings with a different log line. It returns false, without a message box, when
        /// the user id fails IsSafeCommandOperand.
        /// </summary>
        protected bool SetESMData(int esmTypeValue, string hostTB, int portTB)
        {
            try
            {
                // This check runs before any command string is built, so a refused id leaves the
                // command strings as they were.
                if (!IsSafeCommandOperand(idTextBoxText))
                {
                    logger.Error("EZPIV136: Problem with registration. Invalid user ID.");
                    return false;
                }

                // create ACF2 command strings
                if (esmTypeValue == 2)
                {
                    logger.Info("EZPIV244: Host ESM is ACF2.");
                    Console.WriteLine("ACF2 System");
                    luResultsCompare = "PIVSIG";
                    commandAssignSig = "CHANGE " + idTextBoxText + " PIVSIG(";
                    commandAssignEnd = ")";
                    commandCompareSig = "LIST " + idTextBoxText + " SECTION(HEADER)";
                    EsmType = 2;
                    return true;
                }
                // create Top Secret command strings
                if (esmTypeValue == 1)
                {
                    logger.Info("EZPIV245: Host ESM is Top Secret.");
                    Console.WriteLine("TSS System");
                    luResultsCompare = "PIVSIG";
                    commandAssignSig = "TSS REP(" + idTextBoxText + ") pivsig(";
                    commandAssignEnd = ")";
                    commandCompareSig = "TSS LIST(" + idTextBoxText + ") segment(csdata)";
                    EsmType = 1;
                    return true;
                }

                if (esmTypeValue == 0)
                { // create RACF command strings - it's the default system. 
                    logger.Info("EZPIV246: Host ESM is RACF.");
                    Console.WriteLine("RACF System");
                }
                else
                {
                    logger.Info("EZPIV247: Host ESM not found. Defaulting to RACF.");
                    Console.WriteLine("RACF System");
                }
                // The type-0 assign command opens two parentheses, which is why commandAssignEnd
                // here is "))".
                luResultsCompare = "PIVCARD";
                commandAssignSig = "alu  " + idTextBoxText + " csdata(pivsig(";
                commandAssignEnd = "))";
                commandCompareSig = "lu " + idTextBoxText + " noracf csdata";
                EsmType = 0;
                return true;
            }
            catch (Exception ex)
            {
                logger.Error("EZPIV136: Problem with registration. " + ex.Message);
                Console.WriteLine(ex);
                return false;
            }
        }
        /// <summary>
        /// Runs the given list command with the user's credentials and returns the reply with line
        /// breaks removed, so the caller can check the marker on one joined string. A return code
        /// up to 4 counts as success. Above 4 it returns "", either flagging an expired password or
        /// showing the host's message as EZPIV157.
        /// </summary>
        protected string RetrievePivsig(string cmdCompareSig, string hostSelected, int portInt)
        {
            //Execute the compare command
            try
            {
                com.pelberix.ezIntegrator.ezIntegAdministration ezAdmin = new com.pelberix.ezIntegrator.ezIntegAdministration();
                ezAdmin.sendRequest(hostSelected, portInt, idTextBoxText, userPassTextBoxText, cmdCompareSig);
                //verify mainframe command was successful.
                if (ezAdmin.getReturnCode() > 4)
                { // there was some zOS error
                    string msgStr = ezAdmin.getMessage();
                    // The expired-password case sends only ReportProgress(0) and no message box,
                    // leaving the EZPIV174 status in place.
                    if (msgStr.Contains("080C00 Your password has expired"))
                    {
                        passwordExpired = true;
                        toolStripStatusLabel1Text = "EZPIV174: Password expired for system " + hostSelected + " transferring to password change screen. ";
                        bw.ReportProgress(0);
                        return "";
                    }
                    else
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine(string.Format("\nEZPIV157: Self Automated Registration not complete.\nMessage: {0}", ezAdmin.getMessage()));
                        sb.AppendLine(string.Format("Error Code: {0}", ezAdmin.getReturnCode()));
                        msgboxMessage = sb.ToString();
                        toolStripStatusLabel1Text = "EZPIV157: Self Automated Registration not complete.";
                        userPassTextBoxText = "";
                        pinTextBoxText = "";
                        logger.Error("EZPIV157: Self Automated Registration not complete.");
                        logger.Error("EZPIV157: Error Code: " + ezAdmin.getReturnCode());
                        logger.Error("EZPIV157: Message: " + ezAdmin.getMessage());
                        bw.ReportProgress(1);
                        return "";
                    }
                }
                string pivResults = ezAdmin.getReturnData().Replace(Environment.NewLine, "");
                return pivResults;
            }
            catch (Exception) { throw; }
        }
        /// <summary>
        /// Sends the full assign command and treats a return code up to 4 as success, reporting
        /// EZPIV162 at once. It then reruns the list command to check that the new value appears in
        /// the reply. Any exception, including one from the host call, is turned into an EZPIV136
        /// message rather than passed up.
        /// </summary>
        private void SavePivsig(string commandAssignSig, string commandCompareSig, string hostSelected, int portInt)
        {
            try
            {
                com.pelberix.ezIntegrator.ezIntegAdministration ezAdmin = new com.pelberix.ezIntegrator.ezIntegAdministration();
                // The commandAssignSig parameter hides the property of the same name and carries
                // the complete command, with the hex value and closing parentheses already added.
                ezAdmin.sendRequest(hostSelected, portInt, idTextBoxText, userPassTextBoxText, commandAssignSig);

                //verify mainframe command was successful.
                if (ezAdmin.getReturnCode() <= 4)
                {
                    msgboxMessage = "EZPIV162: PIV Card Successfully Registered on the System.";
                    logger.Info("EZPIV162: Hashed Signature sent to the mainframe.");
                    logger.Info("EZPIV162: Self Automated Registration complete.");
                    toolStripStatusLabel1Text = "EZPIV162: Self Automated Registration complete.";
                    registerButtonEnabled = false;
                    closeButtonEnabled = true;
                    bw.ReportProgress(1);
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(string.Format("\nEZPIV157: Self Automated Registration not complete.\nMessage: {0}", ezAdmin.getMessage()));
                    sb.AppendLine(string.Format("Error Code: {0}", ezAdmin.getReturnCode()));
                    msgboxMessage = sb.ToString();
                    logger.Error("EZPIV157: Self Automated Registration not complete.");
                    logger.Error("EZPIV157: Error Code: " + ezAdmin.getReturnCode());
                    logger.Error("EZPIV157: Message: " + ezAdmin.getMessage());
                    // This reads the first element of the reply array; an empty reply throws here
                    // and ends in the EZPIV136 catch instead of the EZPIV157 message.
                    logger.Error("EZPIV157: Response: " + ezAdmin.getReturnDataAsArray()[0]);
                    toolStripStatusLabel1Text = "EZPIV157:Self Automated Registration not complete.";
                    userPassTextBoxText = "";
                    pinTextBoxText = "";
                    bw.ReportProgress(1);
                    return;
                }

                //Check that the signature was written correctly.
                ezAdmin.sendRequest(hostSelected, portInt, idTextBoxText, userPassTextBoxText, commandCompareSig);

                string[] output = ezAdmin.getReturnDataAsArray();
                // A null separator joins the reply lines with nothing between them, so a value
                // split across lines still matches.
                string someValue = string.Join(null, output);
                // On a mismatch, the EZPIV162 success message already sent is replaced by
                // EZPIV137, and register and reader selection are turned back on for another try.
                if (!someValue.Contains(sigTextBoxText))
                {
                    msgboxMessage = "EZPIV137: The hashed signature generated and the mainframe value do not match!";
                    registerButtonEnabled = true;
                    comboReadersEnabled = true;
                    logger.Warn("EZPIV137: The hashed signature generated and the mainframe value do not match.");
                    toolStripStatusLabel1Text = "EZPIV137: Hashed signature and mainframe value do not match.";
                    bw.ReportProgress(1);
                }
            }
            catch (Exception ex)
            {
                msgboxMessage = "EZPIV136: Problem with registration: " + ex.Message;
                toolStripStatusLabel1Text = "EZPIV136: Problem with registration: " + ex.Message;
                bw.ReportProgress(1);
            }
        }
        /// <summary>
        /// Writes the certificate bytes to FPderCert in path, creating the folder if needed. It
        /// then runs openssl.exe with no window to convert that DER file into a PEM file named
        /// FPout in the same folder. errorMsg receives whatever the tool wrote to standard error.
        /// </summary>
        private void GetFP(byte[] certData, ref String errorMsg) {
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            string pder = path + "\\FPderCert";
            string pout = path + "\\FPout";
            File.WriteAllBytes(pder, certData);

            ProcessStartInfo pr = new ProcessStartInfo();
            pr.CreateNoWindow = true;
            pr.UseShellExecute = false;
            pr.FileName = "openssl.exe";
            pr.WindowStyle = ProcessWindowStyle.Hidden;
            pr.RedirectStandardError = true;
            pr.Arguments = "x509 -in \"" + pder + "\" -inform DER -out \"" + pout + "\" -outform PEM";

            using (Process processTemp = Process.Start(pr)) {

                // Standard error is read to the end before WaitForExit. If the process filled the
                // redirected error pipe while this code waited for exit, both sides would block.
                errorMsg = processTemp.StandardError.ReadToEnd();

                processTemp.WaitForExit();
            }
        }
        /// <summary>
        /// Parses the certificate and walks the access descriptions in its AuthorityInfoAccess
        /// extension, reading the location of two entry types. Any parsing or cast failure is
        /// wrapped in "Error parsing AIA.".
        /// </summary>
        private void GetAIA(byte[] certData) {
            Org.BouncyCastle.X509.X509CertificateParser certParser = new X509CertificateParser();
            Org.BouncyCastle.X509.X509Certificate x509Cert = certParser.ReadCertificate(certData);

            try {
                Asn1Object obj = GetExtensionValue(x509Cert, X509Extensions.AuthorityInfoAccess.Id);
                if (obj != null) {
                    Asn1Sequence AccessDescriptions = (Asn1Sequence)obj;
                    System.Collections.IEnumerator elements = AccessDescriptions.GetEnumerator();

                    while (elements.MoveNext()) {
                        Asn1Sequence accessDescription = (Asn1Sequence)elements.Current;
                        DerObjectIdentifier oid = (DerObjectIdentifier)accessDescription[0];
                        if (oid.Id.Equals("1.3.6.1.5.5.7.48.1")) {
                            Asn1TaggedObject taggedObject = (Asn1TaggedObject)accessDescription[1];
                            GeneralName name = GeneralName.GetInstance(taggedObject);
                        }
                        if (oid.Id.Equals("1.3.6.1.5.5.7.48.2")) {
                            Asn1TaggedObject taggedObject = (Asn1TaggedObject)accessDescription[1];
                            GeneralName name = GeneralName.GetInstance(taggedObject);
                        }
                    }
                }
            }
            catch (Exception e) {
                throw new Exception("Error parsing AIA.", e);
            }
        }
        /// <summary>
        /// Returns the decoded value of the extension with the given OID. It returns null when the
        /// certificate, the extension or its octets are missing. The raw octets are parsed back
        /// into an ASN.1 object with Asn1InputStream.
        /// </summary>
        private Asn1Object GetExtensionValue(X509Certificate cert, String oid) {
            if (cert == null)
                return null;
            Asn1OctetString extension = cert.GetExtensionValue(new DerObjectIdentifier(oid));
            if (extension == null)
                return null;
            byte[] bytes = extension.GetOctets();
            if (bytes == null)
                return null;
            Asn1InputStream aIn = new Asn1InputStream(bytes);
            return aIn.ReadObject();
        }
        /// <summary>
        /// Logs in with the user id, password, host and port. Any return code above zero counts as
        /// failure, unlike the limit of 4 used for commands. Failures other than an expired
        /// password show EZPIV175, clear the password and PIN, and move focus to the password.
        /// Exceptions, including a non-numeric port, show EZPIV180 and return false.
        /// </summary>
        protected bool VerifyPassword()
        {
            try
            {
                com.pelberix.ezIntegrator.ezIntegAuthentication ezAuth = new com.pelberix.ezIntegrator.ezIntegAuthentication();
                ezAuth.setUserID(idTextBoxText);
                ezAuth.setPassword(userPassTextBoxText);
                ezAuth.setServerName(hostTextBoxText);
                ezAuth.setPort(Convert.ToInt32(portTextBoxText));
                ezAuth.sendRequest();

                //get return message
                if (ezAuth.getReturnCode() > 0)
                {
                    string msgStr = ezAuth.getMessage();
                    // An expired password only sets the flag and returns false, sending no message
                    // or progress report from here.
                    if (msgStr.Contains("080C00 Your password has expired"))
                    {
                        passwordExpired = true;
                        return false;
                    }
                    msgboxMessage = "EZPIV175: Verification error: " + msgStr;
                    userPassTextBoxText = "";
                    pinTextBoxText = "";
                    registerButtonEnabled = true;
                    closeButtonEnabled = true;
                    comboReadersEnabled = true;
                    focusItem = "password";
                    toolStripStatusLabel1Text = "EZPIV175: Verification error: " + msgStr;
                    bw.ReportProgress(1);
                    return false;
                }
                return true;        //Everything is ok.  Keep going and create registration.
            }
            catch (Exception ex)
            {
                msgboxMessage = "EZPIV180: Host verification error: " + ex.Message;
                toolStripStatusLabel1Text = "EZPIV180: Host verification error: " + ex.Message;
                bw.ReportProgress(1);
                return false;
            }
        }
    }
}

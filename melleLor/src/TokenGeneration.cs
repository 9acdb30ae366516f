/*
 * Produces a short pass from a PIV card and network time, running on a BackgroundWorker.
 * GenerateToken checks Config.xml in the user's Personal folder and reads up to three time servers
 * from it. It then has the card produce a hashed signed SKID, fetches a rounded time, derives an
 * AES key from the two, encrypts a fixed block and folds the result down to four bytes, shown as
 * eight hex characters. Outcomes are left in public fields such as toolStripStatusLabel1Text,
 * msgboxMessage and generatedLabelText, each followed by ReportProgress with 0 for progress and 1
 * for failure. The logger field is never set here, so callers must assign it first.
 */
namespace melleLor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;
    using PCSC.Iso7816;
    using log4net;
    using log4net.Repository.Hierarchy;

    /// <summary>
    /// Required logic for generating a token for identification proofing.
    /// </summary>
    internal class TokenGeneration
    {
        /// <summary>
        /// The log object
        /// </summary>
        public ILog logger;

        /// <summary>
        /// referenced BackgroundWorker class that notifies you when it's finished. when done, you can update your UI
        /// </summary>
        private BackgroundWorker bw;

        /// <summary>
        /// Gets the end of process result code
        /// 0 - success
        /// 1 - failure
        /// </summary>
        /// <value>
        /// The end of process result.
        /// </value>
        public string EndOfProcessResult { get; private set; }

        /// <summary>
        /// Gets or sets the type of the ecc being used
        /// </summary>
        /// <value>
        /// The type of the ecc.
        /// </value>
        public string ECCType { get; private set; }

        /// <summary>
        /// Gets the PIVI Valid identity policy.
        /// </summary>
        /// <value>
        /// The PIVI Valid identity policy.
        /// </value>
        public bool IsPIVIPolicyInList { protected set; get; }

        /// <summary>
        /// Gets a bool used to distinguish between PIV and PIVI.  True = PIV, False = PIVI
        /// </summary>
        /// <value>
        /// The PIVI Valid identity policy.
        /// </value>
        public bool IsPIVPolicyInList { protected set; get; }

        /// <summary>
        /// Gets a bool for rsa verify hash success/fail
        /// </summary>
        /// <value> true if succeed, false if fail.</value>
        public bool RsaVerifyHashSuccess { protected set; get; }

        /// <summary>
        /// Gets the FASCN agency data.
        /// </summary>
        /// <value>the FASCN agency data.</value>
        public int FascnAgencyData { protected set; get; }

        /// <summary>
        /// Gets the returned pki certificate status
        /// </summary>
        /// <value>the returned pki certificate status</value>
        public int certStatus { protected set; get; }

        /// <summary>
        /// Gets the fully qualified Issuer Cert PEM file.
        /// </summary>
        /// <value>
        /// The Issuer Cert PEM file.
        /// </value>
        public string issuerCertPEMFile { protected set; get; }

        /// <summary>
        /// Gets the fully qualified cacert.Pem file.
        /// </summary>
        /// <value>
        /// The CA Cert PEM file.
        /// </value>
        public string caCertPEMFile { protected set; get; }

        /// <summary>
        /// Gets the issuer cert file path and file name.
        /// </summary>
        /// <value>
        /// The pivIssuerCertFile(fully qualified).
        /// </value>
        public string pivIssuerCertFile { protected set; get; }

        /// <summary>
        /// Gets the issuer cert file dn.
        /// </summary>
        /// <value>
        /// The pivIssuerCertDN.
        /// </value>
        public string pivIssuerCertDN { protected set; get; }

        /// <summary>
        /// Gets the Pem cert file path and file name
        /// </summary>
        /// <value>
        /// The pemPIVCertFile(fully qualified) of the pem file extracted from the piv card.
        /// </value>
        public string pemPIVCertFile { get; protected set; }

        /// <summary>
        /// Gets the issuer cert file's common name.
        /// </summary>
        /// <value>
        /// The issuerCertFinalName (no suffix and path).
        /// </value>
        public string issuerCertFinalName { protected set; get; }

        /// <summary>
        /// Gets the der cert file path and file name.
        /// </summary>
        /// <value>
        /// The der cert file.
        /// </value>
        public string derCertFile { protected set; get; }

        /// <summary>
        /// Gets the hashed signed based SKID (subject key identifier)
        /// </summary>
        /// <value>
        /// The hashed signed SKID.
        /// </value>
        public byte[] hashedSignedSKID { protected set; get; }

        /// <summary>
        /// Gets  or sets a bool indicating VirtualCard=YES in version.xml.
        /// </summary>
        /// <value>
        /// true or false, depending on VirtualCard in version.xml.
        /// </value>
        public bool VirtualCard { protected set; get; }

        /// <summary>
        /// byteArrayToString.
        /// </summary>
        /// <param name="ba">given byte array.</param>
        /// <returns>byte string.</returns>
        public static string byteArrayToString(byte[] ba)
        {
            // Two lowercase hex digits per byte; for example, {0x01, 0xAB} gives "01ab".
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
            {
                hex.AppendFormat("{0:x2}", b);
            }

            return hex.ToString();
        }

        /// <summary>
        /// StringToByteArray.
        /// </summary>
        /// <see cref="https://stackoverflow.com/questions/311165/how-do-you-convert-byte-array-to-hexadecimal-string-and-vice-versa"/>
        /// <param name="hex">incoming string to convert to byte array.</param>
        /// <returns>byte array.</returns>
        public static byte[] StringToByteArray(string hex)
        {
            try
            {
                // Odd-length input drops its final character before conversion, so "1a2" yields
                // {0x1A}.
                int NumberChars = hex.Length;
                byte[] bytes = new byte[]{0xFF, 0xFF};
                if (odd(NumberChars))
                {
                    if (NumberChars > 0)
                    {
                        NumberChars--;
                    }
                }

                bytes = new byte[NumberChars / 2];
                for (int i = 0; i < NumberChars; i += 2)
                {
                     // Characters that are not hex make Convert.ToByte throw FormatException,
                     // which the catch below passes on unchanged.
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
        /// odd number.
        /// </summary>
        /// <param name="input">incoming number.</param>
        /// <returns>bool.</returns>
        public static bool odd(int input)
        {
            // Nonzero for any odd input, negative ones included, since -1 * 2 is -2.
            int i = input % 2 * 2;
            if (i == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Defines the previousButtonEnabled variable.
        /// </summary>
        public bool previousButtonEnabled = false;

        /// <summary>
        /// Defines the historyLabelText.
        /// </summary>
        public string historyLabelText = string.Empty;

        /// <summary>
        /// Defines the toolStripStatusLabel1Text.
        /// </summary>
        public string toolStripStatusLabel1Text = string.Empty;

        /// <summary>
        /// Defines the pinTextBoxText.
        /// </summary>
        public string pinTextBoxText = string.Empty;

        /// <summary>
        /// Defines the middlewareVersion.
        /// </summary>
        public string middlewareVersion = string.Empty;

        /// <summary>
        /// Defines the racfIDTextBoxText.
        /// </summary>
        public string racfIDTextBoxText = string.Empty;

        /// <summary>
        /// Defines the idErrorMsgText.
        /// </summary>
        public string idErrorMsgText = string.Empty;

        /// <summary>
        /// Defines the passwordErrorMsgText.
        /// </summary>
        public string passwordErrorMsgText = string.Empty;

        /// <summary>
        /// Defines the pinErrorMsgText.
        /// </summary>
        public string pinErrorMsgText = string.Empty;

        /// <summary>
        /// Defines the generatedLabelText.
        /// </summary>
        public string generatedLabelText = string.Empty;

        /// <summary>
        /// Defines the tokenDateTimeText.
        /// </summary>
        public string tokenDateTimeText = string.Empty;

        /// <summary>
        /// Defines the path.
        /// </summary>
        public string path = string.Empty;

        /// <summary>
        /// Defines the HashedSignatureText (hex value).
        /// </summary>
        public string HashedSignatureText = string.Empty;

        /// <summary>
        /// Defines the EncryptedRACFIDText (hex value).
        /// </summary>
        public string EncryptedRACFIDText = string.Empty;

        /// <summary>
        /// Defines the TimeHexValueText (hex value).
        /// </summary>
        public string TimeHexValueText = string.Empty;

        /// <summary>
        /// Defines the TimeDecValueText (dec value).
        /// </summary>
        public string TimeDecValueText = string.Empty;

        /// <summary>
        /// Defines the CAdownloaded.
        /// </summary>
        public bool CAdownloaded = false;

        /// <summary>
        /// Defines the pivTicket.
        /// </summary>
        public string pivTicket = string.Empty;

        /// <summary>
        /// Defines the hostNameText.
        /// </summary>
        public string hostNameText = string.Empty;

        /// <summary>
        /// Defines the hostPortText.
        /// </summary>
        public int hostPortText = 0;

        /// <summary>
        /// Defines the friendlyNameText.
        /// </summary>
        public string friendlyNameText = string.Empty;

        /// <summary>
        /// Defines the PasswordExpired.
        /// </summary>
        public bool PasswordExpired = false;

        /// <summary>
        /// Defines the msgboxMessage.
        /// </summary>
        public string msgboxMessage = string.Empty;

        /// <summary>
        /// Defines the sReaderText.
        /// </summary>
        public string sReaderText = string.Empty;

        /// <summary>
        /// Defines the xReaderText.
        /// </summary>
        public string xReaderText = string.Empty;

        /// <summary>
        /// Defines the xreaderNumber.
        /// </summary>
        public int xreaderNumber = 99;

        /// <summary>
        /// Defines the readerNumber where cac card is.
        /// </summary>
        public int readerNumber = 0;

        /// <summary>
        /// Defines the cardHandle.
        /// </summary>
        public uint cardHandle = 0;

        /// <summary>
        /// Defines the EnhancedTraceOn.
        /// </summary>
        public bool EnhancedTraceOn = false;

        /// <summary>
        /// Defines the string URL of the OCSP server found in the cert-Not Used-
        /// </summary>
        public string ocspUrl = string.Empty;

        /// <summary>
        /// Defines the bool result of calls to perform CRL check
        /// </summary>
        public bool goodCDP = false;

        /// <summary>
        /// Defines the bool result of calls to perform OCSP check
        /// </summary>
        public bool validAIA = false;

        /// <summary>
        /// Defines the bool result of calls to perform LDAP AIA check
        /// </summary>
        public bool ldapAIA = false;

        /// <summary>
        /// Defines the SKID.
        /// </summary>
        public string skid = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="TokenGeneration"/> class.
        /// </summary>
        /// <param name="thisbw">The backgroundworker thread.</param>
        /// <param name="eccType">The ECCtype being used.</param>
        public TokenGeneration(BackgroundWorker thisbw, string eccType)
        {
            // capture the backgroundworker message
            this.bw = thisbw;
            // The ECC type stays fixed for this instance and is handed to the hash-signing step on
            // every run. bw must report progress, because every path calls ReportProgress, which
            // throws InvalidOperationException when WorkerReportsProgress is off.
            this.ECCType = eccType;
        }

        /// <summary>
        /// GenerateToken starts here...
        /// </summary>
        /// <param name="pivCard">The PIV card interface.</param>
        public void GenerateToken(IPivCard pivCard)
        {
            // Clears the previous run's time and reports 0, so listeners see the cleared state
            // before the first slow step.
            this.historyLabelText = string.Empty;
            this.bw.ReportProgress(0);

            // get version number
            Version version = new Version();
            // The version is logged at the start of every run.
            string thisVersion = version.ProdVersion;
            this.logger.Info("EZPIV000: Version " + thisVersion);

            // check config.xml
            if (!this.CheckXMLFile())
            {
                // CheckXMLFile has already set the messages, cleared the PIN and reported 1 on
                // each failure path, so returning is enough.
                return;
            }

            // get Time servers.  returns true and populates list if one or more iTime servers retrieved
            List<string> myTimeServers = new List<string>();
            // GetTimeServersFromConfig appends names in the order Server1, Server2, Server3. When
            // Config.xml cannot be parsed, that method has already reported EZPIV108; this block
            // then replaces that text with EZPIV109 and reports 1 a second time.
            if (!this.GetTimeServersFromConfig(ref myTimeServers) || myTimeServers.Count == 0)
            {
                this.msgboxMessage = "EZPIV109: No time server has been configured.";
                this.toolStripStatusLabel1Text = this.msgboxMessage;
                this.logger.Error(this.msgboxMessage);
                this.pinTextBoxText = string.Empty;
                this.bw.ReportProgress(1);

                return;
            }

            this.DisplayProgress(string.Format("EZPIV148: Found {0} time server(s).", myTimeServers.Count));

            // The reader name is copied into a local once, so the signing step and the final
            // UnloadCard use the same reader even if sReaderText changes during the run.
            string currentReader = this.sReaderText;

            // get hashed signature
            this.toolStripStatusLabel1Text = "Generating the Hashed Signature...";
            this.bw.ReportProgress(0);
            // Filled through the ref parameter of Generate; it stays null unless that call assigns
            // it.
            byte[] HashedSignedSKID = null;

            try
            {
                string errMsg = string.Empty;

                HashSignSkidGen myHashSigning = new HashSignSkidGen();
                // Failure arrives in two ways: a false return with errMsg set, handled here, or an
                // exception, handled by the catch blocks below. The PIN, reader number, path,
                // trace flag and ECC type are passed straight through.
                if (!myHashSigning.Generate(pivCard, this.logger, ref HashedSignedSKID, ref errMsg, currentReader, this.pinTextBoxText, this.EnhancedTraceOn, this.path, this.readerNumber, this.ECCType))
                {
                    // The status line and log get errMsg alone, while msgboxMessage adds the
                    // EZPIV358 prefix and a newline.
                    this.msgboxMessage = "EZPIV358: Hashed Skid Generation error: \n" + errMsg;
                    this.toolStripStatusLabel1Text = errMsg;
                    this.logger.Error(errMsg);
                    this.pinTextBoxText = string.Empty;
                    this.bw.ReportProgress(1);
                    return;
                }
            }
            catch (PIVException x)
            {
                // Contains is case-sensitive, so only messages holding lowercase "revoked" or
                // "signature" take this branch; every other PIVException text goes to EZPIV364.
                if (x.Message.Contains("revoked") || x.Message.Contains("signature"))
                {
                    this.msgboxMessage = "EZPIV366: Hashed signature creation error: \n" + x.Message;
                    this.logger.Error("EZPIV366: Hashed signature creation error: \n" + x.Message);
                    // The text before x.Message is 44 characters long, so a total over 80 means
                    // x.Message has at least 37 characters, and Substring(0, 35) stays in range.
                    if (this.msgboxMessage.Length > 80)
                    {
                        this.toolStripStatusLabel1Text = "EZPIV366: Hashed signature creation error: " + x.Message.Substring(0, 35) + "...";
                    }
                    else
                    {
                        this.toolStripStatusLabel1Text = "EZPIV366: Hashed signature creation error: " + x.Message;
                    }

                    this.pinTextBoxText = string.Empty;
                    this.bw.ReportProgress(1);
                    return;
                }
                else
                {
                    // DisplayAndLogErrorMessage logs the message with the exception, clears the
                    // PIN, shortens the status text to at most 82 characters and reports 1.
                    this.DisplayAndLogErrorMessage("EZPIV364: Hashed signature - exception...: " + x.Message, x, true);
                    return;
                }
            }
            catch (Exception e)
            {
                // Any non-PIV exception from signing ends here, including one raised while
                // constructing HashSignSkidGen.
                this.DisplayAndLogErrorMessage("EZPIV363: Hashed signature - general exception...: " + e.Message, e, true);
                return;
            }

            // Stored in the property because the key derivation below reads hashedSignedSKID, not
            // the local.
            this.hashedSignedSKID = HashedSignedSKID;
            string HashedSignedSKIDStr = BitConverter.ToString(HashedSignedSKID).Replace("-", string.Empty);

            // Retrieve the time from the timeserver
            this.logger.Info("EZPIV311: Getting Time data.... ");

            string TimeServer = string.Empty;
            // The first configured server is remembered, so a change in list order after the time
            // call can be detected and reported.
            string timeServerOrig = myTimeServers[0];

            // The server list and the chosen server name are passed by ref. A result of 0 means no
            // time was obtained; any other value is used below as seconds added to the base date.
            ulong timeserverResult = CryptoFuns.GetTimeRounded(ref myTimeServers, ref TimeServer);
            if (timeserverResult == 0)
            {
                // No return is needed here, because all remaining work sits in the else branch.
                this.msgboxMessage = "EZPIV130: Cannot get time from the Internet time server.";
                this.toolStripStatusLabel1Text = "EZPIV130: Cannot get time from the Internet time server.";
                this.logger.Error("EZPIV130: Cannot get time from the Internet time server.");
                this.pinTextBoxText = string.Empty;
                this.bw.ReportProgress(1);
            }
            else
            {
                this.logger.Info("EZPIV312: TimeServer data retrieved...");

                // save timeserver used if different than the original...
                if (timeServerOrig != myTimeServers[0])
                {
                    // Writes the new order back to Config.xml, so the first entry of the updated
                    // list becomes Server1 for the next run.
                    this.reorderXml(myTimeServers);
                    this.toolStripStatusLabel1Text = "EZPIV201: Using Timeserver : " + myTimeServers[0] + " instead of " + timeServerOrig;
                    this.logger.Info("EZPIV201: Using Timeserver : " + myTimeServers[0] + " instead of " + timeServerOrig);
                }
                else
                {
                    this.toolStripStatusLabel1Text = "EZPIV201: Using Timeserver : " + myTimeServers[0];
                    this.logger.Info("EZPIV201: Using Timeserver : " + myTimeServers[0]);
                }

                // convert out to decimal values
                DateTime baseDate = new DateTime(1970, 1, 1, 0, 0, 0);
                // The base DateTime has Kind Unspecified, which ToLocalTime treats as UTC. A
                // result of 3600 therefore means one hour past the base in UTC, shown in the local
                // zone.
                this.tokenDateTimeText = baseDate.AddSeconds(timeserverResult).ToLocalTime().ToString();

                // Derive AES encryption key from hashed signature and the time value
                byte[] key = CryptoFuns.GenerateAESKey(timeserverResult, this.hashedSignedSKID);

                // Pad the "22222222" block twice into 16 bytes.
                byte[] cadNumber = new byte[]{ 0x32, 0x32, 0x32, 0x32, 0x32, 0x32, 0x32, 0x32 };
                // Sixteen bytes make exactly one AES block; the eight-byte constant is copied to
                // offsets 0 and 8.
                byte[] paddedcadNumber = new byte[16];
                System.Array.Copy(cadNumber, 0, paddedcadNumber, 0, cadNumber.Length);
                System.Array.Copy(cadNumber, 0, paddedcadNumber, 8, cadNumber.Length);

                // all-zero IV
                byte[] IV = new byte[16];
                // ECB mode makes no use of the IV. The XOR loop below reads 16 bytes from the
                // first half, so this call must return at least 32 bytes.
                byte[] arrEncrypted = CryptoFuns.AesEncrypt(paddedcadNumber, key, IV, System.Security.Cryptography.CipherMode.ECB);

                // only get the first half
                byte[] firstEightEncryptedRACF = new byte[arrEncrypted.Length / 2];
                // With a 32-byte result, this keeps bytes 0 to 15.
                System.Array.Copy(arrEncrypted, 0, firstEightEncryptedRACF, 0, arrEncrypted.Length / 2);

                // xor the first 8 bytes with the next 8 bytes
                byte[] workBytes = new byte[8];
                for (int pos = 0; pos < 8; pos++)
                {
                    // Folds 16 bytes to 8: byte i is XORed with byte i + 8.
                    workBytes[pos] = (byte)(firstEightEncryptedRACF[pos] ^ firstEightEncryptedRACF[pos + 8]);
                }

                // and fold the results down to the 4-byte PIV pass
                byte[] PIVPass = new byte[4];
                for (int pos = 0; pos < 4; pos++)
                {
                    // Folds 8 bytes to 4: byte i is XORed with byte i + 4, so
                    // {01,02,03,04,10,20,30,40} gives {11,22,33,44}.
                    PIVPass[pos] = (byte)(workBytes[pos] ^ workBytes[pos + 4]);
                }

                // store the results
                this.historyLabelText = this.tokenDateTimeText;
                // The four bytes become eight uppercase hex characters with the dashes removed,
                // such as "11223344"; the same text goes to generatedLabelText and pivTicket.
                string generatedPassword = BitConverter.ToString(PIVPass).Replace("-", string.Empty);
                this.generatedLabelText = generatedPassword;
                this.pivTicket = generatedPassword;
                // The PIN is cleared on success just as on every failure path.
                this.pinTextBoxText = string.Empty;

                // report the timeserver used
                if (timeServerOrig != myTimeServers[0])
                {
                    // Both the status line and the log name the fallback server whenever the list
                    // order changed during the time call.
                    this.toolStripStatusLabel1Text = "EZPIV156: PIV Pass generated at: " + this.tokenDateTimeText + " using TimeServer " + myTimeServers[0] + " instead of " + timeServerOrig;
                    this.logger.Info("EZPIV156: PIV Pass generated at: " + this.tokenDateTimeText + " using TimeServer " + myTimeServers[0] + " instead of " + timeServerOrig);
                }
                else
                {
                    this.toolStripStatusLabel1Text = "EZPIV156: PIV Pass generated at: " + this.tokenDateTimeText + " using TimeServer " + myTimeServers[0];
                    this.logger.Info("EZPIV156: PIV Pass generated at: " + this.tokenDateTimeText + " using TimeServer " + myTimeServers[0]);
                }

                // close out card...
                pivCard.UnloadCard(currentReader);
                this.bw.ReportProgress(0);

                // previousButtonEnabled is set only on this success path.
                this.previousButtonEnabled = true;
            }
        }

        /// <summary>
        /// Rearranges the xml file time servers order.
        /// </summary>
        /// <param name="timeServers">The list of time servers in order of return from SNTP server call.</param>
        protected void reorderXml(List<string> timeServers)
        {
            // This is the same file that CheckXMLFile and GetTimeServersFromConfig read; when it
            // is missing, nothing is written.
            string fileName = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\ezPIVCard\\Config.xml";
            if (System.IO.File.Exists(fileName))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(fileName);
                // Server1, Server2 and Server3 take list entries 0, 1 and 2, in the order the list
                // holds after the time call; an absent node is skipped.
                XmlNode element = doc.SelectSingleNode("/Configuration/TimeServers/Server1");
                if (element != null)
                {
                    element.Attributes.GetNamedItem("name").Value = timeServers[0];
                }
                XmlNode element2 = doc.SelectSingleNode("/Configuration/TimeServers/Server2");
                if (element2 != null)
                {
                    element2.Attributes.GetNamedItem("name").Value = timeServers[1];
                }

                XmlNode element3 = doc.SelectSingleNode("/Configuration/TimeServers/Server3");
                if (element3 != null)
                {
                    element3.Attributes.GetNamedItem("name").Value = timeServers[2];
                }

                // Save rewrites the whole file, so every other setting is written back exactly as
                // it was loaded.
                doc.Save(fileName);
            }
        }

        /// <summary>
        /// The DisplayProgress method performs manipulates the progress data element by outputing to the console window and updates labels.
        /// </summary>
        /// <param name="message">The message the display in the progressLabel and continue log.</param>
        private void DisplayProgress(string message)
        {
            // Sets the status text and reports 0; the message reaches the log only when
            // EnhancedTraceOn is set.
            this.toolStripStatusLabel1Text = message;
            this.bw.ReportProgress(0);
            if (EnhancedTraceOn)
                logger.Info(message);
        }

        /// <summary>
        /// The DisplayAndLogErrorMessage method performs logging and manipulates several data elements and updates labels.
        /// </summary>
        /// <param name="msg">The exception message.</param>
        /// <param name="ex">The exception.</param>
        /// <param name="reset">boolean value that determines if pinTextBox should be reset.</param>
        private void DisplayAndLogErrorMessage(string msg, Exception ex = null, bool reset = true)
        {
            // msgboxMessage keeps the full text, while the status line may be shortened below.
            this.msgboxMessage = msg;
            if (ex == null)
            {
                // Without an exception, only the message is logged.
                this.logger.Error(msg);
            }
            else
            {
                this.logger.Error(msg, ex);
            }

            // reset defaults to true, and every call in this class passes true, so the PIN is
            // always cleared.
            if (reset)
            {
                this.pinTextBoxText = string.Empty;
            }

            // A message longer than 80 characters becomes its first 79 plus "...", so a
            // 100-character message shows as 82 characters; one of exactly 80 is shown whole.
            if (msg.Length > 80)
            {
                this.toolStripStatusLabel1Text = msg.Substring(0, 79) + "...";
            }
            else
            {
                this.toolStripStatusLabel1Text = msg;
            }

            // Reports 1, the failure code used by every error path in this class.
            this.bw.ReportProgress(1);
        }

        /// <summary>
        /// The returnMessage method performs logging and manipulates several data elements.
        /// </summary>
        /// <param name="msg">The exception message.</param>
        protected void returnMessage(string msg)
        {
            // Same error reporting as DisplayAndLogErrorMessage, but with no exception, no
            // shortening of the status text and the PIN always cleared.
            this.msgboxMessage = msg;
            this.toolStripStatusLabel1Text = this.msgboxMessage;
            this.logger.Error(this.msgboxMessage);
            this.pinTextBoxText = string.Empty;
            this.bw.ReportProgress(1);
        }

        /// <summary>
        /// The CheckXMLFile method verifies that Config.xml contains timeserver info at /Configuration/TimeServers/server1.
        /// </summary>       
        /// <returns>true if timeserver1 was found in config.xml.</returns>
        private bool CheckXMLFile()
        {
            // Only Server1 is required here; Server2 and Server3 are optional and are read later
            // by GetTimeServersFromConfig.
            try
            {
                XmlDocument doc = new XmlDocument();

                string personalPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                string fileLoc = personalPath + @"\ezPIVCard";

                string fileName = fileLoc + @"\Config.xml";
                // A missing file and a missing Server1 node produce the same EZPIV107 text, so the
                // user gets one hint for both.
                if (!System.IO.File.Exists(fileName))
                {
                    this.msgboxMessage = "EZPIV107: Failed to read xml configuration file.  Have you saved a configuration using the Tools Configuration menu?";
                    this.toolStripStatusLabel1Text = "EZPIV107: Failed to read xml configuration file. Have you saved a configuration?";
                    this.logger.Error("EZPIV107: Failed to read xml configuration file: ");
                    this.pinTextBoxText = string.Empty;
                    this.bw.ReportProgress(1);

                    return false;
                }

                // doc.Load throws XmlException on malformed content, which the catch below
                // reports.
                doc.Load(fileName);
                XmlNode element = doc.SelectSingleNode("/Configuration/TimeServers/Server1");
                if (element != null)
                {
                    // Success returns without touching any message field or reporting progress.
                    return true;
                }

                this.msgboxMessage = "EZPIV107: Failed to read xml configuration file.  Have you saved a configuration using the Tools Configuration menu?";
                this.toolStripStatusLabel1Text = "EZPIV107: Failed to read xml configuration file. Have you saved a configuration?";
                this.logger.Error("EZPIV107: Failed to read xml configuration file: ");
                this.pinTextBoxText = string.Empty;
                this.bw.ReportProgress(1);
                return false;
            }
            catch (Exception ex)
            {
                // A load error such as malformed XML adds the exception's message to the EZPIV107
                // text.
                this.msgboxMessage = "EZPIV107: Failed to read xml configuration file: " + ex.Message;
                this.toolStripStatusLabel1Text = "EZPIV107: Failed to read xml configuration file: " + ex.Message;
                this.logger.Error("EZPIV107: Failed to read xml configuration file: " + ex.Message);
                this.pinTextBoxText = string.Empty;
                this.bw.ReportProgress(1);
                return false;
            }
        }

        /// <summary>
        /// The GetTimeServersFromConfig method verifies that Config.xml contains timeserver info at /Configuration/TimeServers/.  Reads all three timeservers if they are there..
        /// </summary>       
        /// <param name="timeServers">List of timeservers populated from within the Config.xml file.</param>
        /// <returns>true if one or more timeservers were found in config.xml.</returns>
        private bool GetTimeServersFromConfig(ref List<string> timeServers)
        {
            try
            {
                bool hasTimeServers = false;
                XmlDocument doc = new XmlDocument();

                string personalPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                string fileLoc = personalPath + @"\ezPIVCard";

                string fileName = fileLoc + @"\Config.xml";
                // A missing file returns false without setting any message or reporting progress;
                // GenerateToken then reports EZPIV109.
                if (!System.IO.File.Exists(fileName))
                {
                    this.pinTextBoxText = string.Empty;
                    return false;
                }

                doc.Load(fileName);
                // Each Server node is optional, and names are appended in node order while absent
                // nodes are skipped, so the first node present becomes index 0.
                XmlNode element = doc.SelectSingleNode("/Configuration/TimeServers/Server1");
                if (element != null)
                {
                    // A Server node without a name attribute makes GetNamedItem return null, and
                    // the resulting NullReferenceException is caught below as EZPIV108.
                    timeServers.Add(element.Attributes.GetNamedItem("name").Value);
                    hasTimeServers = true;
                }

                XmlNode element2 = doc.SelectSingleNode("/Configuration/TimeServers/Server2");
                if (element2 != null)
                {
                    timeServers.Add(element2.Attributes.GetNamedItem("name").Value);
                    hasTimeServers = true;
                }

                XmlNode element3 = doc.SelectSingleNode("/Configuration/TimeServers/Server3");
                if (element3 != null)
                {
                    timeServers.Add(element3.Attributes.GetNamedItem("name").Value);
                    hasTimeServers = true;
                }

                // True when at least one Server node exists.
                return hasTimeServers;
            }
            catch (Exception ex)
            {
                this.msgboxMessage = "EZPIV108: Failed to retrieve time server from configuration: " + ex.Message;
                this.toolStripStatusLabel1Text = "EZPIV108: Failed to retrieve time server from configuration: " + ex.Message;
                this.logger.Error("EZPIV108: Failed to retrieve time server from configuration: " + ex.Message);
                this.pinTextBoxText = string.Empty;
                this.bw.ReportProgress(1);
                return false;
            }
        }
    }
}

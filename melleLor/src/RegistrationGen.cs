/*
 * Runs the hashed-signature step of registration on a BackgroundWorker thread and reports its
 * outcome through public string and flag fields that stand in for form controls.
 * GenerateRegistration checks the reader name and asks HashSignSkidGen.Generate for the signed
 * SKID, using the PIN held in pinTextBoxText. On success it stores the SKID as hex in
 * sigTextBoxText. The start of generation reports progress 0 after setting only the status text.
 * Each path that ends the run sets the status text, message and button flags, then calls
 * ReportProgress(1). logger must be assigned before any method that logs is called, since the
 * constructor does not set it.
 */
using System;
using System.ComponentModel;

namespace melleLor
{
    class RegistrationGen
    {
        /// <summary>
        /// The fields from here to pinTextBoxText hold the text and enabled state meant for the
        /// form's controls, and this class writes them before each ReportProgress call.
        /// </summary>
        public string toolStripStatusLabel1Text = "";
        public string sigTextBoxText = "";
        public bool registerButtonEnabled = false;
        public bool copyButtonEnabled = false;
        public bool closeButtonEnabled = false;
        public bool comboReadersEnabled = false;
        public string idTextBoxText = "";
        /// <summary>
        /// Supplies the PIN given to HashSignSkidGen.Generate.
        /// </summary>
        public string pinTextBoxText = "";

        public log4net.ILog logger;
        private BackgroundWorker bw;
        /// <summary>
        /// path, ReaderName and readerNumber are set by the caller before GenerateRegistration and
        /// are passed unchanged to HashSignSkidGen.Generate. An empty or whitespace ReaderName
        /// stops the run before generation.
        /// </summary>
        public string path = "";
        public string ReaderName = "";
        public int readerNumber = 0;
        public bool EnhancedTraceOn = false;

        public string EndOfProcessResult { get; private set; }
        public string ECCType { get; private set; }

        public string msgboxMessage = "";
        /// <summary>
        /// Names the control to focus next: "close", "pin" or "copy", as set by the result paths
        /// below.
        /// </summary>
        public string focusItem = "";

        public byte[] hashedSignedSKID { get; protected set; }

        /// <summary>
        /// Keeps the worker used for every progress report. ECCType and the trace flag are passed
        /// on to the generator.
        /// </summary>
        public RegistrationGen(BackgroundWorker thisbw, string eccType, bool enhancedTraceOn)
        {
            bw = thisbw;
            ECCType = eccType;
            EnhancedTraceOn = enhancedTraceOn;
        }

        /// <summary>
        /// Records a failure for the form: the message box text, an error log entry (with the
        /// exception when one is given), the control flags and a status line, then reports progress
        /// 1. With reset true, Register is disabled and focus goes to Close. With reset false,
        /// Register stays enabled and focus goes to the PIN box.
        /// </summary>
        private void DisplayAndLogErrorMessage(string msg, Exception ex = null, bool reset = true)
        {
            msgboxMessage = msg;
            if (ex == null)
            {
                logger.Error(msg);
            }
            else
            {
                logger.Error(msg, ex);
            }
            if (reset == true)
            {
                pinTextBoxText = "";
                registerButtonEnabled = false;
                closeButtonEnabled = true;
                comboReadersEnabled = true;
                focusItem = "close";
            }
            else
            {
                pinTextBoxText = "";
                registerButtonEnabled = true;
                closeButtonEnabled = true;
                comboReadersEnabled = true;
                focusItem = "pin";
            }
            logger.Error(msg);
            // The status text is capped: a 100-character message shows its first 79 characters
            // plus "...", while one of exactly 80 characters is shown whole.
            if (msg.Length > 80)
            {
                toolStripStatusLabel1Text = msg.Substring(0, 79) + "...";
            }
            else
            {
                toolStripStatusLabel1Text = msg;
            }
            bw.ReportProgress(1);
        } //DisplayAndLogErrorMessage(string msg, Exception ex = null, bool reset = true)

        /// <summary>
        /// Parses hex two characters at a time. An odd length drops the last character, so "ABC"
        /// gives { 0xAB }. Length 1 gives an empty array, and a non-hex pair throws
        /// FormatException.
        /// </summary>
        public static byte[] StringToByteArray(string hex)
        {
            try
            {
                int orgSize = hex.Length;
                byte[] tempByte = { 0xFF, 0xFF };
                if (odd(orgSize))
                {
                    if (orgSize > 0)
                    {
                        orgSize--;//correct
                    }
                }
                tempByte = new byte[orgSize / 2];
                for (int index = 0; index < orgSize; index += 2)
                {
                    tempByte[index / 2] = Convert.ToByte(hex.Substring(index, 2), 16);
                }
                return tempByte;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Multiplying the remainder by 2 keeps its sign. So odd(5) gives 1*2 = 2 and odd(-3) gives
        /// -1*2 = -2, both non-zero and therefore true, while even inputs give 0.
        /// </summary>
        public static bool odd(int input)
        {
            int rem = input % 2;
            rem *= 2;
            if (rem == 0)
            {
                return false;
            }
            return true;
        } //public static bool odd(int input)

        /// <summary>
        /// Runs one generation for the selected reader. Each of its exits, including the early one
        /// for a missing reader, sets the form fields and ends with ReportProgress(1).
        /// </summary>
        public void GenerateRegistration(IPivCard pivCard)
        {
            Version verInfo = new Version();
            string GC_ezPIVVersion = verInfo.ProdVersion;

            logger.Info("EZPIV000: Version " + GC_ezPIVVersion + " Registration page.");

            string readerName = ReaderName;
            string esn = String.Empty;
            ezMessageBox box = new ezMessageBox(); //EZPIV-587
            box.TopMost = true; //EZPIV-587

            // Whitespace-only names count as missing. The call uses reset true, so Register is
            // disabled.
            if (String.IsNullOrWhiteSpace(readerName))
            {
                DisplayAndLogErrorMessage("EZPIV230: No Smart card reader selected!");
                return;
            }

            toolStripStatusLabel1Text = "Generating the Hashed Signature...";
            bw.ReportProgress(0);

            byte[] signedSKID = null;

            try
            {
                string error = "";
                HashSignSkidGen skidGen = new HashSignSkidGen();
                // Generate fills signedSKID and error through ref, and a false result means error
                // holds the reason.
                bool bResult = skidGen.Generate(pivCard, logger, ref signedSKID, ref error, readerName, pinTextBoxText, EnhancedTraceOn, path, readerNumber, ECCType);
                if (!bResult)
                {
                    // A false result keeps Register enabled and focuses the PIN box. The raw error
                    // text, not the prefixed message, goes to the status line.
                    msgboxMessage = "EZPIV358: Hashed Skid Generation error: \n" + error;
                    toolStripStatusLabel1Text = error;

                    closeButtonEnabled = true;
                    registerButtonEnabled = true;
                    comboReadersEnabled = true;
                    focusItem = "pin";

                    logger.Error(error);
                    pinTextBoxText = "";
                    bw.ReportProgress(1);
                    return;
                }
            }
            catch (PIVException ex)
            {
                // Messages mentioning "revoked" or "signature" get the EZPIV369 handling with
                // focus on Close. Any other PIVException goes through DisplayAndLogErrorMessage
                // with reset false.
                if (ex.Message.Contains("revoked") || ex.Message.Contains("signature"))
                {
                    msgboxMessage = "EZPIV369: Hashed signature creation error: \n" + ex.Message;
                    logger.Error("EZPIV369: Hashed signature creation error: \n" + ex.Message);
                    // The test uses the full message, whose prefix with its newline is 44
                    // characters. So here ex.Message has at least 37 characters, and taking the
                    // first 35 stays inside it.
                    if (msgboxMessage.Length > 80)
                    {
                        toolStripStatusLabel1Text = "EZPIV369: Hashed signature creation error: " + ex.Message.Substring(0, 35) + "...";
                    }
                    else
                    {
                        toolStripStatusLabel1Text = "EZPIV369: Hashed signature creation error: " + ex.Message;
                    }
                    pinTextBoxText = "";
                    registerButtonEnabled = true;
                    closeButtonEnabled = true;
                    comboReadersEnabled = true;
                    focusItem = "close";
                    bw.ReportProgress(1);
                    return;
                }
                else
                {
                    DisplayAndLogErrorMessage("EZPIV368: Hashed signature - exception...: " + ex.Message, ex, false);
                }
                return;
            }
            catch (Exception ex)
            {
                // Any other exception also keeps Register enabled, with focus on the PIN box.
                DisplayAndLogErrorMessage("EZPIV367: Hashed signature - general exception...: " + ex.Message, ex, false);
                return;
            }

            try
            {
                System.Security.Cryptography.SHA256CryptoServiceProvider sha = new System.Security.Cryptography.SHA256CryptoServiceProvider();
                // Bytes become upper-case hex with the dashes removed, so { 0xAB, 0x0C } turns
                // into "AB0C". A null signedSKID makes BitConverter throw, which lands in the
                // catch below.
                sigTextBoxText = BitConverter.ToString(signedSKID).Replace("-", String.Empty);

                pinTextBoxText = "";
                toolStripStatusLabel1Text = "EZPIV158: Hashed Signature successfully generated.";
                msgboxMessage = "EZPIV158: Hashed Signature successfully generated.";
                pinTextBoxText = "";
                registerButtonEnabled = true;
                copyButtonEnabled = true;
                closeButtonEnabled = true;
                comboReadersEnabled = true;
                // Only success enables Copy and gives it focus.
                focusItem = "copy";
                bw.ReportProgress(1);
                logger.Info("EZPIV158: Hashed signature successfully generated.");
            }
            catch (Exception ex)
            {
                // This applies the same 79-character cap used in DisplayAndLogErrorMessage, here
                // to the exception message after the prefix. The message box gets the same
                // shortened text.
                if (ex.Message.Length > 80)
                {
                    toolStripStatusLabel1Text = "EZPIV365: Error in Registration. Failed to show SKID, msg: " + ex.Message.Substring(0, 79) + "...";
                }
                else
                {
                    toolStripStatusLabel1Text = "EZPIV365: Error in Registration. Failed to show SKID, msg:" + ex.Message;
                }
                msgboxMessage = toolStripStatusLabel1Text;
                registerButtonEnabled = true;
                closeButtonEnabled = true;
                comboReadersEnabled = true;
                logger.Error("EZPIV365: Error in Registration. Failed to show SKID, msg: " + ex.Message);
                bw.ReportProgress(1);
            }
        } //GenerateRegistration(IPivCard pivCard)
    } //class RegistrationGen
} //namespace melleLor

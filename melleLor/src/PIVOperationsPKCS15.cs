/*
 * Reads PIV card data by running the external pkcs15-tool.exe and parsing its text output, while
 * listing readers and connecting to them go through native pivConnect calls. LoadCard is the entry
 * point. For a virtual card it lists certificate ids and loads the first certificate that passes.
 * For a physical card it verifies the PIN, reads the CHUID (FASCN and GUID) and then the
 * certificate, and for ECDSA certificates with ECCSet "FP" it also checks the fingerprint object's
 * FASCN against the CHUID's. Results are shared through base-class properties such as X509Cert,
 * Fingerprint, ChuidFascn, GUID, IsValidated and IsValidGuid. Every tool call goes through
 * CallPKcs15 or ListPKcs15Certs; GetPkcs15DataString retries a call once, and GetPkcs15Data turns
 * the hex dump into bytes.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.IO;
using log4net;

namespace melleLor
{
    /// <summary>
    /// Smartcard library that allows the reading of PIV card data through pkcs15-tool.
    /// </summary>
    public class PIVOperationsPKCS15 : PIVOperationsBase
    {
        /// <summary>
        /// Holds the latest status or error text from the validation steps. Each step overwrites
        /// it, on success as well as on failure.
        /// </summary>
        public string ErrorMessageToDisplay { get; private set; }

        /// <summary>
        /// Set true after a fingerprint object is read. It is set false only when the failure
        /// message contains "not found", so other failures leave the earlier value.
        /// </summary>
        public bool fingerPrintsFound { get; private set; }
 
        public bool ValidGuid { get; private set; }
        
        /// <summary>
        /// Assigned only in LoadCard, so the methods that log through it need LoadCard to run
        /// first, or they dereference null.
        /// </summary>
        protected ILog Logger { get; private set; }
        /// <summary>
        /// Also set in LoadCard; when true, subjects, issuers, GUID and FASCN values are written to
        /// the log as well.
        /// </summary>
        public bool LogObjects { get; private set; }

        public int selected = 1;
        public int throwException = 0;
        public int errorCode = 2;
 
        /// <summary>
        /// Two lowercase hex digits per byte, with no separators; for example {0x0A, 0xFF} gives
        /// "0aff". Callers upper-case the result when they need to.
        /// </summary>
        public static string byteArrayToString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }
        
        /// <summary>
        /// Tests the plugged in readers for the one with the card.
        /// </summary>
        /// <returns></returns>
        public override IReaderInfo GetReaderInfo()
        {
            //Find the first reader with a card inserted.
            uint returnValue = 0;

            string error = null;
            List<string> readers = new List<string>();
            // ListReaders fills the list only when the native call returns 0. It returns 99 when
            // that call threw.
            returnValue = ListReaders(ref readers, ref error);
            if (returnValue != 0)
            {
                // Code 2 becomes a connection failure. Any other nonzero code, such as 99, is
                // reported together with its number.
                if (returnValue == 2)
                {
                    throw new PIVConnectionFailureException();
                }
                else
                {
                    throw new PIVCardReaderException("EZPIV334: Card Reader error: code = " + returnValue);
                }
            }

            // Position of the reader in the list, passed to ReaderInfo together with the whole
            // list.
            int rdr = 0;
            foreach (string readerName in readers)
            {
                try
                {
                    // VerifyCard either returns true or throws through CheckForSuccess, so a
                    // reader that fails to connect is skipped by the empty catch and the loop
                    // moves to the next one.
                    if (VerifyCard(readerName, "leave"))
                    {
                        ReaderInfo rdrInfo = new ReaderInfo(readers.AsReadOnly(), readerName, rdr);
                        return rdrInfo;
                    }
                }
                catch
                {
                }//don't care if VerifyCard throws an error, just keep going
                rdr ++;
            }
            // Reached only when no listed reader could be connected to, including when the list is
            // empty.
            throw new PIVNoCardInReaderException();
        }

        /// <summary>
        /// Isolates the Scard (Smartcard) routines.
        /// </summary>
        /// <param name="readerName"></param>
        /// <param name="disposition"> "leave" or "eject" </param>
        /// <returns></returns>
        public override bool VerifyCard(string readerName, string disposition)
        {
            // Checked before Connect, which reads the name's length.
            if (readerName == null) throw new ArgumentNullException("readerName");

            uint returnValue = 0;
            string error = null;

            uint CardHandle;
            string message = "Attempting to Connect to reader named \"" + readerName + "\".";
            // Connect wraps the name in the buffer format pivConnect expects and returns its
            // status code together with a handle.
            returnValue = Connect(out CardHandle, readerName, ref error);

            // CheckForSuccess returns true only for code 0 and throws for every other code.
            if (CheckForSuccess(returnValue, error, message))
            {
                // The connection only proves the card is reachable; it is released at once so the
                // later pkcs15-tool runs can open the reader.
                ReleaseCard(CardHandle);
                return true;
            }
            else
            {
                return false;
            }
        }

        public override void LoadCard(string readerName, ILog logger, string pin, bool logObjects)
        {
            // Stored first, because every later step may log through these properties.
            Logger = logger;
            LogObjects = logObjects;

            if (readerName == null) throw new ArgumentNullException("readerName");

            if (logObjects)
            {
                // The IsVirtualCard value present on entry chooses the path below.
                if (IsVirtualCard)
                {
                    Logger.Info("EZPIV251: Virtual card\r\n");
                }
                else
                {
                    Logger.Info("EZPIV252: Physical card\r\n");
                }
            }

            if (IsVirtualCard)
            {
                    UnloadCard(readerName); //make sure to UNLOAD pkcs11,
                    IsValidGuid = false;
                    // The PIN is verified only when it is non-empty; a null or empty PIN skips the
                    // tool call.
                    if (pin != null && pin.Length > 0)
                    {
                        if (!VerifyPin(pin, readerName))
                        {
                            throw new PIVException("Invalid PIN ") { ExceptionNumber = (int)PIVErrorNumber.InvalidPIVcardPIN };
                        }
                    }
  
                    IsVirtualCard = true;

                    // Filled by Getx509Ids, mapping each certificate id to the last "X.509" label
                    // line that came before it in the tool output.
                    Dictionary<int, string> htX509 = new Dictionary<int, string>();
                    
                   // Fails when the tool output held no parsable id, including when the tool is
                   // missing and its output is empty.
                   if (!Getx509Ids(htX509, readerName, pin)) 
                   {
                       Logger.Error("EZPIV375: Getx509Ids failed.");
                       throw new PIVException("EZPIV375: Getx509Ids failed.") { ExceptionNumber = (int)PIVErrorNumber.Extractx509ByIdFailure };
                   }
                   else
                   {
                   foreach (KeyValuePair<int, string> pairs in htX509)
                   {
                       int idNum = pairs.Key;
                       string name = pairs.Value;
                  
                       // Ids are tried in the dictionary's enumeration order. The first id that
                       // GetCertsById accepts marks the card validated and ends LoadCard.
                       if (GetCertsById(idNum, readerName, pin))
                       {
                           IsValidated = true;
                           return; 
                       }
                   }
                   // No certificate passed, so the card stays unvalidated but no exception is
                   // thrown.
                   IsValidated = false;
                   }        
                    
            }
            else
            {
                IsVirtualCard = false;
                UnloadCard(readerName); //make sure to UNLOAD pkcs11,
                
                // ValidateCard verifies the PIN and reads the CHUID. It throws on an invalid PIN
                // or a CHUID failure.
                if (!ValidateCard(readerName, pin))
                {
                    throw new PIVException("Invalid card.  Non PIV card was inserted. ") { ExceptionNumber = (int)PIVErrorNumber.InvalidPIVcardPIN };
                }

                // Getx509PivAuth throws on most failures itself, so this check mainly covers a
                // false return.
                if (!Getx509PivAuth(readerName, pin))
                {
                    throw new PIVException("Pkcs15 routine Error reading x.509 certificate on card.") { ExceptionNumber = (int)PIVErrorNumber.ExtractX509CertError };
                }
            }
        }

        
        /// <summary>
        /// Runs "pkcs15-tool -c" and collects the certificate ids. It returns false when an id is
        /// not numeric or when none is found.
        /// </summary>
        protected bool Getx509Ids(Dictionary <int,string> ht, string readerName, string pin)
        {
            //Parses the output of pkcs15-tool --list-certificates for the certificate ids.
            Logger.Info("Getx509Ids");
      
            string error = null;

            int readerNum = GetReaderIndex(readerName);
            string p15_output = ListPKcs15Certs("-c", readerNum, ref error);
            List<string> tmpList = new List<string>();

            int countMax = 0;
            int tmpID;
            int startIndex = 0;
            String targetString = "";
            String[] stringSeparators = new string[] { "\r\n" };
            // The output was built line by line with AppendLine, so splitting on CRLF gives back
            // the tool's lines.
            string[] words = p15_output.Split(stringSeparators, StringSplitOptions.None);
            int wordindex = 0;
            while (wordindex < words.Length)
            {
                try
                {
                    // Remembers the latest label line, so each id that follows is paired with it.
                    if (words[wordindex].Contains("X.509"))
                    {
                        targetString = words[wordindex];
                    }
                    if (words[wordindex].Contains("\tID"))
                    {// the \t is imperative to get right ID, the ID at plaintext is preceeded by a tab character.
                        // Takes the text after the first colon. For a line "\tID : 45", " 45" is
                        // taken, and int.Parse accepts the surrounding spaces and gives 45.
                        startIndex = (words[wordindex].IndexOf(':') + 1);
                        tmpList.Add(words[wordindex].Substring(startIndex));
                        // tmpList[countMax] is the entry just added, because countMax counts the
                        // ids added so far.
                        tmpID = int.Parse(tmpList[countMax]);
                        Console.WriteLine("Cert id is: " + tmpID);
                        // Dictionary.Add throws ArgumentException when an id repeats, and that
                        // exception is not caught here.
                        ht.Add(tmpID, targetString );// key/val pair
                        countMax++;
                    }
                }
                catch (FormatException e)
                {
                    Console.WriteLine("format exception " + e.Message);
                    return false;
                }
                wordindex++;
            }

            // Success means at least one id was collected.
            if (ht.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        
        // - pkcs15-tool.exe <PkOid> --reader <rdr>
        public string ListPKcs15Certs(string PkOid, int rdr, ref string error, string password = null)
        {
            Logger.Info("ListPKcs15Certs");
      
            // The 60000 ms limit applies to each of the three waits below, so one call can block
            // for up to three minutes.
            int TIMEOUT = 60000;
            bool hadError = false;
            string rv;
            string extPath = AppDomain.CurrentDomain.BaseDirectory + "pkcs15-tool.exe";
            // A missing tool does not throw. The method returns an empty string and leaves the
            // message in error.
            if (!File.Exists(extPath))
            {
                Logger.Error("EZPIV213: pkcs15-tool.exe is missing!");
                error = "EZPIV213: pkcs15-tool.exe is missing!";
                return rv = "";
            }

            using (Process p = new Process())
            {
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                p.StartInfo.FileName = "pkcs15-tool.exe";
                // For PkOid "-c" and reader 1 this gives " -c  --reader 1".
                p.StartInfo.Arguments = " " + PkOid + "  --reader " + rdr;

                StringBuilder output = new StringBuilder();
                StringBuilder err = new StringBuilder();

                using (AutoResetEvent outputWaitHandle = new AutoResetEvent(false))
                using (AutoResetEvent errorWaitHandle = new AutoResetEvent(false))
                {
                    // A null Data marks the end of the stream. The handle is signalled then, so
                    // the wait below knows all lines have arrived.
                    p.OutputDataReceived += (sender, e) =>
                    {
                        if (e.Data == null)
                        {
                            outputWaitHandle.Set();
                        }
                        else
                        {
                            output.AppendLine(e.Data);
                        }
                    };
                    p.ErrorDataReceived += (sender, e) =>
                    {
                        if (e.Data == null)
                        {
                            errorWaitHandle.Set();
                        }
                        else
                        {
                            err.AppendLine(e.Data);
                            hadError = true;
                        }
                    };

                    // Both asynchronous reads start right after Start, so neither pipe can fill up
                    // and stall the tool.
                    p.Start();
                    p.BeginOutputReadLine();
                    p.BeginErrorReadLine();

                    // Exiting alone is not enough, because redirected lines can still be pending.
                    // The two handles confirm that both streams were fully drained.
                    if (p.WaitForExit(TIMEOUT) &&
                        outputWaitHandle.WaitOne(TIMEOUT) &&
                        errorWaitHandle.WaitOne(TIMEOUT))
                    {
                        // Any stderr text counts as an error. It is appended after an existing
                        // message instead of replacing it.
                        if (hadError)
                        {
                            if (string.IsNullOrWhiteSpace(error))
                            {
                                error = err.ToString();
                            }
                            else
                            {
                                error = error + Environment.NewLine + err.ToString();
                            }
                        }
                        rv = output.ToString();
                    }
                    else
                    {
                        // Timed out.
                        if (!p.HasExited) p.Kill();
                        p.WaitForExit();
                        throw new TimeoutException(string.Format("Error: Request to retrieve Oid = {0} timed out.", PkOid));
                    }
                }
            }
            return rv;
        }


        //Input a certificate Id, and retrieve the specified x.509 certificate.
        protected bool GetCertsById(int idNum, string readerName, string pin )
        {
            // Fetches one certificate by id through a file, rejects it if expired, and stores its
            // raw bytes and thumbprint.
            Logger.Info("GetCertsById");

            string error = null;

            int readerNum = GetReaderIndex( readerName );

            // For id 45 this builds "-r 45". CallPKcs15 sees "-r " and passes it without adding
            // "-R".
            string rdrStr = "-r " + idNum;

            // GetVSCData throws when the tool wrote to stderr. It returns the path of the file
            // that holds the tool output.
            string keyFileName = GetVSCData(rdrStr, readerNum, ref error);
            if ( File.Exists(keyFileName) ) 
            {
            X509Certificate x509cert = new X509Certificate();
            // The tool output saved to the file is what gets imported as the certificate.
            x509cert.Import(keyFileName);
            X509Cert = x509cert.GetRawCertData();
            X509Certificate2 x509cert2 = new X509Certificate2(x509cert);
            if (X509Cert == null)
            {
                return false;
            }
          
            // checkExpired returns true for an expired certificate, so this rejects the id and
            // LoadCard tries the next one.
            if( checkExpired(x509cert,x509cert2 ) )
            {
                return false;
            }

            // The thumbprint is a hex string, so the fingerprint becomes its bytes.
            Fingerprint = BerTlv.StringToByteArray(x509cert2.Thumbprint);

            if (LogObjects)
            {
                Logger.Info(string.Format("EZPIV151: VSC x.509 subject: {0}", x509cert.Subject));
            }
            }
            return true;
        }

       
        //Just to check that card certificate is not expired.
        protected bool checkExpired(X509Certificate x509cert, X509Certificate2 x509cert2 )
        {

            // The expiration string is used only in the log lines.
            String NotBeforeAs = x509cert.GetExpirationDateString();
            // NotAfter goes through its long date text and back, which drops the time of day. The
            // comparison below therefore uses midnight of the NotAfter date, read in the current
            // culture.
            String NotAfterAs = x509cert2.NotAfter.ToLongDateString();
            DateTime expireDates = Convert.ToDateTime(NotAfterAs);

            Logger.Info("EZPIV110: Card x509cert Subject " + x509cert.Subject);
            if (LogObjects)
            {
                Logger.Info("EZPIV En0025: x509cert Issuer " + x509cert.Issuer);
                Logger.Info("EZPIV En0026: x509cert Subject " + x509cert.Subject);
                Logger.Info("EZPIV En0027: x509cert Handle " + x509cert.Handle.ToString());
                Logger.Info("EZPIV En0028: x509cert expire date " + NotBeforeAs);

            }

            // True means expired. For NotAfter on a given day, the certificate counts as expired
            // from the start of that day.
            if (expireDates < DateTime.Now)
            {
                Logger.Error("EZPIV118: Certificate was expired at: " + NotBeforeAs);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the tool with the given argument and writes its text output to a fixed file under
        /// the Personal folder. It returns the file path.
        /// </summary>
        private string GetVSCData(string oid, int readerIndex, ref string pkcs15ErrorInfo, string pin = null)
        {
            Logger.Info("GetPkcs15Data");
      
            string oldError = pkcs15ErrorInfo;
            List<byte> rv = new List<byte>();

            string retval = GetPkcs15DataString(oid, readerIndex, ref pkcs15ErrorInfo, pin);

            // An unchanged error string means the tool wrote nothing to stderr.
            if (pkcs15ErrorInfo == oldError)
            {
                //store the certificate output in a file
                string appDataFolderPath = Environment.GetFolderPath
                        (Environment.SpecialFolder.Personal) + "\\ezPIVCard";
                string fileName = appDataFolderPath + "\\VSCCertFile";
                File.WriteAllText(fileName, retval);
                
                if (File.Exists(fileName))
                {
                    return fileName;
                }
            }
            else
            {
                Logger.Error("GetPkcs15Data: error: " + pkcs15ErrorInfo);
                throw new ApplicationException(string.Format("Error retrieving {0}: {1}", oid, pkcs15ErrorInfo));
            }
            // Reached only if the file is not found right after writing it.
            return "";  
        }


        /// <summary>
        /// Reads the certificate object, stores it in X509Cert, and for ECDSA-signed certificates
        /// with ECCSet "FP" checks the fingerprint's FASCN against the CHUID's.
        /// </summary>
        protected bool Getx509PivAuth(string readerName, string pin)
        {
            string error = null;

            int selec = GetReaderIndex(readerName);

            // The object at this OID is read without a PIN, and the reader index comes from
            // GetReaderIndex.
            byte[] tmpArr = GetPkcs15Data("2.16.840.1.101.3.7.2.1.1", selec, ref error, null);

            //Decompress the data.
            byte[] x509Cert = DecompressCertData("Pkcs15 Fallback x509 certificate", ref error, tmpArr);
            
            //Error is returned as null
            if (String.IsNullOrWhiteSpace(error))
            {
                X509Cert = x509Cert;
                ErrorMessageToDisplay = "Success at getting pkcs15 x509 certificate data : ";

                Logger.Info(ErrorMessageToDisplay);
                Console.WriteLine("Success at getting pkcs15 x509 certificate data ");

                // Check constraint 
                if (X509Cert != null)
                {
                 
                    X509Certificate2 x509cert2 = new X509Certificate2(X509Cert);
                    // Only ECDSA-signed certificates enter the fingerprint branch. Others return
                    // true here, keeping the IsValidated value set by ValidateCard.
                    if (x509cert2.SignatureAlgorithm.FriendlyName.Contains("ECDSA"))
                    {
                        if (ECCSet == "FP")
                        {
                            Console.WriteLine("about to enter getfingerprint");
                            // GetFingerprint returns false on any failure, including a fingerprint
                            // shorter than 92 bytes.
                            if (!GetFingerprint(readerName, pin))
                            {
                                throw new PIVException("Error reading FP data on card.  Please try it again.") { ExceptionNumber = (int)PIVErrorNumber.ExtractFingerPrintError };
                            }
                            
                            //begin check for mismatch in chuid, fp
                            if (Fingerprint != null & Fingerprint.Length > 88)
                            {
                                string hex = byteArrayToString(Fingerprint);
                                hex = hex.ToUpper();
                                Console.WriteLine("pkcs15 Fingerprint = " + hex);

                                    FingerprintFascn = new byte[25];
                                    // GetFingerprint removed 4 leading bytes, so offset 63 here is
                                    // offset 67 of the raw object. This is the same 25-byte FASCN
                                    // it already extracted.
                                    Array.Copy(Fingerprint, 63, FingerprintFascn, 0, 25);

                                    // The FASCN from the fingerprint object must equal the FASCN
                                    // from the CHUID read by GetChuid.
                                    if (FingerprintFascn.SequenceEqual(ChuidFascn))
                                    {
                                        IsValidated = true;
                                        string retHex = byteArrayToString(ChuidFascn);
                                        retHex = retHex.ToUpper();

                                        ErrorMessageToDisplay = "EZPIV314: Chuid and FP FASCN match. value: = " + retHex;
                                        Logger.Info(ErrorMessageToDisplay);
                                        Console.WriteLine(ErrorMessageToDisplay);

                                    }
                                    else
                                    {
                                        IsValidated = false;
                                        string retChuid = byteArrayToString(ChuidFascn);
                                        retChuid = retChuid.ToUpper();


                                        ErrorMessageToDisplay = "EZPIV316: Chuid and FP FASCN do not match.";
                                        Logger.Info(ErrorMessageToDisplay);
                                        Console.WriteLine(ErrorMessageToDisplay);
                                        // The full values are logged only when LogObjects is on.
                                        if (LogObjects)
                                        {
                                            ErrorMessageToDisplay = "EZPIV En0122: Chuid and FP FASCN do not match. " +
                                                                    "Chuid value: = " + retChuid;
                                            Logger.Info(ErrorMessageToDisplay);

                                            string fpCast = byteArrayToString(FingerprintFascn);
                                            fpCast = fpCast.ToUpper();
                                            Console.WriteLine(ErrorMessageToDisplay);
                                            ErrorMessageToDisplay = "EZPIV En0123: FP FASCN value: = " + fpCast;
                                            Logger.Info(ErrorMessageToDisplay);
                                        }
                                        Console.WriteLine(ErrorMessageToDisplay);
                                        // A mismatch has already set IsValidated false before this
                                        // throw.
                                        throw new PIVException("FASC-N mismatch on card.") { ExceptionNumber = (int)PIVErrorNumber.CompareFascnError };
                                    }

                               
                            }
                            else
                            {
                                ErrorMessageToDisplay = "FP missing or truncated on card: ";
                                Logger.Info(ErrorMessageToDisplay);
                                Console.WriteLine(ErrorMessageToDisplay);
                                throw new PIVException("FP missing or truncated on card. ") { ExceptionNumber = (int)PIVErrorNumber.FingerprintTooShort };
                            }
                        }
                        else
                        {
                            // With ECCSet other than "FP", an ECDSA certificate is accepted
                            // without a fingerprint check.
                            Console.WriteLine("pkcs15: Old style card, Guid is empty.");
                            IsValidated = true;

                        }
                    }
                 
                }
                else
                {
                    // Reached when the TLV had no certificate value, even though no error text was
                    // set.
                    throw new PIVException("Error reading x509 cert on card.") { ExceptionNumber = (int)PIVErrorNumber.ExtractX509CertError };
                }
                return true;
            }
            else
            {
                ErrorMessageToDisplay = "Error getting pkcs15 x509 certificate data : " + error;
                
                Logger.Info(ErrorMessageToDisplay);
                Console.WriteLine("Error getting pkcs15 x509 certificate data {0}", error);
                throw new PIVException("Failed getting X509 Cert:" + error) { ExceptionNumber = (int)PIVErrorNumber.ExtractX509CertError };
            }
        }

        /// <summary>
        /// Maps status codes from the native connect call: only 0 returns true, and every other
        /// code throws with the code as ExceptionNumber. message is used only by the default case.
        /// </summary>
        protected bool CheckForSuccess(uint pivret, string error, string message)
        {
            switch (pivret)
            {
                case 0:
                    {
                        return true;
                    }
                case 2:
                    {
                        throw new PIVConnectionFailureException() { ExceptionNumber = (int) pivret };
                    }
                case 22:
                    {
                        throw new PIVException("Reader Error: " + error) { ExceptionNumber = (int)pivret };
                    }
                case 3:
                    {
                        throw new PIVException("Connection Locked: " + error) { ExceptionNumber = (int)pivret };
                    }
                case 1:
                    {
                        throw new PIVException("Connection Description Malformed: " + error) { ExceptionNumber = (int)pivret };
                    }
                default:
                    {
                        throw new PIVException(message + ": " + error) { ExceptionNumber = (int)pivret };
                    }
            }
        }

        protected bool VerifyPin(string pin, string readerName)
        {
            // - - - pkcs15-tool.exe --verify-pin --pin
            int selec = GetReaderIndex(readerName);
  
            string pin_OutPut = "";

            string pkcs15VerCmd = "--verify-pin ";
            string error = pin_OutPut;
            // With pin "1234" on reader 0 this builds " --verify-pin   --pin "1234"  --reader 0".
            string outPut = CallPKcs15(pkcs15VerCmd, selec, ref error, pin);

            // The PIN counts as good only when the tool wrote nothing to stderr. A missing tool
            // also sets error, so it gives false.
            if (error == pin_OutPut)
            {
                Logger.Info("EZPIV319: Good Pin.");
                return true;
            }
            else
            {
                return false;
            }
        
        }

        /// <summary>
        /// Verifies the PIN, reads the CHUID, and fills Fingerprint, using the GUID when the card
        /// has one.
        /// </summary>
        protected bool ValidateCard(string readerName, string pin)
        {
            // Cleared first, so a value left over from an earlier card cannot make it through.
            // GetChuid sets it again.
            IsValidGuid = false;

            if (pin != null && pin.Length > 0)
            {
                if (!VerifyPin(pin, readerName))
                {
                    throw new PIVException("Invalid PIN ") { ExceptionNumber = (int)PIVErrorNumber.InvalidPIVcardPIN };
                }
            }

            //Verify the CHUID on the card
            if (!GetChuid(readerName))
            {
                throw new PIVException("Error reading CHUID on card.") { ExceptionNumber = (int)PIVErrorNumber.ExtractChuidError };
            }

            try
            {
                //Added for cached Auth
                byte[] temp = new byte[] { 0x00, 0x10, 0x20, 0x30, 0x40, 0x50, 0x60, 0x70, 0x80, 0x80, 0xA0,
                    0xB0, 0xC0, 0xD0, 0xE0, 0xF0, 0x00, 0x10, 0x20, 0x30, 0x40, 0x50, 0x60, 0x70, 0x80, 0x80, 0xA0, 0xB0, 0xC0, 0xD0, 0xE0, 0xF0 };
                Fingerprint = temp;

                if (!IsValidGuid)
                {
                    Console.WriteLine("pkcs15: Old style card, Guid is empty.");
                    IsValidated = true;
                }
                else
                {
                    // The GUID overwrites the first 16 bytes and the pattern stays in the rest. A
                    // GUID shorter than 16 bytes makes Array.Copy throw, which the general catch
                    // turns into false.
                    Array.Copy(GUID, 0, Fingerprint, 0, 16);
                    IsValidated = true;
                        
                    string hex =  byteArrayToString(GUID);
                    hex = hex.ToUpper();

                    if ( LogObjects)
                    {
                        ErrorMessageToDisplay = "EZPIV En0124: GUID value: = " + hex;

                        Logger.Info(ErrorMessageToDisplay);
                    }

                    Console.WriteLine(ErrorMessageToDisplay);
                    
                }
                // IsValidated is set true in both branches, so this returns true whenever no
                // exception occurs.
                return IsValidated;
            }
            catch (PIVException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                ErrorMessageToDisplay = "EZPIV315: Error in setting uniqueId. Exception value: = " + ex.Message;
               
                Logger.Info(ErrorMessageToDisplay );
                Console.WriteLine(ErrorMessageToDisplay);
                return false;
            }     
        }
       
      /// <summary>
      /// Same certificate read as Getx509PivAuth, but it only stores the bytes, with no algorithm
      /// or fingerprint checks.
      /// </summary>
      protected  void SetX509Cert(string readerName, string pin)
        {
            string error = null;

            //function retrieving x509 cert from card
            int slot = GetReaderIndex(readerName);

            byte[] tmpArr = GetPkcs15Data("2.16.840.1.101.3.7.2.1.1", slot, ref error, null);

            //Decompress the data
            byte[] x509Cert = DecompressCertData("Fallback x509 certificate", ref error, tmpArr);
            if (String.IsNullOrWhiteSpace(error))
            {
                X509Cert = x509Cert;
       
            }
            else
            {
                throw new PIVException("Failed getting X509 Cert:" + error) { ExceptionNumber = (int)PIVErrorNumber.ExtractX509CertError };
            }
           
        }

        /// <summary>
        /// Decompresses the cert data.
        /// </summary>
        /// <param name="oidLabel">Label to show when there are errors.</param>
        /// <param name="error">this may be modified, passed by reference.</param>
        /// <param name="data">TLV data read from the card.</param>       
        /// <returns>Certificate value taken from the TLV 0x70 of the card data.</returns>
        public byte[] DecompressCertData(string oidLabel, ref string error, byte[] data)
        {
            byte[] certData = null;
            // The card data may or may not wrap its content in a 0x53 TLV.
            List<BerTlv> dataList = BerTlv.parseTlv(data);
            //CertificateInfo 53
            BerTlv cert = dataList.Where(e => e.Tag == 0x53).FirstOrDefault();
            // When tag 0x53 is present, its value is parsed again, so the 0x70 search below looks
            // inside it.
            if (cert != null)
            {
                dataList = BerTlv.parseTlv(cert.Value);
            }
            //CertificateValue 70
            BerTlv certTlv = dataList.Where(e => e.Tag == 0x70).FirstOrDefault();

            if (certTlv != null)
            {
                // Decompress returning null means the value was not compressed, so the raw bytes
                // are used instead.
                certData = Decompress(certTlv.Value);
                //if we couldn't decompress it, just return the base value
                if (certData == null)
                    certData = certTlv.Value;
            }
            else
            {
                // The error is appended, not replaced. The caller then sees non-empty error text
                // and null data.
                error = error + string.Format("{0} Unable to find a valid Certificate indicator (TLV 0x70) in the card data returned for {1} .", Environment.NewLine, oidLabel);
            }

            return certData;
        }

 
        /// <summary>
        /// Returns the value of the first 0x34 TLV found at the top level of the given buffer, or
        /// null when there is none.
        /// </summary>
        public byte[] FindGUID(byte[] tlvInput)
        {
            byte[] rv = null;

            List<BerTlv> dataList = BerTlv.parseTlv(tlvInput);
            //Pull out the GUID TLV value
            BerTlv GUIDTlv = dataList.Where(e => e.Tag == 0x34).FirstOrDefault();

            if (GUIDTlv != null)
            {
                rv = GUIDTlv.Value;

                return rv;
            }
            else
            {
                rv = null;

                return rv;
            }
        }

        /// <summary>
        /// Reads the CHUID object, stores its FASCN, and sets GUID and IsValidGuid. Every
        /// exception, including the too-short one, is rewrapped as CatchAll.
        /// </summary>
        protected  bool GetChuid(string readerName)
        {
            string error = null;
            ChUID tmpChuid = new ChUID();
            #region - Catch -
            try
            {
                int selec = GetReaderIndex(readerName);

                // Read without a PIN.
                byte[] chuidBufTlv = GetPkcs15Data("2.16.840.1.101.3.7.2.48.0", selec, ref error, null);
               
                if(chuidBufTlv == null)
                {
                    return false;
                }
                // Make sure that we have at least a T and an L.
                if (chuidBufTlv.Length < 2)
                {
                    throw new PIVException("CHUID is too short.") { ExceptionNumber = (int)PIVErrorNumber.ChuidTooShort };
                }

                List<BerTlv> berList = BerTlv.parseTlv(chuidBufTlv);


                // The first TLV's value is treated as the CHUID content.
                byte[] chuidBuf = berList[0].Value;

                // chuidBuf[1] gives the FASCN length and the FASCN starts at offset 2. For a
                // length of 25, bytes 2 through 26 are copied.
                Array.Copy(chuidBuf, 2, tmpChuid.Fascn, 0, Convert.ToInt16(chuidBuf[1]));
                ChuidFascn = tmpChuid.Fascn;
                
                // The GUID is looked up in the CHUID content parsed above.
                GUID = FindGUID(chuidBuf);
                if (GUID != null)
                {
                    byte[] emptyBuf = new byte[16];
                    if (tmpChuid.Fascn != null)
                    {
                        ChuidFascn = tmpChuid.Fascn;
                    }
                    // A GUID equal to 16 zero bytes selects FASCN format and leaves IsValidGuid
                    // false.
                    if (!GUID.SequenceEqual(emptyBuf))
                    {
                        IsValidGuid = true;

                        Logger.Info("Using GUID format.");
                    }
                    else
                    {
                        IsValidGuid = false;
                        Logger.Info("Using FASCN format.");
                    }
                }
                return true;
            }
            #endregion
            catch (Exception ex)
            {
                throw new PIVException("Chuid routine exception."+ ex.Message) { ExceptionNumber = (int)PIVErrorNumber.CatchAll };
            }
        }


        /// <summary>
        /// Reads the fingerprint object with the PIN, extracts its FASCN, and reshapes Fingerprint.
        /// It returns false instead of throwing.
        /// </summary>
        protected bool GetFingerprint(string readerName, string pin)
        {
            try
            {
                //pkcs15-tool.exe: --dump-object 2.16.840.1.101.3.7.2.96.16
                int selec = GetReaderIndex(readerName);
                Fingerprint tmpObjectInstance = new Fingerprint();
              
                string error = null;
 
                Fingerprint = GetPkcs15Data("2.16.840.1.101.3.7.2.96.16", selec, ref error, pin);

                // 92 bytes covers the 25-byte FASCN at offset 67, since 67 + 25 = 92.
                if (Fingerprint.Length < 92) {
                    throw new PIVException("FP is too short.") { ExceptionNumber = (int)PIVErrorNumber.FingerprintTooShort };
                }

                //pkcs15 only, move the Fascn into the property of the Fingerprint object
                Array.Copy(Fingerprint, 67, tmpObjectInstance.Fascn, 0, 25);
                FingerprintFascn = tmpObjectInstance.Fascn;
                fingerPrintsFound = true;

                string hex = BerTlv.byteArrayToString(Fingerprint);
                hex = hex.ToUpper();
                Console.WriteLine("pkcs15 Fingerprint = " + hex);
                
                byte[] tmpfingerprt = Fingerprint;
                // The first four bytes are removed and one zero byte is appended. For example, a
                // 100-byte object becomes 96 bytes and then 97.
                byte[] newArray = new byte[tmpfingerprt.Length - 4 ];
                Array.Copy(tmpfingerprt, 4, newArray, 0, tmpfingerprt.Length - 4);
                byte[] member = new byte[1];
                
                Fingerprint = newArray; //strip the first four bytes.

                IEnumerable<byte> newtmparr = Fingerprint.Concat(member);
                Fingerprint = newtmparr.ToArray();
                return true;
            }
            catch (Exception ex)
            {
                // Errors from GetPkcs15Data carry the tool's stderr text, so a "not found" message
                // marks the object as absent. Any other failure leaves fingerPrintsFound as it
                // was.
                if (ex.Message.Contains("not found"))
                {
                    fingerPrintsFound = false;
                }
                return false;
            }
        }
      
        /// <summary>
        /// Same read and FASCN extraction as GetFingerprint, but Fingerprint keeps the raw object
        /// bytes.
        /// </summary>
        protected bool SetFingerprint(string readerName, string pin)
        {
            try
            {
                //pkcs15-tool.exe: --dump-object 2.16.840.1.101.3.7.2.96.16
                int selec = GetReaderIndex(readerName);
                Fingerprint tmpObjectInstance = new Fingerprint();
                string error = null;

                Fingerprint = GetPkcs15Data("2.16.840.1.101.3.7.2.96.16", selec, ref error, pin);

                if (Fingerprint.Length < 92)
                {
                    throw new PIVException("Fingerprint is too short.") { ExceptionNumber = (int)PIVErrorNumber.FingerprintTooShort };
                }

                //pkcs15 only, move the Fascn into the property of the Fingerprint object
                Array.Copy(Fingerprint, 67, tmpObjectInstance.Fascn, 0, 25);
                FingerprintFascn = tmpObjectInstance.Fascn;
                fingerPrintsFound = true;

                return true;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("not found"))
                {
                    fingerPrintsFound = false;
                }
                return false;
            }
        }
        
        protected void GetGuid(string readerName, string pin)
        {
        }

  
        /// <summary>
        /// Runs the tool for an OID and turns its hex dump into bytes. It throws
        /// ApplicationException when the tool reported an error or the output has no '&lt;'.
        /// </summary>
        private byte[] GetPkcs15Data(string oid, int readerIndex, ref string pkcs15ErrorInfo, string pin = null)
        {
            string oldError = pkcs15ErrorInfo;
            List<byte> rv = new List<byte>();

            string retval = GetPkcs15DataString(oid, readerIndex, ref pkcs15ErrorInfo, pin);

            if (pkcs15ErrorInfo == oldError)
            {
                // The bytes follow the first '<' in the output.
                string[] split = retval.Split('<');
                if (split.Length < 2)
                {
                    throw new ApplicationException(string.Format("Error retrieving {0}: {1}", oid, retval));
                }
                string bytes = split[1];
                string[] bytesSplit = bytes.Split(' ');
                foreach(string thisByte in bytesSplit)
                {
                    byte thisByteParsed;
                    // Only tokens that parse as hex bytes are kept, and any other token is
                    // skipped. "0a 1b 2c" gives {0x0A, 0x1B, 0x2C}.
                    if(byte.TryParse(thisByte, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out thisByteParsed))
                    {
                        rv.Add(thisByteParsed);
                    }
                }
                return rv.ToArray();
            }
            else
            {
                throw new ApplicationException(string.Format("Error retrieving {0}: {1}", oid, pkcs15ErrorInfo));
            }
        }


        // - pkcs15-tool.exe -R <oid> [--pin <pin>] --reader <rdr>
        public string CallPKcs15(string PkOid, int rdr, ref string error, string password = null)
        {
            // Same process handling as ListPKcs15Certs. The arguments are chosen from the shape of
            // PkOid and from whether a password is given.
            int TIMEOUT = 60000;
            bool hadError = false;
            string rv;
            string extPath = AppDomain.CurrentDomain.BaseDirectory + "pkcs15-tool.exe";
            if (!File.Exists(extPath))
            {
                Logger.Error("EZPIV213: pkcs15-tool.exe is missing!");
                error = "EZPIV213: pkcs15-tool.exe is missing!";
                return rv = "";
            }

            using (Process p = new Process())
            {
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                p.StartInfo.FileName = "pkcs15-tool.exe";
                if (password == null)
                {
                    // An argument that already holds "-r " is passed as it is. A plain OID gets
                    // "-R", so "1.2.3" on reader 2 becomes "-R 1.2.3  --reader 2".
                    if(PkOid.Contains("-r "))
                    {
                        p.StartInfo.Arguments = " " + PkOid + "  --reader " + rdr;
                    }
                    else
                    {
                        p.StartInfo.Arguments = "-R " + PkOid + "  --reader " + rdr;
                    }
                }
                else
                {
                    if(!PkOid.Contains("--verify-pin"))
                    {
                        // The PIN is quoted so spaces or quotes in it stay a single argument.
                        p.StartInfo.Arguments = "-R " + PkOid + "  --pin " + QuoteArgument(password) + "  --reader " + rdr;
                    }
                    else
                    {
                        p.StartInfo.Arguments = " " + PkOid + "  --pin " + QuoteArgument(password) + "  --reader " + rdr;
                    }
                }

                StringBuilder output = new StringBuilder();
                StringBuilder err = new StringBuilder();

                using (AutoResetEvent outputWaitHandle = new AutoResetEvent(false))
                using (AutoResetEvent errorWaitHandle = new AutoResetEvent(false))
                {
                    p.OutputDataReceived += (sender, e) =>
                    {
                        if (e.Data == null)
                        {
                            outputWaitHandle.Set();
                        }
                        else
                        {
                            output.AppendLine(e.Data);
                        }
                    };
                    p.ErrorDataReceived += (sender, e) =>
                    {
                        if (e.Data == null)
                        {
                            errorWaitHandle.Set();
                        }
                        else
                        {
                            err.AppendLine(e.Data);
                            hadError = true;
                        }
                    };

                    p.Start();
                    p.BeginOutputReadLine();
                    p.BeginErrorReadLine();

                    // All three waits must succeed within the limit, or the timeout branch kills
                    // the tool.
                    if (p.WaitForExit(TIMEOUT) &&
                        outputWaitHandle.WaitOne(TIMEOUT) &&
                        errorWaitHandle.WaitOne(TIMEOUT))
                    {
                        if (hadError)
                        {
                            if (string.IsNullOrWhiteSpace(error))
                            {
                                error = err.ToString();
                            }
                            else
                            {
                                error = error + Environment.NewLine + err.ToString();
                            }
                        }
                         rv = output.ToString();
                        
                    }
                    else
                    {
                        // Timed out.
                        if (!p.HasExited) p.Kill();
                        p.WaitForExit();
                        throw new TimeoutException(string.Format("Error: Request to retrieve Oid = {0} timed out.", PkOid));

                    }
                }
            }
            return rv;
        }

        //Passes the value to the tool as one command line argument.
        private static string QuoteArgument(string value)
        {
            // Quotes a value by the usual Windows command-line rules: backslashes count as literal
            // except when they come before a quote or the closing quote.
            StringBuilder quoted = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                // Backslashes before a literal quote are doubled, plus one more to escape the
                // quote. For a\"b this writes three backslashes and then the quote, giving
                // "a\\\"b".
                if (c == '"')
                {
                    quoted.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    // Backslashes not followed by a quote are written as they are.
                    quoted.Append('\\', backslashes);
                }
                quoted.Append(c);
                backslashes = 0;
            }
            // Trailing backslashes are doubled so the closing quote stays unescaped; abc\ becomes
            // "abc\\".
            quoted.Append('\\', backslashes * 2);
            quoted.Append('"');
            return quoted.ToString();
        }


        // - pkcs15-tool.exe -R <oid> --reader <rdr>, tried up to twice
        private string GetPkcs15DataString(string oid, int readerNumber, ref string pkcs15ErrorInfo, string pin = null)
        {
            // Tries the tool at most twice. The second run's output and error are what remain when
            // both runs fail.
            string oldError = pkcs15ErrorInfo;
            string retval = null;
            for (int pkcs15Executions = 0; pkcs15Executions < 2; pkcs15Executions++)
            {
                // Resetting the error keeps the first run's stderr from being counted against the
                // second run.
                pkcs15ErrorInfo = oldError;

                retval = CallPKcs15(oid, readerNumber, ref pkcs15ErrorInfo, pin);


                // An unchanged error means the tool wrote nothing to stderr, so there is no retry.
                if (pkcs15ErrorInfo == oldError)
                {
                    break;
                }

                // A "not found" error will not change on a retry, so the output is returned at
                // once with the error still set.
                if (pkcs15ErrorInfo.Contains("not found"))
                {
                    return retval;
                }
            }
            return retval;
        }

        /// <summary>
        /// Asks the native layer for the reader list and returns its status. It returns 0 with the
        /// names added, the native code on failure, or 99 when the call threw.
        /// </summary>
        protected uint ListReaders(ref List<string> readers, ref string error)
        {
            uint returnValue;
            uint slots = 32;
            byte[] list = new byte[] { 0x7F, 0x21, 0x04, 0x81, 0x00, 0x90, 0x00 };
            byte[] pkcs11_readerList = new byte[5000];
            uint pkcs11_readerSize = 5000;
            #region - Catch -
            try
            {
                // The fixed 7-byte request goes at the start of a 5000-byte buffer that the native
                // call then fills with the reader names.
                Array.Copy(list, pkcs11_readerList, 7);
                slots = Win32Functions.pivConnect(
                PIVInterfaceType.Connect,
                pkcs11_readerList,
                ref pkcs11_readerSize,
                out returnValue);

                // The names come back as ASCII separated by NUL characters. Empty entries, such as
                // the unused end of the buffer, are skipped.
                if (slots == 0)
                {
                    string buffer = System.Text.Encoding.ASCII.GetString(pkcs11_readerList);
                    string[] delim = buffer.Split('\0');
                    for (int i = 0; i < delim.Length; i++)
                        if (delim[i].Length > 0)
                            readers.Add(delim[i]);
                }
            }
            #endregion
            catch (Exception)
            {
                // 99 is reported only when an exception was thrown; GetReaderInfo then includes it
                // in the card reader error.
                return 99;
            }
            return slots;
        }

        /// <summary>
        /// Builds the connect request around the reader name and returns the native status, with
        /// the card handle as an output.
        /// </summary>
        protected uint Connect(out uint CardHandle, string sReader, ref string error)
        {
            uint returnValue = 0;
            CardHandle = 0;
            uint pkcs11_readerSize = 0;
            byte[] pkcs11_reader = null;
            if (sReader.Length > 0)
            {
                // The buffer is the name plus 7 fixed bytes. For "ABC" the size is 10, byte 2 is
                // 7, byte 4 is 3, the name fills bytes 5 to 7, and bytes 8 and 9 hold the fixed
                // trailer.
                pkcs11_readerSize = (UInt32)(7 + sReader.Length);
                pkcs11_reader = new byte[pkcs11_readerSize];

                pkcs11_reader[0] = 0x7F;
                pkcs11_reader[1] = 0x21;
                pkcs11_reader[2] = (byte)(pkcs11_readerSize - 3);
                pkcs11_reader[3] = 0x81;
                pkcs11_reader[4] = (byte)sReader.Length;
                byte[] tmp = System.Text.Encoding.ASCII.GetBytes(sReader);
                System.Array.Copy(tmp, 0, pkcs11_reader, 5, tmp.Length);
                pkcs11_reader[pkcs11_readerSize - 2] = 0x90;
                pkcs11_reader[pkcs11_readerSize - 1] = 0x00;
                returnValue = Win32Functions.pivConnect(PIVInterfaceType.Connect, pkcs11_reader, ref pkcs11_readerSize, out CardHandle);
            }
            // For an empty name the native call is skipped and 0 is returned with handle 0, which
            // CheckForSuccess accepts as success.
            return returnValue;
        }

        protected void ReleaseCard(uint CardHandle)
        {
            // Logs out of the card application first and then disconnects the handle that Connect
            // returned.
            Win32Functions.pivLogoutOfCardApplication(CardHandle);
            Win32Functions.pivDisconnect(CardHandle);
        }
    }
}

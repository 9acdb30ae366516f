/*
 * Talks to a PIV smart card through the PCSC library's IsoReader. Each card-reading method opens
 * its own system context and shared connection, sends one APDU and stores what it reads in
 * properties such as X509Cert, Fingerprint, GUID and ChuidFascn. LoadCard drives the sequence:
 * ValidateCard selects the application, chooses the PIN reference, verifies the PIN and reads the
 * CHUID. Then the PIV Authentication certificate is read, and for ECDSA cards in FP mode the
 * fingerprint object's FASC-N must match the CHUID's. Static cardType, set during selection, picks
 * short or extended APDUs for the later GET DATA calls.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Net.Security;
using System.Timers;
using PCSC;
using PCSC.Iso7816;
using log4net;
using System.IO;



namespace melleLor
{
    /// <summary>
    /// Overrides reader discovery, card loading and the connect test of PIVOperationsBase. The card
    /// data it reads goes into properties such as X509Cert, Fingerprint, GUID, ChuidFascn,
    /// IsValidGuid and IsValidated, which later calls and callers read.
    /// </summary>
    internal class PIVOperationsPCSC : PIVOperationsBase


    {

        /// <summary>
        /// Holds the most recent status or error text. Success paths overwrite it too, for example
        /// the ATR and GUID lines, so it shows the last step that ran rather than necessarily a
        /// failure.
        /// </summary>
        public string ErrorMessageToDisplay { get; private set; }
        public bool ValidGuid { get; private set; }
        /// <summary>
        /// Set by LoadCard; when true, card data such as the CHUID, certificate bytes, GUID and
        /// FASC-N values are written to the log in hex.
        /// </summary>
        public bool LogObjects { get; private set; }
        /// <summary>
        /// Assigned only in LoadCard, so the card-reading methods that log expect LoadCard to have
        /// run before they are called on their own.
        /// </summary>
        protected ILog Logger { get; private set; }
        /// <summary>
        /// Raw discovery-object data stored by GetDiscovery; UseApplicationPin hands it to
        /// Discovery before asking which PIN is primary.
        /// </summary>
        public byte[] DiscoObject { get; private set; }

        /// <summary>
        /// Chosen in ValidateCard from UseApplicationPin and sent as P2 of the VERIFY command, so
        /// it must be set before VerifyPin runs; until then it is 0.
        /// </summary>
        public byte pinType { get; private set; }  // 0x80 = application pin, 0x00 = global pin
        /// <summary>
        /// Static and shared by all instances, it is rewritten by SetStatus on every selection. GET
        /// DATA for the CHUID, fingerprint and both certificates follows it. Discovery, SELECT and
        /// VERIFY always use the short encoding.
        /// </summary>
        public static int cardType = (int)IsoCase.ShortEncoded_Case_3;  // default value = Iso7816.IsoCase.ShortEncoded_Case_3 = 3
        // Iso7816.IsoCase.ExtendedEncoded_Case_6 = 6
        public static int readerValue = 0; // default value
        /// <summary>
        /// Set by LoadCard and read by TestCardAuth, which has no reader parameter; because it is
        /// static, the last LoadCard on any instance decides which reader is used.
        /// </summary>
        public static string selectedReaderName = "";

        /// <summary>
        /// Convert a byte array to a hex string
        /// </summary>
        public static string byteArrayToString(byte[] ba)
        {
            // Each byte becomes two lowercase hex digits, so {0x0A, 0xFF} gives "0aff"; callers
            // upper-case the result for their log lines.
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }
        // Get all readers on the system
        // Failure: No readers found,  Success: Readers, Blank or smartcard
        public override IReaderInfo GetReaderInfo()
        {

            var cardnames = new List<String>();

            string[] readerNames;
            // Retrieve the names of all installed readers.
            readerNames = ctxBase.GetReaders();
            // A null or empty reader list is the only case that throws here; readers whose card
            // cannot be reached are skipped.
            if (NoReaderFound(readerNames))
            {
                throw new PIVCardReaderException("EZPIV334: Card Reader error: No readers found");
            }
            // readerIndex follows the position in readerNames. Until a card answers, the result
            // names the first reader with index -1, so callers can tell that no card was found.
            // For example, readers {A, B} with a card only in B give (B, 1).
            int readerIndex = 0;
            // defaults
            ReaderInfo readerInfo = new ReaderInfo(readerNames, readerNames[0], -1);
            foreach (String reader in readerNames)
            {

                // Any exception from one reader is swallowed so the scan goes on to the next
                // reader.
                try
                {
                    // With "leave", VerifyCard only connects and disconnects without resetting the
                    // card, and the first reader that accepts a connection is returned.
                    if (VerifyCard(reader, "leave"))
                    {
                        readerInfo = new ReaderInfo(readerNames, reader, readerIndex);
                        return readerInfo;
                    }
                }
                catch
                {
                }
                readerIndex++;
            } // end for

            return readerInfo;
        }

        private bool NoReaderFound(System.Collections.Generic.ICollection<string> readerNames)
        {
            // True for a null list or one with no names.
            return readerNames == null || readerNames.Count < 1;
        }


        /// <summary>
        /// Load card onto selected card reader
        /// </summary>
        /// <param name="readerName"></param>
        /// <param name="logger"></param>
        /// <param name="pin"></param>
        /// <param name="logObjects"></param>
        /// 
        public override void LoadCard(string readerName, ILog logger, string pin, bool logObjects)
        {
            // The reader and logger are required, but the PIN may be null or empty, in which case
            // ValidateCard skips PIN verification.
            if (readerName == null) throw new ArgumentNullException(nameof(readerName));
            if (logger == null) throw new ArgumentNullException(nameof(logger));


            // Logger and LogObjects are set before ValidateCard because the methods it calls log
            // through them.
            Logger = logger;
            logger.Info("EZPIV333: Looking for card readers:");
            LogObjects = logObjects;
            // The virtual or physical card type is only logged, and only when object logging is
            // on.
            if (logObjects)
            {
                if (IsVirtualCard)
                {
                    Logger.Info("EZPIV376: Card is: Virtual card\r\n");
                }
                else
                {
                    Logger.Info("EZPIV376: Card is: Physical card\r\n");
                }
            }

            // UnloadCard runs with the same reader name before selectedReaderName is updated, so
            // the stored name changes only once a new load begins.
            UnloadCard(readerName);
            selectedReaderName = readerName;  // save it for use by other methods
            // ValidateCard throws for a wrong or blocked PIN and for CHUID failures. A false
            // result comes from a failed selection or an unexpected exception while setting the
            // fingerprint value, and it is reported here as a non-PIV card.
            if (!ValidateCard(readerName, pin))
            {
                throw new PIVException("Invalid card.  Non PIV card was inserted. ") { ExceptionNumber = (int)PIVErrorNumber.InvalidPIVcardPIN };
            }

            // we have a card, even if pin is wrong
            // get x509 
            if (!Getx509PivAuth(readerName))
            {
                throw new PIVException("Error reading x.509 certificate on card.") { ExceptionNumber = (int)PIVErrorNumber.ExtractX509CertError };
            }


            try
            {
                byte[] certificateData = null;
                // The first 4 bytes of the GET DATA result are skipped before BER-TLV parsing, and
                // the certificate is the value of tag 0x70; a 900-byte result, for example, gives
                // an 896-byte buffer to parse.
                int cutoffNumberx509 = 4;
                if ((X509Cert != null) && (X509Cert.Length > 0))
                {
                    byte[] byArrayx509 = new byte[X509Cert.Length - cutoffNumberx509];
                    Array.Copy(X509Cert, cutoffNumberx509, byArrayx509, 0, X509Cert.Length - cutoffNumberx509);
                    List<BerTlv> bertlvx509 = BerTlv.parseTlv(byArrayx509);
                    // First() throws when no 0x70 tag exists; the catch below logs that and
                    // rethrows it.
                    BerTlv tlvcert = bertlvx509.Where(tlv => tlv.Tag == 0x70).First();

                    // When Decompress gives null the stored value is used as it is, so X509Cert
                    // ends up holding either the decompressed or the raw certificate, replacing
                    // the wrapped object.
                    certificateData = Decompress(tlvcert.Value);
                    if (certificateData == null) certificateData = tlvcert.Value;
                    X509Cert = certificateData;
                    // save it
                }


                if (X509Cert != null)
                {
                    // Only ECDSA certificates with the ECC type set to "FP" go on to the
                    // fingerprint check. RSA certificates and GUID mode finish here with the
                    // outcome of ValidateCard.
                    var x509Cert = new X509Certificate2(X509Cert);
                    String signatureAlgorithm = x509Cert.SignatureAlgorithm.FriendlyName;  // example: ECDSA-P256 SHA256  or sha256RSA


                    if (signatureAlgorithm.Contains("ECDSA"))
                    {
                        // The comparison is exact and case-sensitive.
                        if (ECCSet == "FP")
                        {
                            Console.WriteLine("about to enter getfingerprint");
                            if (!GetFingerprint(readerName))
                            {
                                throw new PIVException("Error reading FP data on card.  Please try it again.") { ExceptionNumber = (int)PIVErrorNumber.ExtractFingerPrintError };
                            }

                            //lop off first 4 bytes of FP

                            byte[] lopped = this.Fingerprint;
                            // The first 4 bytes of the fingerprint object are dropped and one zero
                            // byte is appended, so a 500-byte object becomes 496 and then 497
                            // bytes.
                            byte[] trimmed = new byte[lopped.Length - 4];
                            System.Array.Copy(lopped, 4, trimmed, 0, lopped.Length - 4);
                            byte[] byAdd = new byte[1];
                            this.Fingerprint = trimmed;
                            IEnumerable<byte> q = Fingerprint;
                            q = q.Concat(byAdd);
                            Fingerprint = q.ToArray<byte>();

                            // The buffer must be longer than 88 bytes before the 25 bytes at
                            // offset 63 (indices 63 to 87) are taken as its FASC-N; anything
                            // shorter is reported as missing or truncated.
                            if (Fingerprint != null && Fingerprint.Length > 88)
                            {
                                string fingerprintStr = byteArrayToString(Fingerprint).ToUpper();   // converts each byte to hex char and concatenates them, forced to upper case
                                Console.WriteLine("pcsc Fingerprint = " + fingerprintStr);


                                // Get fingerprint FASCN
                                FingerprintFascn = new byte[25];


                                // This FASC-N is compared byte for byte with ChuidFascn, which
                                // GetChuidFascn filled while ValidateCard read the CHUID.
                                System.Array.Copy(Fingerprint, 63, FingerprintFascn, 0, 25);

                                // compare fingerprint FACSN to Chuid FASCN
                                if (ChuidFascn.SequenceEqual(FingerprintFascn))
                                {
                                    // A match keeps IsValidated true and logs the shared value
                                    // only when LogObjects is on.
                                    IsValidated = true;
                                    string chuidFascnStr = byteArrayToString(ChuidFascn).ToUpper();
                                    if (LogObjects)
                                    {
                                        ErrorMessageToDisplay = "EZPIV314: Chuid and FP FASCN match. value: = " + chuidFascnStr;
                                        Logger.Info(ErrorMessageToDisplay);
                                        Console.WriteLine(ErrorMessageToDisplay);
                                    }
                                }
                                else
                                {
                                    // On a mismatch IsValidated is cleared and the CHUID value is
                                    // always logged, while the fingerprint value is logged only
                                    // with LogObjects. The CompareFascnError exception that
                                    // follows ends the load.
                                    IsValidated = false;
                                    string chuidFascnStr = byteArrayToString(ChuidFascn).ToUpper();

                                    ErrorMessageToDisplay = "EZPIV316: Chuid and FP FASCN do not match.";
                                    Logger.Info(ErrorMessageToDisplay);
                                    Console.WriteLine(ErrorMessageToDisplay);

                                    ErrorMessageToDisplay = "EZPIV En0122: Chuid and FP FASCN do not match. Chuid value: = " + chuidFascnStr;
                                    Logger.Info(ErrorMessageToDisplay);
                                    Console.WriteLine(ErrorMessageToDisplay);


                                    string fpFascnStr = byteArrayToString(FingerprintFascn).ToUpper();
                                    if (LogObjects)
                                    {
                                        ErrorMessageToDisplay = "EZPIV En0123: FP FASCN value: = " + fpFascnStr;
                                        Logger.Info(ErrorMessageToDisplay);
                                    }
                                    Console.WriteLine(ErrorMessageToDisplay);


                                    throw new PIVException("ECC card: FASC-N mismatch on card.") { ExceptionNumber = (int)PIVErrorNumber.CompareFascnError };
                                }
                            }
                            else
                            {

                                ErrorMessageToDisplay = "ECC card: FP missing or truncated on card: ";
                                Logger.Info(ErrorMessageToDisplay);
                                Console.WriteLine(ErrorMessageToDisplay);

                                throw new PIVException("ECC card: FP missing or truncated on card. ") { ExceptionNumber = (int)PIVErrorNumber.FingerprintTooShort };
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The same exception is rethrown with throw;, so the PIVExceptions above keep
                // their error numbers, and parsing failures also reach the caller after being
                // logged.
                ErrorMessageToDisplay = "EZPIV330: Error in x509 routine exception value: = " + ex.Message;
                Logger.Info(ErrorMessageToDisplay);
                Console.WriteLine(ErrorMessageToDisplay);
                throw;
            }

        }


        /// <summary>
        /// Returns true (the application PIN, P2 0x80) unless a valid discovery object reports a
        /// global PIN that is primary. Every other case falls back to the application PIN,
        /// including an object with no global PIN, no stated preference, or a failed read.
        /// </summary>
        protected bool UseApplicationPin(String readerName)
        {
            if (GetDiscovery(readerName))
            {
                // The raw bytes are given to Discovery before any of its checks run.
                Discovery.theData = DiscoObject;
            }
            else
                return true; // default

            if (Discovery.ValidDiscoObject())
            {
                // UsingApplicationPin is asked before UsingGlobalPin, so it wins if both report
                // true.
                if (Discovery.HasGlobalPin())
                {
                    if (Discovery.UsingApplicationPin())
                    {
                        Console.WriteLine("Application pin is primary.");
                        return true;
                    }
                    else if (Discovery.UsingGlobalPin())
                    {
                        Console.WriteLine("Global pin is primary.");
                        return false;
                    }
                    else
                    {
                        Console.WriteLine("Application pin is being used by default.");
                        return true;
                    }
                }
                else
                {
                    Console.WriteLine("Application pin is being used by default.");
                    return true;
                }

            }

            else
            {
                Console.WriteLine("Application pin is being used by default.");
                return true;

            }
        }


        /// <summary>
        /// Verifies a PIV Authentication card and establishes a class variable with the reader connection where the certificate information resides. If no card reader reference is passed in, 
        /// the system will scan the reader devices to load the card.
        /// </summary>
        protected bool ValidateCard(String readerName, string pin)
        {
            // IsValidGuid is cleared first so that GetChuidFascn decides it afresh for this card.
            IsValidGuid = false;

            Console.WriteLine("about to enter setstatus");
            // SetStatus selects the application and fixes cardType, so it has to come before the
            // PIN and CHUID commands; a false return is passed straight up.
            if (!SetStatus(readerName)) return false;


            // The PIN reference is chosen before VerifyPin because VERIFY sends pinType as its P2.
            if (UseApplicationPin(readerName))
                pinType = 0x80;
            else
                pinType = 0x00;


            // A null or empty PIN skips verification, so the card's objects can be read without
            // one. A wrong PIN throws instead of returning false.
            if (pin != null)
            {
                if (pin.Length > 0)
                {
                    if (!VerifyPin(pin, readerName))
                    {
                        throw new PIVException("Invalid PIN ") { ExceptionNumber = (int)PIVErrorNumber.InvalidPIVcardPIN };
                    }
                }
            }

            // Reading the CHUID also fills ChuidFascn and GUID and sets IsValidGuid through
            // GetChuidFascn.
            if (!GetChuid(readerName))
            {
                throw new PIVException("Error reading CHUID on card.") { ExceptionNumber = (int)PIVErrorNumber.ExtractChuidError };
            }

            try
            {
                // Fingerprint starts as this fixed 32-byte array. For a card with a GUID its first
                // 16 bytes are overwritten, so the result is the GUID followed by the last 16
                // bytes of this array.
                byte[] uniqueId = new byte[] { 0x00, 0x10, 0x20, 0x30, 0x40, 0x50, 0x60, 0x70, 0x80, 0x80, 0xA0, 0xB0, 0xC0, 0xD0, 0xE0, 0xF0, 0x00, 0x10, 0x20, 0x30, 0x40, 0x50, 0x60, 0x70, 0x80, 0x80, 0xA0, 0xB0, 0xC0, 0xD0, 0xE0, 0xF0 };
                Fingerprint = uniqueId; // set to a default value
                // Both branches set IsValidated, so once the CHUID is read the method returns
                // true. The branches differ only in whether Fingerprint carries the GUID.
                if (!IsValidGuid)
                {
                    //  Valid for old PIV cards that do not have a GUID, according to DOD card validation document
                    Console.WriteLine("Old style card, Guid is empty.");
                    IsValidated = true;
                }
                else
                {
                    // The copy takes exactly 16 bytes from GUID; a shorter GUID throws here and
                    // ends up in the general catch below.
                    System.Array.Copy(GUID, 0, Fingerprint, 0, 16);
                    IsValidated = true;

                    string guidStr = byteArrayToString(GUID).ToUpper();
                    ErrorMessageToDisplay = "EZPIV En0126: GUID value: = " + guidStr;

                    if (LogObjects)
                    {
                        Logger.Info(ErrorMessageToDisplay);
                    }
                    Console.WriteLine(ErrorMessageToDisplay);
                }


                return IsValidated;
            }

            catch (PIVException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                // Exceptions other than PIVException are logged and turned into false, which
                // LoadCard reports as a non-PIV card; PIVExceptions are rethrown by the catch
                // above.
                ErrorMessageToDisplay = "EZPIV317: Error in setting uniqueId. Exception value: = " + ex.Message;
                Logger.Info(ErrorMessageToDisplay);
                Console.WriteLine(ErrorMessageToDisplay);
                return false;
            }
        }

        /// <summary>
        /// Verifies a card cert auth.
        /// </summary>
        public bool ValidateCardAuth(String readerName)  // validates the card with new cert auth
        {
            // get x509 
            if (!Getx509CardAuth(readerName))
            {
                // A failed read throws; the chain check below runs only when certificate bytes
                // came back.
                throw new PIVException("Error reading x.509 Certauth certificate on card.") { ExceptionNumber = (int)PIVErrorNumber.ExtractX509CertError };
            }

            try
            {
                byte[] certificateData = null;
                // The unwrapping is the same as in LoadCard: 4 leading bytes skipped, BER-TLV
                // parsed, tag 0x70 taken and decompressed when possible.
                int cutoffNumberx509 = 4;
                if ((X509Cert != null) && (X509Cert.Length > 0))
                {
                    byte[] byArrayx509 = new byte[X509Cert.Length - cutoffNumberx509];
                    Array.Copy(X509Cert, cutoffNumberx509, byArrayx509, 0, X509Cert.Length - cutoffNumberx509);
                    List<BerTlv> bertlvx509 = BerTlv.parseTlv(byArrayx509);
                    BerTlv tlvcert = bertlvx509.Where(tlv => tlv.Tag == 0x70).First();

                    certificateData = Decompress(tlvcert.Value);
                    if (certificateData == null) certificateData = tlvcert.Value;
                    X509Cert = certificateData;
                    // save it

                    return SaveCertAuth(X509Cert);
                }

                // An empty or null X509Cert gives false without building a chain.
                return false;

            }

            catch (Exception ex)
            {
                // Any failure, including exceptions rethrown by SaveCertAuth, becomes false; the
                // message is kept in ErrorMessageToDisplay but not logged.
                ErrorMessageToDisplay = "EZPIV228: Error in CertAuth. Exception value: = " + ex.Message;
                return false;
            }

        }

        public bool SaveCertAuth(byte[] cert)
        {
            // Nothing is stored: the bytes are parsed and the result is only whether an X.509
            // chain can be built for them.
            X509Certificate x509A = new X509Certificate(cert);
            X509Certificate2 x509A2 = new X509Certificate2(x509A);

            X500DistinguishedName dn = x509A2.IssuerName;
            string i = x509A2.Issuer;

            X509Chain chain = new X509Chain();

            // Revocation is checked online for every certificate in the chain, with a 30-second
            // limit on fetching revocation data. Only an unknown certificate authority is
            // tolerated, so other chain errors such as revocation make Build return false.
            chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
            chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
            chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 0, 30);
            chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;

            try
            {
                bool chainIsValid = chain.Build(x509A2);

                if (chainIsValid == false)
                {
                    StringBuilder chainStatusInformation = new StringBuilder();
                    StringBuilder buildChainInformation = new StringBuilder();
                    foreach (X509ChainStatus chainStatus in chain.ChainStatus)
                    {
                        if (chainStatus.StatusInformation.Contains("root"))
                        {
                            buildChainInformation.Append(" Certificate root issue.  Check for trusted root cert authority. ");
                        }
                        chainStatusInformation.Append(chainStatus.Status.ToString());
                        chainStatusInformation.Append(" ");
                        buildChainInformation.Append(chainStatus.StatusInformation.ToString());
                        buildChainInformation.Append(" ");
                    }
                }

                // Build's result is returned as is; the status text gathered above does not change
                // it.
                return chainIsValid;
            }
            catch (Exception ex)
            {
                throw ex;
            }


        }

        /// <summary>
        /// Verifies a specified pin. This is also referred to as chv verification.
        /// </summary>
        public bool VerifyPin(String pin, String readerName)
        {
            try
            {
                if (pin != null)
                {

                    if (pin.Length > 0)
                    {
                        // The PIN is ASCII-encoded into an 8-byte block padded with 0xFF, so
                        // "1234" becomes 31 32 33 34 FF FF FF FF.
                        byte[] pinBlock = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
                        byte[] Bytes = System.Text.Encoding.ASCII.GetBytes(pin);
                        int pinLength = Bytes.Length;

                        System.Array.Copy(Bytes, 0, pinBlock, 0, pinLength);


                        // A fresh system-scope context and shared connection are opened for this
                        // single command and disposed when the using blocks end. The other
                        // card-reading methods repeat this pattern, so no connection outlasts a
                        // call.
                        IContextFactory contextFactory = ContextFactory.Instance;
                        using (var context = contextFactory.Establish(SCardScope.System))
                            using (var isoReader = new IsoReader(
                                   context: context,
                                   readerName: readerName,
                                   mode: SCardShareMode.Shared,
                                   protocol: SCardProtocol.Any,
                                   releaseContextOnDispose: false))
                        {
                            // VERIFY with P1 0 and P2 from pinType. If ValidateCard has not run,
                            // pinType is still 0, which its comment gives as the global PIN.
                            CommandApdu VerifyPin = new CommandApdu(IsoCase.ShortEncoded_Case_3, isoReader.ActiveProtocol)
                            {
                                CLA = 0x00,
                                Instruction = InstructionCode.Verify,
                                P1 = 0x00,
                                P2 = pinType,
                                Data = pinBlock
                            };
                            Response resp = isoReader.Transmit(VerifyPin);
                            if (resp == null)
                            {

                                ErrorMessageToDisplay = "Error getting pin data : response is null";
                                Logger.Info(ErrorMessageToDisplay);
                                Console.WriteLine("Error getting pin data: response is null");
                                return false;

                            }

                            // Status 9000 is the only success; the status bytes are logged as a
                            // trace.
                            if (resp.StatusWord == 0x9000)
                            {

                                ErrorMessageToDisplay = String.Format("EZPIV319: Good pin : sw1 = {0:X2} sw2 = {1:X2}", resp.SW1, resp.SW2);
                                Logger.Info(ErrorMessageToDisplay);  // this is here for forensics purpose to know that "it" is happening in case there is some kind of issue

                                Console.WriteLine("Good pin: sw1 = {0:X2} sw2 = {1:X2}", resp.SW1, resp.SW2);
                                return true;
                            }
                            else
                            {
                                // With SW1 0x63 the remaining tries are SW2 minus 0xC0, so SW2
                                // 0xC2 reports 2 attempts left.
                                if (resp.SW1 == 0x63)
                                {
                                    // invalid pin - number of counters left after the c is available.

                                    try
                                    {
                                        int numberOfAttempts = resp.SW2 - 0xC0;
                                        ErrorMessageToDisplay = String.Format("EZPIV318: Invalid pin : {0} attempts left.", numberOfAttempts);
                                        Logger.Info(ErrorMessageToDisplay);  // this is here for forensics purpose to know that "it" is happening in case there is some kind of issue
                                        return false;
                                    }
                                    catch (Exception)
                                    {
                                        ErrorMessageToDisplay = String.Format("EZPIV318: Invalid pin : sw1 = {0} sw2 = {1}", resp.SW1, resp.SW2);
                                        Logger.Info(ErrorMessageToDisplay);  // this is here for forensics purpose to know that "it" is happening in case there is some kind of issue
                                        Console.WriteLine("Invalid pin: sw1 = {0:X2} sw2 = {1:X2}", resp.SW1, resp.SW2);
                                        return false;
                                    }
                                }
                                else
                                    if (resp.StatusWord == 0x6983)  // invalid pin with no counter value left.  
                                {
                                    // Status 6983 throws instead of returning false so callers can
                                    // tell a blocked PIN from a wrong one.
                                    throw new PIVException("Blocked PIN - Card needs to be reset.") { ExceptionNumber = (int)PIVErrorNumber.BlockedPIN };
                                }
                                else
                                {
                                    ErrorMessageToDisplay = String.Format("EZPIV318: Invalid pin : sw1 = {0} sw2 = {1}", resp.SW1, resp.SW2);
                                    Logger.Info(ErrorMessageToDisplay);  // this is here for forensics purpose to know that "it" is happening in case there is some kind of issue
                                    Console.WriteLine("Invalid pin: sw1 = {0:X2} sw2 = {1:X2}", resp.SW1, resp.SW2);
                                    return false;
                                }
                            }
                        } // using
                    }// pin = ""
                } // pin =nothing

                // Reached only for a null or empty PIN.
                return false;
            }
            catch (Exception ex)
            {
                // The blocked-PIN exception is recognised by its message text and rethrown
                // unchanged, so rewording that message would turn it into a CatchAll wrap like
                // every other exception.
                if (ex.Message.Contains("Blocked PIN"))
                {
                    throw;
                }
                throw new PIVException("Pin verification exception." + ex.Message) { ExceptionNumber = (int)PIVErrorNumber.CatchAll };  // 999 arbitrarily set for undesignated errors
            }


        }

        /// <summary>
        /// Gets CHUID data from card. If data is in extended APDU form, it collences them to a single byte array before returning.
        /// </summary>
        public bool GetChuid(String readerName)
        {
            try
            {
                // The data field is the tag list of the object to read, sent with GET DATA P1 3F
                // P2 FF. GetFingerprint, Getx509PivAuth and Getx509CardAuth send the same command
                // with a different last tag byte.
                byte[] chuidTag = new byte[] { 0x5C, 0x03, 0x5F, 0xC1, 0x02 };

                IContextFactory contextFactory = ContextFactory.Instance;
                using (var context = contextFactory.Establish(SCardScope.System))
                    using (var isoReader = new IsoReader(
                           context: context,
                           readerName: readerName,
                           mode: SCardShareMode.Shared,
                           protocol: SCardProtocol.Any,
                           releaseContextOnDispose: false))
                {

                // Short or extended encoding follows cardType as left by the last SetStatus.
                CommandApdu GetChuidData = new CommandApdu(cardType == (int)IsoCase.ShortEncoded_Case_3 ? IsoCase.ShortEncoded_Case_3 : IsoCase.ExtendedEncoded_Case_6, isoReader.ActiveProtocol)
                {
                    CLA = 0x00,
                    Instruction = InstructionCode.GetData,
                    P1 = 0x3F,
                    P2 = 0xFF,
                    Data = chuidTag
                };

                Response resp = isoReader.Transmit(GetChuidData);

                // note: for this function, comingles diplaying status in the message display box
                if (resp == null)
                {
                    ErrorMessageToDisplay = String.Format("Error getting chuid data : sw1 = {0:X2} sw2 = {1:X2}", resp.SW1, resp.SW2);
                    Logger.Info(ErrorMessageToDisplay);
                    Console.WriteLine("Error getting chuid data: sw1 = {0:X2} sw2 = {1:X2}", resp.SW1, resp.SW2);
                    return false;
                }

                else
                {
                    if (LogObjects)
                    {
                        Logger.Info(String.Format(String.Format("EZPIV117: Get Chuid: sw1 = {0:X2} sw2 = {1:X2} ",
                                                resp.SW1, resp.SW2)));
                    }

                        Console.WriteLine("sw1 = {0:X2} sw2 = {1:X2}", resp.SW1, resp.SW2);
                        // Both branches below pass the same combined response data to
                        // GetChuidFascn; the branch only picks the log line and how the result is
                        // returned.
                        byte[] chuidres = resp.GetData();
                        if (chuidres == null)
                        {
                            return false;
                        }


                        // When the first response APDU has data, true is returned whatever
                        // GetChuidFascn yields. Otherwise a second APDU with data makes the result
                        // follow GetChuidFascn.
                        if (resp[0].HasData)
                        {

                            string apduZero = byteArrayToString(chuidres).ToUpper();
                            if (LogObjects)
                            {
                                Logger.Info(String.Format("EZPIV112: Pivauth Chuid extended format has data: {0}", apduZero));
                            }

                            GetChuidFascn(chuidres);
                            return true;
                        }
                        else if (resp.Count > 1 && resp[1].HasData)
                        {
                            string apduOne = byteArrayToString(chuidres).ToUpper();
                            if (LogObjects)
                            {
                                Logger.Info(String.Format("\r\nEZPIV En0127: Pivauth Chuid Object response: {0}\r\n", apduOne));
                            }

                            if (GetChuidFascn(chuidres))
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        // Neither APDU carried data, which ValidateCard turns into
                        // ExtractChuidError.
                        return false;
                }
                } // using
            }
            catch (Exception ex)
            {

                // Every exception, including PIVExceptions from GetChuidFascn, is wrapped as
                // CatchAll with its message appended, so their own error numbers do not reach the
                // caller.
                throw new PIVException("Chuid routine exception." + ex.Message) { ExceptionNumber = (int)PIVErrorNumber.CatchAll };  // 999 arbitrarily set for undesignated errors
            }
        }

        public bool GetChuidFascn(byte[] chuid)
        {
            ChUID chuidObj = new ChUID();

            // Response format: TLV
            try
            {

                // Fewer than 6 bytes throws ChuidTooShort, which the catch below rewraps as
                // ExtractChuidFascnError.
                if (chuid.Length < 6)
                {
                    throw new PIVException("CHUID is too short.") { ExceptionNumber = (int)PIVErrorNumber.ChuidTooShort };
                }

                // Byte 5 is read as the FASC-N length and that many bytes from offset 6 are copied
                // into chuidObj.Fascn; a value of 25 at index 5 copies bytes 6 to 30.
                System.Array.Copy(chuid, 6, chuidObj.Fascn, 0, Convert.ToInt16(chuid[5]));  // careful here, chuid length can be less than 26 here, giving exception - index out of bounds crash
                ChuidFascn = chuidObj.Fascn;

                // FindGUID both sets the GUID property and returns it.
                GUID = FindGUID(chuid);

                // A null GUID returns false without changing IsValidGuid. A GUID of 16 zero bytes
                // counts as empty and leaves IsValidGuid false, so ValidateCard keeps the default
                // Fingerprint. Any other value sets IsValidGuid true.
                if (GUID != null)
                {
                    var defaultGUID = new byte[16];
                    if (!GUID.SequenceEqual(defaultGUID))
                    {
                        // GUID has a value
                        IsValidGuid = true;
                        Logger.Info("EZPIV129: Using GUID format.");

                    }
                    else
                    {
                        // GUID is empty

                        IsValidGuid = false;
                        Logger.Info("EZPIV132: Empty GUID, using FASCN format.");

                    }
                }
                else return false;
            }

            catch (Exception ex)
            {
                // All failures here, including the too-short case, leave as ExtractChuidFascnError
                // with the inner message appended.
                throw new PIVException("Failed to extract FASCN from the CHUID:" + ex.Message) { ExceptionNumber = (int)PIVErrorNumber.ExtractChuidFascnError };
            }
            return true;
        }

        public byte[] FindGUID(byte[] tlvInput)
        {

            try
            {
                byte[] Tag5214 = null;
                // The unwrapping matches the certificate's: the first 4 bytes are skipped and the
                // rest parsed as BER-TLV, here looking for tag 0x34.
                int cutoffNumber = 4;
                if ((tlvInput != null) && (tlvInput.Length > 0))
                {

                    byte[] byArray = new byte[tlvInput.Length - cutoffNumber];
                    Array.Copy(tlvInput, cutoffNumber, byArray, 0, tlvInput.Length - cutoffNumber);
                    List<BerTlv> bertlv = BerTlv.parseTlv(byArray);
                    // When no 0x34 tag exists the next line throws, and the catch returns GUID as
                    // it stands.
                    BerTlv tlv = bertlv.Where(t => t.Tag == 0x34).FirstOrDefault();

                    Tag5214 = Decompress(tlv.Value);
                    if (Tag5214 == null) Tag5214 = tlv.Value;
                    GUID = Tag5214;
                }

                return GUID;
            }


            catch (Exception ex)
            {
                ErrorMessageToDisplay = "Error in GUID routine exception value: = " + ex.Message;
                Logger.Info(ErrorMessageToDisplay);
                Console.WriteLine(ErrorMessageToDisplay);
                // Failures are logged and answered with the current GUID rather than an exception,
                // so GetChuidFascn sees either that value or null.
                return GUID;
            }
        }

        /// <summary>
        /// gets Fingerprints.
        /// </summary>
        public bool GetFingerprint(String readerName)
        {
            try
            {

                // PIV card
                byte[] fingerprintTag = new byte[] { 0x5C, 0x03, 0x5F, 0xC1, 0x03 };
                // Opens a connection of its own in the same way as VerifyPin.
                IContextFactory contextFactory = ContextFactory.Instance;
                using (var context = contextFactory.Establish(SCardScope.System))
                    using (var isoReader = new IsoReader(
                           context: context,
                           readerName: readerName,
                           mode: SCardShareMode.Shared,
                           protocol: SCardProtocol.Any,
                           releaseContextOnDispose: false))
                {
                    // Short or extended encoding follows cardType, as for the CHUID.
                    CommandApdu GetFingerprintData = new CommandApdu(cardType == (int)IsoCase.ShortEncoded_Case_3 ? IsoCase.ShortEncoded_Case_3 : IsoCase.ExtendedEncoded_Case_6, isoReader.ActiveProtocol)
                    {
                        CLA = 0x00,
                        Instruction = InstructionCode.GetData,
                        P1 = 0x3F,
                        P2 = 0xFF,
                        Data = fingerprintTag
                    };

                    // Unlike GetChuid, any status word other than 9000 returns false here.
                    Response resp = isoReader.Transmit(GetFingerprintData);



                    // note: for this function, comingles diplaying status in the message display box
                    if ((resp == null) || (resp.StatusWord != 0x9000))
                    {

                        ErrorMessageToDisplay = String.Format("Error getting FP data : sw1 = {0:X2} sw2 = {1:X2}", resp.SW1, resp.SW2);
                        Logger.Info(ErrorMessageToDisplay);
                        Console.WriteLine("Error getting FP data: sw1 = {0:X2} sw2 = {1:X2}", resp.SW1, resp.SW2);
                        return false;
                    }
                    else
                    {
                        if (LogObjects)
                        {
                            Logger.Info(String.Format("EZPIV320: FP data: sw1 = {0:X2} sw2 = {1:X2}", resp.SW1, resp.SW2));
                        }

                        Console.WriteLine("EZPIV320: Fingerprint data: sw1 = {0:X2} sw2 = {1:X2}", resp.SW1, resp.SW2);
                        if (resp.StatusWord != 0x9000)
                        {
                            Logger.Info("FP invalid status");
                            return false;
                        }


                        byte[] apduZeroSave = resp[0].FullApdu;
                        byte[] fpres = resp.GetData();
                        if (fpres == null)
                        {
                            return false;
                        }


                        // Either branch stores the full response data in Fingerprint; LoadCard
                        // then strips 4 bytes, appends a zero byte and reads the FASC-N at offset
                        // 63.
                        if (resp[0].HasData)
                        {

                            string apduZero = byteArrayToString(fpres).ToUpper();
                            if (LogObjects)
                            {
                                Logger.Info(String.Format("EZPIV321: Pivauth FP extended format has data: {0}", apduZero));
                            }

                            this.Fingerprint = fpres;  // sets ivar in class
                            return true;
                        }
                        // 
                        // if FP is missing or truncated, these could be alternatives, but they are not implemented here.
                        // resp[2].HasData) Prop Template
                        // resp[3].HasData) Joint FP Facial img
                        else if (resp.Count > 1 && resp[1].HasData)
                        {

                            string apduOne = byteArrayToString(fpres).ToUpper();
                            if (LogObjects)
                            {
                                Logger.Info(String.Format("EZPIV322: Pivauth FP Object response: {0}", apduOne));
                            }
                            this.Fingerprint = fpres;  // set iv in class
                            return true;
                        }
                        else
                        {
                            // No APDU with data gives false, which LoadCard reports as
                            // ExtractFingerPrintError.
                            return false;
                        }
                    }
                } // using
            }

            catch (Exception ex)
            {

                // Exceptions are wrapped as CatchAll, and LoadCard's catch then logs and rethrows
                // them.
                throw new PIVException("FP routine exception." + ex.Message) { ExceptionNumber = (int)PIVErrorNumber.CatchAll };  // 999 arbitrarily set for undesignated errors
            }

        }


        /// <summary>
        /// Gets Discovery object.
        /// </summary>
        public bool GetDiscovery(String readerName)
        {
            try
            {

                // PIV card
                byte[] discoveryTag = new byte[] { 0x5C, 0x01, 0x7E };



                IContextFactory contextFactory = ContextFactory.Instance;
                using (var context = contextFactory.Establish(SCardScope.System))
                    using (var isoReader = new IsoReader(
                       context: context,
                       readerName: readerName,
                       mode: SCardShareMode.Shared,
                       protocol: SCardProtocol.Any,
                       releaseContextOnDispose: false))
                {
                    // The discovery read is always short-encoded, whatever cardType holds.
                    CommandApdu GetDiscoveryData = new CommandApdu(IsoCase.ShortEncoded_Case_3, isoReader.ActiveProtocol)
                    {
                        CLA = 0x00,
                        Instruction = InstructionCode.GetData,
                        P1 = 0x3F,
                        P2 = 0xFF,
                        Data = discoveryTag
                    };


                    Response resp = isoReader.Transmit(GetDiscoveryData);



                    // note: for this function, comingles diplaying status in the message display box
                    if (resp == null)
                    {

                        ErrorMessageToDisplay = String.Format("Error getting discovery data : sw1 = {0:X2} sw2 = {1:X2}", resp.SW1, resp.SW2);
                        Logger.Info(ErrorMessageToDisplay);
                        Console.WriteLine("Error getting discovery data: sw1 = {0:X2} sw2 = {1:X2}", resp.SW1, resp.SW2);
                        return false;

                    }
                    else
                    {
                        // The status bytes are logged even when object logging is off.
                        Logger.Info(String.Format("EZPIV373: Discovery object: sw1 = {0:X2} sw2 = {1:X2}", resp.SW1, resp.SW2));

                        byte[] apduZeroSave = resp[0].FullApdu;
                        int apduZeroLength = resp[0].DataSize;
                        byte[] discores = resp.GetData();
                        if (discores == null)
                        {

                            return false;
                        }


                        // DiscoObject is set only when the first or second APDU has data;
                        // otherwise it keeps any earlier value.
                        if (resp[0].HasData)
                        {

                            string apduZero = byteArrayToString(resp[0].FullApdu).ToUpper();
                            if (LogObjects)
                            {
                                Logger.Info(String.Format("EZPIV374: Discovery extended format has data: {0}", apduZero));
                            }

                            DiscoObject = discores;
                            Console.WriteLine("Discovery extended format has data-apduZero: {0}", apduZero);

                        }
                        else
                        {
                            if (resp[0].FullApdu.Length > 0)
                            {
                                string dbugApdu = byteArrayToString(resp[0].FullApdu).ToUpper();
                                if (LogObjects)
                                {
                                    Logger.Info("Full apdu: " + dbugApdu);
                                }
                            }



                            if (resp.Count > 1)
                            {
                                if (resp[1].HasData)
                                {
                                    string apduOne = byteArrayToString(discores).ToUpper();
                                    if (LogObjects)
                                    {
                                        Logger.Info(String.Format("Discovery data: {0}", apduOne));
                                    }
                                    DiscoObject = discores;

                                    string apduZero = byteArrayToString(resp[0].FullApdu).ToUpper();
                                    Console.WriteLine("Discovery object has data-apduZero: {0}", apduZero);

                                }
                            }

                        }



                    }
                } // using
            }

            catch (Exception ex)
            {
                throw new PIVException("GetDiscovery routine exception." + ex.Message) { ExceptionNumber = (int)PIVErrorNumber.CatchAll };  // 999 arbitrarily set for undesignated errors
            }
            // True whenever no exception occurs, even if no data was found, so UseApplicationPin
            // then passes DiscoObject to Discovery as it stands.
            return true;
        }


        /// <summary>
        /// Gets x509 PIV certificate.
        /// </summary>
        public bool Getx509PivAuth(String readerName) // get x509 certificate
        {
            // Response format: TLV
            try
            {

                // The tag list for the PIV Authentication certificate object. The bytes read are
                // still wrapped, and LoadCard unwraps them.
                byte[] x509Tag = new byte[] { 0x5C, 0x03, 0x5F, 0xC1, 0x05 };

                IContextFactory contextFactory = ContextFactory.Instance;
                using (var context = contextFactory.Establish(SCardScope.System))
                    using (var isoReader = new IsoReader(
                           context: context,
                           readerName: readerName,
                           mode: SCardShareMode.Shared,
                           protocol: SCardProtocol.Any,
                           releaseContextOnDispose: false))
                {

                    CommandApdu GetCertificateData = new CommandApdu(cardType == (int)IsoCase.ShortEncoded_Case_3 ? IsoCase.ShortEncoded_Case_3 : IsoCase.ExtendedEncoded_Case_6, isoReader.ActiveProtocol)
                    {
                        CLA = 0x00,
                        Instruction = InstructionCode.GetData,
                        P1 = 0x3F,
                        P2 = 0xFF,
                        Data = x509Tag
                    };

                    Response resp = isoReader.Transmit(GetCertificateData);



                    // note: for this function, comingles diplaying status in the message display box
                    if (resp == null)
                    {

                        ErrorMessageToDisplay = String.Format("EZPIV323: Error getting x509 certificate data : sw1 = {0:X2} sw2 = {1:X2}", resp.SW1, resp.SW2);
                        Logger.Info(ErrorMessageToDisplay);
                        Console.WriteLine("EZPIV323: Error getting x509 certificate data: sw1 = {0:X2} sw2 = {1:X2}", resp.SW1, resp.SW2);
                        return false;

                    }
                    else
                    {
                        if (LogObjects)
                        {
                            Logger.Info(String.Format("EZPIV325: Get Pivauth x.509: sw1 = {0:X2} sw2 = {1:X2} ",
                                            resp.SW1, resp.SW2));
                        }
                        // The result goes into X509Cert, replacing whatever certificate was stored
                        // there, including one read by Getx509CardAuth.
                        byte[] x509res = resp.GetData();
                        if (x509res == null)
                        {
                            return false;
                        }


                        if (resp[0].HasData)
                        {

                            string apduZero = byteArrayToString(x509res).ToUpper();
                            if (LogObjects)
                            {
                                Logger.Info(String.Format("EZPIV326: Pivauth x.509 extended format has data: {0}", apduZero));
                            }

                            X509Cert = x509res;
                            return true;
                        }
                        else if (resp.Count > 1 && resp[1].HasData)
                        {
                            string apduOne = byteArrayToString(x509res).ToUpper();
                            if (LogObjects)
                            {
                                Logger.Info(String.Format("EZPIV327: Pivauth x.509 Object response: {0}", apduOne));
                            }

                            X509Cert = x509res;
                            return true;
                        }
                        return false;
                    }
                } // using
            }

            catch (Exception ex)
            {

                // Exceptions are wrapped as CatchAll; LoadCard turns a false return into
                // ExtractX509CertError.
                throw new PIVException("GetX509 routine exception." + ex.Message) { ExceptionNumber = (int)PIVErrorNumber.CatchAll };  // 999 arbitrarily set for undesignated errors
            }
        }

        /// <summary>
        /// Gets x509 Cert Auth certificate to demonstrate cert auth working.
        /// </summary>
        public void TestCardAuth()
        {
            // The static selectedReaderName is used, so LoadCard must have run. Getx509CardAuth
            // replaces X509Cert, so the PIV Authentication certificate LoadCard left there is
            // overwritten.
            if (Getx509CardAuth(selectedReaderName) && X509Cert != null)
            {
                try
                {
                    byte[] certificateData = null;
                    int cutoffNumberx509 = 4;
                    if ((X509Cert != null) && (X509Cert.Length > 0))
                    {
                        byte[] byArrayx509 = new byte[X509Cert.Length - cutoffNumberx509];
                        Array.Copy(X509Cert, cutoffNumberx509, byArrayx509, 0, X509Cert.Length - cutoffNumberx509);
                        List<BerTlv> bertlvx509 = BerTlv.parseTlv(byArrayx509);
                        BerTlv tlvcert = bertlvx509.Where(tlv => tlv.Tag == 0x70).First();

                        certificateData = Decompress(tlvcert.Value);
                        if (certificateData == null) certificateData = tlvcert.Value;
                        X509Cert = certificateData;
                    }

                    // The unwrapped certificate is written to cardAuth_derCert in a folder under
                    // the user's Personal folder, which is created when missing, and any earlier
                    // file is overwritten.
                    string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\ezPIVCard";


                    byte[] cert = X509Cert;
                    if (!Directory.Exists(folder))
                        Directory.CreateDirectory(folder);
                    string derFileName = folder + "\\cardAuth_derCert";
                    File.WriteAllBytes(derFileName, cert);

                    // Parsing comes after the write, so bytes that are not a certificate still
                    // reach the file before the exception.
                    X509Certificate x509 = new X509Certificate(cert);
                    X509Certificate2 x5092 = new X509Certificate2(x509);

                }
                catch (Exception e)
                {
                    // The exception is printed and rethrown unchanged.
                    Console.WriteLine("TestCardAuth: exception " + e.Message + e);
                    throw;
                }
            }
        }

        public bool Getx509CardAuth(String readerName) // get x509 certificate
        {
            // Response format: TLV
            try
            {
                // The same request as Getx509PivAuth except for the last tag byte, which names the
                // card authentication certificate.
                byte[] x509Tag = new byte[] { 0x5C, 0x03, 0x5F, 0xC1, 0x01 };

                IContextFactory contextFactory = ContextFactory.Instance;
                using (var context = contextFactory.Establish(SCardScope.System))
                    using (var isoReader = new IsoReader(
                           context: context,
                           readerName: readerName,
                           mode: SCardShareMode.Shared,
                           protocol: SCardProtocol.Any,
                           releaseContextOnDispose: false))
                {
                    CommandApdu GetCertificateData = new CommandApdu(cardType == (int)IsoCase.ShortEncoded_Case_3 ? IsoCase.ShortEncoded_Case_3 : IsoCase.ExtendedEncoded_Case_6, isoReader.ActiveProtocol)
                    {
                        CLA = 0x00,
                        Instruction = InstructionCode.GetData,
                        P1 = 0x3F,
                        P2 = 0xFF,
                        Data = x509Tag

                    };

                    Response resp = isoReader.Transmit(GetCertificateData);

                    if (resp == null)
                    {
                        ErrorMessageToDisplay = String.Format("EZPIV229: Error getting x509 certificate auth data : sw1 = {0:X2} sw2 = {1:X2}", resp.SW1, resp.SW2);
                        Logger.Info(ErrorMessageToDisplay);
                        Console.WriteLine("EZPIV229: Error getting x509 certificate auth data: sw1 = {0:X2} sw2 = {1:X2}", resp.SW1, resp.SW2);
                        return false;
                    }
                    else
                    {
                        // The status bytes are always logged here, unlike Getx509PivAuth, which
                        // logs them only with LogObjects.
                        Logger.Info(String.Format("EZPIV231: Get Certauth x.509: sw1 = {0:X2} sw2 = {1:X2} ",
                                        resp.SW1, resp.SW2));
                        byte[] x509res = resp.GetData();
                        if (x509res == null)
                        {
                            return false;
                        }

                        if (resp[0].HasData)
                        {
                            string apduZero = byteArrayToString(x509res).ToUpper();
                            if (LogObjects)
                            {
                                Logger.Info(String.Format("EZPIV239: Certauth x.509 extended format has data: {0}", apduZero));
                            }

                            // Still-wrapped bytes replace X509Cert; callers unwrap the 0x70 value
                            // themselves.
                            X509Cert = x509res;
                            return true;
                        }
                        else if (resp.Count > 1 && resp[1].HasData)
                        {
                            string apduOne = byteArrayToString(x509res).ToUpper();
                            if (LogObjects)
                            {
                                Logger.Info(String.Format("EZPIV240: Certauth x.509 Object response: {0}", apduOne));
                            }

                            X509Cert = x509res;
                            return true;
                        }
                        return false;
                    }
                } // using
            }

            catch (Exception ex)
            {

                throw new PIVException("GetX509 certauth routine exception." + ex.Message) { ExceptionNumber = (int)PIVErrorNumber.CatchAll };  // 999 arbitrarily set for undesignated errors
            }
        }

        // Card must be selected first.
        public bool SetStatus(String readerName)
        {
            try
            {
                // this APDU selects the PIV application.
                byte[] statusTag = new byte[] { 0xA0, 0x00, 0x00, 0x03, 0x08, 0x00, 0x00, 0x10, 0x00, 0x01, 0x00 };

                IContextFactory contextFactory = ContextFactory.Instance;
                using (var context = contextFactory.Establish(SCardScope.System))
                    using (var isoReader = new IsoReader(
                           context: context,
                           readerName: readerName,
                           mode: SCardShareMode.Shared,
                           protocol: SCardProtocol.Any,
                           releaseContextOnDispose: false))
                {
                    // SELECT with P1 04 chooses the application by the identifier in the data
                    // field, always with the short encoding.
                    CommandApdu SelectAvailableCids = new CommandApdu(IsoCase.ShortEncoded_Case_3, isoReader.ActiveProtocol)
                    {
                        CLA = 0x00,
                        Instruction = InstructionCode.SelectFile,
                        P1 = 0x04,
                        P2 = 0x00,
                        Data = statusTag

                    };


                    // A reply with no data sets cardType to the short case and any data sets the
                    // extended case. That choice then governs every later CHUID, fingerprint and
                    // certificate request, on every instance.
                    Response resp = isoReader.Transmit(SelectAvailableCids);

                    // note: comincles diplaying status in the message display box
                    if (resp == null)
                    {
                        ErrorMessageToDisplay = String.Format("EZPIV328: Error getting status data : sw1 = {0:X2} sw2 = {1:X2}", resp.SW1, resp.SW2);
                        Logger.Info(ErrorMessageToDisplay);
                        Console.WriteLine("EZPIV328: Error getting status data: sw1 = {0:X2} sw2 = {1:X2}", resp.SW1, resp.SW2);
                        return false;
                    }
                    else
                    {
                        //  check card type
                        if (resp[0].DataSize == 0)
                            cardType = Convert.ToInt32(IsoCase.ShortEncoded_Case_3);   // set cardType to short
                        else cardType = Convert.ToInt32(IsoCase.ExtendedEncoded_Case_6);  // set cardType to extended



                        // next lines to get byte value in card reader status
                        var state = context.GetReaderStatus(readerName);
                        // The ATR is read from the reader status through the same context and
                        // logged in upper-case hex.
                        string atrHexString = byteArrayToString(state.Atr).ToUpper();

                        ErrorMessageToDisplay = "EZPIV329: ATR value: = " + atrHexString;
                        if (LogObjects)
                        {
                            Logger.Info(ErrorMessageToDisplay);
                        }
                        Console.WriteLine(ErrorMessageToDisplay);

                        // end ATR value get
                    }
                } // using
            }

            catch (Exception ex)
            {

                throw new PIVException("SetStatus routine exception." + ex.Message) { ExceptionNumber = (int)PIVErrorNumber.CatchAll };  // 999 arbitrarily set for undesignated errors
            }
            // The reply's status word is not checked, so any non-null reply without an exception
            // gives true.
            return true;
        }

        public override bool VerifyCard(String reader, String disposition)
        {
            // Uses the shared ctxBase context rather than a fresh one, and only tests whether a
            // shared connection to the reader can be made.
            IsoReader locReader = null;
            try
            {
                locReader = new IsoReader(
                        context: ctxBase,
                        readerName: reader,
                        mode: SCardShareMode.Shared,
                        protocol: SCardProtocol.Any,
                        releaseContextOnDispose: false);
                locReader.Connect(reader, SCardShareMode.Shared, SCardProtocol.Any);
                // Only "reset" resets the card on disconnect; any other value, such as "leave"
                // from GetReaderInfo, leaves the card as it is.
                if (disposition == "reset")
                {
                    locReader.Disconnect(SCardReaderDisposition.Reset);
                }
                else
                {
                    locReader.Disconnect(SCardReaderDisposition.Leave);
                }
            }
            catch (Exception)
            {
                // Any failure to connect or disconnect gives false, which GetReaderInfo treats as
                // no card in that reader.
                return false;
            }
            finally
            {
                // The reader is disposed on every path, including failures.
                if (locReader != null) locReader.Dispose();
            }
            return true;
        }
    }
}

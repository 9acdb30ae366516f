/*
 * Drives a PIV card through the native functions in Win32Functions. It lists readers, picks the
 * first reader whose card has a PIV application, logs in with a PIN, and reads the fingerprint,
 * CHUID and authentication certificate objects into inherited properties. Each native call returns
 * a uint status, and CheckForSuccess turns any nonzero status into a typed exception, so the
 * public methods either succeed or throw. LoadCard runs connect, select, login, validation and
 * certificate read in that order on one card handle, and a finally block releases that handle even
 * on failure. The card counts as validated only when the Fascn taken from the fingerprint object
 * equals the Fascn in the CHUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace melleLor
{
    /// <summary>
    /// Inherits PIVOperationsBase and performs the PIV card operations through the native PIV functions.
    /// </summary>
    public class PIVOperationsxx : PIVOperationsBase
    {
        public override IReaderInfo GetReaderInfo()
        {
            uint r = 0;
            string error = null;
            List<string> readers = new List<string>();
            r = ListReaders(ref readers, ref error);
            // A nonzero listing status stops the method before any probing: 2 becomes a connection
            // failure, and any other code, such as 99, becomes a reader error that carries the
            // code.
            if (r != 0)
            {
                if (r == 2) //PIV_CONNECTION_FAILURE
                    throw new PIVConnectionFailureException();
                else throw new PIVCardReaderException("EZPIV334: Card Reader error: code = " + r.ToString());
            }

            // Tracks the position of readerName in readers. It is incremented after every failed
            // probe, including probes that threw, so ReaderInfo receives the matching index.
            int selected = 0;
            foreach (string readerName in readers)
            {
                // Determine if a reader is present, if a card is present...
                // Brute force solution: connect to the card, releaseCard, and leave it in insert state
                try
                {
                    // The empty catch swallows any exception, so a reader without a card or PIV
                    // application is skipped. If no reader passes, PIVNoCardInReaderException is
                    // thrown.
                    if (VerifyCard(readerName, "leave"))
                    {
                        ReaderInfo selectedReader = new ReaderInfo(readers.AsReadOnly(), readerName, selected);
                        return selectedReader;
                    }
                }
                catch { }
                selected++;
            }
            throw new PIVNoCardInReaderException();
        }

        public override bool VerifyCard(string readerName, string disposition)
        {
            if (readerName == null) throw new ArgumentNullException("readerName");
            uint r = 0;
            string errMsg = null;
            uint myCardHandle;
            string what = "Attempting to Connect to reader named \"" + readerName + "\".";
            r = Connect(out myCardHandle, readerName, ref errMsg);
            if (CheckForSuccess(r, errMsg, what))
            {
                try
                {
                    what = "Attempting to locate PIV application on card.";
                    r = SelectCardApplication(myCardHandle, ref errMsg);
                    return CheckForSuccess(r, errMsg, what);
                }
                finally
                {
                    // Runs even when selection throws, so a probe leaves no connection open.
                    ReleaseCard(myCardHandle);
                }
            }
            else return false;
        }

        /// <summary>
        /// Every step after connecting uses the same myCardHandle. A nonzero status at any step
        /// makes CheckForSuccess throw, and that stops the remaining steps.
        /// </summary>
        public override void LoadCard(string readerName, log4net.ILog logger, string pin, bool logObjects)
        {
            if (readerName == null) throw new ArgumentNullException("readerName");

            // release old (outdated) card pointer
            UnloadCard(readerName);

            uint r;
            string errorMsg = null;
            uint myCardHandle = 0;
            string what = "Attempting to Connect to reader named \"" + readerName + "\".";
            r = Connect(out myCardHandle, readerName, ref errorMsg);
            if (CheckForSuccess(r, errorMsg, what))
            {
                try
                {
                    what = "Attempting to locate PIV application on card.";
                    r = SelectCardApplication(myCardHandle, ref errorMsg);
                    CheckForSuccess(r, errorMsg, what);

                    what = "Attempting to valid the supplied PIN.";
                    r = LogIntoCardApplication(myCardHandle, pin, ref errorMsg);
                    CheckForSuccess(r, errorMsg, what);

                    // validate the card
                    if (ValidateCard(myCardHandle, pin, ref errorMsg))
                    {
                        // The certificate is read only when the two Fascn values match. On a
                        // mismatch, IsValidated stays false and the method returns without an
                        // exception and without setting X509Cert.
                        SetX509Cert(myCardHandle, pin, ref errorMsg);
                    }

                }
                finally
                {
                    // Releases the handle on every path, including exceptions from login,
                    // validation or the certificate read.
                    ReleaseCard(myCardHandle);
                }
            }
        }

        /// <summary>
        /// Status 0 returns true and 2 throws PIVConnectionFailureException; 22, 3 and 1 get fixed
        /// prefixes before error; any other code uses the step text. For example, 6 after selection
        /// gives "Attempting to locate PIV application on card.: PIV_CARD_APPLICATION_NOT_FOUND",
        /// with ExceptionNumber 6, so ExeptionID is EZPIV006.
        /// </summary>
        protected bool CheckForSuccess(uint pivret, string error, string message)
        {
            switch (pivret)
            {
                case 0: //PIV_OK, PIV_SUCCESS
                    return true;
                case 2: //PIV_CONNECTION_FAILURE
                    throw new PIVConnectionFailureException() { ExceptionNumber = (int)pivret };
                case 22: //PIV_CARD_READER_ERROR
                    throw new PIVException("Reader Error: " + error) { ExceptionNumber = (int)pivret };
                case 3: //PIV_CONNECTION_LOCKED
                    throw new PIVException("Connection Locked: " + error) { ExceptionNumber = (int)pivret };
                case 1: //PIV_CONNECTION_DESCRIPTION_MALFORMED
                    throw new PIVException("Connection Description Malformed: " + error) { ExceptionNumber = (int)pivret };

                default:
                    throw new PIVException(message + ": " + error) { ExceptionNumber = (int)pivret };
            }
        }

        /// <summary>
        /// The fingerprint is read before the CHUID. Each read throws on failure, so reaching the
        /// comparison means both Fascn arrays were set.
        /// </summary>
        protected bool ValidateCard(uint myCardHandle, string pin, ref string error)
        {
            //Read Fingerprint
            SetFingerprint(myCardHandle, pin, ref error);

            //Read CHUID
            SetChuidFascn(myCardHandle, ref error);

            IsValidated = FingerprintFascn.SequenceEqual(ChuidFascn);
            return IsValidated;
        }

        #region PIV Specific
        /// <summary>
        /// Parses tlvInput as BER-TLV and returns the value of the first element tagged 0x34, or
        /// null if there is none. Exceptions from parseTlv are not caught here.
        /// </summary>
        public byte[] FindGUID(byte[] tlvInput)
        {
            byte[] result = null;
            List<BerTlv> lstTlv = BerTlv.parseTlv(tlvInput);
            BerTlv foundTlv = lstTlv.Where(tlv => tlv.Tag == 0x34).FirstOrDefault();
            if (foundTlv != null)
            {
                result = foundTlv.Value;
                return result;
            }
            else
            {
                result = null;
                return result;
            }
        }

        /// <summary>
        /// The label must contain "X.509 Certificate", because ReadPIVObjData uses that text to
        /// unwrap the certificate from its 0x70 element.
        /// </summary>
        protected void SetX509Cert(uint myCardHandle, string pin, ref string error)
        {
            byte[] ret = null;

            //X509 OID = 2.16.840.1.101.3.7.2.1.1
            PIVObject pivObj = new PIVObject();
            byte[] keyData = ASCIIEncoding.ASCII.GetBytes("2.16.840.1.101.3.7.2.1.1");
            pivObj.SzLabel = "X.509 Certificate for PIV Authentication";
            Array.Copy(keyData, pivObj.SzOID, keyData.Length);
            // The character count of the OID text equals keyData.Length, since every character is
            // ASCII.
            pivObj.SzOIDLen = (uint)"2.16.840.1.101.3.7.2.1.1".Length;
            pivObj.PINProtected = true;
            pivObj.Available = false;

            // Cleared first so that only text set by this read decides the outcome; an empty or
            // whitespace error means success.
            error = "";
            ReadPIVObjData(myCardHandle, pivObj, out ret, ref error);
            if (string.IsNullOrWhiteSpace(error))
            {
                X509Cert = ret;
            }
            else
            {
                throw new PIVException("Failed getting X509 Cert:" + error) { ExceptionNumber = (int)PIVErrorNumber.ExtractX509CertError };
            }
        }

        /// <summary>
        /// Reads the CHUID, then takes the Fascn and, through FindGUID, the GUID from it. The
        /// second byte of the raw data gives the Fascn length, and the Fascn starts at offset 2.
        /// </summary>
        protected void SetChuidFascn(uint myCardHandle, ref string error)
        {
            ChUID chuid = new ChUID();
            byte[] ret = null;

            //CHUID OID=2.16.840.1.101.3.7.2.48.0 
            PIVObject pivObj = new PIVObject();
            byte[] keyData = ASCIIEncoding.ASCII.GetBytes("2.16.840.1.101.3.7.2.48.0");
            pivObj.SzLabel = "Card Holder Unique Identifier";
            Array.Copy(keyData, pivObj.SzOID, keyData.Length);
            pivObj.SzOIDLen = (uint)"2.16.840.1.101.3.7.2.48.0".Length;
            pivObj.PINProtected = true;
            pivObj.Available = false;

            ReadPIVObjData(myCardHandle, pivObj, out ret, ref error);
            if (string.IsNullOrWhiteSpace(error))
            {
                try
                {
                    if (ret.Length < 2)
                    {
                        throw new PIVException("CHUID is too short.") { ExceptionNumber = (int)PIVErrorNumber.ChuidTooShort };
                    }
                    // If ret[1] is 25, bytes 2 through 26 are copied. A length that runs past ret
                    // or past the destination makes Array.Copy throw, and the catch below rewraps
                    // that exception.
                    Array.Copy(ret, 2, chuid.Fascn, 0, Convert.ToInt16(ret[1]));

                    GUID = FindGUID(ret);
                    ChuidFascn = chuid.Fascn;

                }
                catch (Exception ex)
                {
                    // Every failure inside the try, including the ChuidTooShort exception above,
                    // is rethrown here with the ExtractChuidFascnError number.
                    throw new PIVException("Failed to extract FASCN from the CHUID:" + ex.Message) { ExceptionNumber = (int)PIVErrorNumber.ExtractChuidFascnError };
                }
            }
            else
            {
                throw new PIVException("Failed to extract the CHUID: " + error) { ExceptionNumber = (int)PIVErrorNumber.ExtractChuidError };
            }
        }

        /// <summary>
        /// The raw object is stored in Fingerprint before the length check. Then 25 Fascn bytes are
        /// copied from offset 63, and 63 + 25 = 88 is the minimum length accepted.
        /// </summary>
        protected void SetFingerprint(uint myCardHandle, string pin, ref string error)
        {

            Fingerprint fingerprint = new Fingerprint();
            byte[] ret;

            //FINGERPRINT OID=2.16.840.1.101.3.7.2.96.16 
            PIVObject pivObj = new PIVObject();
            byte[] keyData = ASCIIEncoding.ASCII.GetBytes("2.16.840.1.101.3.7.2.96.16");
            pivObj.SzLabel = "Card Holder Fingerprints";
            Array.Copy(keyData, pivObj.SzOID, keyData.Length);
            pivObj.SzOIDLen = (uint)"2.16.840.1.101.3.7.2.96.16".Length;
            pivObj.PINProtected = true;
            pivObj.Available = false;

            error = "";
            ReadPIVObjData(myCardHandle, pivObj, out ret, ref error);
            if (string.IsNullOrWhiteSpace(error))
            {
                Fingerprint = ret;
                if (ret.Length < 88)
                {
                    throw new PIVException("Fingerprint is too short.") { ExceptionNumber = (int)PIVErrorNumber.FingerprintTooShort };
                }
                Array.Copy(ret, 63, fingerprint.Fascn, 0, 25);
                FingerprintFascn = fingerprint.Fascn;
            }
            else
            {
                // Clears the value so that no Fascn from an earlier load survives a failed read.
                FingerprintFascn = null;
                throw new PIVException("Failed getting Fingerprint:" + error) { ExceptionNumber = (int)PIVErrorNumber.ExtractFingerPrintError };
            }
        }
        #endregion

        #region pivProtocol Functions
        /// <summary>
        /// The fixed 7-byte request is placed at the start of a 5000-byte buffer, which the native
        /// call fills with NUL-separated ASCII reader names. Empty pieces, including the
        /// zero-filled tail of the buffer, are dropped.
        /// </summary>
        protected uint ListReaders(ref List<string> readers, ref string error)
        {
            uint pivRet;
            uint rc = 32; //PIV_UNKNOWN

            byte[] inData = new byte[] { 0x7F, 0x21, 0x04, 0x81, 0x00, 0x90, 0x00 };
            byte[] outData = new byte[5000];
            uint outLength = 5000;

            try
            {
                Array.Copy(inData, outData, 7);
                rc = Win32Functions.pivConnect(1, outData, ref outLength, out pivRet);
                if (rc == 0) //PIV_OK
                {
                    string readerNames = Encoding.ASCII.GetString(outData);
                    string[] names = readerNames.Split('\0');
                    for (int i = 0; i < names.Length; i++)
                        if (names[i].Length > 0) readers.Add(names[i]);
                }
            }
            catch (Exception)
            {
                // Any exception from the native call is reported as 99, and GetReaderInfo then
                // throws a card reader error with code 99.
                return 99; //Dll not found
            }
            return rc;
        }

        /// <summary>
        /// For a reader named "ABC", nInData is 10. Byte 2 holds 7, the count after the first three
        /// bytes; byte 4 holds 3; the name fills bytes 5–7; and the two fixed trailing bytes occupy
        /// 8–9.
        /// </summary>
        protected uint Connect(out uint CardHandle, string sReader, ref string error)
        {
            uint pivRet = 0;
            CardHandle = 0;
            uint nInData = 0;
            byte[] InData = null;

            // An empty name skips the native call and returns 0 with CardHandle 0, which
            // CheckForSuccess treats as success.
            if (sReader.Length > 0)
            {
                nInData = 7 + (uint)sReader.Length;
                InData = new byte[nInData];

                InData[0] = 0x7F;
                InData[1] = 0x21;
                InData[2] = (byte)(nInData - 3);

                InData[3] = 0x81;
                InData[4] = (byte)sReader.Length;
                byte[] tmp = Encoding.ASCII.GetBytes(sReader);
                Array.Copy(tmp, 0, InData, 5, tmp.Length);

                InData[nInData - 2] = 0x90;
                InData[nInData - 1] = 0x00;

                pivRet = Win32Functions.pivConnect(1, InData, ref nInData, out CardHandle);
            }
            return pivRet;
        }

        /// <summary>
        /// Logs out before disconnecting. Both calls always run, and their return codes are not
        /// checked.
        /// </summary>
        protected void ReleaseCard(uint CardHandle)
        {
            Win32Functions.pivLogoutOfCardApplication(CardHandle);
            Win32Functions.pivDisconnect(CardHandle);
        }

        protected uint SelectCardApplication(uint CardHandle, ref string error)
        {
            uint pivRet = 32; //PIV_UNKNOWN

            byte[] byteReq = new byte[] { 0xA0, 0x00, 0x00, 0x03, 0x08, 0x00, 0x00, 0x10, 0x00, 0x01, 0x00 };
            byte[] byteAns;
            uint byteAnsLen = 0;

            // The first call passes a null buffer so that the DLL reports the required size
            // through byteAnsLen.
            pivRet = Win32Functions.pivSelectCardApplication(CardHandle, byteReq, 11, null, ref byteAnsLen);
            // Only status 20 from the sizing call leads to the second call, which uses a buffer of
            // the reported size. Any other first status is returned as is; for 0, error becomes
            // "PIV_UNKNOWN" from GetErrorMsg's default case, and CheckForSuccess ignores it.
            if (pivRet == 20) //PIV_INSUFFICIENT_BUFFER
            {
                byteAns = new byte[byteAnsLen];
                pivRet = Win32Functions.pivSelectCardApplication(CardHandle, byteReq, 11, byteAns, ref byteAnsLen);
                if (pivRet != 0)
                    error = GetErrorMsg(pivRet);
            }
            else
                error = GetErrorMsg(pivRet);

            return pivRet;
        }

        /// <summary>
        /// An empty PIN returns 32 without contacting the card, so CheckForSuccess then throws
        /// "Attempting to valid the supplied PIN.: PIV_UNKNOWN".
        /// </summary>
        protected uint LogIntoCardApplication(uint CardHandle, string sPin, ref string error)
        {
            uint rc = 32; //PIV_UNKNOWN
            error = "";
            byte[] outData = null;
            uint nOutData = 0;
            int nPin = 0;

            if (sPin == String.Empty)
            {
                rc = 32; //PIV_UNKNOWN
                error = GetErrorMsg(rc);
                return rc;
            }

            byte[] pin = Encoding.ASCII.GetBytes(sPin);
            nPin = pin.Length;

            // The request is always 15 bytes. Bytes 4–11 start as 0xFF and the PIN is copied over
            // them from offset 4, so a 6-digit PIN leaves bytes 10 and 11 as 0xFF.
            nOutData = (uint)(11 + 4); //11 = PIV_pin_verification

            outData = new byte[nOutData];
            outData[0] = 0x67;
            outData[1] = 0x0d;

            outData[2] = 0x81;
            outData[3] = 0x08;

            outData[4] = 0xff;
            outData[5] = 0xff;
            outData[6] = 0xff;
            outData[7] = 0xff;
            outData[8] = 0xff;
            outData[9] = 0xff;
            outData[10] = 0xff;
            outData[11] = 0xff;

            outData[12] = 0x83;
            outData[13] = 0x01;
            outData[14] = 0x80;

            Array.Copy(pin, 0, outData, 4, nPin);

            rc = Win32Functions.pivLogIntoCardApplication(CardHandle, outData, nOutData);
            if (rc != 0)
            {
                error = GetErrorMsg(rc);
            }

            return rc;
        }

        /// <summary>
        /// Builds the same 15-byte request as LogIntoCardApplication, except that the last byte is
        /// 0x00 instead of 0x80.
        /// </summary>
        protected uint LogIntoCardApplicationGlobal(uint CardHandle, string sPin, ref string error)
        {
            uint rc = 32; //PIV_UNKNOWN
            error = "";
            byte[] outData = null;
            uint nOutData = 0;
            int nPin = 0;

            if (sPin == String.Empty)
            {
                rc = 32; //PIV_UNKNOWN
                error = GetErrorMsg(rc);
                return rc;
            }

            byte[] pin = Encoding.ASCII.GetBytes(sPin);
            nPin = pin.Length;

            nOutData = (uint)(11 + 4); //11 = PIV_pin_verification

            outData = new byte[nOutData];
            outData[0] = 0x67;
            outData[1] = 0x0d;

            outData[2] = 0x81;
            outData[3] = 0x08;

            outData[4] = 0xff;
            outData[5] = 0xff;
            outData[6] = 0xff;
            outData[7] = 0xff;
            outData[8] = 0xff;
            outData[9] = 0xff;
            outData[10] = 0xff;
            outData[11] = 0xff;

            outData[12] = 0x83;
            outData[13] = 0x01;
            outData[14] = 0x00;

            Array.Copy(pin, 0, outData, 4, nPin);

            rc = Win32Functions.pivLogIntoCardApplication(CardHandle, outData, nOutData);
            if (rc != 0)
            {
                error = GetErrorMsg(rc);
            }

            return rc;
        }

        /// <summary>
        /// Probes with a null buffer and zero length. Only the four statuses below count as absent,
        /// so any other result, including 20, marks the object available in pivObject.Available.
        /// </summary>
        protected bool FindObject(uint CardHandle, PIVObject pivObject)
        {
            bool OK = false;
            uint pivRet = 32; //PIV_UNKNOWN
            uint pdwDataBufLen = 0;
            byte[] pbDataBuf = null;
            uint pdwDataBufLent = pivObject.SzOIDLen;
            pivRet = Win32Functions.pivGetData(CardHandle,//Card Handle
                                                   pivObject.SzOID,   //Data OID
                                                   pivObject.SzOIDLen,     //Length of the OID
                                                   pbDataBuf,   //Data Object Buffer
                                                   ref pdwDataBufLen);

            if (pivRet == 10 || //PIV_DATA_OBJECT_NOT_FOUND
               pivRet == 5 ||   //PIV_INVALID_CARD_HANDLE
               pivRet == 11 ||  //PIV_SECURITY_CONDITIONS_NOT_SATISFIED
               pivRet == 9)     //PIV_INVALID_OID
                OK = false;
            else
                OK = true;

            pivObject.Available = OK;
            return OK;
        }

        /// <summary>
        /// Appends each object that FindObject reports available, in the order of availableObjects.
        /// FindObject also updates each object's Available flag.
        /// </summary>
        protected void ListObjects(uint CardHandle, List<PIVObject> availableObjects, ref List<PIVObject> outObjets)
        {
            foreach (PIVObject pivObj in availableObjects)
                if (FindObject(CardHandle, pivObj)) outObjets.Add(pivObj);
        }

        /// <summary>
        /// Follows the same sizing pattern as selection: the first call learns the size, the buffer
        /// gets one spare byte, and on success exactly outLen bytes are copied out. objLabel is set
        /// only on success. Any first status other than 20, including 0, leaves data null and sets
        /// error from GetErrorMsg.
        /// </summary>
        protected void ReadObject(uint CardHandle, PIVObject pivObject, out byte[] data, ref string error, ref string objLabel)
        {
            uint rc = 32; //PIV_UNKNOWN
            uint outLen = 0;
            byte[] outData = null;
            data = null;
            uint outLent = pivObject.SzOIDLen;
            rc = Win32Functions.pivGetData(CardHandle,//Card Handle
                                                    pivObject.SzOID,   //Data OID
                                                    pivObject.SzOIDLen,     //Length of the OID
                                                    outData,   //Data Object Buffer
                                                    ref outLen);

            if (rc == 20) //PIV_INSUFFICIENT_BUFFER
            {
                //Read the required Length and allocate the buffer
                outData = new byte[outLen + 1];
                rc = Win32Functions.pivGetData(CardHandle,//Card Handle
                                                        pivObject.SzOID,   //Data OID
                                                        pivObject.SzOIDLen,     //Length of the OID
                                                        outData,   //Data Object Buffer
                                                        ref outLen);
                if (rc == 0) //PIV_OK
                {
                    data = new byte[outLen];
                    Array.Copy(outData, data, outLen);
                    objLabel = pivObject.SzLabel;
                }
                else
                {
                    error = GetErrorMsg(rc);
                }
            }
            else
                error = GetErrorMsg(rc);
        }

        /// <summary>
        /// Raw data is returned unchanged unless objLabel contains "X.509 Certificate"; in that
        /// case the first 0x70 element's value is decompressed, and the value itself is used when
        /// Decompress returns null. Missing or empty data leaves pivData null.
        /// </summary>
        protected void ReadPIVObjData(uint cardHandle, PIVObject pivObj, out byte[] pivData, ref string error)
        {
            byte[] pivRawData = null;
            pivData = null;
            string objLabel = "";
            ReadObject(cardHandle, pivObj, out pivRawData, ref error, ref objLabel);
            if (pivRawData != null && pivRawData.Length > 0)
            {
                if (objLabel.Contains("X.509 Certificate"))
                {
                    List<BerTlv> lstTlv = BerTlv.parseTlv(pivRawData);
                    // First throws when no element has tag 0x70, so a missing certificate element
                    // surfaces as an exception rather than a null result.
                    BerTlv x509TLV = lstTlv.Where(tlv => tlv.Tag == 0x70).First();
                    pivData = Decompress(x509TLV?.Value);
                    if (pivData == null)
                        pivData = x509TLV.Value;
                }
                else
                {
                    pivData = pivRawData;
                }

            }
        }

        /// <summary>
        /// Translates native status codes into names for error text. Codes without a case, such as
        /// 0, 8 or 99, all yield "PIV_UNKNOWN".
        /// </summary>
        protected string GetErrorMsg(uint code)
        {
            switch (code)
            {
                case 1:
                    return "PIV_CONNECTION_DESCRIPTION_MALFORMED";
                case 2:
                    return "PIV_CONNECTION_FAILURE";
                case 3:
                    return "PIV_CONNECTION_LOCKED";
                case 5:
                    return "PIV_INVALID_CARD_HANDLE";
                case 6:
                    return "PIV_CARD_APPLICATION_NOT_FOUND";
                case 7:
                    return "PIV_AUTHENTICATOR_MALFORMED";
                case 9:
                    return "PIV_INVALID_OID";
                case 10:
                    return "PIV_DATA_OBJECT_NOT_FOUND";
                case 11:
                    return "PIV_SECURITY_CONDITIONS_NOT_SATISFIED";
                case 13:
                    return "PIV_INVALID_KEYREF_OR_ALGORITHM";
                case 15:
                    return "PIV_INPUT_BYTES_MALFORMED";
                case 16:
                    return "PIV_INSUFFICIENT_CARD_RESOURCE";
                case 19:
                    return "PIV_UNSUPPORTED_CRYPTOGRAPHIC_MECHANISM";
                case 22:
                    return "PIV_CARD_READER_ERROR";
                case 20:
                    return "PIV_INSUFFICIENT_BUFFER";
                case 32:
                    return "PIV_UNKNOWN";
                default:
                    return "PIV_UNKNOWN";
            }
        }
        #endregion pivProtocol Functions
    }
}

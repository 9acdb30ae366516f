/*
 * Drives a smart-card library through Win32Functions to list readers, connect, select the card
 * application, log in with a PIN and read card objects, turning numeric return codes into
 * exceptions. Each public entry point, GetReaderInfo, VerifyCard and LoadCard, opens a card handle
 * with Connect and releases it in a finally block, so the handle is freed even when a check
 * throws. LoadCard must run select, then PIN login, then the fingerprint and CHUID reads, whose
 * extracted FASCN values are compared before the certificate is read. Results are stored in the
 * protected-set properties inherited from the base class.
 */
using PCSC;
using PCSC.Iso7816;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace melleLor
{
    public class PIVOperationsNIST : PIVOperationsBase
    {

        #region Overridden Methods

        /// <summary>
        /// Returns the first reader whose card passes VerifyCard; the base ReaderList property
        /// calls this lazily, so reading ReaderList throws when no reader holds a usable card.
        /// </summary>
        public override IReaderInfo GetReaderInfo()
        {
            uint RET = 0;
            string error = null;
            var rList = new List<string>();
            // Code 2 becomes a connection failure; any other nonzero code, including 99 from a
            // caught exception in ListReaders, becomes a reader error carrying that code.
            RET = ListReaders(ref rList, ref error);
            if (RET != 0)
            {
                if (RET == 2)
                {
                    throw new PIVConnectionFailureException();
                }

                throw new PIVCardReaderException(String.Format("EZPIV334: Card Reader error: code = {0}", RET.ToString()));
            }
            var j = 0;
            // Exceptions from a single reader are swallowed so the search moves on; j counts
            // readers already passed, so it equals the matching reader's position in rList.
            foreach (var r in rList)
            {
                try
                {
                    var verify = this.VerifyCard(r, "leave");
                    if (verify)
                    {
                        var retValue = new ReaderInfo(rList.AsReadOnly(), r, j);
                        return retValue;
                    }
                }
                catch
                {
                }
                j++;
            }
            throw new PIVNoCardInReaderException();
        }

        /// <summary>
        /// CheckForSuccess either returns true or throws, so a failed connect or select reaches the
        /// caller as an exception rather than as false; GetReaderInfo relies on catching it.
        /// </summary>
        public override bool VerifyCard(string readerName, string disposition)
        {
            if (readerName == null) throw new ArgumentNullException("readerName");

            uint RET = 0;
            string error = null;
            uint cardHandle;
            string message = String.Format("Attempting to Connect to reader named \"{0}\".", readerName);
            RET = this.Connect(out cardHandle, readerName, ref error);

            if (this.CheckForSuccess(RET, error, message))
            {

                try
                {
                    message = "Attempting to locate PIV application on card.";
                    RET = this.SelectCardApplication(cardHandle, ref error);
                    return this.CheckForSuccess(RET, error, message);
                }
                finally
                {
                    // Runs on both the success and the exception path, so every handle opened by
                    // Connect is logged out and disconnected.
                    this.ReleaseCard(cardHandle);
                }
            }
            return false;
        }

        /// <summary>
        /// Clears any previously loaded card data first, so a failure part-way leaves the
        /// properties null or false instead of holding another card's values.
        /// </summary>
        public override void LoadCard(string readerName, log4net.ILog logger, string pin, bool logObjects)
        {
            if (readerName == null) throw new ArgumentNullException("readerName");
            this.UnloadCard(readerName);
            uint RET;
            string error = null;
            uint cardHandle;
            string message = String.Format("Attempting to Connect to reader named \"{0}\".", readerName);
            RET = this.Connect(out cardHandle, readerName, ref error);

            if (this.CheckForSuccess(RET, error, message))
            {

                try
                {
                    message = "Attempting to locate PIV application on card.";
                    RET = this.SelectCardApplication(cardHandle, ref error);
                    // A nonzero select code throws here, so the PIN is never sent to a card
                    // without the application selected.
                    this.CheckForSuccess(RET, error, message);

                    message = "Attempting to validate the supplied PIN.";
                    RET = this.LogIntoCardApplication(cardHandle, pin, ref error);
                    // Login must come before the object reads, because every object read
                    // afterwards is marked PINProtected.
                    this.CheckForSuccess(RET, error, message);

                    // The certificate is read only when the fingerprint FASCN matches the CHUID
                    // FASCN; on a mismatch LoadCard returns normally with IsValidated false.
                    if (this.ValidateCard(cardHandle, pin, ref error))
                    {
                        this.SetX509Cert(cardHandle, pin, ref error);
                    }
                }
                finally
                {
                    this.ReleaseCard(cardHandle);
                }
            }
        }

        /// <summary>
        /// Never returns false: zero returns true and every other code throws with ExceptionNumber
        /// set to the code. For example, select returning 6 with error
        /// "PIV_CARD_APPLICATION_NOT_FOUND" gives the message "Attempting to locate PIV application
        /// on card.: PIV_CARD_APPLICATION_NOT_FOUND".
        /// </summary>
        protected bool CheckForSuccess(uint pivret, string error, string message)
        {
            if (pivret != 0)
            {
                if (pivret == 2)
                {
                    throw new PIVConnectionFailureException
                    {
                        ExceptionNumber = (int)pivret
                    };
                }


                if (pivret == 22)
                {
                    throw new PIVException(String.Format("Reader Error: {0}", error))
                    {
                        ExceptionNumber = (int)pivret
                    };
                }

                if (pivret == 3)
                {
                    throw new PIVException(String.Format("Connection Locked: {0}", error))
                    {
                        ExceptionNumber = (int)pivret
                    };
                }

                if (pivret == 1)
                {
                    throw new PIVException(String.Format("Connection Description Malformed: {0}", error))
                    {
                        ExceptionNumber = (int)pivret
                    };
                }

                // Codes other than 2, 22, 3 and 1 fall through to here, combining the caller's
                // step description with the error text.
                throw new PIVException(String.Format("{0}: {1}", message, error))
                {
                    ExceptionNumber = (int)pivret
                };
            }
            else
            {
                return true;
            }

        }

        #endregion

        #region Protected Methods
        /// <summary>
        /// Exceptions from either read propagate to LoadCard, so IsValidated is only assigned when
        /// both FASCN values were extracted.
        /// </summary>
        protected bool ValidateCard(uint myCardHandle, string pin, ref string error)
        {
            //Attempt to get the Fingerprint First
            SetFingerprint(myCardHandle, pin, ref error);

            //Attempt to get the CHUID
            SetChuidFascn(myCardHandle, ref error);

            //Prepare to Validate
            IsValidated = FingerprintFascn.SequenceEqual(ChuidFascn);

            return IsValidated;
        }
        /// <summary>
        /// Resetting error to an empty string first keeps an earlier step's text from being read as
        /// a certificate failure; success is judged only by error staying blank.
        /// </summary>
        protected void SetX509Cert(uint myCardHandle, string pin, ref string error)
        {
            byte[] outdata;
            var x5 = new PIVObject();

            var oid = Encoding.ASCII.GetBytes("2.16.840.1.101.3.7.2.1.1");
            x5.SzLabel = "X.509 Certificate for PIV Authentication";
            Array.Copy(oid, x5.SzOID, oid.Length);
            // The OID length comes from the string's character count, which equals the ASCII byte
            // count copied into SzOID.
            x5.SzOIDLen = (uint)"2.16.840.1.101.3.7.2.1.1".Length;
            x5.PINProtected = true;
            x5.Available = false;
            error = "";

            ReadPIVObjData(myCardHandle, x5, out outdata, ref error);

            if (string.IsNullOrWhiteSpace(error))
            {
                X509Cert = outdata;
            }
            else
            {
                throw new PIVException("Failed getting X509 Cert:" + error)
                {
                    ExceptionNumber = (int)PIVErrorNumber.ExtractX509CertError
                };
            }
        }
        /// <summary>
        /// Does not clear error itself; inside ValidateCard it follows SetFingerprint, which resets
        /// it, so a leftover message would be reported as a CHUID failure.
        /// </summary>
        protected void SetChuidFascn(uint myCardHandle, ref string error)
        {

            var guid = new ChUID();
            byte[] outdata;
            var chuid = new PIVObject();

            var oid = Encoding.ASCII.GetBytes("2.16.840.1.101.3.7.2.48.0");
            chuid.SzLabel = "Card Holder Unique Identifier";
            Array.Copy(oid, chuid.SzOID, oid.Length);
            chuid.SzOIDLen = (uint)"2.16.840.1.101.3.7.2.48.0".Length;
            chuid.PINProtected = true;
            chuid.Available = false;
            this.ReadPIVObjData(myCardHandle, chuid, out outdata, ref error);
            if (string.IsNullOrWhiteSpace(error))
            {
                try
                {
                    // Thrown inside the try, so the catch below rewraps it: callers see
                    // ExtractChuidFascnError with "CHUID is too short." embedded in the message.
                    if (outdata.Length < 2) { throw new PIVException("CHUID is too short.") { ExceptionNumber = (int)PIVErrorNumber.ChuidTooShort }; }

                    // Byte 1 gives the FASCN length and the value starts at byte 2; for example, a
                    // value of 25 copies bytes 2 through 26. A length running past the buffer
                    // makes Array.Copy throw, which is rewrapped below.
                    Array.Copy(outdata, 2, guid.Fascn, 0, Convert.ToInt16(outdata[1]));
                    ChuidFascn = guid.Fascn;
                }
                catch (Exception ex)
                {
                    throw new PIVException("Failed to extract FASCN from the CHUID:" + ex.Message)
                    {
                        ExceptionNumber = (int)PIVErrorNumber.ExtractChuidFascnError
                    };
                }
            }
            else
            {
                throw new PIVException("Failed to extract the CHUID: " + error)
                {
                    ExceptionNumber = (int)PIVErrorNumber.ExtractChuidError
                };
            }
        }
        /// <summary>
        /// The full object is kept in Fingerprint and a 25-byte FASCN is cut from a fixed offset;
        /// the hex dump of the whole object is written to the console.
        /// </summary>
        protected void SetFingerprint(uint myCardHandle, string pin, ref string error)
        {

            var f = new Fingerprint();
            byte[] outdata;
            var fingerprint = new PIVObject();

            var oid = Encoding.ASCII.GetBytes("2.16.840.1.101.3.7.2.96.16");
            fingerprint.SzLabel = "Card Holder Fingerprints";
            Array.Copy(oid, fingerprint.SzOID, oid.Length);
            fingerprint.SzOIDLen = (uint)"2.16.840.1.101.3.7.2.96.16".Length;
            fingerprint.PINProtected = true;
            fingerprint.Available = false;
            error = "";
            this.ReadPIVObjData(myCardHandle, fingerprint, out outdata, ref error);
            if (string.IsNullOrWhiteSpace(error))
            {
                // Assigned before the length check, so a short object still ends up in Fingerprint
                // even though the call then throws.
                Fingerprint = outdata;
                // 88 is the offset 63 plus the 25 bytes copied below, the least length that keeps
                // the copy inside the buffer.
                if (outdata.Length < 88) { throw new PIVException("Fingerprint is too short.") { ExceptionNumber = (int)PIVErrorNumber.FingerprintTooShort }; }

                Array.Copy(outdata, 63, f.Fascn, 0, 25);
                FingerprintFascn = f.Fascn;
                var hexString = BerTlv.byteArrayToString(Fingerprint).ToUpper();
                Console.WriteLine("NIST Fingerprint = " + hexString);
            }
            else
            {
                FingerprintFascn = null;
                throw new PIVException("Failed getting Fingerprint:" + error)
                {
                    ExceptionNumber = (int)PIVErrorNumber.ExtractFingerPrintError
                };
            }
        }

        /// <summary>
        /// The same 5000-byte buffer is both the request, with the fixed 7-byte message copied into
        /// its start, and the reply; receivedLen passes in the capacity and comes back as the reply
        /// length.
        /// </summary>
        protected uint ListReaders(ref List<string> readers, ref string error)
        {
            uint verPIV;
            uint pivRet = 32;

            var listBytes = new byte[] { 0x7f, 0x21, 0x04, 0x81, 0x00, 0x90, 0x00 };
            const uint maxListSz = 5000;
            var received = new byte[maxListSz];
            var receivedLen = maxListSz;
            try
            {
                Array.Copy(listBytes, received, 7);
                pivRet = Win32Functions.pivConnect(1, received, ref receivedLen, out verPIV);

                if (pivRet == 0)
                {
                    // The reply is read as ASCII names separated by NUL characters.
                    string sReadersList = Encoding.ASCII.GetString(received, 0, (int)receivedLen);

                    // Splitting on NUL leaves empty strings from the list terminator; the length
                    // check below drops them.
                    string[] readerList = sReadersList.Split('\0');
                    for (int i = 0; i < readerList.Length; i++)
                    {
                        if (readerList[i].Length > 0) readers.Add(readerList[i]);
                    }
                }

            }
            catch (Exception)
            {
                // Any exception from the native call is reported as code 99, which GetErrorMsg has
                // no case for and maps to "PIV_UNKNOWN".
                return 99;
            }

            return pivRet;
        }
        /// <summary>
        /// An empty reader name skips the native call and returns 0 with CardHandle 0, which
        /// callers treat as a successful connect.
        /// </summary>
        protected uint Connect(out uint CardHandle, string sReader, ref string error)
        {
            uint pivRet = 0;

            CardHandle = 0;

            uint sz = 0;
            byte[] pInBytes = null;

            if (sReader.Length > 0)
            {
                // The request length is the reader name plus 7 fixed bytes. For "Reader" (6
                // characters) sz is 13: byte 2 holds 10, byte 4 holds 6, the name fills bytes 5 to
                // 10, and the last two bytes go at 11 and 12.
                sz = (uint)(2 + 3 + sReader.Length + 2);
                pInBytes = new byte[sz];
                pInBytes[0] = 0x7f;
                pInBytes[1] = 0x21;
                pInBytes[2] = (byte)(sz - 3);
                pInBytes[3] = 0x81;
                pInBytes[4] = (byte)(sReader.Length);
                var readerBytes = Encoding.ASCII.GetBytes(sReader);
                Array.Copy(readerBytes, 0, pInBytes, 5, readerBytes.Length);
                pInBytes[sz - 2] = 0x90;
                pInBytes[sz - 1] = 0x00;
                pivRet = Win32Functions.pivConnect(1, pInBytes, ref sz, out CardHandle);
            }

            return pivRet;
        }
        protected void ReleaseCard(uint CardHandle)
        {
            Win32Functions.pivLogoutOfCardApplication(CardHandle);
            Win32Functions.pivDisconnect(CardHandle);
        }
        /// <summary>
        /// Queries twice: the first call has no buffer and is expected to return 20
        /// (PIV_INSUFFICIENT_BUFFER) with sz set; the second call fills a buffer of that size.
        /// </summary>
        protected uint SelectCardApplication(uint CardHandle, ref string error)
        {
            uint pivRet = 32;
            var application = new byte[] { 0xA0, 0x00, 0x00, 0x03, 0x08, 0x00, 0x00, 0x10, 0x00, 0x01, 0x00 };
            byte[] pOutBytes;
            uint sz = 0;

            pivRet = Win32Functions.pivSelectCardApplication(CardHandle, application, 0x0B, null, ref sz);

            if (pivRet == 20)
            {
                pOutBytes = new byte[sz];
                pivRet = Win32Functions.pivSelectCardApplication(CardHandle, application, 0x0B, pOutBytes, ref sz);
                if (pivRet != 0) error = this.GetErrorMsg(pivRet);
            }
            else error = this.GetErrorMsg(pivRet);

            return pivRet;
        }
        protected uint LogIntoCardApplication(uint CardHandle, string sPin, ref string error)
        {
            uint pivRet = 32;
            error = "";
            byte[] pInBytes = null;
            uint pInSz = 0;
            int theLen = 0;

            // An empty PIN returns 32 without calling the card; a null PIN makes
            // Encoding.ASCII.GetBytes throw ArgumentNullException.
            if (sPin == string.Empty)
            {
                pivRet = 32;
                error = this.GetErrorMsg(pivRet);
                return pivRet;
            }

            var pinBytes = Encoding.ASCII.GetBytes(sPin);
            theLen = pinBytes.Length;
            pInSz = 0x0F;
            pInBytes = new byte[pInSz];

            pInBytes[0] = 0x67;
            pInBytes[1] = 0x0D;
            pInBytes[2] = 0x81;
            pInBytes[3] = 0x08;

            pInBytes[4] = 0xFF;
            pInBytes[5] = 0xFF;
            pInBytes[6] = 0xFF;
            pInBytes[7] = 0xFF;
            pInBytes[8] = 0xFF;
            pInBytes[9] = 0xFF;
            pInBytes[10] = 0xFF;
            pInBytes[11] = 0xFF;
            pInBytes[12] = 0x83;
            pInBytes[13] = 0x01;
            pInBytes[14] = 0x80;
            // The PIN overlays the 0xFF fill starting at index 4; a 6-digit PIN occupies indices 4
            // to 9 and leaves indices 10 and 11 as 0xFF.
            Array.Copy(pinBytes, 0, pInBytes, 4, theLen);

            pivRet = Win32Functions.pivLogIntoCardApplication(CardHandle, pInBytes, pInSz);

            if (pivRet != 0)
            {
                error = this.GetErrorMsg(pivRet);
            }
            return pivRet;
        }
        /// <summary>
        /// Builds the same 15-byte request as LogIntoCardApplication and differs only in the final
        /// byte, 0x00 instead of 0x80.
        /// </summary>
        protected uint LogIntoCardApplicationGlobal(uint CardHandle, string sPin, ref string error)
        {
            uint pivRet = 32;
            error = "";
            byte[] pInBytes = null;
            uint pInSz = 0;
            int theLen = 0;

            if (sPin == string.Empty)
            {
                pivRet = 32;
                error = this.GetErrorMsg(pivRet);
                return pivRet;
            }

            var pinBytes = Encoding.ASCII.GetBytes(sPin);
            theLen = pinBytes.Length;
            pInSz = 0x0F;
            pInBytes = new byte[pInSz];

            pInBytes[0] = 0x67;
            pInBytes[1] = 0x0D;
            pInBytes[2] = 0x81;
            pInBytes[3] = 0x08;

            pInBytes[4] = 0xFF;
            pInBytes[5] = 0xFF;
            pInBytes[6] = 0xFF;
            pInBytes[7] = 0xFF;
            pInBytes[8] = 0xFF;
            pInBytes[9] = 0xFF;
            pInBytes[10] = 0xFF;
            pInBytes[11] = 0xFF;
            pInBytes[12] = 0x83;
            pInBytes[13] = 0x01;
            pInBytes[14] = 0x00;
            Array.Copy(pinBytes, 0, pInBytes, 4, theLen);

            pivRet = Win32Functions.pivLogIntoCardApplication(CardHandle, pInBytes, pInSz);

            if (pivRet != 0)
            {
                error = this.GetErrorMsg(pivRet);
            }
            return pivRet;
        }
        /// <summary>
        /// Probes with no output buffer and treats codes 10, 5, 11 and 9 as absent; any other code,
        /// including 20 for a buffer-too-small reply, counts as present and is written to
        /// pivObject.Available.
        /// </summary>
        protected bool FindObject(uint CardHandle, PIVObject pivObject)
        {
            var retValue = false;
            uint pivRet = 32;
            uint outSz = 0;
            byte[] pOutBytes = null;
            var originalSize = pivObject.SzOIDLen;

            pivRet = Win32Functions.pivGetData(CardHandle, pivObject.SzOID, pivObject.SzOIDLen, pOutBytes, ref outSz);
            if (pivRet == 10 ||
                pivRet == 5 ||
                pivRet == 11 ||
                pivRet == 9)
                retValue = false;
            else
                retValue = true;
            pivObject.Available = retValue;
            return retValue;
        }
        /// <summary>
        /// Appends to outObjets only the objects FindObject reports present, and also leaves
        /// Available set on every object in availableObjects.
        /// </summary>
        protected void ListObjects(uint CardHandle, List<PIVObject> availableObjects, ref List<PIVObject> outObjets)
        {
            foreach (var o in availableObjects)
            {
                if (FindObject(CardHandle, o))
                    outObjets.Add(o);
            }
        }
        /// <summary>
        /// Uses the same two-call sizing as SelectCardApplication; objLabel is set only when the
        /// second read succeeds, which is how ReadPIVObjData tells a certificate read apart.
        /// </summary>
        protected void ReadObject(uint CardHandle, PIVObject pivObject, out byte[] data, ref string error, ref string objLabel)
        {
            uint pivRet = 32;
            uint outSz = 0;
            byte[] pOutBytes = null;
            data = null;

            var originalSize = pivObject.SzOIDLen;
            pivRet = Win32Functions.pivGetData(CardHandle, pivObject.SzOID, pivObject.SzOIDLen, pOutBytes, ref outSz);

            if (pivRet == 20)
            {

                pOutBytes = new byte[outSz + 1];
                pivRet = Win32Functions.pivGetData(CardHandle, pivObject.SzOID, pivObject.SzOIDLen, pOutBytes, ref outSz);
                if (pivRet == 0)
                {
                    // The returned array is one byte longer than outSz, and only outSz bytes are
                    // copied, so its last byte stays zero.
                    data = new byte[outSz + 1];
                    Array.Copy(pOutBytes, data, outSz);
                    objLabel = pivObject.SzLabel;
                }
                else
                {
                    error = this.GetErrorMsg(pivRet);
                }
            }
            else error = this.GetErrorMsg(pivRet);
        }
        /// <summary>
        /// Leaves pivData null when the read fails or returns nothing, so callers must check error
        /// before using it.
        /// </summary>
        protected void ReadPIVObjData(uint cardHandle, PIVObject pivObj, out byte[] pivData, ref string error)
        {
            byte[] outdata = null;
            pivData = null;
            string label = "";

            ReadObject(cardHandle, pivObj, out outdata, ref error, ref label);

            if (outdata != null && outdata.Length != 0)
            {
                if (label.Contains("X.509 Certificate"))
                {
                    var theList = BerTlv.parseTlv(outdata);
                    // First throws when no TLV with tag 0x70 is present, so a certificate object
                    // without that tag fails with InvalidOperationException rather than a
                    // PIVException.
                    var tlv = theList.Where(tlv1 => tlv1.Tag == 0x70).First();
                    // The base Decompress returns null on any GZip failure, so a value that is not
                    // compressed is returned as-is.
                    pivData = this.Decompress(tlv.Value);
                    if (pivData == null)
                        pivData = tlv.Value;
                }
                else
                {
                    pivData = outdata;
                }
            }
        }

        /// <summary>
        /// Gives the symbolic name for a library return code; 0 and every code without a case, such
        /// as 99, map to "PIV_UNKNOWN".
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
        #endregion
    }
}

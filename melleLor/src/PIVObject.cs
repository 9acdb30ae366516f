/*
 * Holds the OID buffer, label and PIN and availability flags of a PIV data object, plus two FASC-N
 * prefix tests used by LoadAgency.
 */
using System;
using System.Linq;


namespace melleLor
{
    public class PIVObject
    {
        /// <summary>
        /// Starts as a zero-filled 256-byte buffer; SzOIDLen is stored separately and is never
        /// derived from it or checked against it.
        /// </summary>
        private byte[] szOID = new byte[256];
        private uint szOIDLen;
        private string szLabel;
        private bool bPINProtected;
        private bool bAvailable;

        /// <summary>
        /// Compares only the first 11 bytes with the fixed pattern and ignores later bytes; an
        /// array shorter than 11 bytes makes Array.Copy throw, and the catch passes that on
        /// unchanged.
        /// </summary>
        public bool corpCardFull(byte[] fascnPassed)
        {
            byte[] fascnTemp = new byte[11];
            try
            {
                Array.Copy(fascnPassed, 0, fascnTemp, 0, 11);
                // Compare bcd 9s
                byte[] test = { 0xd4, 0xe7, 0x39, 0xda, 0x73, 0x9c, 0xed, 0x39, 0xce, 0x73, 0x9d };
                if (!fascnTemp.SequenceEqual(test))
                {
                    return false;
                }
                return true;
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Runs the same test on the first 3 bytes, which are also the first 3 bytes of the
        /// corpCardFull pattern, so every full match is also a partial match.
        /// </summary>
        public bool corpCardPart(byte[] fascnPassed)
        {
            byte[] fascnTemp = new byte[3];
            try
            {
                Array.Copy(fascnPassed, 0, fascnTemp, 0, 3);
                byte[] test = { 0xd4, 0xe7, 0x39 };
                if (!fascnTemp.SequenceEqual(test))
                {
                    return false;
                }
                return true;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public byte[] SzOID
        {
            get { return szOID; }
            set { szOID = value; }
        }

        public uint SzOIDLen
        {
            get { return szOIDLen; }
            set { szOIDLen = value; }
        }

        public string SzLabel
        {
            get { return szLabel; }
            set { szLabel = value; }
        }

        public bool PINProtected
        {
            get { return bPINProtected; }
            set { bPINProtected = value; }
        }

        public bool Available
        {
            get { return bAvailable; }
            set { bAvailable = value; }
        }
    }
}

/*
 * Simulates PIV card access without a reader. Reader listing, card verification and card loading
 * are driven by the public throwException counter, so callers can force each failure path in turn.
 * VerifyCard increments the counter on every call, so the number of earlier verifications decides
 * which later step throws; GetReaderInfo and LoadCard only read it. Nonzero simulated return codes
 * go through CheckForSuccess, which turns them into PIVException types numbered with the code. A
 * LoadCard call with no failure fills the inherited Fingerprint, IsValidated and X509Cert with
 * placeholder data.
 */
using System;
using System.Collections.Generic;

namespace melleLor
{
	/// <summary>
	/// Inherits Abstract Class PIVOperationsBase and simulates a PIV card action for authentication use in the ezPIV application.  
	/// </summary>
	public class MockPIVOperations : PIVOperationsBase
    {
        /// <summary>
        /// Index into the four mock reader names; the default 1 selects "Second reader Mock", and a
        /// value outside 0–3 makes the list indexer throw.
        /// </summary>
        public int selected = 1;
        /// <summary>
        /// Failure switch shared by all methods: 1–3 make GetReaderInfo throw, 4 and 5 (after
        /// VerifyCard's own increment) fail VerifyCard, and 6–8 fail successive LoadCard steps;
        /// other values let calls succeed.
        /// </summary>
        public int throwException = 0;
        /// <summary>
        /// Appears only in the message of the reader exception raised when throwException is 2.
        /// </summary>
        public int errorCode = 2;

        public override IReaderInfo GetReaderInfo()
        {
            if(throwException == 1) throw new PIVConnectionFailureException();
            if (throwException == 2) throw new PIVCardReaderException("EZPIV334: Card Reader error: code = " + errorCode.ToString());

            List<string> readers = new List<string>()
            {
                "Reader 1 mock", 
                "Second reader Mock", 
                "3rd reader mock", 
                "Mock reader 4"
            };
            if(throwException == 3) throw new PIVNoCardInReaderException();
            return new ReaderInfo(readers, readers[selected], selected);
        }

        public override bool VerifyCard(string readerName, string disposition)
        {
            // Because the increment comes before any check, starting from 0 the fourth call fails
            // at the connect step and the fifth at the application step.
            throwException++;
            if (readerName == null) throw new ArgumentNullException("readerName");
            string what = "Attempting to Connect to reader named \"" + readerName + "\".";
            uint r = 0;
            string errMsg = String.Empty;
            if(throwException == 4)
            {
                r = 22;
                errMsg = "PIV_CARD_READER_ERROR";
            }
            // CheckForSuccess either returns true or throws, so this method yields true or an
            // exception.
            if (CheckForSuccess(r, errMsg, what))
            {
                what = "Attempting to locate PIV application on card.";
                if (throwException == 5)
                {
                    r = 8;
                    errMsg = "PIV_AUTHENTICATION_FAILURE";
                }
                return CheckForSuccess(r, errMsg, what);
            }
            else return false;
        }

        public override void LoadCard(string readerName, log4net.ILog logger, string pin, bool logObjects)
        {
            if(readerName == null) throw new ArgumentNullException("readerName");

            // release old (outdated) card pointer
            UnloadCard(readerName);

            uint r = 0;
            string errorMsg = null;
            string what = "Attempting to Connect to reader named \"" + readerName + "\".";
            if(throwException == 6)
            {
                r = 22;
                errorMsg = "PIV_CARD_READER_ERROR";
            }
            if (CheckForSuccess(r, errorMsg, what))
            {
                what = "Attempting to locate PIV application on card.";
                if (throwException == 7)
                {
                    r = 6;
                    errorMsg = "PIV_CARD_APPLICATION_NOT_FOUND";
                }
                CheckForSuccess(r, errorMsg, what);

                what = "Attempting to valid the supplied PIN.";
                if (throwException == 8)
                {
                    r = 8;
                    errorMsg = "PIV_AUTHENTICATION_FAILURE";
                }
                CheckForSuccess(r, errorMsg, what);

                // Placeholder data: only the first byte of each array is set, and the rest stay
                // zero.
                Fingerprint = new byte[130];
                Fingerprint[0] = 0xFF;

                // validate the card
                IsValidated = true;

                // read X509Cert
                X509Cert = new byte[1300];
                X509Cert[0] = 0x70; //certificate tag
            }
        }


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
    }
}

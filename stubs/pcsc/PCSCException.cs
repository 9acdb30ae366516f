// Replacement PC/SC library: the error a failed PC/SC call raises.
using System;

namespace PCSC.Exceptions
{
    /// <summary>
    /// Holds only a message, unlike the library's PCSCException, which also exposes the SCardError
    /// it was built from.
    /// </summary>
    public class PCSCException : Exception
    {
        public PCSCException(long errorCode) : base(Describe(errorCode))
        {
        }

        static string Describe(long code)
        {
            switch (code)
            {
                case 0x8010001D: return "The Smart card resource manager is not running.";
                case 0x8010002E: return "Cannot find a smart card reader.";
                case 0x8010000C: return "The operation requires a smart card, but no smart card is currently in the device.";
                case 0x80100009: return "The specified reader name is not recognized.";
                case 0x8010000A: return "The user-specified timeout value has expired.";
                case 0x80100069: return "The smart card has been removed, so further communication is not possible.";
                default: return string.Format("PC/SC error 0x{0:X8}.", code);
            }
        }
    }
}

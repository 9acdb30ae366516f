using System;
namespace melleLor
{
    /// <summary>
    /// A class for PIVErrors occuring while a card reader reports an error.
    /// </summary>
    public class PIVCardReaderException : PIVException
    {
        /// <summary>
        /// Without a message, the default text is used and ExceptionNumber stays 0, so ExeptionID
        /// reads EZPIV000.
        /// </summary>
        public PIVCardReaderException() : base("A PIV card reader error occured.") { }
        public PIVCardReaderException(string message) : base(message) { }
        public PIVCardReaderException(string message, Exception exception) : base(message, exception) { }

    }
}

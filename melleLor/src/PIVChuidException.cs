using System;
namespace melleLor
{
    /// <summary>
    /// A class for PIVErrors occuring while attempting to read the CHUID data object from the PIV Card.
    /// </summary>
    public class PIVChuidException : PIVException
    {
        /// <summary>
        /// ExceptionNumber is left at 0 unless the thrower sets it after construction.
        /// </summary>
        public PIVChuidException() : base("Failure to read Chuid."){}
        public PIVChuidException(string message) : base(message) {}
        public PIVChuidException(string message, Exception exception) : base(message, exception) {}
    }
}

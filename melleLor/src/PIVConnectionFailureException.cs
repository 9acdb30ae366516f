using System;

namespace melleLor
{
    /// <summary>
    /// A class for PIVErrors occuring during authentication action when the connection to the PIV card fails.
    /// </summary>
    public class PIVConnectionFailureException : PIVException
    {
        /// <summary>
        /// The native operations code throws this for return code 2, setting ExceptionNumber to 2
        /// (EZPIV002).
        /// </summary>
        public PIVConnectionFailureException() : base("PIV Connection Failure") {}
        public PIVConnectionFailureException(string message) : base(message) {}
        public PIVConnectionFailureException(string message, Exception exception) : base(message, exception) {}

    }
}

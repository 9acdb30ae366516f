using System;

namespace melleLor
{
    /// <summary>
    /// A class for PIVErrors occuring during authentication action when a PIV card application is not found.
    /// </summary>
    public class PIVApplicationNotFoundException : PIVException
    {
        /// <summary>
        /// ExceptionNumber stays 0 here, so ExeptionID gives EZPIV000 unless the thrower sets it.
        /// </summary>
        public PIVApplicationNotFoundException() : base("Could not find PIV application on card.") { }
        public PIVApplicationNotFoundException(string message) : base(message) { }
        public PIVApplicationNotFoundException(string message, Exception exception) : base(message, exception) { }

    }
}

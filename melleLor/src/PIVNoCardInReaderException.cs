using System;

namespace melleLor
{
	/// <summary>
	/// A class for PIVErrors occuring during authentication action when a reader is found but no card was detected.
	/// </summary>
	public class PIVNoCardInReaderException : PIVException
    {
        /// <summary>
        /// Thrown once every listed reader has failed verification, so its message covers all
        /// readers, not one.
        /// </summary>
        public PIVNoCardInReaderException() : base("No valid card found in any reader.") { }
        public PIVNoCardInReaderException(string message) : base(message) { }
        public PIVNoCardInReaderException(string message, Exception exception) : base(message, exception) { }
    }
}

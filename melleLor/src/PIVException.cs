using System;
namespace melleLor
{
    /// <summary>
    /// A class for PIVErrors occuring during authentication action in the ezPIV application.  
    /// </summary>
    public class PIVException : Exception
    {
        public int ExceptionNumber { get; set; }
        /// <summary>
        /// The number is zero-padded to three digits, e.g. 2 gives "EZPIV002" and 114 gives
        /// "EZPIV114"; values over 999 just get longer.
        /// </summary>
        public string ExeptionID { get => String.Format("EZPIV{0:D3}", ExceptionNumber); }
        
        public PIVException():base("A PIV card error occurred"){}
        public PIVException(string message):base(message){}
        public PIVException(string message, Exception exception):base(message, exception){}
    }
}

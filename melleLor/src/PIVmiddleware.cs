namespace melleLor
{
    /// <summary>
    /// Defines the <see cref="PIVmiddleware" />.
    /// </summary>
    public static class PIVmiddleware
    {
        /// <summary>
        /// Defines the PCSC.
        /// </summary>
        public const string PCSC = "PCSC";

        /// <summary>
        /// Defines the NIST.
        /// </summary>
        public const string NIST = "NIST";

        /// <summary>
        /// Defines the PKCS15.
        /// </summary>
        public const string PKCS15 = "PKCS15";
    }
}

namespace melleLor
{
    /// <summary>
    /// Defines the <see cref="ECCtype" />.
    /// </summary>
    public static class ECCtype
    {
        /// <summary>
        /// Defines the FP.
        /// </summary>
        public const string FP = "FP";

        /// <summary>
        /// Defines the GUID.
        /// </summary>
        public const string GUID = "GUID";
    }
}

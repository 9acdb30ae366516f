namespace melleLor
{
    /// <summary>
    /// Different agency fascn code numbers used for DoD CACS.
    /// </summary>
    /// <remarks>
    /// Federal is default.
    /// NonFederal are contractors.
    /// </remarks>
    public enum FascnAgencyCodes
    {
        /// <summary>
        /// Federal Agency fascn code.
        /// </summary>
        AgencyFederal = 0,

        /// <summary>
        /// NonFederal Agency fascn code.
        /// </summary>
        AgencyNonFederal = 1,

        /// <summary>
        /// 14 nines Agency fascn code for VA.
        /// </summary>
        Agency14Nines = 2,
    }
}

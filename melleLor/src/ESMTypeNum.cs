namespace melleLor
{
    /// <summary>
    /// Defines the <see cref="ESMTypeNum" />.
    /// </summary>
    public enum ESMTypeNum
    {
        /// <summary>
        /// Defines the Racf.
        /// </summary>
        Racf = 0,

        /// <summary>
        /// Defines the TopSecret.
        /// </summary>
        TopSecret = 1,

        /// <summary>
        /// Defines the Acf2.
        /// </summary>
        Acf2 = 2,
    }
}

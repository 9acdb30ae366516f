namespace melleLor
{
    /// <summary>
    /// The PIV_Bool values Win32Functions.pivConnect takes.
    /// </summary>
    public static class PIVInterfaceType
    {
        /// <summary>Connects with PIN caching left on.</summary>
        public const byte Connect = 0;
    }
}

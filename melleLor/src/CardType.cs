namespace melleLor
{
    /// <summary>
    /// CardType that are availble based on ISO 7816 specification.
    /// </summary>
    /// <remarks>
    /// Found directly in Supported Features on the ISO 7816 card.
    /// </remarks>
     public enum CardType
         {
        /// <summary>
        /// Card that is from PIV, non-one.
        /// </summary>
        PIVCard = 0,

        /// <summary>
        /// Card that is from PIVI.
        /// </summary>
        PIVICard = 1,

        /// <summary>
        /// Card that is from PIVC.
        /// </summary>
        PIVCCard = 2,

        /// <summary>
        /// Card that is from an unknown family.
        /// </summary>
        PIVUnknown = 3,
    }

}

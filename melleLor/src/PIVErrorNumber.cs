namespace melleLor
{
    /// <summary>
    /// Error numbers defined for PIV exceptions.
    /// </summary>
    public enum PIVErrorNumber
    {
        /// <summary>
        /// Incorrect password enterd on PIV smartcard.
        /// </summary>
        InvalidPIVcardPIN = 113,

        /// <summary>
        ///  Occurs when unable to extract the pivcert.in pcsc middleware x509 certificate.
        /// </summary>
        ExtractX509CertError = 114,

        /// <summary>
        /// Occurs when unable to retrieve the pivcert.in pcsc middleware fingerprint.
        /// </summary>
        ExtractFingerPrintError = 115,

        /// <summary>
        ///  Occurs when unable to extract the fascn.
        /// </summary>
        CompareFascnError = 116,

        /// <summary>
        /// Occurs when unable to retrieve a chuid.
        /// </summary>
        ExtractChuidError = 117,

        /// <summary>
        ///  Occurs when unable to derive the x509 that was used to sign the message.
        /// </summary>
        Extractx509ByIdFailure = 118,

        /// <summary>
        /// Occurs when the blocked pin is retrieved.
        /// </summary>
        BlockedPIN = 149,

        /// <summary>
        /// Occurs when a non-pivcard is inserted into the reader.
        /// </summary>
        NonPIVcardInserted = 195,

        /// <summary>
        ///  Occurs when unable to locate required binaries.
        /// </summary>
        ExeIsMissing = 203,

        /// <summary>
        /// Occurs when the service discovery mapping failes for ramm3 and other configurations.
        /// </summary>
        DiscoveryError = 302,

        /// <summary>
        /// If the reader that was chosen as the CAC reader does not exist in the list of available readers, you'll end up with this error.
        /// </summary>
        ReaderNotInListError = 400,

        /// <summary>
        ///  Occurs when unable to retrieve piv.in pcsc middleware chuid guid fascn.
        /// </summary>
        ExtractChuidFascnError = 500,

        /// <summary>
        ///  Occurs when returned middleware fingerprint is incorrect length.
        /// </summary>
        FingerprintTooShort = 501,

        /// <summary>
        ///  Occurs when returned middleware chuid is incorrect length.
        /// </summary>
        ChuidTooShort = 502,

        /// <summary>
        ///  Occurs when the certificate is revoked.
        /// </summary>
        Revoked = 503,

        /// <summary>
        ///  Occurs when the signature is invalid.
        /// </summary>
        SignatureInvalid = 504,

        /// <summary>
        /// Catch all exception to display when generic error occurs.
        /// </summary>
        CatchAll = 999,
    }
}

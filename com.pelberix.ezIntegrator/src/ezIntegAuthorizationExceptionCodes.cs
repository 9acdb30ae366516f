/*
 * Holds named authorization return codes as static readonly ints, with the same values as the
 * matching public constants on ezIntegAuthorization but no success code.
 */
namespace com.pelberix.ezIntegrator
{
    public struct ezIntegAuthorizationExceptionCodes
    {
        /// <summary>Authorization Return Codes</summary>

        public static readonly int EZINTEG_USER_NOT_DEFINED_TO_RACF = 528388;
        public static readonly int EZINTEG_RESOURCE_NOT_PROTECTED = 263172;
        public static readonly int EZINTEG_USER_NOT_AUTHORIZED_BY_RACF = 526336;
        public static readonly int EZINTEG_RACF_OR_CLASS_NOT_ACTIVE = 263168;
        public static readonly int EZINTEG_CDT_OR_RACF_ROUTER_ENTRY_MISSING = 262144;
    }
}

/*
 * Shared status values: an invalid-socket marker of -1 and a success code of 0.
 */
namespace com.pelberix.ezIntegrator
{
    public struct ezBaseConsts
    {
        public static readonly int INVALID_SOCKET = -1;
        public static readonly int EZINTEG_SUCCESS = 0;
    }
}

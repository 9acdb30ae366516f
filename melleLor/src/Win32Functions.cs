/*
 * Declares P/Invoke entry points into the native PIV library, all using the cdecl calling
 * convention and returning a uint status code. The calls form a session: pivConnect yields a card
 * handle, pivSelectCardApplication and pivLogIntoCardApplication prepare the card, pivGetData and
 * pivCrypt then work through that handle, and pivLogoutOfCardApplication and pivDisconnect end it.
 * Buffers go across as byte arrays with a separate length, and lengths passed by ref can be
 * written back by the native side. Because the return type is uint, a native -1 arrives as
 * 4294967295, that is uint.MaxValue.
 */
namespace melleLor
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Win32 function imports for PIV.dll
    /// </summary>
    internal class Win32Functions
    {
        /// <summary>
        /// Every import shares this name, so changing it retargets all of them at once. The library
        /// is located when one of these methods is first called, not when the class loads; if it
        /// cannot be found, that call throws DllNotFoundException.
        /// </summary>
        private const string dllName = "PIV.dll";

        /// <summary>
        /// returns PIV Middleware version data as a string.
        /// </summary>
        /// <param name="versionString">version string output.</param>
        /// <returns>uint.</returns>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint pivMiddlewareVersion(out string versionString);

        /// <summary>
        /// Create a session with a card reader.
        /// </summary>
        /// <param name="PIV_Bool">A boolean value to disable pin cache requests.</param>
        /// <param name="description">A pointer to a string that describes the reader to be connected to. If set to NULL the first reader will be used.</param>
        /// <param name="len">length for description string.</param>
        /// <param name="cardHandle">PIV handle to use for reader.</param>
        /// <returns>rc value: 0 is success. -1 failed. -2ish return means redirect stderr and look at what piv is seeing error on. all other errors are defined constants. See piv.h.</returns>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint pivConnect(
            byte PIV_Bool,
            byte[] description,
            ref uint len,
            out uint cardHandle);

        /// <summary>
        /// Disconnect from a card reader.
        /// </summary>
        /// <param name="cardHandle">PIV context handle.</param>
        /// <returns>rc value: 0 is success. -1 failed. -2ish return means redirect stderr and look at what piv is seeing error on. all other errors are defined constants. See piv.h.</returns>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint pivDisconnect(uint cardHandle);

        /// <summary>
        /// Selects the specified application on the card.
        /// </summary>
        /// <param name="cardHandle">PIV context handle.</param>
        /// <param name="appAid">NIST PIV application ID (AID) to be selected, for more details see NIST Special Publication, 800-73-4 Interfaces for Personal Identity Verification.</param>
        /// <param name="aidLen">length of Aid string.</param>
        /// <param name="appProperties">Returns application properties that may include appURL, pivDataObjects, etc.</param>
        /// <param name="propLen">length of properties string.</param>
        /// <returns>rc value: 0 is success. -1 failed. -2ish return means redirect stderr and look at what piv is seeing error on. all other errors are defined constants. See piv.h.</returns>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint pivSelectCardApplication(
            uint cardHandle,
            byte[] appAid,
            uint aidLen,
            byte[] appProperties,
            ref uint propLen);

        /// <summary>
        /// Logs into the currently selected application, using the supplied authenticator. An authenticator may be a PIN, One Time Pin Password (OTP), Password, or a blank date value which will request a card admin key using the standard administration password key.
        /// </summary>
        /// <param name="cardHandle">PIV context handle.</param>
        /// <param name="authenticator">Card authenticator, which may be most be a blank data key, which requests and uses the standard administration password key.</param>
        /// <param name="authLen">length of authenticator.</param>
        /// <returns>rc value: 0 is success. -1 failed. -2ish return means redirect stderr and look at what piv is seeing error on. all other errors are defined constants. See piv.h.</returns>
         [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint pivLogIntoCardApplication(
            uint cardHandle,
            byte[] authenticator,
            uint authLen);

        /// <summary>
        /// Logs out of the currently selected community [default] application.
        /// </summary>
        /// <param name="cardHandle">PIV context handle.</param>
        /// <returns>rc value: 0 is success. -1 failed. -2ish return means redirect stderr and look at what piv is seeing error on. all other errors are defined constants. See piv.h.</returns>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint pivLogoutOfCardApplication(uint cardHandle);

        /// <summary>
        /// Gets data form a PIV data object.
        /// </summary>
        /// <param name="cardHandle">PIV context handle.</param>
        /// <param name="dataIn">PIV data id as NIST PIV data object.</param>
        /// <param name="dataInLen">length of data In.</param>
        /// <param name="dataOut">returns PIV data object.</param>
        /// <param name="dataOutLen">length of data object out.</param>
        /// <returns>rc value: 0 is success. -1 failed. -2ish return means redirect stderr and look at what piv is seeing error on. all other errors are defined constants. See piv.h.</returns>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint pivGetData(
            uint cardHandle,
            byte[] dataIn,
            uint dataInLen,
            byte[] dataOut,
            ref uint dataOutLen);

        /// <summary>
        /// Perform cryptographic operations.
        /// </summary>
        /// <param name="cardHandle">PIV context handle.</param>
        /// <param name="algoID">algorithm ID to choose appropriate method to apply to incoming material.</param>
        /// <param name="keyReference">key reference as defined in the PIV or PIVI spec.</param>
        /// <param name="algoInputBuffer">input contents to be used in the algorithm selected.</param>
        /// <param name="algoInputBufferLen">algorithm input length.</param>
        /// <param name="algoOutput">algorithm output result.</param>
        /// <param name="algoOutputLen">algorithm output length.</param>
        /// <returns>rc value: 0 is success. -1 failed. -2ish return means redirect stderr and look at what piv is seeing error on. all other errors are defined constants. See piv.h.</returns>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint pivCrypt(
            uint cardHandle,
            byte algoID,
            byte keyReference,
            byte[] algoInputBuffer,
            uint algoInputBufferLen,
            byte[] algoOutput,
            uint algoOutputLen);
    }
}

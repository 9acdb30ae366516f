// Replacement PC/SC library (stand-in for the wrapper the card program was written against):
// the calls into Debian's libpcsclite. On 64-bit Linux pcsc-lite's DWORD, LONG and handles are
// C longs, 8 bytes wide, hence IntPtr throughout.
using System;
using System.Runtime.InteropServices;

namespace PCSC.Utils
{
    public static class SCardNative
    {
        const string Lib = "libpcsclite.so.1";

        public const int MaxAtrSize = 33;
        public const long Timeout = 0x8010000A;
        public const long NoReadersAvailable = 0x8010002E;
        public const int StateChanged = 0x0002;
        public const int StateEmpty = 0x0010;
        public const int StatePresent = 0x0020;

        [StructLayout(LayoutKind.Sequential)]
        public struct ReaderState
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string Reader;
            public IntPtr UserData;
            public IntPtr CurrentState;
            public IntPtr EventState;
            public IntPtr AtrLength;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxAtrSize)]
            public byte[] Atr;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IoRequest
        {
            public IntPtr Protocol;
            public IntPtr PciLength;
        }

        [DllImport(Lib)]
        public static extern IntPtr SCardEstablishContext(IntPtr scope, IntPtr reserved1, IntPtr reserved2, out IntPtr context);

        [DllImport(Lib)]
        public static extern IntPtr SCardReleaseContext(IntPtr context);

        [DllImport(Lib)]
        public static extern IntPtr SCardListReaders(IntPtr context, byte[] groups, byte[] readers, ref IntPtr readersLength);

        [DllImport(Lib)]
        public static extern IntPtr SCardConnect(IntPtr context, [MarshalAs(UnmanagedType.LPStr)] string reader, IntPtr shareMode, IntPtr preferredProtocols, out IntPtr card, out IntPtr activeProtocol);

        [DllImport(Lib)]
        public static extern IntPtr SCardDisconnect(IntPtr card, IntPtr disposition);

        [DllImport(Lib)]
        public static extern IntPtr SCardTransmit(IntPtr card, ref IoRequest sendPci, byte[] sendBuffer, IntPtr sendLength, IntPtr receivePci, byte[] receiveBuffer, ref IntPtr receiveLength);

        [DllImport(Lib)]
        public static extern IntPtr SCardGetStatusChange(IntPtr context, IntPtr timeout, [In, Out] ReaderState[] states, IntPtr count);

        /// <summary>The 32-bit result code a call returned in its LONG.</summary>
        public static long Code(IntPtr result)
        {
            return result.ToInt64() & 0xFFFFFFFFL;
        }

        /// <summary>Throws a PCSCException unless the call succeeded.</summary>
        public static void Check(IntPtr result)
        {
            long code = Code(result);
            // Every failing code gives a plain PCSCException here. pcsc-sharp's own error check
            // throws more specific subclasses for some codes, such as a removed card or an
            // unavailable reader.
            if (code != 0) throw new Exceptions.PCSCException(code);
        }
    }
}

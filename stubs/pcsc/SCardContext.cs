// Replacement PC/SC library (stand-in for the wrapper the card program was written against):
// the resource manager context, reader list and reader status, through libpcsclite.
using System;
using System.Text;
using PCSC.Exceptions;
using PCSC.Utils;

namespace PCSC
{
    public enum SCardScope { System = 2 }

    public enum SCardShareMode { Shared = 2 }

    [Flags]
    public enum SCardProtocol { T0 = 1, T1 = 2, Any = T0 | T1 }

    public enum SCardReaderDisposition { Leave = 0, Reset = 1 }

    public interface IContextFactory
    {
        ISCardContext Establish(SCardScope scope);
    }

    public interface ISCardContext : IDisposable
    {
        IntPtr Handle { get; }
        string[] GetReaders();
        ReaderStatus GetReaderStatus(string readerName);
    }

    public class ReaderStatus
    {
        public byte[] Atr { get; internal set; }
    }

    public class ContextFactory : IContextFactory
    {
        static readonly ContextFactory instance = new ContextFactory();

        public static IContextFactory Instance { get { return instance; } }

        public ISCardContext Establish(SCardScope scope)
        {
            return new SCardContext(scope);
        }
    }

    public class SCardContext : ISCardContext
    {
        public IntPtr Handle { get; private set; }

        public SCardContext(SCardScope scope)
        {
            IntPtr handle;
            SCardNative.Check(SCardNative.SCardEstablishContext((IntPtr)(int)scope, IntPtr.Zero, IntPtr.Zero, out handle));
            Handle = handle;
        }

        /// <summary>The readers' names; none when no reader is attached.</summary>
        public string[] GetReaders()
        {
            IntPtr length = IntPtr.Zero;
            IntPtr rc = SCardNative.SCardListReaders(Handle, null, null, ref length);
            if (SCardNative.Code(rc) == SCardNative.NoReadersAvailable) return new string[0];
            SCardNative.Check(rc);
            byte[] names = new byte[length.ToInt64()];
            SCardNative.Check(SCardNative.SCardListReaders(Handle, null, names, ref length));
            return Encoding.ASCII.GetString(names, 0, (int)length.ToInt64()).Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public ReaderStatus GetReaderStatus(string readerName)
        {
            SCardNative.ReaderState[] states = { new SCardNative.ReaderState { Reader = readerName, Atr = new byte[SCardNative.MaxAtrSize] } };
            SCardNative.Check(SCardNative.SCardGetStatusChange(Handle, IntPtr.Zero, states, (IntPtr)1));
            byte[] atr = new byte[states[0].AtrLength.ToInt64()];
            Array.Copy(states[0].Atr, atr, atr.Length);
            return new ReaderStatus { Atr = atr };
        }

        public void Dispose()
        {
            if (Handle != IntPtr.Zero)
            {
                SCardNative.SCardReleaseContext(Handle);
                Handle = IntPtr.Zero;
            }
        }
    }
}

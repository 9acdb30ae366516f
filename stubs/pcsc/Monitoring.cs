// Replacement PC/SC library (stand-in for the wrapper the card program was written against):
// watches a reader and raises an event when a card is inserted or removed.
using System;
using System.Threading;
using PCSC.Utils;

namespace PCSC.Monitoring
{
    public class CardStatusEventArgs : EventArgs
    {
        public string ReaderName { get; private set; }

        public CardStatusEventArgs(string readerName)
        {
            ReaderName = readerName;
        }
    }

    public class SCardMonitor
    {
        readonly IContextFactory factory;
        readonly SCardScope scope;

        public event EventHandler<CardStatusEventArgs> CardInserted;
        public event EventHandler<CardStatusEventArgs> CardRemoved;

        public SCardMonitor(IContextFactory factory, SCardScope scope)
        {
            this.factory = factory;
            this.scope = scope;
        }

        /// <summary>Watches the reader from a background thread that waits on the resource manager.</summary>
        public void Start(string readerName)
        {
            new Thread(() => Watch(readerName)) { IsBackground = true }.Start();
        }

        void Watch(string readerName)
        {
            using (ISCardContext context = factory.Establish(scope))
            {
                SCardNative.ReaderState[] states = { new SCardNative.ReaderState { Reader = readerName, Atr = new byte[SCardNative.MaxAtrSize] } };
                bool first = true;
                while (true)
                {
                    // A wait of a second at a time lets the process end while it watches.
                    IntPtr rc = SCardNative.SCardGetStatusChange(context.Handle, (IntPtr)(first ? 0 : 1000), states, (IntPtr)1);
                    if (SCardNative.Code(rc) == SCardNative.Timeout) continue;
                    SCardNative.Check(rc);
                    int before = states[0].CurrentState.ToInt32(), now = states[0].EventState.ToInt32();
                    if (!first && (now & SCardNative.StatePresent) != 0 && (before & SCardNative.StatePresent) == 0 && CardInserted != null)
                        CardInserted(this, new CardStatusEventArgs(readerName));
                    if (!first && (now & SCardNative.StateEmpty) != 0 && (before & SCardNative.StateEmpty) == 0 && CardRemoved != null)
                        CardRemoved(this, new CardStatusEventArgs(readerName));
                    states[0].CurrentState = (IntPtr)(now & ~SCardNative.StateChanged);
                    first = false;
                }
            }
        }
    }
}

// Replacement PC/SC library (stand-in for the wrapper the card program was written against):
// ISO 7816 command and response APDUs and a reader connection that transmits them.
using System;
using System.Collections.Generic;
using System.Linq;
using PCSC.Utils;

namespace PCSC.Iso7816
{
    /// <summary>Case 3: header, Lc and data; case 6: the same with extended lengths and an Le.</summary>
    public enum IsoCase { ShortEncoded_Case_3 = 3, ExtendedEncoded_Case_6 = 6 }

    /// <summary>
    /// Only four instructions are defined here, while the library's InstructionCode enum names many
    /// more ISO 7816-4 instructions.
    /// </summary>
    public enum InstructionCode : byte { Verify = 0x20, SelectFile = 0xA4, GetResponse = 0xC0, GetData = 0xCB }

    public class CommandApdu
    {
        public IsoCase Case { get; private set; }
        public SCardProtocol Protocol { get; private set; }
        public byte CLA { get; set; }
        public InstructionCode Instruction { get; set; }
        public byte P1 { get; set; }
        public byte P2 { get; set; }
        public byte[] Data { get; set; }
        /// <summary>Expected response length, sent only when set (0 asks for the most).</summary>
        public int? Le { get; set; }

        public CommandApdu(IsoCase isoCase, SCardProtocol protocol)
        {
            Case = isoCase;
            Protocol = protocol;
        }

        /// <summary>
        /// No length is checked against the case here. A short case with 256 data bytes writes Lc
        /// as 0x00, and an Le set on case 3 is still appended. pcsc-sharp's CommandApdu instead
        /// treats such an APDU as invalid and throws.
        /// </summary>
        public byte[] ToArray()
        {
            byte[] data = Data ?? new byte[0];
            List<byte> apdu = new List<byte> { CLA, (byte)Instruction, P1, P2 };
            if (Case == IsoCase.ExtendedEncoded_Case_6)
            {
                apdu.AddRange(new byte[] { 0, (byte)(data.Length >> 8), (byte)data.Length });
                apdu.AddRange(data);
                int le = Le ?? 0;
                apdu.AddRange(new byte[] { (byte)(le >> 8), (byte)le });
            }
            else
            {
                apdu.Add((byte)data.Length);
                apdu.AddRange(data);
                if (Le.HasValue) apdu.Add((byte)Le.Value);
            }
            return apdu.ToArray();
        }
    }

    public class ResponseApdu
    {
        public byte[] FullApdu { get; private set; }
        public int DataSize { get { return FullApdu.Length - 2; } }
        public bool HasData { get { return DataSize > 0; } }
        public byte SW1 { get { return FullApdu[FullApdu.Length - 2]; } }
        public byte SW2 { get { return FullApdu[FullApdu.Length - 1]; } }

        public ResponseApdu(byte[] fullApdu)
        {
            FullApdu = fullApdu;
        }

        public byte[] GetData()
        {
            return FullApdu.Take(DataSize).ToArray();
        }
    }

    /// <summary>Every answer to one command: the first, then one per GET RESPONSE.</summary>
    public class Response
    {
        readonly List<ResponseApdu> parts = new List<ResponseApdu>();

        public int Count { get { return parts.Count; } }
        public ResponseApdu this[int index] { get { return parts[index]; } }
        public byte SW1 { get { return parts.Last().SW1; } }
        public byte SW2 { get { return parts.Last().SW2; } }
        public int StatusWord { get { return (SW1 << 8) | SW2; } }

        internal void Add(ResponseApdu part)
        {
            parts.Add(part);
        }

        /// <summary>The data of all parts joined, or null when none has data.</summary>
        public byte[] GetData()
        {
            if (!parts.Any(p => p.HasData)) return null;
            return parts.SelectMany(p => p.GetData()).ToArray();
        }
    }

    public class IsoReader : IDisposable
    {
        readonly ISCardContext context;
        readonly bool releaseContextOnDispose;
        IntPtr card = IntPtr.Zero;

        public SCardProtocol ActiveProtocol { get; private set; }

        public IsoReader(ISCardContext context, bool releaseContextOnDispose = false)
        {
            this.context = context;
            this.releaseContextOnDispose = releaseContextOnDispose;
        }

        public IsoReader(ISCardContext context, string readerName, SCardShareMode mode, SCardProtocol protocol, bool releaseContextOnDispose = true)
            : this(context, releaseContextOnDispose)
        {
            Connect(readerName, mode, protocol);
        }

        public void Connect(string readerName, SCardShareMode mode, SCardProtocol protocol)
        {
            if (card != IntPtr.Zero) Disconnect(SCardReaderDisposition.Leave);
            IntPtr handle, active;
            SCardNative.Check(SCardNative.SCardConnect(context.Handle, readerName, (IntPtr)(int)mode, (IntPtr)(int)protocol, out handle, out active));
            card = handle;
            ActiveProtocol = (SCardProtocol)active.ToInt32();
        }

        public void Disconnect(SCardReaderDisposition disposition)
        {
            if (card == IntPtr.Zero) return;
            SCardNative.SCardDisconnect(card, (IntPtr)(int)disposition);
            card = IntPtr.Zero;
        }

        /// <summary>
        /// Sends the command and follows 61xx with GET RESPONSE and 6Cxx with the right Le,
        /// keeping every answer as one part of the response.
        /// </summary>
        public Response Transmit(CommandApdu command)
        {
            Response response = new Response();
            byte[] apdu = command.ToArray();
            while (true)
            {
                ResponseApdu part = new ResponseApdu(TransmitRaw(apdu));
                response.Add(part);
                if (part.SW1 == 0x61)
                    apdu = new byte[] { command.CLA, (byte)InstructionCode.GetResponse, 0, 0, part.SW2 };
                else if (part.SW1 == 0x6C)
                    apdu = new CommandApdu(command.Case, command.Protocol) { CLA = command.CLA, Instruction = command.Instruction, P1 = command.P1, P2 = command.P2, Data = command.Data, Le = part.SW2 }.ToArray();
                else
                    return response;
            }
        }

        byte[] TransmitRaw(byte[] apdu)
        {
            SCardNative.IoRequest sendPci = new SCardNative.IoRequest { Protocol = (IntPtr)(int)ActiveProtocol, PciLength = (IntPtr)(2 * IntPtr.Size) };
            byte[] buffer = new byte[65538];
            IntPtr length = (IntPtr)buffer.Length;
            SCardNative.Check(SCardNative.SCardTransmit(card, ref sendPci, apdu, (IntPtr)apdu.Length, IntPtr.Zero, buffer, ref length));
            return buffer.Take((int)length.ToInt64()).ToArray();
        }

        public void Dispose()
        {
            Disconnect(SCardReaderDisposition.Leave);
            if (releaseContextOnDispose) context.Dispose();
        }
    }
}

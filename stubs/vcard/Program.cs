// Stand-in for a PIV smart card (a device): a virtual card that connects to vsmartcard's vpcd
// driver inside pcscd and answers the PIV commands the card program and OpenSC send, with the
// key, certificate and identifiers that stubs/setup.sh makes.
// Usage: vcard <folder with card.key, card.der and card.txt> [<vpcd port>]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.OpenSsl;

namespace vcard
{
    class Card
    {
        static readonly byte[] Aid = { 0xA0, 0x00, 0x00, 0x03, 0x08, 0x00, 0x00, 0x10, 0x00, 0x01, 0x00 };
        public static readonly byte[] Atr = { 0x3B, 0x80, 0x01, 0x81 };
        const int MaxTries = 3;

        /// <summary>
        /// A PIV card's CHUID carries a signed value under tag 3E; in this virtual card that
        /// signature is left empty (built in the constructor below).
        /// </summary>
        readonly Dictionary<string, byte[]> objects = new Dictionary<string, byte[]>();
        readonly RsaEngine rsa = new RsaEngine();
        readonly string pin;
        int triesLeft = MaxTries;
        bool verified;
        byte[] pending = new byte[0];
        List<byte> chain = new List<byte>();

        public Card(string folder)
        {
            Dictionary<string, string> info = File.ReadAllLines(Path.Combine(folder, "card.txt"))
                .Select(l => l.Split(' ')).ToDictionary(f => f[0], f => f[1]);
            pin = info["PIN"];
            object key = new PemReader(File.OpenText(Path.Combine(folder, "card.key"))).ReadObject();
            rsa.Init(false, key is AsymmetricCipherKeyPair ? ((AsymmetricCipherKeyPair)key).Private : (ICipherParameters)key);

            objects["7E"] = Tlv(0x7E, Concat(Tlv(0x4F, Aid), Tlv(0x5F2F, new byte[] { 0x40, 0x00 })));
            objects["5FC102"] = Container(Concat(Tlv(0x30, Hex(info["FASCN"])), Tlv(0x34, Hex(info["GUID"])),
                Tlv(0x35, Encoding.ASCII.GetBytes(info["EXPIRY"])), Tlv(0x3E, new byte[0]), Tlv(0xFE, new byte[0])));
            objects["5FC105"] = Container(Concat(Tlv(0x70, File.ReadAllBytes(Path.Combine(folder, "card.der")), true),
                Tlv(0x71, new byte[] { 0x00 }), Tlv(0xFE, new byte[0])));
        }

        static byte[] Hex(string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
        }

        static byte[] Concat(params byte[][] parts)
        {
            return parts.SelectMany(p => p).ToArray();
        }

        static byte[] Tlv(int tag, byte[] value, bool longLength = false)
        {
            List<byte> tlv = new List<byte>();
            if (tag > 0xFF) tlv.Add((byte)(tag >> 8));
            tlv.Add((byte)tag);
            if (longLength || value.Length > 0xFF) tlv.AddRange(new byte[] { 0x82, (byte)(value.Length >> 8), (byte)value.Length });
            else if (value.Length > 0x7F) tlv.AddRange(new byte[] { 0x81, (byte)value.Length });
            else tlv.Add((byte)value.Length);
            tlv.AddRange(value);
            return tlv.ToArray();
        }

        /// <summary>A data object in its 53 container, always with a two-byte length.</summary>
        static byte[] Container(byte[] content)
        {
            return Tlv(0x53, content, true);
        }

        /// <summary>The TLVs of a BER-encoded string, keyed by tag.</summary>
        static Dictionary<int, byte[]> ParseTlv(byte[] data)
        {
            Dictionary<int, byte[]> result = new Dictionary<int, byte[]>();
            int pos = 0;
            while (pos < data.Length)
            {
                int tag = data[pos++];
                int length = data[pos++];
                if (length == 0x81) length = data[pos++];
                else if (length == 0x82) { length = (data[pos] << 8) | data[pos + 1]; pos += 2; }
                result[tag] = data.Skip(pos).Take(length).ToArray();
                pos += length;
            }
            return result;
        }

        public void Reset()
        {
            verified = false;
            pending = new byte[0];
            chain.Clear();
        }

        public byte[] Process(byte[] apdu)
        {
            byte cla = apdu[0], ins = apdu[1], p1 = apdu[2], p2 = apdu[3];
            byte[] data = new byte[0];
            int? le = null;
            if (apdu.Length == 5)
                le = apdu[4] == 0 ? 256 : apdu[4];
            else if (apdu.Length > 5 && apdu[4] == 0 && apdu.Length >= 7)
            {
                int lc = (apdu[5] << 8) | apdu[6];
                data = apdu.Skip(7).Take(lc).ToArray();
                if (apdu.Length > 7 + lc) le = 65536;
            }
            else if (apdu.Length > 5)
            {
                data = apdu.Skip(5).Take(apdu[4]).ToArray();
                if (apdu.Length > 5 + apdu[4]) le = apdu[5 + apdu[4]] == 0 ? 256 : apdu[5 + apdu[4]];
            }

            switch (ins)
            {
                case 0xA4:
                    if (p1 == 0x04 && data.Length > 0 && data.Length <= Aid.Length && data.SequenceEqual(Aid.Take(data.Length)))
                        return Answer(Tlv(0x61, Concat(Tlv(0x4F, Aid.Skip(5).ToArray()), Tlv(0x79, Tlv(0x4F, Aid.Take(5).ToArray())))), le);
                    return Status(0x6A82);
                case 0xCB:
                    if (p1 != 0x3F || p2 != 0xFF || data.Length < 3 || data[0] != 0x5C) return Status(0x6A80);
                    byte[] found;
                    string tag = BitConverter.ToString(data, 2, data[1]).Replace("-", "");
                    return objects.TryGetValue(tag, out found) ? Answer(found, le) : Status(0x6A82);
                case 0xC0:
                    return Answer(pending, le ?? 256, true);
                case 0x20:
                    return Verify(p2, data);
                case 0x87:
                    chain.AddRange(data);
                    if ((cla & 0x10) != 0) return Status(0x9000);
                    byte[] template = chain.ToArray();
                    chain.Clear();
                    return Authenticate(p1, p2, template, le);
                default:
                    // Every other instruction answers 6D00, so this card lacks the PIV commands
                    // for changing or unblocking the PIN, writing data objects and generating
                    // keys. A blocked PIN therefore stays blocked until the program restarts,
                    // because Reset leaves triesLeft alone.
                    return Status(0x6D00);
            }
        }

        byte[] Verify(byte p2, byte[] data)
        {
            if (p2 != 0x80) return Status(0x6A88);
            if (triesLeft == 0) return Status(0x6983);
            if (data.Length == 0) return Status(verified ? 0x9000 : 0x63C0 | triesLeft);
            string given = Encoding.ASCII.GetString(data.TakeWhile(b => b != 0xFF).ToArray());
            if (given == pin)
            {
                verified = true;
                triesLeft = MaxTries;
                return Status(0x9000);
            }
            verified = false;
            triesLeft--;
            return Status(triesLeft == 0 ? 0x6983 : 0x63C0 | triesLeft);
        }

        /// <summary>GENERAL AUTHENTICATE: the raw RSA-2048 private-key operation of key 9A.</summary>
        byte[] Authenticate(byte algorithm, byte keyReference, byte[] template, int? le)
        {
            // Only algorithm 07 with key 9A is served, and only for a 256-byte challenge. A PIV
            // card also holds keys 9C, 9D and 9E, which answer 6A86 here.
            if (algorithm != 0x07 || keyReference != 0x9A) return Status(0x6A86);
            if (!verified) return Status(0x6982);
            Dictionary<int, byte[]> outer = ParseTlv(template);
            byte[] challenge;
            if (!outer.ContainsKey(0x7C) || !ParseTlv(outer[0x7C]).TryGetValue(0x81, out challenge) || challenge.Length != 256)
                return Status(0x6A80);
            byte[] result = rsa.ProcessBlock(challenge, 0, challenge.Length);
            byte[] block = new byte[256];
            Array.Copy(result, 0, block, 256 - result.Length, result.Length);
            return Answer(Tlv(0x7C, Tlv(0x82, block, true), true), le);
        }

        /// <summary>
        /// Answers with the data: as much as Le asks for, the rest by GET RESPONSE after 61xx;
        /// with no Le all of it comes by GET RESPONSE.
        /// </summary>
        byte[] Answer(byte[] content, int? le, bool continuing = false)
        {
            if (!continuing && le == null)
            {
                pending = content;
                return Status(0x6100 | Math.Min(content.Length, 256) & 0xFF);
            }
            int count = Math.Min(content.Length, le.Value);
            pending = content.Skip(count).ToArray();
            int sw = pending.Length == 0 ? 0x9000 : 0x6100 | Math.Min(pending.Length, 256) & 0xFF;
            return Concat(content.Take(count).ToArray(), Status(sw));
        }

        static byte[] Status(int sw)
        {
            return new byte[] { (byte)(sw >> 8), (byte)sw };
        }
    }

    static class Program
    {
        [DllImport("libc", SetLastError = true)]
        static extern int setsockopt(IntPtr socket, int level, int name, ref int value, int length);

        static int Main(string[] args)
        {
            Card card = new Card(args[0]);
            int port = args.Length > 1 ? int.Parse(args[1]) : 35963;
            while (true)
            {
                try
                {
                    using (TcpClient client = new TcpClient("127.0.0.1", port))
                    {
                        client.NoDelay = true;
                        Console.WriteLine("vcard: inserted in vpcd at 127.0.0.1:{0}", port);
                        Serve(client, card);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("vcard: " + ex.Message);
                }
                Thread.Sleep(500);
            }
        }

        static void Serve(TcpClient client, Card card)
        {
            NetworkStream stream = client.GetStream();
            while (true)
            {
                // vpcd writes length and message separately: without a quick ACK every APDU waits
                // for the delayed ACK.
                int one = 1;
                setsockopt(client.Client.Handle, 6, 12, ref one, sizeof(int));
                byte[] head = Read(stream, 2);
                byte[] message = Read(stream, (head[0] << 8) | head[1]);
                byte[] answer = null;
                if (message.Length == 1)
                {
                    if (message[0] == 0x04) answer = Card.Atr;
                    else card.Reset();
                }
                else
                    answer = card.Process(message);
                if (answer != null)
                {
                    byte[] frame = new byte[] { (byte)(answer.Length >> 8), (byte)answer.Length }.Concat(answer).ToArray();
                    stream.Write(frame, 0, frame.Length);
                }
            }
        }

        static byte[] Read(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0) throw new EndOfStreamException("vpcd closed the connection");
                read += n;
            }
            return buffer;
        }
    }
}

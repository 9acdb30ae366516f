/*
 * Derives the 16-byte cipher key and the Delta value used by Encrypt from an IPv4 address and a
 * port. BySocket parses or resolves the host into four octets and splits the port into two
 * two-digit parts. It writes an 8-byte address record into SockAddr, then calls
 * encryptKey(byte[]), which repeats the four octets to fill the key and computes Delta from the
 * record. ByClientSocket does the same for the local machine's first IPv4 address, and the
 * parameterless encryptKey fills the key with 255 instead.
 */
using System;

using IPAddress = System.Net.IPAddress;
using Dns = System.Net.Dns;

namespace com.pelberix.ezIntegrator
{
    public class EncryptKey
    {
        private const int ENCRYPT_KEY_LENGTH = 16;
        private byte[] m_key = new byte[ENCRYPT_KEY_LENGTH];

        /// <summary>
        /// Only the first 8 bytes are written by BySocket and read by Encrypt.
        /// </summary>
        private byte[] m_saddr = new byte[ENCRYPT_KEY_LENGTH];
        private int m_delta;


        public virtual int Delta { get { return m_delta; } }
        public virtual int getDelta()
        {
            return Delta;
        }



        public virtual byte[] Key { get { return m_key; } }
        public virtual byte[] getKey()
        {
            return Key;
        }



        public virtual byte[] SockAddr { get { return m_saddr; } }
        public virtual byte[] getSockAddr()
        {
            return SockAddr;
        }


        public virtual void encryptKey(byte[] saddr)
        {
            for (int i = 0; i < ENCRYPT_KEY_LENGTH; i = i + 4)
            {
                m_key[i] = saddr[4];
                m_key[i + 1] = saddr[5];
                m_key[i + 2] = saddr[6];
                m_key[i + 3] = saddr[7];
            }
            m_delta = createEncryptionDelta(saddr);
        }

        public virtual void encryptKey()
        {
            for (int i = 0; i < m_key.Length; i++)
                m_key[i] = 255;
            m_delta = createEncryptionDelta(m_key);
        }
        public void BySocket(string host, int port)
        {

            // Pads the port to four digits and splits it: 8080 gives 80 and 80, 443 becomes 0443
            // and gives 4 and 43, and a five-digit port such as 12345 uses only 12 and 34.
            string portAsString = Convert.ToString(port);
            string padding = "";
            int portLength = portAsString.Length;
            if (portLength == 1)
            {
                padding = "000";
            }
            if (portLength == 2)
            {
                padding = "00";
            }
            if (portLength == 3)
            {
                padding = "0";
            }
            string paddedPort = padding + portAsString;

            string tPortString = paddedPort.Substring(0, 2);
            string bPortString = paddedPort.Substring(2, 2);

            int tPort = int.Parse(tPortString);
            int bPort = int.Parse(bPortString);
            SupportClass.Tokenizer hostTokens = new SupportClass.Tokenizer(host, ".");
            int numberOfTokens = hostTokens.Count;

            int a = -1;
            int b = -1;
            int c = -1;
            int d = -1;
            string a_String = null;
            string b_String = null;
            string c_String = null;
            string d_String = null;
            // A dotted host with four parts and no colon is parsed directly; if a part fails to
            // parse, the octets not yet parsed stay -1, which sends the host to DNS below.
            if ((numberOfTokens == 4) && (!host.Contains(":")))
            {
                //Determine if the address is a IP Address is a string.
                //If so, convert it to an integer.
                //If we can not convert it to an interger, send an error.
                string[] composedUrl = host.Split('.');
                a_String = composedUrl[0];
                b_String = composedUrl[1];
                c_String = composedUrl[2];
                d_String = composedUrl[3];
                try
                {
                    a = Int32.Parse(a_String);
                    b = Int32.Parse(b_String);
                    c = Int32.Parse(c_String);
                    d = Int32.Parse(d_String);
                }
                catch (System.Exception)
                {

                }
            }

            // A first octet of 0 also counts as unparsed. Resolution takes the first address
            // returned, and a result containing a colon is replaced by the fixed octets below.
            if ((a <= 0 || a > 255) || (b < 0 || b > 255) || (c < 0 || c > 255) || (d < 0 || d > 255))
            {
                //Check to see if is address is not in the format of x.x.x.x.
                //If so, use DNS API to convert it to an x.x.x.x format.
                IPAddress localIP = null;
                try
                {
                    localIP = Dns.GetHostEntry(host).AddressList[0];
                }
                catch (System.Exception e)
                {
                    throw new System.Exception("Failure to resolve theDNS hostname: " + e.Message);
                }
                string[] eIP = localIP.ToString().Split('/');
                if (eIP.Length > 1)
                    host = eIP[1];
                else
                    host = eIP[0];
                if (host.Contains(":"))
                {
                    a_String = "192";
                    b_String = "168";
                    c_String = "100";
                    d_String = "101";
                }
                else
                {
                    string[] aIP = host.Split('.');
                    a_String = aIP[0];
                    b_String = aIP[1];
                    c_String = aIP[2];
                    d_String = aIP[3];
                }
                a = Int32.Parse(a_String);
                b = Int32.Parse(b_String);
                c = Int32.Parse(c_String);
                d = Int32.Parse(d_String);
            }
            byte addr1 = (byte)a;
            byte addr2 = (byte)b;
            byte addr3 = (byte)c;
            byte addr4 = (byte)d;

            // Record layout: bytes 0 and 1 are fixed at 0 and 2, bytes 2 and 3 hold the two port
            // parts, and bytes 4-7 hold the address octets.
            byte[] SockAddr = this.SockAddr;
            SockAddr[0] = 0;
            SockAddr[1] = 2;
            SockAddr[2] = (byte)tPort;
            SockAddr[3] = (byte)bPort;
            SockAddr[4] = addr1;
            SockAddr[5] = addr2;
            SockAddr[6] = addr3;
            SockAddr[7] = addr4;
            encryptKey(SockAddr);
        }
        public void ByClientSocket(int port)
        {
            IPAddress[] localIPs = Dns.GetHostAddresses(Dns.GetHostName());
            // Used only when the local host reports no IPv4 address; the first IPv4 entry found
            // replaces it.
            string localIP = "192.168.100.101";
            bool searching = true;
            for (int inx = 0; inx < localIPs.Length && searching; inx++)
            {
                if (localIPs[inx].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    localIP = localIPs[inx].ToString();
                    searching = false;
                }
            }
            BySocket(localIP, port);
        }

        private int createEncryptionDelta(byte[] saddr)
        {
            byte[] value = new byte[4];
            value[1] = (byte)(saddr[0] ^ saddr[6]);
            value[0] = (byte)(saddr[1] ^ saddr[7]);
            value[3] = (byte)(saddr[0] ^ saddr[4]);
            value[2] = (byte)(saddr[1] ^ saddr[5]);

            return (((value[3] << 24) & unchecked((int)0xFF000000))
                   | ((value[2] << 16) & 0x00FF0000)
                   | ((value[1] << 8) & 0x0000FF00)
                   | (value[0] & 0x000000FF));


        }


    }
}

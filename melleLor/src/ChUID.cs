/*
 * Holds a header byte, a length byte and a 25-byte array whose setter replaces it wholesale.
 */
namespace melleLor
{
    public class ChUID
    {
        private byte[] fascn = new byte[25];

        public byte Ch_Hdr { get; set; }

        public byte Ch_Len { get; set; }

        public byte[] Fascn
        {
            get { return fascn; }
            set { fascn = value; }
        }

        public ChUID()
        {
        }
    }
}

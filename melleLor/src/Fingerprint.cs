namespace melleLor
{
    public class Fingerprint
    {
        /// <summary>
        /// The FASC-N read from the fingerprint object, 25 bytes as in ChUID.
        /// </summary>
        private byte[] fascn = new byte[25];

        public byte[] Fascn
        {
            get { return fascn; }
            set { fascn = value; }
        }

        public Fingerprint()
        {
        }
    }
}

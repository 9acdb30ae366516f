/*
 * Keeps one card data object in the static theData, shared by all callers, and answers yes/no
 * questions from fixed byte positions in it.
 */
namespace melleLor
{
    static class Discovery
    {
        public static byte[] theData;

        /// <summary>
        /// False for null theData; otherwise true only when the first two bytes are 0x7e then 0x12.
        /// An empty array throws.
        /// </summary>
        public static bool ValidDiscoObject()
        {
            if (theData == null)
                return false;
            else if ((theData[0] == 0x7e) && (theData[1] == 0x12))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Has no null or length check, so call ValidDiscoObject first.
        /// </summary>
        public static bool HasGlobalPin()
        {
            if (theData[18] >= 0x60)
            {
                return true;
            }
            return false;
        }
        public static bool UsingGlobalPin()
        {
            if (theData[19] == 0x20)
            {
                return true;
            }
            return false;
        }
        public static bool UsingApplicationPin()
        {
            if (theData[19] == 0x10)
            {
                return true;
            }
            return false;
        }
    }
}

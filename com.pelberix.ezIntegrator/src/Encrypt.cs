/*
 * Encrypts an outgoing message and decrypts a reply with a TEA-style 64-round cipher over 8-byte
 * blocks. SocketEncrypt pads the message and leaves its first 16 bytes unencrypted. It encrypts
 * each following block with the caller's EncryptKey, then adds one trailer block built from the
 * key's socket address and encrypted under a second key whose bytes are all 255. SocketDecrypt
 * copies the first 16 bytes and decrypts the blocks after them with the same key, leaving the
 * trailer block zero. EncryptData and DecryptData are inverses for the same key and Delta.
 */
using System;
using com.pelberix.ezIntegrator.VIPMessage;

namespace com.pelberix.ezIntegrator
{
    public class Encrypt
    {
        /// <summary>
        /// Block size in bytes; both the padding and the block walk step by it.
        /// </summary>
        private static int ENCRYPT_LENGTH = 8;

        /// <summary>
        /// Pads to a multiple of 8 and always adds at least one block: a 100-byte message gives
        /// 108, remainder 4, so 112 bytes; blocks at 16 through 96 use encryptKey and the block at
        /// 104 becomes the trailer.
        /// </summary>
        public virtual byte[] SocketEncrypt(EncryptKey encryptKey, VIPMessage.Heading source)
        {
            if ((source == null) || (encryptKey == null))
            {
                throw new System.ArgumentException("SocketEncrypt has null args for input and/or encryptKey");
            }
            byte[] sourceBytes = source.GetBytes();
            int sourceLength, destLength;
            sourceLength = source.Length;
            destLength = sourceLength + ENCRYPT_LENGTH;
            int modresult = destLength % ENCRYPT_LENGTH;
            if (modresult != 0)
                destLength = destLength + ENCRYPT_LENGTH - modresult;
            // Resizing the message first gives dest the full padded length, so every block write
            // below stays inside it; bytes 0-15 of dest are never overwritten and go out as the
            // message produced them.
            source.SetLength(destLength);
            byte[] dest = source.GetBytes();

            source.Clear();

            // sourceBytes was taken before the resize, so it is extended here with the pad
            // character to match dest.
            if (sourceBytes.Length != destLength)
            {
                int origLength = sourceBytes.Length;
                Array.Resize(ref sourceBytes, destLength);
                for (int i = origLength; i < destLength; i++)
                    sourceBytes[i] = (byte)ezString.PadChar;
            }

            // normal encryption of 8 byte blocks

            int pos = 2 * ENCRYPT_LENGTH;
            // Stops one block short of the end so the final block is left for the trailer.
            while (pos < destLength - ENCRYPT_LENGTH)
            {
                EncryptData(sourceBytes, dest, pos, encryptKey);
                pos = pos + ENCRYPT_LENGTH;
            }

            // Trailer plaintext is address bytes 4-7, then bytes 0 and 1 twice.
            byte[] socketAddress = encryptKey.SockAddr;
            EncryptKey finishKey = new EncryptKey();
            // With every key byte 255, each XOR in createEncryptionDelta cancels, so this key's
            // Delta is 0.
            finishKey.encryptKey();

            sourceBytes[pos] = socketAddress[4];
            sourceBytes[pos + 1] = socketAddress[5];
            sourceBytes[pos + 2] = socketAddress[6];
            sourceBytes[pos + 3] = socketAddress[7];
            sourceBytes[pos + 4] = socketAddress[0];
            sourceBytes[pos + 5] = socketAddress[1];

            sourceBytes[pos + 6] = socketAddress[0];
            sourceBytes[pos + 7] = socketAddress[1];
            EncryptData(sourceBytes, dest, pos, finishKey);

            // Wipes the padded plaintext buffer before returning; only dest leaves the method.
            for (int i = 0; i < sourceBytes.Length; i++)
                sourceBytes[i] = 0;

            return dest;
        }

        /// <summary>
        /// Needs the same key that encrypted the message. Example: a 112-byte input gives max 103,
        /// so the blocks at 16 through 96 are decrypted and bytes 104-111 stay zero in the new dest
        /// array.
        /// </summary>
        public virtual byte[] SocketDecrypt(EncryptKey decryptKey, byte[] input)
        {

            if ((input == null) || (decryptKey == null))
            {
                Console.Out.WriteLine("SocketDecrypt has null args for input or encryptKey");
            }
            int pos;
            byte[] dest = new byte[input.Length];

            //normal decryption of 8 byte blocklets

            for (pos = 0; pos < 2 * ENCRYPT_LENGTH; pos++)
                dest[pos] = input[pos];

            int max = input.Length - ENCRYPT_LENGTH - 1;
            while (pos < max)
            {
                DecryptData(input, dest, pos, decryptKey);
                pos = pos + ENCRYPT_LENGTH;
            }

            return dest;
        }

        /// <summary>
        /// Encrypts the 8 bytes at pos in source into the same positions in dest. Bytes are packed
        /// big-endian into two 32-bit halves y and z held in longs, and the 16 key bytes into four
        /// big-endian words K[0] to K[3].
        /// </summary>
        private void EncryptData(byte[] source, byte[] dest, int pos, EncryptKey encryptKey)
        {
            byte[] _key = encryptKey.Key;
            long[] encryptionData = new long[2];
            encryptionData[0] = 0;
            encryptionData[1] = 0;

            encryptionData[0] |= ((long)source[pos] << 24) & 0xFF000000L;
            encryptionData[0] |= ((long)source[pos + 1] << 16) & 0x00FF0000L;
            encryptionData[0] |= ((long)source[pos + 2] << 8) & 0x0000FF00L;
            encryptionData[0] |= ((long)source[pos + 3]) & 0x000000FFL;
            encryptionData[1] |= ((long)source[pos + 4] << 24) & 0xFF000000L;
            encryptionData[1] |= ((long)source[pos + 5] << 16) & 0x00FF0000L;
            encryptionData[1] |= ((long)source[pos + 6] << 8) & 0x0000FF00L;
            encryptionData[1] |= ((long)source[pos + 7]) & 0x000000FFL;

  
            //
            // Setup the key information
            //

            long[] K = new long[4];
            K[0] = ((_key[0] << 24) & 0xFF000000) +
                   ((_key[1] << 16) & 0x00FF0000) +
                   ((_key[2] << 8) & 0x0000FF00) +
                   ((_key[3]) & 0x000000FF);
            K[1] = ((_key[4] << 24) & 0xFF000000) +
                   ((_key[5] << 16) & 0x00FF0000) +
                   ((_key[6] << 8) & 0x0000FF00) +
                   ((_key[7]) & 0x000000FF);
            K[2] = ((_key[8] << 24) & 0xFF000000) +
                   ((_key[9] << 16) & 0x00FF0000) +
                   ((_key[10] << 8) & 0x0000FF00) +
                   ((_key[11]) & 0x000000FF);
            K[3] = ((_key[12] << 24) & 0xFF000000) +
                   ((_key[13] << 16) & 0x00FF0000) +
                   ((_key[14] << 8) & 0x0000FF00) +
                   ((_key[15]) & 0x000000FF);

            //
            // load 64 bit value into 2 32 bit values
            //

            long y = encryptionData[0];
            long z = encryptionData[1];

            //
            // Encrypt the value 
            //

            long sum = 0;
            // Each of the 64 rounds adds Delta to sum, mixes z into y with K[0] and K[1], then y
            // into z with K[2] and K[3]; masking with 0xFFFFFFFF after each update keeps both
            // halves to 32 bits.
            for (long n = 64L; n > 0; n--)
            {
                sum = sum + encryptKey.Delta;
                y = y + ((((z << 4) & 0xFFFFFFFFL) + K[0])
                         ^ (z + sum)
                         ^ (((z & 0xFFFFFFFFL) >> 5) + K[1]));
                y &= 0xFFFFFFFFL;
                z = z + ((((y << 4) & 0xFFFFFFFFL) + K[2])
                         ^ (y + sum)
                         ^ (((y & 0xFFFFFFFFL) >> 5) + K[3]));
                z &= 0xFFFFFFFFL;
            }
 
            //
            // Save the results
            //

            encryptionData[0] = y;
            encryptionData[1] = z;

            // Unpacks y then z back to 8 bytes, most significant byte first.
            dest[pos] = (byte)((encryptionData[0] >> 24) & 0xFF);
            dest[1 + pos] = (byte)((encryptionData[0] >> 16) & 0xFF);
            dest[2 + pos] = (byte)((encryptionData[0] >> 8) & 0xFF);
            dest[3 + pos] = (byte)(encryptionData[0] & 0xFF);
            dest[4 + pos] = (byte)((encryptionData[1] >> 24) & 0xFF);
            dest[5 + pos] = (byte)((encryptionData[1] >> 16) & 0xFF);
            dest[6 + pos] = (byte)((encryptionData[1] >> 8) & 0xFF);
            dest[7 + pos] = (byte)(encryptionData[1] & 0xFF);
        }

        /// <summary>
        /// Inverse of EncryptData for the same key: sum starts at Delta shifted left 6, that is
        /// Delta times 64, the value sum reaches after the 64 encryption rounds; each round then
        /// undoes z before y and subtracts Delta.
        /// </summary>
        private static void DecryptData(byte[] source, byte[] dest, int pos, EncryptKey decryptKey)
        {
            byte[] _key = decryptKey.Key;
            long[] encryptionData = new long[2];
            encryptionData[0] = 0;
            encryptionData[1] = 0;

            encryptionData[0] |= ((((long)source[pos]) & 0xFF) << 24) & 0xFF000000L;
            encryptionData[0] |= ((((long)source[pos + 1]) & 0xFF) << 16) & 0x00FF0000L;
            encryptionData[0] |= ((((long)source[pos + 2]) & 0xFF) << 8) & 0x0000FF00L;
            encryptionData[0] |= (((long)source[pos + 3]) & 0xFF) & 0x000000FFL;
            encryptionData[1] |= ((((long)source[pos + 4]) & 0xFF) << 24) & 0xFF000000L;
            encryptionData[1] |= ((((long)source[pos + 5]) & 0xFF) << 16) & 0x00FF0000L;
            encryptionData[1] |= ((((long)source[pos + 6]) & 0xFF) << 8) & 0x0000FF00L;
            encryptionData[1] |= (((long)source[pos + 7]) & 0xFF) & 0x000000FFL;

            //
            // Setup the key information
            //

            long[] K = new long[4];
            K[0] = ((((long)_key[0]) & 0xFF) << 24) & 0xFF000000;
            K[0] |= ((((long)_key[1]) & 0xFF) << 16) & 0x00FF0000;
            K[0] |= ((((long)_key[2]) & 0xFF) << 8) & 0x0000FF00;
            K[0] |= (long)_key[3] & 0xFF & 0x000000FF;
            K[1] = ((((long)_key[4]) & 0xFF) << 24) & 0xFF000000;
            K[1] |= ((((long)_key[5]) & 0xFF) << 16) & 0x00FF0000;
            K[1] |= ((((long)_key[6]) & 0xFF) << 8) & 0x0000FF00;
            K[1] |= (long)_key[7] & 0xFF & 0x000000FF;
            K[2] = ((((long)_key[8]) & 0xFF) << 24) & 0xFF000000L;
            K[2] |= ((((long)_key[9]) & 0xFF) << 16) & 0x00FF0000;
            K[2] |= ((((long)_key[10]) & 0xFF) << 8) & 0x0000FF00;
            K[2] |= (long)_key[11] & 0xFF & 0x000000FF;
            K[3] = ((((long)_key[12]) & 0xFF) << 24) & 0xFF000000;
            K[3] |= ((((long)_key[13]) & 0xFF) << 16) & 0x00FF0000;
            K[3] |= ((((long)_key[14]) & 0xFF) << 8) & 0x0000FF00;
            K[3] |= (long)_key[15] & 0xFF & 0x000000FF;

            //
            // load 64 bit value into 2 32 bit values
            //

            long y = encryptionData[0];
            long z = encryptionData[1];
            //
            // Decrypt the value 
            //


            long sum = decryptKey.Delta;
            sum = sum << 6;
            for (long n = 64L; n > 0; n--)
            {
                z = z - ((((y << 4) & 0xFFFFFFFFL) + K[2])
                         ^ (y + sum)
                         ^ (((y & 0xFFFFFFFFL) >> 5) + K[3]));
                z &= 0xFFFFFFFFL;
                y = y - ((((z << 4) & 0xFFFFFFFFL) + K[0])
                         ^ (z + sum)
                         ^ (((z & 0xFFFFFFFFL) >> 5) + K[1]));
                y &= 0xFFFFFFFFL;
                sum = sum - decryptKey.Delta;
            }
            //
            // Save the results
            //

            encryptionData[0] = y;
            encryptionData[1] = z;

            dest[pos] = (byte)((encryptionData[0] >> 24) & 0xFF);
            dest[1 + pos] = (byte)((encryptionData[0] >> 16) & 0xFF);
            dest[2 + pos] = (byte)((encryptionData[0] >> 8) & 0xFF);
            dest[3 + pos] = (byte)(encryptionData[0] & 0xFF);
            dest[4 + pos] = (byte)((encryptionData[1] >> 24) & 0xFF);
            dest[5 + pos] = (byte)((encryptionData[1] >> 16) & 0xFF);
            dest[6 + pos] = (byte)((encryptionData[1] >> 8) & 0xFF);
            dest[7 + pos] = (byte)(encryptionData[1] & 0xFF);


        }
    }
}

/*
 * Static helpers for card-based signing and key handling. Signatures over a card's SKID come from
 * a Windows CSP, the certificate store or the pkcs15-crypt.exe tool, and data is wrapped with DES
 * or AES. GetTimeRounded yields a Unix time snapped to the middle of a ten-minute window, taken
 * from the local clock or from the first answering NTP server in a list. GenerateDESKey,
 * GenerateAESKey and GenerateAESKey2 fold that value into SKID-derived bytes, so calls within one
 * window derive the same key. Other helpers convert to and from code page 0x025, validate server
 * addresses and capture the output of pkcs15-tool.exe and openssl.exe.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Security.AccessControl;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using System.Linq;

namespace melleLor
{
    /// <summary>
    /// Every member is static, and each call builds its own providers, processes and buffers. Calls
    /// share no state except the files in the ezPIVCard folder and the lists and arrays that
    /// callers pass in.
    /// </summary>
    public class CryptoFuns
    {
        /// <summary>
        /// Copies the password into a SecureString and opens the smart card CSP's default key
        /// container with it as the PIN. It then signs uniqueId with
        /// RSACryptoServiceProvider.SignData, which does the SHA-1 hashing itself. The signature is
        /// verified with the same key and both results are printed to the console, but only the
        /// signature is returned. There is no try/catch, so any provider failure reaches the
        /// caller.
        /// </summary>
        public static byte[] SignViaCSP(byte[] skid, int readerNum, string password, string signatureAlgorithm, ref string error, byte[] uniqueId)

        {
            SecureString pwd = new SecureString();

            char[] pinChars = password.ToCharArray();
            foreach (char c in pinChars)
            {
                pwd.AppendChar(c);
            }

            // Provider type 1 with the named smart card provider; UseDefaultKeyContainer takes
            // whichever container the card reports as default instead of naming one.
            CspParameters csp = new CspParameters(1, "Microsoft Base Smart Card Crypto Provider");
            csp.Flags = CspProviderFlags.UseDefaultKeyContainer;

            csp.KeyPassword = pwd;
            var rsa = new RSACryptoServiceProvider(csp);


            byte[] data = rsa.SignData(uniqueId, "SHA1");
            Console.WriteLine("Signature : " + BitConverter.ToString(data));
            bool check = rsa.VerifyData(uniqueId, "SHA1", data);
            Console.WriteLine("Verified : " + check.ToString());

            return data;
        }

        /// <summary>
        /// DES-encrypts data in ECB mode. The key must be 8 bytes, since it goes straight to
        /// CreateEncryptor. With the default PKCS7 padding the output is always whole 8-byte blocks
        /// and always longer than the input: 5 bytes give 8, and 8 bytes give 16. Empty data is
        /// rejected with ArgumentException before any provider is created.
        /// </summary>
        public static byte[] DesEncrypt(byte[] key, byte[] data)
        {
            if (data.Length == 0)
            {
                throw new ArgumentException("Empty data for encryption");
            }

            DESCryptoServiceProvider DES = new DESCryptoServiceProvider();

            DES.Mode = CipherMode.ECB;

            Array.Copy(key, DES.Key, 8);
            Array.Copy(key, DES.IV, 8);

            // The key is also passed as the IV; ECB does not use an IV, so only the key shapes the
            // result.
            ICryptoTransform DESEncrypt = DES.CreateEncryptor(key, key);

            return DESEncrypt.TransformFinalBlock(data, 0, data.Length);
        }

        /// <summary>
        /// Reverses DesEncrypt with the same key, ECB mode and default padding. The input must be a
        /// multiple of 8 bytes carrying that padding, or TransformFinalBlock throws a
        /// CryptographicException.
        /// </summary>
        public static byte[] DesDecrypt(byte[] key, byte[] cryptedData)
        {
            if (cryptedData.Length == 0)
            {
                throw new ArgumentException("Empty data for decryption");
            }
            DESCryptoServiceProvider DES = new DESCryptoServiceProvider();

            DES.Mode = CipherMode.ECB;

            Array.Copy(key, DES.Key, 8);
            Array.Copy(key, DES.IV, 8);

            ICryptoTransform DESDecrypt = DES.CreateDecryptor(key, key);

            return DESDecrypt.TransformFinalBlock(cryptedData, 0, cryptedData.Length);
        }

        /// <summary>
        /// AES-encrypts data with the caller's key, IV and cipher mode. The key must be a length
        /// AES accepts (16, 24 or 32 bytes) or the Key setter throws. Null or empty data or key
        /// throws ArgumentException up front. The provider is disposed when the using block ends,
        /// after result has been produced.
        /// </summary>
        public static byte[] AesEncrypt(byte[] data, byte[] key, byte[] IV, CipherMode mode)
        {
            if (data == null || data.Length == 0) throw new ArgumentException("data");
            if (key == null || key.Length == 0) throw new ArgumentException("key");
            byte[] result;

            using (AesCryptoServiceProvider aesEncryption = new AesCryptoServiceProvider())
            {
                aesEncryption.Key = key;
                // With no IV, the first IV.Length bytes of the key (16 for AES) become the IV; a
                // key shorter than 16 bytes makes the IV setter throw.
                if (IV == null)
                    aesEncryption.IV = key.Take(aesEncryption.IV.Length).ToArray();
                else
                    aesEncryption.IV = IV;
                aesEncryption.Mode = mode;
                int keySize = aesEncryption.KeySize;
                int blockSize = aesEncryption.BlockSize;
                ICryptoTransform aesCryptoTransform = aesEncryption.CreateEncryptor(aesEncryption.Key, aesEncryption.IV);
                // TransformFinalBlock applies the provider's default PKCS7 padding, so in CBC or
                // ECB 20 bytes of input give 32 bytes of output.
                result = aesCryptoTransform.TransformFinalBlock(data, 0, data.Length);
            }

            return result;
        }

        /// <summary>
        /// Counterpart of AesEncrypt: the same key, IV rule and mode must be used, or the output is
        /// wrong bytes or the padding check throws.
        /// </summary>
        public static byte[] AesDecrypt(byte[] data, byte[] key, byte[] IV, CipherMode mode)
        {
            if (data == null || data.Length == 0) throw new ArgumentException("data");
            if (key == null || key.Length == 0) throw new ArgumentException("key");
            byte[] result;

            using (AesCryptoServiceProvider aesEncryption = new AesCryptoServiceProvider())
            {
                aesEncryption.Key = key;
                if (IV == null)
                    aesEncryption.IV = key.Take(aesEncryption.IV.Length).ToArray();
                else
                    aesEncryption.IV = IV;

                aesEncryption.Mode = mode;
                ICryptoTransform aesCryptoTransform = aesEncryption.CreateDecryptor(aesEncryption.Key, aesEncryption.IV);
                result = aesCryptoTransform.TransformFinalBlock(data, 0, data.Length);
            }

            return result;
        }

        /// <summary>
        /// Derives a DES key from the first 8 bytes of passwordKey (shorter arrays throw) and
        /// DES-encrypts racfID with it. The 8 bytes are read as one 64-bit value and every byte is
        /// XORed with 0x55, so 0x41 becomes 0x14. The whole value is then shifted, so each byte's
        /// top bit moves into the next more significant byte and the highest bit is lost.
        /// </summary>
        public static byte[] GetEncryptedRACFID(byte[] passwordKey, byte[] racfID)
        {
            byte[] mask = new byte[] { 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55 };

            UInt64 v1 = BitConverter.ToUInt64(passwordKey, 0);

            UInt64 v2 = BitConverter.ToUInt64(mask, 0);

            UInt64 v3 = v1 ^ v2;

            // Need to leftshift by 1.
            v3 <<= 1;

            // GetBytes writes the value back in the same byte order ToUInt64 read it, so the key
            // lines up byte for byte with passwordKey apart from the XOR and the shift.
            byte[] key = BitConverter.GetBytes(v3);



            byte[] encryptedData = DesEncrypt(key, racfID);

            return encryptedData;
        }


        /// <summary>
        /// Inverse of GetEncryptedRACFID. It builds the identical key, DES-decrypts encryptedID,
        /// converts the bytes from code page 0x025 to ASCII and returns a string. Characters with
        /// no ASCII counterpart come back as '?' through the default ASCII replacement fallback.
        /// </summary>
        public static string GetClearRACFID(byte[] passwordKey, byte[] encryptedID)
        {
            byte[] mask = new byte[] { 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55 };

            UInt64 v1 = BitConverter.ToUInt64(passwordKey, 0);

            UInt64 v2 = BitConverter.ToUInt64(mask, 0);

            UInt64 v3 = v1 ^ v2;

            // Need to leftshift by 1.
            v3 <<= 1;

            byte[] key = BitConverter.GetBytes(v3);

 byte[] clearID = DesDecrypt(key, encryptedID);

            // Note: This needs to be transalate from ebcdic.
            byte[] clearAscii = ConvertEbcdicToAscii(clearID);

            return Encoding.ASCII.GetString(clearAscii);
        }

        #region Encoding
        /// <summary>
        /// Re-encodes ASCII bytes into code page 0x025 through Encoding.Convert; input bytes above
        /// 0x7F are not ASCII and turn into '?' first.
        /// </summary>
        public static byte[] ConvertAsciiToEbcdic(byte[] asciiData)
        {

            Encoding ascii = Encoding.ASCII;
            Encoding ebcdic = Encoding.GetEncoding(0x025);

            return System.Text.Encoding.Convert(ascii, ebcdic, asciiData);
        }

        /// <summary>
        /// Reverse of ConvertAsciiToEbcdic; code page characters with no ASCII counterpart become
        /// '?'.
        /// </summary>
        public static byte[] ConvertEbcdicToAscii(byte[] ebcdicData)
        {

            Encoding ascii = Encoding.ASCII;
            Encoding ebcdic = Encoding.GetEncoding(0x025);

            return System.Text.Encoding.Convert(ebcdic, ascii, ebcdicData);
        }


        /// <summary>
        /// Same conversion with UTF-8 as the source: a multi-byte UTF-8 character becomes a single
        /// code page byte, or a replacement byte if the code page lacks it.
        /// </summary>
        public static byte[] ConvertUtf8ToEbcdic(byte[] utf8Data)
        {

            Encoding utf8 = Encoding.UTF8;
            Encoding ebcdic = Encoding.GetEncoding(0x025);

            return System.Text.Encoding.Convert(utf8, ebcdic, utf8Data);
        }

        /// <summary>
        /// Reverse of ConvertUtf8ToEbcdic; the output can be longer than the input, since
        /// characters outside ASCII take two or more UTF-8 bytes.
        /// </summary>
        public static byte[] ConvertEbcdicToUtf8(byte[] ebcdicData)
        {

            Encoding utf8 = System.Text.Encoding.UTF8;
            Encoding ebcdic = Encoding.GetEncoding(0x025);

            return System.Text.Encoding.Convert(ebcdic, utf8, ebcdicData);
        }
        #endregion
        #region time
        /// <summary>
        /// Returns a Unix time in seconds snapped to the middle of its 600-second window: integer
        /// division drops the remainder and 300 is added. An input of 0 means the current clock;
        /// any other value is used as given. For example, 1000 gives 600 + 300 = 900, and every
        /// input from 600 to 1199 gives the same 900.
        /// </summary>
        public static ulong GetTimeRounded(ulong timeInseconds)
        {
            System.DateTime refTime = new System.DateTime(1970, 1, 1, 0, 0, 0);
            System.DateTime curTime = System.DateTime.Now;

            ulong total = 0;
            if (timeInseconds == 0)
            {

                // Converting to UTC before subtracting from the 1970 reference keeps the result
                // independent of the local time zone.
                System.TimeSpan ts = curTime.ToUniversalTime().Subtract(refTime);
                total = (ulong)ts.TotalSeconds;
            }
            else
                total = timeInseconds;


            ulong roundedSeconds = (total / 600) * 600 + 300;


            DateTime s = refTime.AddSeconds(roundedSeconds).ToLocalTime();
            return roundedSeconds;
        }

        /// <summary>
        /// Builds a 64-bit DES key from SKID and the rounded time. The first 16 bytes of SKID are
        /// split into two 8-byte halves, which are XORed together and then byte-reversed by
        /// swap_uint64. The time, copied into both 32-bit halves, is XORed over that. SKIDs under
        /// 16 bytes throw ApplicationException, and bytes past 16 are ignored.
        /// </summary>
        public static ulong GenerateDESKey(ulong roundedTime, byte[] SKID)
        {
            if (SKID.Length < 16) throw new System.ApplicationException("SKID not long enough");
            byte[] piece1 = new byte[8];
            byte[] piece2 = new byte[8];

            Array.Copy(SKID, 0, piece1, 0, 8);
            Array.Copy(SKID, 8, piece2, 0, 8);



            ulong desKeyInit = (BitConverter.ToUInt64(piece1, 0) ^ BitConverter.ToUInt64(piece2, 0));
            desKeyInit = swap_uint64(desKeyInit);

            ulong roundedTime2 = roundedTime;
            // Duplicates the time into the top half, so 900 (0x384) becomes 0x0000038400000384; a
            // value already using the top 32 bits is ORed with its shifted copy rather than copied
            // cleanly.
            roundedTime2 <<= 32;

            roundedTime |= roundedTime2;

            return roundedTime ^ desKeyInit;
        }
    #endregion

        /// <summary>
        /// Builds a 32-byte AES key from signedHashedSKID and the time. The time, duplicated into
        /// both 32-bit halves, fills the first 8 bytes of iv, and bytes 16 to 19 of
        /// signedHashedSKID fill the rest. All of signedHashedSKID is copied to the key's start,
        /// then iv overwrites key bytes 20 to 31. signedHashedSKID must hold 20 to 32 bytes or an
        /// Array.Copy throws; with exactly 20 the key is those bytes followed by iv.
        /// </summary>
        public static byte[] GenerateAESKey2(ulong roundedTime, byte[] signedHashedSKID)
        {

            ulong temp = roundedTime;
            temp <<= 32;

            roundedTime |= temp;
            byte[] result = BitConverter.GetBytes(roundedTime);

            byte[] iv = new byte[12];

            Array.Copy(result, 0, iv, 0, result.Length);
            Array.Copy(signedHashedSKID, 16, iv, 8, iv.Length - 8);

            byte[] aesKey = new byte[32];
            Array.Copy(signedHashedSKID, 0, aesKey, 0, signedHashedSKID.Length);

            Array.Copy(iv, 0, aesKey, 20, iv.Length);
            return aesKey;
        }

        /// <summary>
        /// XORs signedHashedSKID with a 32-byte pattern made from the time. The first four bytes of
        /// BitConverter's output for roundedTime are reversed and repeated eight times. On a
        /// little-endian machine 900 gives 84 03 00 00, reversed to 00 00 03 84. The XOR happens in
        /// place, so the caller's array is changed and returned; arrays over 32 bytes throw
        /// IndexOutOfRangeException.
        /// </summary>
        public static byte[] GenerateAESKey(ulong roundedTime, byte[] signedHashedSKID)
        {
            byte[] aesHelper = new byte[4];
            Array.Copy(BitConverter.GetBytes(roundedTime), 0, aesHelper, 0, 4);


            byte[] reversedTime = new byte[4];

            for (int i = 0; i < 4; i++)
                reversedTime[3 - i] = aesHelper[i];


            byte[] aesKey = new byte[32];
            for (int i = 0; i < 8; i++)
                Array.Copy(reversedTime, 0, aesKey, i * aesHelper.Length, aesHelper.Length);


            for (int i = 0; i < signedHashedSKID.Length; i++)
                signedHashedSKID[i] = (Byte)(signedHashedSKID[i] ^ aesKey[i]);

            return signedHashedSKID;
        }

        #region byte swapping

        /// <summary>
        /// Reverses the byte order of a 64-bit value in three steps: adjacent bytes swap, then
        /// adjacent 16-bit pairs, then the two 32-bit halves. For example, 0x0102030405060708
        /// becomes 0x0807060504030201.
        /// </summary>
        public static ulong swap_uint64(ulong val)
        {
            val = ((val << 8) & 0xFF00FF00FF00FF00) | ((val >> 8) & 0x00FF00FF00FF00FF);
            val = ((val << 16) & 0xFFFF0000FFFF0000) | ((val >> 16) & 0x0000FFFF0000FFFF);
            return (val << 32) | (val >> 32);
        }

        /// <summary>
        /// Reverses the byte order of the low 32 bits of x and drops the top 32, so 0x11223344
        /// becomes 0x44332211. GetTimeRounded uses it on the big-endian words it reads with
        /// BitConverter on a little-endian machine.
        /// </summary>
        private static uint SwapEndianness(UInt64 x)
        {
            return (uint)(((x & 0x000000ff) << 24) +
                           ((x & 0x0000ff00) << 8) +
                           ((x & 0x00ff0000) >> 8) +
                           ((x & 0xff000000) >> 24));
        }
        #endregion

        /// <summary>
        /// Quotes a value as one command-line argument for the child processes started in this
        /// class. Backslashes are held back until the next character. Before a quote they are
        /// doubled and one more escapes the quote; before any other character they are written
        /// unchanged; at the end they are doubled so they cannot escape the closing quote. The text
        /// a"b\ becomes "a\"b\\", and null becomes "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (value == null)
                return "\"\"";
            StringBuilder quoted = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                    quoted.Append('\\', backslashes * 2 + 1);
                else
                    quoted.Append('\\', backslashes);
                backslashes = 0;
                quoted.Append(c);
            }
            quoted.Append('\\', backslashes * 2);
            quoted.Append('"');
            return quoted.ToString();
        }

        /// <summary>
        /// Signs the SHA-1 hash of skid with an RSA key from the named provider (type 1). It uses
        /// keyContainer when one is given and the provider's default container when it is null or
        /// empty, with pwd handed over as the key password. The hash is computed here and passed to
        /// SignHash with the SHA-1 OID.
        /// </summary>
        public static byte[] SignSKID(string keyContainer, string providreName, byte[] skid, SecureString pwd)
        {
            CspParameters csp = new CspParameters(1, providreName);
            if (keyContainer == null || keyContainer.Length == 0)
                csp.Flags = CspProviderFlags.UseDefaultKeyContainer;
            else
                csp.KeyContainerName = keyContainer;

            csp.KeyPassword = pwd;

            var rsa = new RSACryptoServiceProvider(csp);
            var shac = new SHA1CryptoServiceProvider();

            byte[] hash = shac.ComputeHash(skid);
            var data = rsa.SignHash(hash, CryptoConfig.MapNameToOID("SHA1"));
            return data;
        }
     

        /// <summary>
        /// Writes a SHA-1 hash into an ezPIVCard folder under the user's Personal folder. For
        /// algorithms without ECDSA in the name, it hashes skid and runs pkcs15-crypt.exe with key
        /// 01 on reader readerNum. The tool's standard error lands in error, and the signature file
        /// is read back. For ECDSA no tool runs and the SHA-1 hash of uniqueId is returned. The RSA
        /// path returns null if no signature file appears.
        /// </summary>
        public static byte[] SignSKID2(byte[] skid, int readerNum, string password, string signatureAlgorithm, ref string error, byte[] uniqueId)

        {
            // Fixed file names in one folder, created on first use.
            string pPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\ezPIVCard";
            if (!Directory.Exists(pPath))
                Directory.CreateDirectory(pPath);
            string SKIDHascFilePath = pPath + "\\SKIDHash";
            string signatureFile = pPath + "\\signature";
            if (!signatureAlgorithm.Contains("ECDSA"))
            {
                SHA1CryptoServiceProvider sha1Provider = new SHA1CryptoServiceProvider();

                byte[] hash = sha1Provider.ComputeHash(skid);

                File.WriteAllBytes(SKIDHascFilePath, hash);

            }
            else
            {
                SHA1CryptoServiceProvider sha1Provider = new SHA1CryptoServiceProvider();

              uniqueId =  sha1Provider.ComputeHash(uniqueId);

                File.WriteAllBytes(SKIDHascFilePath, uniqueId);
            }

            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.CreateNoWindow = true;
            startInfo.UseShellExecute = false;
            startInfo.FileName = "pkcs15-crypt.exe";
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.RedirectStandardError = true;

            if (!signatureAlgorithm.Contains("ECDSA"))
            {
                // Paths get plain quotes, while the PIN goes through QuoteArgument so quotes or
                // trailing backslashes in it reach the tool intact.
                startInfo.Arguments = "-s -r " + readerNum + "  -k 01 -i " + "\"" + SKIDHascFilePath + "\"" + " -o " + "\"" + signatureFile + "\"" + " --sha-1" + " --pkcs1" + " -p " + QuoteArgument(password);
                using (Process process = Process.Start(startInfo))
                {
                    // Standard error is read to the end before WaitForExit, so a full error pipe
                    // cannot block the tool while this thread waits for it.
                    error = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                }
            }


            byte[] signedData = null;
            // The hash file is deleted on both branches, and the signature file right after its
            // bytes are read.
            if (File.Exists(signatureFile))
            {
                signedData = File.ReadAllBytes(signatureFile);

                File.Delete(signatureFile);
                File.Delete(SKIDHascFilePath);
            }
            else
            {
                if (signatureAlgorithm.Contains("ECDSA"))
                {

                    signedData = uniqueId;
                }
                File.Delete(SKIDHascFilePath);
            }

            return signedData;
        }


        /// <summary>
        /// Hashes text as UTF-8 with SHA-1. For algorithms without ECDSA in the name, it checks
        /// signature against that hash with the certificate's public key. The cast throws
        /// InvalidCastException if that key is not an RSACryptoServiceProvider.
        /// </summary>
        public static bool Verify(string text, byte[] signature, X509Certificate2 cert2, string sigAlg)
        {
            var sha1Provider = new SHA1CryptoServiceProvider();
            var hashText = sha1Provider.ComputeHash(Encoding.UTF8.GetBytes(text));

            if (!sigAlg.Contains("ECDSA"))
            {
                RSACryptoServiceProvider csp = (RSACryptoServiceProvider)cert2.PublicKey.Key;

                bool verificationResult = csp.VerifyHash(hashText, CryptoConfig.MapNameToOID("SHA1"), signature);



                return verificationResult;

            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Lowercase hex with two digits per byte and leading zeros kept: { 0x0A, 0xFF } gives
        /// 0aff. An empty array gives an empty string, and null throws.
        /// </summary>
        public static string byteArrayToString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
            {
                hex.AppendFormat("{0:x2}", b);
            }
            return hex.ToString();
        }

        /// <summary>
        /// Signs the SHA-1 hash of skidbytes with the key of the CurrentUser My certificate whose
        /// thumbprint is thumbPrt, after printing every certificate's serial, subject and
        /// thumbprint to the console. If the found certificate has a private key, that key must sit
        /// on a hardware device or an exception is thrown. If it has none, the smart card CSP's
        /// default container, opened with PIN, is used instead.
        /// </summary>
        public static byte[] SignByRSACryptoServiceProvider(byte[] skidbytes, string certInfo, string PIN, string thumbPrt)
        {
            SecureString pwd = new SecureString();

            char[] pinChars = PIN.ToCharArray();
            foreach (char c in pinChars)
            {
                pwd.AppendChar(c);
            }

            CspParameters csp = new CspParameters(1, "Microsoft Base Smart Card Crypto Provider");
            csp.KeyPassword = pwd;

            csp.Flags = CspProviderFlags.UseDefaultKeyContainer;
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.OpenExistingOnly);
            string thatHas = CryptoFuns.byteArrayToString(skidbytes).ToUpper();
            for (int i = 0; i < store.Certificates.Count; i++)
            {
                Console.WriteLine(store.Certificates[i].GetSerialNumberString());
                Console.WriteLine(store.Certificates[i].SubjectName.Name);
                Console.WriteLine(store.Certificates[i].SubjectName);
                Console.WriteLine(store.Certificates[i].Subject.ToString());
                Console.WriteLine(store.Certificates[i].Thumbprint);
                Console.WriteLine(store.Certificates[i].SubjectName.ToString());
            }
  
            // Find Cert in store by thumbprint.

            X509Certificate2Collection col = store.Certificates.Find(X509FindType.FindByThumbprint, thumbPrt, true);


            // Find runs with validOnly true, so a certificate with the right thumbprint that fails
            // chain validation is not returned and this exception is thrown.
            if (col.Count == 0)
                throw new Exception("VSC: no private key for cert in user store was found.");

            // Access private key.
            X509Certificate2 theCert = col[0];

            // This key is used only when the certificate reports no private key; otherwise
            // theCert.PrivateKey replaces it below.
            RSACryptoServiceProvider key = new RSACryptoServiceProvider(csp);

            if (theCert.HasPrivateKey)
            {
                // The cast needs a CSP-backed RSA key; any other key type throws
                // InvalidCastException.
                key = (RSACryptoServiceProvider)theCert.PrivateKey;
                if (key.CspKeyContainerInfo.HardwareDevice == true)
                {
                    Console.WriteLine("VSC: found hardware device.");
                    Console.WriteLine(theCert.ToString());
                }
                else
                {
                    throw new Exception("VSC: No private key found for this certificate.");
                }
            }

            SHA1Managed hashMaker = new SHA1Managed();

            byte[] hashval = hashMaker.ComputeHash(skidbytes);

            return key.SignHash(hashval, CryptoConfig.MapNameToOID("SHA1"));
        }

        public static bool ValidateIPFormat(string Address)
        {

            if (Address.Length > 253)
            {
                return false;
            }


            Regex isIp = new Regex(@"^[0-9.]+$"); // false if a dns name
            Match ipMatch = isIp.Match(Address);
            Regex isValid = new Regex(@"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$"); // valid ip?
            Match validIp = isValid.Match(Address);

            //Validate Server Name
            Regex sn = new Regex(@"^([a-zA-Z0-9]|[a-zA-Z0-9][a-zA-Z0-9\-]{0,62}[a-zA-Z0-9])(\.([a-zA-Z0-9]|[a-zA-Z0-9][a-zA-Z0-9\-]{0,61}[a-zA-Z0-9]))*$");
            Match m = sn.Match(Address);

            if (ipMatch.Success)
            {
                if (validIp.Success)
                {
                    return true;
                }
            }
            else
            if (m.Success)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Asks each server in timeServers in turn for the time over NTP (UDP port 123). It returns
        /// the first answer as a Unix time snapped to the middle of its ten-minute window. A
        /// failing server's exception message overwrites error, so error holds the last failure and
        /// is not cleared on success. The answering server is swapped to index 0 so the next call
        /// tries it first. If every server fails, 0 is returned and the list is unchanged.
        /// </summary>
        public static ulong GetTimeRounded(ref List<string> timeServers, ref string error)
        {

            IPAddress address;
            string addressType = "";

            ulong timeInSecondsRound = 0;
            int index;
            for (index = 0; index < timeServers.Count; index++)
            {
                try
                {
                    // A 48-byte request with only its first byte set; the same buffer then
                    // receives the reply.
                    byte[] timeData = new byte[48];

                    timeData[0] = 0x1B;

                    // Only the first address that the entry resolves to is tried; an empty list
                    // throws, and the catch moves on to the next server.
                    IPAddress[] addresses = Dns.GetHostEntry(timeServers[index]).AddressList;
                    IPEndPoint ipEndPoint = new IPEndPoint(addresses[0], 123);

                    if (IPAddress.TryParse(timeServers[index], out address))
                    {
                        if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
                        {
                            addressType = "IPV6";
                        }
                        if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            addressType = "IPV4";
                        }

                    }
                    else
                    {
                        addressType = "DNS";
                    }


                    // The IPv6 socket is the default. It is replaced with an IPv4 one for an IPv4
                    // literal or a name that resolved to IPv4, because the socket's family must
                    // match the endpoint's for Connect.
                    Socket s = new Socket(System.Net.Sockets.AddressFamily.InterNetworkV6, System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp);
                    if (addressType == "IPV4" || (addressType == "DNS" && ipEndPoint.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork))
                    {
                        s.Close();
                        s = new Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp);
                    }
                    s.Connect(ipEndPoint);
                    // Timeouts are set before Send and Receive, so a silent server makes Receive
                    // throw after 5 seconds and the loop tries the next entry.
                    s.SendTimeout = 5000;
                    s.ReceiveTimeout = 5000;
                    s.Send(timeData);
                    s.Receive(timeData);
                    s.Close();

                    // Bytes 40 to 47 hold the reply's transmit timestamp: 32 bits of seconds since
                    // 1900 and 32 bits of fraction, both big-endian, hence the swaps.
                    ulong intPart = (ulong)BitConverter.ToUInt32(timeData, 40);
                    ulong fractPart = (ulong)BitConverter.ToUInt32(timeData, 44);
                    intPart = SwapEndianness(intPart);
                    fractPart = SwapEndianness(fractPart);
                    // The fraction counts 1/2^32 of a second, so 0x80000000 adds 500 ms;
                    // multiplying by 1000 before dividing keeps that precision.
                    ulong milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);

                    DateTime sys_time_zero = new DateTime(1900, 1, 1);
                    DateTime networkDateTime = sys_time_zero.AddMilliseconds((long)milliseconds);

                    System.DateTime refTime = new System.DateTime(1970, 1, 1, 0, 0, 0);

                    TimeSpan ts = networkDateTime.Subtract(refTime);

                    ulong total = (ulong)ts.TotalSeconds;

                    // Same snapping as the clock overload: 1000 seconds gives 900.
                    timeInSecondsRound = ((total / 600) * 600) + 300;

                    // Breaking here skips index++, so index still names the server that answered.
                    if (timeInSecondsRound != 0)
                        break;

                }
                catch (Exception ex)
                {
                    string sderror = ex.Message;
                    error = sderror;

                }
            }



            // If no server answered, index equals Count and this block is skipped, so it never
            // reads past the list.
            if (timeInSecondsRound != 0)
            {
                string firstServer = timeServers[0];
                timeServers[0] = timeServers[index];
                timeServers[index] = firstServer;
            }


            return timeInSecondsRound;
        }
        #region FingerPrintData
        /// <summary>
        /// Runs pkcs15-tool.exe to read object fpOid from the card in reader rdr with the PIN, then
        /// returns its standard output and error joined after a fixed prefix. Both streams are read
        /// asynchronously line by line. The result is built only once the process has exited and
        /// both end-of-stream events are set. After a timeout the tool is killed and a fixed
        /// message with no output is returned. Exceptions are rethrown unchanged.
        /// </summary>
        public static string GetFPData(string fpOid, string password, int rdr, ref string error)
        {
            int cardInitTimeout = 60000;
            try
            {
                using (Process process = new Process())
                {
                    process.StartInfo.UseShellExecute = false;

                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardError = true;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                    process.StartInfo.FileName = "pkcs15-tool.exe";
                    process.StartInfo.Arguments = "-R " + QuoteArgument(fpOid) + "  --pin " + QuoteArgument(password) + " -vvv --reader " + rdr;

                    StringBuilder output = new StringBuilder();
                    StringBuilder err = new StringBuilder();
                    using (AutoResetEvent outputWaitHandle = new AutoResetEvent(false))
                    using (AutoResetEvent errorWaitHandle = new AutoResetEvent(false))
                    {
                        process.OutputDataReceived += (sender, e) =>
                       {
                           // A null Data marks end of stream; empty lines arrive as empty strings
                           // and are kept.
                           if (e.Data == null)
                           {
                               outputWaitHandle.Set();
                           }
                           else
                           {
                               output.AppendLine(e.Data);
                           }
                       };
                        process.ErrorDataReceived += (sender, e) =>
                       {
                           if (e.Data == null)
                           {
                               errorWaitHandle.Set();
                           }
                           else
                           {
                               err.AppendLine(e.Data);
                           }
                       };

                        process.Start();

                        // Reading begins right after Start, so neither pipe can fill and stall the
                        // tool while this thread waits.
                        process.BeginOutputReadLine();
                        process.BeginErrorReadLine();



                        // The && short-circuits: the event waits start only after the process
                        // exits in time, and each one may take its own 60 seconds.
                        if (process.WaitForExit(cardInitTimeout) &&
                        outputWaitHandle.WaitOne(cardInitTimeout) &&
                        errorWaitHandle.WaitOne(cardInitTimeout))
                        {
                            string myData = output.ToString() + err.ToString();

                            return "Fingerprint data follows2: " + myData;
                        }
                        else
                        {
                            // Timed out.
                            if (!process.HasExited) process.Kill();
                            // Waits for the killed process to finish ending before the using block
                            // disposes it.
                            process.WaitForExit();
                            return "Fingerprint retrieval timed out: ";
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                string Error23 = ex.Message;
                throw;
            }
        }

        /// <summary>
        /// Variant without a reader number. It reads standard output asynchronously and standard
        /// error synchronously, waits with no time limit, and puts only standard output after the
        /// prefix.
        /// </summary>
        public static string GetFPData1(string fpOid, string password, ref string error)
        {
            try
            {
                using (Process process = new Process())
                {
                    process.StartInfo.UseShellExecute = false;

                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardError = true;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                    process.StartInfo.FileName = "pkcs15-tool.exe";
                    process.StartInfo.Arguments = "-R " + QuoteArgument(fpOid) + "  --pin " + QuoteArgument(password) + " -vvv ";

                    StringBuilder output = new StringBuilder();
                    StringBuilder err = new StringBuilder();


                    process.Start();
                    // Standard output is read alongside, so neither pipe can fill and stop the tool.
                    System.Threading.Tasks.Task<string> outputRead = process.StandardOutput.ReadToEndAsync();
                    string error1 = process.StandardError.ReadToEnd();


                    process.WaitForExit();
                    String output2 = outputRead.Result;
                    return "Fingerprint data follows2: " + output2.ToString();
                }
            }
            catch (Exception ex)
            {
                string Error23 = ex.Message;
                throw;
            }
        }

        /// <summary>
        /// Variant of GetFPData without a reader number; on timeout it returns whatever output and
        /// error were collected before the kill, under its own prefix.
        /// </summary>
        public static string GetFPData2(string fpOid, string password, ref string error)
        {
            try
            {
          
                    using (Process process = new Process())
                    {
                        process.StartInfo.CreateNoWindow = true;
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.RedirectStandardOutput = true;
                        process.StartInfo.RedirectStandardError = true;
                        process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                        process.StartInfo.FileName = "pkcs15-tool.exe";
                        process.StartInfo.Arguments = "-R " + QuoteArgument(fpOid) + "  --pin " + QuoteArgument(password) + " -vvv ";

                        StringBuilder output = new StringBuilder();
                        StringBuilder err = new StringBuilder();



                        int cardInitTimeout = 60000;
                        using (AutoResetEvent outputWaitHandle = new AutoResetEvent(false))
                        using (AutoResetEvent errorWaitHandle = new AutoResetEvent(false))
                        {
                            process.OutputDataReceived += (sender, e) =>
                            {
                                if (e.Data == null)
                                {
                                    outputWaitHandle.Set();
                                }
                                else
                                {
                                    output.AppendLine(e.Data);
                                }
                            };
                            process.ErrorDataReceived += (sender, e) =>
                            {
                                if (e.Data == null)
                                {
                                    errorWaitHandle.Set();
                                }
                                else
                                {
                                    err.AppendLine(e.Data);
                                }
                            };

                            process.Start();

                            process.BeginOutputReadLine();
                            process.BeginErrorReadLine();




                            if (process.WaitForExit(cardInitTimeout) &&
                                outputWaitHandle.WaitOne(cardInitTimeout) &&
                                errorWaitHandle.WaitOne(cardInitTimeout))
                            {
                                return "Fingerprint data follows: " + output.ToString() + err.ToString();

                            }
                            else
                            {
                                if (!process.HasExited) process.Kill();
                                process.WaitForExit();
                                return "Fingerprint debug timeout: " + output.ToString() + err.ToString();
                            }

                        }
                    }

            }
            catch (Exception ex)
            {
                string Error23 = ex.Message;
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Converts a DER file to PEM by running openssl.exe and writes pemFile inside path, which
        /// is created if absent. It returns the full path of that file. With downLoaded true the
        /// input is read as PKCS#7 and every certificate in it is printed; otherwise it is read as
        /// one X.509 certificate. openssl's standard error goes into errorMsg, and the path is
        /// returned whether or not the conversion worked.
        /// </summary>
        public static string ConvertFromDer2Pem(string derFile, string pemFile, ref string errorMsg, bool downLoaded, string path)
        {
            try
            {
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                string keyPath = path + "\\" + pemFile;

                string sourceFileName = System.AppDomain.CurrentDomain.BaseDirectory + "openssl.exe";
                // openssl.exe must be in the application's base directory. The PIVException thrown
                // here is caught below and rewrapped, so callers see EZPIV232 carrying this
                // message.
                if (!(System.IO.File.Exists(sourceFileName)))
                {
                    throw new PIVException("EZPIV237: Openssl.exe is missing!");
                }



                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.CreateNoWindow = true;
                startInfo.UseShellExecute = false;
                startInfo.FileName = "openssl.exe";
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.RedirectStandardError = true;

                if (downLoaded)
                {
                    startInfo.Arguments = "pkcs7 -print_certs" + " -in \"" + derFile + "\"" + " -inform DER" + " -out \"" + keyPath + "\"" + " -outform PEM";
                }
                else
                {
                    startInfo.Arguments = "x509 -in \"" + derFile + "\"" + " -inform DER" + " -out \"" + keyPath + "\"" + " -outform PEM";
                }

                using (Process process = Process.Start(startInfo))
                {
                    // Standard error is read to the end before WaitForExit, so a full pipe cannot
                    // stall openssl.
                    errorMsg = process.StandardError.ReadToEnd();
                    process.WaitForExit();

                }

                return keyPath;
            }
            catch (Exception ex)
            {

                // Every failure, including a missing openssl.exe or an unwritable path, leaves as
                // a PIVException with the original message and the exception's full text.
                throw new PIVException("EZPIV232: exception in ConvertFromDer2Pem routine. " + ex.Message + ex);
            }

        }

    }
}

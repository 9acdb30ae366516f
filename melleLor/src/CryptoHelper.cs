/*
 * Provides the crypto, encoding and timing helpers that turn a card's SKID, its signature and a
 * server time into DES and AES keys shared with a peer. Both sides round the time to the midpoint
 * of a 10-minute window, taken from the local clock or from NTP servers, so they derive the same
 * key within that window. Signing runs either through a Windows CSP key container or through the
 * external pkcs15-crypt tool, which exchanges data with this class through files. The pkcs15-tool
 * wrappers return the tool's text output for fingerprint data, and the EBCDIC helpers use code
 * page 37 for the RACF ID values.
 */
using PCSC;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Diagnostics;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Net;
using System;
using System.Text.RegularExpressions;
using System.Threading;
using PCSC.Utils;
using System.IO;

namespace melleLor
{
    /// <summary>
    /// Stateless static helpers; no fields are shared, so the methods can be called in any order
    /// and from any thread.
    /// </summary>
    public class CryptoHelper
    {
        /// <summary>
        /// Encrypts with single DES in ECB mode under the default PKCS7 padding, so the output is
        /// always rounded up to the next whole 8-byte block: 5 bytes give 8, and 8 bytes give 16.
        /// The key must be 8 bytes long for CreateEncryptor to accept it.
        /// </summary>
        public static byte[] DesEncrypt(byte[] key, byte[] data)
        {
            // Empty input is rejected up front, before any provider is created.
            if (data.Length == 0)
            {
                throw new System.ArgumentException("Empty data for encryption");
            }

            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            des.Mode = CipherMode.ECB;
            //initialize the keys for the encryption
            Array.Copy(key, des.Key, 8);
            // In ECB mode the IV plays no part, so passing the key as the IV to CreateEncryptor
            // has no effect on the output.
            Array.Copy(key, des.IV, 8);
            //Create DES Encryptor from this instance
            ICryptoTransform desencrypt = des.CreateEncryptor(key, key);
            // Encrypt the data.
            byte[] encrypted = desencrypt.TransformFinalBlock(data, 0, data.Length);
            //Return encrypted data
            return encrypted;

        }
        /// <summary>
        /// Reverses DesEncrypt with the same 8-byte key. The input must be a whole number of 8-byte
        /// blocks with valid PKCS7 padding, or TransformFinalBlock throws a CryptographicException.
        /// </summary>
        public static byte[] DesDecrypt(byte[] key, byte[] cryptedData)
        {
            if (cryptedData.Length == 0)
            {
                throw new System.ArgumentException("Empty data for decryption");
            }

            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            des.Mode = CipherMode.ECB;
            //initialize the keys for the decryption
            Array.Copy(key, des.Key, 8);
            Array.Copy(key, des.IV, 8);
            //Create DES Decryptor from this instance
            ICryptoTransform desdecrypt = des.CreateDecryptor(key, key);
            // Decrypt the data.
            byte[] decrypted = desdecrypt.TransformFinalBlock(cryptedData, 0, cryptedData.Length);
            //Return decrypted data
            return decrypted;
        }
        /// <summary>
        /// Encrypts with AES in the caller's mode and the default PKCS7 padding. The key must be
        /// 16, 24 or 32 bytes long, or setting Key throws.
        /// </summary>
        public static byte[] AesEncrypt(byte[] data, byte[] key, byte[] IV, CipherMode mode)
        {
            if (data == null || data.Length == 0)
                throw new System.ArgumentException("data");
            if (key == null || key.Length == 0)
                throw new System.ArgumentException("key");
            byte[] encryptedData;
            using (AesCryptoServiceProvider aesProvider =
                                    new AesCryptoServiceProvider())
            {
                aesProvider.Key = key;
                // With a null IV, the first 16 bytes of the key (the AES block size) become the
                // IV, so a decrypting peer must use the same rule. In ECB mode the IV is ignored
                // entirely.
                if (IV == null)
                    aesProvider.IV = key.Take(aesProvider.IV.Length).ToArray();
                else
                    aesProvider.IV = IV;
                aesProvider.Mode = mode;
                int keySize = aesProvider.KeySize;
                int blockSize = aesProvider.BlockSize;
                //Create AES Encryptor from this instance
                ICryptoTransform aesencrypt = aesProvider.CreateEncryptor(aesProvider.Key, aesProvider.IV);
                // Encrypt the data.
                encryptedData = aesencrypt.TransformFinalBlock(data, 0, data.Length);
            }
            return encryptedData;
        }
        /// <summary>
        /// Mirror of AesEncrypt: the key, IV rule and mode must match those used for encryption,
        /// and the input must be whole 16-byte blocks.
        /// </summary>
        public static byte[] AesDecrypt(byte[] data, byte[] key, byte[] IV, CipherMode mode)
        {
            if (data == null || data.Length == 0)
                throw new System.ArgumentException("data");
            if (key == null || key.Length == 0)
                throw new System.ArgumentException("key");
            byte[] decryptedData;
            using (AesCryptoServiceProvider aesProvider =
                                    new AesCryptoServiceProvider())
            {
                aesProvider.Key = key;
                if (IV == null)
                    aesProvider.IV = key.Take(aesProvider.IV.Length).ToArray();
                else
                    aesProvider.IV = IV;
                aesProvider.Mode = mode;
                //Create AES Decryptor from this instance
                ICryptoTransform aesdecrypt = aesProvider.CreateDecryptor(aesProvider.Key, aesProvider.IV);
                // Decrypt the data.
                decryptedData = aesdecrypt.TransformFinalBlock(data, 0, data.Length);
            }
            return decryptedData;
        }
        /// <summary>
        /// Derives a DES key from the first 8 bytes of passwordKey and encrypts racfID with it.
        /// GetClearRACFID uses the same derivation to recover the value.
        /// </summary>
        public static byte[] GetEncryptedRACFID(byte[] passwordKey, byte[] racfID)
        {
            // Every byte is 0x55, so the XOR below flips alternate bits of each key byte.
            byte[] alignData = new byte[] { 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55 };
            
            // Read as a little-endian ulong, so the shift below carries bit 7 of each byte into
            // bit 0 of the next byte. passwordKey must hold at least 8 bytes.
            ulong passwordKeyUINT = BitConverter.ToUInt64(passwordKey, 0);
            ulong tmp1UINT = BitConverter.ToUInt64(alignData, 0);

            ulong tmp2UINT = passwordKeyUINT ^ tmp1UINT;
            // Example: passwordKey of eight 0x01 bytes XORs to eight 0x54 bytes, and the shift
            // gives eight 0xA8 bytes. The top bit of the last byte is dropped.
            tmp2UINT = tmp2UINT << 1;

            byte[] desKey = BitConverter.GetBytes(tmp2UINT);

            byte[] encryptedID = DesEncrypt(desKey, racfID);

            return encryptedID;
        }

        /// <summary>
        /// Same key derivation as GetEncryptedRACFID. The decrypted bytes are treated as EBCDIC
        /// text and returned as an ASCII string.
        /// </summary>
        public static string GetClearRACFID(byte[] passwordKey, byte[] encryptedID)
        {
            byte[] alignData = new byte[] { 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55 };

            ulong passwordKeyUINT = BitConverter.ToUInt64(passwordKey, 0);
            ulong tmp1UINT = BitConverter.ToUInt64(alignData, 0);

            ulong tmp2UINT = passwordKeyUINT ^ tmp1UINT;
            tmp2UINT = tmp2UINT << 1;

            byte[] desKey = BitConverter.GetBytes(tmp2UINT);
            byte[] ebcdicStr = DesDecrypt(desKey, encryptedID);

            // Characters that have no ASCII form come out as '?', because that is the default
            // replacement behavior of Encoding.ASCII.
            byte[] asciiStr = ConvertEbcdicToAscii(ebcdicStr);
            return Encoding.ASCII.GetString(asciiStr);
        }

        /// <summary>
        /// Converts ASCII bytes to code page 37; bytes above 0x7F are first decoded as '?'.
        /// </summary>
        public static byte[] ConvertAsciiToEbcdic(byte[] asciiData)
        {
            Encoding sourceEncoding = Encoding.ASCII;
            Encoding targetEncoding = Encoding.GetEncoding(37);

            return Encoding.Convert(sourceEncoding, targetEncoding, asciiData);
        }

        /// <summary>
        /// The variable names match ConvertAsciiToEbcdic, but the Convert arguments are reversed,
        /// so this decodes code page 37 and encodes ASCII.
        /// </summary>
        public static byte[] ConvertEbcdicToAscii(byte[] ebcdicData)
        {
            Encoding sourceEncoding = Encoding.ASCII;
            Encoding targetEncoding = Encoding.GetEncoding(37);

            return Encoding.Convert(targetEncoding, sourceEncoding, ebcdicData);
        }

        /// <summary>
        /// Like ConvertAsciiToEbcdic but decodes the input as UTF-8, so non-ASCII characters that
        /// exist in code page 37 are kept.
        /// </summary>
        public static byte[] ConvertUtf8ToEbcdic(byte[] utf8Data)
        {
            Encoding sourceEncoding = Encoding.UTF8;
            Encoding targetEncoding = Encoding.GetEncoding(37);

            return Encoding.Convert(sourceEncoding, targetEncoding, utf8Data);
        }
        public static byte[] ConvertEbcdicToUtf8(byte[] ebcdicData)
        {
            Encoding sourceEncoding = Encoding.UTF8;
            Encoding targetEncoding = Encoding.GetEncoding(37);

            return Encoding.Convert(targetEncoding, sourceEncoding, ebcdicData);
        }

        /// <summary>
        /// Returns the midpoint of the 10-minute UTC window that contains the given Unix time in
        /// seconds. A zero input means "use the local clock", so a peer with a skewed clock may
        /// land in a different window and derive a different key.
        /// </summary>
        public static ulong GetTimeRounded(ulong timeInseconds)
        {
            DateTime Time_Start = new DateTime(1970, 1, 1, 00, 00, 00);
            DateTime dt = DateTime.Now;
            ulong currentTotalSeconds = 0;
            //get current time in UTC format; caution: VC system time should be sync with Time Server
            if (timeInseconds == 0)
            {
                // The epoch value has an unspecified kind, and the subtraction ignores kinds, so
                // the result is plain seconds since the Unix epoch.
                TimeSpan t = dt.ToUniversalTime().Subtract(Time_Start);
                currentTotalSeconds = (ulong)t.TotalSeconds;
            }
            else
                currentTotalSeconds = timeInseconds;
           
            // Integer division floors to the start of the window, then 300 moves to its middle.
            // Example: 1234 gives 1200 + 300 = 1500, and so does any value from 1200 to 1799.
            ulong closest10min = (currentTotalSeconds / 600) * 600 + 300;
            DateTime total = Time_Start.AddSeconds((double)closest10min).ToLocalTime();
            return closest10min;  //returning UTC time in seconds
        }

        /// <summary>
        /// Builds a 64-bit DES key from a rounded time and the first 16 bytes of SKID. Callers turn
        /// it into bytes themselves.
        /// </summary>
        public static ulong GenerateDESKey(ulong roundedTime, byte[] SKID)
        {
            if (SKID.Length < 16)
                throw new System.ApplicationException("SKID not long enough");
            byte[] skid1 = new byte[8];
            byte[] skid2 = new byte[8];
            // The two 8-byte halves are read little-endian and XORed, which folds the 16 bytes
            // into 8.
            Array.Copy(SKID, skid1, 8);
            Array.Copy(SKID, 8, skid2, 0, 8);

            ulong skidUINT1 = BitConverter.ToUInt64(skid1, 0);
            ulong skidUINT2 = BitConverter.ToUInt64(skid2, 0);

            ulong combinedSKID = skidUINT1 ^ skidUINT2;

            // Reverses the byte order of the folded value, as if its bytes had been read
            // big-endian.
            combinedSKID = swap_uint64(combinedSKID);
            ulong timeUINT = roundedTime;
            // Copies the time into the upper 32 bits. Example: 0x5F5E1234 becomes
            // 0x5F5E12345F5E1234. Times of 2^32 or more overlap with their own shifted copy
            // instead of repeating cleanly.
            timeUINT = timeUINT << 32;
            roundedTime = roundedTime | timeUINT;  //now we have 64bit consisting of roundedtime.

            ulong finalDESKey = roundedTime ^ combinedSKID;
            return finalDESKey;

        }

        /// <summary>
        /// Builds 32 bytes: signedHashedSKID (20 bytes, the size of a SHA-1 hash), then the doubled
        /// time in little-endian order, then bytes 16 to 19 of signedHashedSKID again. The input
        /// must be between 20 and 32 bytes long, or one of the copies throws.
        /// </summary>
        public static byte[] GenerateAESKey2(ulong roundedTime, byte[] signedHashedSKID)
        {

            //create secret for AES encryption from rounded time and signed SKID

            ulong timeUINT = roundedTime;
            timeUINT = timeUINT << 32;
            roundedTime = roundedTime | timeUINT;  //now we have 64bit consisting of roundedtime.

            byte[] tmpData = BitConverter.GetBytes(roundedTime);
            byte[] tmpData1 = new byte[12];
            Array.Copy(tmpData, 0, tmpData1, 0, tmpData.Length);
            // Fills tmpData1 from offset 8 to 11 with input bytes 16 to 19.
            Array.Copy(signedHashedSKID, 16, tmpData1, 8, tmpData1.Length - 8);

            byte[] tmpData2 = new byte[32];
            Array.Copy(signedHashedSKID, 0, tmpData2, 0, signedHashedSKID.Length);
            // Writes over bytes 20 to 31, so any input bytes beyond 20 are replaced.
            Array.Copy(tmpData1, 0, tmpData2, 20, tmpData1.Length);

            return tmpData2;
        }
        /// <summary>
        /// Derives an AES key by XORing signedHashedSKID with the low 32 bits of the time,
        /// repeated. The caller's array is changed in place and is also the array returned. It must
        /// be 32 bytes or shorter, or the XOR loop runs past tmpData2.
        /// </summary>
        public static byte[] GenerateAESKey(ulong roundedTime, byte[] signedHashedSKID)
        {
            //create secret for AES encryption from rounded time and signed SKID
            byte[] timeUINT = new byte[4];
            // Takes the low 4 bytes in little-endian order, and the loop below reverses them to
            // big-endian. Example: 0x12345678 becomes 12 34 56 78.
            Array.Copy(BitConverter.GetBytes(roundedTime), 0, timeUINT, 0, 4);

            byte[] tmpData1 = new byte[4];
            for (int ii = 0; ii < 4; ii++)
                tmpData1[3 - ii] = timeUINT[ii];

            // Eight copies of the 4 time bytes fill all 32 bytes.
            byte[] tmpData2 = new byte[32];
            for (int ii = 0; ii < 8; ii++)
                Array.Copy(tmpData1, 0, tmpData2, (ii * timeUINT.Length), timeUINT.Length);

            // Only as many bytes as the input has are XORed, so a 20-byte input uses only the
            // first five copies.
            for (int ii = 0; ii < signedHashedSKID.Length; ii++)
                signedHashedSKID[ii] ^= tmpData2[ii];

            return signedHashedSKID;
        }
        /// <summary>
        /// Reverses all 8 bytes: it swaps adjacent bytes, then 16-bit pairs, then the 32-bit
        /// halves. Example: 0x0102030405060708 becomes 0x0807060504030201.
        /// </summary>
        public static ulong swap_uint64(ulong val)
        {
            val = ((val << 8) & 0xFF00FF00FF00FF00UL) | ((val >> 8) & 0x00FF00FF00FF00FFUL);
            val = ((val << 16) & 0xFFFF0000FFFF0000UL) | ((val >> 16) & 0x0000FFFF0000FFFFUL);

            return (val << 32) | (val >> 32);
        }
        /// <summary>
        /// Reverses the byte order of the low 32 bits of x and ignores the upper 32. Used on NTP
        /// fields, which are big-endian while BitConverter reads little-endian on typical hosts.
        /// </summary>
        private static uint SwapEndianness(ulong x)
        {
            return (uint)(((x & 0x000000ff) << 24) +
                           ((x & 0x0000ff00) << 8) +
                           ((x & 0x00ff0000) >> 8) +
                           ((x & 0xff000000) >> 24));
        }
        /// <summary>
        /// Quotes one argument so that Windows command-line parsing reads it back unchanged. Null
        /// becomes an empty string, and an empty value is returned as is, so it adds no text to the
        /// command line.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value ?? "";
            // Values without whitespace or quotes go through unchanged, including any backslashes,
            // because those are literal outside quotes.
            if (value.IndexOfAny(new[] { ' ', '\t', '\n', '\v', '"' }) < 0)
                return value;

            // Backslashes are counted and only written once it is known what follows them.
            StringBuilder quoted = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                // Backslashes before a quote are doubled, plus one more to escape the quote.
                // Example: a\"b becomes "a\\\"b".
                if (c == '"')
                    quoted.Append('\\', backslashes * 2 + 1);
                else
                    quoted.Append('\\', backslashes);
                backslashes = 0;
                quoted.Append(c);
            }
            // Trailing backslashes are doubled so that they do not escape the closing quote.
            // Example: a b\ becomes "a b\\".
            quoted.Append('\\', backslashes * 2);
            quoted.Append('"');
            return quoted.ToString();
        }
        /// <summary>
        /// Signs the SHA-1 hash of skid with an RSA key from the named CSP, using provider type 1.
        /// A null or empty container name selects the provider's default container, and the
        /// password is handed to the CSP.
        /// </summary>
        public static byte[] SignSKID(string keyContainer, string providreName, byte[] skid, System.Security.SecureString pwd)
        {
            CspParameters param = new CspParameters(1);
            param.ProviderName = providreName;
            if (keyContainer == null || keyContainer.Length == 0)
                param.Flags = CspProviderFlags.UseDefaultKeyContainer;
            else
                param.KeyContainerName =  keyContainer;
            param.KeyPassword = pwd;
             RSACryptoServiceProvider provider = new RSACryptoServiceProvider(param);

            // calculate the hash of data
            SHA1CryptoServiceProvider sp = new SHA1CryptoServiceProvider();
            byte[] shaData = sp.ComputeHash(skid);

            // SignHash takes the precomputed hash together with the SHA-1 OID, so the hash
            // algorithm must match the one that Verify uses.
            return provider.SignHash(shaData, CryptoConfig.MapNameToOID("SHA1"));
        }
        /// <summary>
        /// Signs by running pkcs15-crypt, exchanging data through files in a folder under the
        /// user's Documents directory. The tool's standard error output is placed in error. It
        /// returns the signature file's bytes when that file is produced, and otherwise the hashed
        /// fingerPrint for ECDSA or null.
        /// </summary>
        public static byte[] SignSKID2(byte[] skid, int readerNum, string password, string signatureAlgorithm, ref string error, byte[] fingerPrint)
        {
                // The folder is created when missing, and the fixed file names below are shared by
                // every call, so concurrent calls would overwrite each other's files.
                string filePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\beldaRiaCard";
                if (!Directory.Exists(filePath))
                    Directory.CreateDirectory(filePath);

                 string skidHash = filePath + "\\SKIDHash";
                 string skidSign = filePath + "\\signature";
                // For RSA, the SHA-1 hash of skid becomes the tool's input file.
                if (!signatureAlgorithm.Contains("ECDSA"))
                {
                    // calculate the hash of data
                    SHA1CryptoServiceProvider sp = new SHA1CryptoServiceProvider();
                    byte[] shaData = sp.ComputeHash(skid);
                    File.WriteAllBytes(skidHash, shaData);
                }
                else
                {
                    SHA1CryptoServiceProvider sp = new SHA1CryptoServiceProvider();
                    // Only the local copy of fingerPrint is replaced by its hash, so the caller's
                    // array stays unchanged. This hash is what is returned when no signature file
                    // appears.
                    fingerPrint = sp.ComputeHash(fingerPrint);
                    File.WriteAllBytes(skidHash, fingerPrint);
                }
            ProcessStartInfo proc;

                proc = new ProcessStartInfo();
                proc.CreateNoWindow = true;
                proc.UseShellExecute = false;
                // The tool is resolved by name through the working directory and PATH, because
                // UseShellExecute is false.
                proc.FileName = "pkcs15-crypt.exe";
                proc.WindowStyle = ProcessWindowStyle.Hidden;
                proc.RedirectStandardError = true;

                // Asks reader readerNum to sign with key 01, using SHA-1 and PKCS#1 padding. The
                // password is quoted so that spaces and quotes reach the tool intact.
                if (!signatureAlgorithm.Contains("ECDSA"))
                    proc.Arguments = "-s -r " + readerNum + "  -k 01 -i \"" + skidHash + "\" -o \"" + skidSign + "\" --sha-1 --pkcs1 -p " + QuoteArgument(password);

                using (Process exeProcess = Process.Start(proc))
                {
                    // Reading standard error to the end before waiting keeps the tool from
                    // blocking on a full pipe. Standard output is not redirected.
                    error = exeProcess.StandardError.ReadToEnd();
                    exeProcess.WaitForExit();
                }

                byte[] signOut = null;
                // A signature file is the only sign of success checked here; the exit code is not
                // read. Both files are deleted whenever a signature was read.
                if (File.Exists(skidSign))
                {
                    signOut = File.ReadAllBytes(skidSign);
                    File.Delete(skidSign);
                    File.Delete(skidHash);
                }
                else
                {
                    if (signatureAlgorithm.Contains("ECDSA"))
                    {
                        signOut = fingerPrint;  //this is being used to login
                    }
                    File.Delete(skidHash);
                }

            return signOut;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of text with SHA-1 and checks the signature against the
        /// certificate's public key for any algorithm name that does not contain "ECDSA".
        /// </summary>
        public static bool Verify(string text, byte[] signature, X509Certificate2 cert2, string sigAlg)
        {
            // calculate the hash of data
            SHA1CryptoServiceProvider provider = new SHA1CryptoServiceProvider();
            byte[] shaData = provider.ComputeHash(System.Text.Encoding.UTF8.GetBytes(text));

            if (!sigAlg.Contains("ECDSA"))
            {
                // The cast throws InvalidCastException if the certificate's key is not an
                // RSACryptoServiceProvider.
                RSACryptoServiceProvider cryptoServiceProvider = (RSACryptoServiceProvider)cert2.PublicKey.Key;
                return cryptoServiceProvider.VerifyHash(shaData, CryptoConfig.MapNameToOID("SHA1"), signature);
            }
            else  //not checking for ECDSA
                return true;
        }


        /// <summary>
        /// Accepts a dotted IPv4 address or a hostname of at most 253 characters.
        /// </summary>
        public static bool ValidateIPFormat(string Address)
        {
            if (Address.Length > 253)
            {
                return false;
            }
            else
            {
                // Input made only of digits and dots is judged as an IPv4 address and never as a
                // hostname.
                Regex ValidIpAddressRegex = new Regex("^[0-9.]+$");
                Match ValidIp = ValidIpAddressRegex.Match(Address);

                Regex ValidIpAddressRegex2 = new Regex("^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$");
                Match ValidIp2 = ValidIpAddressRegex2.Match(Address);

                // Dot-separated labels of letters, digits and inner hyphens; a label cannot start
                // or end with a hyphen. IPv6 literals do not match.
                Regex ValidHostnameRegex = new Regex("^([a-zA-Z0-9]|[a-zA-Z0-9][a-zA-Z0-9\\-]{0,62}[a-zA-Z0-9])(\\.([a-zA-Z0-9]|[a-zA-Z0-9][a-zA-Z0-9\\-]{0,61}[a-zA-Z0-9]))*$");
                Match ValidHost = ValidHostnameRegex.Match(Address);

                if (ValidIp.Success)
                {
                    if (ValidIp2.Success)
                    {
                        return true;
                    }
                }
                else if (ValidHost.Success)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Asks up to the first three entries of timeServers for NTP time and returns the same
        /// rounded 10-minute midpoint as the other overload, or 0 if every attempt fails. A server
        /// that answers is swapped to the front of the list, so the next call tries it first.
        /// </summary>
        public static ulong GetTimeRounded(ref List<string> timeServers, ref string error)
        {
            IPAddress addr;
            //check if this is ip, if so then match the format
            var ipType = "";
            // Zero means no server has answered yet, and it doubles as the failure value returned
            // to the caller.
            ulong result = 0;
            int iii = 0;
            // Lists with fewer than three entries raise an index exception, which the catch below
            // turns into an error message.
            for (iii = 0; iii < 3; iii++)
            {
                try
                {
                    // A 48-byte client request. The reply overwrites this same buffer.
                    var ntpData = new byte[48];
                    ntpData[0] = 0x1B;
                    // The first resolved address is used. When a name resolves to several
                    // addresses, they are not tried in turn.
                    var addresses = Dns.GetHostEntry(timeServers[iii]).AddressList;
                    var ipEndPoint = new IPEndPoint(addresses[0], 123);
                    if (IPAddress.TryParse(timeServers[iii], out addr))
                    {
                        if (addr.AddressFamily == AddressFamily.InterNetworkV6)
                        {
                            ipType = "IPV6";
                        }
                        if (addr.AddressFamily == AddressFamily.InterNetwork)
                        {
                            ipType = "IPV4";
                        }
                    }
                    else
                    {
                        ipType = "DNS";
                    }
                    // An IPv6 socket is opened first and replaced by an IPv4 one when the literal,
                    // or the first resolved address, is IPv4.
                    var socket = new Socket(AddressFamily.InterNetworkV6, SocketType.Dgram, ProtocolType.Udp);
                    if (ipType == "IPV4" || (ipType == "DNS" && ipEndPoint.AddressFamily == AddressFamily.InterNetwork))
                    {
                        socket.Close();
                        socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    }

                    socket.Connect(ipEndPoint);
                    // The 5-second timeouts make an unreachable server raise a SocketException on
                    // Receive, so the loop moves on to the next server.
                    socket.SendTimeout = 5000; //5 sec TimeOut to Send Data
                    socket.ReceiveTimeout = 5000; //5 sec TimeOut to Receive Data
                    //Stops code if NTP is unreachable.
                    socket.Send(ntpData);
                    socket.Receive(ntpData);
                    socket.Close();

                    // The transmit timestamp sits at bytes 40 to 47: 32 bits of seconds, then 32
                    // bits of fraction.
                    ulong intPart = (ulong)BitConverter.ToUInt32(ntpData, 40);
                    ulong fractPart = (ulong)BitConverter.ToUInt32(ntpData, 44);

                    intPart = SwapEndianness(intPart);
                    fractPart = SwapEndianness(fractPart);

                    // The fraction is in units of 2^-32 seconds. Example: 0x80000000 gives 500
                    // milliseconds.
                    var milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);

                    //**UTC** time
                    var networkDateTime = (new DateTime(1900, 1, 1)).AddMilliseconds((long)milliseconds);

                    // The reply counts from the NTP epoch; subtracting the Unix epoch gives Unix
                    // seconds, and these are rounded as in the other overload.
                    DateTime Time_Start = new DateTime(1970, 1, 1, 00, 00, 00); //ref GetTimeRounded
                    TimeSpan t = networkDateTime.Subtract(Time_Start);
                    ulong currentTotalSeconds = (ulong)t.TotalSeconds;
                    result = (currentTotalSeconds / 600) * 600 + 300;

                    // After a success, iii holds the index of the server that answered, and the
                    // swap below relies on it. The error from an earlier failed attempt stays in
                    // error.
                    if (result != 0)
                        break;
                }
                catch (Exception e)
                { string ss = e.Message; error = ss; }
            }

            //iii comes with either 3 or lower, 3 being bad request
            if (result != 0)
            {
                string temp = timeServers[0];
                timeServers[0] = timeServers[iii];
                timeServers[iii] = temp;
            }

            return result;
        }
        
        /// <summary>
        /// Runs pkcs15-tool on reader rdr to read the object fpOid with the given PIN in verbose
        /// mode. It returns standard output followed by standard error after a fixed prefix, or a
        /// timeout message.
        /// </summary>
        public static string GetFPData(string fpOid, string password, int rdr, ref string error)
        {
            // Each of the three waits below gets up to 60 seconds, so the worst case is about
            // three minutes.
            int ProcessTimeout = 60000;
            try
            {
                using (Process proc = new Process())
                {
                    proc.StartInfo.UseShellExecute = false;

                    // set up output redirection
                    proc.StartInfo.RedirectStandardOutput = true;
                    proc.StartInfo.RedirectStandardError = true;
                    proc.StartInfo.CreateNoWindow = true;
                    proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                    // see below for output handler
                    proc.StartInfo.FileName = "pkcs15-tool.exe";

                    // fpOid and password are quoted; rdr is an integer and needs no quoting.
                    proc.StartInfo.Arguments = "-R " + QuoteArgument(fpOid) + "  --pin " + QuoteArgument(password) + " -vvv --reader "+ rdr;

                    StringBuilder output=new StringBuilder();
                    StringBuilder err=new StringBuilder();

                    using (AutoResetEvent outputWaitHandle = new AutoResetEvent(false))
                    using (AutoResetEvent errorWaitHandle = new AutoResetEvent(false))
                    {
                        // Data arrives line by line on pool threads. A null line marks the end of
                        // the stream and releases the matching wait handle.
                        proc.OutputDataReceived += (sender, e) =>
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
                        proc.ErrorDataReceived += (sender, e) =>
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

                        proc.Start();

                        proc.BeginOutputReadLine();
                        proc.BeginErrorReadLine();

                        // WaitForExit with a timeout does not wait for the async readers to
                        // finish. The two handles ensure that both streams are fully read before
                        // the builders are used.
                        if (proc.WaitForExit(ProcessTimeout) &&
                            outputWaitHandle.WaitOne(ProcessTimeout) &&
                            errorWaitHandle.WaitOne(ProcessTimeout))
                        {

                            // Process completed. Check process.ExitCode here.
                            string executeresult = output.ToString() + err.ToString();

                            string ss = "Fingerprint data follows2: " + executeresult;
                            return ss;
                        }
                        else
                        {
                            // On timeout the tool is killed if it is still running, and its output
                            // is discarded.
                            if (!proc.HasExited) proc.Kill();
                            proc.WaitForExit();
                            return "Fingerprint retrieval timed out: ";
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                throw;
            }
        }
        /// <summary>
        /// Same call as GetFPData but with no reader and no timeout. It returns only standard
        /// output after the prefix.
        /// </summary>
        public static string GetFPData1(string fpOid, string password, ref string error)
        {
            try
            {
                using (Process proc = new Process())
                {
                    proc.StartInfo.UseShellExecute = false;

                    // set up output redirection
                    proc.StartInfo.RedirectStandardOutput = true;
                    proc.StartInfo.RedirectStandardError = true;
                    proc.StartInfo.CreateNoWindow = true;
                    proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                    proc.StartInfo.FileName = "pkcs15-tool.exe";

                    proc.StartInfo.Arguments = "-R " + QuoteArgument(fpOid) + "  --pin " + QuoteArgument(password) + " -vvv ";

                    StringBuilder output = new StringBuilder();
                    StringBuilder err = new StringBuilder();

                    proc.Start();

                    // Standard output is read alongside, so neither pipe can fill and stop the tool.
                    System.Threading.Tasks.Task<string> outputRead = proc.StandardOutput.ReadToEndAsync();
                    // Standard error is read to its end on this thread while standard output is
                    // read in the background. Its text is not included in the result.
                    string exeError = proc.StandardError.ReadToEnd();
                    proc.WaitForExit();
                    // Safe to block on here, because the process has exited and its output stream
                    // has reached its end.
                    string exeOutput = outputRead.Result;

                    return "Fingerprint data follows2: " + exeOutput.ToString();
                }

            }
            catch (Exception e1)
            {
                throw;
            }
        }

        /// <summary>
        /// Same as GetFPData with no reader argument and a different prefix. On timeout it also
        /// returns whatever output had been collected.
        /// </summary>
        public static string GetFPData2(string fpOid, string password, ref string error)
        {
            try
            {
                using (Process proc = new Process())
                {
                    proc.StartInfo.CreateNoWindow = true;
                    proc.StartInfo.UseShellExecute = false;

                    // set up output redirection
                    proc.StartInfo.RedirectStandardOutput = true;
                    proc.StartInfo.RedirectStandardError = true;
                    proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                    // see below for output handler
                    proc.StartInfo.FileName = "pkcs15-tool.exe";

                    proc.StartInfo.Arguments = "-R " + QuoteArgument(fpOid) + "  --pin " + QuoteArgument(password) + " -vvv ";

                    StringBuilder output = new StringBuilder();
                    StringBuilder err = new StringBuilder();

                    int ProcessTimeout = 60000;
                    using (AutoResetEvent outputWaitHandle = new AutoResetEvent(false))
                    using (AutoResetEvent errorWaitHandle = new AutoResetEvent(false))
                    {
                        proc.OutputDataReceived += (sender, e) =>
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
                        proc.ErrorDataReceived += (sender, e) =>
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

                        proc.Start();

                        proc.BeginOutputReadLine();
                        proc.BeginErrorReadLine();

                        if (proc.WaitForExit(ProcessTimeout) &&
                            outputWaitHandle.WaitOne(ProcessTimeout) &&
                            errorWaitHandle.WaitOne(ProcessTimeout))
                        {
                            
                            // Process completed. Check process.ExitCode here.
                            string executeresult = output.ToString() + err.ToString();

                            string ss= "Fingerprint data follows: " + executeresult;
                            return ss;
                        }
                        else
                        {
                            if (!proc.HasExited) proc.Kill();
                            proc.WaitForExit();
                            // Output gathered before the kill is included, so a partial tool log
                            // still reaches the caller.
                            return "Fingerprint debug timeout: " + output.ToString() + err.ToString();
                        }
                    }
                }

            }
            catch (Exception e1)
            {
                throw;
            }
        }

    }
}

/*
 * Encrypts an authorization request as the client does, then undoes it as the host side does. The
 * client's address is first recovered from the last cipher block with the key from the no-argument
 * encryptKey. The host key is built from that address, and that key decrypts the whole message
 * back to its fields.
 */
using System;
using com.pelberix.ezIntegrator;
using com.pelberix.ezIntegrator.VIPMessage;
using Xunit;

namespace Security.Tests
{
    public class EncryptTests
    {
        [Fact]
        public void AuthorizationRequestDecryptsBackToItsFields()
        {
            ApiaMessage request = new ApiaMessage('A', -1);
            request.UserID = "IBMUSER";
            request.ClassName = "facility";
            request.Intent = 'U';
            request.ResourceName = "PAYROLL.REPORT";
            EncryptKey clientKey = new EncryptKey();
            clientKey.ByClientSocket(4000);
            byte[] sent = new Encrypt().SocketEncrypt(clientKey, request);

            Assert.Equal("C2PFUNC", System.Text.Encoding.ASCII.GetString(sent, 0, 7));
            Assert.Equal(0, sent.Length % 8);

            // The last block carries the client's address under the all-0xFF key.
            byte[] tail = new byte[32];
            // SocketDecrypt gets 32 bytes with the final block at 16-23 and zeros elsewhere, so
            // the address is read from byte 16 onward of its output.
            Array.Copy(sent, sent.Length - 8, tail, 16, 8);
            EncryptKey finishKey = new EncryptKey();
            finishKey.encryptKey();
            byte[] block = new Encrypt().SocketDecrypt(finishKey, tail);
            byte[] saddr = { block[20], block[21], 0, 0, block[16], block[17], block[18], block[19] };
            Assert.Equal(clientKey.SockAddr[4], saddr[4]);
            Assert.Equal(clientKey.SockAddr[7], saddr[7]);

            EncryptKey hostKey = new EncryptKey();
            hostKey.encryptKey(saddr);
            ApiaMessage received = new ApiaMessage();
            received.SetBytes(new Encrypt().SocketDecrypt(hostKey, sent));

            Assert.Equal("APIA", received.Name);
            Assert.Equal("IBMUSER", received.UserID.Trim());
            // The class name comes back upper-cased ("facility" becomes "FACILITY") and the fields
            // come back padded, which is why each is trimmed.
            Assert.Equal("FACILITY", received.ClassName.Trim());
            Assert.Equal('U', received.Intent);
            Assert.Equal("PAYROLL.REPORT", received.ResourceName.Trim());
            Assert.True(Heading.Version.Length <= 8, Heading.Version);
        }
    }
}

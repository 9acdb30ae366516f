/*
 * Checks how the message classes build and read bytes. A message built after its fields are set
 * must carry those fields. Message.GetBytes must take a slice from an offset and pad it. ezInteger
 * must write zero-padded digits without cutting any off. An optional password check must accept an
 * empty SecureString and refuse a long one. Text decodes a byte range as ASCII so the assertions
 * compare fixed-width fields as strings.
 */
using System;
using System.Security;
using System.Text;
using com.pelberix.ezIntegrator;
using com.pelberix.ezIntegrator.VIPMessage;
using Xunit;

namespace Security.Tests
{
    public class MessageTests
    {
        /// <summary>
        /// The range is start to start plus length. A range past the end of the array makes
        /// GetString throw, which fails the test.
        /// </summary>
        static string Text(byte[] bytes, int start, int length)
        {
            return Encoding.ASCII.GetString(bytes, start, length);
        }

        [Fact]
        public void BuiltBytesFollowTheFieldsSetLast()
        {
            ApisMessage smf = new ApisMessage();
            smf.EyeCatcher = "EZPIV";
            smf.AddDataSection("RUN", "data");
            ApisMessage received = new ApisMessage();
            // Round trip: bytes built by one ApisMessage are parsed into a new one. Trim lets the
            // assertion pass whether or not the parsed eye-catcher keeps padding.
            received.SetBytes(smf.GetBytes());
            Assert.Equal("EZPIV", received.EyeCatcher.Trim());

            RacfMessage racf = new RacfMessage();
            racf.SetCommand("LU IBMUSER");
            Assert.Contains("LU IBMUSER", Text(racf.GetBytes(), 0, racf.Length));
            // Bytes built after a second SetCommand must carry the new command.
            racf.SetCommand("LG SYS1");
            Assert.Contains("LG SYS1", Text(racf.GetBytes(), 0, racf.Length));

            // The header's length field follows a length set on the message.
            racf.Length = 2000;
            byte[] bytes = racf.GetBytes();
            Assert.Equal(2000, bytes.Length);
            // Worked: Length 2000 gives an array of exactly 2000 bytes and is written as the eight
            // ASCII digits "00002000" at offset 8.
            Assert.Equal("00002000", Text(bytes, 8, 8));
        }

        [Fact]
        public void BytesAreTakenFromTheirOffsetAndNumbersKeepAllDigits()
        {
            Message message = new Message();
            message.Add("0123456789");
            // The first argument is the length and the second the offset. GetBytes(8, 5) finds
            // only "56789" left after offset 5, so three spaces pad it to 8. GetBytes(3, 2) gives
            // "234".
            Assert.Equal("56789   ", Text(message.GetBytes(8, 5), 0, 8));
            Assert.Equal("234", Text(message.GetBytes(3, 2), 0, 3));

            Assert.Equal("00042", Text(ezInteger.GetBytes(42, 5), 0, 5));
            // A width of 3 for 12345 still yields all five digits, so the width pads but does not
            // cut here.
            Assert.Equal("12345", Text(ezInteger.GetBytes(12345, 3), 0, 5));
            Assert.Equal("987", Text(new ezInteger(987).GetBytes(), 0, 3));
        }

        /// <summary>
        /// Exposes UserPW's validatePassword with false as its second argument, which this test
        /// treats as the password being optional.
        /// </summary>
        class OptionalPassword : UserPW
        {
            public void Check(SecureString password) { validatePassword(password, false); }
        }

        [Fact]
        public void AnEmptyOptionalSecurePasswordPasses()
        {
            // An empty SecureString must pass without throwing. Nine characters must throw the
            // length message.
            new OptionalPassword().Check(new SecureString());
            Exception ex = Assert.ThrowsAny<Exception>(() => new OptionalPassword().Check(ezString.Secure("TOOLONGPW")));
            Assert.StartsWith("New Password must be less or equal to 8", ex.Message);
        }
    }
}

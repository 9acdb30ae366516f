/*
 * Tests PIVOperationsPCSC against the virtual card, with each test opening its own object through
 * Card.Open. The "card" collection runs these tests one at a time, because they all share that
 * card, its PIN tries and its verified state.
 */
using System;
using System.IO;
using melleLor;
using Xunit;

namespace Security.Tests
{
    [Collection("card")]
    public class CardTests
    {
        [Fact]
        public void ReaderSearchSelectsTheReaderHoldingTheCard()
        {
            PIVOperationsPCSC card = Card.Open();
            IReaderInfo info = card.GetReaderInfo();
            // Both virtual readers are listed in this order, and the reader holding the card is
            // picked at index 0.
            Assert.Equal(new[] { Card.Reader, Card.EmptyReader }, info.ReaderList);
            Assert.Equal(Card.Reader, info.SelectedReaderName);
            Assert.Equal(0, info.SelectedReaderIndex);
            Assert.False(card.VerifyCard(Card.EmptyReader, "leave"));
        }

        [Fact]
        public void LoadCardReadsCertificateAndChuid()
        {
            PIVOperationsPCSC card = Card.Open();
            card.LoadCard(Card.Reader, Card.Logger, Card.Pin, false);
            Assert.Equal(File.ReadAllBytes(Path.Combine(Host.RunDir, "card.der")), card.X509Cert);
            Assert.Equal(Card.Info["FASCN"], BitConverter.ToString(card.ChuidFascn).Replace("-", ""));
            Assert.True(card.IsValidGuid);
            Assert.True(card.IsValidated);
        }

        [Fact]
        public void TlvParsingTakesMultiByteTags()
        {
            // A discovery object's PIN usage policy has the two-byte tag 5F2F.
            var list = BerTlv.parseTlv(new byte[] { 0x5F, 0x2F, 0x02, 0x40, 0x10, 0x70, 0x01, 0xAA });
            // The byte 5F has its five low bits set (0x5F & 0x1F = 0x1F), so the tag continues
            // into 2F. Here 5F 2F 02 40 10 gives tag 5F2F with value 40 10, and 70 01 AA gives tag
            // 70 with value AA.
            Assert.Equal(new[] { 0x5F2F, 0x70 }, list.ConvertAll(t => t.Tag));
            Assert.Equal(new byte[] { 0x40, 0x10 }, list[0].Value);
            Assert.Equal(new byte[] { 0xAA }, list[1].Value);
        }

        [Fact]
        public void WrongPinIsRefused()
        {
            PIVOperationsPCSC card = Card.Open();
            PIVException ex = Assert.Throws<PIVException>(() => card.LoadCard(Card.Reader, Card.Logger, "999999", false));
            Assert.Equal(113, ex.ExceptionNumber);
            card.LoadCard(Card.Reader, Card.Logger, Card.Pin, false);
            Assert.NotNull(card.X509Cert);
        }
    }
}

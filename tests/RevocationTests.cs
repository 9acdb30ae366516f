/*
 * Builds a new leaf certificate signed by the test CA, with two CRL distribution points and no
 * AIA, and writes a CRL for it into the directory served over HTTP. IssuerInfo.AIAorCDP then
 * checks the certificate against that CRL. First the CRL lists the certificate as revoked for key
 * compromise, and the check must fail with EZPIV339. Then the CRL is rewritten with no entries but
 * signed by a key that is not the CA's, and the check must throw. Both versions use one file name
 * unique to the run, and the file is deleted at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using melleLor;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// A certificate with no Authority Information Access is checked against the CRL of its
    /// distribution points, served by the test CA's HTTP stand-in.
    /// </summary>
    public class RevocationTests
    {
        /// <summary>
        /// Host.Init runs before each test, because the test reads ca.crt and ca.key under
        /// Host.RunDir and writes into its www directory.
        /// </summary>
        public RevocationTests() { Host.Init(); }

        /// <summary>
        /// Wraps one URL in a distribution point with no reasons and no CRL issuer. Under RFC 5280
        /// this means the certificate's own issuer issues the CRL.
        /// </summary>
        static DistributionPoint Point(string url)
        {
            return new DistributionPoint(new DistributionPointName(new GeneralNames(new GeneralName(GeneralName.UniformResourceIdentifier, url))), null, null);
        }

        /// <summary>
        /// Gives AIAorCDP its ref arguments with these starting values and a home directory under
        /// Host.RunDir. The certificate is passed both as encoded bytes and as an X509Certificate2.
        /// Returns the call's result and its error message.
        /// </summary>
        static bool CheckByCrl(Org.BouncyCastle.X509.X509Certificate cert, out string message)
        {
            string eMess = "", ocspUrl = "";
            bool validAIA = true, goodCDP = false, ldapAIA = false;
            List<string> ocspUrls = new List<string>(), caIssuerUrls = new List<string>();
            string dir = Path.Combine(Host.RunDir, "home");
            Directory.CreateDirectory(dir);
            bool ok = new IssuerInfo().AIAorCDP(cert.GetEncoded(), ref eMess, ref validAIA, ref goodCDP, ref ldapAIA,
                ref ocspUrls, ref caIssuerUrls, ref ocspUrl, new X509Certificate2(cert.GetEncoded()), dir, Card.Logger, false);
            message = eMess;
            return ok;
        }

        [Fact]
        public void CrlFromTheFirstDistributionPointCountsOnlyWhenTheIssuerSignedIt()
        {
            Org.BouncyCastle.X509.X509Certificate ca = new X509CertificateParser().ReadCertificate(File.ReadAllBytes(Path.Combine(Host.RunDir, "ca.crt")));
            object key = new PemReader(File.OpenText(Path.Combine(Host.RunDir, "ca.key"))).ReadObject();
            // The PEM file may hold either a key pair or just a private key. Both forms are
            // reduced to the private key that signs the certificate and the first CRL.
            AsymmetricKeyParameter caKey = key is AsymmetricCipherKeyPair ? ((AsymmetricCipherKeyPair)key).Private : (AsymmetricKeyParameter)key;
            RsaKeyPairGenerator keys = new RsaKeyPairGenerator();
            keys.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            // other is a second RSA key. It is the leaf's public key and later signs the refused
            // CRL, and it is not the CA's key.
            AsymmetricCipherKeyPair other = keys.GenerateKeyPair();

            // Ticks make the CRL file name and the serial number unique to each run.
            string crlName = "test" + DateTime.Now.Ticks + ".crl";
            X509V3CertificateGenerator certs = new X509V3CertificateGenerator();
            certs.SetSerialNumber(BigInteger.ValueOf(DateTime.Now.Ticks));
            certs.SetIssuerDN(ca.SubjectDN);
            certs.SetSubjectDN(new X509Name("CN=CRL Test User"));
            certs.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            certs.SetNotAfter(DateTime.UtcNow.AddDays(1));
            certs.SetPublicKey(other.Public);
            // The first point is the CRL written below. The second names none.crl, which this test
            // does not write.
            certs.AddExtension(X509Extensions.CrlDistributionPoints, false,
                new CrlDistPoint(new[] { Point("http://127.0.0.1:5580/" + crlName), Point("http://127.0.0.1:5580/none.crl") }));
            Org.BouncyCastle.X509.X509Certificate cert = certs.Generate(new Asn1SignatureFactory("SHA256WithRSA", caKey));

            X509V2CrlGenerator crls = new X509V2CrlGenerator();
            crls.SetIssuerDN(ca.SubjectDN);
            crls.SetThisUpdate(DateTime.UtcNow.AddMinutes(-5));
            crls.SetNextUpdate(DateTime.UtcNow.AddDays(1));
            // The leaf's serial is listed as revoked one minute ago for key compromise. A
            // thisUpdate five minutes back and a nextUpdate a day ahead keep the CRL current.
            crls.AddCrlEntry(cert.SerialNumber, DateTime.UtcNow.AddMinutes(-1), CrlReason.KeyCompromise);
            string crlFile = Path.Combine(Host.RunDir, "www", crlName);
            File.WriteAllBytes(crlFile, crls.Generate(new Asn1SignatureFactory("SHA256WithRSA", caKey)).GetEncoded());

            string message;
            // For the revoked certificate, the check returns false with an EZPIV339 message.
            Assert.False(CheckByCrl(cert, out message));
            Assert.StartsWith("EZPIV339", message);

            // The same CRL signed by another key is refused, not taken as saying "not revoked".
            crls = new X509V2CrlGenerator();
            // No entry is added and the issuer name is still the CA's, so only the signature tells
            // this CRL apart from one the CA issued.
            crls.SetIssuerDN(ca.SubjectDN);
            crls.SetThisUpdate(DateTime.UtcNow.AddMinutes(-5));
            crls.SetNextUpdate(DateTime.UtcNow.AddDays(1));
            File.WriteAllBytes(crlFile, crls.Generate(new Asn1SignatureFactory("SHA256WithRSA", other.Private)).GetEncoded());
            // ThrowsAny accepts whatever exception type the check raises.
            Assert.ThrowsAny<Exception>(() => CheckByCrl(cert, out message));
            // Deleting the per-run CRL keeps the served directory clear, but it is not reached if
            // an assertion above fails.
            File.Delete(crlFile);
        }
    }
}

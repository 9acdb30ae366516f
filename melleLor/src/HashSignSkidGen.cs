using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using log4net;

namespace melleLor
{
    /// <summary>
    /// Makes a card's hashed signature: loads the card with the PIN, checks its PIV Authentication
    /// certificate and takes its Subject Key Identifier, signs the SKID on the card, checks the
    /// signature against the certificate and returns the SHA-256 of the signature.
    /// </summary>
    internal class HashSignSkidGen
    {
        /// <summary>
        /// False with errMsg set when a step fails; a PIVException from the card passes through,
        /// and a signature that the certificate does not verify is one.
        /// </summary>
        public bool Generate(IPivCard pivCard, ILog logger, ref byte[] hashedSignedSKID, ref string errMsg, string readerName, string pin, bool enhancedTraceOn, string path, int readerNumber, string eccType)
        {
            pivCard.ECCSet = eccType;
            pivCard.LoadCard(readerName, logger, pin, enhancedTraceOn);

            byte[] cert = pivCard.X509Cert;
            X509Certificate x509cert = new X509Certificate(cert);
            X509Certificate2 x509cert2 = new X509Certificate2(cert);
            string skid = "";
            if (!new ProcessCerts().ProcessCertificates(pivCard, x509cert, x509cert2, cert, ref skid, logger, ref errMsg, enhancedTraceOn))
            {
                return false;
            }

            // The SKID's text is signed, as Verify hashes the text.
            string signatureAlgorithm = x509cert2.SignatureAlgorithm.FriendlyName;
            string signError = "";
            byte[] signature = CryptoFuns.SignSKID2(Encoding.UTF8.GetBytes(skid), readerNumber, pin, signatureAlgorithm, ref signError, pivCard.Fingerprint);
            if (signature == null)
            {
                errMsg = "EZPIV359: The card did not sign the SKID. " + signError;
                return false;
            }
            if (!CryptoFuns.Verify(skid, signature, x509cert2, signatureAlgorithm))
            {
                throw new PIVException("EZPIV359: The card's signature does not match its certificate.");
            }
            logger.Info("EZPIV359: SKID signed on the card.");

            using (SHA256 sha = SHA256.Create())
            {
                hashedSignedSKID = sha.ComputeHash(signature);
            }
            return true;
        }
    }
}

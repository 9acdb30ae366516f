using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using log4net;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using melleLor;
using PCSC;
using PCSC.Iso7816;
using Xunit;

namespace Security.Tests
{
    /// <summary>The virtual card that scripts/services.sh puts in the first virtual reader.</summary>
    static class Card
    {
        public const string Reader = "Virtual PCD 00 00";
        public const string EmptyReader = "Virtual PCD 00 01";
        public const string Pin = "123456";
        public static readonly ILog Logger = LogManager.GetLogger("ezPIVCard");

        /// <summary>The card object as Program.Main wires it.</summary>
        public static PIVOperationsPCSC Open(string eccType = "GUID")
        {
            IContextFactory factory = ContextFactory.Instance;
            ISCardContext context = factory.Establish(SCardScope.System);
            return new PIVOperationsPCSC
            {
                Context = factory,
                ctxBase = context,
                myReader = new IsoReader(context, releaseContextOnDispose: true),
                UserCardType = 3,
                ECCSet = eccType
            };
        }

        /// <summary>The Config.xml the program reads, in this user's folder.</summary>
        public static string ConfigFile
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ezPIVCard", "Config.xml"); }
        }

        /// <summary>Starts from the Config.xml the start command gives a first run.</summary>
        public static void UseFirstRunConfig()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFile));
            File.Copy(Path.Combine(Host.RunDir, "..", "..", "melleLor", "Config.xml"), ConfigFile, true);
        }

        /// <summary>
        /// The SHA-256 of the signature the card's key makes of its certificate's Subject Key
        /// Identifier (the text, SHA-1, PKCS#1), worked out here from stubs/setup.sh's key.
        /// </summary>
        public static byte[] ExpectedHashedSignature()
        {
            X509Certificate2 cert = new X509Certificate2(Path.Combine(Host.RunDir, "card.der"));
            string skid = ((X509SubjectKeyIdentifierExtension)cert.Extensions["2.5.29.14"]).SubjectKeyIdentifier;
            object key = new PemReader(File.OpenText(Path.Combine(Host.RunDir, "card.key"))).ReadObject();
            ISigner signer = SignerUtilities.GetSigner("SHA1withRSA");
            signer.Init(true, key is AsymmetricCipherKeyPair ? ((AsymmetricCipherKeyPair)key).Private : (ICipherParameters)key);
            byte[] text = Encoding.UTF8.GetBytes(skid);
            signer.BlockUpdate(text, 0, text.Length);
            using (SHA256 sha = SHA256.Create()) return sha.ComputeHash(signer.GenerateSignature());
        }

        /// <summary>What stubs/setup.sh wrote into card.txt.</summary>
        public static Dictionary<string, string> Info
        {
            get { return File.ReadAllLines(Path.Combine(Host.RunDir, "card.txt")).Select(l => l.Split(' ')).ToDictionary(f => f[0], f => f[1]); }
        }
    }

    /// <summary>The tests that use the card run one at a time.</summary>
    [CollectionDefinition("card", DisableParallelization = true)]
    public class CardCollection { }
}

using System.Collections.Generic;
using System.IO;
using System.Linq;
using log4net;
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

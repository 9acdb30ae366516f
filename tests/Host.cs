using System.IO;
using com.pelberix.ezIntegrator;

namespace Security.Tests
{
    /// <summary>Where scripts/services.sh starts the host stand-in.</summary>
    static class Host
    {
        public const string Name = "127.0.0.1";
        public const int Port = 5500;
        public const int TlsPort = 5501;

        static Host()
        {
            ezBase.RetryDelay = 20;
            ezBase.MaxRetries = 250;
        }

        public static void Init() { }

        /// <summary>The folder the stand-ins run in (stubs/run).</summary>
        public static string RunDir
        {
            get
            {
                string dir = Directory.GetCurrentDirectory();
                while (!File.Exists(Path.Combine(dir, "Security.slnx"))) dir = Path.GetDirectoryName(dir);
                return Path.Combine(dir, "stubs", "run");
            }
        }
    }
}

using System;
using System.IO;
using System.Reflection;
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
            // The card program finds its tools at BaseDirectory + name: an application's base ends
            // with a separator, the test runner's here does not.
            AppDomain domain = AppDomain.CurrentDomain;
            if (!domain.BaseDirectory.EndsWith("/"))
            {
                AppDomainSetup setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(domain);
                setup.ApplicationBase = domain.BaseDirectory + "/";
            }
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

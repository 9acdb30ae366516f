using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using com.pelberix.ezIntegrator;
using Xunit;

namespace Security.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Init has an empty body; calling it forces Host's static constructor, which sets the
        /// retry delay and count, to run before any request.
        /// </summary>
        public LibraryTests() { Host.Init(); }

        [Fact]
        public void PingOverTcpAndTls()
        {
            ezIntegPing ping = new ezIntegPing(Host.Name, Host.Port);
            Assert.True(ping.sendRequest());
            Assert.Equal(0, ping.getReturnCode());

            ezIntegPing tlsPing = new ezIntegPing();
            SSLWrap ssl = tlsPing.openSSL(Host.Name, Host.TlsPort);
            ssl.AcceptSelfSigned = true;
            Assert.True(tlsPing.sendRequest(ssl));
            Assert.Equal(0, tlsPing.getReturnCode());
            Assert.StartsWith("000000", tlsPing.getMessage());
            tlsPing.closeSSL(ssl);

            // The host closes a connection that sends no request: the test exchange ends too.
            SSLWrap probe = new SSLWrap { ServerHostName = Host.Name, ServerPort = Host.TlsPort, AcceptSelfSigned = true };
            // Wait returns false if Test has not finished within 20 seconds, so a hang fails this
            // assertion instead of stalling the test run.
            Assert.True(Task.Run(() => probe.Test()).Wait(TimeSpan.FromSeconds(20)));
        }

        [Fact]
        public void AuthorizationAllowsAndRefusesByAccessLevel()
        {
            ezIntegAuthorization auth = new ezIntegAuthorization();
            auth.sendRequest(Host.Name, Host.Port, "IBMUSER", "FACILITY", "PAYROLL.REPORT", 'U');
            Assert.Equal(ezIntegAuthorization.EZINTEG_SUCCESS, auth.getReturnCode());

            auth.sendRequest(Host.Name, Host.Port, "AUTHUSER", "FACILITY", "PAYROLL.REPORT", 'U', false);
            Assert.Equal(ezIntegAuthorizationExceptionCodes.EZINTEG_USER_NOT_AUTHORIZED_BY_RACF, auth.getReturnCode());
            Assert.Equal(8, auth.extractRACFCode());
            Assert.Equal(8, auth.extractSAFCode());
        }

        [Fact]
        public void SmfRecordReachesTheHostsFile()
        {
            // The ticks make the label unique to this run, so Single matches exactly this run's
            // line even when the file holds records from earlier runs.
            string label = "RUN" + DateTime.Now.Ticks;
            ezIntegSMFRecord record = new ezIntegSMFRecord(Host.Name, Host.Port, DateTime.Now, DateTime.Now, "PELBERIX", "EZPIV", label, "card registered");
            Assert.True(record.writeRecord());
            Assert.Equal(0, record.getReturnCode());
            string line = File.ReadAllLines(Path.Combine(Host.RunDir, "hostdata.smf")).Single(l => l.Contains(label));
            Assert.Contains("PELBERIX EZPIV " + label + "=card registered", line);

            // A section as long as the whole record limit is refused with an exception instead of
            // being written.
            Exception ex = Assert.ThrowsAny<Exception>(() => record.writeRecord(Host.Name, Host.Port, DateTime.Now, DateTime.Now, "PELBERIX", "EZPIV", "BIG", new string('X', ezIntegSMFRecord.SMF_MAX_RECORD_LENGTH)));
            Assert.StartsWith("Record section too large", ex.Message);
        }

        [Fact]
        public void RequestsShareAnOpenSocketUntilClosed()
        {
            ezIntegAuthorization auth = new ezIntegAuthorization();
            TcpClient socket = auth.openSocket(Host.Name, Host.Port);
            auth.sendRequest(socket, "IBMUSER", "FACILITY", "PAYROLL.REPORT", 'R');
            Assert.Equal(0, auth.getReturnCode());
            // The same open socket carries a second request, for a user the host does not know,
            // and the return code changes to match that request.
            auth.sendRequest(socket, "NOBODY", "FACILITY", "PAYROLL.REPORT", 'R');
            Assert.Equal(ezIntegAuthorization.EZINTEG_USER_NOT_DEFINED_TO_RACF, auth.getReturnCode());
            Assert.True(auth.closeSocket(socket));
            Assert.False(socket.Connected);
        }

        [Fact]
        public void RefusedConnectionIsLoggedAndThrown()
        {
            ezIntegPing ping = new ezIntegPing(Host.Name, 1);
            Exception ex = Assert.ThrowsAny<Exception>(() => ping.sendRequest());
            Assert.Contains("Failure to communicate with the Security on Demand host server", ex.Message);
            // Passes if any log file in the working folder names the refused host and port, so a
            // file left by an earlier run can also satisfy this check.
            Assert.Contains(Directory.GetFiles(".", "ezIntegCSAPI_*.log"),
                f => File.ReadAllText(f).Contains("(" + Host.Name + ":1)"));
        }
    }
}

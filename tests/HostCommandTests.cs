using System;
using com.pelberix.ezIntegrator;
using Xunit;

namespace Security.Tests
{
    public class HostCommandTests
    {
        /// <summary>
        /// Init has an empty body; calling it makes the runtime run Host's static constructor,
        /// which sets the retry delay and count and the base directory, before this test touches
        /// the network.
        /// </summary>
        public HostCommandTests() { Host.Init(); }

        /// <summary>
        /// Builds a new object for every call, so no user, password or result carries over from one
        /// logon to the next.
        /// </summary>
        static ezIntegAuthentication Logon(string user, string password, string newPassword)
        {
            ezIntegAuthentication auth = new ezIntegAuthentication();
            auth.setUserID(user);
            auth.setPassword(password);
            auth.setNewPassword(newPassword);
            auth.setServerName(Host.Name);
            auth.setPort(Host.Port);
            auth.sendRequest();
            return auth;
        }

        [Fact]
        public void AuthenticationChecksThePassword()
        {
            Assert.Equal(0, Logon("AUTHUSER", "SECRET1", "").getReturnCode());
            Assert.NotEqual(0, Logon("AUTHUSER", "WRONG1", "").getReturnCode());
            Assert.StartsWith("080C00 Your password has expired", Logon("EXPIRED", "OLDPASS2", "").getMessage());
        }

        [Fact]
        public void PasswordChangeTakesOnlyAValidNewPassword()
        {
            Assert.StartsWith("081000 The new password is not valid", Logon("CHANGER", "OLDPASS1", "BAD-PW").getMessage());
            Assert.Equal(0, Logon("CHANGER", "OLDPASS1", "NEWPASS1").getReturnCode());
            Assert.Equal(0, Logon("CHANGER", "NEWPASS1", "").getReturnCode());
            // After the change the old password is refused. While the host keeps that change, a
            // second run of this test no longer passes, and its steps only work in this order.
            Assert.NotEqual(0, Logon("CHANGER", "OLDPASS1", "").getReturnCode());
        }

        [Fact]
        public void AdministrationRunsCommandsAndReturnsTheirOutput()
        {
            ezIntegAdministration admin = new ezIntegAdministration();
            admin.sendRequest(Host.Name, Host.Port, "IBMUSER", "SYS1", "QUERY");
            Assert.Equal(0, admin.getReturnCode());
            Assert.Contains("ESM=RACF", admin.getReturnData());

            admin.sendRequest(Host.Name, Host.Port, "IBMUSER", "SYS1", "alu  IBMUSER csdata(pivsig(0AFF12))");
            Assert.Equal(0, admin.getReturnCode());
            admin.sendRequest(Host.Name, Host.Port, "IBMUSER", "SYS1", "lu IBMUSER noracf csdata");
            // The pivsig value written by the alu command comes back in the listing as PIVCARD=
            // 0AFF12.
            Assert.Contains("PIVCARD= 0AFF12", admin.getReturnDataAsArray());

            admin.sendRequest(Host.Name, Host.Port, "IBMUSER", "SYS1", "DELUSER IBMUSER");
            Assert.Equal(8, admin.getReturnCode());
            Assert.NotEmpty(admin.getReturnDataAsArray()[0]);
        }

        [Fact]
        public void OverLongFieldsAreRefusedBeforeSending()
        {
            // Nothing listens on port 1, so only the validation can give these messages.
            ezIntegAdministration admin = new ezIntegAdministration();
            Exception ex = Assert.ThrowsAny<Exception>(() => admin.sendRequest(Host.Name, 1, "IBMUSER", "SYS1", new string('X', Admin.EZINTEG_SINGLE_MAX_COMMAND_LENGTH + 1)));
            Assert.StartsWith("Command must be less or equal", ex.Message);
            // TOOLONGID has nine characters, more than the user ID limit allows, so sendRequest
            // throws before any connection to port 1 is tried.
            ex = Assert.ThrowsAny<Exception>(() => admin.sendRequest(Host.Name, 1, "TOOLONGID", "SYS1", "QUERY"));
            Assert.StartsWith("User ID must be less or equal", ex.Message);
        }
    }
}

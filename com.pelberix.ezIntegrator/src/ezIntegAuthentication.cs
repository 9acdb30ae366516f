using System.Net.Sockets;
using com.pelberix.ezIntegrator.VIPMessage;

namespace com.pelberix.ezIntegrator
{
	/// <summary>
	/// Verifies a user's password (or pass phrase) on the server and, when a new password is set,
	/// changes it, by sending an APIV heading.
	/// </summary>
	public class ezIntegAuthentication : UserPW
	{
		public ezIntegAuthentication() : base()
		{
		}


		public ezIntegAuthentication(string hostname, int port, string userid, string password, string newPassword) : base(hostname, port, userid, password, newPassword)
		{
		}


		/// <summary>
		/// A password longer than EZINTEG_PASSWORD_LENGTH is a pass phrase; the new password is
		/// optional.
		/// </summary>
		public virtual bool sendRequest()
		{
			validateUserID(UserID);
			validatePasswordOrPhrase(Password, true);
			validatePasswordOrPhrase(NewPassword, false);

			ApivMessage apivHeading = new ApivMessage();
			apivHeading.UserID = UserID;
			apivHeading.Password = Password;
			apivHeading.NewPassword = NewPassword;

			return sendRequest(apivHeading, ServerName, Port, (TcpClient)null);
		}
	}
}

using System;
using System.Net.Sockets;
using com.pelberix.ezIntegrator.VIPMessage;

namespace com.pelberix.ezIntegrator
{
	/// <summary>
	/// Runs one security-manager command on the server under the given user and password (a RACF
	/// heading) and keeps the command's response.
	/// </summary>
	public class ezIntegAdministration : Admin
	{
		private string returnData = "";

		public ezIntegAdministration() : base()
		{
		}


		public virtual bool sendRequest(string host, int port, string userid, string password, string command)
		{
			ServerName = host;
			Port = port;
			UserID = userid;
			validatePasswordOrPhrase(password, true);
			validateCommand(command, EZINTEG_SINGLE_MAX_COMMAND_LENGTH);

			RacfMessage racfHeading = new RacfMessage();
			racfHeading.UserID = userid;
			racfHeading.Password = password;
			racfHeading.SetCommand(command);

			returnData = "";
			return sendRequest(racfHeading, host, port, (TcpClient)null);
		}


		/// <summary>
		/// The reply to a command carries its response after the return code and message.
		/// </summary>
		protected override void processRequest(byte[] byteRequest)
		{
			RacfReturnMessage rmsg = new RacfReturnMessage();
			rmsg.SetBytes(byteRequest);
			setReturnCode(rmsg.Code);
			setMessage(rmsg.Message);
			returnData = rmsg.Response;
		}


		/// <summary>The command's response, its lines ended by CRLF.</summary>
		public virtual string getReturnData()
		{
			return returnData;
		}


		public virtual string[] getReturnDataAsArray()
		{
			return returnData.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
		}
	}
}

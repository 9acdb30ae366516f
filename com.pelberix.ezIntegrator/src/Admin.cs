/*
 * Adds an ACEE string to the connection settings inherited from UserPW, exposed through a property
 * plus get/set wrappers over one field. It also checks inputs before use: the ACEE may be null or
 * at most 8 characters, and a command must be non-empty and no longer than the limit the caller
 * passes.
 */
using System;
using System.Net.Sockets;


using com.pelberix.ezIntegrator.ezError;
using com.pelberix.ezIntegrator.VIPMessage;
namespace com.pelberix.ezIntegrator
{
	public class Admin : UserPW
	{
		public static readonly int EZINTEG_ACEE_LENGTH = 8;

		public static readonly int EZINTEG_SINGLE_MAX_COMMAND_LENGTH = 1400;

		public static readonly int EZINTEG_MULTI_MAX_COMMAND_LENGTH = 999;

		public virtual string ACEE
		{
			get
			{
				return accessorEnvElt;
			}	
			set
			{
				accessorEnvElt = value;
			}
			
		}
		private string accessorEnvElt = "";
		
		public virtual string getACEE()
		{
			return ACEE;
		}
		
		public virtual void  setACEE(string data)
		{
			ACEE = data;
		}
		
		public Admin():base()
		{
		}
		
		/// <summary>
		/// The full constructor sets the ACEE to null, while the default one keeps the empty
		/// string; validateACEE accepts both.
		/// </summary>
		public Admin(string hostname, int port, string userid, string password, string newPassword):base(hostname, port, userid, password, newPassword)
		{
			accessorEnvElt = null;
		}
		
		// Validation of fields
		
		protected internal virtual void  validateACEE(string str)
		{
		if ((str != null) && (str.Length > EZINTEG_ACEE_LENGTH))
				throw new System.Exception("ACEE must be less or equal to " + EZINTEG_ACEE_LENGTH + " characters.");
		}
		
		protected internal virtual void  validateCommand(string str, int length)
		{
			if ((str == null) || (str.Length == 0))
				throw new System.Exception("Command must be non-null and non-empty.");
		if ((str.Length > length))
				throw new System.Exception("Command must be less or equal to " + length + " characters.");
		}
	}
}

using System;
using System.Net.Sockets;
using com.pelberix.ezIntegrator.VIPMessage;
namespace com.pelberix.ezIntegrator
{
	/// <summary> The <code>User</code> class defines an Integrator user object. This object is used when opening
	/// a session between the application and enterprise system (ezIntegOpenSession.open()).
	/// </summary>
	/// <seealso cref="ezIntegOpenSession">
	/// </seealso>
	public class User:ezBase
	{
		/// <property>  UserID  </property>
		/// <summary>	UserID is the UserId that is contained within this User object. 
		/// 
		/// 
		/// </summary>
		/// <remarks>Its maximum length is defined by User.EZINTEG_USERID_LENGTH.</remarks>
		virtual public string UserID
		{
			get
			{
				return userName;
			}
			
			set
			{
				// Validation runs before storing, so an invalid ID leaves the old value in place.
				validateUserID(value);
				userName = value;
			}
			
		}
		/// <summary>	Similar to UserID property's Get accessor </summary>
		virtual public string getUserID()
		{
			return UserID;
		}

		/// <summary>	Similar to UserID property's Set accessor </summary>
		virtual public void  setUserID(string data)
		{
			UserID = data;
		}

		private System.String userName = null;
		
		/// <summary> Default Constructor </summary>
		public User()
		{
		}
		/// <summary> This constructor sets the User
		/// object properties.
		/// </summary>
		/// <param name="hostname">        host name of the enterprise system
		/// </param>
		/// <param name="port">            port number of the enterprise system
		/// </param>
		/// <param name="userid">          user ID</param>
		public User(string hostname, int port, string userid) : base(hostname, port)
		{
			// This assignment skips validateUserID, so the constructor accepts an ID of any
			// length, or null.
			userName = userid;
		}
		
		protected virtual void  cleanValues()
		{
			userName = null;
		}
		
		/// <summary> Internal validation method </summary>
		/// <param name="str"> UserID
		/// </param>
		/// <exception cref="System.Exception"> 
		/// </exception>
		protected internal virtual void  validateUserID(System.String str)
		{
			validateUserID(str, EZINTEG_USERID_LENGTH);
		}
		
		/// <summary> Internal validation method </summary>
		/// <param name="str">
		/// </param>
		/// <param name="length">
		/// </param>
		/// <exception cref="System.Exception"> 
		/// </exception>
		protected internal virtual void  validateUserID(System.String str, int length)
		{
			// Both null and empty are rejected, and the length limit is inclusive. For example,
			// with a limit of 8, an 8-character ID is accepted and a 9-character ID is refused.
			if (str == null || str.Length == 0)
			{
				throw new System.Exception("User ID must be non-null and non-empty.");
			}
			else if (str.Length > length)
			{
				throw new System.Exception("User ID must be less or equal to " + length + " characters.");
			}
		}

		/// <summary>EZINTEG_USERID_LENGTH is the maximum UserId length. </summary>
		public static readonly int EZINTEG_USERID_LENGTH = 8;
	}
}

using System;
using System.Security;
using System.Net.Sockets;
using com.pelberix.ezIntegrator.VIPMessage;
namespace com.pelberix.ezIntegrator
{
	/// <summary> The <code>UserPW</code> class defines a user object with password. This object is used when opening
	/// a session between the application and system (ezIntegOpenSession.open())
	/// with a User object that includes a <code>password</code> and a New <code>password</code> (Change Password).
	/// </summary>
	/// <seealso cref="ezIntegOpenSession">
	/// </seealso>
	public class UserPW:User
	{
		/// <property>  Password  </property>
		/// <summary> Password is the password to be used when a connection is made to the security module.</summary>
		/// <remarks>Its maximum length is defined by UserPW.EZINTEG_PASSWORD_LENGTH.
		/// </remarks>
		virtual protected string Password
		{
			get
			{
				// Returns the secret as a plain managed string.
				return ezString.UnSecure(pwd);
			}
			
			set
			{
				// Stored as a SecureString; no length check is made here.
				pwd = ezString.Secure(value);
			}
			
		}
		/// <summary>	Similar to Password property's Get accessor </summary>
		virtual public string getPassword()
		{
			return Password;
		}
		
		/// <summary>	Similar to Password property's Set accessor </summary>
		virtual public void  setPassword(string data)
		{
			Password = data;
		}
		
		/// <summary>	Similar to Password property's Set accessor </summary>
		virtual public void  setPassword(SecureString data)
		{
			// The given SecureString is stored by reference, not copied.
			pwd = data;
		}

		/// <property>  NewPassword  </property>
		/// <summary>NewPassword is a new password to assign before transactions can be accepted.</summary>
		/// <remarks> Its maximum length is defined by UserPW.EZINTEG_PASSWORD_LENGTH.
		/// </remarks>
		virtual protected string NewPassword
		{
			get
			{
				return ezString.UnSecure(newPwd);
			}
			
			set
			{
				newPwd = ezString.Secure(value);
			}
			
		}
		/// <summary>	Similar to NewPassword property's Get accessor </summary>
		virtual public string getNewPassword()
		{
			return NewPassword;
		}
		
		/// <summary>	Similar to NewPassword property's Set accessor </summary>
		virtual public void  setNewPassword(string data)
		{
			NewPassword = data;
		}
		
		/// <summary>	Similar to NewPassword property's Set accessor </summary>
		virtual public void  setNewPassword(SecureString data)
		{
			// The given SecureString is stored by reference, not copied.
			newPwd = data;
		}

		/// <summary>
		/// The Secured Password
		/// </summary>
		private SecureString pwd = new SecureString();
		
		/// <summary>
		/// The Secured New Password
		/// </summary>
		private SecureString newPwd = new SecureString();

		/// <summary>EZINTEG_PASSWORD_LENGTH is the maximum password length.</summary> 
		public static readonly int EZINTEG_PASSWORD_LENGTH = 8;
		
		/// <summary>EZINTEG_PASSPHRASE_LENGTH is the maximum passphrase length.</summary> 
		public static readonly int EZINTEG_PASSPHRASE_LENGTH = 100;
		
		/// <summary> Default contructor</summary>
		public UserPW()
		{
		}
		
		/// <summary>This constructor set the UserPW
		/// object properties.
		/// </summary>
		/// <param name="hostname"> host name of the system
		/// </param>
		/// <param name="port"> port number of the system
		/// </param>
		/// <param name="userid"> user ID
		/// </param>
		/// <param name="password"> password
		/// </param>
		/// <param name="newPassword"> new password
		/// </param>
		public UserPW(string hostname, int port, string userid, string password, string newPassword) : base(hostname, port, userid)
		{
			// The constructor does not validate the length of either password.
			Password = password;
			NewPassword = newPassword;
		}

		/// <summary> Internal method</summary>
		protected override void  cleanValues()
		{
			base.cleanValues();
			// Fresh empty SecureStrings replace the old ones.
			pwd = new SecureString();
			newPwd = new SecureString();
		}
		
		/// <summary> Internal validation method </summary>
		/// <param name="str">
		/// </param>
		/// <param name="required">
		/// </param>
		/// <throws>  System.Exception </throws>
		/// <exception cref="System.Exception"> 
		/// </exception>
		protected internal virtual void  validatePassphrase(System.String str, bool required)
		{
			// Same rules as validatePassword, with a limit of EZINTEG_PASSPHRASE_LENGTH (100)
			// characters.
			validatePassword(str, required, EZINTEG_PASSPHRASE_LENGTH);
		}
		
		/// <summary> Internal validation method: a value longer than EZINTEG_PASSWORD_LENGTH is
		/// a pass phrase </summary>
		protected internal virtual void  validatePasswordOrPhrase(System.String str, bool required)
		{
			if (str != null && str.Length > EZINTEG_PASSWORD_LENGTH)
				validatePassphrase(str, required);
			else
				validatePassword(str, required);
		}
		
		/// <summary> Internal validation method </summary>
		/// <param name="secure">
		/// </param>
		/// <param name="required">
		/// </param>
		/// <exception cref="System.Exception"> 
		/// </exception>
		protected internal virtual void  validatePassPhrase(SecureString secure, bool required)
		{
			validatePassword(secure, required, EZINTEG_PASSPHRASE_LENGTH);
		}
		
		/// <summary> Internal validation method </summary>
		/// <param name="str">
		/// </param>
		/// <param name="required">
		/// </param>
		/// <exception cref="System.Exception"> 
		/// </exception>
		protected internal virtual void  validatePassword(System.String str, bool required)
		{
			validatePassword(str, required, EZINTEG_PASSWORD_LENGTH);
		}
		
		/// <summary> Internal validation method </summary>
		/// <param name="secure">
		/// </param>
		/// <param name="required">
		/// </param>
		/// <exception cref="System.Exception"> 
		/// </exception>
		protected internal virtual void  validatePassword(SecureString secure, bool required)
		{
			validatePassword(secure, required, EZINTEG_PASSWORD_LENGTH);
		}
		
		/// <summary> Internal validation method </summary>
		/// <param name="secure">
		/// </param>
		/// <param name="required">
		/// </param>
		/// <param name="length">
		/// </param>
		/// <exception cref="System.Exception"> 
		/// </exception>
		protected internal virtual void  validatePassword(SecureString secure, bool required, int length)
		{
			// Converts to a plain string so the string-based rules apply.
			string pwd = ezString.UnSecure(secure);
			validatePassword(pwd, required, length);
			pwd = null;
		}
		
		/// <summary> Internal validation method </summary>
		/// <param name="str">
		/// </param>
		/// <param name="required">
		/// </param>
		/// <param name="length">
		/// </param>
		/// <exception cref="System.Exception"> 
		/// </exception>
		protected internal virtual void  validatePassword(System.String str, bool required, int length)
		{
			// Null or empty fails only when required; when not required, an empty or null value
			// passes.
			if ((str == null || str.Length == 0) & required)
			{
				throw new System.Exception("Password must be non-null and non-empty.");
			}
			else if (str != null && str.Length > length)
			{
				// The required flag selects the name used in the message: "Password" when
				// required, "New Password" otherwise.
				System.String type = required?"Password":"New Password";
				throw new System.Exception(type + " must be less or equal to " + length + " characters.");
			}
		}
	}
}

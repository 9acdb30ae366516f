/*
 * Builds and parses the "APIV" authentication request. The user id sits at 101 and the short
 * password and new password at 229, followed by terminal and application ids. At 513 comes a
 * long-phrase area for each password. addBody writes each password twice, through addPassword and
 * addPhrase, which blank whichever slot does not fit its length. fillBody reads the short fields
 * first and then lets a non-empty phrase replace them. Passwords are kept in SecureString fields
 * and converted back to strings on every get.
 */
using System.Security;

namespace com.pelberix.ezIntegrator.VIPMessage
{
	/// <summary>
	/// ApivMessage
	/// 	Universal ezIntegrate Authentication message
	/// </summary>
	public class ApivMessage : Heading
	{
        public string UserID 		{ set { needCreate(); m_UserID = 		value; } get { return m_UserID; } }
        // secure strings cannot be persisted
        public string Password 		{ set { m_password = 		ezString.Secure( value ); needCreate(); } get { return ezString.UnSecure( m_password ); } }
        public string NewPassword 	{ set { m_new_password = 	ezString.Secure( value ); needCreate(); } get { return ezString.UnSecure( m_new_password ); } }
        public string TerminalID 	{ set { needCreate(); m_TerminalID = 	value; } get { return m_TerminalID; } }
        public string ApplicationID	{ set { needCreate(); m_ApplicationID = value; } get { return m_ApplicationID; } }
        private string m_UserID = "";
        private string m_TerminalID = "";
        private string m_ApplicationID = "";
        private SecureString m_password = new SecureString();
        private SecureString m_new_password = new SecureString();

        public const int UserID_BYTES = 128;
		public const int TerminalID_BYTES = 8;
        public const int ApplicationID_BYTES = 8;
        public const int UserID_OFFSET = 101;  // sizeof( Heading )
        /// <summary>
        /// 229 is UserID_OFFSET plus UserID_BYTES, 101 + 128.
        /// </summary>
        public const int Password_OFFSET = 229;
        /// <summary>
        /// The two phrase slots run from 513, each a length byte plus 100 bytes, so the body ends
        /// at 715.
        /// </summary>
        public const int PasswordLength_OFFSET = 513;

        public ApivMessage( int length ) : base( "APIV", length ) {}
        public ApivMessage() : this( -1 ) {}

		protected override void addBody()
		{
			base.addBody();
			m_offset = UserID_OFFSET;
			Add( UserID, UserID_BYTES, true );
			m_offset = Password_OFFSET;
            addPassword( Password );
            addPassword( NewPassword );
			Add( TerminalID, TerminalID_BYTES );
			Add( ApplicationID, ApplicationID_BYTES );
            m_offset = PasswordLength_OFFSET;
            addPhrase( Password );
            addPhrase( NewPassword );
		}

		protected override int fillBody( int offset )
		{
			offset = base.fillBody( offset );
			offset = UserID_OFFSET;
			UserID = StringBytes( ref offset, UserID_BYTES, true );
			offset = Password_OFFSET;
			// Password_BYTES comes from BaseMessage and is 8.
			Password = StringBytes( ref offset, Password_BYTES, true );
			NewPassword = StringBytes( ref offset, Password_BYTES, true );
			TerminalID = StringBytes( ref offset, TerminalID_BYTES, true );
			ApplicationID = StringBytes( ref offset, ApplicationID_BYTES, true );

            offset = PasswordLength_OFFSET;
            string result = fillPhrase( ref offset );
            // For a 12-character password, addBody left the short field untouched and wrote length
            // 12 into the phrase slot, so the non-empty phrase read here becomes Password.
            if( result.Length > 0 ) { Password = result; }
            result = fillPhrase( ref offset );
            if( result.Length > 0 ) { NewPassword = result; }

			return offset;
		}
	}
}

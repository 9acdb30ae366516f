/*
 * Common layout for the administration messages. A user id sits at 102, followed by either two
 * long phrases or the short password pair. After those come fixed ACEE, realm and local-user-id
 * fields and a run of admin fields that are skipped. Subclasses add command strings with
 * addCommand, and each addition marks the message for rebuilding. fillBody reads back only the
 * user id and the short passwords, stepping over everything else by fixed widths.
 */
using System;
using System.Security;

namespace com.pelberix.ezIntegrator.VIPMessage
{
    /// <summary>
    /// Message that acts as a base for all racadmin maintained messages
    /// </summary>
    public class BaseRacMessage : Heading
    {
        public string UserID	{ set { needCreate(); m_UserID = value; } get { return m_UserID; } }
        // secure strings cannot be persisted
        public string Password 		{ set { needCreate(); m_password = 		ezString.Secure( value ); } get { return ezString.UnSecure( m_password ); } }
        public string NewPassword 	{ set { needCreate(); m_new_password = 	ezString.Secure( value ); } get { return ezString.UnSecure( m_new_password ); } }
        public char UseLocalUserIDs	{ set { needCreate(); m_UseLocalUserIDs = value; } get { return m_UseLocalUserIDs; } }
        /// <summary>
        /// Zero both when no command was added and after clearCommands.
        /// </summary>
        public int CommandCount { get { if( m_command == null ) { return 0; } else { return m_command.Length; } } }

        private string m_UserID = "";
        private char m_UseLocalUserIDs = ezString.PadChar;
        private SecureString m_password = new SecureString();
        private SecureString m_new_password = new SecureString();

        public const int UserID_BYTES = 8;
        public const int EZINTEG_ADMINEX_ORIG_FIELD_BYTES = 120;  // 8*15
        public const int ACEE_BYTES = 8;
        public const int REALM_NAME_BYTES = 64;
        public const int UseLocalUserIDs_BYTES = 1;
        public const int ADMIN_HOST_PARAM_BYTES = 15;
        public const int ADMIN_RACFUSERID_BYTES = 8;
        public const int ADMIN_UNUSEDSECTION_BYTES = 18;
        public const int ADMIN_LENGTH_DATA_BYTES = 8;
        public const int ADMIN_COMMAND_LENGTH_BYTES = 2;
        public const int UserID_OFFSET = 102;
        public const int Password_OFFSET = 231;
        public const int NewPassword_OFFSET = 240;
        const string VIPADM_RACF_PHRASE_ID = "$$PP";			//$$PP or $$P - becomes $$PP (END has $$P0)
        const string VIPADM_RACF_PHRASE_NEW_ID = "$$NP";		//$$NP or $$N - becomes $$NP (END has $$N0)

        protected string[] m_command;

        public BaseRacMessage(string name, int length) : base( name, length ) {}
        /// <summary>
        /// Appends one command to the end, keeping order, and calls needCreate so the body is
        /// rebuilt.
        /// </summary>
        protected void addCommand( string command )
        {
            if( m_command == null ) {
                m_command = new string[1];
            } else {
                Array.Resize( ref m_command, m_command.Length + 1 );
            }
            m_command[m_command.Length - 1] = command;
            needCreate();
        }
        protected void clearCommands() {
            m_command = new string[0];
        }

        protected override void addBody()
        {
            base.addBody();

            m_offset = UserID_OFFSET;
            Add( UserID, UserID_BYTES, true );

            // original fields lengths are greater than what is required for racadmin
            if( Password.Length > Password_BYTES ||
                NewPassword.Length > Password_BYTES ) {
            	// using the following non-standard format based upon the fact that EZINT1 used a NULL string...
            	//	alternatively, we could send in these empty fields even they are not used (which might introduce more bugs)
                addRACFBufferPhrase( Password );
                // Moves a further 100 bytes past each phrase after it is written, leaving an
                // unwritten gap.
                m_offset += LongPassword_BYTES;
                addRACFBufferPhrase( NewPassword );
                m_offset += LongPassword_BYTES;
            } else {
                // always send blank fields (for consistency's sake)
                Skip( EZINTEG_ADMINEX_ORIG_FIELD_BYTES );
                // Offsets are set absolutely after the skip, so the passwords land at 231 and 240
                // wherever Skip left m_offset.
                m_offset = Password_OFFSET;
                addPassword( Password );
                m_offset = NewPassword_OFFSET;
                addPassword( NewPassword );
            }

            // fields always go together...
            Skip( ACEE_BYTES );
            Skip( REALM_NAME_BYTES );
            Add( UseLocalUserIDs, UseLocalUserIDs_BYTES );
            // fields fixed for racadmin purposes....

            // START: unused but returned fields
            Skip( ADMIN_HOST_PARAM_BYTES);
            Skip( ADMIN_RACFUSERID_BYTES );
            Skip( ADMIN_UNUSEDSECTION_BYTES );
            Skip( ADMIN_LENGTH_DATA_BYTES );
            Skip( ADMIN_COMMAND_LENGTH_BYTES );
            // END: unused but returned fields
        }

        protected override int fillBody(int offset)
        {
        	offset = base.fillBody( offset );
            offset = UserID_OFFSET;
            UserID = StringBytes( ref offset, UserID_BYTES, true );
            offset += EZINTEG_ADMINEX_ORIG_FIELD_BYTES;
            offset = Password_OFFSET;
            // Parsing always assumes the short-password layout, whichever layout was sent.
            Password = StringBytes( ref offset, Password_BYTES, true );
            offset = NewPassword_OFFSET;
            NewPassword = StringBytes( ref offset, Password_BYTES, true );
            // From 248, after the new password, the trailing widths 8+64+1+15+8+18+8+2 add 124, so
            // fillBody returns 372.
            offset += ACEE_BYTES;
            offset += REALM_NAME_BYTES;
            offset += UseLocalUserIDs_BYTES;
            offset += ADMIN_HOST_PARAM_BYTES;
            offset += ADMIN_RACFUSERID_BYTES;
            offset += ADMIN_UNUSEDSECTION_BYTES;
            offset += ADMIN_LENGTH_DATA_BYTES;
            offset += ADMIN_COMMAND_LENGTH_BYTES;

            // don't clear commands; sometimes it should be done automatically, sometimes not
            return offset;
        }
    }
}

/*
 * Builds and parses an "API"-prefixed request whose body sits after the Heading at offset 101. The
 * body holds a user id, a numeric length field, a class name, a one-character intent and a
 * resource name. addBody writes these fields and fillBody reads them in the same order and widths,
 * so the two must change together. Every setter calls needCreate.
 */
using System;

namespace com.pelberix.ezIntegrator.VIPMessage
{
	/// <summary>
    /// ApiaMessage
    /// 	Universal ezIntegrate Authentication message
	/// </summary>
	public class ApiaMessage : Heading
	{
        public string UserID	{ set { m_UserID = value; needCreate(); } get { return m_UserID; } }
        public int UserIDLength { set { m_UserIDLength = value; needCreate(); } get { return m_UserIDLength; } }
        /// <summary>
        /// The value is upper-cased before it is stored, so a null value throws.
        /// </summary>
        public string ClassName	{ set { needCreate(); m_ClassName = value.ToUpper(); } get { return m_ClassName; } }
        public char Intent		{ set { needCreate(); m_Intent = value; } get { return m_Intent; } }
        public string ResourceName	{ set { needCreate(); m_ResourceName = value; } get { return m_ResourceName; } }
        private string m_UserID = "";
        private int m_UserIDLength;
        private string m_ClassName = "";
        private char m_Intent = 'R';
        private string m_ResourceName = "";

        public const int UserID_BYTES = 8;
        public const int UserIDLength_BYTES = 120;
        public const int ClassName_BYTES = 8;
        public const int Intent_BYTES = 1;
        public const int ResourceName_BYTES = 256;
        public const int UserID_OFFSET = 101;  // sizeof( Heading )
        protected const String m_prefix = "API";

        /// <summary>
        /// The message name is "API" followed by the type character, for example 'A' gives "APIA";
        /// the shorter constructors default to length 1600.
        /// </summary>
        public ApiaMessage( char type, int length ) : base( "API" + type.ToString(), length ) {}
        public ApiaMessage( char type ) : this( type, 1600 ) {}
        public ApiaMessage() : this( 'A' ) {}

		protected override void addBody()
		{
			base.addBody();
            // Positions the writer at 101 regardless of where the Heading body ended.
            m_offset = UserID_OFFSET;
			Add( UserID, UserID_BYTES, true );
            Add( UserIDLength, UserIDLength_BYTES );
            Add( ClassName, ClassName_BYTES );
            Add( Intent, Intent_BYTES );
            Add( ResourceName, ResourceName_BYTES );
        }

		protected override int fillBody( int offset )
		{
			offset = base.fillBody( offset );
            offset = UserID_OFFSET;
			// Assigning through the properties here also calls needCreate for each field read
			// back.
			UserID = StringBytes( ref offset, UserID_BYTES, true );
            UserIDLength = IntBytes( ref offset, UserIDLength_BYTES );
            ClassName = StringBytes( ref offset, ClassName_BYTES, true );
            Intent = CharBytes( ref offset, Intent_BYTES );
            ResourceName = StringBytes( ref offset, ResourceName_BYTES, true );

			return offset;
		}
	}
}

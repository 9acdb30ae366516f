/*
 * Extends Message with a 4-character name and a set of field helpers. Typed readers such as
 * IntBytes, StringBytes and CharBytes copy bytes at an offset and advance it. Other helpers
 * convert Y/N flags and write length-prefixed strings. It also carries the password layout shared
 * by authentication messages: an 8-byte short password field, and a 1-byte length plus a 100-byte
 * phrase field. SetBytes stores the incoming buffer and calls fillBody from offset 0, and any
 * failure is rethrown with the message name attached.
 */
using System;
using System.Text;

namespace com.pelberix.ezIntegrator.VIPMessage
{
	/// <summary>
	/// Represents Messages with known (fixed) maximum lengths and dynamic lengths
	/// 	(NOT known fixed lengths)
	/// </summary>
	public abstract class BaseMessage : Message
	{
		public string Name { set { m_name = value; } get { return m_name; } }
		protected string m_name;

		public const int Name_BYTES = 4;
		public const int Length_BYTES = 8;
		public const int Password_BYTES = 8;
		public const int PasswordLength_BYTES = 1;
		public const int LongPassword_BYTES = 100;

		public BaseMessage(string name, int length)
		{
			Name = name;
			SetLength( length );
		}

		public BaseMessage(string name) : this( name, -1 )
		{
		}

		public BaseMessage()
		{
		}

		public override void SetBytes(byte[] data)
		{
			try {
				// Message.SetBytes reaches SetData, which also runs addBody before the size check
				// and fillBody.
				base.SetBytes( data );  // default SIZE length condition will fail for variable length messages
				fillBody( 0 );
			} catch (Exception e) {
				throw new Exception( "Can't create Message (" + m_name + ") using " + this.ToString(), e );
			}
		}

		/// <summary>
		/// Reads ASCII decimal digits, so "00000042" gives 42; any non-digit byte makes the whole
		/// field 0.
		/// </summary>
		public int IntBytes(ref int offset, int length) {
            int result = ezInteger.AsInt( ezInteger.FromBytes( dataRange( ref offset, length ) ) );
            return result;
        }
		public String StringBytes(ref int offset, int length, bool null_terminated) {
			return ezString.GetString( dataRange( ref offset, length ), null_terminated );
        }
		/// <summary>
		/// Only the first byte of the range is converted, whatever the length.
		/// </summary>
		public char CharBytes(ref int offset, int length) {
			return ezString.GetChar( dataRange( ref offset, length ), 0 );
        }

        public char BoolToYN( bool value ) {
            if( value ) { return 'Y'; }
            return 'N';
        }
        public bool YNToBool( char value ) {
            if( value == 'Y' ) { return true; }
            if( value == 'y' ) { return true; }
            return false;
        }

        /// <summary>
        /// The length prefix is data.Length cast to a byte, so lengths above 255 wrap, for example
        /// 300 is written as 44.
        /// </summary>
        public int AddLength(string data, int length, bool null_terminated, byte pad) {
            // add the byte value of LENGTH as a single byte integer, typically BEFORE sending the actual length
            Add((byte)data.Length );
            return Add( data, length, null_terminated, pad );
        }

        public int AddLength(string data, int length, bool null_terminated) {
            return AddLength( data, length, null_terminated, (byte)ezString.PadChar );
        }

        public int AddLength(string data, int length) {
            return AddLength( data, length, false, (byte)ezString.PadChar );
        }

        public int AddLength(string data) {
            return AddLength( data, data.Length, false );
        }

        /// <summary>
        /// Passwords of up to 8 characters fill the short field padded with 0x00. Longer ones leave
        /// it unwritten but still advance past it, so later fields keep their positions.
        /// </summary>
        protected void addPassword(string password) {
            if( password.Length <= Password_BYTES ) {
               Add( password, Password_BYTES, false, 0x00);
            } else {
                // long password; leave the short field empty
                m_offset += Password_BYTES;
            }
        }

        /// <summary>
        /// Only lengths 9 to 99 write a real phrase: a length byte, then the text in a 100-byte
        /// field. A length of 8 or less, or 100 or more, writes the blank phrase, so a 12-character
        /// phrase is written as byte 12 followed by the text.
        /// </summary>
        protected void addPhrase(string phrase) {
            if( phrase.Length > Password_BYTES && phrase.Length < LongPassword_BYTES ) {
                Add( (byte)phrase.Length );
                Add( phrase, LongPassword_BYTES, true );
            } else {
                // short password; send all zeroes
                addBlankPhrase();
            }
        }

        /// <summary>
        /// Same length window as addPhrase, but the prefix byte is the fixed value 49 instead of
        /// the phrase length.
        /// </summary>
        protected void addRACFBufferPhrase(string phrase) {
            if( phrase.Length > Password_BYTES && phrase.Length < LongPassword_BYTES ) {
                // always a phrase
                Add( (byte)49 );
                Add( phrase, LongPassword_BYTES, true );
            } else {
                // short password; send all zeroes
                addBlankPhrase();
            }
        }

        protected void addBlankPhrase() {
            // Phrase size zero or absent
            Add( (byte)0 );
            // blank phrase (always send blank phrase field, even if empty)
            string tmp = new string( ezString.PadChar, LongPassword_BYTES );
            Add( tmp, LongPassword_BYTES, true );
        }

        /// <summary>
        /// A zero length byte yields an empty string; any non-zero byte reads the whole 100-byte
        /// field, not that many characters. Either way offset advances by 101.
        /// </summary>
        protected string fillPhrase(ref int offset) {
            string result = "";
            byte PhraseLength = m_Data[offset];++offset;
            if( PhraseLength > 0 ) {
                result = StringBytes( ref offset, LongPassword_BYTES, true );
            } else {
                // skip the phrase
                offset += LongPassword_BYTES;
            }
            return result;
        }

		// only to be used by BaseMessageBin
		protected virtual void addBody()
		{
		}

		// only to be used by BaseMessageBin
		protected virtual int fillBody(int offset)
		{
			return offset;
		}

		protected override void forOutput()
		{
			indentOutput.OutputTypeTitle( typeof( BaseMessage ) );
			indentOutput.OutputParam( "Name", Name );
			indentOutput.Indent();
			base.forOutput();
			indentOutput.Dedent();
		}
	}
}

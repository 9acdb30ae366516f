/*
 * Base for all messages, holding the raw bytes and the expected total length, with -1 meaning
 * unspecified. SetData stores a buffer, checks its size against Length and then calls addBody.
 * When the length is unspecified, getLength adopts the current buffer size and runs SetData again.
 * Subclasses override the addBody and fillBody hooks to write and read their fields.
 */
using System;

namespace com.pelberix.ezIntegrator.VIPMessage
{
    /// <summary>
    /// Messsage provides a consistent interface for messages to be sent, received, and otherwise stored and referenced before, during, and after communication with a Host
    /// </summary>
    public abstract class Message : VIPBase
    {
        public int Size() { return m_Data.Length; }
        public int Length { get { return getLength(); } }

        protected static int UNSPECIFIED_LENGTH = -1;

        protected int m_TotalLength = UNSPECIFIED_LENGTH;
        // message data only available if SetBytes has been called before
        protected byte[] m_Data = new byte[0];

        public Message() {}
        public Message(int length) { SetLength( length ); }
        public virtual void SetBytes(byte[] data)
        {
            SetData( data );
            // Checked again after SetData, because addBody may have changed m_Data.
            if( Size() != Length ) {
                throw new Exception("Size incompatibility in " + this.GetType().ToString() + "; expected " + Length.ToString() + ", recv'ed " + Size().ToString());
            }
        }
        public virtual byte[] GetBytes() { return m_Data; }

        protected void SetLength(int length) { m_TotalLength = length; }

        // called to create body when needed
        protected virtual void addBody()  { }
        // called to read data out of array
        protected virtual int fillBody(int offset) { return offset; }

        /// <summary>
        /// Copies length bytes from offset and advances offset past them, so reading 8 bytes at 101
        /// leaves offset at 109. A length of 0 takes everything to the end of the buffer, and a
        /// range past the end makes Array.Copy throw.
        /// </summary>
        protected byte[] dataRange(ref int offset, int length) {
            if( length == 0 ) {
                length = ( m_Data.Length - offset );
            }
            byte[] result = new byte[length];
            Array.Copy( m_Data, offset, result, 0, length );
            offset += length;
            return result;
        }

        protected void SetData(byte[] data)
        {
            m_Data = data;
            int before = Size();
            // Length goes through getLength. If the length is unspecified, it adopts this buffer's
            // size and calls SetData again, so any size passes, and addBody runs once in that
            // nested call and once more below.
            if( before != Length ) {
                throw new Exception("Size incompatibility in " + GetType().Name + "; expected " + Length.ToString() + ", recv'ed " + before.ToString());
            }
            addBody();
        }

        protected int getLength()
        {
            if( m_TotalLength == UNSPECIFIED_LENGTH ) {
                // user skipped calling SetData...
                SetLength( Size() );
                SetData( m_Data );
            }
            return m_TotalLength;
        }

        public override string ToString() {
            return "Message";
        }
    }
}

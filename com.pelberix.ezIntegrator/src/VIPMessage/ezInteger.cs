/*
 * Converts unsigned integers to and from fixed-width ASCII decimal text. GetBytes left-pads the
 * number with '0' to the requested width and emits one byte per digit. FromBytes parses digit
 * bytes back into a number. A length of 0 means no padding, and the instance methods use the
 * stored value and length with the same static code.
 */
using System;

namespace com.pelberix.ezIntegrator.VIPMessage
{
  public class ezInteger {
    public static char PadChar { get { return m_PadChar; } }
    public ulong Value { get { return m_value; } set { m_value = value; } }
    public int Length { get { return m_length; } set { m_length = value; } }
    protected int m_length;
    protected ulong m_value;
    protected static char m_PadChar = '0';
    
    public ezInteger( ulong value, int length )
    {
        m_value = value;
        m_length = length;
    }
    public ezInteger( ulong value ) : this( value, 0 )
    {
    }
    public ezInteger( byte[] value ) {
        SetBytes( value );
    }
    
    public static string AsString( ulong value, int length ) {
        string result = value.ToString();
        // The width only pads and never truncates: 42 at width 8 becomes "00000042", while 12345
        // at width 3 stays "12345".
        if( length > 0 ) {
            result = result.PadLeft( length, m_PadChar );
        }
        return result;
    }
    public string AsString() {
        return AsString( m_value, m_length );
    }
    
    public static byte[] GetBytes( ulong value, int length )
    {
        string number = AsString( value, length );
        byte[] bytes = new byte[number.Length];
        for( int i=0; i<number.Length; ++i )
        {
            // Every character is a decimal digit, so the cast to a byte is exact ASCII.
            bytes[i] = (byte)number[i];
        }
                
        return bytes;
    }
    public byte[] GetBytes()
    {
        return GetBytes( m_value, m_length );
    }
    
    public static ulong FromBytes(byte[] data)
    {
        int index;
        // Starting from "0" makes empty input parse as 0.
        string number = "0";
        for( index=0; index<data.Length; ++index )
        {
            // Any byte that is not a digit, including space or NUL padding, discards the digits so
            // far and stops the loop, so "12 " parses as 0.
            if( data[index] < '0' || data[index] > '9' ) {
                number = "0";
                index = data.Length;
            } else {
                number += ((char)data[index]).ToString();
            }
        }
        
        ulong result = 0;
        try {
            // More digits than ulong can hold make Convert.ToUInt64 throw, and that error is
            // rethrown with the digit string included.
            result = Convert.ToUInt64( number );
        } catch( Exception e ) {
            throw new Exception( "Can't convert to number: \"" + number + "\"", e );
        }
        return result;
    }
    
    public ulong SetBytes(byte[] data)
    {
        m_value = FromBytes(data);
        m_length = data.Length;
        return m_value;
    }
    
    public static uint AsUInt32( ulong data ) {
        // These casts are unchecked, so out-of-range values wrap rather than throw; for example,
        // AsInt of 3000000000 gives -1294967296.
        return (uint)data;
    }
    public static ushort AsUInt16( ulong data ) {
        return (ushort)data;
    }
    public static int AsInt( ulong data ) {
        return (int)data;
    }
  }
}

using System;

namespace com.pelberix.ezIntegrator.VIPMessage{
	
	/** 
	 * \class IndentOutput
	 * \brief Is used to allow indenting of message output.
	 * 
	 * Indenting of message output is done so that the user can see the start
	 * and end of each respective message.
	 */
	public class IndentOutput
	{
		private string output = "";
		
		private string _Start = " ";
		
		private string _End = " ";
		
		private int _Level = 0;

		/// Has access to m_Output.
		public string Output
		{
			get {return output;}
			set {output = value;}
		}

		/// Has access to _Start.
		public string Start
		{
			get{return _Start;}
			set{_Start = value;}
		}

		/// Has access to _End.
		public string End
		{
			get{return _End;}
			set{_End = value;}
		}

		/// Has access to _Level.
		public int Level
		{
			get{return _Level;}
			set{_Level = value;}
		}
		
		/** 
		 * \brief Increments the indent level.
		 */
		public void Indent()
		{
			_Level ++;
		}
		
		/** 
		 * \brief Decrements the indent level.
		 */
		public void Dedent()
		{
			// Level never goes below zero, so an extra Dedent after a Clear or an unbalanced
			// Indent leaves the indent at none instead of going negative.
			_Level -= 1;
			if (_Level < 0){
				_Level = 0;
			}
		}
		
		/** 
		 * \brief Resets Output and Level.
		 */
		public void Clear()
		{
			Output = "";
			Level = 0;
		}
		
		/** 
		 * \brief Inserts the indent.
		 */
		protected void InsertIndent()
		{
			for (int i=0;i<Level;i++){
				output += Start;
			}
		}
		
		
		/** 
		 * \brief Outputs a line.
		 * @param[in] line The line to output.
		 * 
		 * This function will add an End to the end of the output to display
		 * at the start of next line then append the indent and the line.
		 */
		public void OutputLine(string line)
		{
			// End goes between lines rather than after each one, so the output never ends with a
			// separator; a first line gets no End in front of it.
			if (output.Length > 0){
				output += End;
			}
			InsertIndent();
			output += line;
		}
		
		/** 
		 * \brief Outputs a heading.
		 * @param[in] title The text to output.
		 */
		public void OutputTitle(string title)
		{
			OutputLine(">>> " + title + " <<<");
		}
		
		/** 
		 * \brief Outputs a heading.
		 * @param[in] class_name The text to output.
		 */
		public void OutputTypeTitle(System.Type class_type)
		{
			OutputTitle(class_type.Namespace + "." + class_type.Name);
		}
		
		/** 
		 * \brief Outputs a name-vaue pair.
		 * @param[in] name The name of the parameter.
		 * @param[in] value The value of the parameter.
		 * 
		 * Prints as name = value.
		 */
		public void OutputParam(string name, object value)
		{
			OutputLine(string.Format("{0} = {1}", name, value));
		}
	}
	
	/** 
	 * \class ezString
	 * \brief Manages manipulation of the string type.
	 */
	public class ezString
	{
		
		static public int ByteDisplayBlockSize = 4;
		static public int ByteDisplayRowSize = 4;

		protected string m_value;
		protected static char m_PadChar=' ';
		
		/** 
		 * \brief Access to m_PadChar.
		 */
		static public char PadChar{
			get{return m_PadChar;}
		}
		
		/** 
		 * \brief ezString.
		 * @param[in] value The initial string value.
		 */
		public ezString(string value)
		{
			Set(value);
		}
		
		/** 
		 * \brief Init
		 * @param data the array to be initialized
		 * initalizes to m_PadChar
		 */
		static public void Init (ref byte[] data)
		{
			for(int i=0;i<data.Length;i++){
				data[i]= (byte)m_PadChar;
			}
		}
		
		/** 
		 * \brief Sets m_value.
		 * @param[in] value The string to set to.
		 */
		public void Set(string value)
		{
			m_value = value;
		}
		
		
		/** 
		 * \brief Returns the bytes for fixed length.
		 * @param[in] vlength The length of bytes to return
		 * @return the bytes.
		 */
		static public byte[] GetBytes(string value, int length)
		{
			// Characters past length are dropped and a shorter value is padded with PadChar, so
			// the result is always exactly length bytes. For example "AB" with length 4 gives
			// 'A','B',' ',' '.
			byte[] dat=new byte[length];
			int i=0;
			for(i=0;i<length&&i<value.Length;i++){
				// Each char is cast straight to a byte, keeping only its low 8 bits, so characters
				// above 255 do not keep their value.
				dat[i]=(byte)(value[i]);
			}
			for(;i<length;i++){
				dat[i]=(byte)(m_PadChar);
			}
			return dat;
		}
		
		/** 
		 * \brief Returns the bytes for variable length.
		 * @return the bytes.
		 */
		static public byte[] GetBytes(string value)
		{
			// NOTE: for variable length strings, there is no terminating char.
			byte[] dat=new byte[value.Length];
			int i=0;
			foreach(char ch in value){
				byte temp = (byte)(ch);
				dat[i] = temp;
				i++;
			}
			return dat;
		}
		
		/** 
		 * \brief Returns the bytes of the m_value.
		 * @return the bytes.
		 */
		public byte[] GetBytes(){
			return GetBytes(m_value);
		}
		
		/** 
		 * \brief Returns the string.
		 * @param[in] data The bytes of the string.
		 * @param[in] length The length of the bytes to return.
		 * @return the string.
		 */
		static public string GetString(byte[] data, int length)
		{
			string ret = "";
			for (int i=0;i<data.Length && i<length;i++){
				ret+= ((char)(data[i])).ToString();
			}
			// A length of zero or less skips padding, so the result is just the bytes that were
			// read, which with a negative length is an empty string.
			if (length>0){
				ret=ret.PadRight(length,m_PadChar);
			}
			return ret;
		}
		
		/** 
		 * \brief Returns the string.
		 * @param[in] data The bytes of the string.
		 * @param[in] null_terminated True means returning everything until the null.
		 * @return the string.
		 */
		static public string GetString(byte[] data, bool null_terminated)
		{
			string ret = "";
			// With null_terminated false the whole array is read, embedded zeros included.
			for (int i=0;i<data.Length && (!null_terminated || data[i]!=0);i++){
				ret+= ((char)(data[i])).ToString();
			}
			return ret;
		}
		
		/** 
		 * \brief Trims the chars.
		 * @param[in] data The string to trim.
		 * @return the string.
		 * 
		 * Trims the nulls and spaces from the end.
		 */
		static public string Trim(string data)
		{
			char[] trim1={' ','\0'};
			data = data.TrimEnd(trim1);
			return data;
		}
		
		/** 
		 * \brief Returns the char at an index or m_PadChar if out of range.
		 * @param[in] data The string.
		 * @param[in] index The char index.
		 * @return the char.
		 */
		static public char GetChar(byte[] data, int index)
		{
			char ret = PadChar;
			if (index < data.Length){
				ret = (char)data[index];
			}
			return ret;
		}

		/** 
		 * \brief Converts a string to a SecureString.
		 * @param[in] data The string to make secure.
		 * @return the SecureString.
		 * 
		 * Note: the result is immutable which means it cannot be accidentally modified.
		 * It can still be copied or explicitly converted back to a string type when necessary.
		 */
		static public System.Security.SecureString Secure(string data)
		{
			System.Security.SecureString ret=new System.Security.SecureString();
			if (data != null){
				for (int i=0; i<data.Length; i++) {
					ret.AppendChar(data[i]);
				}
			}
			// The string is made read-only before it is returned, so callers cannot append to it.
			// A null input gives an empty read-only SecureString.
			ret.MakeReadOnly();
			return ret;
		}
		
		/** 
		 * \brief Converts a SecureString to a native string.
		 * @param[in] secure The SecureString to uncrpyt.
		 * @return the string.
		 * 
		 */
		static public String UnSecure(System.Security.SecureString secure)
		{
			String ClearString = "";
			if (secure != null){
				IntPtr MemoryPointer=System.Runtime.InteropServices.Marshal.SecureStringToBSTR(secure);
				ClearString=System.Runtime.InteropServices.Marshal.PtrToStringBSTR(MemoryPointer);
				// The BSTR holding the clear text is zeroed and freed right after the copy, so the
				// only remaining plain copy is the returned managed string.
				System.Runtime.InteropServices.Marshal.ZeroFreeBSTR(MemoryPointer);
			}
			return ClearString;
		}
		
		static public string ByteDisplay(byte[] bytes, int length)
		{
			string ret = "";
			// A negative length means the whole array is dumped.
			if (length<0){
				length=bytes.Length;
			}
			int i=0;
			int j=0;
			// Each row shows an 8-digit hex offset, then hex bytes in groups of
			// ByteDisplayRowSize, then the same bytes as characters. For example, with a row size
			// of 4, a row holds 16 bytes as four groups of 4.
			while (i<length){
				// vertical
				ret += String.Format("0x{0:X8}  ",i);
				// horizontal
				while(true){
					ret += String.Format("{0:X2}",bytes[i]);
					i++;
					if (i<length && i%ByteDisplayRowSize>0){
						continue;
					}
					ret +=" ";
					// The row closes every ByteDisplayRowSize squared bytes, not every
					// ByteDisplayBlockSize bytes, so only ByteDisplayRowSize shapes the layout.
					if (i>=length || i%(ByteDisplayRowSize*ByteDisplayRowSize)==0){
						break;
					}
				}
				// right horiz
				while (j<i){
					char charVal = (char)(bytes[j]);
					// Control bytes below 32 and DEL (127) print as '.', so the dump cannot break
					// lines or move the cursor.
					if(bytes[j]<32){
						charVal= '.';
					}
					if (charVal==127){
						charVal = '.';
					}
					ret += string.Format("{0}",charVal);
					j++;
					if (j % ByteDisplayRowSize ==0){
						ret += " ";
					}
				}
				// return if not complete
				if (i<length){
					ret +="\n";
				}
			}
			return ret;
		}
	}
	
	/** 
	 * \class Message
	 * \brief Contains message buffer and allows adding things to it.
	 * The buffer is fixed length where each method only adds length bytes.
	 */
	public class Message
	{
		
		/// Used to indicate the setting or getting for all m_Data is desired.
		public const int ALL = -1;
		
		/// Used to indicate the length is just based upon adding items.
		public const int AS_ADDED = -1;
		
		
		protected int m_length=AS_ADDED;
		
		protected byte[] m_Data;
		
		protected int m_offset;
		
		protected IndentOutput indentOutput = new IndentOutput();

		
		/** 
		 * \brief Has access to m_length.
		 */
		public int Length
		{
			get{
				// When no fixed length has been set, Length is whatever the buffer has grown to
				// through Add calls.
				if (m_length==AS_ADDED){
					return getDataLength();
				}
				return m_length;
			}
			set{SetLength(value);}
		}
		
		/** 
		 * \brief Message.
		 */
		public Message()
		{
			m_offset = 0;
			m_length = AS_ADDED;
		}
		
		/** 
		 * \brief SetLength.
		 * @param[in] length The length to make m_Data (resizes as needed).
		 */
		public virtual void SetLength(int length)
		{
			m_length = length;
			// Passing AS_ADDED records the mode but leaves m_Data as it is, because resize ignores
			// it.
			resize(length);
		}
		
		/** 
		 * \brief Clear.
		 * 
		 * Resets the offset to zero and clears m_Data.
		 */
		public virtual void Clear()
		{
			m_offset = 0;
			m_Data = null;
		}
		
		/** 
		 * \brief Add
		 * @param[in] data The string to add.
		 * @param[in] length The length of the string to add.
		 * @param[in] null_terminated Add the following char as \0 since it is terminating and zero the rest of the array.
		 * @return the index it was added.
		 * 
		 * Adding is done at the current offset which is incremented as it is added.
		 * Adding is done for fixed length strings.
		 * 
		 * If length is greater than data length, the character following the bytes copied
		 * will be a terminating zero '/0'.
		 *
		 * If the length is less than the data length, the data string will only be copied to the
		 * length specified.
		 * 
		 */

		
		public int Add(string data, int length, bool null_terminated, byte pad)
		{
			int index=m_offset;
			int i=0;
			// The buffer grows once to hold the whole field before writing, so nextOffset's bounds
			// check only fires if the offset had already passed the end.
			checkSize(m_offset+length);
			for(i=0;i<data.Length && i<length;i++){
				m_Data[m_offset] = (byte)(data[i]);
				nextOffset();
			}
			// A terminator is only written if the string is non-empty and there is room for it, so
			// a value that fills the whole field gets no zero byte.
			if (null_terminated && data.Length>0 && i<length){
				m_Data[m_offset] = 0;
				nextOffset();
				i++;
			}
			for(;i<length;i++){
				m_Data[m_offset] = (byte)(pad);
				nextOffset();
			}
			return index;
		}
		
		/** 
		 * \brief Add
		 * @param[in] data The string to add.
		 * @param[in] length The length of the string to add.
		 * @param[in] null_terminated Add the following char as \0 since it is terminating and zero the rest of the array.
		 * @return the index it was added.
		 * 
		 * Adding is done at the current offset which is incremented as it is added.
		 * Adding is done for fixed length strings.
		 * 
		 * If length is greater than data length, the character following the bytes copied
		 * will be a terminating zero '/0'.
		 *
		 * If the length is less than the data length, the data string will only be copied to the
		 * length specified.
		 * 
		 */
		public int Add(string data, int length, bool null_terminated)
		{
			return Add(data, length, null_terminated, (byte)ezString.PadChar);
		}
		
		/** 
		 * \brief Add
		 * @param[in] data The string to add.
		 * @param[in] length The length of the string to add.
		 * @return the index it was added.
		 */
		public int Add(string data, int length)
		{
			return Add(data, length, false);
		}
		
		/** 
		 * \brief Add
		 * @param[in] data The string to add.
		 * @return the index it was added.
		 */
		public int Add(string data)
		{
			return Add(data, data.Length, false);
		}
		
		/** 
		 * \brief Add
		 * @param[in] data The char to add.
		 * @param[in] length The length to add.
		 * @return the index it was added.
		 */
		public int Add(char data, int length)
		{
			// Only one copy of the char is written, and the rest of the field is padded with
			// PadChar.
			string stringData = (new string (data,1)); //put a char into a one char length string
			return Add(stringData, length);
		}
		
		/** 
		 * \brief Add
		 * @param[in] data The char to add.
		 * @return the index it was added.
		 */
		public int Add(char data)
		{
			return Add(data, 1);
		}
		
		
		/** 
		 * \brief Add
		 * @param[in] data The byte to add.
		 * @return the index it was added.
		 */
		public int Add(byte data)
		{
			return Add((char)data);
		}
		
		/** 
		 * \brief Add
		 * @param[in] data The bool to add.
		 * @param[in] length The length to add.
		 * @return the index it was added.
		 * 
		 * Adds a 1 if true and 0 if false with a length.
		 */
		public int Add(bool data, int length)
		{
			int data_index = m_offset;
			if (data){
				data_index = Add('1',length);
			}else{
				data_index = Add('0',length);
			}
			return data_index;
		}
		
		/** 
		 * \brief Add
		 * @param[in] data The int to add.
		 * @param[in] length The length to add.
		 * @return the index it was added.
		 * 
		 * Adds the int with padded left
		 */
		public int Add(int data, int length)
		{
			string stringData = data.ToString();
			// Numbers are right-aligned with ezInteger.PadChar. A value longer than length is not
			// cut, because Add(string) writes data.Length bytes; 12345 with length 3 takes 5 bytes
			// and moves every later field.
			stringData = stringData.PadLeft(length,ezInteger.PadChar);
			return Add(stringData);
		}
		

		
		/** 
		 * \brief Skip
		 * @param[in] bytes how many bytes to skip
		 * @return the index(m_offset) where the skip starts.
		 * 
		 * Skips forward in m_Data so that data is not overwritten.
		 */
		public int Skip(int bytes)
		{
			// Writing an empty string pads every byte with PadChar, so skipped bytes end up as pad
			// characters, not zeros, and the offset moves forward.
			return Add("",bytes);
		}
		

		
		/** 
		 * \brief For V5 compatibilty.
		 * @param[in] length The length of the bytes to retreive ( -1 for m_length, message length or A_S_ADDED).
		 * @param[in] start The offset to start at.
		 * @return the bytes.
		 */
		public virtual byte[] GetBytes(int length, int start)
		{
			if (length==-1){
				if (m_length==-1){
					length=getDataLength();
				}else{
					length=m_length;
				}
				// Only the ALL request is reduced by start; an explicit length is taken as the
				// count starting from start.
				length-=start;  // adjust if starting past the beginning
				if (length < 0){
					length = 0;
				}
			}
			byte[] ret=new byte[length]; // length
			int i=0;
			//copy
			if (length < (getDataLength()-start)){
				i = length;
			}else{
				i=getDataLength()-start;
			}
			if (i>0){
				Array.Copy(m_Data, start, ret, 0, i);
			}
			//pad
			for(;i<length;i++){
				ret[i]=(byte)ezString.PadChar;
			}
			
			return ret;
		}
		
		/** 
		 * \brief GetBytes.
		 * @param[in] length The length of the string bytes to retrieve. ( -1 for m_length, message length or A_S_ADDED).
		 * @return the bytes.
		 */
		public byte[] GetBytes(int length)
		{
			return GetBytes(length, 0);
		}
		
		/** 
		 * \brief GetBytes.
		 * @return the bytes of m_Data.
		 */
		public byte[] GetBytes()
		{
			return GetBytes(ALL, 0);
		}
		
		
		public virtual void SetBytes(byte[] data, int start, int data_length){
			if (m_length==AS_ADDED){
				// With no fixed length, the incoming data sets the message length, and that length
				// then stays fixed for later calls.
				Length=data_length;
			}
			if (data_length>Length){
				data_length=Length;
			}
			// The buffer is replaced, not reused. Data longer than Length is cut and shorter data
			// is padded with PadChar.
			m_Data=new byte[Length];
			Array.Copy(data,start,m_Data,0,data_length);
			for(;data_length<Length;data_length++){
				m_Data[data_length]=(byte)ezString.PadChar;
			}
		}
		public virtual void SetBytes(byte[] data){
			SetBytes(data, 0, data.Length);
		}
		
		/** 
		 * \brief Returns string value of m_Data.
		 * @return the string.
		 */
		public string AsString()
		{
			return ezString.GetString(GetBytes(), m_length);
		}
		
		protected int getDataLength()
		{
			int ret=0;
			if (m_Data != null){
				ret = m_Data.Length;
			}
			return ret;
		}
		
		
		/** 
		 * \brief nextOffset
		 * 
		 * Checks if offset is at end, throws exception if so.
		 */
		protected void nextOffset()
		{
			m_offset++;
			// The offset may equal the data length (one past the last byte, after the final
			// write), but going beyond it throws.
			if (m_offset > getDataLength()){
				throw new ArgumentOutOfRangeException("m_offset ("+m_offset+") > m_Data.Length("+getDataLength()+")");
			}
		}
		
		/** 
		 * \brief checkSize
		 * @param[in] length The length to get available data.
		 * @return true if resized.
		 */
		protected bool checkSize(int length)
		{
			bool ret = false;
			if (getDataLength()<length){
				resize(length);
				ret = true;
			}
			return ret;
		}
		
		/** 
		 * \brief Resize m_Data.
		 * @param[in] length The length to make m_Data.
		 */
		protected void resize(int length)
		{
			if (length != AS_ADDED){
				int i = 0;
				if (m_Data == null){
					i = 0;
					m_Data = new byte[length];
				}else{
					i = m_Data.Length;
					// Array.Resize keeps the existing bytes; only the newly added tail is filled
					// with PadChar, and shrinking cuts the data.
					Array.Resize(ref m_Data, length);
				}
				for (;i<length;i++){
					m_Data[i] = (byte)ezString.PadChar;
				}
			}
		}
		
		/** 
		 * \brief dataRange
		 * @param[in] offset The starting index.
		 * @param[in] length The length of the bytes to return.
		 * @return the bytes.
		 * 
		 * Helps retreving data from given offset.  Also updates the offset needed.
		 */
		protected byte[] dataRange(ref int offset, int length)
		{
			byte[] data = new byte[length];
			// When the range runs past the buffer, the returned array stays all zeros, yet offset
			// still moves on by length so later fields keep their positions.
			if (offset+length <= getDataLength()){
				Array.Copy(m_Data,offset,data,0,length);
			}
			offset += length;
			return data;
		}
		
		/** 
		 * \brief forOutput
		 * 
		 * Outputs to the console.
		 */
		protected virtual void forOutput()
		{
			indentOutput.OutputTypeTitle(typeof(Message));
			indentOutput.OutputParam("Length",Length);
		}
		
		
		/** 
		 * \brief forOutput
		 * @param[in] split The text used to split output lines, default is employed if null.
		 * @return indent outputted as a string.
		 * 
		 * Outputs to a mutable string so that it can be compared in a test.
		 */
		public string CreateIndentOutput(string split)
		{
			indentOutput.Clear();
			indentOutput.Start="  ";
			// A null split is passed through as End; string concatenation treats null as empty, so
			// lines then run together with no separator.
			indentOutput.End=split;
			forOutput();
			return indentOutput.Output;
		}

	}
	
	/** 
	 * \class Heading
	 * \brief Common portion of messages.
	 */
	public class Heading : BaseMessage
	{
		//! Bytes used for header title.
		public const int Title_BYTES = 7;
		
		//! Bytes used for socket value.
		public const int Socket_BYTES = 1;
		
		//! Bytes used for return code value.
		public const int ReturnCode_BYTES = 1;
		
		//! Bytes used for version value.
		public const int Version_BYTES = 8;
		
		//! Total bytes used for header.
		public const int HEADER_BYTES = 16;
		
		//! The minimum total bytes used.
		public const int MIN_BYTES = 30;
 		
		
		protected bool m_bCreated=false;
		protected int m_socket;
		protected int m_message_length=MIN_BYTES;
		protected int m_length_start=0;
		
		/** 
		 * \brief Get/Set int m_socket.
		 */
		public int Socket
		{
			get {return m_socket;}
			set {m_socket = value; needCreate();}
		}
		
		/** 
		 * \brief Get/Set m_message_length.
		 */
		public int MessageLength
		{
			get {return m_message_length;}
			set {m_message_length = value; needCreate();}
		}
		
		/** 
		 * \brief Get string m_version.
		 */
		public static string Version
		{
			get{return "V" + System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).ProductVersion;}
		}
		
		/** 
		 * \brief Heading.
		 * @param[in] name The name for m_name.
		 * @param[in] m_message_length The message_length.
		 */
		public Heading(string name, int message_length) : base(name, message_length)
		{
			m_bCreated = false;
			m_message_length = message_length;
			m_name = name;
		}
		
		/** 
		 * \brief Heading.
		 * @param[in] name The name for m_name.
		 */
		public Heading(string name):this(name,AS_ADDED)
		{
		}
		
		/** 
		 * \brief Heading.
		 */
		public Heading()
		{
		}
		
		/** 
		 * \brief SetLength.
		 * @param[in] length The length to make m_Data (resizes as needed).
		 */
		public override void SetLength(int length)
		{
			m_message_length = length;
			// m_message_length follows the new length, so the length written into the header
			// matches the buffer.
			base.SetLength(length);
			m_bCreated = false;
		}
		
		/** 
		 * \brief Clear.
		 * 
		 * Resets the offset to zero and clears m_Data.
		 */
		public override void Clear()
		{
			if (m_Data != null){
				// The old bytes are zeroed before the array reference is dropped, so header and
				// body text does not stay in the discarded buffer.
				for (int i=0;i<m_Data.Length;i++) {
					m_Data[i] = 0;
				}
			}
			base.Clear();
			m_bCreated = false;
		}
		
		/** 
		 * \brief For V5 compatibilty.
		 * @param[in] length The length of the bytes to retreive ( always creates ).
		 * @param[in] start The offset to start at.
		 * @return the bytes.
		 */
		public override byte[] GetBytes(int length, int start)
		{
			create();
			return base.GetBytes(length,start);
		}
		
		/** 
		 * \brief Returns string value of m_Data.
		 * @return the string.
		 */
		public string  AsString()
		{
			create();
			return ezString.GetString(m_Data,getMessageLength());
		}

		/** 
		 * \brief create the Heading and body.
		 */
		protected void create()
		{
			if (!m_bCreated){
				// Building always starts from an empty buffer at offset 0, so repeated calls give
				// the same bytes instead of appending.
				Clear();
				addHeading();
				addBody();
				// The length field can only be filled in after the body is added, because with
				// AS_ADDED the size is known only then.
				fillLength();
				m_bCreated = true;
			}
		}
		
		/** 
		 * \brief flag to recreate.
		 */
		protected void needCreate()
		{
			m_bCreated = false;
		}
		
		/** 
		 * \brief addHeading.
		 * 
		 * Adds the header and version values.
		 */
		protected void addHeading()
		{
			Add("C2PFUNC",Title_BYTES);
			Add(m_socket,Socket_BYTES);
			// The 8-byte length is reserved here as zeros and written over by fillLength once the
			// body size is known.
			m_length_start = Add(0,Length_BYTES);  // save for later fill in.
			string name="null";
			if (m_name!=null){
				name = m_name;
			}
			Add(name,Name_BYTES);
			AddReturnCode();
			if (Version.Length>Version_BYTES){
				// Version comes from the assembly's product version with a 'V' in front, and the
				// fixed field takes at most 8 bytes. A longer version stops every message from
				// being built.
				throw new IndexOutOfRangeException("Version ( "+Version+") must be no longer than "+Version_BYTES+" bytes in length!");
			}
			Add(Version,Version_BYTES);
			// Skip writes one pad byte. The header up to this point is 7+1+8+4+1+8+1 = 30 bytes,
			// which equals MIN_BYTES.
			Skip(1);
		}
		
		/** 
		 * \brief AddReturnCode virtual.
		 * @return the just added index.
		 * 
		 * Allows subclasses to add a return code unique to the class.
		 */
		protected virtual int AddReturnCode(){
			return Add(' ', ReturnCode_BYTES);
		}
		
		/** 
		 * \brief addBody override.
		 * 
		 * Adds the body.
		 */
		override
		protected void addBody()
		{
			base.addBody();
		}

		/** 
		 * \brief fillLength
		 * 
		 * Fills the message length in the already reserved spot.
		 */
		protected void fillLength()
		{
			// A zero start means no length field was reserved, because the length field can never
			// begin at offset 0, after the title.
			if (m_length_start!=0){
				int old_offset = m_offset;
				// The offset moves back temporarily so Add overwrites the reserved digits, then
				// returns to the end of the body.
				m_offset = m_length_start;
				int length = getMessageLength();
				Add(length, Length_BYTES);
				m_offset = old_offset;
			}
		}
		
		/** 
		 * \brief getMessageLength
		 * @return the message lenth.
		 * 
		 * Uses the m_message_length if not AS_ADDED, otherwise, Length.
		 */
		protected int getMessageLength()
		{
			int ret = 0;
			if (m_message_length == AS_ADDED){
				ret = Length;
			}else{
				ret = m_message_length;
			}		
			return ret;
		}
		
		/** 
		 * \brief fillBody override.
		 * @param[in] offset The offset to read-in next value.
		 * @return the new offset after read-in has occurred.
		 * 
		 * Fills in the body data of header message.
		 */
		override
		protected int fillBody(int offset)
		{
			base.fillBody(offset);
			// Reading uses the same layout as addHeading: a 7-byte title, a 1-byte socket, an
			// 8-byte length, a 4-byte name, a 1-byte return code, an 8-byte version and 1 skipped
			// byte, 30 bytes in total.
			offset += Title_BYTES;
			m_socket = IntBytes(ref offset, Socket_BYTES);
			m_message_length = IntBytes(ref offset, Length_BYTES);
			m_name = StringBytes(ref offset, Name_BYTES, true);
			offset += ReturnCode_BYTES;
			offset += Version_BYTES;
			offset += 1;
			return offset;
		}
		
		/** 
		 * \brief forOutput override.
		 * 
		 * Outputs to the console.
		 */
		override
		protected void forOutput()
		{
			indentOutput.OutputTypeTitle(typeof(Heading));
			indentOutput.OutputParam("Socket",Socket);
			indentOutput.OutputParam("MessageLength",MessageLength);
			indentOutput.OutputParam("Version",Version);
			indentOutput.Indent();
			base.forOutput();
			indentOutput.Dedent();
		}
	}
	
	/** 
	 * \class RacfMessage
	 * \brief Handles bytes of a RACF message.
	 * 
	 * Single command.
	 * Cannot detect if ContinueOnFail being set.
	 */
	public class RacfMessage : BaseRacMessage
	{
		//! Bytes used for a single command.
		public const int Command_BYTES = 1120;
		
		//! Offset to command message
		public const int Command_OFFSET = 372;
		
		/** 
		 * \brief RacfMessage constructor.
		 * @param[in] length The message length.
		 * 
		 * Sets m_name to "RACF".
		 */
		public RacfMessage(int length):base("RACF", length)
		{
			
		}
		
		/** 
		 * \brief RacfMessage constructor.
		 * 
		 * Sets message length to 1600.
		 */
		public RacfMessage():this(1600)
		{
			
		}
		
		/** 
		 * \brief SetCommand
		 * @param[in] command the raw command as a string.
		 */
		public void SetCommand(string command)
		{
			if (m_command == null){
				m_command = new string[1];
			}
			m_command[0] = command;
			needCreate();
		}
		
		/// overrides add method to add the command
		override
		protected void addBody()
		{
			base.addBody();
			// An empty command adds no command field at all, so the body ends after the base
			// fields.
			if (m_command!=null && m_command[0].Length >0){
				Add(m_command[0], Command_BYTES);
			}
		}

		/** 
		 * \brief fillBody override.
		 * @param[in] offset The offset to read-in next value.
		 * @return the new offset after read-in has occurred.
		 * 
		 * Fills in the body data of the message.
		 */
		override
		protected int fillBody(int offset)
		{
			offset = base.fillBody(offset);
			// The command is read at the fixed offset, whatever the base read returned.
			offset = Command_OFFSET;
			// m_command must already hold an element here; on a fresh instance it is null and this
			// line throws.
			m_command[0] = StringBytes(ref offset, Command_BYTES, true);
			return offset;
		}

		
		
		
	}
	
	/** 
	 * \class RacfReturnMessage
	 * \brief Returned by the RACF tool.
	 */
	public class RacfReturnMessage : BaseRacReturnMessage
	{
		
		//! Bytes used for a response length.
		public const int ResponseLength_BYTES = 8;
		
		//! Offset to response message
		public const int Response_OFFSET = 374;

		/** 
		 * \brief RacfReturnMessage constructor.
		 */
		public RacfReturnMessage()
		{
		}
		
		/** 
		 * \brief RacfReturnMessage constructor.
		 * @param[in] name The name for m_name.
		 * @param[in] length The message_length.
		 * 
		 * Creates the return message based on the name and length.
		 */
		public RacfReturnMessage(string name, int length):base(name,length)
		{
			
		}
	
		/// Response accessor
		public string Response
		{
			get {return m_response;}
			set {m_response = value;}
		}
		
		/// Response string for set value.
		protected string m_response = "";
		
		/** 
		 * \brief fillBody override.
		 * @param[in] offset The offset to read-in next value.
		 * @return the new offset after read-in has occurred.
		 * 
		 * Fills in the body data of the message.  Goes directly to the response offset.
		 */
		override
		protected int fillBody(int offset)
		{
			offset = base.fillBody(offset);
			offset = Response_OFFSET;
			
			byte[] ret = dataRange(ref offset, ReturnDataLength);
			// A response with only two bytes or fewer leaves Response as it was, empty by default.
			if (ret.Length>2 && ReturnDataLength>2){
				// The last byte is zero and the one before it is cleared too, so the trailing pair
				// becomes a single CRLF break below.
				ret[ret.Length-2]=0;  // remove the second of the 2 nulls at the end.
				for(int i=0;i<ReturnDataLength;i++){
					// Each inner zero becomes CR and the byte after it becomes LF, so it
					// overwrites the next character. The final byte is left as it is.
					if (ret[i]==0 && (i+1)!=ReturnDataLength){
						ret[i]=13; // '\r'
						ret[i+1]=10; // '\n'
					}
				}
				Response = ezString.GetString(ret,false);
			}
			return offset;
		}
	}
	
	/** 
	 * \class RacmMessage
	 * \brief Handles bytes of a RACM message.
	 * 
	 * Multiple commands.
	 * Can detect if ContinueOnFail being set.
	 */
	public class RacmMessage : BaseRacMessage
	{
		public bool ContinueOnFail;
		
		protected const int Command_Count_BYTES = 3;
	
		/** 
		 * \brief RacmMessage constructor.
		 * @param[in] length The message length.
		 * 
		 * Sets m_name to "RACM".
		 */
		public RacmMessage(int length): base("RACM", length)
		{
			
		}
		
		/** 
		 * \brief RacmMessage constructor.
		 * 
		 * Sets message length to 1600.
		 */
		public RacmMessage():this(1600)
		{
			
		}
		
		/** 
		 * \brief AddCommand.
		 * @param[in] command The raw command itself as a string.
		 * 
		 * Sets the command at Add Command level.
		 * Each add increments the number of commands.
		 * This is the public interface that allows a client to use array indexing instead.
		 */
		public void AddCommand(string command)
		{
			addCommand(command);
		}
		/** 
		 * \brief ClearCommands.
		 * 
		 * Sets the number of commands to zero in m_command_count_offset.
		 * This should only be used after a clear has been done on the parent Message.
		 */
		public void ClearCommands()
		{
			clearCommands();
		}
		
		/// overrides add method to add the commands
		override
		protected void addBody()
		{
			base.addBody();
			// Both the count and each command length take 3 digits, so 999 is the largest value
			// that keeps its width; a larger value widens the field and shifts everything after
			// it.
			Add(m_command.Length, Command_Count_BYTES);
			foreach(string command_str in m_command){
				Add(command_str.Length,Command_Count_BYTES);
				Add(command_str);
			}
		}

		/** 
		 * \brief fillBody override.
		 * @param[in] offset The offset to read-in next value.
		 * @return the new offset after read-in has occurred.
		 * 
		 * Fills in the body data of the message.
		 */
		override
		protected int fillBody(int offset)
		{
			offset = base.fillBody(offset);
			int num = IntBytes(ref offset, Command_Count_BYTES);
			// The count and the lengths come from the received bytes without checks; a zero count
			// gives an empty array.
			m_command = new string[num];
			for (int i=0;i<num;i++){
				int length = IntBytes(ref offset, Command_Count_BYTES);
				m_command[i] = StringBytes(ref offset, length, false);
			}
			return offset;
		}
		
		/** 
		 * \brief AddReturnCode override
		 * @return the just added index.
		 * 
		 * allows a user to set the return code.
		 */
		override
		protected int AddReturnCode(){
			// The return-code byte holds the ContinueOnFail flag as '1' or '0' instead of a blank.
			return Add(ContinueOnFail,1);
		}
		
	}
	

	/** 
	 * \class RacmReturnMessage
	 * \brief Returned by the RACM tool.
	 * Can return multiple response messages.
	 */
	public class RacmReturnMessage : BaseRacReturnMessage
	{
		//! Bytes to skip
		public const int SKIP2_BYTES = 2;
		
		//! Error index value length.
		public const int ErrorIndex_BYTES = 3;
		
		//! Length of string response length/error index value length.
		public const int ResponseLength_BYTES = 3;
		
		/// Response index set in the message.
		public int ErrorIndex = 0;
		
		/** 
		 * \brief RacmReturnMessage constructor.
		 */
		public RacmReturnMessage()
		{
		}
		
		/** 
		 * \brief RacmReturnMessage constructor.
		 * @param[in] name The name for m_name.
		 * @param[in] length The message_length.
		 * 
		 * Creates the return message based on the name and length.
		 */
		public RacmReturnMessage(string name, int length):base(name,length)
		{
			
		}
		
		/// array of response messages
		protected string[] m_response=null;
		
		/** 
		 * \brief Response array accessor
		 */
		public string[] Response
		{
			get{
				if (m_response == null){
					return new string[0];
				}
				return m_response;
			}
			set {m_response = value;}
		}
		
		/** 
		 * \brief AddResponse
		 * @param[in] response The response that was received from the Tool.
		 * 
		 * Adds a response to the responses array.
		 */
		public void AddResponse(string response)
		{
			if (m_response==null){
				m_response = new string[1];
			}else{
				// The array grows by one element on every response, so n responses cost n copies.
				Array.Resize(ref m_response, m_response.Length+1); // add a spot
			}
			Response[m_response.Length-1] = response; // since indexing starts at zero
		}

		/** 
		 * \brief fillBody override.
		 * @param[in] offset The offset to read-in next value.
		 * @return the new offset after read-in has occurred.
		 * 
		 * Fills in the body data of the message.
		 * Reads each message until the specified length is complete.
		 */
		override
		protected int fillBody(int offset)
		{
			offset = base.fillBody(offset);
			offset += SKIP2_BYTES; // skip 2 blank
			ErrorIndex = IntBytes(ref offset,ErrorIndex_BYTES);
			// ReturnDataLength counts from before the 3-byte error index, so 3 is taken off to
			// find where the responses end.
			int end = offset + ReturnDataLength - ErrorIndex_BYTES;
			// Each entry is a 3-digit length and then that many bytes. An entry whose length is
			// zero still moves the offset by 3, so the loop always comes to an end.
			while (offset < end){
				int length = IntBytes(ref offset,ResponseLength_BYTES);
				string response = StringBytes(ref offset,length, false);
				AddResponse(response);
			}
			return offset;
		}

	}
	
	/** 
	 * \class ReturnMessage
	 * \brief Returned by the VIP.
	 * 
	 * RACF and RACM have return response messages.
	 * The code tells you the status of the command or the entire integration.
	 */
	public class ReturnMessage : BaseMessage
	{
		//! Bytes used for "RETURN" title
		public const int Title_BYTES = 6;
		
		//! Bytes used for skipping
		public const int SKIP1_BYTES = 2;
		
		//! Bytes used for return code
		public const int Code_BYTES = 1;
		
		//! Bytes used for return message
		public const int Message_BYTES = 79;
		
		//! Bytes used for error message code
		protected const int MESSAGE_CODE_BYTES = 6;
		
		//! Total bytes of the message.
		public const int HEADER_BYTES = 16;
		
		/** 
		 * \brief getReturnCode.
		 * @return the integer return code.
		 * 
		 * This is looking at the first 6 characters of the message.
		 * It then takes the hex value by parsing.
		 */
		public int Code
		{
			get {return getReturnCode();}
		}
		
		/// the message for this message.
		public string Message = "";
		
		/** 
		 * \brief ReturnMessage constructor.
		 * @param[in] name The name of the message.
		 * @param[in] length The length of the m_data.
		 */
		public ReturnMessage(string name, int length) : base(name, length)
		{
		}
		
		/** 
		 * \brief ReturnMessage constructor.
		 * 
		 * Sets the name to "BASE"
		 * Sets the length to default.
		 */
		public ReturnMessage() : base("BASE", -1)
		{
		}
		
		/** 
		 * \brief addBody override.
		 * 
		 * Adds the body data of the return message.
		 */
		override
		protected void addBody()
		{
			base.addBody();
			// The title bytes are stepped over, not written, so they keep whatever the buffer
			// already held, pad bytes after a resize.
			m_offset += Title_BYTES;
			Add(Length, Length_BYTES);
			m_offset += SKIP1_BYTES;
			Add(Name, Name_BYTES);
			m_offset += Code_BYTES;
			Add(Message, Message_BYTES);
		}
		
		/** 
		 * \brief fillBody override.
		 * @param[in] offset The offset to read-in next value.
		 * @return the new offset after read-in has occurred.
		 * 
		 * Fills in the body data of header message.
		 */
		override
		protected int fillBody(int offset)
		{
			offset = base.fillBody(offset);
			offset += Title_BYTES;
			Length = IntBytes(ref offset, Length_BYTES);
			offset += SKIP1_BYTES;
			Name = StringBytes(ref offset, Name_BYTES, false);
			offset += Code_BYTES;
			int data_size = Message_BYTES;
			// The message field is cut to fit a buffer shorter than the full 79 bytes; when
			// nothing is left, Message keeps its old value.
			if (offset+data_size > getDataLength()){
				data_size = getDataLength()-offset;
			}
			if (data_size>0){
				Message = StringBytes(ref offset, data_size, false);
			}
			return offset;
		}

		
		/** 
		 * \brief getReturnCode
		 * @return the return code.
		 * 
		 * Gets a message code by looking at the m_codeMessage.
		 * This will get the first 6 bytes and convert it into a hex number.
		 * 
		 * Will be zero if not enough characters.
		 */
		protected int getReturnCode()
		{
			int code = 0;
			if ( Message == null || Message.Length < MESSAGE_CODE_BYTES){
				return code;
			}
			// The first 6 characters are read as hex. For example "00000C" gives 12. Characters
			// that are not hex make int.Parse throw.
			return int.Parse(Message.Substring(0,MESSAGE_CODE_BYTES), System.Globalization.NumberStyles.HexNumber);
		}

	}
}

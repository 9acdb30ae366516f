/*
 * Builds and parses an "APIS" record that carries SMF-style event data. A fixed block holds eye
 * catcher, date, time, vendor and product. A count then follows, and then a variable list of
 * label/data sections, each preceded by a 4-digit length. Length -1 leaves the total length
 * unspecified, so the record size follows the content. AddDataSection grows the section array,
 * getSmfRecordSize sums the layout, and fillBody rebuilds the section list from incoming bytes.
 */
using System;

namespace com.pelberix.ezIntegrator.VIPMessage
{
	/// <summary>
	/// ApisMessage
	/// 	Sends generic SMF data
	/// </summary>
	public class ApisMessage : Heading
	{
		public class DataSection
		{
			public string Label = "";
			public string Data = "";
		}

        public string EyeCatcher	{ set { needCreate(); m_EyeCatcher = value; } get { return m_EyeCatcher; } }
		public string EventDate		{ set { needCreate(); m_EventDate = value; } get { return m_EventDate; } }
		public string EventTime		{ set { needCreate(); m_EventTime = value; } get { return m_EventTime; } }
		public string Vendor		{ set { needCreate(); m_Vendor = value; } get { return m_Vendor; } }
		public string Product		{ set { needCreate(); m_Product = value; } get { return m_Product; } }
		/// <summary>
		/// Zero when no section has been added or parsed.
		/// </summary>
		public int DataSectionCount		{ get { int count = 0; if( m_dataSection != null ) { count = m_dataSection.Length; } return count; } }
		public int SMFRecordSize	{ get { return getSmfRecordSize(); } }

		protected DataSection[] m_dataSection;

		private string m_EyeCatcher = "";
		private string m_EventDate = "YYYYMMDD";
		private string m_EventTime = "HHMMSShh";
		private string m_Vendor = "";
		private string m_Product = "";

		public const int SMFRecordSize_OFFSET = 101;
		public const int SMFRecordSize_BYTES = 4;
		/// <summary>
		/// Filled only by fillBody from the 4 bytes after SMFRecordSize; addBody leaves that slot
		/// unwritten.
		/// </summary>
		public int VersionLength;  // length not stored or calculated
		public const int VersionLength_BYTES = 4;
		public const int EyeCatcher_BYTES = 8;
		public const int EventDate_BYTES = 8;
		public const int EventTime_BYTES = 8;
		public const int Vendor_BYTES = 24;
		public const int Product_BYTES = 24;
		public int DataSectionCount_BYTES = 4;
		public int LabelLength_BYTES = 4;
		public int DataLength_BYTES = 4;


		public ApisMessage() : base("APIS", -1)
		{
		}

		/// <summary>
		/// Formats to eight characters, yyyyMMdd, matching EventDate_BYTES.
		/// </summary>
		public string SetDate(DateTime date)
		{
			EventDate = date.ToString( "yyyyMMdd" );
			return EventDate;
		}

		public string SetTime(DateTime time)
		{
			// HHmmssff gives hours, minutes, seconds and hundredths, eight characters to match
			// EventTime_BYTES.
			EventTime = time.ToString( "HHmmssff" );
			return EventTime;
		}

		public void AddDataSection( string label, string data )
		{
			DataSection item = new DataSection();
			item.Label = label;
			item.Data = data;
			if (m_dataSection == null) {
				m_dataSection = new DataSection[1];
			} else {
				// Each addition copies the array into one longer by a single element, so sections
				// keep their insertion order.
				Array.Resize( ref m_dataSection, m_dataSection.Length + 1 );
			}
			m_dataSection[ m_dataSection.Length - 1 ] = item;
		}

		protected override void addBody()
		{
		 	base.addBody();
			m_offset = SMFRecordSize_OFFSET;
			Add( SMFRecordSize,  	SMFRecordSize_BYTES );
			// Advances past the 4-byte slot that fillBody reads as VersionLength, without writing
			// it.
			m_offset += SMFRecordSize_BYTES;
			Add( EyeCatcher,  		EyeCatcher_BYTES );
			Add( EventDate,  		EventDate_BYTES );
			Add( EventTime,  		EventTime_BYTES );
			Add( Vendor,    		Vendor_BYTES );
			Add( Product,    		Product_BYTES );
			Add( DataSectionCount, 	DataSectionCount_BYTES );
			// Each section is written as a 4-digit label length, the label, a 4-digit data length
			// and the data, with lengths taken from the strings' character counts.
			for( int idx=0; idx<DataSectionCount; idx++ ) {
				int dataLength = m_dataSection[idx].Label.Length;
				Add( dataLength,  				LabelLength_BYTES );
				Add( m_dataSection[idx].Label );
				dataLength = m_dataSection[idx].Data.Length;
				Add( dataLength,  			DataLength_BYTES );
				Add( m_dataSection[idx].Data );
			}
		}

		protected override int fillBody( int offset )
		{
			offset = base.fillBody( offset );
			// The stored record size is skipped on read; SMFRecordSize is always recomputed from
			// the content.
			offset = SMFRecordSize_OFFSET;
			offset += SMFRecordSize_BYTES;
			VersionLength = IntBytes(		ref offset, VersionLength_BYTES );
			EyeCatcher = StringBytes( 		ref offset, EyeCatcher_BYTES, false );
			EventDate = StringBytes( 		ref offset, EventDate_BYTES, false );
			EventTime = StringBytes( 		ref offset, EventTime_BYTES, false );
			Vendor = StringBytes( 			ref offset, Vendor_BYTES, true );
			Product = StringBytes( 			ref offset, Product_BYTES, true );

			// clear the memory (prevents duplication during SetBytes)
			m_dataSection = null;

			// The section count is read as ASCII digits, and each parsed section is appended
			// through AddDataSection.
			int sectionCount = IntBytes( ref offset, DataSectionCount_BYTES );
			for( int idx=0; idx<sectionCount; idx++ ) {
				int dataLength = IntBytes( ref offset, LabelLength_BYTES );
				string label = StringBytes( ref offset, dataLength, false );
				dataLength = IntBytes( ref offset, DataLength_BYTES );
				string data = StringBytes( ref offset, dataLength, false );
				AddDataSection( label, data );
			}

			return offset;
		}

		/// <summary>
		/// Adds the fixed widths, 4+4+8+8+8+24+24+4 = 84, then 8 bytes of lengths plus the text of
		/// each section. For example, one section with label "AB" and data "XYZ" gives 84+4+2+4+3 =
		/// 97.
		/// </summary>
		protected int getSmfRecordSize() {
			int size = 0;
			size += SMFRecordSize_BYTES;
			size += VersionLength_BYTES;
			size += EyeCatcher_BYTES;
			size += EventDate_BYTES;
			size += EventTime_BYTES;
			size += Vendor_BYTES;
			size += Product_BYTES;
			size += DataSectionCount_BYTES;
			for( int idx=0; idx<DataSectionCount; idx++ ) {
				size += LabelLength_BYTES;
				size += m_dataSection[idx].Label.Length;
				size += DataLength_BYTES;
				size += m_dataSection[idx].Data.Length;
			}
			return size;
		}
	}
}

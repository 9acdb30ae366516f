using System;
using System.Collections;
using System.Text;
using System.Net.Sockets;
using com.pelberix.ezIntegrator.VIPMessage;
namespace com.pelberix.ezIntegrator
{
	
	/// <summary> The ezIntegSMFRecord class represents a System Management Facility (SMF) record. SMF records are
	/// a standard that many mainframe batch and transaction processing systems use for monitoring and logging
	/// purposes. This class permits applications to create SMF records that can be sent to a running instance of
	/// VIPInfo, which will in turn present the records for reporting and analysis. An ezIntegSMFRecord can have more at 
	/// the most 18 fixed length fields, and several data sections that can be used to store more data. Each data section
	/// is comprised of a key and value pair. ezIntegSMFRecord records can be created individually or in arrays.
	/// </summary>
	public class ezIntegSMFRecord:ezIntegPing
	{
		/// <collection> RecordSections
		/// </collection>
		/// <remarks>Returns or sets a collection of record sections</remarks>
		/// <seealso cref="RecordSections"/>
		/// <seealso cref="getRecordSections()"/>
		/// <seealso cref="setRecordSections(System.Collections.ArrayList)"/>
		virtual public System.Collections.ArrayList RecordSections
		{
			// The list is stored and returned by reference, so changes the caller makes to it
			// after assignment show up in the record that is sent.
			get
			{
				return m_dataSection;
			}
			
			set
			{
				m_dataSection = value;
			}
			
		}
		/// <property> EventDate
		/// </property>
		/// <remarks>Returns event date for current record</remarks>
		/// <seealso cref="EventDate"/>
		/// <seealso cref="getEventDate()"/>
		virtual public System.DateTime EventDate
		{
			// EventDate and EventTime both read the one combined value kept by setEventDateTime.
			get
			{
				return m_eventCalendar;
			}
			
		}
		/// <property> EventTime
		/// </property>
		/// <remarks>Returns event time for current record</remarks>
		/// <seealso cref="EventTime"/>
		/// <seealso cref="getEventTime()"/>
		virtual public System.DateTime EventTime
		{
			get
			{
				return m_eventCalendar;
			}
			
		}
		
		/// <summary>EZINTEG_SUCCESS - Record Generation Success - This is the normal return code for Record Generation.</summary>
		public const System.Int32 EZINTEG_SUCCESS = 0;
		
		/// <summary>EZINTEG_DATA_WAS_LOST - Record Generation Error - There was not sufficient storage to complete record generation.</summary>
		public const System.Int32 EZINTEG_DATA_WAS_LOST = 1572864;
		
		/// <summary>EZINTEG_SMF_NOT_ACTIVE - Record Generation Error - The record generation request failed because SMF is not active.</summary>
		public const System.Int32 EZINTEG_SMF_NOT_ACTIVE = 1048576;
		
		/// <summary>EZINTEG_RDW_LENGTH_IS_LESS_THAN_18_BYTES - Record Generation Error - The record generation request failed because the record's RDW length was determined to be less than 18 bytes.</summary>
		public const System.Int32 EZINTEG_RDW_LENGTH_IS_LESS_THAN_18_BYTES = 524288;
		
		/// <summary>EZINTEG_SMF_EXIT_SUPPRESSED_THE_RECORD - Record Generation Error - The request failed because the record was suppressed by the SMFEXIT</summary>
		public const System.Int32 EZINTEG_SMF_EXIT_SUPPRESSED_THE_RECORD = 1310720;

		/// <summary>RECORD_MSG_BUFFER_LENGTH 
		/// </summary>
		internal const int RECORD_MSG_BUFFER_LENGTH = 1600;
		
		/// <summary>
		/// Fixed field widths of the record layout. addRecordSection checks only
		/// SMF_MAX_RECORD_LENGTH and SMF_SIZE_DATA_LENGTH; the other widths are listed for callers.
		/// </summary>
		public const int SMF_VENDOR_LENGTH = 24;
		public const int SMF_PRODUCT_LENGTH = 24;
		public const int SMF_MAX_RECORD_LENGTH = 1408;
		public const int SMF_RECORD_SIZE_LENGTH = 4;
		public const int SMF_VERSION_LENGTH = 4;
		public const int SMF_EYECATCHER_LENGTH = 8;
		public const int SMF_EVENT_DATE_LENGTH = 8;
		public const int SMF_EVENT_TIME_LENGTH = 8;
		public const int SMF_SIZE_DATA_LENGTH = 4;
		
		/// <summary>
		/// Not referenced in this class; the request type is fixed by the ApisMessage built in
		/// sendRecordRequest.
		/// </summary>
		private const string EZINTEG_SMF_FUNCTION = "APIS";
		
		/// <summary>
		/// Stored trimmed and cut to at most SMF_VENDOR_LENGTH characters; an empty value reads
		/// back as null.
		/// </summary>
		private string m_vendorName;
		private string m_productName;
		/// <summary>
		/// Holds ezIntegSMFDataSection objects only; the helpers below cast each element and throw
		/// on any other type.
		/// </summary>
		private System.Collections.ArrayList m_dataSection;
		/// <summary>
		/// Date and time of the event in one value, built by setEventDateTime.
		/// </summary>
		private System.DateTime m_eventCalendar;
		
		/// <summary>Sets the vendor name of the product that is making the Record Generation request. This field is used by
		/// VIPInfo to filter records from ingestion for analysis and reporting. The name is typically the same as
		/// the company name. This property may not be set to null or an empty string, and may be a
		/// maximum of i-Integrator.NET constant SMF_VENDOR_LENGTH characters.
		/// </summary>
		/// <seealso cref="Vendor">
		/// </seealso>
		/// <seealso cref="setVendor(string)">
		/// </seealso>
		/// <seealso cref="getVendor()">
		/// </seealso>
		virtual public System.String Vendor
		{
			get
			{
				// Empty and null both read as null, so writeRecord treats an empty vendor as
				// missing.
				if (m_vendorName == null || m_vendorName.Length <= 0)
					return null;
				else
					return m_vendorName;
			}
			
			set
			{
				// Trim runs before the length check, so surrounding spaces do not count toward the
				// limit.
				if (value != null)
				{
					value = value.Trim();
					// Longer names are cut rather than rejected. For example, a 30-character name
					// keeps its first 24 characters.
					if (value.Length > SMF_VENDOR_LENGTH)
					{
						m_vendorName = value.Substring(0, SMF_VENDOR_LENGTH);
						return ;
					}
				}
				
				// For null, StringBuilder yields an empty string, which the getter then reports as
				// null.
				m_vendorName = new StringBuilder(value).ToString();
			}
			
		}
		/// <summary>Similar to Vendor property's Get accessor </summary>
		/// <returns> Vendor property
		/// </returns>
		/// <seealso cref="Vendor"></seealso>			
		virtual public string getVendor()
		{
			return Vendor;
		}
		
		/// <summary>Similar to Vendor property's Set accessor </summary>
		/// <param name="data"> String to place in Vendor property 
		/// </param>
		/// <seealso cref="Vendor"></seealso>	
		virtual public void  setVendor(string data)
		{
			Vendor = data;
		}
		
		/// <summary>Sets the Product name of the product that is making the Record Generation request. This field is used by
		/// VIPInfo to filter records from ingestion for analysis and reporting. The name is typically the same as
		/// the product name. This property may not be set to null or an empty string, and may be a
		/// maximum of i-Integrator.NET constant SMF_PRODUCT_LENGTH characters.
		/// </summary>
		/// <seealso cref="Product">
		/// </seealso>
		/// <seealso cref="setProduct(string)">
		/// </seealso>
		/// <seealso cref="getProduct()">
		/// </seealso>
		virtual public System.String Product
		{
			get
			{
				// Empty and null both read as null, so writeRecord treats an empty product as
				// missing.
				if (m_productName == null || m_productName.Length <= 0)
					return null;
				else
					return m_productName;
			}
			
			set
			{
				// Same rules as Vendor: trim first, then cut to SMF_PRODUCT_LENGTH characters.
				if (value != null)
				{
					value = value.Trim();
					if (value.Length > SMF_PRODUCT_LENGTH)
					{
						m_productName = value.Substring(0, SMF_PRODUCT_LENGTH);
						return ;
					}
				}
				
				// For null, StringBuilder yields an empty string, which the getter then reports as
				// null.
				m_productName = new StringBuilder(value).ToString();
			}
			
		}
		/// <summary>Similar to Product property's Get accessor </summary>
		/// <returns> Product property
		/// </returns>
		/// <seealso cref="Product"></seealso>	
		virtual public string getProduct()
		{
			return Product;
		}
		
		/// <summary>Similar to Product property's Set accessor </summary>
		/// <param name="data"> String to place in Product property 
		/// </param>
		/// <seealso cref="Product"></seealso>	
		virtual public void  setProduct(string data)
		{
			Product = data;
		}
		/// <summary>Similar to RecordSections property's Get accessor </summary>
		/// <returns> RecordSections property
		/// </returns>
		/// <seealso cref="RecordSections"></seealso>	
		virtual public System.Collections.ArrayList getRecordSections()
		{
			return RecordSections;
		}
		
		/// <summary>Similar to RecordSections property's Set accessor </summary>
		/// <param name="data"> ArrayList to place in RecordSections property 
		/// </param>
		/// <seealso cref="RecordSections"></seealso>	
		virtual public void  setRecordSections(System.Collections.ArrayList data)
		{
			RecordSections = data;
		}
		/// <summary>Similar to EventDate property's Get accessor </summary>
		/// <returns> EventDate property
		/// </returns>
		/// <seealso cref="EventDate"></seealso>	
		virtual public System.DateTime getEventDate()
		{
			return EventDate;
		}
		
		/// <summary>Similar to EventTime property's Get accessor </summary>
		/// <returns> EventTime property
		/// </returns>
		/// <seealso cref="EventTime"></seealso>	
		virtual public System.DateTime getEventTime()
		{
			return EventTime;
		}
		
		
		/// <summary>Default creator </summary>
		public ezIntegSMFRecord()
		{
			m_vendorName = null;
			m_productName = null;
			// Without hostName, port, vendor or product, this record fails the checks in
			// writeRecord until they are set.
			m_eventCalendar = new System.DateTime();
			// The list starts empty rather than null, so addRecordSection can count and append at
			// once.
			m_dataSection = new System.Collections.ArrayList();
		}
		
		/// <summary> ezIntegSMFRecord is used to construct a ezIntegSMFRecord object that represents a System Management Facility
		/// (SMF) record. SMF records are a standard that many mainframe batch and transaction processing systems
		/// use for monitoring and logging purposes. This class permits applications to create SMF records that can
		/// be sent to a running instance of VIPInfo, which will in turn present the records for reporting and
		/// analysis. An ezIntegSMFRecord can have more at the most 18 fixed length fields, and several data sections
		/// that can be used to store more data. Each data section is comprised of a key and value pair.
		/// ezIntegSMFRecord records can be created individually or in arrays. 
		/// <BR>
		/// <BR>
		/// <P> 
		/// The hostName, hostPort, EventDate, vendor, and product are all required fields for creating a valid ezIntegSMFRecord,
		/// and must be initialized using this constructor.
		/// </P> 
		/// 
		/// <P> 
		/// Alternatively, other constructors may be used that will allow application to create the data sections and
		/// ezIntegSMFRecords.
		/// </P> 
		/// </summary>
		/// <param name="hostName">Hostname is the IP address or complete DNS name (for example: "vipinfo.example") of the
		/// VIPInfo server that is receiving the SMF record. Valid host names are any that are permitted for IP
		/// addresses or computer host names. This property may not be set to null or an empty string.
		/// </param>
		/// <param name="hostPort">Port Number is the numeric port number that the host IP has provided as the channel that it will be using for
		/// its services. For example, the "Linux Whois" service is located at port 43 (default). The port
		/// should be a value between 1 and 65535.

		/// </param>
		/// <param name="EventDate">
		/// EventDate is the date of the SMF record. Only the date portion of EventDate is used
		/// for the ezIntegSMFRecord.
		/// </param>
		/// <param name="EventTime">
		/// Only the time (hour, minute, second, millisecond) 
		/// portions of EventTime are used as the timestamp for the ezIntegSMFRecord.
		/// </param>
		/// <param name="vendor">
		/// Sets the vendor name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the company name. 
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_VENDOR_LENGTH characters.
		/// </param>
		/// <param name="product">
		/// Sets the Product name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the product name.
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_PRODUCT_LENGTH characters.
		/// </param>
		public ezIntegSMFRecord(string hostName, int hostPort, System.DateTime EventDate, System.DateTime EventTime, string vendor, string product) : base(hostName, hostPort)
		{
			m_dataSection = new System.Collections.ArrayList();
			// Vendor and Product go through their setters, so trimming and cutting apply here as
			// well.
			setEventDateTime(EventDate, EventTime);
			Vendor = vendor;
			Product = product;
		}
		
		/// <summary> This is an overloaded constructor for ezIntegSMFRecord. It is used to add a custom eyecatcher and record data
		/// to your ezIntegSMFRecord. The amount of data that can be sent must be less than or equal to 1408 - i-Integrator.NET constant
		/// SMF_VENDOR_LENGTH - i-Integrator.NET constant SMF_PRODUCT_LENGTH - i-Integrator.NET constant SMF_RECORD_SIZE_LENGTH - 
		/// i-Integrator.NET constant SMF_VERSION_LENGTH - i-Integrator.NET constant SMF_EYECATCHER_LENGTH - i-Integrator.NET constant 
		/// SMF_EVENT_DATE_LENGTH - i-Integrator.NET constant SMF_EVENT_TIME_LENGTH - i-Integrator.NET constant SMF_SIZE_DATA_LENGTH.
		/// If an attempt is made to add data beyond these values you will receive an exception.
		/// </summary>
		/// <param name="hostName">    Hostname is the IP address or complete DNS name (for example: "vipinfo.example") of the
		/// VIPInfo server that is receiving the SMF record. Valid host names are any that are permitted for IP
		/// addresses or computer host names. This property may not be set to null or an empty string. 
		/// 
		/// </param>
		/// <param name="hostPort">    Port Number is the numeric port number that the host IP has provided as the channel that it will be using for
		/// its services. For example, the "Linux Whois" service is located at port 43 (default). The port
		/// should be a value between 1 and 65535.
		/// </param>
		/// <param name="EventDate">   EventDate is the date of the SMF record. Only the date portion of EventDate is used
		/// for the ezIntegSMFRecord.
		/// </param>
		/// <param name="EventTime">   Only the time (hour, minute, second, millisecond) 
		/// portions of EventTime are used as the timestamp for the ezIntegSMFRecord.
		/// 
		/// </param>
		/// <param name="vendor">      Sets the vendor name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the company name. 
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_VENDOR_LENGTH characters.
		/// 
		/// </param>
		/// <param name="product">     Sets the Product name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the product name.
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_PRODUCT_LENGTH characters.
		/// 
		/// </param>
		/// <param name="label">       label is the new name of the eyecatcher that is located at the beginning of the custom data
		/// area in the SMF record. It is a 4-character alphanumeric value. When viewing a custom
		/// record from within VIPInfo, the eyecatcher will be displayed as a 4-character string. When processing
		/// a custom record using the VIPInfo SMF exit (SMFEXIT), the eyecatcher will be passed as an integer.
		/// You can specify an ASCII character sequence, which will be returned as an ASCII to EBCDIC converted
		/// integer, or an EBCDIC character sequence such as 0xC4E2C4C1, which will be returned unchanged in
		/// EBCDIC encoding.  
		/// </param>
		/// <param name="data">        data is the custom data that will be associated with label above. The maximum data
		/// size that you can store is 1408 minus the maximum of the sum of all the lengths -
		/// SMF_VENDOR_LENGTH, SMF_PRODUCT_LENGTH, SMF_RECORD_SIZE_LENGTH, SMF_VERSION_LENGTH, SMF_EYECATCHER_LENGTH, 
		/// SMF_EVENT_DATE_LENGTH, SMF_EVENT_TIME_LENGTH and SMF_SIZE_DATA_LENGTH. If you attempt to add data exceeding this value you will receive
		/// an exception.
		/// 
		/// </param>
		public ezIntegSMFRecord(string hostName, int hostPort, System.DateTime EventDate, System.DateTime EventTime, string vendor, string product, string label, string data) : base(hostName, hostPort)
		{
			setEventDateTime(EventDate, EventTime);
			Vendor = vendor;
			Product = product;
			
			// The section is stored without the size check that addRecordSection makes.
			ezIntegSMFDataSection section = new ezIntegSMFDataSection(label, data);
			m_dataSection = new System.Collections.ArrayList();
			m_dataSection.Add(section);
		}
		
		/// <param name="hostName">Hostname is the IP address or complete DNS name (for example: "vipinfo.example") of the
		/// VIPInfo server that is receiving the SMF record. Valid host names are any that are permitted for IP
		/// addresses or computer host names. This property may not be set to null or an empty string. 
		/// </param>
		/// <param name="hostPort">Port Number is the numeric port number that the host IP has provided as the channel that it will be using for
		/// its services. For example, the "Linux Whois" service is located at port 43 (default). The port
		/// should be a value between 1 and 65535.
		/// </param>
		/// <param name="EventDate">
		/// EventDate is the date of the SMF record. Only the date portion of EventDate is used
		/// for the ezIntegSMFRecord.
		/// </param>
		/// <param name="EventTime">
		/// Only the time (hour, minute, second, millisecond) 
		/// portions of EventTime are used as the timestamp for the ezIntegSMFRecord.
		/// </param>
		/// <param name="vendor">
		/// Sets the vendor name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the company name. 
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_VENDOR_LENGTH characters.
		/// </param>
		/// <param name="product">
		/// Sets the Product name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the product name.
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_PRODUCT_LENGTH characters.
		/// </param>
		/// <param name="recordSection">       recordSection is an object of a data section. Please refer to
		/// ezIntegSMFDataSection class.</param>
		public ezIntegSMFRecord(string hostName, int hostPort, System.DateTime EventDate, System.DateTime EventTime, string vendor, string product, ezIntegSMFDataSection recordSection) : base(hostName, hostPort)
		{
			setEventDateTime(EventDate, EventTime);
			Vendor = vendor;
			Product = product;
			
			m_dataSection = new System.Collections.ArrayList();
			// A null recordSection is stored as is and fails later when its label is read.
			m_dataSection.Add(recordSection);
		}
		
		
		/// <summary> This is another overloaded constructor for ezIntegSMFRecord. It is passed a collection of ezIntegSMFDataSection objects,
		/// which become the record sections of the current record.  
		/// </summary>
		/// <param name="hostName">    Hostname is the IP address or complete DNS name (for example: "vipinfo.example") of the
		/// VIPInfo server that is receiving the SMF record. Valid host names are any that are permitted for IP
		/// addresses or computer host names. This property may not be set to null or an empty string.
		/// 
		/// </param>
		/// <param name="hostPort">    Port Number is the numeric port number that the host IP has provided as the channel that it will be using for
		/// its services. For example, the "Linux Whois" service is located at port 43 (default). The port
		/// should be a value between 1 and 65535.
		/// </param>
		/// <param name="EventDate">   EventDate is the date of the SMF record. Only the date portion of EventDate is used
		/// for the ezIntegSMFRecord.
		/// </param>
		/// <param name="EventTime">   Only the time (hour, minute, second, millisecond) 
		/// portions of EventTime are used as the timestamp for the ezIntegSMFRecord.
		/// 
		/// </param>
		/// <param name="vendor">      Sets the vendor name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the company name. 
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_VENDOR_LENGTH characters.
		/// 
		/// </param>
		/// <param name="product">     Sets the Product name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the product name.
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_PRODUCT_LENGTH characters.
		/// 
		/// </param>
		/// <param name="recordSections">       recordSections is a collection of data section objects.  All the record sections
		/// will be part of the record when it is delivered to VIPInfo for processing.</param>
		public ezIntegSMFRecord(string hostName, int hostPort, System.DateTime EventDate, System.DateTime EventTime, string vendor, string product, System.Collections.ArrayList recordSections) : base(hostName, hostPort)
		{
			setEventDateTime(EventDate, EventTime);
			Vendor = vendor;
			Product = product;
			// The caller's list is kept by reference, and its contents are not checked here;
			// writeRecord checks them before sending.
			RecordSections = recordSections;
		}
		
		/// <summary>Sets the event date and time of the record </summary>
		/// <param name="EventDate"> EventDate as a System.DateTime object
		/// </param>
		/// <param name="EventTime"> EventTime as a System.DateTime object
		/// </param>
		public virtual void  setEventDateTime(System.DateTime EventDate, System.DateTime EventTime)
		{
			// Keeps only the calendar day of EventDate, then adds hour, minute, second and
			// millisecond from EventTime. Ticks below a millisecond are dropped. For example, a
			// date at 17:05 combined with a time of 09:30:15.250 gives that day at 09:30:15.250.
			m_eventCalendar = EventDate.Date;
			m_eventCalendar = m_eventCalendar.AddHours(EventTime.Hour);
			m_eventCalendar = m_eventCalendar.AddMinutes(EventTime.Minute);
			m_eventCalendar = m_eventCalendar.AddSeconds(EventTime.Second);
			m_eventCalendar = m_eventCalendar.AddMilliseconds(EventTime.Millisecond);
		}
		
		/// <summary>Sets the event date and time of the record </summary>
		/// <param name="EventDate"> EventDate as a System.DateTime object
		/// </param>
		public virtual void  setEventDateTime(System.DateTime EventDate)
		{
			// Takes the full value, time of day included, with no truncation.
			m_eventCalendar = EventDate;
		}
		
		/// <summary>Internal method to return vector size </summary>
		private int GetVectorSize()
		{
			return m_dataSection.Count;
		}
		
		/// <summary>Internal method to return the number of data sections </summary>
		private int GetDataSectionSize(System.Collections.ArrayList recordVector)
		{
			if (recordVector.Count == 0)
				return 0;
			else
				return recordVector.Count;
		}
		
		/// <summary>Internal method to get data label for specific vector data element </summary>
		private string GetDataLabel(System.Collections.ArrayList recordVector, int index)
		{
			// The cast throws InvalidCastException if an element is not an ezIntegSMFDataSection.
			ezIntegSMFDataSection sect = (ezIntegSMFDataSection) recordVector[index];
			return sect.DataLabel;
		}
		
		/// <summary>Internal method to get data for specific vector data element </summary>
		private string GetData(System.Collections.ArrayList recordVector, int index)
		{
			ezIntegSMFDataSection sect = (ezIntegSMFDataSection) recordVector[index];
			return sect.Data;
		}
		
		/// <summary> The addRecordSection method is used to add a custom eyecatcher and record data
		/// to your ezIntegSMFRecord. The amount of data that can be sent must be less than or equal to 1408 - i-Integrator.NET constant
		/// SMF_VENDOR_LENGTH - i-Integrator.NET constant SMF_PRODUCT_LENGTH - i-Integrator.NET constant SMF_RECORD_SIZE_LENGTH - 
		/// i-Integrator.NET constant SMF_VERSION_LENGTH - i-Integrator.NET constant SMF_EYECATCHER_LENGTH - i-Integrator.NET constant SMF_EVENT_DATE_LENGTH - 
		/// i-Integrator.NET constant SMF_EVENT_TIME_LENGTH - i-Integrator.NET constant SMF_SIZE_DATA_LENGTH.
		/// If an attempt is made to add data beyond these values you will receive an exception.
		/// </summary>
		/// <param name="label">   A new name of the eyecatcher that is located at the beginning of the custom data
		/// area in the SMF record. It is a 4-character alphanumeric value. When viewing a custom
		/// record from within VIPInfo, the eyecatcher will be displayed as a 4-character string. When processing
		/// a custom record using the VIPInfo SMF exit (SMFEXIT), the eyecatcher will be passed as an integer.
		/// You can specify an ASCII character sequence, which will be returned as an ASCII to EBCDIC converted
		/// integer, or an EBCDIC character sequence such as 0xC4E2C4C1, which will be returned unchanged in
		/// EBCDIC encoding.  
		/// 
		/// </param>
		/// <param name="data">    data is the custom data that will be associated with label above. The maximum data
		/// size that you can store is 1408 minus the maximum of the sum of all the lengths - SMF_VENDOR_LENGTH,
		/// SMF_PRODUCT_LENGTH, SMF_RECORD_SIZE_LENGTH, SMF_VERSION_LENGTH, SMF_EYECATCHER_LENGTH, SMF_EVENT_DATE_LENGTH, SMF_EVENT_TIME_LENGTH and
		/// SMF_SIZE_DATA_LENGTH. If you attempt to add data exceeding this value you will receive
		/// an exception.
		/// </param>
		/// <returns> true if the section was added, otherwise false
		/// </returns>
		public virtual bool  addRecordSection(string label, string data)
		{
			// Running size of the sections already held; each counts its label length, its data
			// length and 8 bytes, which is two length fields of SMF_SIZE_DATA_LENGTH.
			int totalBytes = 0;
			int dataLabelLength, dataLength;
			
			// Both parts must be non-null because their lengths are read below; an empty string
			// passes.
			if (label == null)
			{
				throw new System.Exception("Missing record section label. Please enter the record section label.");
			}
			else if (data == null)
			{
				throw new System.Exception("Missing record section data. Please enter the record section data.");
			}
			
			ezIntegSMFDataSection sect = new ezIntegSMFDataSection(label, data);
			
			
			// The size is recomputed from all held sections on each call, so the cost grows with
			// the number of sections.
			for (int i = 0; i < RecordSections.Count; i++)
			{
				System.Collections.ArrayList myVec = RecordSections;
				string dataLab = GetDataLabel(myVec, i);
				string dataVal = GetData(myVec, i);
				
				int sectionLength = dataLab.Length + dataVal.Length;
				
				// Example: a held section with a 4-character label and 100 characters of data adds
				// 4 + 100 + 8 = 112.
				totalBytes = totalBytes + sectionLength + 8;
			}
			
			// Lengths are counted in characters, not encoded bytes.
			dataLabelLength = label.Length;
			dataLength = data.Length;
			
			// The test is strict: the total must stay below 1408, so a total of exactly 1408 is
			// refused. Example: with 112 held, a new section with a 4-character label and 200
			// characters of data gives 112 + 4 + 4 + 4 + 200 = 324, which is accepted.
			if (totalBytes + SMF_SIZE_DATA_LENGTH + dataLabelLength + SMF_SIZE_DATA_LENGTH + dataLength < SMF_MAX_RECORD_LENGTH)
			{
				m_dataSection.Add(sect);
				return true;
			}
			
			// When the size limit is exceeded, the method returns false instead of throwing, and
			// the list is left unchanged.
			return false;
		}
		
		/// <summary> The addRecordSection method is used to add a custom eyecatcher and record data
		/// to your ezIntegSMFRecord. The amount of data that can be sent must be less than or equal to 1408 - i-Integrator.NET constant
		/// SMF_VENDOR_LENGTH - i-Integrator.NET constant SMF_PRODUCT_LENGTH - i-Integrator.NET constant SMF_RECORD_SIZE_LENGTH - 
		/// i-Integrator.NET constant SMF_VERSION_LENGTH - i-Integrator.NET constant SMF_EYECATCHER_LENGTH - i-Integrator.NET 
		/// constant SMF_EVENT_DATE_LENGTH - i-Integrator.NET constant SMF_EVENT_TIME_LENGTH - i-Integrator.NET constant 
		/// SMF_SIZE_DATA_LENGTH. If an attempt is made to add data beyond these values you will receive an exception.
		/// </summary>
		/// <param name="recordSection"> the data section to add
		/// </param>
		/// <returns> true if the section was added, otherwise false
		/// </returns>
		public virtual bool  addRecordSection(ezIntegSMFDataSection recordSection)
		{
			// Same size rule as the string overload; the same object is stored, not a copy.
			int totalBytes = 0;
			int dataLabelLength, dataLength;
			
			// A null recordSection throws NullReferenceException here, before the label check.
			string label = recordSection.DataLabel;
			string data = recordSection.Data;
			
			if (label == null)
			{
				throw new System.Exception("Missing record section label.  Please enter the record section label.");
			}
			else if (data == null)
			{
				throw new System.Exception("Missing record section data.  Please enter the record section data.");
			}
			
			for (int i = 0; i < RecordSections.Count; i++)
			{
				System.Collections.ArrayList myVec = RecordSections;
				string dataLab = GetDataLabel(myVec, i);
				string dataVal = GetData(myVec, i);
				
				int sectionLength = dataLab.Length + dataVal.Length;
				
				totalBytes = totalBytes + sectionLength + 8;
			}
			
			dataLabelLength = label.Length;
			dataLength = data.Length;
			
			if (totalBytes + SMF_SIZE_DATA_LENGTH + dataLabelLength + SMF_SIZE_DATA_LENGTH + dataLength < SMF_MAX_RECORD_LENGTH)
			{
				m_dataSection.Add(recordSection);
				return true;
			}
			
			return false;
		}
		
		/// <summary>The writeRecord overloads that take one section refuse one too large for the
		/// record, instead of sending a record without it.</summary>
		private void requireRecordSection(bool added)
		{
			if (!added)
			{
				throw new System.Exception("Record section too large.  The record must stay below " + SMF_MAX_RECORD_LENGTH + " bytes.");
			}
		}

		/// <summary>Provides a default Record Generation method used to send an SMF record that includes
		/// the values set in this record </summary>
		/// <returns> true or false
		/// </returns>
		public virtual bool  writeRecord()
		{
			int i;
			
			/* First, check the host name and port and ensure they are valid. */
			string hostName = ServerName;
			try
			{
				// Host and port come from the base object and must already be set; the base
				// exception text is appended to the message.
				validateHostname(hostName);
			}
			catch (System.Exception ex)
			{
				throw new System.Exception("Missing hostname.  Please enter the hostname: " + ex.Message);
			}
			
			int hostPort = Port;
			try
			{
				validatePort(hostPort);
			}
			catch (System.Exception ex)
			{
				throw new System.Exception("Invalid Port number.  Valid port numbers are between 1 and 65535: " + ex.Message);
			}
			
			/* Validate the remaining variables in the request. */
			
			string vendor = Vendor;
			// Null here also covers an empty name, because the Vendor getter maps empty to null.
			if (vendor == null)
			{
				throw new System.Exception("Missing vendor name.  Please enter the vendor name.");
			}
			
			string product = Product;
			if (product == null)
			{
				throw new System.Exception("Missing product name.  Please enter the product name.");
			}
			
			int size = GetDataSectionSize(RecordSections);
			
			// At least one section is required, and every section must have a non-null label and
			// data before anything is sent.
			if (size <= 0)
			{
				throw new System.Exception("Please enter at least one SMF data section.");
			}
			for (i = 0; i < size; i++)
			{
				if (GetDataLabel(RecordSections, i) == null)
				{
					throw new System.Exception("Missing record section label at index " + i + ".  Please enter the record section label.");
				}
				else if (GetData(RecordSections, i) == null)
				{
					throw new System.Exception("Missing record section data at index " + i + ".  Please enter the record section data.");
				}
			}
			
			// Go ahead and get the record sections as a vector
			System.Collections.ArrayList recordVector = RecordSections;
			System.DateTime date = EventDate;
			System.DateTime time = EventTime;
			
			// A null socket is passed, so sendRequest in the base class handles the connection
			// itself. Unlike the socket overloads, this one does not turn a non-zero return code
			// into an exception.
			return sendRecordRequest(hostName, hostPort, null, date, time, vendor, product, recordVector);
		}
		
		/// <summary> The writeRecord method is used to send an SMF record that includes
		/// the values set in this record via the provided TcpClient socket.
		/// 
		/// This method can only be sent via a socket provided by
		/// ezIntegTCPConnection class
		/// </summary>
		/// <returns> true or false
		/// </returns>
		/// <param name="hostSocket">      is the TcpClient returned by the TCP
		/// Open Session provided with the values set in this record.</param>
		public virtual bool  writeRecord(TcpClient hostSocket)
		{
			int i;
			
			// Unlike the other optional record sections, we don't need to validate the optional
			// eventdate and eventtime sections, because event date/time is a required field that 
			// gets built into the record headers, and therefore must be set at the ezIntegSMFRecord
			// constructor level.
			
			//Validate the remaining variables in the request.
			
			string vendor = Vendor;
			if (vendor == null)
			{
				throw new System.Exception("Missing vendor name.  Please enter the vendor name.");
			}
			
			string product = Product;
			if (product == null)
			{
				throw new System.Exception("Missing product name.  Please enter the product name.");
			}
			
			int size = GetDataSectionSize(RecordSections);
			
			if (size <= 0)
			{
				throw new System.Exception("Please enter at least one SMF data section.");
			}
			for (i = 0; i < size; i++)
			{
				if (GetDataLabel(RecordSections, i) == null)
				{
					throw new System.Exception("Missing record section label at index " + i + ".  Please enter the record section label.");
				}
				else if (GetData(RecordSections, i) == null)
				{
					throw new System.Exception("Missing record section data at index " + i + ".  Please enter the record section data.");
				}
			}
			
			
			try
			{
				// The socket is checked only after the record contents pass, so content errors are
				// reported first.
				validateSocket(hostSocket);
			}
			catch (System.Exception ex)
			{
				throw new System.Exception("Invalid socket.  Call openConnection and try again: " + ex.Message);
			}
			
			System.Collections.ArrayList recordVector = RecordSections;
			System.DateTime date = EventDate;
			System.DateTime time = EventTime;
			
			string hostName = ServerName;
			int hostPort = Port;
			
			bool returnCode = sendRecordRequest(hostName, hostPort, hostSocket, date, time, vendor, product, recordVector);
			
			// The call returns a flag, but the base return code decides the result: any non-zero
			// code is thrown as an exception carrying the base message.
			if (getReturnCode() != 0)
			{
				throw new System.Exception(getMessage());
			}
			else
			{
				return returnCode;
			}
		}
		
		/// <summary> The writeRecord method is used to send an SMF record via the provided TcpClient socket. 
		/// This method is an overloaded ezIntegSMFRecord method, and allows you to change the variables that
		/// are to be used in the transaction request.
		/// 
		/// This method can only be sent via a socket provided by
		/// ezIntegTCPConnection class
		/// </summary>
		/// <returns> true or false
		/// </returns>
		/// <param name="hostSocket">      is the TcpClient returned by the TCP
		/// Open Session.</param>
		///
		/// <param name="EventDate">   EventDate is the date of the SMF record. Only the date portion of EventDate is used
		/// for the ezIntegSMFRecord.
		/// </param>
		/// <param name="EventTime">   Only the time (hour, minute, second, millisecond) 
		/// portions of EventTime are used as the timestamp for the ezIntegSMFRecord.
		/// </param>
		/// <param name="vendor">      Sets the vendor name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the company name. 
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_VENDOR_LENGTH characters.
		/// </param>
		/// <param name="product">     Sets the Product name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the product name.
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_PRODUCT_LENGTH characters.
		/// 
		/// </param>
		/// <param name="label">       label is the new name of the eyecatcher that is located at the beginning of the custom data
		/// area in the SMF record. It is a 4-character alphanumeric value. When viewing a custom
		/// record from within VIPInfo, the eyecatcher will be displayed as a 4-character string. When processing
		/// a custom record using the VIPInfo SMF exit (SMFEXIT), the eyecatcher will be passed as an integer.
		/// You can specify an ASCII character sequence, which will be returned as an ASCII to EBCDIC converted
		/// integer, or an EBCDIC character sequence such as 0xC4E2C4C1, which will be returned unchanged in
		/// EBCDIC encoding.  
		/// </param>
		/// <param name="data">        data is the custom data that will be associated with label above. The maximum data
		/// size that you can store is 1408 minus the maximum of the sum of all the lengths -
		/// SMF_VENDOR_LENGTH, SMF_PRODUCT_LENGTH, SMF_RECORD_SIZE_LENGTH, SMF_VERSION_LENGTH, SMF_EYECATCHER_LENGTH, 
		/// SMF_EVENT_DATE_LENGTH, SMF_EVENT_TIME_LENGTH and SMF_SIZE_DATA_LENGTH. If you attempt to add data exceeding this value you will receive 
		/// an exception.
		/// </param>
		public virtual bool  writeRecord(TcpClient hostSocket, System.DateTime EventDate, System.DateTime EventTime, string vendor, string product, string label, string data)
		{
			// Setting the date, vendor and product changes this object's state before the send,
			// and the changes stay even if a later step throws.
			setEventDateTime(EventDate, EventTime);
			
			if (vendor == null)
			{
				throw new System.Exception("Missing vendor name.  Please enter the vendor name.");
			}
			Vendor = vendor;
			
			if (product == null)
			{
				throw new System.Exception("Missing product name.  Please enter the product name.");
			}
			Product = product;
			
			// Replaces any sections held before, so only the one given section is sent.
			m_dataSection = new System.Collections.ArrayList();
			// A section too large for the record is refused with an exception.
			requireRecordSection(addRecordSection(label, data));
			
			
			try
			{
				validateSocket(hostSocket);
			}
			catch (System.Exception ex)
			{
				throw new System.Exception("Invalid socket.  Call openConnection and try again: " + ex.Message);
			}
			
			System.Collections.ArrayList recordVector = RecordSections;
			
			string hostName = ServerName;
			int hostPort = Port;
			
			// The raw EventDate and EventTime are passed to the message rather than the combined
			// value kept by setEventDateTime.
			bool returnCode = sendRecordRequest(hostName, hostPort, hostSocket, EventDate, EventTime, vendor, product, recordVector);
			
			if (getReturnCode() != 0)
			{
				throw new System.Exception(getMessage());
			}
			else
			{
				return returnCode;
			}
		}
		
		/// <summary>The writeRecord method is used to send an SMF record via the TCP Open Session socket. This method
		/// is an overloaded ezIntegSMFRecord method, and allows you to change the variables that are to be used
		/// in the transaction request.
		/// 
		/// This method can only be sent via a socket provided by
		/// ezIntegTCPConnection class
		/// </summary>
		/// <param name="hostSocket">      is the TcpClient returned by the TCP
		/// Open Session.</param>
		/// <param name="EventDate">   EventDate is the date of the SMF record. Only the date portion of EventDate is used
		/// for the ezIntegSMFRecord.
		/// </param>
		/// <param name="EventTime">   Only the time (hour, minute, second, millisecond) 
		/// portions of EventTime are used as the timestamp for the ezIntegSMFRecord.
		/// </param>
		/// <param name="vendor">      Sets the vendor name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the company name. 
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_VENDOR_LENGTH characters.
		/// </param>
		/// <param name="product">     Sets the Product name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the product name.
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_PRODUCT_LENGTH characters.
		/// </param>
		/// <param name="recordSection">       recordSection is an object of a data section. Please refer to
		/// ezIntegSMFDataSection class.</param>
		public virtual bool  writeRecord(TcpClient hostSocket, System.DateTime EventDate, System.DateTime EventTime, string vendor, string product, ezIntegSMFDataSection recordSection)
		{
			setEventDateTime(EventDate, EventTime);
			
			if (vendor == null)
			{
				throw new System.Exception("Missing vendor name.  Please enter the vendor name.");
			}
			Vendor = vendor;
			
			if (product == null)
			{
				throw new System.Exception("Missing product name.  Please enter the product name.");
			}
			Product = product;
			
			// Replaces any sections held before with just this one.
			m_dataSection = new System.Collections.ArrayList();
			requireRecordSection(addRecordSection(recordSection));
			
			try
			{
				validateSocket(hostSocket);
			}
			catch (System.Exception ex)
			{
				throw new System.Exception("Invalid socket.  Call openConnection and try again: " + ex.Message);
			}
			
			System.Collections.ArrayList recordVector = RecordSections;
			
			string hostName = ServerName;
			int hostPort = Port;
			
			bool returnCode = sendRecordRequest(hostName, hostPort, hostSocket, EventDate, EventTime, vendor, product, recordVector);
			
			if (getReturnCode() != 0)
			{
				throw new System.Exception(getMessage());
			}
			else
			{
				return returnCode;
			}
		}
		
		/// <summary>The writeRecord method is used to send an SMF record via the TCP Open Session socket. This method
		/// is an overloaded ezIntegSMFRecord method, and allows you to change the variables that are to be used
		/// in the transaction request.
		/// 
		/// This method can only be sent via a socket provided by
		/// ezIntegTCPConnection class
		/// </summary>
		/// <param name="hostSocket">      is the TcpClient returned by the TCP
		/// Open Session.</param>
		/// <param name="EventDate">   EventDate is the date of the SMF record. Only the date portion of EventDate is used
		/// for the ezIntegSMFRecord.
		/// </param>
		/// <param name="EventTime">   Only the time (hour, minute, second, millisecond) 
		/// portions of EventTime are used as the timestamp for the ezIntegSMFRecord.
		/// </param>
		/// <param name="vendor">      Sets the vendor name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the company name. 
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_VENDOR_LENGTH characters.
		/// </param>
		/// <param name="product">     Sets the Product name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the product name.
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_PRODUCT_LENGTH characters.
		/// </param>
		/// <param name="recordSections">       recordSections is a collection of data section objects.  All the record sections
		/// will be part of the record when it is delivered to VIPInfo for processing.</param>
		public virtual bool  writeRecord(TcpClient hostSocket, System.DateTime EventDate, System.DateTime EventTime, string vendor, string product, System.Collections.ArrayList recordSections)
		{
			int i;
			
			setEventDateTime(EventDate, EventTime);
			
			if (vendor == null)
			{
				throw new System.Exception("Missing vendor name.  Please enter the vendor name.");
			}
			Vendor = vendor;
			
			if (product == null)
			{
				throw new System.Exception("Missing product name.  Please enter the product name.");
			}
			Product = product;
			
			// The incoming list is checked before it replaces the held sections, so a bad list
			// leaves the old sections in place.
			int size = GetDataSectionSize(recordSections);
			
			if (size <= 0)
			{
				throw new System.Exception("Please enter at least one SMF data section.");
			}
			for (i = 0; i < size; i++)
			{
				if (GetDataLabel(recordSections, i) == null)
				{
					throw new System.Exception("Missing record section label at index " + i + ".  Please enter the record section label.");
				}
				else if (GetData(recordSections, i) == null)
				{
					throw new System.Exception("Missing record section data at index " + i + ".  Please enter the record section data.");
				}
			}
			// The caller's list is kept by reference.
			RecordSections = recordSections;
			
			try
			{
				validateSocket(hostSocket);
			}
			catch (System.Exception ex)
			{
				throw new System.Exception("Invalid socket.  Call openConnection and try again: " + ex.Message);
			}
			
			string hostName = ServerName;
			int hostPort = Port;
			
			bool returnCode = sendRecordRequest(hostName, hostPort, hostSocket, EventDate, EventTime, vendor, product, recordSections);
			
			if (getReturnCode() != 0)
			{
				throw new System.Exception(getMessage());
			}
			else
			{
				return returnCode;
			}
		}
		
		/// <summary>The writeRecord method is used to send an SMF record via the application without needing to
		/// open an TCP Open Session socket. This method
		/// is an overloaded ezIntegSMFRecord method, and allows you to change the variables that are to be used
		/// in the transaction request.
		/// </summary>
		/// <param name="hostName">    Hostname is the IP address or complete DNS name (for example: "vipinfo.example") of the
		/// VIPInfo server that is receiving the SMF record. Valid host names are any that are permitted for IP
		/// addresses or computer host names. This property may not be set to null or an empty string.
		/// 
		/// </param>
		/// <param name="hostPort">    Port Number is the numeric port number that the host IP has provided as the channel that it will be using for
		/// its services. For example, the "Linux Whois" service is located at port 43 (default). The port
		/// should be a value between 1 and 65535.
		/// </param>
		/// <param name="EventDate">   EventDate is the date of the SMF record. Only the date portion of EventDate is used
		/// for the ezIntegSMFRecord.
		/// </param>
		/// <param name="EventTime">   Only the time (hour, minute, second, millisecond) 
		/// portions of EventTime are used as the timestamp for the ezIntegSMFRecord.
		/// </param>
		/// <param name="vendor">      Sets the vendor name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the company name. 
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_VENDOR_LENGTH characters.
		/// </param>
		/// <param name="product">     Sets the Product name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the product name.
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_PRODUCT_LENGTH characters.
		/// </param>
		/// <param name="label">       label is the new name of the eyecatcher that is located at the beginning of the custom data
		/// area in the SMF record. It is a 4-character alphanumeric value. When viewing a custom
		/// record from within VIPInfo, the eyecatcher will be displayed as a 4-character string. When processing
		/// a custom record using the VIPInfo SMF exit (SMFEXIT), the eyecatcher will be passed as an integer.
		/// You can specify an ASCII character sequence, which will be returned as an ASCII to EBCDIC converted
		/// integer, or an EBCDIC character sequence such as 0xC4E2C4C1, which will be returned unchanged in
		/// EBCDIC encoding.  
		/// </param>
		/// <param name="data">        data is the custom data that will be associated with label above. The maximum data
		/// size that you can store is 1408 minus the maximum of the sum of all the lengths -
		/// SMF_VENDOR_LENGTH, SMF_PRODUCT_LENGTH, SMF_RECORD_SIZE_LENGTH, SMF_VERSION_LENGTH, SMF_EYECATCHER_LENGTH, 
		/// SMF_EVENT_DATE_LENGTH, SMF_EVENT_TIME_LENGTH and SMF_SIZE_DATA_LENGTH. If you attempt to add data exceeding this value you will receive 
		/// an exception.
		/// </param>
		public virtual bool  writeRecord(string hostName, int hostPort, System.DateTime EventDate, System.DateTime EventTime, string vendor, string product, string label, string data)
		{
			System.Collections.ArrayList recordVector;
			
			/* Now, validate the server name and port number */
			try
			{
				// The setters validate the values; failures are wrapped with a caller-facing
				// message.
				ServerName = hostName;
			}
			catch (System.Exception ex)
			{
				throw new System.Exception("Missing hostname.  Please enter the hostname: " + ex.Message);
			}
			ServerName = hostName;
			
			try
			{
				Port = hostPort;
			}
			catch (System.Exception ex)
			{
				throw new System.Exception("Invalid Port number.  Valid port numbers are between 1 and 65535: " + ex.Message);
			}
			Port = hostPort;
			
			/*
			* validate the request
			*/
			setEventDateTime(EventDate, EventTime);
			
			if (vendor == null)
			{
				throw new System.Exception("Missing vendor name.  Please enter the vendor name.");
			}
			Vendor = vendor;
			
			if (product == null)
			{
				throw new System.Exception("Missing product name.  Please enter the product name.");
			}
			Product = product;
			
			// Replaces any sections held before with just this one.
			m_dataSection = new System.Collections.ArrayList();
			requireRecordSection(addRecordSection(label, data));
			recordVector = RecordSections;
			
			// A null socket is passed, so the base class opens its own connection to hostName and
			// hostPort.
			bool returnCode = sendRecordRequest(hostName, hostPort, null, EventDate, EventTime, vendor, product, recordVector);
			
			if (getReturnCode() != 0)
			{
				throw new System.Exception(getMessage());
			}
			else
			{
				return returnCode;
			}
		}
		
		/// <summary> 
		/// The writeRecord method is used to send an SMF record via the TCP Open Session socket. This method
		/// is an overloaded ezIntegSMFRecord method, and allows you to change the variables that are to be used
		/// in the transaction request.
		/// </summary> 
		/// <param name="hostName">    Hostname is the IP address or complete DNS name (for example: "vipinfo.example") of the
		/// VIPInfo server that is receiving the SMF record. Valid host names are any that are permitted for IP
		/// addresses or computer host names. This property may not be set to null or an empty string.
		/// 
		/// </param>
		/// <param name="hostPort">    Port Number is the numeric port number that the host IP has provided as the channel that it will be using for
		/// its services. For example, the "Linux Whois" service is located at port 43 (default). The port
		/// should be a value between 1 and 65535.
		/// </param>
		/// <param name="EventDate">   EventDate is the date of the SMF record. Only the date portion of EventDate is used
		/// for the ezIntegSMFRecord.
		/// </param>
		/// <param name="EventTime">   Only the time (hour, minute, second, millisecond) 
		/// portions of EventTime are used as the timestamp for the ezIntegSMFRecord.
		/// </param>
		/// <param name="vendor">      Sets the vendor name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the company name. 
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_VENDOR_LENGTH characters.
		/// </param>
		/// <param name="product">     Sets the Product name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the product name.
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_PRODUCT_LENGTH characters.
		/// </param>
		/// <param name="recordSection">       recordSection is an object of a data section. Please refer to
		/// ezIntegSMFDataSection class.</param>
		public virtual bool  writeRecord(string hostName, int hostPort, System.DateTime EventDate, System.DateTime EventTime, string vendor, string product, ezIntegSMFDataSection recordSection)
		{
			System.Collections.ArrayList recordVector;
			
			/* Now, validate the server name and port number */
			try
			{
				ServerName = hostName;
			}
			catch (System.Exception ex)
			{
				throw new System.Exception("Missing hostname.  Please enter the hostname: " + ex.Message);
			}
			ServerName = hostName;
			
			try
			{
				Port = hostPort;
			}
			catch (System.Exception ex)
			{
				throw new System.Exception("Invalid Port number.  Valid port numbers are between 1 and 65535: " + ex.Message);
			}
			Port = hostPort;
			
			setEventDateTime(EventDate, EventTime);
			
			if (vendor == null)
			{
				throw new System.Exception("Missing vendor name.  Please enter the vendor name.");
			}
			Vendor = vendor;
			
			if (product == null)
			{
				throw new System.Exception("Missing product name.  Please enter the product name.");
			}
			Product = product;
			
			m_dataSection = new System.Collections.ArrayList();
			requireRecordSection(addRecordSection(recordSection));
			recordVector = RecordSections;
			
			bool returnCode = sendRecordRequest(hostName, hostPort, null, EventDate, EventTime, vendor, product, recordVector);
			
			if (getReturnCode() != 0)
			{
				throw new System.Exception(getMessage());
			}
			else
			{
				return returnCode;
			}
		}
		
		/// <summary>The writeRecord method is used to send an SMF record via the TCP Open Session socket. This method
		/// is an overloaded ezIntegSMFRecord method, and allows you to change the variables that are to be used
		/// in the transaction request.
		/// </summary>
		/// <param name="hostName">Hostname is the IP address or complete DNS name (for example: "vipinfo.example") of the
		/// VIPInfo server that is receiving the SMF record. Valid host names are any that are permitted for IP
		/// addresses or computer host names. This property may not be set to null or an empty string. 
		/// 
		/// </param>
		/// <param name="hostPort">Port Number is the numeric port number that the host IP has provided as the channel that it will be using for
		/// its services. For example, the "Linux Whois" service is located at port 43 (default). The port
		/// should be a value between 1 and 65535.
		/// </param>
		/// <param name="EventDate">
		/// EventDate is the date of the SMF record. Only the date portion of EventDate is used
		/// for the ezIntegSMFRecord.
		/// </param>
		/// <param name="EventTime">
		/// Only the time (hour, minute, second, millisecond) 
		/// portions of EventTime are used as the timestamp for the ezIntegSMFRecord.
		/// </param>
		/// <param name="vendor">
		/// Sets the vendor name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the company name. 
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_VENDOR_LENGTH characters.
		/// </param>
		/// <param name="product">
		/// Sets the Product name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the product name.
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_PRODUCT_LENGTH characters.
		/// </param>
		/// <param name="recordSections">       recordSections is a collection of data section objects.  All the record sections
		/// will be part of the record when it is delivered to VIPInfo for processing.</param>
		public virtual bool  writeRecord(string hostName, int hostPort, System.DateTime EventDate, System.DateTime EventTime, string vendor, string product, System.Collections.ArrayList recordSections)
		{
			int i;
			System.Collections.ArrayList recordVector;
			
			/* Now, validate the server name and port number */
			try
			{
				// Unlike the two overloads above, each value is assigned only once here.
				ServerName = hostName;
			}
			catch (System.Exception ex)
			{
				throw new System.Exception("Missing hostname.  Please enter the hostname: " + ex.Message);
			}
			
			try
			{
				Port = hostPort;
			}
			catch (System.Exception ex)
			{
				throw new System.Exception("Invalid Port number.  Valid port numbers are between 1 and 65535: " + ex.Message);
			}
			
			setEventDateTime(EventDate, EventTime);
			
			if (vendor == null)
			{
				throw new System.Exception("Missing vendor name.  Please enter the vendor name.");
			}
			Vendor = vendor;
			
			if (product == null)
			{
				throw new System.Exception("Missing product name.  Please enter the product name.");
			}
			Product = product;
			
			// Every element is checked for a null label or data before the list becomes the
			// record's sections.
			int size = GetDataSectionSize(recordSections);
			
			if (size <= 0)
			{
				throw new System.Exception("Please enter at least one SMF data section.");
			}
			for (i = 0; i < size; i++)
			{
				if (GetDataLabel(recordSections, i) == null)
				{
					throw new System.Exception("Missing record section label at index " + i + ".  Please enter the record section label.");
				}
				else if (GetData(recordSections, i) == null)
				{
					throw new System.Exception("Missing record section data at index " + i + ".  Please enter the record section data.");
				}
			}
			RecordSections = recordSections;
			
			recordVector = RecordSections;
			
			bool returnCode = sendRecordRequest(hostName, hostPort, null, EventDate, EventTime, vendor, product, recordVector);
			
			if (getReturnCode() != 0)
			{
				throw new System.Exception(getMessage());
			}
			else
			{
				return returnCode;
			}
		}
		
		/// <summary> This method sends an SMF record to VIPInfo that has had its properties set with values.
		/// </summary>
		/// <returns> true or false - TRUE wih this method. Method will throw exception otherwise.
		/// </returns>
		public override bool  sendRequest()
		{
			// Uses the values already set on this object, with no socket.
			return writeRecord();
		}

        /// <summary> This method sends an SMF record to VIPInfo via the socket that was created with values.
        /// </summary>
        /// <param name="hostSocket">The host socket.</param>
        /// <returns> true or false - TRUE wih this method. Method will throw exception otherwise.
        /// </returns>
		public override bool  sendRequest(TcpClient hostSocket)
		{
			return writeRecord(hostSocket);
		}
		
		/// <summary> This method sends an SMF record to VIPInfo via the socket that was created with values.
		/// </summary>
		/// <param name="hostSocket">      is the TcpClient returned by the TCP Open Session.
		/// </param>
		/// <param name="EventDate">   EventDate is the date of the SMF record. Only the date portion of EventDate is used
		/// for the ezIntegSMFRecord.
		/// </param>
		/// <param name="EventTime">   Only the time (hour, minute, second, millisecond) 
		/// portions of EventTime are used as the timestamp for the ezIntegSMFRecord.
		/// </param>
		/// <param name="vendor">      Sets the vendor name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the company name. 
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_VENDOR_LENGTH characters.
		/// </param>
		/// <param name="product">     Sets the Product name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the product name.
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_PRODUCT_LENGTH characters.
		/// 
		/// </param>
		/// <param name="label">   label is the new name of the eyecatcher that is located at the beginning of the custom data
		/// area in the SMF record. It is a 4-character alphanumeric value. When viewing a custom
		/// record from within VIPInfo, the eyecatcher will be displayed as a 4-character string. When processing
		/// a custom record using the VIPInfo SMF exit (SMFEXIT), the eyecatcher will be passed as an integer.
		/// You can specify an ASCII character sequence, which will be returned as an ASCII to EBCDIC converted
		/// integer, or an EBCDIC character sequence such as 0xC4E2C4C1, which will be returned unchanged in
		/// EBCDIC encoding.  
		/// </param>
		/// <param name="data">        data is the custom data that will be associated with label above. The maximum data
		/// size that you can store is 1408 minus the maximum of the sum of all the lengths -
		/// SMF_VENDOR_LENGTH, SMF_PRODUCT_LENGTH, SMF_RECORD_SIZE_LENGTH, SMF_VERSION_LENGTH, SMF_EYECATCHER_LENGTH, 
		/// SMF_EVENT_DATE_LENGTH, SMF_EVENT_TIME_LENGTH and SMF_SIZE_DATA_LENGTH. If you attempt to add data exceeding this value you will receive 
		/// an exception.
		/// </param>
		/// <returns> true or false - TRUE wih this method. Method will throw exception otherwise.
		/// </returns>
		public virtual bool  sendRequest(TcpClient hostSocket, System.DateTime EventDate, System.DateTime EventTime, string vendor, string product, string label, string data)
		{
			return writeRecord(hostSocket, EventDate, EventTime, vendor, product, label, data);
		}
		
		/// <summary> This method sends an SMF record to VIPInfo via the socket that was created with values.
		/// </summary>
		/// <param name="hostSocket">      is the TcpClient returned by the TCP Open Session.
		/// </param>
		/// 
		/// <param name="EventDate">   EventDate is the date of the SMF record. Only the date portion of EventDate is used
		/// for the ezIntegSMFRecord.
		/// </param>
		/// <param name="EventTime">   Only the time (hour, minute, second, millisecond) 
		/// portions of EventTime are used as the timestamp for the ezIntegSMFRecord.
		/// </param>
		/// <param name="vendor">      Sets the vendor name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the company name. 
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_VENDOR_LENGTH characters.
		/// </param>
		/// <param name="product">     Sets the Product name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the product name.
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_PRODUCT_LENGTH characters.
		/// 
		/// </param>
		/// <param name="recordSection">       recordSection is an object of a data section. Please refer to
		/// ezIntegSMFDataSection class.</param>
		/// <returns> true or false - TRUE wih this method. Method will throw exception otherwise.
		/// </returns>
		public virtual bool  sendRequest(TcpClient hostSocket, System.DateTime EventDate, System.DateTime EventTime, string vendor, string product, ezIntegSMFDataSection recordSection)
		{
			return writeRecord(hostSocket, EventDate, EventTime, vendor, product, recordSection);
		}
		
		/// <summary> This method sends an SMF record to VIPInfo via the socket that was created with values.
		/// </summary>
		/// <param name="hostSocket">      is the TcpClient returned by the TCP Open Session.
		/// </param>
		/// <param name="EventDate">   EventDate is the date of the SMF record. Only the date portion of EventDate is used
		/// for the ezIntegSMFRecord.
		/// </param>
		/// <param name="EventTime">   Only the time (hour, minute, second, millisecond) 
		/// portions of EventTime are used as the timestamp for the ezIntegSMFRecord.
		/// </param>
		/// <param name="vendor">      Sets the vendor name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the company name. 
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_VENDOR_LENGTH characters.
		/// </param>
		/// <param name="product">     Sets the Product name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the product name.
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_PRODUCT_LENGTH characters.
		/// </param>
		/// <param name="recordSections">       recordSections is a collection of data section objects.  All the record sections
		/// will be part of the record when it is delivered to VIPInfo for processing.</param>
		/// <returns> true or false - TRUE wih this method. Method will throw exception otherwise.
		/// </returns>
		public virtual bool  sendRequest(TcpClient hostSocket, System.DateTime EventDate, System.DateTime EventTime, string vendor, string product, System.Collections.ArrayList recordSections)
		{
			return writeRecord(hostSocket, EventDate, EventTime, vendor, product, recordSections);
		}
		
		/// <summary> This method sends an SMF record to VIPInfo with values.
		/// </summary>
		/// <param name="hostName">        Hostname of the VIPInfo server that is receiving the SMF record.
		/// </param>
		/// <param name="hostPort">        Port number of the VIPInfo server.
		/// </param>
		///
		/// <param name="EventDate">   EventDate is the date of the SMF record. Only the date portion of EventDate is used
		/// for the ezIntegSMFRecord.
		/// </param>
		/// <param name="EventTime">   Only the time (hour, minute, second, millisecond) 
		/// portions of EventTime are used as the timestamp for the ezIntegSMFRecord.
		/// </param>
		/// <param name="vendor">      Sets the vendor name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the company name. 
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_VENDOR_LENGTH characters.
		/// </param>
		/// <param name="product">     Sets the Product name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the product name.
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_PRODUCT_LENGTH characters.
		/// </param>
		/// <param name="label">       label is the new name of the eyecatcher that is located at the beginning of the custom data
		/// area in the SMF record. It is a 4-character alphanumeric value. When viewing a custom
		/// record from within VIPInfo, the eyecatcher will be displayed as a 4-character string. When processing
		/// a custom record using the VIPInfo SMF exit (SMFEXIT), the eyecatcher will be passed as an integer.
		/// You can specify an ASCII character sequence, which will be returned as an ASCII to EBCDIC converted
		/// integer, or an EBCDIC character sequence such as 0xC4E2C4C1, which will be returned unchanged in
		/// EBCDIC encoding.  
		/// </param>
		/// <param name="data">        data is the custom data that will be associated with label above. The maximum data
		/// size that you can store is 1408 minus the maximum of the sum of all the lengths -
		/// SMF_VENDOR_LENGTH, SMF_PRODUCT_LENGTH, SMF_RECORD_SIZE_LENGTH, SMF_VERSION_LENGTH, SMF_EYECATCHER_LENGTH, 
		/// SMF_EVENT_DATE_LENGTH, SMF_EVENT_TIME_LENGTH and SMF_SIZE_DATA_LENGTH. If you attempt to add data exceeding this value you will receive 
		/// an exception.
		/// 
		/// </param>
		/// <returns> true or false - TRUE wih this method. Method will throw exception otherwise.
		/// </returns>
		public virtual bool  sendRequest(string hostName, int hostPort, System.DateTime EventDate, System.DateTime EventTime, string vendor, string product, string label, string data)
		{
			return writeRecord(hostName, hostPort, EventDate, EventTime, vendor, product, label, data);
		}
		
		/// <summary> This method sends an SMF record to VIPInfo with values.
		/// </summary>
		/// <param name="hostName">        Hostname of the VIPInfo server that is receiving the SMF record.
		/// </param>
		/// <param name="hostPort">        Port number of the VIPInfo server.
		/// </param>
		/// <param name="EventDate">   EventDate is the date of the SMF record. Only the date portion of EventDate is used
		/// for the ezIntegSMFRecord.
		/// </param>
		/// <param name="EventTime">   Only the time (hour, minute, second, millisecond) 
		/// portions of EventTime are used as the timestamp for the ezIntegSMFRecord.
		/// </param>
		/// <param name="vendor">      Sets the vendor name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the company name. 
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_VENDOR_LENGTH characters.
		/// </param>
		/// <param name="product">     Sets the Product name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the product name.
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_PRODUCT_LENGTH characters.
		/// 
		/// </param>
		/// <param name="recordSection">       recordSection is an object of a data section. Please refer to
		/// ezIntegSMFDataSection class. 
		/// </param>
		/// <returns> true or false - TRUE wih this method. Method will throw exception otherwise.
		/// </returns>
		public virtual bool  sendRequest(string hostName, int hostPort, System.DateTime EventDate, System.DateTime EventTime, string vendor, string product, ezIntegSMFDataSection recordSection)
		{
			return writeRecord(hostName, hostPort, EventDate, EventTime, vendor, product, recordSection);
		}
		
		/// <summary> This method sends an SMF record to VIPInfo with values.
		/// </summary>
		/// <param name="hostName">        Hostname of the VIPInfo server that is receiving the SMF record.
		/// </param>
		/// <param name="hostPort">        Port number of the VIPInfo server.
		/// </param>
		/// <param name="EventDate">   EventDate is the date of the SMF record. Only the date portion of EventDate is used
		/// for the ezIntegSMFRecord.
		/// </param>
		/// <param name="EventTime">   Only the time (hour, minute, second, millisecond) 
		/// portions of EventTime are used as the timestamp for the ezIntegSMFRecord.
		/// </param>
		/// <param name="vendor">      Sets the vendor name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the company name. 
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_VENDOR_LENGTH characters.
		/// </param>
		/// <param name="product">     Sets the Product name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the product name.
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_PRODUCT_LENGTH characters.
		/// </param>
		/// <param name="recordSections">       recordSections is a collection of data section objects.  All the record sections
		/// will be part of the record when it is delivered to VIPInfo for processing.</param>
		/// <returns> true or false - TRUE wih this method. Method will throw exception otherwise.
		/// </returns>
		public virtual bool  sendRequest(string hostName, int hostPort, System.DateTime EventDate, System.DateTime EventTime, string vendor, string product, System.Collections.ArrayList recordSections)
		{
			return writeRecord(hostName, hostPort, EventDate, EventTime, vendor, product, recordSections);
		}
		
		/// <summary> This method sends an SMF record to VIPInfo via the socket that was created with values. This method is an overloaded
		/// method that allows you to change the variables that are to be used in the transaction request.
		/// </summary>
		/// <param name="host">            Hostname of the VIPInfo server.
		/// </param>
		/// <param name="port">            Port number of the VIPInfo server.
		/// </param>
		/// <param name="socket">          TcpClient of the TCP Open Session, or null.
		/// </param>
		/// <param name="date">            EventDate of the SMF record.
		/// </param>
		/// <param name="time">            EventTime of the SMF record.
		/// </param>
		/// <param name="vendor">      Sets the vendor name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the company name. 
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_VENDOR_LENGTH characters.
		/// </param>
		/// <param name="product">     Sets the Product name of the product that is making the Record Generation request. 
		/// This field is used by VIPInfo to filter records 
		/// from ingestion for analysis and reporting. The name is typically the same as the product name.
		/// This property may not be set to null or an empty string, 
		/// and may be a maximum of i-Integrator.NET constant SMF_PRODUCT_LENGTH characters.
		/// </param>
		/// <param name="recordSections">       recordSections is a collection of data section objects.  All the record sections
		/// will be part of the record when it is delivered to VIPInfo for processing.</param>
		/// <returns> true or false - TRUE wih this method. Method will throw exception otherwise.
		/// </returns>
		protected internal virtual bool  sendRecordRequest(System.String host, int port, TcpClient socket, System.DateTime date, System.DateTime time, System.String vendor, System.String product, System.Collections.ArrayList recordSections)
		{
			// Sections are added to the message in list order.
			ApisMessage msg = new ApisMessage();
			
			msg.SetDate(date);
			msg.SetTime(time);
			
			// A null vendor or product leaves the message's own default in place.
			if (vendor != null)
				msg.Vendor = vendor;
			
			if (product != null)
				msg.Product = product;
			
			for (int i = 0; i < recordSections.Count; i++)
			{
				msg.AddDataSection(GetDataLabel(recordSections, i), GetData(recordSections, i));
			}
			
			// A null socket makes the base class use host and port to connect.
			return sendRequest(msg, host, port, socket);
		}
	}
}

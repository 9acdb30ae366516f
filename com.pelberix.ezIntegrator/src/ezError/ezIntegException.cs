using System;

namespace com.pelberix.ezIntegrator.ezError
{
	/** 
	 * \class ezException
	 * \brief Exception manager.
	 */
	
	public class ezException
	{
			
		public bool ConsoleEnabled;
		public bool FileEnabled=true;
		
		private static readonly ezException m_Instance = new ezException();

		protected ezFile m_file = null;
	
		protected static System.Threading.Mutex displayMutex = new System.Threading.Mutex();
		
		public static ezException Instance {
			get{
				return m_Instance;
			}
		}
			
		public void Error(System.Exception ex)
		{
			try { 
				// The log file is created on the first error, so a change to ConsoleEnabled or
				// FileEnabled after that first error has no effect.
				if (m_file == null){
					// Set up fully before it is shared, so another thread never sees it half made.
					ezFile file = new ezFile();
					file.ConsoleEnabled = ConsoleEnabled;
					file.FileEnabled = FileEnabled;
					file.FileName = "ezIntegCSAPI.log";
					m_file = file;
				}
				// The mutex keeps each WriteLine call whole, so entries from several threads do
				// not mix inside the shared log file.
				ezException.displayMutex.WaitOne();
            	try{
					// send the file first so when an exception is sent later, 
					// the problem can be transferred.
					m_file.WriteLine(ex.ToString());
				} finally {
                	ezException.displayMutex.ReleaseMutex();
				}
			} catch (System.Exception ex2) {
				 // Any failure while logging, such as a file that cannot be opened, goes to
				 // standard error rather than back to the caller.
				 System.Console.Error.WriteLine(ex2.ToString());
			}
		}


	}
	
	/** 
	 * \class ezFile
	 * \brief Manages logging to file and/or console.
	 * 
	 * Has flags for enabling logging to the file and console.
	 * An exception can stop the processing of a job so we use logging
	 * to track exceptions.
	 */
	public class ezFile
	{
		
		// Flag to start/stop output to console
		public bool ConsoleEnabled;

		// Flag to start/stop output to file
		public bool FileEnabled=true;

		// Used to indicate if the file is already open
		protected bool m_bOpen;

		// Name of the file to have output.
		public string FileName="";

		protected string m_FullFileName="";

		protected System.IO.StreamWriter m_fileStream;
		
		/// Calls write with a false second param
		public virtual void Write(string text)
		{
			write(text, false);
		}

		/// Calls write with a true second param
		public virtual void WriteLine(string text)
		{
			write(text, true);
		}


		/** 
		 * \brief CreateFileName.
		 * 
		 * It appends the timestamp at present right before the file extension.
		 */
		protected void createFileName()
		{
			string f = FileName;
			DateTime timeNow = DateTime.Now;
			string dateFormat = timeNow.ToString("yyyyMMdd_HHmmss");
			// The timestamp goes before the last dot, or at the end when there is no dot. For
			// example "ezIntegCSAPI.log" becomes "ezIntegCSAPI_20240101_120000.log".
			int insertIndex = f.LastIndexOf(".");
			if (insertIndex == -1){
				insertIndex = f.Length;
			}
			m_FullFileName = f.Insert(insertIndex, "_"+ dateFormat);
		}
			
		/// Opens the file.
		protected virtual void open()
		{
			if (!m_bOpen){
				// The name is fixed the first time the file is opened, so every later write from
				// this instance goes to the same file.
				if (m_FullFileName == ""){
					createFileName();
				}
				// The file is opened in append mode, so reopening it for each write keeps the
				// earlier lines.
				m_fileStream = new System.IO.StreamWriter(m_FullFileName,true);
				m_bOpen = true;
			}
		}
		
		/// Closes the file.
		protected virtual void close()
		{
			if (m_bOpen){
				m_fileStream.Close();
				m_bOpen = false;
			}
		}
			
		/** 
		 * \brief Write.
		 * @param[in] text The actual text to output.
		 * 
		 * Opens the file, writes the text, then closes the file.
		 * This operates will only do this if either flag is true and 
		 * then will write to only the flag enabled output.
		 */
		protected virtual void write(string text, bool new_line)
		{
			if (FileEnabled){
				open();
				if (new_line){
					m_fileStream.WriteLine(text);
				}else{
					m_fileStream.Write(text);
				}
				// The file is closed after every write, which flushes each line to disk at once
				// and leaves no handle open between writes.
				close();
			}
			if (ConsoleEnabled){
				if (new_line){
					Console.WriteLine(text);
				}else{
					Console.Write(text);
				}
			}
		}
		
	}
}

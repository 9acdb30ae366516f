/*
 * Builds and sends an authorization request asking whether a user may use a resource of a given
 * class with a given access intent. The object holds the class name, resource name, access intent
 * and logging flag, alongside the user and connection data it inherits from User. Each sendRequest
 * overload either uses those stored values or first overwrites them with its arguments. All
 * overloads end in one of two sendAuthorizationRequest methods, which validate the fields, fill an
 * ApiaMessage heading and pass it to the inherited sendRequest with a host and port, a TcpClient
 * or an SSLWrap, returning that call's result unchanged.
 */
using System;
using System.Net.Sockets;
using com.pelberix.ezIntegrator.VIPMessage;

namespace com.pelberix.ezIntegrator
{

	public class ezIntegAuthorization : User, ezIntegAuthorizationConsts
	{
		private const string fcnCode = "APIA";
		/// <summary>
		/// Request fields read by the no-argument and socket-only sendRequest overloads; any
		/// overload that takes them as arguments overwrites them, so the new values persist into
		/// later calls.
		/// </summary>
		private string className;
		private string resource;
		private char access;
        private bool f_logging;

		/// <summary>
		/// Same values as the matching codes in ezIntegAuthorizationExceptionCodes, plus a success
		/// value of zero.
		/// </summary>
		public const int EZINTEG_SUCCESS = 0;
		public const int EZINTEG_USER_NOT_DEFINED_TO_RACF = 528388;
		public const int EZINTEG_RESOURCE_NOT_PROTECTED = 263172;
		public const int EZINTEG_USER_NOT_AUTHORIZED_BY_RACF = 526336;
		public const int EZINTEG_RACF_OR_CLASS_NOT_ACTIVE = 263168;
		public const int EZINTEG_CDT_OR_RACF_ROUTER_ENTRY_MISSING = 262144;



		/// <summary>
		/// Leaves class and resource null, access intent '\0' and logging false; because
		/// validateAccessIntent rejects '\0', the access intent must be set before any send.
		/// </summary>
		public ezIntegAuthorization() : base()
		{
		}


		/// <summary>
		/// Logging defaults to true, which makes sendAuthorizationRequest use response mask 'A'.
		/// </summary>
		public ezIntegAuthorization(string hostname, int port, string userid, string resourceClassname, string resourceName, char accessIntent) : this(hostname, port, userid, resourceClassname, resourceName, accessIntent, true)
		{
		}

        public ezIntegAuthorization(string hostname, int port, string userid, string resourceClassname, string resourceName, char accessIntent, bool logging) : base(hostname, port, userid)
		{
			className = resourceClassname;
			resource = resourceName;
			access = accessIntent;
            f_logging = logging;
		}


		/// <summary>
		/// This property and the others below, with their get and set method twins, store values
		/// without checks; validation happens only when a request is sent.
		/// </summary>
		public virtual string ResourceClass
		{
			get
			{
				return className;
			}
			set
			{
				className = value;
			}
		}
		public virtual string getResourceClass()
		{
			return ResourceClass;
		}
		public virtual void setResourceClass(string data)
		{
			ResourceClass = data;
		}
		public virtual string ResourceName
		{
			get
			{
				return resource;
			}
			set
			{
				resource = value;
			}
		}
		public virtual string getResourceName()
		{
			return ResourceName;
		}
		public virtual void setResourceName(string data)
		{
			ResourceName = data;
		}
		public virtual char AccessIntent
		{
			get
			{
				return access;
			}
			set
			{
				access = value;
			}
		}
		public virtual char getAccessIntent()
		{
			return AccessIntent;
		}
		public virtual void setAccessIntent(char data)
		{
			AccessIntent = data;
		}

        public virtual bool LoggingFlag {
            get {
                return f_logging;
            }
            set {
                f_logging = value;
            }
            }

        public virtual bool getLoggingFlag()
        {
            return LoggingFlag;
        }
        public virtual void setLoggingFlag(bool data)
        {
            LoggingFlag = data;
        }


		/// <summary>
		/// Uses only stored state; a null TcpClient is passed together with the stored server name
		/// and port.
		/// </summary>
		public virtual bool sendRequest()
		{
            return sendAuthorizationRequest(ServerName, Port, UserID, (TcpClient)null, ResourceClass, ResourceName, AccessIntent, LoggingFlag);
		}

		/// <summary>
		/// Overwrites the stored connection and request fields before sending, keeping the current
		/// logging flag.
		/// </summary>
		public virtual bool sendRequest(string hostname, int port, string userid, string resourceClassname, string resourceName, char accessIntent)
		{
			ServerName = hostname;
			Port = port;
			UserID = userid;
			ResourceClass = resourceClassname;
		    ResourceName = resourceName;
			AccessIntent = accessIntent;
            return sendAuthorizationRequest(ServerName, Port, UserID, (TcpClient)null, ResourceClass, ResourceName, AccessIntent, LoggingFlag);
        }

        /// <summary>
        /// Same as the overload above but also replaces the stored logging flag.
        /// </summary>
        public virtual bool sendRequest(string hostname, int port, string userid, string resourceClassname, string resourceName, char accessIntent, bool logging)
        {
			ServerName = hostname;
			Port = port;
			UserID = userid;
			ResourceClass = resourceClassname;
		    ResourceName = resourceName;
			AccessIntent = accessIntent;
			f_logging = logging;
            return sendAuthorizationRequest(ServerName, Port, UserID, (TcpClient)null, ResourceClass, ResourceName, AccessIntent, LoggingFlag);
        }

        /// <summary>
        /// Passes a null host and port 0 with the given socket, plus the stored user and request
        /// fields.
        /// </summary>
        public virtual bool sendRequest(TcpClient soc)
        {
            return sendAuthorizationRequest(null, 0, UserID, soc, ResourceClass, ResourceName, AccessIntent, LoggingFlag);
        }

        /// <summary>
        /// Stores the user and request fields, then sends over the given socket with the current
        /// logging flag.
        /// </summary>
        public virtual bool sendRequest(TcpClient soc, string userid, string resourceClassname, string resourceName, char accessIntent)
        {
			UserID = userid;
			ResourceClass = resourceClassname;
		    ResourceName = resourceName;
			AccessIntent = accessIntent;
            return sendAuthorizationRequest(null, 0, UserID, soc, ResourceClass, ResourceName, AccessIntent, LoggingFlag);
        }

        public virtual bool sendRequest(TcpClient soc, string userid, string resourceClassname, string resourceName, char accessIntent, bool logging)
        {
			UserID = userid;
			ResourceClass = resourceClassname;
		    ResourceName = resourceName;
			AccessIntent = accessIntent;
			f_logging = logging;
            return sendAuthorizationRequest(null, 0, UserID, soc, ResourceClass, ResourceName, AccessIntent, LoggingFlag);
        }

        /// <summary>
        /// Same as the socket overload with logging, but routes to the SSLWrap form of
        /// sendAuthorizationRequest.
        /// </summary>
        public virtual bool sendRequest(SSLWrap ssl, string userid, string resourceClassname, string resourceName, char accessIntent, bool logging) {
            UserID = userid;
            ResourceClass = resourceClassname;
            ResourceName = resourceName;
            AccessIntent = accessIntent;
            f_logging = logging;
            return sendAuthorizationRequest(null, 0, UserID, ssl, ResourceClass, ResourceName, AccessIntent, LoggingFlag);
        }
		
		
		/// <summary>
		/// Throws System.Exception for a null, empty or over-long name; with the limit of 8, an
		/// 8-character class name passes and a 9-character one throws.
		/// </summary>
		protected internal virtual void  validateClassname(string str)
		{
			if ((str == null) || (str.Length == 0))
			{
				throw new System.Exception("Resource classname must be non-null and non-empty.");
			}
			if (str.Length > ezIntegAuthorizationConsts_Fields.EZINTEG_CLASSNAME_LENGTH)
			{
				throw new System.Exception("Resource classname must be less or equal to " + ezIntegAuthorizationConsts_Fields.EZINTEG_CLASSNAME_LENGTH + " characters.");
			}
		}
		
		
		/// <summary>
		/// Same checks as validateClassname with the 255-character limit, so 255 characters pass
		/// and 256 throw.
		/// </summary>
		protected internal virtual void  validateResourceName(string str)
		{
			if ((str == null) || (str.Length == 0))
			{
				throw new System.Exception("Resource name must be non-null and non-empty.");
			}
			if (str.Length > ezIntegAuthorizationConsts_Fields.EZINTEG_RESOURCE_LENGTH)
			{
				throw new System.Exception("Resource name must be less or equal to " + ezIntegAuthorizationConsts_Fields.EZINTEG_RESOURCE_LENGTH + " characters.");
			}
		}
		
		
		/// <summary>
		/// Accepts exactly the four uppercase codes A, C, R and U; any other char, including
		/// lowercase 'r' or '\0', throws.
		/// </summary>
		protected internal virtual void  validateAccessIntent(char accessIntent)
		{
			switch (accessIntent)
			{
				
				case ezIntegAuthorizationConsts_Fields.UPDATE_ACCESS:  case ezIntegAuthorizationConsts_Fields.READ_ACCESS:  case ezIntegAuthorizationConsts_Fields.CONTROL_ACCESS:  case ezIntegAuthorizationConsts_Fields.ALTER_ACCESS: 
					break;
				
				default: 
					throw new System.Exception("Access intent must be set to one of the following access types : Alter (A), Control (), CRead (R), or Update (U).");
				
			}
		}
		
		
		/// <summary>
		/// Validation runs field by field while the heading is built and before anything is sent,
		/// so the first invalid field throws System.Exception and no request goes out.
		/// </summary>
		protected internal virtual bool sendAuthorizationRequest(string host, int port, string uid, TcpClient socket, string className, string authRes, char intent, bool logging)
		{

            // Logging selects mask 'A' and no logging selects 'B'; the mask is the first argument
            // of the ApiaMessage heading.
            char responseMask = 'A';
            if (!logging) {
                responseMask = 'B';
            }

            // Construct the authorization heading
            ApiaMessage apiaHeading = new ApiaMessage(responseMask, -1);

			// A null user ID, class name or resource name skips both the check and the heading
			// assignment, leaving that heading field unassigned here.
			if (uid != null)
			{
				validateUserID(uid);
				apiaHeading.UserID = uid;
			}
			
			if (className != null)
			{
				validateClassname(className);
				apiaHeading.ClassName = className;
			}
						
			// Unlike the other fields the intent is never skipped, so every request needs a valid
			// intent.
			validateAccessIntent(intent);
			apiaHeading.Intent = intent;

			if (authRes != null)
			{
				validateResourceName(authRes);
				apiaHeading.ResourceName = authRes;
			}

            return sendRequest(apiaHeading, host, port, socket);

        }

        /// <summary>
        /// Builds the same heading as the TcpClient form and differs only in passing the SSLWrap to
        /// the inherited sendRequest.
        /// </summary>
        protected internal virtual bool sendAuthorizationRequest(string host, int port, string uid, SSLWrap ssl, string className, string authRes, char intent, bool logging) {

            char responseMask = 'A';
            if (!logging) {
                responseMask = 'B';
            }

            // Construct the authorization heading
            ApiaMessage apiaHeading = new ApiaMessage(responseMask, -1);

			if (uid != null)
			{
				validateUserID(uid);
				apiaHeading.UserID = uid;
			}
			
			if (className != null)
			{
				validateClassname(className);
				apiaHeading.ClassName = className;
			}
						
			validateAccessIntent(intent);
			apiaHeading.Intent = intent;

			if (authRes != null)
			{
				validateResourceName(authRes);
				apiaHeading.ResourceName = authRes;
			}

            return sendRequest(apiaHeading, host, port, ssl);
        }

	}


    
    /// <summary>
    /// Marks the classes that use the constants in ezIntegAuthorizationConsts_Fields.
    /// </summary>
    public interface ezIntegAuthorizationConsts
    {
    }

    /// <summary>
    /// Intent codes and length limits read by the validators in ezIntegAuthorization.
    /// </summary>
    public struct ezIntegAuthorizationConsts_Fields
    {
        /// <summary>Resource Access Intent values</summary>

        public const char ALTER_ACCESS = 'A';

        public const char CONTROL_ACCESS = 'C';

        public const char READ_ACCESS = 'R';

        public const char UPDATE_ACCESS = 'U';

        /// <summary>Resource Classname Limits</summary>

        public static readonly int EZINTEG_CLASSNAME_LENGTH = 8;

        /// <summary>Resource Name Limits</summary>

        public static readonly int EZINTEG_RESOURCE_LENGTH = 255;
    }
}

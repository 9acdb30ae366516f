/*
 * Acts as a TLS client over a TcpClient connection or over any stream the caller supplies. Flags
 * relax specific checks on the server certificate. Open connects to ServerHostName:ServerPort and
 * runs the handshake. Write and Read then pass bytes through the SslStream, so Open must succeed
 * before they are called, and Close disposes both the SslStream and the TcpClient. When
 * UseLocalCert is set, client certificates come from the Certificate object and SelectLocalCert
 * picks one during the handshake. Otherwise the optional CertificateCollection is offered, and
 * RemoteCertValidation turns the flags into accept, reject or an AuthenticationException.
 */
using System;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Text;
using System.Net.Sockets;

namespace com.pelberix.ezIntegrator
{
	public class SSLWrap
	{
		// represents the default host server port for bind() and connect() functions
		private const int DEFAULT_HOST_SERVER_PORT = 1024;

		public int Timeout { get; set;}

		public string ServerCertificateName { get { return serverCertificateName; } set { serverCertificateName = value; } }
		public string ServerHostName { get { return _serverHostName; } set { _serverHostName = value; } }
		public int ServerPort { get { return _serverPort; } set { _serverPort = value; } }

		/// <summary>
		/// The Certificate lookup object is consulted only on the UseLocalCert path, through
		/// AuthenticateLocalAndRemote.
		/// </summary>
		public Certificate CertCollection {
			get {
				return certCollection;
			}
			set {
				certCollection = value;
			}
		}

		/// <summary>
		/// Client certificates offered only on the non-local path; when this is null the handshake
		/// offers none.
		/// </summary>
		public X509CertificateCollection CertificateCollection { get { return certificateCollection; } set { certificateCollection = value; } }

		public SslProtocols SslProtocol { get { return _sslProtocol; } set { _sslProtocol = value; } }

		public bool UseLocalCert { get { return _useLocalCert; } set { _useLocalCert = value; } }

		public bool AcceptSelfSigned { get { return _acceptSelfSigned; } set { _acceptSelfSigned = value; } }
		public bool IgnoreRemoteCertChainErrors { get { return _ignoreRemoteCertChainErrors; } set { _ignoreRemoteCertChainErrors = value; } }
		public bool IgnoreCertNameMismatch { get { return _ignoreCertNameMismatch; } set { _ignoreCertNameMismatch = value; } }
		public bool IgnoreCertNotAvailable { get { return _ignoreCertNotAvailable; } set { _ignoreCertNotAvailable = value; } }

		private string serverCertificateName;
		private string _serverHostName;
		private int _serverPort;

		private Certificate certCollection = new Certificate();
		private X509CertificateCollection certificateCollection;
		SslProtocols _sslProtocol;
		Boolean _acceptSelfSigned = false;

		SslStream sslStream;
		bool _useLocalCert;
		TcpClient client;
		bool _ignoreRemoteCertChainErrors;
		bool _ignoreCertNameMismatch;
		bool _ignoreCertNotAvailable;

		/// <summary>
		/// Defaults are TLS 1.2, expected server name "MyServer", localhost port 1024, and every
		/// relaxation of server-certificate checks turned off.
		/// </summary>
		public SSLWrap ()
		{
			_useLocalCert = false;
			_acceptSelfSigned = false;
			_ignoreRemoteCertChainErrors = false;
			_ignoreCertNotAvailable = false;
			_ignoreCertNameMismatch = false;
			_sslProtocol = SslProtocols.Tls12;
			serverCertificateName = "MyServer";
			_serverHostName = "localhost";
			_serverPort = SSLWrap.DEFAULT_HOST_SERVER_PORT;
		}

		public SSLWrap(bool useLocalCert, bool acceptSelfSigned,
			bool ignoreRemoteChainErrors, bool ignoreCertNotAvailable, bool ignoreCertNameMismatch,
			SslProtocols sslProtocols, string serverCertName,
			string serverHostName, int serverPort)
		{
			_useLocalCert = useLocalCert;
			_acceptSelfSigned = acceptSelfSigned;
			_ignoreRemoteCertChainErrors = ignoreRemoteChainErrors;
			_ignoreCertNotAvailable = ignoreCertNotAvailable;
			_ignoreCertNameMismatch = ignoreCertNameMismatch;
			_sslProtocol = sslProtocols;
			serverCertificateName = serverCertName;
			_serverHostName = serverHostName;
			_serverPort = serverPort;
		}

		/// <summary>
		/// Returns the raw TCP stream under the TLS layer, so bytes written here bypass encryption;
		/// client is only set by the parameterless Open.
		/// </summary>
		public NetworkStream GetNetworkStream() {
			return client.GetStream ();
		}

		public void Open()
		{
			client = new TcpClient( _serverHostName, _serverPort );
			// leaveInnerStreamOpen is false, so disposing the SslStream in Close also closes the
			// network stream.
			Open( client.GetStream(), false );
		}

		/// <summary>
		/// Lets the caller run TLS over a stream it owns; leaveInnerStreamOpen decides whether
		/// closing the SslStream also closes that stream.
		/// </summary>
		public void Open(Stream innerStream, bool leaveInnerStreamOpen = false)
		{
			Authenticate( innerStream, leaveInnerStreamOpen );
		}

		/// <summary>
		/// The null checks make Close harmless before Open or after a stream-only Open, where
		/// client stays null.
		/// </summary>
		public void Close() {
			if (sslStream != null) {
				sslStream.Close ();
			}
			if (client != null) {
				client.Close ();
			}
		}

		public void Write(byte[] output) {
			sslStream.Write (output, 0, output.Length);
		}

		/// <summary>
		/// Fills the buffer from index 0 and returns the number of bytes read, which is 0 once the
		/// server has closed the stream.
		/// </summary>
		public int Read(ref byte[] inputBuffer) {
			return sslStream.Read (inputBuffer, 0, inputBuffer.Length);
		}

		protected void Authenticate(Stream innerStream, bool leaveInnerStreamOpen = false) {
			if (_useLocalCert) {
				AuthenticateLocalAndRemote (innerStream, leaveInnerStreamOpen);
				return;
			}
			AuthenticateRemote (innerStream, leaveInnerStreamOpen);
		}

		/// <summary>
		/// Authenticate the remote server and returns a Stream enclosed within an SslStream.
		/// </summary>
		/// <param name="innerStream">Inner stream.</param>
		/// <param name="leaveInnerStreamOpen">If set to <c>true</c> leaveInner stream open.</param>
		protected void AuthenticateRemote(Stream innerStream, bool leaveInnerStreamOpen = false)
		{
			// serverCertificateName, not ServerHostName, is the target host checked against the
			// server certificate, so a name mismatch depends on that property; the last argument
			// false skips revocation checking.
			sslStream = new SslStream( innerStream, leaveInnerStreamOpen, new RemoteCertificateValidationCallback( RemoteCertValidation ) );
			if (certificateCollection != null) {
				sslStream.AuthenticateAsClient( serverCertificateName, certificateCollection, _sslProtocol, false );
			} else {
				sslStream.AuthenticateAsClient( serverCertificateName, null, _sslProtocol, false );
			}
		}

		/// <summary>
		/// Authenticate the local and remote server and returns a stream enclosed within an SslStream
		/// </summary>
		/// <param name="innerStream">Inner stream.</param>
		/// <param name="leaveInnerStreamOpen">If set to <c>true</c> leave inner stream open.</param>
		protected void AuthenticateLocalAndRemote(Stream innerStream, bool leaveInnerStreamOpen = false)
		{
			sslStream = new SslStream( innerStream, leaveInnerStreamOpen, new RemoteCertificateValidationCallback( RemoteCertValidation ), new LocalCertificateSelectionCallback( SelectLocalCert ) );
			X509CertificateCollection coll = certCollection.ClientCertificateCollection;
			// Here the last argument true turns on revocation checking, and SelectLocalCert
			// chooses among the certificates in coll.
			sslStream.AuthenticateAsClient( serverCertificateName, coll, _sslProtocol, true );
		}

		/// <summary>
		/// sslPolicyErrors is a flags value and each branch tests an exact combination. For
		/// example, ChainErrors|NameMismatch with AcceptSelfSigned on and IgnoreCertNameMismatch
		/// off reaches the self-signed test, fails it and returns false. The same errors with
		/// AcceptSelfSigned off throw, with one line per chain status entry. Combinations not
		/// listed, such as NameMismatch|NotAvailable, fall through to false.
		/// </summary>
		private bool RemoteCertValidation(
			object sender,
			X509Certificate certificate,
			X509Chain chain,
			SslPolicyErrors sslPolicyErrors )
		{
			if (sslPolicyErrors == SslPolicyErrors.None) {
				return true;
			}
			if (sslPolicyErrors == SslPolicyErrors.RemoteCertificateChainErrors ||
				sslPolicyErrors == ( SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateChainErrors ) ||
				sslPolicyErrors == ( SslPolicyErrors.RemoteCertificateNotAvailable | SslPolicyErrors.RemoteCertificateChainErrors )) {
				if (_acceptSelfSigned) {
					if (certificate != null &&
						( _ignoreCertNameMismatch || ( sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch ) == 0 )) {
						return true;
					}
					return false;
				}
				// Collects every chain status entry with its status and information text so the
				// exception shows why the chain was rejected.
				StringBuilder builder = new StringBuilder();
				for (int valIndex = 0; valIndex < chain.ChainStatus.Length; valIndex++) {
					builder.AppendFormat( string.Format( "{0}: {1} - {2}", sslPolicyErrors.ToString(), chain.ChainStatus [valIndex].Status, chain.ChainStatus [valIndex].StatusInformation ) );
					builder.Append( Environment.NewLine );
				}
				throw new AuthenticationException( builder.ToString() );
			}
			if (sslPolicyErrors == SslPolicyErrors.RemoteCertificateNameMismatch) {
				if (_ignoreCertNameMismatch) {
					return true;
				} else {
					throw new AuthenticationException( sslPolicyErrors.ToString() );
				}
			}
			if (sslPolicyErrors == SslPolicyErrors.RemoteCertificateNotAvailable) {
				if (_ignoreCertNotAvailable) {
					return true;
				} else {
					throw new AuthenticationException( sslPolicyErrors.ToString() );
				}
			}
			return false;
		}

		/// <summary>
		/// Prefers the first local certificate whose Issuer string exactly equals one of the
		/// issuers the server asked for. If none matches, it falls back to the first certificate,
		/// and returning null means no client certificate is sent.
		/// </summary>
		private X509Certificate SelectLocalCert( object sender, string targetHost, X509CertificateCollection localCerts, X509Certificate remoteCert, string[] acceptableIssuers )
		{
			if(( acceptableIssuers != null && acceptableIssuers.Length > 0 ) && ( localCerts != null && localCerts.Count > 0 ))
			{
				// Use the first certificate that is from an acceptable issuer.
				foreach( X509Certificate certificate in localCerts )
				{
					string issuer = certificate.Issuer;
					if( Array.IndexOf( acceptableIssuers, issuer ) != -1 )
						return certificate;
				}
			}
			if( localCerts != null && localCerts.Count > 0 ) {
				return localCerts [0];
			}
			return null;
		}

		/// <summary>
		/// Runs a single round trip: it connects, sends a UTF-8 greeting, reads one reply chunk of
		/// up to 4096 bytes and closes. Any exception is written to the console instead of being
		/// thrown.
		/// </summary>
		public void Test() {
			try {
				Open ();
				// Send hello message to the server.
				String message = "Hello from the client.";
				byte[] messageBytes = Encoding.UTF8.GetBytes( message );
				Write( messageBytes );
				byte[] buffer = new byte[4096];
				int bytes = 0;
				if (bytes == 0) {
					bytes = Read (ref buffer);
				}
				Encoding.UTF8.GetString( buffer, 0, bytes );
				Close ();
			} catch (Exception e) {
				Console.WriteLine( "*** {0}\n*** {1}", e.GetType().Name, e.Message );
				Console.WriteLine( "{0}", e.ToString() );
			}
		}
	}
}

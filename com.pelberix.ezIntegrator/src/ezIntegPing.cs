/*
 * Sends a PING heading to the server, either to a host and port or over a given TcpClient or
 * SSLWrap. Each public sendRequest reaches a sendPingRequest overload, which builds the heading
 * through CreateHeading and hands it to the inherited sendRequest, returning its result.
 */
using System.Net.Sockets;
using com.pelberix.ezIntegrator.VIPMessage;
namespace com.pelberix.ezIntegrator
{
	public class ezIntegPing : ezBase
	{
		public ezIntegPing() : this(null, 0)
		{
		}
		
		
		public ezIntegPing(string hostname, int port) : base(hostname, port)
		{
		}
		
		
		/// <summary>
		/// Checks the stored host and port; only the no-argument sendRequest calls this.
		/// </summary>
		protected internal virtual void  validateParameters()
		{
			validateHostname(ServerName);
			validatePort(Port);
		}
		
		
		protected Heading CreateHeading()
		{
			Heading h = new Heading("PING", 104);
			return h;
		}
		
		
		public virtual bool sendRequest()
		{
			validateParameters();
			return sendPingRequest(ServerName, Port, (TcpClient)null);
		}
		
		
		/// <summary>
		/// Stores the host and port on the object and sends without calling validateParameters.
		/// </summary>
		public virtual bool sendRequest(string hostname, int port)
		{
			ServerName = hostname;
			Port = port;

			return sendPingRequest(ServerName, Port, (TcpClient)null);
		}
		
		
		/// <summary>
		/// The socket is validated, then passed with a null host and port 0.
		/// </summary>
		public virtual bool sendRequest(TcpClient soc)
		{
			validateSocket(soc);
			return sendPingRequest(null, 0, soc);
		}

        public virtual bool sendRequest(SSLWrap ssl)
        {
            validateSSL(ssl);
            return sendPingRequest(null, 0, ssl);
        }

		
		protected internal virtual bool sendPingRequest(string host, int port, TcpClient socket)
		{
			Heading header = CreateHeading();
			return sendRequest(header, host, port, socket);
		}

        protected internal virtual bool sendPingRequest(string host, int port, SSLWrap ssl)
        {
            Heading header = CreateHeading();
            return sendRequest(header, host, port, ssl);
        }
	}
}

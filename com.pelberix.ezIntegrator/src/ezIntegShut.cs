/*
 * Builds a SHUT heading and sends it through the inherited sendRequest, to a host and port or over
 * a TcpClient or SSLWrap. It has no public send method; only the protected internal
 * sendShutRequest overloads send.
 */
using System.Net.Sockets;
using com.pelberix.ezIntegrator.VIPMessage;

namespace com.pelberix.ezIntegrator
{
	public class ezIntegShut : ezBase
	{
		public ezIntegShut() : base(null, 0)
		{
		}
		
		
		protected Heading CreateHeading()
		{
			Heading h = new Heading("SHUT", 104);
			return h;
		}
		
		
		protected internal virtual bool sendShutRequest(string host, int port, TcpClient socket)
		{
			Heading header = CreateHeading();
			return sendRequest(header, host, port, socket);
		}

        protected internal virtual bool sendShutRequest(string host, int port, SSLWrap ssl)
        {
            Heading header = CreateHeading();
            return sendRequest(header, host, port, ssl);
        }
	}
}

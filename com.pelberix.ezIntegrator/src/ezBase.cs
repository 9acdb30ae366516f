/*
 * Holds the connection settings, reply state and wire routines shared by the request classes.
 * sendRequest encrypts a message with a key built from the local address and the port, then sends
 * it over a plain TcpClient or an SSLWrap. It reads the reply header to learn the length, reads
 * the body, decrypts the whole reply and passes it to processRequest, which stores the return code
 * and message for the getters. Retry limits are static and so shared by every instance, while the
 * retry, wait and byte counters stay per instance until ResetCounters. The remaining members dump
 * or compare bytes.
 */
using System;
using System.Net.Sockets;
using com.pelberix.ezIntegrator.ezError;
using System.IO;
using com.pelberix.ezIntegrator.VIPMessage;

namespace com.pelberix.ezIntegrator
{
    public abstract class ezBase
    {
        virtual public string Version { get { return VIPMessage.Heading.Version; } }

        virtual public string getVersion()
        {
            return Version;
        }

        /// <summary>
        /// The setter rejects values outside 1-65535; the two-argument constructor assigns the
        /// field directly and skips this check.
        /// </summary>
        virtual public int Port
        {
            get
            {
                return m_communicationPort;
            }

            set
            {
                validatePort(value);
                m_communicationPort = value;
            }
        }
        virtual public int getPort()
        {
            return Port;
        }
        virtual public void setPort(int data)
        {
            Port = data;
        }


        /// <summary>
        /// The setter rejects a null or empty name; the two-argument constructor bypasses it as
        /// well.
        /// </summary>
        virtual public string ServerName
        {
            get
            {
                return m_securityServerName;
            }

            set
            {
                validateHostname(value);
                m_securityServerName = value;
            }
        }
        virtual public string getServerName()
        {
            return ServerName;
        }
        virtual public void setServerName(string data)
        {
            ServerName = data;
        }


        /// <summary>
        /// Static, so a change applies to every instance: MaxRetries is how many empty polls a read
        /// tolerates, and RetryDelay is the milliseconds slept after each.
        /// </summary>
        public static int MaxRetries { get { return m_maxRetries; } set { m_maxRetries = value; } }
        public static int RetryDelay { get { return m_retryDelay; } set { m_retryDelay = value; } }
        /// <summary>
        /// Per-instance counters that add up across reads until ResetCounters sets them to 0.
        /// </summary>
        public int Retries { get { return _Retries; } }
        public int BytesRead { get { return _BytesRead; } }
        public int WaitMillsec { get { return _WaitMillsec; } }
        protected int _Retries, _BytesRead, _WaitMillsec;

        protected static int m_maxRetries = 15;
        protected static int m_retryDelay = 1000;
        private string m_securityServerName;
        private int m_communicationPort;
        private int m_returnCode;
        private string m_message;

        public ezBase()
        {
        }
        /// <summary>
        /// Assigns the fields directly, so neither hostname nor port is validated here.
        /// </summary>
        public ezBase(string hostname, int port)
        {
            m_securityServerName = hostname;
            m_communicationPort = port;
        }

        protected internal virtual void validateHostname(string hostname)
        {
            if ((hostname == null) || (hostname.Length == 0))
                throw new System.Exception("Hostname must be non-null and non-empty.");
        }

        /// <summary>
        /// Builds the exception text: the host:port part is added only when host is not null, and
        /// the inner message only when ex is not null.
        /// </summary>
        protected string vipmainError(string host, int port, Exception ex)
        {
            string msg = "Failure to communicate with the Security on Demand host server ";

            if (host != null)
            {
                msg = msg + "(" + host + ":" + port + ")";
            }
            if (ex != null)
            {
                msg = msg + "- " + ex.Message;
            }
            return msg;
        }

        /// <summary>
        /// Assigns ServerName and Port through their validating setters first, so a bad host or
        /// port throws before any connection is tried; connection failures are rethrown with the
        /// host and port in the text.
        /// </summary>
        public virtual TcpClient openSocket(string host, int port)
        {
            TcpClient s = null;
            ServerName = host;
            Port = port;

            try
            {
                s = new TcpClient(host, port);
            }
            catch (Exception e)
            {
                throw new System.Exception(vipmainError(host, port, e));
            }

            return s;

        }

        /// <summary>
        /// Always returns true; failures throw instead.
        /// </summary>
        public virtual bool closeSocket(TcpClient hostSocket)
        {
            bool rc = true;
            // The shutdown request is sent with no host and port over the still-open socket,
            // before it is closed.
            new ezIntegShut().sendShutRequest(null, 0, hostSocket);
            try
            {
                hostSocket.Close();
            }
            catch (Exception e)
            {
                throw new System.Exception(vipmainError(null, 0, e));
            }

            return rc;
        }


        /// <summary>
        /// Only creates and configures the wrapper; sendRequest opens it.
        /// </summary>
        public virtual SSLWrap openSSL(string host, int port)
        {
            SSLWrap ssl = new SSLWrap();
            ssl.ServerHostName = host;
            ssl.ServerPort = port;
            return ssl;
        }


        public virtual void closeSSL(SSLWrap ssl)
        {
            ssl.Close();
        }


        protected internal virtual void validatePort(int port)
        {
            if ((port <= 0) || (port > 65535))
                throw new System.Exception("Port number must be between 1 and 65535.");
        }


        // Validation of fields

        protected internal virtual void validateSocket(TcpClient socket)
        {
            // A passed-in socket must still be connected; sendRequest checks this before reusing
            // it.
            if (!socket.Connected)
                throw new System.Exception("The socket descriptor [" + socket.ToString() + "] is invalid.");
        }

        protected internal void validateSSL(SSLWrap ssl)
        {
            return;
        }

        //External API

        protected internal virtual void setMessage(string msg)
        {
            // Message text is trimmed through ezString.Trim before it is stored.
            m_message = VIPMessage.ezString.Trim(msg);
        }

        protected internal virtual void setReturnCode(int rc)
        {
            this.m_returnCode = rc;
        }

        virtual public string getMessage()
        {
            return m_message;
        }

        virtual public int getReturnCode()
        {
            return m_returnCode;
        }


        /// <summary>
        /// Return-code layout: bits 16-23 are the SAF code, bits 8-15 the RACF code and bits 0-7
        /// the RACF reason code. Example: 0x00040812 gives SAF 4, RACF 8 and reason 18.
        /// </summary>
        public virtual int extractRACFCode()
        {
            return (m_returnCode & 0xFF00) >> 8;
        }


        public virtual int extractSAFCode()
        {
            return (m_returnCode & 0x00FF0000) >> 16;
        }


        public virtual int extractRACFReasonCode()
        {
            return (m_returnCode & 0x000000FF);
        }

        /// <summary>
        /// Reads one reply. The fixed-size header comes first; its length field at offset
        /// Title_BYTES counts the header too, so the header size is subtracted to get the body
        /// size. Header and body are joined into one array before decryption, because SocketDecrypt
        /// copies the first 16 bytes through and decrypts what follows.
        /// </summary>
        protected virtual void ReadStream(NetworkStream stream, bool useSSL, Encrypt encryptMsg, EncryptKey cryptKey)
        {
            byte[] returnString = new byte[0];
            byte[] head = new byte[ReturnMessage.HEADER_BYTES];
            try
            {
                head = readNetworkStream(stream, ReturnMessage.HEADER_BYTES);
            }
            catch (Exception ex)
            {
                throw new System.Exception("Error reading the message header from the host: ", ex);
            }
            byte[] lenPart = new byte[ReturnMessage.Length_BYTES];
            int rsize = 0;
            try
            {
                System.Array.Copy(head, ReturnMessage.Title_BYTES, lenPart, 0, ReturnMessage.Length_BYTES);
                rsize = VIPMessage.ezInteger.AsInt(VIPMessage.ezInteger.FromBytes(lenPart)) - ReturnMessage.HEADER_BYTES;
            }
            catch (Exception ex)
            {
	       	 throw new System.Exception("Failed to parse Header", ex);    
            }

            byte[] body = readNetworkStream(stream, rsize);
            // rsize becomes the total length again, so msg holds the header followed by the body.
            rsize += ReturnMessage.HEADER_BYTES;
            byte[] msg = new byte[rsize];
            for (int i = 0; i < ReturnMessage.HEADER_BYTES; i++)
            {
                msg[i] = head[i];
            }
            for (int i = ReturnMessage.HEADER_BYTES; i < rsize; i++)
            {
                msg[i] = body[i - ReturnMessage.HEADER_BYTES];
            }
            returnString = encryptMsg.SocketDecrypt(cryptKey, msg);
            processRequest(returnString);
        }


        /// <summary>
        /// Same steps as ReadStream over the SSL wrapper, with body read failures wrapped in their
        /// own message.
        /// </summary>
        protected virtual void ReadSslStream(SSLWrap sslWrap, Encrypt encryptMsg, EncryptKey cryptKey)
        {
            byte[] returnString = new byte[0];
            byte[] head = new byte[ReturnMessage.HEADER_BYTES];
            try
            {
                head = readSslStream(sslWrap, ReturnMessage.HEADER_BYTES);
            }
            catch (Exception ex)
            {
                throw new System.Exception("Error reading the message HEADER from the host: ", ex);
            }
            byte[] lenPart = new byte[ReturnMessage.Length_BYTES];
            int rsize = 0;
            try
            {              
                System.Array.Copy(head, ReturnMessage.Title_BYTES, lenPart, 0, ReturnMessage.Length_BYTES);
                rsize = VIPMessage.ezInteger.AsInt(VIPMessage.ezInteger.FromBytes(lenPart)) - ReturnMessage.HEADER_BYTES;
            }
            catch (Exception ex)
            {
	        throw new System.Exception("Failed to parse Header",ex);		
            }

            byte[] body = new byte[rsize];
            try
            {
                body = readSslStream(sslWrap, rsize);
            }
            catch (Exception ex)
            {
                throw new System.Exception("Error reading the message body from the host: ", ex);
            }
            rsize += ReturnMessage.HEADER_BYTES;
            byte[] msg = new byte[rsize];
            for (int i = 0; i < ReturnMessage.HEADER_BYTES; i++)
            {
                msg[i] = head[i];
            }
            for (int i = ReturnMessage.HEADER_BYTES; i < rsize; i++)
            {
                msg[i] = body[i - ReturnMessage.HEADER_BYTES];
            }
            returnString = encryptMsg.SocketDecrypt(cryptKey, msg);
            processRequest(returnString);
        }

        /// <summary>
        /// Returns true whenever no exception escapes. With a caller's socket, message.Socket is
        /// set to 1 and the socket is left open afterwards; without one, a connection to host and
        /// port is made for this request and closed in the finally block. The message is encrypted
        /// before any connection is tried, with a key from the local IPv4 address and this port.
        /// Any failure is passed to ezException.Instance.Error and then rethrown.
        /// </summary>
        protected internal virtual bool sendRequest(VIPMessage.Heading message, string host, int port, System.Net.Sockets.TcpClient socket)
        {
            Boolean skipSockCreate = false;
            bool returnReply = true;
            try
            {
                if (socket != null)
                {
                    skipSockCreate = true;
                    // Set before SocketEncrypt reads the message bytes.
                    message.Socket = 1;
                }
                Encrypt sockSend = new Encrypt();
                EncryptKey cryptKey = new EncryptKey();
                cryptKey.ByClientSocket(port);
                byte[] connectMessage = sockSend.SocketEncrypt(cryptKey, message);
                TcpClient transSocket = null;
                try
                {
                    if (socket == null)
                    {
                        this.validateHostname(host);
                        this.validatePort(port);
                        // Hostname and port are validated only when a new connection is made.
                        transSocket = new TcpClient(host, port);
                    }
                    else
                    {
                        validateSocket(socket);
                        transSocket = socket;
                    }
                }
                catch (Exception ex)
                {
                    throw new System.Exception(vipmainError(host, port, ex));
                }
                NetworkStream stream;

                try
                {
                    stream = transSocket.GetStream();
                }
                catch (Exception ex)
                {
                    throw new System.Exception("Failure to create streams to the Security on Demand host server: ", ex);
                }
                try
                {

                    try
                    {
                        stream.Write(connectMessage, 0, connectMessage.Length);
                    }
                    catch (Exception ex)
                    {
                        throw new System.Exception("Error writing the message to the socket: ", ex);
                    }
                    // The reply is read on the same stream before anything is closed.
                    ReadStream(stream, false, sockSend, cryptKey);
                }
                finally
                {
                    if (!skipSockCreate)
                    {
                        try
                        {
                            stream.Close();
                        }
                        catch (Exception ex)
                        {
                            throw new System.Exception("Unkown host when trying to close streams: ", ex);
                        }
                    }
                    if (!skipSockCreate)
                    {
                        try
                        {
                            transSocket.Close();
                        }
                        catch (Exception ex)
                        {
                            throw new System.Exception("Unkown host when trying to close the socket to the host: ", ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                com.pelberix.ezIntegrator.ezError.ezException.Instance.Error(ex);
                throw ex;
            }
            return returnReply;
        }



        /// <summary>
        /// SSL variant of sendRequest with the same ownership rule: a passed-in wrapper is reused
        /// and left open, while a new one built for host and port is closed at the end. The wrapper
        /// is opened here, with its Timeout set to the current _WaitMillsec counter.
        /// </summary>
        protected internal virtual bool sendRequest(VIPMessage.Heading message, string host, int port, SSLWrap ssl)
        {
            Boolean skipSockCreate = false;
            bool returnReply = true;
            try
            {
                if (ssl != null)
                {
                    skipSockCreate = true;
                    message.Socket = 1;
                }
                Encrypt sockSend = new Encrypt();
                EncryptKey cryptKey = new EncryptKey();
                cryptKey.ByClientSocket(port);
                byte[] connectMessage = sockSend.SocketEncrypt(cryptKey, message);
                SSLWrap transSocket = null;
                try
                {
                    if (ssl == null)
                    {
                        this.validateHostname(host);
                        this.validatePort(port);
                        transSocket = new SSLWrap();
                        transSocket.ServerHostName = host;
                        transSocket.ServerPort = port;
                    }
                    else
                    {
                        validateSSL(ssl);
                        transSocket = ssl;
                        // For a reused wrapper, a null host or a zero port falls back to the
                        // wrapper's own settings, so error messages still name the server.
                        if (host == null) host = ssl.ServerHostName;
                        if (port == 0) port = ssl.ServerPort;
                    }
                }
                catch (Exception ex)
                {
                    throw new System.Exception(vipmainError(host, port, ex));
                }
                NetworkStream stream = null;

                try
                {
                    try
                    {
                        transSocket.Timeout = _WaitMillsec;
                        transSocket.Open();
                    }
                    catch (Exception ex)
                    {
                        // Closes the wrapper when opening fails, including a wrapper passed in by
                        // the caller.
                        transSocket.Close();
                        throw new System.Exception("Failure to Open SSL Wrapper on the Security on Demand host server: ", ex);
                    }

                    try
                    {
                        transSocket.Write(connectMessage);
                    }
                    catch (Exception ex)
                    {
                        throw new System.Exception("Error writing the message to the SSL socket: ", ex);
                    }
                    ReadSslStream(transSocket, sockSend, cryptKey);
                }
                finally
                {
                    if (!skipSockCreate)
                    {
                        if (stream != null)
                        {
                            try
                            {
                                stream.Close();
                            }
                            catch (Exception ex)
                            {
                                throw new System.Exception("Unkown host when trying to close streams: ", ex);
                            }
                        }
                    }
                    if (!skipSockCreate)
                    {
                        try
                        {
                            transSocket.Close();
                        }
                        catch (Exception ex)
                        {
                            throw new System.Exception("Unexpected error when trying to close the SSL connection to the host: ", ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                com.pelberix.ezIntegrator.ezError.ezException.Instance.Error(ex);
                throw ex;
            }
            return returnReply;
        }


        /// <summary>
        /// Parses the decrypted reply as a ReturnMessage and keeps only its code and message text.
        /// </summary>
        protected virtual void processRequest(byte[] byteRequest)
        {
            VIPMessage.ReturnMessage rmsg = new VIPMessage.ReturnMessage();
            rmsg.SetBytes(byteRequest);
            this.setReturnCode(rmsg.Code);
            this.setMessage(rmsg.Message);
        }

        public void ResetCounters()
        {
            this._Retries = 0;
            this._WaitMillsec = 0;
            this._BytesRead = 0;
        }

        /// <summary>
        /// Fills exactly length bytes. A poll with no data available counts as one retry and sleeps
        /// RetryDelay. Later successful reads do not reset the retry count, so the limit covers the
        /// whole call: with the defaults 15 and 1000, the 16th empty poll throws after 15 seconds
        /// of sleeping.
        /// </summary>
        protected byte[] readNetworkStream(NetworkStream stream, int length)
        {
            byte[] result_bytes = new byte[length];
            int retry = 0;
            int read = 0;

            while (read < length)
            {
                int partial = 0;
                // Read is called only when data is already available, so an idle stream leads to a
                // retry rather than a blocking read.
                if (stream.DataAvailable) partial = stream.Read(result_bytes, read, length - read);
                if (partial == 0)
                {
                    _Retries++;
                    retry++;
                    if (retry > m_maxRetries)
                    {
                        throw new System.Exception("Maximum retries exceeded (Max Retries: " + m_maxRetries + "; Retry Delay: " + m_retryDelay + ")  Read " + read + " of " + length + " bytes.");
                    }
                    else
                    {
                        // _WaitMillsec keeps the total time slept across reads for this instance.
                        _WaitMillsec += m_retryDelay;
                        System.Threading.Thread.Sleep(m_retryDelay);
                    }
                }
                read += partial;
                _BytesRead += partial;
            }
            return result_bytes;
        }

        /// <summary>
        /// Same retry policy as readNetworkStream; the counts returned by sslWrap.Read are summed
        /// until they reach length.
        /// </summary>
        protected byte[] readSslStream(SSLWrap sslWrap, int length)
        {
            byte[] result_bytes = new byte[length];
            int retry = 0;
            int read = 0;

            while (read < length)
            {
                // The count is added before the zero check, so the error text reports the bytes
                // gathered so far.
                int partial = sslWrap.Read(ref result_bytes);
                read += partial;
                if (partial == 0)
                {
                    _Retries++;
                    retry++;
                    if (retry > m_maxRetries)
                    {
                        throw new System.Exception(string.Format("Maximum retries exceeded (Max Retres: {0}; Retry Delay: {1}) Read {2} of {3} bytes.", m_maxRetries, m_retryDelay, read, length));
                    }
                    _WaitMillsec += m_retryDelay;
                    System.Threading.Thread.Sleep(m_retryDelay);
                }
                _BytesRead += partial;
            }
            return result_bytes;
        }


        /// <summary>
        /// Debug dump with one line per byte, giving its decimal value and character; errors go to
        /// standard error instead of being thrown.
        /// </summary>
        protected void WriteBytes(string FileName,
                                  byte[] output)
        {
            StreamWriter print_stream = null;
            try
            {
                print_stream = new StreamWriter(FileName);
                for (int i = 0; i < output.Length; i++)
                {
                    print_stream.WriteLine("byte[" + i + "] = " + output[i] + " : char = " + ((char)output[i]).ToString());
                }
                print_stream.Close();
            }
            catch (System.Exception e)
            {
                System.Console.Error.WriteLine("Error writing to file: " + e.ToString());
            }
        }

        /// <summary>
        /// Bytes below 0x20 print as a space so control characters do not disturb the dump.
        /// </summary>
        private char writeChar(byte one)
        {
            char c = (char)0x20;
            //We know that 0x20 is a space.
            if (one >= c) c = (char)one;
            return c;
        }




        private void writeBytes(TextWriter out_stream,
                                byte[] old_bytes,
                                byte[] new_bytes,
                                int i)
        {
            if (old_bytes.Length > i)
            {
                out_stream.Write("  old_bytes[" + i + "] = " + old_bytes[i] + " : char = " + writeChar(old_bytes[i]).ToString());
            }
            else
            {
                out_stream.Write("  old_bytes[" + i + "] =   : <none>   ");
            }
            if (new_bytes.Length > i)
            {
                out_stream.Write("  new_bytes[" + i + "] = " + new_bytes[i] + " : char = " + writeChar(new_bytes[i]).ToString());
            }
            else
            {
                out_stream.Write("  new_bytes[" + i + "] =   : <none>   ");
            }
        }


        /// <summary>
        /// Walks to the longer of the two lengths. A position counts as a mismatch when the bytes
        /// differ or when only one array has a byte there.
        /// </summary>
        protected internal void Compare(TextWriter outStream,
                      BaseMessage message,
                      byte[] old_bytes)
        {
            byte[] new_bytes = message.GetBytes();
            int new_length, old_length, max;
            new_length = message.Length;
            old_length = old_bytes.Length;
            if (new_length != old_length)
            {
                outStream.WriteLine("New length = " + new_length + " different from Old Length = " + old_length);
            }
            max = new_length;
            if (old_length > new_length) max = old_length;
            for (int i = 0; i < max; i++)
            {
                if ((i < old_bytes.Length) && (i < new_bytes.Length))
                {
                    if (old_bytes[i] == new_bytes[i])
                    {
                        outStream.Write("               ");
                        writeBytes(outStream, old_bytes, new_bytes, i);
                        outStream.WriteLine();
                    }
                    else
                    {
                        outStream.Write("mismatch at {0}:", i);
                        writeBytes(outStream, old_bytes, new_bytes, i);
                        outStream.WriteLine();
                    }
                }
                else
                {
                    outStream.Write("mismatch at {0}:", i);
                    writeBytes(outStream, old_bytes, new_bytes, i);
                    outStream.WriteLine();
                }
            }
        }

        protected internal void Compare(BaseMessage message,
                              byte[] old_bytes)
        {
            // Writes the comparison to the console.
            Compare(Console.Out, message, old_bytes);
        }

        /// <summary>
        /// Writes the comparison to a file; like WriteBytes, it reports errors on standard error.
        /// </summary>
        protected void Compare(string FileName,
                               BaseMessage message,
                               byte[] old_bytes)
        {
            StreamWriter print_stream = null;
            try
            {
                print_stream = new StreamWriter(FileName);
                Compare(print_stream, message, old_bytes);
                print_stream.Close();
            }
            catch (System.Exception e)
            {
                System.Console.Error.WriteLine("Error writing to file: " + e.ToString());
            }
        }


        /// <summary>
        /// Prints a hex dump to the console: a title with the length, two header lines, then rows
        /// of hex in 4-byte groups, the printable characters and the offset range. bytesPerLine is
        /// raised to at least 16 and rounded up to a multiple of 4, so 18 becomes 20.
        /// </summary>
        protected internal void PrintBytesFormatted(string title, byte[] msg, int bytesPerLine)
        {
            int i, j, k, buffit;

            int full = 0;
            System.Text.StringBuilder msgBuff = new System.Text.StringBuilder();

            if (bytesPerLine < 16)
                bytesPerLine = 16;

            // rbytes is the number of 4-byte groups per row; the header loops start at 2 and 4
            // because their base strings already cover two hex groups and 16 characters.
            int rbytes = bytesPerLine / 4;
            if (rbytes * 4 != bytesPerLine)
            {
                rbytes = rbytes + 1;
                bytesPerLine = rbytes * 4;
            }

            byte[] line = new byte[bytesPerLine];

            msgBuff.Clear();
            msgBuff.AppendFormat("{0}, length: {1}", title, msg.Length);
            Console.WriteLine(msgBuff.ToString());

            msgBuff.Clear();
            msgBuff.Append("Hex values       ");

            for (i = 2; i < rbytes; i++)
                msgBuff.Append("         ");

            msgBuff.Append(" Char values     ");

            for (i = 4; i < rbytes; i++)
                msgBuff.Append("    ");

            msgBuff.Append(" Offset");

            Console.WriteLine(msgBuff.ToString());

            msgBuff.Clear();
            msgBuff.Append("-------- --------");

            for (i = 2; i < rbytes; i++)
                msgBuff.Append(" --------");

            msgBuff.Append(" ----------------");

            for (i = 4; i < rbytes; i++)
                msgBuff.Append("----");

            msgBuff.Append(" ---------");

            Console.WriteLine(msgBuff.ToString());

            buffit = msg.Length;

            while (buffit > 0)
            {
                msgBuff.Clear();
                for (i = 0; i < line.Length; i++)
                    line[i] = 0;

                // k is how many real bytes this row holds; the rest of the row is left blank.
                if (buffit >= bytesPerLine)
                    k = bytesPerLine;
                else
                    k = buffit;

                for (i = 0; i < k; i++)
                    line[i] = msg[i + full];

                // buffit counts the bytes still to print across the whole message, so each slot
                // past the data prints two spaces, and every fourth byte is followed by a space.
                for (j = 0; j < bytesPerLine; j++)
                {
                    if (buffit > 0)
                    {
                        msgBuff.AppendFormat("{0:X2}", line[j]);
                        buffit = buffit - 1;
                    }
                    else
                        msgBuff.Append("  ");

                    if (((j + 1) % 4) == 0)
                        msgBuff.Append(" ");

                }

                // Bytes outside 0x20-0x7E become '.', and slots past the data become spaces so the
                // offset column lines up.
                for (i = 0; i < line.Length; i++)
                {
                    if (i < k)
                    {
                        if ((line[i] < 0x20) | (line[i] > 0x7E))
                            line[i] = 0x2e;
                    }
                    else
                        line[i] = 0x20;
                }

                // The range uses the full row width, so a 20-byte message at 16 per line prints
                // 0000-0015 and then 0016-0031.
                msgBuff.AppendFormat("{0} {1:D4}-{2:D4}", System.Text.Encoding.ASCII.GetString(line), full, full + line.Length - 1);

                Console.WriteLine(msgBuff.ToString());
                full = full + bytesPerLine;
            }
        }

 
    }
}

/*
 * A blocking TCP client that resolves the host, connects within a time limit, raises OnConnected
 * and then starts a background thread that polls the socket about every 100 ms. That thread
 * decodes incoming bytes as ASCII text for OnDataReceived. It treats a readable socket with no
 * bytes waiting as a closed peer, raising OnConnectionLost and then disconnecting. Disconnect
 * closes the socket, raises OnDisconnected and sets Client to null, which makes Active false and
 * ends the polling loop.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MeldeRel
{
    public class TcpClient
    {
        public delegate void ConnectionHandler(object Sender);
        public delegate void DataHandler(object Sender, string Data);

        private Thread? worker;

        protected Socket? Client;

        public event ConnectionHandler? OnConnected;

        public event ConnectionHandler? OnConnectionLost;

        public event DataHandler? OnDataReceived;

        public event ConnectionHandler? OnDisconnected;

        public string? Host { get; set; }

        /// <summary>
        /// The polling loop in DoWork keeps running only while this is true.
        /// </summary>
        public bool Active
        {
            get
            {
                return Client != null && Client.Connected;
            }
        }

        //property ConnectionTimeOut
        public int ConnectionTimeOut
        {
            get
            {
                return _ConnectionTimeOut;
            }
            set
            {
                _ConnectionTimeOut = value;
            }
        }

        public int Port
        {
            get;
            set;
        }

        /// <summary>
        /// Milliseconds to wait for the connect handshake.
        /// </summary>
        private int _ConnectionTimeOut = 2000;

        public TcpClient()
        {

        }

        /// <summary>
        /// Returns at once when already Active; throws for an empty host or a port outside 1 to
        /// 65535.
        /// </summary>
        public void Connect()
        {
            if (Active)
                return;

            if (string.IsNullOrEmpty(Host))
                throw new Exception("Please specify the remote host name or IP address");

            if (Port < 1 || Port > 65535)
                throw new Exception("Please specify a valid port number");

            IPAddress? remoteAddress = null;

            // A DNS name resolves to its first IPv4 address, and a name with none leaves
            // remoteAddress null; any other text must parse as an IP literal.
            if (Uri.CheckHostName(Host) == UriHostNameType.Dns)
            {
#pragma warning disable CS8604 // Possible null reference argument.
                remoteAddress =
                    Dns.GetHostEntry(Host).AddressList.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
#pragma warning restore CS8604 // Possible null reference argument.
            }
            else
            {
                remoteAddress = IPAddress.Parse(Host);
            }
#pragma warning disable CS8604 // Possible null reference argument.
            IPEndPoint remoteEP = new IPEndPoint(remoteAddress, Port);

            Client = new Socket(remoteAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                IAsyncResult connecting = Client.BeginConnect(remoteEP, null, null);
                // Waits up to ConnectionTimeOut ms; on success EndConnect finishes the connect and
                // rethrows any connect error, and on timeout an exception is thrown.
                if (connecting.AsyncWaitHandle.WaitOne(ConnectionTimeOut, true))
                {
                    Client.EndConnect(connecting);

                    if (OnConnected != null)
                        OnConnected(this);
                }

                else

                    throw new Exception(string.Format("Time Out Connecting to {0}:{1}", Host, Port));
            }
            finally
            {
                // The worker starts whether or not the connect succeeded; when the socket is not
                // connected, Active is false and its loop exits at once.
                worker = new Thread(DoWork);
                worker.IsBackground = true;
                worker.Start();
            }

#pragma warning restore CS8604 // Possible null reference argument.
        }

        protected virtual void DoDataReceived(string Data)
        {
            if (OnDataReceived != null)
                OnDataReceived(this, Data);
        }

        protected virtual void DoConnectionLost()
        {
            if (OnConnectionLost != null)
                OnConnectionLost(this);
        }

        /// <summary>
        /// Poll waits up to 1000 microseconds; a readable socket with zero bytes available means
        /// the peer closed. Exceptions are traced and the loop goes on while Active holds.
        /// </summary>
        private void DoWork()
        {
            while (Active)
            {
                try
                {
                    if (Client == null)
                        continue;

                    if (Client.Poll(1000, SelectMode.SelectRead) && Client.Available == 0)
                    {
                        DoConnectionLost();
                        Disconnect();

                    }
                    else if (Client.Available > 0)
                    {
                        // The buffer is sized to the bytes queued now, and ASCII decoding turns
                        // any byte above 127 into '?'.
                        byte[] buff = new byte[Client.Available];
                        int numBytes = Client.Receive(buff, 0, buff.Length, SocketFlags.None);

                        if (numBytes > 0)
                        {
                            DoDataReceived(Encoding.ASCII.GetString(buff, 0, numBytes));
                        }
                    }
                    Thread.Sleep(100);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.ToString());
                }
            }
        }

        public void Connect(string Host, int Port)
        {

            this.Host = Host;
            this.Port = Port;

            Connect();
        }

        /// <summary>
        /// Shuts the socket down only if it is still connected, but raises OnDisconnected for any
        /// non-null Client, and the finally clears Client even if a handler throws.
        /// </summary>
        public void Disconnect()
        {
            if (Client != null)
            {
                if (Client.Connected)
                {
                    Client.Shutdown(SocketShutdown.Both);
                    Client.Close();
                }

                try
                {
                    if (OnDisconnected != null)
                        OnDisconnected(this);
                }
                finally
                {
                    Client = null;
                }
            }
        }

        /// <summary>
        /// Does nothing when there is no socket; otherwise the send blocks until the bytes are
        /// handed to the socket.
        /// </summary>
        public void Send(string Data)
        {
            if (Client != null)
#pragma warning disable CS8604 // Possible null reference argument.
                Client.Send(Encoding.ASCII.GetBytes(Data));
#pragma warning restore CS8604 // Possible null reference argument.
        }
    }
}

/*
 * Wraps a TCP socket as a client that connects with a timeout, then polls the socket on a
 * background task and raises events as ASCII text arrives or the peer goes away. ConnectAsync
 * checks the settings, resolves the host, opens the socket and starts the receive loop.
 * DisconnectAsync shuts the socket, cancels that loop and waits for it before disposing the
 * socket. The socket, the cancellation source and the receive task are fields shared by these
 * steps, so sending works only after a successful connect.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace MeldeRel
{
    public class AsyncTcpClient : IAsyncDisposable
    {
        
        // --- Events ---
        public delegate void ConnectionHandler(object sender);
        /// <summary>
        /// Text is decoded per received chunk, so one logical message may arrive split across, or
        /// merged into, several calls.
        /// </summary>
        public delegate void DataHandler(object sender, string data);

        public event ConnectionHandler OnConnected;
        public event ConnectionHandler OnConnectionLost;
        public event DataHandler OnDataReceived;
        public event ConnectionHandler OnDisconnected;

        // --- Properties ---
        public string Host { get; set; } = string.Empty;
        public int Port { get; set; }
        /// <summary>
        /// Milliseconds allowed for the connect attempt before it is treated as timed out.
        /// </summary>
        public int ConnectionTimeout { get; set; } = 2000;
        /// <summary>
        /// ConnectAsync returns at once while this is true, so a second connect on a live socket
        /// does nothing.
        /// </summary>
        public bool Active => client != null && client.Connected;

        private Socket? client;
        private CancellationTokenSource? cancellationTokenSource;
        private Task? receiveTask;

        // --- Async Connect and Disconnect Methods ---
        public async Task ConnectAsync()
        {
            if (Active) return;

            if (string.IsNullOrEmpty(Host))
                throw new Exception("Please specify the remote host name or IP address");

            if (Port < 1 || Port > 65535)
                throw new Exception("Please specify a valid port number");

            IPAddress remoteAddress;
            // A DNS name is resolved and its first IPv4 address is taken; any other host string is
            // parsed directly as an IP address.
            if (Uri.CheckHostName(Host) == UriHostNameType.Dns)
            {
                var entry = await Dns.GetHostEntryAsync(Host);
                remoteAddress = Array.Find(entry.AddressList, a => a.AddressFamily == AddressFamily.InterNetwork);
            }
            else
            {
                remoteAddress = IPAddress.Parse(Host);
            }

            var remoteEP = new IPEndPoint(remoteAddress, Port);
            client = new Socket(remoteAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

            // The connect races a delay that never ends on its own but is cancelled after
            // ConnectionTimeout ms; if the delay finishes first, a TimeoutException is thrown.
            using var cts = new CancellationTokenSource(ConnectionTimeout);
            var connectTask = client.ConnectAsync(remoteEP);

            if (await Task.WhenAny(connectTask, Task.Delay(Timeout.Infinite, cts.Token)) == connectTask)
            {
                // Awaiting the finished connect rethrows any connect failure before OnConnected
                // fires or receiving starts.
                await connectTask;
                OnConnected?.Invoke(this);
                StartReceiving();
            }
            else
            {
                throw new TimeoutException($"Time Out Connecting to {Host}:{Port}");
            }
        }

        private void StartReceiving()
        {
            cancellationTokenSource = new CancellationTokenSource();
            // The loop runs on the thread pool with a fresh token that DisconnectAsync cancels.
            receiveTask = Task.Run(() => ReceiveLoop(cancellationTokenSource.Token));
        }

        private async Task ReceiveLoop(CancellationToken token)
        {
            byte[] buffer = new byte[4096];

            while (!token.IsCancellationRequested)
            {
                try
                {
                    if (client == null || !client.Connected) break;

                    // Poll waits up to 1000 microseconds; readable with zero bytes available means
                    // the peer closed, so connection lost is raised and the loop ends.
                    if (client.Poll(1000, SelectMode.SelectRead) && client.Available == 0)
                    {
                        DoConnectionLost();
                        break;
                    }

                    if (client.Available > 0)
                    {
                        int bytesRead = await client.ReceiveAsync(buffer, SocketFlags.None);
                        if (bytesRead > 0)
                        {
                            // Each chunk of up to 4096 bytes is decoded as ASCII on its own.
                            string receivedData = Encoding.ASCII.GetString(buffer, 0, bytesRead);
                            DoDataReceived(receivedData);
                        }
                    }

                    // The 100 ms pause throttles polling, and throws once the token is cancelled,
                    // which ends the loop.
                    await Task.Delay(100, token);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    // Other errors are only traced, and the loop carries on with its next pass.
                    System.Diagnostics.Trace.WriteLine(ex.ToString());
                }
            }

            // Raised however the loop exits, so after a lost connection handlers see both
            // OnConnectionLost and OnDisconnected.
            DoDisconnected();
        }

        private void DoDataReceived(string data)
        {
            OnDataReceived?.Invoke(this, data);
        }

        private void DoConnectionLost()
        {
            OnConnectionLost?.Invoke(this);
        }

        private void DoDisconnected()
        {
            OnDisconnected?.Invoke(this);
        }

        public async Task SendAsync(string data)
        {
            // Sending while not connected is silently skipped.
            if (client != null && client.Connected)
            {
                byte[] bytes = Encoding.ASCII.GetBytes(data);
                await client.SendAsync(bytes, SocketFlags.None);
            }
        }

        public async Task DisconnectAsync()
        {
            if (client != null)
            {
                try
                {
                    if (client.Connected)
                    {
                        // The socket is closed before the loop is cancelled and awaited; errors
                        // from either step are swallowed so disposal still runs.
                        client.Shutdown(SocketShutdown.Both);
                        client.Close();
                    }
                }
                catch { /* Ignore socket shutdown errors */ }

                cancellationTokenSource?.Cancel();
                if (receiveTask != null)
                {
                    try { await receiveTask; } catch { /* Ignore task cancellation errors */ }
                }

                client.Dispose();
                // Clearing the field lets a later ConnectAsync create a new socket.
                client = null;
            }
        }

        #region IAsyncDisposable Support
        public async ValueTask DisposeAsync()
        {
            await DisconnectAsync();
            // The cancellation source is disposed only here, after DisconnectAsync has awaited the
            // loop.
            cancellationTokenSource?.Dispose();
        }
        #endregion
    }
}

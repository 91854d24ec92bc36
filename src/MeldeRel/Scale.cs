/*
 * Talks to a device over TCP port 5001 by exchanging XML messages, each ended by a NUL character.
 * Each public operation builds a command's XML text and sends it through SendCommandAndWaitAsync.
 * That method lets one command through at a time and parks a TaskCompletionSource, which the
 * receive handler completes with the next whole message. A timeout cancels the wait and counts one
 * late reply owed, so the next message to arrive is dropped rather than handed to a later command.
 * Replies are read with IsResultOk or ExtractItemValue, and a lost connection starts up to five
 * reconnect attempts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace MeldeRel
{
    public class Scale : IAsyncDisposable
    {
        /// <summary>
        /// Keeps overlapping connection-lost events from starting a second retry loop.
        /// </summary>
        private bool _isReconnecting = false;
        public bool Active { get { return _tcpClient.Active; } }
        private AsyncTcpClient _tcpClient;
        private bool disposedValue;
        /// <summary>
        /// Holds received text across data events, since one message can arrive split over several
        /// chunks or several messages can arrive in one chunk.
        /// </summary>
        private StringBuilder _receiveBuffer = new StringBuilder();
        private const int DefaultPort = 5001;
        private readonly SemaphoreSlim _commandLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Non-null only while a command waits for its reply; HandleXmlMessage completes it with
        /// the next message.
        /// </summary>
        private TaskCompletionSource<string>? _pendingResponse;
        /// <summary>
        /// Raised by the timeout callback, lowered as each such reply is dropped, and set back to
        /// zero by ConnectAsync.
        /// </summary>
        private int _lateResponses = 0; // replies still owed to commands that timed out
        
        public string Host { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;

        public Scale()
        {
            _tcpClient = new AsyncTcpClient();
            _tcpClient.OnConnected += _tcpClient_OnConnected;
            _tcpClient.OnConnectionLost += _tcpClient_OnConnectionLost;
            _tcpClient.OnDisconnected += _tcpClient_OnDisconnected;
            _tcpClient.OnDataReceived += _tcpClient_OnDataReceived;
        }

        /// <summary>
        /// Cuts the buffer into messages at each NUL; for example, a buffer of "&lt;A/&gt;\0&lt;B"
        /// hands "&lt;A/&gt;" on, removes five characters and keeps "&lt;B" until a later chunk
        /// brings its NUL. Segments that are blank after trimming, as between "\0\0", are skipped.
        /// </summary>
        private void _tcpClient_OnDataReceived(object sender, string data)
        {
            _receiveBuffer.Append(data);

            string content = _receiveBuffer.ToString();
            int endTagIndex;

            while ((endTagIndex = content.IndexOf('\0')) != -1)
            {
                string messageXml = content.Substring(0, endTagIndex).Trim();

                if (!string.IsNullOrWhiteSpace(messageXml))
                {
                    HandleXmlMessage(messageXml);
                }

                // The +1 also removes the NUL terminator, so the next search starts on the
                // following message.
                _receiveBuffer.Remove(0, endTagIndex+1);
                content = _receiveBuffer.ToString();
            }
        }

        /// <summary>
        /// While late replies are owed, each message is taken as one of them and dropped; otherwise
        /// it answers the pending command; with neither, it is printed as untracked.
        /// </summary>
        private void HandleXmlMessage(string xml)
        {
            if(_lateResponses > 0)
            {
                Interlocked.Decrement(ref _lateResponses);
            }
            else if(_pendingResponse is TaskCompletionSource<string> pending)
            {
                // TrySetResult fails when the timeout cancelled the task after the counter check
                // above; the cancel callback then counted a late reply that this very message is,
                // so the count is lowered again.
                if(!pending.TrySetResult(xml) && pending.Task.IsCanceled)
                    Interlocked.Decrement(ref _lateResponses);
                return;
            }
            Console.WriteLine("Received untracked message:\n" + xml);
        }
        /// <summary>
        /// Returns the Value attribute of the first Item element anywhere in an ok reply, e.g.
        /// "12.5" from an Item with Value="12.5"; null when the reply is not ok, cannot be parsed,
        /// or lacks Item or Value.
        /// </summary>
        public static string? ExtractItemValue(string xml)
        {
            if (!IsResultOk(xml))
                return null;

            try
            {
                var doc = XDocument.Parse(xml);
                var itemElement = doc.Descendants("Item").FirstOrDefault();
                return itemElement?.Attribute("Value")?.Value;
            }
            catch
            {
                return null;
            }
        }
        private void _tcpClient_OnDisconnected(object sender)
        {
            Trace.WriteLine("Disconnected");
        }

        /// <summary>
        /// Each round disconnects, then calls ConnectAsync, and stops once Active is true; failed
        /// rounds swallow their exception and wait 3 s. After the fifth failed round it gives up,
        /// and no further retries happen until another connection-lost event.
        /// </summary>
        private async void _tcpClient_OnConnectionLost(object sender)
        {
            if (_isReconnecting)
            {
                return;
            }
            _isReconnecting = true;
            Trace.WriteLine("Lost");

            for (int attempt = 1; attempt <= 5; attempt++)
            {
                try
                {
                    // Disconnecting first clears the old connection, because ConnectAsync returns
                    // at once while Active is true.
                    await _tcpClient.DisconnectAsync();
                    await ConnectAsync();

                    if (_tcpClient.Active)
                    {
                        break;
                    }
                }
                catch (Exception)
                {
                }

                await Task.Delay(3000);
            }
            _isReconnecting = false;
        }

        private void _tcpClient_OnConnected(object sender)
        {
        }
        /// <summary>
        /// Only the first call disposes the client; later calls do nothing.
        /// </summary>
        protected virtual async ValueTask DisposeAsyncCore()
        {
            if (!disposedValue)
            {
                if (_tcpClient != null)
                {
                    Trace.WriteLine("Disposing "+Host);
                    await _tcpClient.DisposeAsync();
                }
                disposedValue = true;
            }
        }
        public async ValueTask DisposeAsync()
        {
            await DisposeAsyncCore();
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// A new connection owes no replies from the old one, so a leftover late-reply count would
        /// make it drop fresh replies.
        /// </summary>
        public async Task ConnectAsync()
        {
            if (_tcpClient.Active)
                return;

            _lateResponses = 0;
            _tcpClient.Host = Host;
            _tcpClient.Port = DefaultPort;

            Trace.WriteLine($"Connect to {Host} port {DefaultPort}");
            await _tcpClient.ConnectAsync();
        }

        public async Task DisconnectAsync()
        {
            Trace.WriteLine("Disconnecting");
            await _tcpClient.DisconnectAsync();
        }

        /// <summary>
        /// True only when the root element's local name is ResultOperation and it has a direct
        /// child named Ok; text that fails to parse gives false instead of throwing.
        /// </summary>
        public static bool IsResultOk(string xml)
        {
            try
            {
                XDocument doc = XDocument.Parse(xml);
                XElement? resultOp = doc.Root;

                if (resultOp?.Name.LocalName != "ResultOperation")
                    return false;

                return resultOp.Element("Ok") != null;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Returns the reply text, or null when not connected or when no message arrives within
        /// timeout milliseconds. The semaphore serialises callers so that each reply pairs with the
        /// command that was sent. The timeout starts only after the send completes.
        /// </summary>
        public async Task<string?> SendCommandAndWaitAsync(string command, int timeout = 2000)
        {
            if(!_tcpClient.Active)
            {
                return null;
            }

            await _commandLock.WaitAsync();

            try
            {
                if(_pendingResponse != null)
                {
                    throw new InvalidOperationException("A command is already pending.");
                }

                // RunContinuationsAsynchronously keeps the awaiting code from running inline
                // inside TrySetResult on the thread that delivers received data.
                _pendingResponse = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
                await _tcpClient.SendAsync(command+"\0");

                using var cts = new CancellationTokenSource(timeout);
                // The callback cancels the wait and counts a late reply only if it beat a real
                // reply to the task, so that reply is dropped when it arrives instead of answering
                // the next command.
                using (cts.Token.Register(() => { if(_pendingResponse?.TrySetCanceled() == true) Interlocked.Increment(ref _lateResponses); }))
                {
                    try
                    {
                        return await _pendingResponse.Task;
                    }
                    catch(TaskCanceledException)
                    {
                        // A timed-out wait gives null, the same as having no connection.
                        return null;
                    }
                    finally
                    {
                        _pendingResponse = null;
                    }
                }
            }
            finally
            {
                _pendingResponse = null;
                _commandLock.Release();
            }
        }
        public async Task<bool> StartVNCServer(string password)
        {
            // Replaces <, >, &, " and ' with XML entities, so the password cannot end the Value
            // attribute early.
            string escapedPassword = SecurityElement.Escape(password);
            string command = $"<Command>\r\n  <Name>Core.VNCStart</Name>\r\n  <Data>\r\n    <PSW Value=\"{escapedPassword}\" />\r\n  </Data>\r\n</Command>";

            string? result = await SendCommandAndWaitAsync(command, 2000);
            // A missing reply and a reply without Ok both give false.
            return result != null && IsResultOk(result);
        }

        public async Task<bool> StopVNCServer()
        {
            string command =
          "<Command>\r\n" +
          "\r\n" +
          "  <Name>Core.VNCStop</Name>\r\n" +
          "\r\n" +
          "    <Data />\r\n" +
          "\r\n" +
          "</Command>";
            string? result = await SendCommandAndWaitAsync(command,2000);
            return result != null && IsResultOk(result);
        }

        public async Task<bool> AutoTare(string scaleName)
        {
            // The same SERVICECALL envelope is used by the other scale operations here; only the
            // EXEC or READ name inside COMMAND differs.
            string command_alias = string.Format("<Command>\r\n  <Name>Core.SERVICECALL</Name>\r\n  <Data>\r\n    <Alias>{0}</Alias>\r\n    <COMMAND>\r\n      <EXEC Name=\"AUTOTARE SET\" />\r\n    </COMMAND>\r\n  </Data>\r\n</Command>", scaleName);
            string? result = await SendCommandAndWaitAsync(command_alias, 2000);
            return result != null && IsResultOk(result);
        }
        public async Task<bool> ClearTare(string scaleName)
        {
            string command_alias = string.Format("<Command>\r\n  <Name>Core.SERVICECALL</Name>\r\n  <Data>\r\n    <Alias>{0}</Alias>\r\n    <COMMAND>\r\n      <EXEC Name=\"TARE CLEAR\" />\r\n    </COMMAND>\r\n  </Data>\r\n</Command>", scaleName);
            string? result = await SendCommandAndWaitAsync(command_alias, 2000);
            return result != null && IsResultOk(result);
        }
        public async Task<string?>GetGross(string scaleName)
        {
            string command_alias = string.Format("<Command>\r\n  <Name>Core.SERVICECALL</Name>\r\n  <Data>\r\n    <Alias>{0}</Alias>\r\n    <COMMAND>\r\n      <READ Name=\"GROSS\" />\r\n    </COMMAND>\r\n  </Data>\r\n</Command>", scaleName);
            string? result = await SendCommandAndWaitAsync(command_alias, 2000);
            // A missing reply and a not-ok reply both end as null.
            if(result != null)
            {
                return ExtractItemValue(result);
            }
            return null;
        }
        public async Task<string?> GetNet(string scaleName)
        {
            string command_alias = string.Format("<Command>\r\n  <Name>Core.SERVICECALL</Name>\r\n  <Data>\r\n    <Alias>{0}</Alias>\r\n    <COMMAND>\r\n      <READ Name=\"NET\" />\r\n    </COMMAND>\r\n  </Data>\r\n</Command>", scaleName);
            string? result = await SendCommandAndWaitAsync(command_alias, 2000);
            if (result != null)
            {
                return ExtractItemValue(result);
            }
            return null;
        }
        public async Task<string?> GetTare(string scaleName)
        {
            string command_alias = string.Format("<Command>\r\n  <Name>Core.SERVICECALL</Name>\r\n  <Data>\r\n    <Alias>{0}</Alias>\r\n    <COMMAND>\r\n      <READ Name=\"TARE\" />\r\n    </COMMAND>\r\n  </Data>\r\n</Command>", scaleName);
            string? result = await SendCommandAndWaitAsync(command_alias, 2000);
            if (result != null)
            {
                return ExtractItemValue(result);
            }
            return null;
        }
        public async Task<bool> Reboot()
        {
            string command =
                "<Command><Name>Core.Restart</Name><Data /></Command>";
            // Success means only that the reply carries an Ok element.
            string? result = await SendCommandAndWaitAsync(command,2000);
            return result != null && IsResultOk(result);
        }
        public async Task<bool> ZeroScale(string scaleName)
        {
            string command_alias = string.Format("<Command>\r\n  <Name>Core.SERVICECALL</Name>\r\n  <Data>\r\n    <Alias>{0}</Alias>\r\n    <COMMAND>\r\n      <EXEC Name=\" ZERO SET\" />\r\n    </COMMAND>\r\n  </Data>\r\n</Command>", scaleName);
            string? result = await SendCommandAndWaitAsync(command_alias, 2000);
            return result != null && IsResultOk(result);
        }
    }
}

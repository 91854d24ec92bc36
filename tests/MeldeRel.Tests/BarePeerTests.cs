/*
 * Tests Scale and MeldeRel's TcpClient against a plain TcpListener that each test drives byte by
 * byte. This lets a test stay silent, answer late, split a reply or drop the connection. xUnit
 * builds a new instance for each test, so the constructor starts a fresh listener and Dispose
 * stops it. Each test connects, accepts the peer side, and then reads and writes raw bytes on the
 * peer's stream.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace MeldeRel.Tests
{
    // A bare listener in the terminal's place, for what the simulator never does.
    public class BarePeerTests : IDisposable
    {
        /// <summary>
        /// This class uses its own loopback address, apart from the ones the other test classes
        /// use. All of them share port 5001, so separate addresses keep this listener from catching
        /// their connections.
        /// </summary>
        private const string Address = "127.0.0.13";
        private readonly TcpListener _listener = new TcpListener(IPAddress.Parse(Address), 5001);

        public BarePeerTests()
        {
            _listener.Start();
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        private static byte[] Reply(string alias)
        {
            return Encoding.ASCII.GetBytes("<ResultOperation><Ok /><Item Name=\"Alias\" Value=\"" + alias + "\" /></ResultOperation>\0");
        }

        [Fact]
        public async Task GivesNullWhenThePeerNeverAnswersAndDropsTheLateReply()
        {
            await using var scale = new Scale { Host = Address };
            await scale.ConnectAsync();
            using var peer = await _listener.AcceptTcpClientAsync();
            NetworkStream stream = peer.GetStream();

            Assert.Null(await scale.SendCommandAndWaitAsync(DeviceCommands.GetAlias, 300));

            Task<string?> next = scale.SendCommandAndWaitAsync(DeviceCommands.GetAlias);
            // The peer reads both commands, the timed-out one and the new one, before answering.
            // This assumes each command goes out as one byte per character plus the '\0'.
            await stream.ReadExactlyAsync(new byte[2 * (DeviceCommands.GetAlias.Length + 1)]);
            // LATE answers the first command, which has already given up. The test expects that
            // reply to be dropped, so that NEXT reaches the waiting call.
            await stream.WriteAsync(Reply("LATE"));
            await stream.WriteAsync(Reply("NEXT"));
            Assert.Equal("NEXT", Scale.ExtractItemValue((await next)!));
        }

        [Fact]
        public async Task CommandsGoOnAfterAFailedSendAndANewConnection()
        {
            await using var scale = new Scale { Host = Address };
            await scale.ConnectAsync();
            using (var peer = await _listener.AcceptTcpClientAsync())
            {
                // This reply never comes: the new connection below must not wait for it.
                Assert.Null(await scale.SendCommandAndWaitAsync(DeviceCommands.GetAlias, 300));

                // The peer reads nothing, so this send fills the buffers and fails when the connection closes.
                Task<string?> send = scale.SendCommandAndWaitAsync(new string(' ', 64 << 20));
                // 64 << 20 is 67,108,864 characters. The delay lets that send block on the full
                // buffers before the connection is closed under it.
                await Task.Delay(500);
                await scale.DisconnectAsync();
                await Assert.ThrowsAnyAsync<Exception>(() => send);
            }

            await scale.ConnectAsync();
            using var again = await _listener.AcceptTcpClientAsync();
            Task<string?> reply = scale.SendCommandAndWaitAsync(DeviceCommands.GetAlias);
            // Reading one command within 5 seconds shows that sending works again after the
            // reconnect.
            await again.GetStream().ReadExactlyAsync(new byte[DeviceCommands.GetAlias.Length + 1]).AsTask().WaitAsync(TimeSpan.FromSeconds(5));
            await again.GetStream().WriteAsync(Reply("W"));
            Assert.Equal("W", Scale.ExtractItemValue((await reply)!));
        }

        [Fact]
        public async Task CompletesAReplySplitAcrossTwoWrites()
        {
            await using var scale = new Scale { Host = Address };
            await scale.ConnectAsync();
            using var peer = await _listener.AcceptTcpClientAsync();
            NetworkStream stream = peer.GetStream();

            Task<string?> reply = scale.SendCommandAndWaitAsync(DeviceCommands.GetAlias);
            await stream.ReadExactlyAsync(new byte[DeviceCommands.GetAlias.Length + 1]);
            // The first half has no '\0', so the scale is expected to hold it and keep waiting.
            // The pause separates the two writes in time.
            await stream.WriteAsync(Encoding.ASCII.GetBytes("<ResultOperation><Ok />"));
            await Task.Delay(300);
            await stream.WriteAsync(Encoding.ASCII.GetBytes("<Item Name=\"Alias\" Value=\"W\" /></ResultOperation>\0"));

            Assert.Equal("W", Scale.ExtractItemValue((await reply)!));
        }

        [Fact]
        public async Task SynchronousClientSendsReceivesAndSeesTheLoss()
        {
            // TcpClient here resolves to MeldeRel.TcpClient, because the enclosing MeldeRel
            // namespace is searched before the file's using directives, including
            // System.Net.Sockets.
            var client = new TcpClient();
            bool connected = false;
            var received = new TaskCompletionSource<string>();
            var lost = new TaskCompletionSource<bool>();
            client.OnConnected += sender => connected = true;
            client.OnDataReceived += (sender, data) => received.TrySetResult(data);
            client.OnConnectionLost += sender => lost.TrySetResult(true);

            Assert.ThrowsAny<SocketException>(() => client.Connect("127.0.0.12", 5001));
            Assert.False(connected);

            client.Connect(Address, 5001);
            Assert.True(connected);
            Assert.True(client.Active);

            using (var peer = await _listener.AcceptTcpClientAsync())
            {
                client.Send("ping");
                byte[] buffer = new byte[4];
                await peer.GetStream().ReadAtLeastAsync(buffer, 4);
                Assert.Equal("ping", Encoding.ASCII.GetString(buffer));

                await peer.GetStream().WriteAsync(Encoding.ASCII.GetBytes("pong"));
                Assert.Equal("pong", await received.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            }

            // Closing the peer is expected to raise OnConnectionLost. Active is then polled for up
            // to 1 second (20 × 50 ms), in case it is cleared after the event.
            await lost.Task.WaitAsync(TimeSpan.FromSeconds(5));
            for (int i = 0; i < 20 && client.Active; i++)
                await Task.Delay(50);
            Assert.False(client.Active);
        }
    }
}

/*
 * Drives Scale against the simulator on 127.0.0.11. Before each test, InitializeAsync starts the
 * simulator and connects; after each test, DisposeAsync disposes the Scale before stopping the
 * simulator. The tests set the load through the simulator and check Scale's text readings and bool
 * results, including wrong aliases, a missing connection and a reboot. ReplyParsingTests checks
 * the static reply parsers on their own.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ScaleSimulator;
using Xunit;

// Scale always dials port 5001: the peers of one test must not meet those of another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MeldeRel.Tests
{
    public class ScaleTests : IAsyncLifetime
    {
        private const string Alias = "WEIGH1";
        private const string Address = "127.0.0.11";
        private readonly Simulator _simulator = new Simulator(Alias, IPAddress.Parse(Address));
        private readonly Scale _scale = new Scale { Name = Alias, Host = Address };

        public async Task InitializeAsync()
        {
            _simulator.Start();
            await _scale.ConnectAsync();
        }

        public async Task DisposeAsync()
        {
            await _scale.DisposeAsync();
            _simulator.Stop();
        }

        [Fact]
        public async Task ReadsTheWeights()
        {
            _simulator.Load = 12.5m;

            Assert.Equal("12.5", await _scale.GetGross(Alias));
            Assert.Equal("12.5", await _scale.GetNet(Alias));
            // No tare has been set yet, so net equals gross.
            Assert.Equal("0", await _scale.GetTare(Alias));
        }

        [Fact]
        public async Task TaresAndZeroes()
        {
            // Trace: gross is 20 − 0 = 20. Autotare sets the tare to 20, so net is 0. Clearing the
            // tare sets it back to 0. Zeroing moves the zero to the load of 20, so gross then
            // reads 20 − 20 = 0.
            _simulator.Load = 20m;

            Assert.True(await _scale.AutoTare(Alias));
            Assert.Equal("0", await _scale.GetNet(Alias));
            Assert.Equal("20", await _scale.GetTare(Alias));
            Assert.True(await _scale.ClearTare(Alias));
            Assert.Equal(0m, _simulator.Tare);
            Assert.True(await _scale.ZeroScale(Alias));
            Assert.Equal("0", await _scale.GetGross(Alias));
        }

        [Fact]
        public async Task StartsAndStopsVnc()
        {
            // The password holds XML special characters and a quote. It is expected to reach the
            // simulator unchanged, so Scale must escape it in its command.
            Assert.True(await _scale.StartVNCServer("a<b&c\"d"));
            Assert.Equal("a<b&c\"d", _simulator.Password);
            Assert.False(await _scale.StartVNCServer(string.Empty));
            Assert.True(await _scale.StopVNCServer());
        }

        [Fact]
        public async Task ReconnectsByItselfAfterReboot()
        {
            // The simulator sends its reply before restarting. It then drops every connection and
            // accepts none for 2 seconds, so after 1 second the Scale is expected to be inactive.
            Assert.True(await _scale.Reboot());
            await Task.Delay(1000);
            Assert.False(_scale.Active);

            // Waits up to 15 seconds (150 × 100 ms) for Scale to reconnect by itself. The reading
            // afterwards shows the new connection works.
            for (int i = 0; i < 150 && !_scale.Active; i++)
                await Task.Delay(100);
            _simulator.Load = 1m;
            Assert.Equal("1", await _scale.GetGross(Alias));
        }

        [Fact]
        public async Task SendsADeviceCommand()
        {
            _simulator.Load = 7m;

            // DeviceCommands.GetGross takes the alias as its {0} argument.
            string? reply = await _scale.SendCommandAndWaitAsync(string.Format(DeviceCommands.GetGross, Alias));

            Assert.True(Scale.IsResultOk(reply!));
            Assert.Equal("7", Scale.ExtractItemValue(reply!));
        }

        [Fact]
        public async Task AnotherAliasGivesNoResult()
        {
            // The simulator answers any other alias with an Error, so readings give null and
            // actions give false.
            Assert.Null(await _scale.GetGross("OTHER"));
            Assert.False(await _scale.AutoTare("OTHER"));
        }

        [Fact]
        public async Task CommandsWithoutConnectionGiveNoResult()
        {
            // This Scale is never connected, so each call is expected to give null or false rather
            // than throw.
            await using var scale = new Scale { Name = Alias, Host = Address };

            Assert.Null(await scale.GetGross(Alias));
            Assert.Null(await scale.GetNet(Alias));
            Assert.Null(await scale.GetTare(Alias));
            Assert.False(await scale.AutoTare(Alias));
            Assert.False(await scale.ClearTare(Alias));
            Assert.False(await scale.ZeroScale(Alias));
            Assert.False(await scale.StartVNCServer("secret"));
            Assert.False(await scale.StopVNCServer());
            Assert.False(await scale.Reboot());
            Assert.Null(await scale.SendCommandAndWaitAsync(DeviceCommands.GetAlias));
        }

        [Fact]
        public async Task ConnectFailsWithoutHostOrListener()
        {
            await using var withoutHost = new Scale();
            await using var withoutListener = new Scale { Host = "127.0.0.12" };

            await Assert.ThrowsAnyAsync<Exception>(() => withoutHost.ConnectAsync());
            await Assert.ThrowsAnyAsync<SocketException>(() => withoutListener.ConnectAsync());
        }
    }

    public class ReplyParsingTests
    {
        /// <summary>
        /// These replies are not ok: a root other than ResultOperation, an Error in place of Ok
        /// even with an Item, and text that is not XML. Each is expected to give false and null
        /// rather than throw.
        /// </summary>
        [Theory]
        [InlineData("<Other><Ok /><Item Name=\"A\" Value=\"1\" /></Other>")]
        [InlineData("<ResultOperation><Error>busy</Error><Item Name=\"A\" Value=\"1\" /></ResultOperation>")]
        [InlineData("not xml")]
        public void RefusesRepliesThatAreNotOk(string reply)
        {
            Assert.False(Scale.IsResultOk(reply));
            Assert.Null(Scale.ExtractItemValue(reply));
        }

        [Fact]
        public void FindsNoValueInAnOkWithoutItem()
        {
            Assert.True(Scale.IsResultOk("<ResultOperation><Ok /></ResultOperation>"));
            Assert.Null(Scale.ExtractItemValue("<ResultOperation><Ok /></ResultOperation>"));
        }
    }
}

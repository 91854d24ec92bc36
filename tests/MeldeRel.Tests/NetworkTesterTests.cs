/*
 * Runs NetworkTester's Main end to end with standard input and output replaced by strings. One run
 * goes against a simulator; the other uses bad arguments, an unreachable host and an unknown
 * command.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using ScaleSimulator;
using Xunit;

namespace MeldeRel.Tests
{
    public class NetworkTesterTests
    {
        [Fact]
        public async Task RunsScriptedCommandsAgainstTheTerminal()
        {
            var simulator = new Simulator("W1", IPAddress.Parse("127.0.0.14"));
            simulator.Start();
            simulator.Load = 8m;
            var output = new StringWriter();
            Console.SetOut(output);
            // Expected results: gross reads 8, autotare prints ok, net then reads 8 − 8 = 0, ping
            // gives the alias W1, and send GetAlias prints the raw reply.
            Console.SetIn(new StringReader("gross\nautotare\nnet\nping\nsend GetAlias\nquit\n"));

            try
            {
                Assert.Equal(0, await NetworkTester.Program.Main(new[] { "W1=127.0.0.14" }));
            }
            finally
            {
                simulator.Stop();
            }

            string[] lines = output.ToString().Split(Environment.NewLine);
            Assert.Contains("W1 : 127.0.0.14 connected", lines);
            Assert.Contains("W1 : 127.0.0.14 -> 8", lines);
            Assert.Contains("W1 : 127.0.0.14 -> ok", lines);
            Assert.Contains("W1 : 127.0.0.14 -> 0", lines);
            Assert.Contains("W1 : 127.0.0.14 -> W1", lines);
            Assert.Contains("W1 : 127.0.0.14 -> <ResultOperation><Ok /><Item Name=\"Alias\" Value=\"W1\" /></ResultOperation>", lines);
        }

        [Fact]
        public async Task AnswersMistakesWithHelp()
        {
            var output = new StringWriter();
            Console.SetOut(output);
            Console.SetIn(new StringReader("bogus\n"));

            Assert.Equal(1, await NetworkTester.Program.Main(new string[0]));
            Assert.StartsWith("usage: NetworkTester NAME=HOST", output.ToString());
            Assert.Equal(0, await NetworkTester.Program.Main(new[] { "W1=127.0.0.12" }));
            Assert.Contains("commands: gross, net, tare", output.ToString());
        }
    }
}

/*
 * Command-line check of one or more weighing terminals given as NAME=HOST arguments. Main connects
 * a Scale for each terminal, then runs every known command read from standard input against each
 * terminal in turn, printing one result line per terminal. RunAsync maps a command onto one Scale
 * call, while ping opens its own connection through Ping. A terminal whose connection fails stays
 * in the list, and all scales are disposed at end of input or on quit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using MeldeRel;

namespace NetworkTester
{
    public static class Program
    {
        private const int TerminalPort = 5001;

        private static readonly string[] Commands =
        {
            "gross", "net", "tare", "autotare", "cleartare", "zero", "vncstart PASSWORD", "vncstop",
            "reboot", "send NAME", "ping", "list", "connect", "disconnect", "quit"
        };

        public static async Task<int> Main(string[] args)
        {
            var scales = new List<(ScaleInfo Info, Scale Scale)>();
            foreach (string arg in args)
            {
                int separator = arg.IndexOf('=');
                if (separator < 0)
                    break;
                var info = new ScaleInfo(arg.Substring(0, separator), arg.Substring(separator + 1));
                scales.Add((info, new Scale { Name = info.Name, Host = info.Host }));
            }

            // Parsing stops at the first argument without '=', so fewer scales than arguments
            // means some argument is malformed. For example, "A=h B" gives 1 scale for 2
            // arguments, which prints usage and exits with code 1.
            if (scales.Count == 0 || scales.Count < args.Length)
            {
                Console.WriteLine("usage: NetworkTester NAME=HOST [NAME=HOST ...]");
                return 1;
            }

            Trace.Listeners.Add(new ConsoleTraceListener());

            foreach (var (info, scale) in scales)
            {
                try
                {
                    await scale.ConnectAsync();
                    Console.WriteLine($"{info} connected");
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"{info} {ex.Message}");
                }
            }

            string? line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                // The line is split into at most two parts, so everything after the first space
                // stays one argument. A blank line gives an empty word, which matches no command
                // and prints the help.
                string[] words = line.Trim().Split(' ', 2);
                string argument = words.Length > 1 ? words[1] : string.Empty;
                // Entries are matched by their first word only, so "vncstart" matches "vncstart
                // PASSWORD". "quit" never reaches this check because the loop ends on it.
                if (!Array.Exists(Commands, command => command.Split(' ')[0] == words[0]))
                {
                    Console.WriteLine("commands: " + string.Join(", ", Commands));
                    continue;
                }

                foreach (var (info, scale) in scales)
                {
                    object? result;
                    try
                    {
                        result = await RunAsync(words[0], argument, info, scale);
                    }
                    catch (Exception ex)
                    {
                        result = ex.Message;
                    }
                    // A null result prints as "no answer", a bool as ok or failed, and anything
                    // else as text, so a gross of 8 prints as "-> 8". An exception prints its
                    // message.
                    Console.WriteLine($"{info} -> {(result == null ? "no answer" : result is bool ok ? (ok ? "ok" : "failed") : result)}");
                }
            }

            foreach (var (info, scale) in scales)
                await scale.DisposeAsync();
            return 0;
        }

        private static async Task<object?> RunAsync(string command, string argument, ScaleInfo info, Scale scale)
        {
            switch (command)
            {
                case "gross": return await scale.GetGross(info.Name);
                case "net": return await scale.GetNet(info.Name);
                case "tare": return await scale.GetTare(info.Name);
                case "autotare": return await scale.AutoTare(info.Name);
                case "cleartare": return await scale.ClearTare(info.Name);
                case "zero": return await scale.ZeroScale(info.Name);
                case "vncstart": return await scale.StartVNCServer(argument);
                case "vncstop": return await scale.StopVNCServer();
                case "reboot": return await scale.Reboot();
                case "send":
                    // send takes the exact name of a public static DeviceCommands field, such as
                    // GetAlias. It formats that field's value with the terminal's name as {0} and
                    // returns the raw reply.
                    FieldInfo? field = typeof(DeviceCommands).GetField(argument, BindingFlags.Public | BindingFlags.Static);
                    if (field == null)
                        return "unknown DeviceCommands name " + argument;
                    return await scale.SendCommandAndWaitAsync(string.Format((string)field.GetValue(null)!, info.Name));
                case "ping": return Ping(info);
                case "list": return scale.Active ? "connected" : "not connected";
                // connect and disconnect report whether the connection ended up in the wanted
                // state. The default branch is reached only by disconnect, because Main passes
                // only listed words and stops on quit.
                case "connect":
                    await scale.ConnectAsync();
                    return scale.Active;
                default: // disconnect
                    await scale.DisconnectAsync();
                    return !scale.Active;
            }
        }

        // The network check goes through the synchronous client, apart from the scale's own connection.
        private static string? Ping(ScaleInfo info)
        {
            var client = new MeldeRel.TcpClient();
            string reply = string.Empty;
            using var answered = new ManualResetEventSlim();
            // A reply may arrive in several chunks, so the chunks are joined until a '\0' marks
            // the reply complete.
            client.OnDataReceived += (sender, data) =>
            {
                reply += data;
                if (reply.Contains('\0'))
                    answered.Set();
            };

            try
            {
                client.Connect(info.Host, TerminalPort);

                client.Send(DeviceCommands.GetAlias + "\0");
                // After 2 seconds without a complete reply the result is null, which prints as "no
                // answer". Any failure, such as a refused connection, gives "unreachable".
                if (!answered.Wait(2000))
                    return null;
                return Scale.ExtractItemValue(reply.Substring(0, reply.IndexOf('\0')));
            }
            catch (Exception)
            {
                return "unreachable";
            }
            finally
            {
                client.Disconnect();
            }
        }
    }
}

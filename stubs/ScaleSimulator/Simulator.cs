// Stand-in for the weighing terminal, a device we do not have; not part of the product.
// It answers the commands that MeldeRel sends (TCP port 5001, each command and reply ends with \0)
// from its own state: the load on the platform, the zero, the tare and the VNC password.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace ScaleSimulator
{
    public class Simulator
    {
        public const int Port = 5001;

        private readonly object _sync = new object();
        private readonly List<Socket> _connections = new List<Socket>();
        private TcpListener? _listener;
        private decimal _load;
        private decimal _zero;
        private decimal _tare;
        private string? _password;

        public string Alias { get; }
        public IPAddress Address { get; }

        public decimal Load
        {
            set { lock (_sync) { _load = value; } }
        }

        public decimal Tare
        {
            get { lock (_sync) { return _tare; } }
        }

        public string? Password
        {
            get { lock (_sync) { return _password; } }
        }

        private decimal Gross
        {
            get { return _load - _zero; }
        }

        public Simulator(string alias, IPAddress address)
        {
            Alias = alias;
            Address = address;
        }

        public void Start()
        {
            _listener = new TcpListener(Address, Port);
            _listener.Start();
            _ = AcceptLoop(_listener);
        }

        public void Stop()
        {
            _listener?.Stop();
            lock (_connections)
            {
                foreach (Socket connection in _connections.ToArray())
                    connection.Close();
            }
        }

        private async Task AcceptLoop(TcpListener listener)
        {
            try
            {
                while (true)
                {
                    Socket connection = await listener.AcceptSocketAsync();
                    lock (_connections)
                    {
                        _connections.Add(connection);
                    }
                    _ = Serve(connection);
                }
            }
            catch (Exception)
            {
                // the listener was stopped
            }
        }

        private async Task Serve(Socket connection)
        {
            var pending = new List<byte>();
            byte[] buffer = new byte[4096];
            try
            {
                int read;
                while ((read = await connection.ReceiveAsync(buffer, SocketFlags.None)) > 0)
                {
                    pending.AddRange(buffer.Take(read));
                    int end;
                    while ((end = pending.IndexOf(0)) != -1)
                    {
                        string command = Encoding.UTF8.GetString(pending.GetRange(0, end).ToArray()).TrimStart('\uFEFF');
                        pending.RemoveRange(0, end + 1);

                        bool restart;
                        string reply = Answer(command, out restart);
                        await connection.SendAsync(Encoding.UTF8.GetBytes(reply + "\0"), SocketFlags.None);
                        if (restart)
                            _ = Restart();
                    }
                }
            }
            catch (Exception)
            {
                // the connection was dropped
            }
            finally
            {
                lock (_connections)
                {
                    _connections.Remove(connection);
                }
                connection.Close();
            }
        }

        // A rebooting terminal drops every connection and accepts none for a while.
        private async Task Restart()
        {
            Stop();
            await Task.Delay(2000);
            Start();
        }

        private static string Weight(decimal weight)
        {
            return weight.ToString("0.##########", CultureInfo.InvariantCulture);
        }

        private string Answer(string command, out bool restart)
        {
            restart = false;
            string name = "(not XML)";
            string itemName = string.Empty;
            string? value = null;
            string? error = null;

            lock (_sync)
            {
                try
                {
                    XElement root = XElement.Parse(command);
                    XElement? data = root.Element("Data");
                    name = ((string?)root.Element("Name") ?? string.Empty).Trim();

                    switch (name)
                    {
                        case "Core.SERVICECALL":
                            string alias = (string?)data?.Element("Alias") ?? string.Empty;
                            XElement? operation = data?.Element("COMMAND")?.Elements().FirstOrDefault();
                            itemName = ((string?)operation?.Attribute("Name") ?? string.Empty).Trim();
                            string call = (operation?.Name.LocalName ?? string.Empty) + " " + itemName;
                            name += " " + alias + " " + call;

                            if (alias != Alias)
                                error = "Unknown alias " + alias;
                            else if (call == "READ GROSS")
                                value = Weight(Gross);
                            else if (call == "READ NET")
                                value = Weight(Gross - _tare);
                            else if (call == "READ TARE")
                                value = Weight(_tare);
                            else if (call == "EXEC AUTOTARE SET")
                                _tare = Gross;
                            else if (call == "EXEC TARE CLEAR")
                                _tare = 0;
                            else if (call == "EXEC ZERO SET")
                                _zero = _load;
                            else
                                error = "Unknown service call " + call;
                            break;
                        case "Core.VNCStart":
                            string password = (string?)data?.Element("PSW")?.Attribute("Value") ?? string.Empty;
                            name += " password " + password;
                            if (password.Length == 0)
                                error = "Empty password";
                            else
                                _password = password;
                            break;
                        case "Core.VNCStop":
                            break;
                        case "Core.GetAlias":
                            itemName = "Alias";
                            value = Alias;
                            break;
                        case "Core.Restart":
                            restart = true;
                            break;
                        default:
                            error = "Unknown command " + name;
                            break;
                    }
                }
                catch (XmlException ex)
                {
                    error = ex.Message;
                }
            }

            Console.WriteLine(name + " -> " + (error ?? "Ok " + value));
            XElement result = error != null
                ? new XElement("ResultOperation", new XElement("Error", error))
                : new XElement("ResultOperation", new XElement("Ok"),
                    value == null ? null : new XElement("Item", new XAttribute("Name", itemName), new XAttribute("Value", value)));
            return result.ToString(SaveOptions.DisableFormatting);
        }
    }
}

/*
 * A plain stand-in for the controller program (which we don't have): it starts the cast process
 * and talks to it over the loopback socket. It listens on 127.0.0.1:<port>, optionally starts
 * VelroRen.exe with "MainWindow <port> <startTime>", prints every frame the connected cast process
 * sends and sends the commands typed on standard input, one per line. Frames in both directions
 * are the header CAST, an Int32 command and that command's fields as BinaryWriter writes them.
 * Usage: Controller <port> [path to VelroRen.exe]
 */
using CommonLib.Constant;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace Controller
{
    class Program
    {
        /// <summary>
        /// Command number to its constant name without the CMD_ prefix, read from
        /// LocalSocketConstant so the numbers are written only there.
        /// </summary>
        private static readonly Dictionary<int, string> CommandNames = ReadCommandNames();

        /// <summary>
        /// Field kinds of each frame the cast process sends, in the order its Send methods write
        /// them: i Int32, l Int64, b Boolean, s String. A command not listed carries no fields.
        /// </summary>
        private static readonly Dictionary<int, string> IncomingFields = new Dictionary<int, string>
        {
            { LocalSocketConstant.CMD_C2S_STOREAGE, "ll" },
            { LocalSocketConstant.CMD_C2S_NOTIFY_IS_CASTING, "b" },
            { LocalSocketConstant.CMD_C2S_FILE_TRANSFER_OUT_START, "i" },
            { LocalSocketConstant.CMD_C2S_FILE_TRANSFER_OUT_PROGRESS, "i" },
            { LocalSocketConstant.CMD_C2S_FILE_TRANSFER_OUT_ADD_NEW_TASK, "i" },
            { LocalSocketConstant.CMD_C2S_FILE_TRANSFER_IN_START, "i" },
            { LocalSocketConstant.CMD_C2S_FILE_TRANSFER_IN_PROGRESS, "i" },
            { LocalSocketConstant.CMD_C2S_FILE_TRANSFER_IN_ADD_NEW_TASK, "i" },
            { LocalSocketConstant.CMD_C2S_AP_SSID, "ss" },
            { LocalSocketConstant.CMD_60006_NOTIFICATION_MESSAGE, "ssb" },
        };

        /// <summary>
        /// Input word to the command it sends and the field kinds the cast process reads for it:
        /// i Int32, b Boolean, s String (one word), r String (the rest of the line).
        /// </summary>
        private static readonly Dictionary<string, (int Command, string Fields, string Usage)> OutgoingCommands =
            new Dictionary<string, (int Command, string Fields, string Usage)>
        {
            { "cast", (LocalSocketConstant.CMD_S2C_CAST, "iss", "cast <sdkPort> <remoteIp> <localIp>") },
            { "recast", (LocalSocketConstant.CMD_S2C_RECAST, "", "recast") },
            { "disconnect", (LocalSocketConstant.CMD_S2C_DISCONNECT, "", "disconnect") },
            { "cancel-in", (LocalSocketConstant.CMD_S2C_CANCEL_FILE_TRANSFER_IN, "", "cancel-in") },
            { "cancel-out", (LocalSocketConstant.CMD_S2C_CANCEL_FILE_TRANSFER_OUT, "", "cancel-out") },
            { "cancel-udisk", (LocalSocketConstant.CMD_S2C_CANCEL_U_DISK, "", "cancel-udisk") },
            { "name", (LocalSocketConstant.CMD_S2C_LOCAL_NAME, "sb", "name <user> <true|false>") },
            { "displaylock", (LocalSocketConstant.CMD_60001_DISPLAY_LOCK, "i", "displaylock <n>") },
            { "securelock", (LocalSocketConstant.CMD_60002_SECURE_LOCK, "i", "securelock <n>") },
            { "abilities", (LocalSocketConstant.CMD_60003_LIST_STRING, "r", "abilities <json>") },
            { "apresult", (LocalSocketConstant.CMD_60004_OPEN_AP_RESULT, "b", "apresult <true|false>") },
            { "connecttype", (LocalSocketConstant.CMD_60005_CASTPADID, "i", "connecttype <n>") },
        };

        /// <summary>
        /// Guards _client and every write to its stream: the input thread writes, the accept
        /// thread replaces the client and each client thread clears it when it drops.
        /// </summary>
        private static readonly object ClientLock = new object();
        private static TcpClient _client;

        static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 2 || !TryParsePort(args[0], out int port))
            {
                Console.Error.WriteLine("usage: Controller <port> [path to VelroRen.exe]");
                return 2;
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:{0}", port);
            new Thread(() => AcceptLoop(listener)) { IsBackground = true }.Start();
            if (args.Length == 2 && !StartCastProcess(args[1], port))
            {
                return 1;
            }
            ReadInput();
            listener.Stop();
            ReplaceClient(null)?.Close();
            return 0;
        }

        private static bool TryParsePort(string text, out int port)
        {
            return int.TryParse(text, out port) && port >= 1 && port <= IPEndPoint.MaxPort;
        }

        private static Dictionary<int, string> ReadCommandNames()
        {
            Dictionary<int, string> names = new Dictionary<int, string>();
            foreach (FieldInfo field in typeof(LocalSocketConstant).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.IsLiteral && field.FieldType == typeof(int) && field.Name.StartsWith("CMD_"))
                {
                    names[(int)field.GetRawConstantValue()] = field.Name.Substring("CMD_".Length);
                }
            }
            return names;
        }

        private static string CommandName(int command)
        {
            return CommandNames.TryGetValue(command, out string name) ? name : "UNKNOWN_" + command;
        }

        /// <summary>
        /// Starts the cast process the way the real controller does: MainWindow, the port it
        /// should connect to and the start time.
        /// </summary>
        private static bool StartCastProcess(string path, int port)
        {
            string arguments = string.Format("MainWindow {0} {1:yyyy-MM-dd-HH-mm-ss}", port, DateTime.Now);
            try
            {
                Process process = Process.Start(new ProcessStartInfo(path, arguments) { UseShellExecute = false });
                Console.WriteLine("started {0} {1} (pid {2})", path, arguments, process.Id);
                return true;
            }
            catch (Exception e) when (e is Win32Exception || e is FileNotFoundException || e is InvalidOperationException)
            {
                Console.Error.WriteLine("cannot start {0}: {1}", path, e.Message);
                return false;
            }
        }

        // ---- client side: accepting and reading frames ----

        /// <summary>
        /// Accepts clients one after another; each new one replaces and closes the previous one,
        /// whose reader thread then reports it disconnected.
        /// </summary>
        private static void AcceptLoop(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                ReplaceClient(client)?.Close();
                new Thread(() => ReadLoop(client)) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Makes client the current one and returns the one it replaced.
        /// </summary>
        private static TcpClient ReplaceClient(TcpClient client)
        {
            lock (ClientLock)
            {
                TcpClient old = _client;
                _client = client;
                return old;
            }
        }

        private static void ReadLoop(TcpClient client)
        {
            Console.WriteLine("client connected");
            try
            {
                BinaryReader reader = new BinaryReader(client.GetStream());
                while (ReadFrame(reader))
                {
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
            }
            lock (ClientLock)
            {
                if (_client == client)
                {
                    _client = null;
                }
            }
            client.Close();
            Console.WriteLine("client disconnected");
        }

        /// <summary>
        /// Reads and prints one frame; false at the end of the stream. A header other than CAST is
        /// reported and skipped, and the next four bytes are read as a header, as the cast
        /// process's own reader does.
        /// </summary>
        private static bool ReadFrame(BinaryReader reader)
        {
            byte[] header = reader.ReadBytes(LocalSocketConstant.HEADER.Length);
            if (header.Length < LocalSocketConstant.HEADER.Length)
            {
                return false;
            }
            if (!header.SequenceEqual(LocalSocketConstant.HEADER))
            {
                Console.WriteLine("header is not CAST ({0}), reading the next 4 bytes", BitConverter.ToString(header));
                return true;
            }
            int command = reader.ReadInt32();
            string fields = IncomingFields.TryGetValue(command, out string kinds) ? kinds : "";
            IEnumerable<string> values = fields.Select(kind => ReadField(reader, kind));
            Console.WriteLine(string.Join(" ", new[] { CommandName(command) }.Concat(values)));
            return true;
        }

        private static string ReadField(BinaryReader reader, char kind)
        {
            switch (kind)
            {
                case 'i':
                    return reader.ReadInt32().ToString();
                case 'l':
                    return reader.ReadInt64().ToString();
                case 'b':
                    return reader.ReadBoolean().ToString();
                default:
                    return reader.ReadString();
            }
        }

        // ---- input side: parsing lines and sending frames ----

        private static void ReadInput()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                HandleLine(line.Trim());
            }
        }

        private static void HandleLine(string line)
        {
            if (line.Length == 0)
            {
                return;
            }
            string rest = line;
            string word = TakeWord(ref rest);
            if (word == "help")
            {
                PrintHelp();
            }
            else if (!OutgoingCommands.TryGetValue(word, out var spec))
            {
                Console.WriteLine("error: unknown command '{0}' (try help)", word);
            }
            else
            {
                byte[] frame = BuildFrame(spec.Command, spec.Fields, rest);
                if (frame == null)
                {
                    Console.WriteLine("error: usage: {0}", spec.Usage);
                }
                else
                {
                    Send(frame, CommandName(spec.Command) + (rest.Length > 0 ? " " + rest : ""));
                }
            }
        }

        private static void PrintHelp()
        {
            Console.WriteLine("commands:");
            foreach (var spec in OutgoingCommands.Values)
            {
                Console.WriteLine("  {0}", spec.Usage);
            }
            Console.WriteLine("  help");
        }

        /// <summary>
        /// Removes and returns the first space-separated word of rest; empty when none is left.
        /// </summary>
        private static string TakeWord(ref string rest)
        {
            int space = rest.IndexOf(' ');
            string word = space < 0 ? rest : rest.Substring(0, space);
            rest = space < 0 ? "" : rest.Substring(space + 1).TrimStart();
            return word;
        }

        /// <summary>
        /// Writes the header, the command and one field per kind taken from the arguments; null
        /// when an argument is missing, malformed or left over.
        /// </summary>
        private static byte[] BuildFrame(int command, string kinds, string arguments)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(LocalSocketConstant.HEADER);
            writer.Write(command);
            foreach (char kind in kinds)
            {
                string argument = kind == 'r' ? TakeAll(ref arguments) : TakeWord(ref arguments);
                if (argument.Length == 0 || !WriteField(writer, kind, argument))
                {
                    return null;
                }
            }
            writer.Flush();
            return arguments.Length == 0 ? stream.ToArray() : null;
        }

        private static string TakeAll(ref string rest)
        {
            string all = rest;
            rest = "";
            return all;
        }

        private static bool WriteField(BinaryWriter writer, char kind, string argument)
        {
            switch (kind)
            {
                case 'i':
                    return TryWrite(int.TryParse(argument, out int number), () => writer.Write(number));
                case 'b':
                    return TryWrite(bool.TryParse(argument, out bool flag), () => writer.Write(flag));
                default:
                    writer.Write(argument);
                    return true;
            }
        }

        private static bool TryWrite(bool parsed, Action write)
        {
            if (parsed)
            {
                write();
            }
            return parsed;
        }

        /// <summary>
        /// Writes the whole frame at once under the lock, so it never interleaves with the client
        /// being replaced or cleared.
        /// </summary>
        private static void Send(byte[] frame, string description)
        {
            lock (ClientLock)
            {
                if (_client == null)
                {
                    Console.WriteLine("error: no client connected");
                    return;
                }
                try
                {
                    _client.GetStream().Write(frame, 0, frame.Length);
                    Console.WriteLine("sent {0}", description);
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    Console.WriteLine("error: send failed: {0}", e.Message);
                }
            }
        }
    }
}

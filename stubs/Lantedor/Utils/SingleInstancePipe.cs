// Stand-in for the workspace host's single-instance support (the host framework is not here): the running instance of
// an application listens on a named pipe; a second start hands its command line to it over that pipe.
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;

namespace Lantedor.Utils
{
    public static class SingleInstancePipe
    {
        /// <summary>
        /// Listens on the pipe of this name on a background thread and hands each command line that another instance
        /// sends to <paramref name="received"/> (on that thread).
        /// </summary>
        public static void Listen(string name, Action<string> received)
        {
            var thread = new Thread(() =>
            {
                while (true)
                {
                    using (var server = new NamedPipeServerStream(name, PipeDirection.In))
                    {
                        server.WaitForConnection();
                        received(new StreamReader(server).ReadToEnd());
                    }
                }
            });
            thread.IsBackground = true;
            thread.Name = name;
            thread.Start();
        }

        /// <summary>
        /// Sends these arguments as one command line to the instance that listens on the pipe of this name; an argument
        /// that is empty or holds blanks or double quotes is quoted, its double quotes escaped with a backslash.
        /// </summary>
        public static void Send(string name, string[] arguments, int timeout)
        {
            using (var client = new NamedPipeClientStream(".", name, PipeDirection.Out))
            {
                client.Connect(timeout);
                using (var writer = new StreamWriter(client))
                {
                    writer.Write(string.Join(" ", arguments.Select(a => a.Length > 0 && !a.Any(c => char.IsWhiteSpace(c) || c == '"') ? a : "\"" + a.Replace("\"", "\\\"") + "\"")));
                }
            }
        }
    }
}

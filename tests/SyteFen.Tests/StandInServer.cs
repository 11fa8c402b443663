using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace SyteFen.Tests
{
    /// <summary>
    /// The HTTP stand-in on 127.0.0.1:8091, answering from a copy of StandInFiles.
    /// </summary>
    public class StandInServer : IDisposable
    {
        public readonly string Data = Path.Combine(Path.GetTempPath(), "sytefen-standin-tests");
        private readonly Process process;

        public StandInServer()
        {
            if (Directory.Exists(Data))
                Directory.Delete(Data, true);
            string files = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StandInFiles");
            foreach (string file in Directory.GetFiles(files, "*", SearchOption.AllDirectories))
            {
                string answer = Path.Combine(Data, file.Substring(files.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(answer));
                File.Copy(file, answer);
            }

            process = Process.Start(new ProcessStartInfo("mono", "StandIn.exe 8091 " + Data) { WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false });
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", 8091).Close();
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// The requests received so far whose first line ("METHOD /path?query") starts with the text, with their bodies.
        /// </summary>
        public string[] Received(string requestLine)
        {
            string received = Path.Combine(Data, "received");
            return Directory.GetFiles(received).OrderBy(f => f).Select(File.ReadAllText).Where(r => r.StartsWith(requestLine)).ToArray();
        }

        public void Dispose()
        {
            // the next test class's stand-in takes the port once this one has gone
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
        }
    }
}

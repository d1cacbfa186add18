/*
 * Runs the stub AppServer.exe under mono as a child process, with a fresh temporary folder as its
 * working directory. The localhost port is picked once in the constructor and kept across
 * restarts. Each line the process prints is collected into a shared list, and WaitFor polls that
 * list to learn when the server listens or has logged something. End kills the process, Start
 * launches it again, Signal sends it POSIX signals through sh, and Dispose ends the process and
 * deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace AppServerComBridge.Tests
{
    /// <summary>
    /// The stand-in application server of stubs/AppServer, run with mono as its own process on a
    /// free localhost port, in a temporary working folder.
    /// </summary>
    sealed class StandIn : IDisposable
    {
        public const string User = "ana", Password = "secreto";
        public readonly int Port;
        public readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly List<string> lines = new List<string>();
        private Process process;

        public StandIn()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Directory.CreateDirectory(Folder);
            Start(Password);
        }

        public void Start(string password)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppServer.exe");
            process = new Process { StartInfo = new ProcessStartInfo("mono", "\"" + exe + "\" " + Port + " " + User + " " + password)
                { WorkingDirectory = Folder, UseShellExecute = false, RedirectStandardOutput = true } };
            // The handler runs on another thread, hence the lock. A null Data marks the end of
            // output and is not stored.
            process.OutputDataReceived += (sender, e) => { lock (lines) { if (e.Data != null) lines.Add(e.Data); } };
            process.Start();
            process.BeginOutputReadLine();
            WaitFor("Listening");
        }

        /// <summary>Waits until the stand-in has printed a line holding text.</summary>
        public string WaitFor(string text)
        {
            // Polls every 50 ms for up to 20000 ms. It returns the earliest matching line, which
            // may be one printed before the call, since only End clears the list.
            for (var waited = 0; waited < 20000; waited += 50, Thread.Sleep(50))
                lock (lines)
                {
                    var line = lines.FirstOrDefault(l => l.Contains(text));
                    if (line != null) return line;
                }
            throw new TimeoutException("The stand-in printed no line with " + text);
        }

        /// <summary>Sends the stand-in's process a signal, such as STOP or CONT.</summary>
        public void Signal(string name)
        {
            // The signal is sent through sh and kill, so this needs a Unix-like system.
            Process.Start("sh", "-c \"kill -" + name + " " + process.Id + "\"").WaitForExit();
        }

        public void End()
        {
            process.Kill();
            process.WaitForExit();
            // Clearing the list keeps a later Start from matching the old process's "Listening"
            // line.
            lock (lines) lines.Clear();
        }

        /// <summary>A proxy set to this stand-in and logged in.</summary>
        public AppServerComProxy Connect()
        {
            var proxy = new AppServerComProxy();
            proxy.Set_Appserver("localhost:" + Port, "KNmPcctsWCF");
            object dataOut;
            string error;
            // The login result is ignored, so a proxy comes back even if the login was rejected.
            proxy.ProgramLogin(new object[] { User, Password }, out dataOut, out error);
            return proxy;
        }

        public void Dispose()
        {
            // End is called only while the process still runs, for example when a test already
            // ended it.
            if (!process.HasExited) End();
            Directory.Delete(Folder, true);
        }
    }
}

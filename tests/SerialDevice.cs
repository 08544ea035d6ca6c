using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace ImplantController.Tests
{
    /// <summary>
    /// Runs stubs/serial_device.py on Port for one test, and keeps the lines it prints with their
    /// times. The test process needs LD_PRELOAD=stubs/ptyshim.so (README's test command).
    /// </summary>
    sealed class SerialDevice : IDisposable
    {
        public const string Port = "/dev/ttyUSB9";

        readonly Process process;

        readonly List<Tuple<DateTime, string>> lines = new List<Tuple<DateTime, string>>();

        public SerialDevice(params string[] records)
        {
            process = Process.Start(new ProcessStartInfo("python3", "-u serial_device.py " + Port + " " + string.Join(" ", records))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(Tuple.Create(DateTime.Now, e.Data)); };
            process.BeginOutputReadLine();
            for (int i = 0; i < 500 && !Lines.Any(l => l.StartsWith("ready")); i++)
                Thread.Sleep(10);
        }

        public List<string> Lines
        {
            get { lock (lines) return lines.Select(l => l.Item2).ToList(); }
        }

        public DateTime TimeOf(string line)
        {
            lock (lines) return lines.First(l => l.Item2 == line).Item1;
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }
}

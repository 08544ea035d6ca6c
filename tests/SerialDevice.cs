/*
 * Starts serial_device.py as a python3 process and keeps each line it prints with the time that
 * line arrived. Tests read these through Lines and TimeOf while the process runs, and dispose the
 * object to kill the process.
 */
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

        /// <summary>
        /// Filled from the output reader's thread and read from the test's thread, so every access
        /// locks it.
        /// </summary>
        readonly List<Tuple<DateTime, string>> lines = new List<Tuple<DateTime, string>>();

        /// <summary>
        /// Each record becomes one command-line argument after the port, and -u keeps the script's
        /// output unbuffered so lines arrive as they are printed.
        /// </summary>
        public SerialDevice(params string[] records) : this("-u serial_device.py " + Port + " " + string.Join(" ", records), true) { }

        /// <summary>
        /// A port that opens but never answers.
        /// </summary>
        public static SerialDevice Silent() => new SerialDevice("-u -c \"import os,sys,time,tty; m,s=os.openpty(); tty.setraw(s); " +
            "os.path.lexists(sys.argv[1]) and os.remove(sys.argv[1]); os.symlink(os.ttyname(s),sys.argv[1]); print('ready',flush=True); time.sleep(600)\" " + Port, true);

        SerialDevice(string arguments, bool python)
        {
            process = Process.Start(new ProcessStartInfo("python3", arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(Tuple.Create(DateTime.Now, e.Data)); };
            process.BeginOutputReadLine();
            // Waits up to 500 × 10 ms = 5 s for a line starting with ready, then carries on even
            // without one.
            for (int i = 0; i < 500 && !Lines.Any(l => l.StartsWith("ready")); i++)
                Thread.Sleep(10);
        }

        public List<string> Lines
        {
            // Returns a copy, so callers can search it while new lines arrive.
            get { lock (lines) return lines.Select(l => l.Item2).ToList(); }
        }

        public DateTime TimeOf(string line)
        {
            // Gives the time of the first matching line; First throws if that line was never
            // printed.
            lock (lines) return lines.First(l => l.Item2 == line).Item1;
        }

        public void Dispose()
        {
            // Kills the process and waits for it to exit before the next test starts.
            process.Kill();
            process.WaitForExit();
        }
    }
}

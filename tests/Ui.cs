using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ImplantController.Tests
{
    /// <summary>
    /// Runs every window of the tests on one UI thread, and answers the modal dialogs that the
    /// windows open, as a user would.
    /// </summary>
    static class Ui
    {
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        static Ui()
        {
            var thread = new Thread(() => { foreach (var action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void Run(Action action)
        {
            Exception error = null;
            var done = new ManualResetEventSlim();
            work.Add(() =>
            {
                try { action(); }
                catch (Exception e) { error = e; }
                foreach (var form in Application.OpenForms.Cast<Form>().ToList()) form.Dispose();
                done.Set();
            });
            done.Wait();
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        public static void WaitFor(Func<bool> condition, int milliseconds = 5000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds) throw new TimeoutException();
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public static void Pump(int milliseconds)
        {
            var watch = Stopwatch.StartNew();
            WaitFor(() => watch.ElapsedMilliseconds >= milliseconds, milliseconds + 1000);
        }

        public static T Find<T>(Control form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        public static void Click(Control form, string name) => Find<Button>(form, name).PerformClick();

        public static void Menu(Form form, string name) => form.MainMenuStrip.Items[name].PerformClick();

        public static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        public static void SetField(object owner, string name, object value) =>
            owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(owner, value);

        /// <summary>
        /// While action runs, each editNode dialog gets the next answer and OK, and every other
        /// window that opens is closed: a message box after its text is noted, any other after its
        /// type name. Gives back what was noted.
        /// </summary>
        public static List<string> Answer(Action action, params string[] answers)
        {
            var noted = new List<string>();
            var queue = new Queue<string>(answers);
            var before = Application.OpenForms.Cast<Form>().ToList();
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).Except(before).ToList())
                {
                    if (form is editNode dialog)
                    {
                        Find<TextBox>(dialog, "textBox1").Text = queue.Dequeue();
                        Click(dialog, "button1");
                        continue;
                    }
                    // Mono's message box draws its text itself and keeps it in this field.
                    var text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    noted.Add(text != null ? (string)text.GetValue(form) : form.GetType().Name);
                    form.Close();
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Dispose(); }
            return noted;
        }

        /// <summary>
        /// What the program and the Bluetooth LE stand-in print while action runs.
        /// </summary>
        public static string Output(Action action)
        {
            var output = new System.IO.StringWriter();
            var old = Console.Out;
            Console.SetOut(System.IO.TextWriter.Synchronized(output));
            try { action(); }
            finally { Console.SetOut(old); }
            return output.ToString();
        }

        /// <summary>
        /// A BLE_DEVICES file holding these lines, for the Bluetooth LE stand-in.
        /// </summary>
        public static void BleDevices(params string[] lines)
        {
            var path = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllLines(path, lines);
            Environment.SetEnvironmentVariable("BLE_DEVICES", path);
        }

        /// <summary>
        /// An implant notification frame: whole and hundredths of current, voltage, resistance,
        /// supermode byte, state byte.
        /// </summary>
        public static string Frame(int current, int hundredths, int voltage, uint resistance, byte supermode, byte state) =>
            BitConverter.ToString(BitConverter.GetBytes((ushort)current).Concat(BitConverter.GetBytes((ushort)hundredths))
                .Concat(BitConverter.GetBytes((ushort)voltage)).Concat(BitConverter.GetBytes(resistance))
                .Concat(new[] { supermode, state }).ToArray()).Replace("-", "");
    }
}

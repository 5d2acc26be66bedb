using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace DalmeTo.Tests
{
    /// <summary>
    /// A working folder of the test's own, made the current folder as the program's users start it
    /// from the folder that holds key_list.dat.
    /// </summary>
    sealed class Workspace : IDisposable
    {
        public readonly string Folder;
        public readonly string UnidexFolder = Path.Combine(Path.GetTempPath(), "UNIDEX");
        /// <summary>Every line the terminal stand-in prints: its requests and replies.</summary>
        public readonly List<string> Trace = new List<string>();
        private Process terminal;

        public Workspace()
        {
            Folder = Path.Combine(Path.GetTempPath(), "keyloader-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Folder, "terminal"));
            Directory.SetCurrentDirectory(Folder);
            foreach (string name in new[] { "ppd.ini", "ppd_keys.dat" })
                File.Delete(Path.Combine(UnidexFolder, name));
        }

        public string Terminal(string name)
        {
            return Path.Combine(Folder, "terminal", name);
        }

        /// <summary>key_list.dat: the text XOR-ed byte by byte with the repeated password.</summary>
        public void WriteKeyList(string password, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] ^= (byte)password[i % password.Length];
            File.WriteAllBytes(Path.Combine(Folder, "key_list.dat"), bytes);
        }

        /// <summary>The attribute numbers the terminal stand-in keeps beside its files.</summary>
        public int TerminalAttributes(string name)
        {
            string line = File.ReadAllLines(Terminal(".attrs")).FirstOrDefault(l => l.StartsWith(name + "="));
            return line == null ? 0 : int.Parse(line.Substring(name.Length + 1));
        }

        /// <summary>Starts the terminal stand-in on a COM name in this folder; Dispose stops it.</summary>
        public void StartTerminal(string port, params string[] options)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "terminal.py")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            ProcessStartInfo psi = new ProcessStartInfo("python3",
                "\"" + Path.Combine(dir, "stubs", "terminal.py") + "\" --port " + port + " --dir terminal " + string.Join(" ", options));
            psi.WorkingDirectory = Folder;
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            terminal = Process.Start(psi);
            terminal.OutputDataReceived += (s, e) => { if (e.Data != null) lock (Trace) Trace.Add(e.Data); };
            terminal.BeginOutputReadLine();
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!File.Exists(Path.Combine(Folder, port)) && DateTime.Now < end)
                Thread.Sleep(50);
        }

        public void Dispose()
        {
            if (terminal != null && !terminal.HasExited)
                terminal.Kill();
            Directory.SetCurrentDirectory(Path.GetTempPath());
            Directory.Delete(Folder, true);
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>Runs the message loop until done holds or the time is up.</summary>
        public static void Pump(Func<bool> done, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }

    /// <summary>
    /// Dismisses every message box as a user would, and keeps its text. Its timer ticks inside
    /// the message box's own modal loop.
    /// </summary>
    sealed class Dialogs : IDisposable
    {
        public readonly List<string> Texts = new List<string>();
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

        public Dialogs()
        {
            timer.Interval = 50;
            timer.Tick += Dismiss;
            timer.Start();
        }

        private void Dismiss(object sender, EventArgs e)
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible).ToList())
            {
                Texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                box.Close();
            }
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}

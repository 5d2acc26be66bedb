/*
 * Drives the KeyLoader form through its real controls against a terminal process that Workspace
 * starts on a COM name. Private members are reached by reflection. Each test builds a Workspace,
 * which gives it its own current folder. Some tests also build a Dialogs, which captures and
 * closes message boxes, and then a KeyLoader. The using blocks dispose them in reverse order. The
 * helpers must run in order: unlock the form, pick a port, then load.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalmeTo.Tests
{
    public class KeyLoaderTests
    {
        private const string Password = "Secret7";
        /// <summary>
        /// A header, then one tab-separated serial, tid and key line per terminal. The load test
        /// expects the row for SN-0002 to become name, tid and key lines.
        /// </summary>
        private const string Table = "UNISYSTEM" + "SN-0001\t10000001\tA1B2C3\n" + "SN-0002\t10000002\tD4E5F6\n";

        private static TextBox Box(KeyLoader kl, string name)
        {
            // Searches the whole control tree by name and throws if no control matches.
            return Workspace.Find<TextBox>(kl, name);
        }

        /// <summary>Starts KeyLoader on the key table, unlocks it and enters the terminal name.</summary>
        private static KeyLoader Unlocked(Workspace ws, string serial)
        {
            // The key list must exist before Show, because the form looks for it when it is shown.
            // Without it the form warns and disables the password box.
            ws.WriteKeyList(Password, Table);
            KeyLoader kl = new KeyLoader();
            kl.Show();
            // Typing the password alone unlocks the table; no button is pressed.
            Box(kl, "txtPassw").Text = Password;
            Box(kl, "txtSerial").Text = serial;
            return kl;
        }

        private static void PickPort(KeyLoader kl, string port)
        {
            // The field name must match KeyLoader's private port menu.
            ContextMenuStrip menu = (ContextMenuStrip)typeof(KeyLoader).GetField("mnuKeyloaderChooseCOMport", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(kl);
            // Single fails the test unless exactly one menu item carries that port name.
            ToolStripMenuItem item = menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == port);
            item.PerformClick();
            Assert.True(item.Checked);
            Assert.Equal(port, Workspace.Find<Label>(kl, "lblCOM").Text);
        }

        /// <summary>Presses "Загрузить!" and runs the message loop until the hidden Form1 is disposed.</summary>
        private static void Load(KeyLoader kl)
        {
            Button load = Workspace.Find<Button>(kl, "btnLoad");
            load.PerformClick();
            // Waits up to 60 s for btnLoad to be enabled again; the assert turns a timeout into a
            // failure.
            Workspace.Pump(() => load.Enabled, 60);
            Assert.True(load.Enabled, "Form1 did not finish");
        }

        [Fact]
        public void Start_without_key_list_warns_and_disables_the_password()
        {
            using (Workspace ws = new Workspace())
            using (Dialogs dialogs = new Dialogs())
            using (KeyLoader kl = new KeyLoader())
            {
                kl.Show();
                // Only the message box raised on showing is awaited, for up to 10 s.
                Workspace.Pump(() => dialogs.Texts.Count > 0, 10);

                Assert.Equal(new[] { "Файл key_list.dat не найден!" }, dialogs.Texts);
                Assert.Equal("Файл key_list.dat не найден!", kl.lblStatus.Text);
                Assert.False(Box(kl, "txtPassw").Enabled);
            }
        }

        [Fact]
        public void Password_unlocks_the_table_and_a_wrong_one_changes_nothing()
        {
            using (Workspace ws = new Workspace())
            using (KeyLoader kl = new KeyLoader())
            {
                ws.WriteKeyList(Password, Table);
                kl.Show();
                TextBox passw = Box(kl, "txtPassw");
                TextBox serial = Box(kl, "txtSerial");

                passw.Text = "Secret8";
                Assert.True(passw.Enabled);
                Assert.False(serial.Enabled);

                passw.Text = Password;
                // A correct password locks its own box and opens the serial box. The autocomplete
                // list keeps the table's order of rows.
                Assert.False(passw.Enabled);
                Assert.True(serial.Enabled);
                Assert.Equal(new[] { "SN-0001", "SN-0002" }, serial.AutoCompleteCustomSource.Cast<string>());
            }
        }

        [Fact]
        public void Load_with_table_on_picked_port_writes_protected_keys_and_removes_ppd_ini()
        {
            using (Workspace ws = new Workspace())
            {
                // ppd.ini is seeded on the terminal; the load must read it and then delete it.
                File.WriteAllText(ws.Terminal("ppd.ini"), "[PPD]\nurl=old\n");
                ws.StartTerminal("COM7");
                using (Dialogs dialogs = new Dialogs())
                using (KeyLoader kl = Unlocked(ws, "SN-0002"))
                {
                    PickPort(kl, "COM7");
                    Load(kl);

                    Assert.Empty(dialogs.Texts);
                    Assert.Equal("OK!!!", kl.lblStatus.Text);
                    // Only the tail is checked. The name, tid and key come from the SN-0002 row.
                    Assert.EndsWith("\nname=SN-0002\ntid=10000002\nkey=D4E5F6\n", File.ReadAllText(ws.Terminal("ppd_keys.dat")));
                    // Masking lets other attribute bits be set. The next test compares the value
                    // exactly.
                    Assert.Equal(Attributes.AM_WRO, ws.TerminalAttributes("ppd_keys.dat") & Attributes.AM_WRO);
                    Assert.False(File.Exists(ws.Terminal("ppd.ini")));
                    // Trace is filled from the process output callback on another thread, so it is
                    // read under the same lock.
                    lock (ws.Trace)
                        Assert.Contains("<- 'read ppd.ini'", ws.Trace);
                }
            }
        }

        [Fact]
        public void Load_protects_ppd_keys_found_on_the_terminal_and_no_other_file()
        {
            // With no key list, a ppd_keys.dat already on the terminal gets AM_WRO and nothing
            // else. z.txt keeps 0, meaning it has no .attrs line.
            using (Workspace ws = new Workspace())
            {
                File.WriteAllText(ws.Terminal("ppd.ini"), "[PPD]\nurl=old\n");
                File.WriteAllText(ws.Terminal("ppd_keys.dat"), "name=old\n");
                File.WriteAllText(ws.Terminal("z.txt"), "z\n");
                ws.StartTerminal("COM6");
                using (Dialogs dialogs = new Dialogs())
                using (KeyLoader kl = new KeyLoader())
                {
                    kl.Show();
                    PickPort(kl, "COM6");
                    Load(kl);

                    Assert.Equal("OK!!!", kl.lblStatus.Text);
                    Assert.Equal(Attributes.AM_WRO, ws.TerminalAttributes("ppd_keys.dat"));
                    Assert.Equal(0, ws.TerminalAttributes("z.txt"));
                }
            }
        }

        [Fact]
        public void Load_without_table_on_auto_port_uploads_ppd_ini()
        {
            using (Workspace ws = new Workspace())
            {
                // Mono reads MONO_REGISTRY_PATH once, before any test runs: the test command sets it.
                string registry = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
                Assert.False(string.IsNullOrEmpty(registry), "MONO_REGISTRY_PATH is not set");
                // The same registry path is handed to the terminal process.
                ws.StartTerminal("COM8", "--registry", registry);
                using (Dialogs dialogs = new Dialogs())
                using (KeyLoader kl = new KeyLoader())
                {
                    kl.Show();
                    // No port is picked here, so the form must find COM8 itself.
                    Load(kl);

                    Assert.Equal(new[] { "Файл key_list.dat не найден!" }, dialogs.Texts);
                    Assert.Equal("OK!!!", kl.lblStatus.Text);
                    // Only the leading lines of the uploaded ppd.ini are checked.
                    Assert.StartsWith("[PPD]\nurl=203.0.113.10\nport=787\necr_password=A12321=\n", File.ReadAllText(ws.Terminal("ppd.ini")));
                    Assert.False(File.Exists(ws.Terminal("ppd_keys.dat")));
                    Assert.False(File.Exists(Path.Combine(ws.UnidexFolder, "ppd.ini")));
                }
            }
        }

        [Theory]
        [InlineData("0", "", "", "Недостаточно места на диске!")]
        [InlineData("2048", "ppd_keys.dat", "ppd_keys.dat=1\n", "Нельзя заменить системный файл \"ppd_keys.dat\"!")]
        [InlineData("2048", "ppd.ini", "ppd.ini=1\n", "Ошибка удаления файла!")]
        public void Terminal_refusals_show_their_message(string totalKb, string presentFile, string attrs, string message)
        {
            using (Workspace ws = new Workspace())
            {
                if (presentFile.Length > 0)
                    File.WriteAllText(ws.Terminal(presentFile), "system\n");
                // .attrs is written even when empty, as in the first row.
                File.WriteAllText(ws.Terminal(".attrs"), attrs);
                ws.StartTerminal("COM9", "--total-kb", totalKb);
                using (Dialogs dialogs = new Dialogs())
                using (KeyLoader kl = Unlocked(ws, "SN-0001"))
                {
                    PickPort(kl, "COM9");
                    Load(kl);

                    Assert.Equal(new[] { message }, dialogs.Texts);
                    // The refused system file keeps its content.
                    if (presentFile.Length > 0)
                        Assert.Equal("system\n", File.ReadAllText(ws.Terminal(presentFile)));
                    if (totalKb == "0")
                        Assert.False(File.Exists(ws.Terminal("ppd_keys.dat")));
                }
            }
        }

        [Theory]
        [InlineData("txtRepeats", "100", "SN-0001", "Количество повторов должно быть в диапазоне от 1 до 99!")]
        [InlineData("cmbEKKAspeed", "10000", "SN-0001", "Плохая скорость COM-порта ЭККА!")]
        [InlineData("txtRepeats", " 99 ", "SN-0009", "Серийный номер не найден!")]
        public void Load_checks_stop_before_anything_is_written(string field, string value, string serial, string message)
        {
            using (Workspace ws = new Workspace())
            using (Dialogs dialogs = new Dialogs())
            using (KeyLoader kl = Unlocked(ws, serial))
            {
                Workspace.Find<Control>(kl, field).Text = value;
                Workspace.Find<Button>(kl, "btnLoad").PerformClick();
                // Load is not used because no load starts; only the message box is awaited.
                Workspace.Pump(() => dialogs.Texts.Count > 0, 10);

                Assert.Equal(new[] { message }, dialogs.Texts);
                Assert.True(Workspace.Find<Button>(kl, "btnLoad").Enabled);
                // No key file may reach the UNIDEX folder.
                Assert.False(File.Exists(Path.Combine(ws.UnidexFolder, "ppd_keys.dat")));
            }
        }
    }
}

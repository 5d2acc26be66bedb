/*
 * Lets the user browse and manage the files of a device reached over a serial port. It connects,
 * reads the listing and every readable file into memory and into a temp folder, and uploads,
 * deletes and read-protects files on request. One WinForms timer, Command_centre, drives
 * everything as a polled state machine: each tick checks CC_busy, walks fixed stages (open port,
 * hello, free space, listing, reading every file, pending delete, lock, write, then the request
 * queues) and usually starts one step and returns. Each device command follows a begin/wait/end
 * pattern: *_begin clears read_buffer and sends a line, a per-command Timer polls read_buffer as
 * DataReceived fills it, and *_end parses the reply, sets that command's status field and clears
 * CC_busy. UI events do not talk to the device; they only add to the queues or reset status
 * fields, and the tick picks the work up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using System.IO.Ports;
using System.Text;
using SelriLix;

namespace DalmeTo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Index in write_buffer of the next character to send; write_wait moves it forward one
        /// block per OK reply, and the upload ends once it equals write_buffer.Length.
        /// </summary>
        int write_pointer;
        /// <summary>
        /// Everything received since the last command was sent: each *_begin empties it before
        /// writing, serialPort1_DataReceived appends to it, and the *_wait handlers inspect it on
        /// every timer tick.
        /// </summary>
        string read_buffer = "";
        /// <summary>
        /// Whole content of the file being uploaded, read as text in CatchOneFileToWrite; its
        /// Length is the size sent in the write command and stored as fsize afterwards.
        /// </summary>
        string write_buffer = "";
        string write_filename = "";
        /// <summary>
        /// Shared by every command: each *_begin replaces it with a new Timer wired to its own
        /// *_wait handler, so only one command can be waited on at a time, matching the dispatcher
        /// starting one command at a time.
        /// </summary>
        Timer timer;
        /// <summary>
        /// Milliseconds counted by the *_wait handlers in steps of CMD_CHECKOUT; DataReceived sets
        /// it back to zero, so CMD_TIMEOUT measures silence since the last received data rather
        /// than the length of the whole command.
        /// </summary>
        private long timeout;

        /// <summary>
        /// The connection and listing stages start at NONE, so the first ticks after the port opens
        /// run hello, free, dir and the read pass in that order.
        /// </summary>
        short status_hello = Status.NONE;
        short status_free = Status.NONE;
        short status_dir = Status.NONE;
        short status_read = Status.NONE;
        short status_read_all = Status.NONE;
        /// <summary>
        /// The action stages start at DONE and stay idle; the tick runs each only while its value
        /// is below zero, which is how a Catch* method or a key-loader entry arms it by setting
        /// Status.NONE.
        /// </summary>
        short status_del = Status.DONE;
        short status_lock = Status.DONE;
        short status_write = Status.DONE;

        /// <summary>
        /// Set by the YesToAll answer in the delete prompt so later queued deletes skip the prompt;
        /// each new delete, lock, drop or paste request sets it back to false.
        /// </summary>
        public bool YesForAllFiles = false;

        /// <summary>
        /// One entry per device file, filled by dir_end in listing order; each ListViewItem.Tag
        /// holds an index into it. After a delete the array keeps its length, so only the first
        /// num_files entries are current.
        /// </summary>
        public File_container[] file_container;
        
        /// <summary>
        /// Local file paths waiting to be uploaded, added by drag-drop and paste and taken one per
        /// idle tick.
        /// </summary>
        public ArrayList FilesToWrite = new ArrayList();
        /// <summary>
        /// ListViewItems waiting to be deleted or read-protected; the tick hands the first one to
        /// CatchOneFileToDelete or CatchOneFileToLock and then removes it.
        /// </summary>
        public ArrayList FilesToDelete = new ArrayList();
        public ArrayList FilesToLock = new ArrayList();

        /// <summary>
        /// Public queues of device file names; the tick looks each name up in file_container and
        /// arms a delete or lock for the match, dropping names that match no entry.
        /// </summary>
        public ArrayList FilesToDeleteFromKeyLoader = new ArrayList();
        public ArrayList FilesToLockFromKeyLoader = new ArrayList();

        /// <summary>
        /// Count of current entries in file_container, set from the listing header and changed by
        /// deletes, replacements and uploads.
        /// </summary>
        private int num_files;
        /// <summary>
        /// Shared cursor: the read pass walks it over the files, the delete and lock stages act on
        /// the entry it points at, and CatchOneFileToWrite reuses it for its duplicate search.
        /// </summary>
        private int cur_file_ix;
        /// <summary>
        /// Both sizes are kilobytes as parsed by free_end; both zero means unknown, and uploads and
        /// deletes zero them so the free stage asks the device again.
        /// </summary>
        private int space_occupied;
        private int space_total;

        /// <summary>
        /// Re-entry guard for Command_centre_Tick: set when a tick starts work and cleared by
        /// whichever method finishes it, often a *_end called later from a command timer, so no new
        /// step begins while a command waits for its reply.
        /// </summary>
        private bool CC_busy;

        MemoryBox memoryBox = new MemoryBox();

        /// <summary>
        /// Scratch folder under the user temp path holding a copy of each device file for opening,
        /// dragging and copying; it is emptied on each redraw, refresh, disconnect and close.
        /// </summary>
        private string temp_folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ZENVIRIX");
        /// <summary>
        /// Port picked from the menu, such as COM3; empty or null makes check_terminal look the
        /// port up in the registry instead.
        /// </summary>
        public string ChosenComPortName = "";

        public Form1()
        {
            InitializeComponent();
            // Encoding.Default maps each character to one byte in the system ANSI code page, so on
            // single-byte code pages the character counts used for sizes and write lengths equal
            // byte counts.
            this.serialPort1.Encoding = System.Text.Encoding.Default;
            // The folder must exist before the cleanup loops call Directory.GetFiles on it.
            if (!System.IO.Directory.Exists(temp_folder))
                System.IO.Directory.CreateDirectory(temp_folder);
        }

        /// <summary>
        /// Builds both icon lists, syncs the view menu ticks with the designer's view and fills the
        /// port menu.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            Align_ListView();

            // The order of images is the icon index chosen in Draw_files_in_ListView: 0 no flags,
            // 1 AM_WRO, 2 AM_RDO, 3 both; the large and small lists must keep the same order.
            ImageList imgs = new ImageList();
            imgs.ColorDepth = ColorDepth.Depth32Bit;
            imgs.TransparentColor = Color.Magenta;
            imgs.ImageSize = new Size(64, 64);
            imgs.Images.Add(Properties.Resources.icon1);
            imgs.Images.Add(Properties.Resources.icon2);
            imgs.Images.Add(Properties.Resources.icon3);
            imgs.Images.Add(Properties.Resources.icon4);
            listView1.LargeImageList = imgs;
            ImageList imgs_small = new ImageList();
            imgs_small.ColorDepth = ColorDepth.Depth32Bit;
            imgs_small.TransparentColor = Color.Magenta;
            imgs_small.ImageSize = new Size(32, 32);
            imgs_small.Images.Add(Properties.Resources.icon1_32);
            imgs_small.Images.Add(Properties.Resources.icon2_32);
            imgs_small.Images.Add(Properties.Resources.icon3_32);
            imgs_small.Images.Add(Properties.Resources.icon4_32);
            listView1.SmallImageList = imgs_small;

            if (listView1.View == View.LargeIcon)
            {
                mnuSmallImages.Checked = false;
                mnuBigImages.Checked = true;
            }
            else
            {
                mnuSmallImages.Checked = true;
                mnuBigImages.Checked = false;
            }

            // Adds COM1 to COM32; each item's Tag carries its port name, which the shared click
            // handler reads back.
            for (int i = 1; i <= 32; i++)
            {
                ToolStripMenuItem mnuCOM = new ToolStripMenuItem();
                mnuCOM.Text = "COM" + i;
                mnuCOM.Tag = "COM" + i;
                mnuCOM.Click += this.mnuChooseCOM_Click;
                mnuChooseCOMport.DropDownItems.Add(mnuCOM);
            }
        }

        /// <summary>
        /// Ticks only the clicked port, stores its name and refreshes, so the next tick reopens the
        /// connection on that port.
        /// </summary>
        private void mnuChooseCOM_Click(object sender, EventArgs e)
        {
            // The loop also unticks the Automatic item, which sits in the same drop-down; the cast
            // holds because every entry there is a ToolStripMenuItem.
            foreach (ToolStripMenuItem mnu in mnuChooseCOMport.DropDownItems)
            {
                mnu.Checked = false;
            }
            ((ToolStripMenuItem)sender).Checked = true;
            ChosenComPortName = (string)((ToolStripMenuItem)sender).Tag;
            mnuRefresh_Click(null, null);
        }

        private void mnuChooseCOMAuto_Click(object sender, EventArgs e)
        {
            foreach (ToolStripMenuItem mnu in mnuChooseCOMport.DropDownItems)
            {
                mnu.Checked = false;
            }
            mnuChooseCOMAuto.Checked = true;
            // Null, like an empty string, sends check_terminal to the registry lookup.
            ChosenComPortName = null;
            mnuRefresh_Click(null, null);
        }

        /// <summary>
        /// Disconnects and forgets the device view; nothing is reread here, because the next tick
        /// finds the port closed, resets hello as well, and runs the whole connect sequence again.
        /// </summary>
        private void mnuRefresh_Click(object sender, EventArgs e)
        {
            Freeze();
            lblSpace.Text = "...";
            serialPort1.Close();
            // Temp copies go with the list items so no stale copy can be opened or dragged out.
            foreach (string x in Directory.GetFiles(temp_folder))
                File.Delete(x);
            foreach (ListViewItem x in listView1.Items)
                listView1.Items.Remove(x);
            status_dir = Status.NONE;
            status_free = Status.NONE;
            status_read = Status.NONE;
            status_read_all = Status.NONE;
        }

        private void Form1_Resize(object sender, EventArgs e)
        {
            Align_ListView();
        }

        /// <summary>
        /// Clears the view and temp copies, sends an exit line to the device and closes the port;
        /// both serial calls swallow errors because the port may already be closed or gone. The
        /// tick also calls this when the device sends its exit reply.
        /// </summary>
        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            Freeze();
            progressBar1.Value = 0;
            lblSpace.Text = "...";
            foreach (ListViewItem it in listView1.Items)
                listView1.Items.Remove(it);
            foreach (string x in Directory.GetFiles(temp_folder))
                File.Delete(x);
            try
            {
                serialPort1.Write("exit\r\n");
            }
            catch (Exception)
            { }
            try
            {
                if (serialPort1.IsOpen)
                    serialPort1.Close();
            }
            catch (Exception)
            { }
            status_dir = Status.NONE;
            status_free = Status.NONE;
            status_read = Status.NONE;
            status_read_all = Status.NONE;
        }

        /// <summary>
        /// Lays the list over the client area except a bottom strip where lblSpace and progressBar1
        /// sit side by side, centres the status overlay on the list and puts panel1 just past the
        /// list's right edge.
        /// </summary>
        private void Align_ListView()
        {
            listView1.Left = 0;
            listView1.Top = 0;
            listView1.Width = this.ClientSize.Width;
            // The strip is as tall as the progress bar; a 615x348 client area with a 25-pixel bar
            // gives a 615x323 list.
            listView1.Height = this.ClientSize.Height - progressBar1.Height;
            lblSpace.Left = 0;
            lblSpace.Top = listView1.Height;
            status_panel.Left = (listView1.Width - status_panel.Width) / 2;
            status_panel.Top = (listView1.Height - status_panel.Height) / 2;
            progressBar1.Left = lblSpace.Width;
            progressBar1.Top = listView1.Height;
            // The bar takes the rest of the width; with a 117-pixel label and a 615-pixel list it
            // is 498 wide.
            progressBar1.Width = listView1.Width - lblSpace.Width;
            panel1.Left = listView1.Width;
            panel1.Top = 0;
            panel1.Height = ClientSize.Height;
        }

        /// <summary>
        /// Shows the centred status panel with its marquee bar and the given text; the tick calls
        /// it at each stage and hides it when idle.
        /// </summary>
        private void Marque_Show(string st)
        {
            status_label.Text = st;
            status_panel.Visible = true;
        }

        private void Marque_Hide()
        {
            status_panel.Visible = false;
        }

        /// <summary>
        /// Appends to the logger text box in panel1 as given; callers supply their own line breaks.
        /// </summary>
        private void printf(string s)
        {
            logger.AppendText(s);
        }

        private void listView1_DragEnter(object sender, DragEventArgs e)
        {
            // Only file drops are accepted, and only as a copy.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.Copy;
            else
                e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Turns a local path into a lower-case 8.3 name: "C:\My Report.v2.TXT" gives
        /// "MyReport.v2", then "MyReport_v2", cut to "MyReport", plus ".TXT", so "myreport.txt"; an
        /// extension ".html" is cut to ".htm".
        /// </summary>
        private string GetDosNameFromPath(string filepath)
        {
            string filename = System.IO.Path.GetFileNameWithoutExtension(filepath);
            // Commas and spaces are dropped and inner dots become underscores, so the result holds
            // one dot and no comma that could add a field to the comma-separated write command.
            filename = filename.Replace(",", "");
            filename = filename.Replace(" ", "");
            filename = filename.Replace(".", "_");
            if (filename.Length > 8)
                filename = filename.Substring(0, 8);
            string ext = System.IO.Path.GetExtension(filepath);
            if (ext.Length > 4)
                ext = ext.Substring(0, 4);
            return (filename + ext).ToLower();
        }

        /// <summary>
        /// Checks one queued path and, if it passes, arms an upload; every early return clears
        /// CC_busy so the tick can go on to the next queued path, and setting status_write to NONE
        /// lets the next tick start write_begin.
        /// </summary>
        private void CatchOneFileToWrite(string fileLoc)
        {
            // Paths inside the temp folder are this program's own copies, for example a list item
            // dragged out and dropped back, so they are ignored without a message.
            if (System.IO.Path.GetDirectoryName(fileLoc) == temp_folder)
            {
                CC_busy = false;
                return;
            }
            // A dropped directory also stops here, because File.Exists is false for it.
            if (!File.Exists(fileLoc))
            {
                CC_busy = false;
                return;
            }
            FileInfo fileInfo = new FileInfo(fileLoc);


            // The real name, lower-cased, is compared below with the 8.3 form only to decide
            // whether to warn about a rename.
            write_filename = fileInfo.Name.ToLower();


            // Free space in kilobytes times 1024 gives bytes: with 2048 total and 2000 used, 49152
            // bytes are free and a 49152-byte file is refused because the test is >=. If the free
            // query failed, both are zero and every file is refused.
            if (fileInfo.Length >= (1024 * (space_total - space_occupied)))
            {
                MessageBox.Show("Недостаточно места на диске!", "Ошибка!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                CC_busy = false;
                return;
            }
            if (fileInfo.Length <= 0)
            {
                MessageBox.Show("Нельзя записать файл с нулевым размером!", "Ошибка!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                CC_busy = false;
                return;
            }
            string newFileName = GetDosNameFromPath(fileLoc);
            DialogResult result;

            // "notes.txt" keeps its name and gets no prompt; "My Notes.txt" becomes "mynotes.txt"
            // and is asked about; Cancel drops only this file.
            if (write_filename != newFileName)
            {
                result = MessageBox.Show("Файл будет переименован в \"" + newFileName + "\"!", "Внимание!", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                if (result == DialogResult.Cancel)
                {
                    CC_busy = false;
                    return;
                }
            }
            write_filename = newFileName;
            bool b_exists=false;
            // Exact-name search; when nothing matches, cur_file_ix ends at num_files.
            for (cur_file_ix = 0; cur_file_ix < num_files; ++cur_file_ix)
            {
                if (file_container[cur_file_ix].fname == write_filename)
                {
                    b_exists = true;
                    break;
                }
            }
            if (b_exists)
            {
                // Entries with AM_RDO cannot be replaced, as they cannot be deleted.
                if ((file_container[cur_file_ix].fattr & Attributes.AM_RDO) > 0)
                {
                    MessageBox.Show("Нельзя заменить системный файл \"" + write_filename + "\"!", "Ошибка!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    CC_busy = false;
                    return;
                }
                // The existing entry is shifted out of the array so that write_end, which appends
                // at the end, leaves one entry for this name; the list items keep their old tags
                // until write_end redraws them.
                for (int i = cur_file_ix; i < (num_files - 1); i++)
                {
                    file_container[i].fname = file_container[i + 1].fname;
                    file_container[i].fsize = file_container[i + 1].fsize;
                    file_container[i].fattr = file_container[i + 1].fattr;
                    file_container[i].content = file_container[i + 1].content;
                    file_container[i].tempfilename = file_container[i + 1].tempfilename;
                }
                num_files--;
            }

            // The list and menus stay disabled while the upload is pending.
            Freeze();

            // Reading with Encoding.Default matches the port's encoding, so on single-byte code
            // pages sending the text writes back the file's bytes; resetting write_pointer and
            // status_write arms the write stage for the next tick.
            using (StreamReader sr = new StreamReader(fileLoc, Encoding.Default, false))
            {
                write_buffer = sr.ReadToEnd();
                write_pointer = 0;
                status_write = Status.NONE;
                CC_busy = false;
            }
        }

        /// <summary>
        /// Only queues the dropped paths; the checks and uploads happen later, one path per idle
        /// tick.
        /// </summary>
        private void listView1_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] fileNames = (string[])e.Data.GetData(DataFormats.FileDrop);
                foreach (string fileLoc in fileNames)
                    FilesToWrite.Add(fileLoc);
                YesForAllFiles = false;
                this.Activate();
            }
        }

        private void listView1_MouseDown(object sender, MouseEventArgs e)
        {
            // Right button returns at once and is left to MouseClick for the context menu.
            if (e.Button == MouseButtons.Right)
            {
                return;
            }
            if (listView1.GetItemAt(e.X, e.Y) == null)
            {
                return;
            }

            // With nothing selected, the item under the pointer is dragged alone; a read-protected
            // item is not dragged, since the read pass leaves it without content.
            if (listView1.SelectedItems.Count == 0)
            {
                ListViewItem itFile = listView1.GetItemAt(e.X, e.Y);
                if (itFile == null)
                {
                    return;
                }
                if ((file_container[(int)itFile.Tag].fattr & Attributes.AM_WRO) > 0)
                {
                    return;
                }

                string[] fileNames = new string[1] { file_container[(int)itFile.Tag].tempfilename };
                listView1.DoDragDrop(new DataObject(DataFormats.FileDrop, fileNames), DragDropEffects.Copy);
                return;
            }

            // With a selection, the drag carries the selected items' temp copies whether or not
            // the pointer is over one of them; read-protected items are left out, and if all are,
            // no drag starts.
            ArrayList tempFilesArray = new ArrayList();
            for (int i = 0; i < listView1.SelectedItems.Count; i++)
            {
                ListViewItem itFile = listView1.SelectedItems[i];
                if ((file_container[(int)itFile.Tag].fattr & Attributes.AM_WRO) <= 0)
                {
                    tempFilesArray.Add(file_container[(int)itFile.Tag].tempfilename);
                }
            }
            if (tempFilesArray.Count > 0)
            {
                string[] fileNames = new string[tempFilesArray.Count];
                for (int i = 0; i < tempFilesArray.Count; i++)
                    fileNames[i] = (string)tempFilesArray[i];
                listView1.DoDragDrop(new DataObject(DataFormats.FileDrop, fileNames), DragDropEffects.Copy);
            }
        }

        /// <summary>
        /// Right click enables the context menu items for the clicked item's flags and shows the
        /// menu at the cursor.
        /// </summary>
        private void listView1_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                ListViewItem itFile = listView1.GetItemAt(e.X, e.Y);

                if (itFile == null)
                {
                    // Over empty space only Paste can be enabled, and only when the clipboard
                    // holds a file drop; the cast holds because contextMenuStrip1 holds only
                    // ToolStripMenuItem entries.
                    foreach (ToolStripMenuItem it in contextMenuStrip1.Items)
                        it.Enabled = false;
                    IDataObject data = Clipboard.GetDataObject();
                    if (data.GetDataPresent(DataFormats.FileDrop))
                        mnuPaste.Enabled = true;
                    else
                        mnuPaste.Enabled = false;
                    return;
                }
                // For a read-protected file, open, Notepad, protect and copy are turned off;
                // AM_RDO below turns off delete.
                if ((file_container[(int)itFile.Tag].fattr & Attributes.AM_WRO) == Attributes.AM_WRO)
                {
                    mnuOpen.Enabled = false;
                    mnuOpenInNotepad.Enabled = false;
                    mnuMakeWriteOnly.Enabled = false;
                    mnuCopy.Enabled = false;
                }
                else
                {
                    mnuOpen.Enabled = true;
                    mnuOpenInNotepad.Enabled = true;
                    mnuMakeWriteOnly.Enabled = true;
                    mnuCopy.Enabled = true;
                }
                if ((file_container[(int)itFile.Tag].fattr & Attributes.AM_RDO) == Attributes.AM_RDO)
                {
                    mnuDeleteFile.Enabled = false;
                }
                else
                {
                    mnuDeleteFile.Enabled = true;
                }
                // With more than one item selected every action is enabled; the open, copy and
                // delete paths check each item's flags themselves.
                if (listView1.SelectedItems.Count > 1)
                {
                    mnuOpen.Enabled = true;
                    mnuOpenInNotepad.Enabled = true;
                    mnuMakeWriteOnly.Enabled = true;
                    mnuCopy.Enabled = true;
                    mnuDeleteFile.Enabled = true;
                }

                contextMenuStrip1.Show(System.Windows.Forms.Cursor.Position);
            }
        }

        private void listView1_KeyDown(object sender, KeyEventArgs e)
        {
            // Keys route to the same handlers as the menu: Delete deletes, Enter opens in Notepad,
            // Ctrl+C copies, Ctrl+V pastes and Ctrl+A selects every item.
            switch (e.KeyCode)
            {
                case Keys.Delete:
                    mnuDeleteFile_Click(null, null);
                    break;
                case Keys.Enter:
                    mnuOpenInNotepad_Click(null, null);
                    break;
                case Keys.C:
                    if (e.Control)
                        mnuCopy_Click(null, null);
                    break;
                case Keys.V:
                    if (e.Control)
                        mnuPaste_Click(null, null);
                    break;
                case Keys.A:
                    if (e.Control)
                    {
                        for (int i = 0; i < listView1.Items.Count; i++)
                            listView1.Items[i].Selected = true;
                    }
                    break;
            }
        }

        private void Show_Online()
        {
            label1.Text = "Online";
            label1.ForeColor = Color.Green;
        }

        private void Show_Offline()
        {
            label1.Text = "Offline";
            label1.ForeColor = Color.Gray;
        }

        /// <summary>
        /// Sends the hello request and starts polling for the answer; a closed port or a failed
        /// write ends as failed at once.
        /// </summary>
        private void hello_begin()
        {
            printf("hello_begin\r\n");
            if (!serialPort1.IsOpen)
            {
                hello_end(false);
                return;
            }
            try
            {
                read_buffer = "";
                // Emptying read_buffer and the driver's input buffer drops leftovers of an earlier
                // exchange, so the reply is matched against this request only.
                serialPort1.DiscardInBuffer();
                serialPort1.Write(Requests.PCKR_HELLO.ToCharArray(), 0, Requests.PCKR_HELLO.Length);
            }
            catch (Exception)
            {
                hello_end(false);
                return;
            }
            // Each of these *_begin methods starts a fresh timer whose ticks call the matching
            // *_wait every CMD_CHECKOUT milliseconds.
            timeout = 0;
            timer = new Timer();
            timer.Interval = Requests.CMD_CHECKOUT;
            timer.Tick += this.hello_wait;
            timer.Start();
        }

        /// <summary>
        /// Each tick adds one interval; success is PCKS_HELLO anywhere in read_buffer, failure is
        /// reaching CMD_TIMEOUT. With an interval of 100 and a timeout of 3000, about 30 silent
        /// ticks end the wait, and received data restarts the count.
        /// </summary>
        private void hello_wait(object sender, EventArgs eArgs)
        {
            printf("hello_wait\r\n");
            timeout += Requests.CMD_CHECKOUT;
            timer.Start();
            if (read_buffer.Contains(Requests.PCKS_HELLO))
            {
                timer.Stop();
                hello_end(true);
                return;
            }
            if (timeout >= Requests.CMD_TIMEOUT)
            {
                timer.Stop();
                hello_end(false);
                return;
            }
        }

        /// <summary>
        /// The tick shows Online only after DONE; a FAILED hello is reset to NONE by the tick and
        /// retried on a later tick.
        /// </summary>
        private void hello_end(bool got_answer)
        {
            printf("hello_end\r\n");
            read_buffer = "";
            if (got_answer)
                status_hello = Status.DONE;
            else
                status_hello = Status.FAILED;
            CC_busy = false;
        }

        /// <summary>
        /// Requests used and total space; the reply counts as complete at its first line break.
        /// </summary>
        private void free_begin()
        {
            printf("free_begin\r\n");
            if (!serialPort1.IsOpen)
            {
                free_end(false);
                return;
            }
            try
            {
                read_buffer = "";
                serialPort1.DiscardInBuffer();
                serialPort1.Write(Requests.PCKR_FREE.ToCharArray(), 0, Requests.PCKR_FREE.Length);
            }
            catch (Exception)
            {
                free_end(false);
                return;
            }
            timeout = 0;
            timer = new Timer();
            timer.Interval = Requests.CMD_CHECKOUT;
            timer.Tick += this.free_wait;
            timer.Start();
        }

        private void free_wait(object sender, EventArgs eArgs)
        {
            printf("free_wait\r\n");
            timeout += Requests.CMD_CHECKOUT;
            timer.Start();
            if (read_buffer.Contains("\r\n"))
            {
                timer.Stop();
                free_end(true);
                return;
            }
            if (timeout >= Requests.CMD_TIMEOUT)
            {
                timer.Stop();
                free_end(false);
                return;
            }
        }

        /// <summary>
        /// Parses "used,total" up to the first line break: "120,2048\r\n" has its comma at 3 and
        /// its break at 8, giving used "120" and total Substring(4, 4), "2048". A missing comma or
        /// break, or a failed parse, leaves both zero and FAILED.
        /// </summary>
        private void free_end(bool got_answer)
        {
            printf("free_end\r\n");
            int ix_start, ix_end;
            if (got_answer)
            {
                ix_start = read_buffer.IndexOf(",");
                ix_end = read_buffer.IndexOf("\r\n");
                if ((ix_start < 0) || (ix_end < 0))
                {
                    read_buffer = "";
                    space_occupied = 0;
                    space_total = 0;
                    status_free = Status.FAILED;
                    CC_busy = false;
                    return;
                }
                try
                {
                    space_occupied = Int32.Parse(read_buffer.Substring(0, ix_start));
                    space_total = Int32.Parse(read_buffer.Substring(ix_start + 1, ix_end - ix_start - 1));
                    status_free = Status.DONE;
                }
                catch (Exception)
                {
                    space_occupied = 0;
                    space_total = 0;
                    status_free = Status.FAILED;
                }
            }
            else
                status_free = Status.FAILED;
            printf("free:" + space_occupied.ToString() + "/" + space_total.ToString() + "\r\n");
            CC_busy = false;
        }

        /// <summary>
        /// Sends the listing request; dir_wait decides when the whole listing has arrived.
        /// </summary>
        private void dir_begin()
        {
            printf("dir_begin\r\n");
            if (!serialPort1.IsOpen)
            {
                dir_end(false);
                return;
            }
            try
            {
                read_buffer = "";
                serialPort1.DiscardInBuffer();
                serialPort1.Write(Requests.PCKR_DIR.ToCharArray(), 0, Requests.PCKR_DIR.Length);
            }
            catch (Exception)
            {
                dir_end(false);
                return;
            }
            timeout = 0;
            timer = new Timer();
            timer.Interval = Requests.CMD_CHECKOUT;
            timer.Tick += this.dir_wait;
            timer.Start();
        }

        /// <summary>
        /// The listing is a header line holding the file count after STR_FILES, then one line per
        /// file; the reply is complete when it holds count + 1 line breaks, so with 2 files the
        /// handler waits for three.
        /// </summary>
        private void dir_wait(object sender, EventArgs eArgs)
        {
            printf("dir_wait\r\n");
            timeout += Requests.CMD_CHECKOUT;
            timer.Start();
            if (read_buffer.Contains("\r\n") & read_buffer.Contains(Requests.STR_FILES))
            {
                int ix_start, ix_end;
                ix_start = read_buffer.IndexOf(Requests.STR_FILES) + Requests.STR_FILES.Length;
                ix_end = read_buffer.IndexOf("\r\n");
                if ((ix_end == -1) || (ix_start == -1))
                {
                    timer.Stop();
                    dir_end(true);
                }
                else
                {
                    // The count is the text between the end of STR_FILES and the first line break.
                    num_files = Int32.Parse(read_buffer.Substring(ix_start, ix_end - ix_start));
                    // Проверяем наличие всех файлов
                    int count = 0;
                    ix_end = 0;
                    while (true)
                    {
                        try
                        {
                            ix_end = read_buffer.IndexOf("\r\n", ix_end + 1);
                        }
                        catch (Exception)
                        {
                            break;
                        }
                        if (ix_end == -1)
                            break;
                        count++;
                    }
                    // Until the line count matches, the handler keeps waiting, and only the
                    // timeout below can end it as failed.
                    if (count == (num_files + 1))
                    {
                        timer.Stop();
                        dir_end(true);
                    }
                }
            }
            if (timeout >= Requests.CMD_TIMEOUT)
            {
                timer.Stop();
                dir_end(false);
                return;
            }
        }

        /// <summary>
        /// Fills file_container from listing lines shaped "name" in quotes, then ",size,attr": the
        /// line "log.txt" in quotes followed by ",120,0" gives fname log.txt, fsize 120 and fattr
        /// 0. A malformed line fails the whole listing and leaves later entries unfilled.
        /// </summary>
        private void dir_end(bool got_answer)
        {
            printf("dir_end\r\n");
            printf("num_files=" + num_files.ToString() + "\r\n");
            if (!got_answer)
            {
                status_dir = Status.FAILED;
                CC_busy = false;
                return;
            }
            file_container = new File_container[num_files];
            // Parsing starts at the header's line break, and each search starts after the previous
            // position, so the loop moves line by line.
            int ix_start = read_buffer.IndexOf("\r\n");
            try
            {
                for (int count = 0; count < num_files; count++)
                {
                    ix_start = read_buffer.IndexOf("\"", ix_start + 1) + 1;
                    int ix_end = read_buffer.IndexOf("\"", ix_start);
                    file_container[count].fname = read_buffer.Substring(ix_start, ix_end - ix_start);
                    ix_start = read_buffer.IndexOf(",", ix_end) + 1;
                    ix_end = read_buffer.IndexOf(",", ix_start);
                    file_container[count].fsize = Int32.Parse(read_buffer.Substring(ix_start, ix_end - ix_start));
                    ix_start = ix_end + 1;
                    ix_end = read_buffer.IndexOf("\r\n", ix_start);
                    // The attribute is kept as a char and tested with bitwise & against the
                    // Attributes flags.
                    file_container[count].fattr = (char)Int32.Parse(read_buffer.Substring(ix_start, ix_end - ix_start));
                }
                status_dir = Status.DONE;
            }
            catch (Exception)
            {
                status_dir = Status.FAILED;
            }
            CC_busy = false;
        }

        /// <summary>
        /// Requests one file's content by name and stores the index in cur_file_ix for read_wait
        /// and read_end.
        /// </summary>
        private bool read_begin(int ix)
        {
            printf("read_begin\r\n");
            if (!serialPort1.IsOpen)
            {
                read_end(false);
                return false;
            }
            cur_file_ix = ix;
            string cmd = "read " + file_container[cur_file_ix].fname + "\r\n";
            try
            {
                read_buffer = "";
                serialPort1.DiscardInBuffer();
                serialPort1.Write(cmd.ToCharArray(), 0, cmd.Length);
            }
            catch (Exception)
            {
                read_end(false);
                return false;
            }
            timeout = 0;
            timer = new Timer();
            timer.Interval = Requests.CMD_CHECKOUT;
            timer.Tick += this.read_wait;
            timer.Start();
            return true;
        }

        /// <summary>
        /// The reply is either an ERROR line or PCKS_BEGIN, exactly fsize characters and PCKS_END;
        /// completion is decided by length because content may itself hold line breaks. For fsize
        /// 100 the handler waits for 100 plus both marker lengths.
        /// </summary>
        private void read_wait(object sender, EventArgs eArgs)
        {
            timeout += Requests.CMD_CHECKOUT;
            timer.Start();
            if (read_buffer.Contains("\r\n"))
            {
                if (read_buffer.Substring(0, 5).Equals("ERROR"))
                {
                    timer.Stop();
                    read_end(false);
                }
                else if ((read_buffer.Substring(0, Requests.PCKS_BEGIN.Length).Equals(Requests.PCKS_BEGIN)) &
                    (read_buffer.Length == (file_container[cur_file_ix].fsize + Requests.PCKS_BEGIN.Length + Requests.PCKS_END.Length)))
                {
                    // The content is the fsize characters after PCKS_BEGIN, with PCKS_END dropped.
                    file_container[cur_file_ix].content = read_buffer.Substring(Requests.PCKS_BEGIN.Length, file_container[cur_file_ix].fsize);
                    timer.Stop();
                    read_end(true);
                }
            }
            if (timeout >= Requests.CMD_TIMEOUT)
            {
                timer.Stop();
                read_end(false);
                return;
            }
        }

        /// <summary>
        /// status_read is what the read pass in the tick checks before moving to the next file.
        /// </summary>
        private void read_end(bool got_answer)
        {
            if (got_answer)
                status_read = Status.DONE;
            else
                status_read = Status.FAILED;
            CC_busy = false;
        }

        /// <summary>
        /// Sends a delete for the entry at ix, which del_end later removes locally.
        /// </summary>
        private void del_begin(int ix)
        {
            if (!serialPort1.IsOpen)
            {
                del_end(false);
                return;
            }
            cur_file_ix = ix;
            string cmd = "del " + file_container[cur_file_ix].fname + "\r\n";
            try
            {
                read_buffer = "";
                serialPort1.DiscardInBuffer();
                serialPort1.Write(cmd.ToCharArray(), 0, cmd.Length);
            }
            catch (Exception)
            {
                del_end(false);
                return;
            }
            timeout = 0;
            timer = new Timer();
            timer.Interval = Requests.CMD_CHECKOUT;
            timer.Tick += this.del_wait;
            timer.Start();
        }

        /// <summary>
        /// Any complete line ends the wait; del_end decides success by how the line starts.
        /// </summary>
        private void del_wait(object sender, EventArgs eArgs)
        {
            timeout += Requests.CMD_CHECKOUT;
            timer.Start();
            if (read_buffer.Contains("\r\n"))
            {
                timer.Stop();
                del_end(true);
            }
            if (timeout >= Requests.CMD_TIMEOUT)
            {
                timer.Stop();
                del_end(false);
                return;
            }
        }

        /// <summary>
        /// On an OK reply, removes the item and its temp copy, shifts later entries down, renumbers
        /// item tags and marks free space for a new query; any other reply or a timeout shows an
        /// error box.
        /// </summary>
        private void del_end(bool got_answer)
        {
            if (got_answer)
            {
                if ((read_buffer.Length >= Requests.PCKS_OK.Length) && (read_buffer.Substring(0, Requests.PCKS_OK.Length).Equals(Requests.PCKS_OK)))
                {
                    foreach (ListViewItem item in listView1.Items)
                    {
                        if ((int)item.Tag == cur_file_ix)
                        {
                            listView1.Items.Remove(item);
                        }
                    }
                    File.Delete(file_container[cur_file_ix].tempfilename);
                    // Deleting index 1 of 4: entries 2 and 3 move to 1 and 2, items tagged 2 and 3
                    // become 1 and 2, and num_files becomes 3, while slot 3 keeps a stale copy
                    // beyond the count.
                    for (int i = cur_file_ix; i < (num_files - 1); i++)
                    {
                        file_container[i].fname = file_container[i + 1].fname;
                        file_container[i].fsize = file_container[i + 1].fsize;
                        file_container[i].fattr = file_container[i + 1].fattr;
                        file_container[i].content = file_container[i + 1].content;
                        file_container[i].tempfilename = file_container[i + 1].tempfilename;
                        foreach (ListViewItem item in listView1.Items)
                        {
                            if ((int)item.Tag == (i + 1))
                            {
                                item.Tag = i;
                            }
                        }
                    }
                    num_files--;
                    // Zeroed sizes and a NONE free status make the next tick ask the device for
                    // space again.
                    space_occupied = 0;
                    space_total = 0;
                    status_free = Status.NONE;
                    status_del = Status.DONE;
                }
                else
                {
                    if ((read_buffer.Length >= 5) && (read_buffer.Substring(0, 5).Equals("ERROR")))
                    {
                        status_del = Status.FAILED;
                    }
                    else
                        status_del = Status.FAILED;
                }
            }
            else
                status_del = Status.FAILED;
            if (status_del == Status.FAILED)
                MessageBox.Show("Ошибка удаления файла!", "Ошибка!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            CC_busy = false;
        }

        /// <summary>
        /// Sends an attr command with AM_WRO added to the current attribute; the | of the flags
        /// yields an int, so ToString writes the combined value as a decimal number.
        /// </summary>
        private void lock_begin(int ix)
        {
            if (!serialPort1.IsOpen)
            {
                lock_end(false);
                return;
            }
            cur_file_ix = ix;
            string cmd = "attr " + file_container[cur_file_ix].fname + "," + 
                (file_container[cur_file_ix].fattr | Attributes.AM_WRO).ToString() + "\r\n";
            try
            {
                read_buffer = "";
                serialPort1.DiscardInBuffer();
                serialPort1.Write(cmd.ToCharArray(), 0, cmd.Length);
            }
            catch (Exception)
            {
                lock_end(false);
                return;
            }
            timeout = 0;
            timer = new Timer();
            timer.Interval = Requests.CMD_CHECKOUT;
            timer.Tick += this.lock_wait;
            timer.Start();
        }

        /// <summary>
        /// Any complete line ends the wait; lock_end decides by the start of the line.
        /// </summary>
        private void lock_wait(object sender, EventArgs eArgs)
        {
            timeout += Requests.CMD_CHECKOUT;
            timer.Start();
            if (read_buffer.Contains("\r\n"))
            {
                timer.Stop();
                lock_end(true);
            }
            if (timeout >= Requests.CMD_TIMEOUT)
            {
                timer.Stop();
                lock_end(false);
                return;
            }
        }

        /// <summary>
        /// On OK the local flag is set, the content dropped since the read pass treats such files
        /// as unreadable, and the list redrawn with the new icon and an empty temp copy.
        /// </summary>
        private void lock_end(bool got_answer)
        {
            if (got_answer)
            {
                if ((read_buffer.Length >= Requests.PCKS_OK.Length) && (read_buffer.Substring(0, Requests.PCKS_OK.Length).Equals(Requests.PCKS_OK)))
                {
                    file_container[cur_file_ix].fattr = (char)(file_container[cur_file_ix].fattr | Attributes.AM_WRO);
                    file_container[cur_file_ix].content = null;
                    Draw_files_in_ListView();
                    status_lock = Status.DONE;
                }
                else
                {
                    if ((read_buffer.Length >= 5) && (read_buffer.Substring(0, 5).Equals("ERROR")))
                    {
                        status_lock = Status.FAILED;
                    }
                    else
                        status_lock = Status.FAILED;
                }
            }
            else
                status_lock = Status.FAILED;
            if (status_lock == Status.FAILED)
                MessageBox.Show("Ошибка при изменении атрибутов файла!", "Ошибка!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            CC_busy = false;
        }

        /// <summary>
        /// Sends the write header with name and length; the data follows in blocks, each sent after
        /// an OK reply.
        /// </summary>
        private void write_begin()
        {
            printf("write_begin\r\n");
            if (!serialPort1.IsOpen)
            {
                write_end(false);
                return;
            }
            string cmd = "write " + write_filename + "," + write_buffer.Length.ToString() + ",0\r\n";
            try
            {
                read_buffer = "";
                serialPort1.DiscardInBuffer();
                serialPort1.Write(cmd.ToCharArray(), 0, cmd.Length);
            }
            catch (Exception)
            {
                write_end(false);
                return;
            }
            timeout = 0;
            timer = new Timer();
            timer.Interval = Requests.CMD_CHECKOUT;
            timer.Tick += this.write_wait;
            timer.Start();
        }

        /// <summary>
        /// Each OK line either sends the next block or, once all is sent, finishes; with 1200
        /// characters and 512-character blocks it sends 512, 512 and 176, and the fourth OK ends
        /// the upload.
        /// </summary>
        private void write_wait(object sender, EventArgs eArgs)
        {
            timeout += Requests.CMD_CHECKOUT;
            timer.Start();
            // The percentage is integer arithmetic: 512 of 1200 sent shows 100 * 512 / 1200 = 42.
            Marque_Show("Запись \"" + write_filename + "\"... (" + (100 * write_pointer / write_buffer.Length).ToString() + "%)");
            if (read_buffer.Contains("\r\n"))
            {
                if ((read_buffer.Length >= Requests.PCKS_OK.Length) && (read_buffer.Substring(0, Requests.PCKS_OK.Length) == Requests.PCKS_OK))
                {
                    // Cleared so the next OK is found in fresh data.
                    read_buffer = "";
                    if (write_pointer >= write_buffer.Length)
                    {
                        timer.Stop();
                        write_end(true);
                    }
                    else
                    {
                        if ((write_pointer + Requests.USB_WRITE_BLOCK_SIZE) <= write_buffer.Length)
                        {
                            printf("\nSendind 512 bytes");
                            printf(write_buffer.Substring(write_pointer, Requests.USB_WRITE_BLOCK_SIZE));
                            serialPort1.Write(write_buffer.Substring(write_pointer, Requests.USB_WRITE_BLOCK_SIZE).ToCharArray(), 0, Requests.USB_WRITE_BLOCK_SIZE);
                            write_pointer += Requests.USB_WRITE_BLOCK_SIZE;
                        }
                        else
                        {
                            printf("\nSendind rest bytes");
                            serialPort1.Write(write_buffer.Substring(write_pointer, write_buffer.Length - write_pointer).ToCharArray(), 0, write_buffer.Length - write_pointer);
                            write_pointer = write_buffer.Length;
                        }
                    }
                }
                else
                {
                    // An ERROR line ends the upload; any other line is ignored and waiting goes
                    // on.
                    if ((read_buffer.Length >= 5) && (read_buffer.Substring(0, 5) == "ERROR"))
                    {
                        timer.Stop();
                        write_end(false);
                    }
                }
            }
            if (timeout >= Requests.CMD_TIMEOUT)
            {
                timer.Stop();
                write_end(false);
                return;
            }
        }

        /// <summary>
        /// On success appends an entry for the uploaded file with no flags and its text as content,
        /// redraws the list and marks free space for a new query.
        /// </summary>
        private void write_end(bool got_answer)
        {
            printf("write_end\r\n");
            if (got_answer)
            {
                num_files++;
                int ix = num_files - 1;
                File_container[] temp = new File_container[num_files];
                // The old count, num_files - 1, of entries is copied into an array one longer, and
                // the new entry fills the last slot.
                Array.Copy(file_container, temp, num_files - 1);
                file_container = temp;
                file_container[ix].fname = write_filename;
                file_container[ix].fsize = write_buffer.Length;
                file_container[ix].fattr = (char)0;
                file_container[ix].content = write_buffer;
                Draw_files_in_ListView();
                space_occupied = 0;
                space_total = 0;
                status_free = Status.NONE;
                status_write = Status.DONE;
            }
            else
            {
                status_write = Status.FAILED;
            }
            if (status_write == Status.FAILED)
                MessageBox.Show("Ошибка записи файла!", "Ошибка!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            Marque_Hide();
            CC_busy = false;
        }

        /// <summary>
        /// Makes sure the port is open and reports whether it is; each path clears CC_busy because
        /// the tick calls it as its whole step.
        /// </summary>
        private bool check_terminal()
        {
            if (serialPort1.IsOpen)
            {
                CC_busy = false;
                return true;
            }
            string COM_name;

            if ((ChosenComPortName == null) || (ChosenComPortName.Equals("")))
            {
                try
                {
                    // SERIALCOMM maps device names to COM port names; the value for
                    // \Device\USBSER000 names the port of a device on the Windows USB serial
                    // driver. A missing key or value makes the chain throw, which counts as no
                    // device found.
                    using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey("HARDWARE\\DEVICEMAP\\SERIALCOMM\\"))
                    {
                        COM_name = regKey.GetValue("\\Device\\USBSER000").ToString();
                    }
                }
                catch (Exception)
                {
                    CC_busy = false;
                    return false;
                }
            }
            else
            {
                COM_name = ChosenComPortName;
            }
            serialPort1.PortName = COM_name;
            try
            {
                serialPort1.Open();
            }
            catch (Exception)
            {
                CC_busy = false;
                return false;
            }
            
            CC_busy = false;
            return true;
        }

        /// <summary>
        /// Disables the list and both context menus while device work is pending; Unfreeze reverses
        /// it.
        /// </summary>
        private void Freeze()
        {
            listView1.Enabled = false;
            contextMenuStrip1.Enabled = false;
            contextMenuStrip2.Enabled = false;
        }

        private void Unfreeze()
        {
            listView1.Enabled = true;
            contextMenuStrip1.Enabled = true;
            contextMenuStrip2.Enabled = true;
        }


        /// <summary>
        /// Rebuilds the list and the temp copies from the first num_files entries; every old temp
        /// file is deleted first so FileMode.CreateNew below finds no leftover copy.
        /// </summary>
        private void Draw_files_in_ListView()
        {
            foreach (string x in Directory.GetFiles(temp_folder))
                File.Delete(x);
            foreach (ListViewItem x in listView1.Items)
                listView1.Items.Remove(x);
            for (int i = 0; i < num_files; i++)
            {
                int icon_ix = 0;
                // Icon index: both flags 3, AM_WRO only 1, AM_RDO only 2, none 0, matching the
                // image order set in Form1_Load.
                if (((file_container[i].fattr & Attributes.AM_WRO) == Attributes.AM_WRO) & ((file_container[i].fattr & Attributes.AM_RDO) == Attributes.AM_RDO))
                    icon_ix = 3;
                else if (((file_container[i].fattr & Attributes.AM_WRO) == Attributes.AM_WRO))
                    icon_ix = 1;
                else if (((file_container[i].fattr & Attributes.AM_RDO) == Attributes.AM_RDO))
                    icon_ix = 2;
                else
                    icon_ix = 0;
                ListViewItem item = new ListViewItem(file_container[i].fname, icon_ix);
                // The tag is the entry's index, which del_end renumbers when an earlier entry is
                // removed.
                item.Tag = i;
                item.ToolTipText = file_container[i].fname + "\r\n";
                item.ToolTipText += "Размер: " + file_container[i].fsize + " байт";
                if ((file_container[i].fattr & Attributes.AM_RDO) == Attributes.AM_RDO)
                    item.ToolTipText += "\r\nСистемный файл.";
                if ((file_container[i].fattr & Attributes.AM_WRO) == Attributes.AM_WRO)
                    item.ToolTipText += "\r\nЗащищён от чтения!";
                listView1.Items.Add(item);
                // A ppd_keys.dat without AM_WRO is queued for read-protection, which the tick
                // carries out once it is idle again.
                if (file_container[i].fname.Equals("ppd_keys.dat"))
                {
                    if ((file_container[i].fattr & Attributes.AM_WRO) != Attributes.AM_WRO)
                        FilesToLock.Add(item);
                }
                // A device name is used as a temp file name only if it resolves directly inside
                // the temp folder; a name such as one containing "..\" gets no copy and a null
                // tempfilename.
                string tempPath = Path.GetFullPath(Path.Combine(temp_folder, file_container[i].fname));
                string tempDir = Path.GetFullPath(temp_folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                if (!string.Equals(Path.GetDirectoryName(tempPath), tempDir, StringComparison.OrdinalIgnoreCase))
                {
                    file_container[i].tempfilename = null;
                    continue;
                }
                file_container[i].tempfilename = tempPath;
                
                // Read-protected entries have no content, so their copy is written empty.
                using (FileStream fileStream = new FileStream(file_container[i].tempfilename, FileMode.CreateNew))
                {
                    
                    using (StreamWriter sw = new StreamWriter(fileStream, Encoding.Default))
                    {
                        sw.Write(file_container[i].content);
                        sw.Flush();
                    }
                }
            }
        }

        /// <summary>
        /// Opens each selected temp copy with its associated program, falling back to Notepad; a
        /// read-protected item ends the loop, so selected items after it are not opened.
        /// </summary>
        private void mnuOpen_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in listView1.SelectedItems)
            {
                if ((file_container[(int)item.Tag].fattr & Attributes.AM_WRO) > 0)
                {
                    return;
                }
                try
                {
                    System.Diagnostics.Process.Start(file_container[(int)item.Tag].tempfilename);
                }
                catch (System.Exception)
                {
                    try
                    {
                        System.Diagnostics.Process.Start("notepad.exe", file_container[(int)item.Tag].tempfilename);
                    }
                    catch
                    { }
                }
            }
        }

        /// <summary>
        /// Same as mnuOpen_Click but opens each copy in Notepad directly.
        /// </summary>
        private void mnuOpenInNotepad_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in listView1.SelectedItems)
            {
                if ((file_container[(int)item.Tag].fattr & Attributes.AM_WRO) > 0)
                {
                    return;
                }
                try
                {
                    System.Diagnostics.Process.Start("notepad.exe", file_container[(int)item.Tag].tempfilename);
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Arms a delete for one queued item after confirmation; AM_RDO items are skipped without a
        /// message, YesToAll suppresses the prompt for the rest of the batch and Cancel empties the
        /// remaining queue.
        /// </summary>
        private void CatchOneFileToDelete(ListViewItem LVI)
        {
            if ((file_container[(int)LVI.Tag].fattr & Attributes.AM_RDO) > 0)
            {
                CC_busy = false;
                return;
            }
            if (!YesForAllFiles)
            {
                MemoryBoxResult result = memoryBox.ShowMemoryDialog("Вы действительно хотите удалить файл \"" + file_container[(int)LVI.Tag].fname + "\"?", "Подтверждение удаления");
                if (result == MemoryBoxResult.No)
                {
                    CC_busy = false;
                    return;
                }
                if (result == MemoryBoxResult.YesToAll)
                    YesForAllFiles = true;
                else if (result == MemoryBoxResult.Cancel)
                {
                    CC_busy = false;
                    FilesToDelete.Clear();
                    return;
                }
            }
            // The index and the NONE status are all the delete stage needs; it sends the command
            // on the next tick.
            cur_file_ix = (int)LVI.Tag;
            status_del = Status.NONE;
            Freeze();
            this.CC_busy = false;
        }

        /// <summary>
        /// Only queues the selection; the tick asks about and deletes one item per pass.
        /// </summary>
        private void mnuDeleteFile_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in listView1.SelectedItems)
                FilesToDelete.Add(item);
            YesForAllFiles = false;
        }

        private void CatchOneFileToLock(ListViewItem LVI)
        {
            // A queued item may be left from an earlier drawing of the list, and an upload or a
            // delete since then may have shifted the entries, so the entry is found by its name.
            cur_file_ix = Array.FindIndex(file_container, 0, num_files, x => x.fname == LVI.Text);
            // A name no longer in the listing drops the item without arming anything.
            if (cur_file_ix < 0)
            {
                CC_busy = false;
                return;
            }
            status_lock = Status.NONE;
            Freeze();
            CC_busy = false;
        }

        /// <summary>
        /// Only queues the selection; the tick protects one item per pass.
        /// </summary>
        private void mnuMakeWriteOnly_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in listView1.SelectedItems)
                FilesToLock.Add(item);
            YesForAllFiles = false;
        }

        private void mnuCopy_Click(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count == 0) return;
            string[] fileNames = new string[listView1.SelectedItems.Count];
            int i = 0;
            foreach (ListViewItem item in listView1.SelectedItems)
            {
                int ix = (int)item.Tag;
                // As in a drag, read-protected files are left out.
                if ((file_container[ix].fattr & Attributes.AM_WRO) > 0)
                    continue;
                fileNames[i++] = file_container[ix].tempfilename;
            }
            if (i == 0) return;
            // Trims slots left unused by skipped items: three selected with one protected gives
            // two names.
            Array.Resize(ref fileNames, i);
            // Passing true keeps the data on the clipboard after the program exits.
            Clipboard.SetDataObject(new DataObject(DataFormats.FileDrop, fileNames), true);
        }

        /// <summary>
        /// SerialPort raises this on a worker thread; ReadExisting decodes with the port's
        /// Encoding.Default, and zeroing timeout restarts the silence count of the waiting command.
        /// </summary>
        private void serialPort1_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            timeout = 0;
            read_buffer += serialPort1.ReadExisting();
        }


        /// <summary>
        /// Switches to large icons and moves the tick between the two view items.
        /// </summary>
        private void mnuBigImages_Click(object sender, EventArgs e)
        {
            mnuSmallImages.Checked = false;
            mnuBigImages.Checked = true;
            listView1.View = View.LargeIcon;
        }

        /// <summary>
        /// Switches to list view with small icons.
        /// </summary>
        private void mnuSmallImages_Click(object sender, EventArgs e)
        {
            mnuSmallImages.Checked = true;
            mnuBigImages.Checked = false;
            listView1.View = View.List;
        }

        private void mnuAbout_Click(object sender, EventArgs e)
        {
            MessageBox.Show(this.Text + "\n\n(c) Drarovo, 2009-2011", "О программе...", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Clicking the space label opens the same menu as its right-click.
        /// </summary>
        private void lblSpace_Click(object sender, EventArgs e)
        {
            contextMenuStrip2.Show(System.Windows.Forms.Cursor.Position);
        }

        /// <summary>
        /// Queues clipboard file paths for upload in the same way as a drop.
        /// </summary>
        private void mnuPaste_Click(object sender, EventArgs e)
        {
            IDataObject data = Clipboard.GetDataObject();

            if (!data.GetDataPresent(DataFormats.FileDrop)) return;

            string[] fileNames = (string[])data.GetData(DataFormats.FileDrop);
            foreach (string fileLoc in fileNames)
                FilesToWrite.Add(fileLoc);
            YesForAllFiles = false;
            this.Activate();
        }

        /// <summary>
        /// Paste is enabled only while the clipboard holds a file drop.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            IDataObject data = Clipboard.GetDataObject();
            if (data.GetDataPresent(DataFormats.FileDrop))
                mnuPaste.Enabled = true;
            else
                mnuPaste.Enabled = false;
        }
        
        private void Command_centre_Tick(object sender, EventArgs e)
        {
            // Mono never raises DataReceived on Linux, so the tick hands received bytes over.
            if (Type.GetType("Mono.Runtime") != null)
            {
                try
                {
                    if (serialPort1.IsOpen && (serialPort1.BytesToRead > 0))
                        serialPort1_DataReceived(serialPort1, null);
                }
                catch (Exception)
                { }
            }
            // A step still waiting for its reply holds CC_busy, so the tick returns without
            // starting anything.
            if (CC_busy) return;
            CC_busy = true;

            if (status_hello == Status.DONE)
                Show_Online();
            else
                Show_Offline();

            // Port closed: clear the view, reset every connection and listing stage and try to
            // open the port; on success the next tick begins with hello. The second menu stays
            // usable so a port can be picked.
            if (!serialPort1.IsOpen)
            {
                contextMenuStrip2.Enabled = true;
                
                foreach (string x in Directory.GetFiles(temp_folder))
                    File.Delete(x);
                foreach (ListViewItem x in listView1.Items)
                    listView1.Items.Remove(x);
                status_hello = Status.NONE;
                status_free = Status.NONE;
                status_dir = Status.NONE;
                status_read = Status.NONE;
                status_read_all = Status.NONE;
                Marque_Show("Поиск устройства...");
                if (!check_terminal())
                    Show_Offline();
                return;
            }
            // Hello stage; a FAILED hello is reset to NONE and the guard released, so it is
            // retried on the following tick.
            if (status_hello != Status.DONE)
            {
                Freeze();
                Marque_Show("Подключение...");

                if ((status_hello & Status.BUSY) == Status.BUSY)
                    return;
                if (status_hello == Status.FAILED)
                {
                    status_hello = Status.NONE;
                    CC_busy = false;
                    return;
                }

                status_hello = Status.BUSY | Status.NONE;
                hello_begin();
                return;
            }
            // Free-space stage, asked once per connection and again after uploads and deletes.
            if (status_free != Status.DONE)
            {
                if (status_free == Status.NONE)
                {
                    space_occupied = 0;
                    space_total = 0;
                }
                if ((status_free & Status.BUSY) == Status.BUSY)
                    return;

                status_free = Status.BUSY | Status.NONE;
                free_begin();
                return;
            }
            // progressBar1 runs to 1000, so 120 of 2048 kilobytes gives 1000 * 120 / 2048 = 58 and
            // the label "120kb/2048kb".
            if (space_total != 0)
            {
                progressBar1.Value = 1000 * space_occupied / space_total;
                lblSpace.Text = space_occupied.ToString() + "kb/" + space_total.ToString() + "kb";
            }
            else
            {
                progressBar1.Value = 0;
                lblSpace.Text = "";
            }

            // Listing stage; its result sizes file_container and sets num_files.
            if (status_dir != Status.DONE)
            {
                Marque_Show("Сканирование...");
                if ((status_dir & Status.BUSY) == Status.BUSY)
                    return;

                status_dir = Status.BUSY | Status.NONE;
                dir_begin();
                return;
            }
            // Read pass, one file per step: NONE restarts the cursor at 0, BUSY keeps it between
            // ticks, and files with AM_WRO are marked read without asking the device.
            if (status_read_all != Status.DONE)
            {
                Marque_Show("Чтение файлов...");
                if (status_read_all == Status.NONE)
                {
                    cur_file_ix = 0;
                }
                status_read_all = Status.BUSY;
                // An empty listing has no file to read, so the pass ends at once.
                if ((status_read != Status.DONE) && (cur_file_ix < num_files))
                {
                    if ((status_read & Status.BUSY) == Status.BUSY)
                        return;
                    status_read = Status.BUSY | Status.NONE;
                    if (((file_container[cur_file_ix].fattr & Attributes.AM_WRO) == Attributes.AM_WRO))
                    {
                        status_read = Status.DONE;
                    }
                    else
                    {
                        read_begin(cur_file_ix);
                        return;
                    }
                }

                // Advances the cursor after each finished file; with 3 files it reads 0, 1 and 2,
                // then marks the pass done at 2 and draws the list.
                if (cur_file_ix < (num_files - 1))
                {
                    cur_file_ix++;
                    status_read = Status.NONE;
                    CC_busy = false;
                    return;
                }
                else
                {
                    status_read_all = Status.DONE;
                    Draw_files_in_ListView();
                }
            }
            // Delete stage, armed by CatchOneFileToDelete or the key-loader queue, acting on
            // cur_file_ix.
            if (status_del < 0)
            {
                Marque_Show("Удаление...");
                if ((status_del & Status.BUSY) == Status.BUSY)
                    return;
                status_del = Status.BUSY | Status.NONE;
                del_begin(cur_file_ix);
                return;
            }
            // Lock stage, armed by CatchOneFileToLock or the key-loader queue, acting on
            // cur_file_ix.
            if (status_lock < 0)
            {
                Marque_Show("Изменение атрибутов...");
                if ((status_lock & Status.BUSY) == Status.BUSY)
                    return;
                status_lock = Status.BUSY | Status.NONE;
                lock_begin(cur_file_ix);
                return;
            }
            // Write stage, armed by CatchOneFileToWrite.
            if (status_write < 0)
            {
                Marque_Show("Запись...");
                if ((status_write & Status.BUSY) == Status.BUSY)
                    return;
                status_write = Status.BUSY | Status.NONE;
                write_begin();
                return;
            }

            // Queues are served one entry per tick, in this order; the Count check before removing
            // is needed because CatchOneFileToDelete empties its queue on Cancel.
            if (FilesToWrite.Count > 0)
            {
                CatchOneFileToWrite((String)FilesToWrite[0]);
                if (FilesToWrite.Count > 0)
                    FilesToWrite.Remove(FilesToWrite[0]);
                return;
            }

            if (FilesToDelete.Count > 0)
            {
                CatchOneFileToDelete((ListViewItem)FilesToDelete[0]);
                if (FilesToDelete.Count > 0)
                    FilesToDelete.Remove(FilesToDelete[0]);
                return;
            }

            // A matching name arms a delete and returns; a name with no match is dropped and the
            // tick goes on to the next queue in the same pass.
            if (FilesToDeleteFromKeyLoader.Count > 0)
            {
                Console.WriteLine("#2");
                String fname = (String)FilesToDeleteFromKeyLoader[0];
                for (int i = 0; i < file_container.Length; i++)
                {
                    if ( file_container[i].fname.Equals(fname) )
                    {
                        Console.WriteLine("#3");
                        cur_file_ix = i;
                        status_del = Status.NONE;
                        Freeze();
                        CC_busy = false;
                        if (FilesToDeleteFromKeyLoader.Count > 0)
                           
                            FilesToDeleteFromKeyLoader.Remove(FilesToDeleteFromKeyLoader[0]);
                        return;
                    }
                }

                if (FilesToDeleteFromKeyLoader.Count > 0)
                    FilesToDeleteFromKeyLoader.Remove(FilesToDeleteFromKeyLoader[0]);
            }


            // Same lookup as the delete queue above, but arming the lock stage.
            if (FilesToLockFromKeyLoader.Count > 0)
            {
                String fname = (String)FilesToLockFromKeyLoader[0];
                for (int i = 0; i < file_container.Length; i++)
                {
                    if (file_container[i].fname.Equals(fname))
                    {
                        cur_file_ix = i;
                        status_lock = Status.NONE;
                        Freeze();
                        CC_busy = false;
                        if (FilesToLockFromKeyLoader.Count > 0)
                           
                            FilesToLockFromKeyLoader.Remove(FilesToLockFromKeyLoader[0]);
                        return;
                    }
                }

                if (FilesToLockFromKeyLoader.Count > 0)
                    FilesToLockFromKeyLoader.Remove(FilesToLockFromKeyLoader[0]);
            }



            // Items queued from the menu or by Draw_files_in_ListView for ppd_keys.dat.
            if (FilesToLock.Count > 0)
            {
                CatchOneFileToLock((ListViewItem)FilesToLock[0]);
                if (FilesToLock.Count > 0)
                    FilesToLock.Remove(FilesToLock[0]);
                return;
            }

            // The device's exit reply runs the closing cleanup, which also closes the port, so the
            // next tick starts reconnecting.
            if (read_buffer.Contains(Requests.PCKS_ZENVIRIX_EXIT))
            {
                Form1_FormClosed(null, null);
                Marque_Hide();
                CC_busy = false;
                return;
            }
            Unfreeze();
            Marque_Hide();
            CC_busy = false;
            Form1_FormClosed(null, null);
            this.Dispose();
        }
    }
}

/*
 * Reads key_list.dat when the form loads, then XOR-decrypts it with the typed password on every
 * password change until the decrypted text starts with the signature. Once it does, the rows are
 * parsed into serial/TID/key entries, and their serials become the autocomplete list of the serial
 * box. The Load button validates the fields and builds ini-style text. It writes that text to
 * ppd_keys.dat (with the chosen row appended) or to ppd.ini in a UNIDEX folder under the temp
 * path. It then disables the inputs and creates Form1, handing it the file path, the COM port and
 * the file lists. Form1's status text is mirrored here, and when Form1 is disposed the inputs come
 * back and ppd.ini is deleted.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.IO.Ports;



namespace DalmeTo
{
    public partial class KeyLoader : Form
    {
        /// <summary>
        /// Relative name, so it is looked up in the process's current working directory.
        /// </summary>
        private const string KeyListFileName = "key_list.dat";
        /// <summary>
        /// A decryption counts as correct only when the decrypted text begins with these
        /// characters; they are removed before the rows are parsed.
        /// </summary>
        private const string TEST_STRING = "UNISYSTEM"; //подпись содержимого файла key_list.dat. она содержится на первых позициях - типа пароль откр таблицы	
        private const string UNIDEX_FOLDER_NAME = "UNIDEX";

        /// <summary>
        /// Stays null when the file is missing, and TryParseCodeTable treats that as nothing to
        /// decrypt.
        /// </summary>
        private string crypted_buffer;	//буфер зашифрованного содержимого файла key_list
        private string CodeTable;	//буфер расшифрованной (с паролем) таблицы

        /// <summary>
        /// Null means automatic; otherwise it holds the Tag of a menu item such as "COM3". It is
        /// passed to Form1 unchanged.
        /// </summary>
        private string KeyLoader_ChosenComPortName; //выбранный COM-порт

        /// <summary>
        /// Replaced by a new Form1 on each Load click; ChangeLabel and frm_Disposed react to its
        /// events.
        /// </summary>
        private Form1 frm; //форма для загрузки ключа в терминал

        /// <summary>
        /// If the file is missing, crypted_buffer stays null and the password box is disabled, so
        /// the table stays empty and btnLoad_Click takes the ppd.ini branch.
        /// </summary>
        void TryLoad()	//пробуем считать файл
        {
            if (!File.Exists(KeyListFileName))
            {
                MessageBox.Show("Файл " + KeyListFileName + " не найден!", "Внимание!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                lblStatus.Text = "Файл " + KeyListFileName + " не найден!";
                txtPassw.Enabled = false;
                return;
            }
            // Reads with the system ANSI code page and without BOM detection, so any BOM bytes
            // stay in the buffer and are XORed like the rest.
            using (StreamReader sr = new StreamReader(KeyListFileName, Encoding.Default, false))
            {
                crypted_buffer = sr.ReadToEnd();
            }
        }

        /// <summary>
        /// ASCIIEncoding replaces every character above 0x7F with '?', so non-ASCII characters in
        /// the file or the password become byte 63 before the XOR.
        /// </summary>
        public static byte[] StrToByteArray(string str)
        {
            ASCIIEncoding encoding = new ASCIIEncoding();
            return encoding.GetBytes(str);
        }

        /// <summary>
        /// Runs at load and again on every keystroke in the password box.
        /// </summary>
        void TryParseCodeTable() //расшифровываем таблицу
        {
            if (crypted_buffer == null) return;
            byte[] passw = StrToByteArray(txtPassw.Text); //пароль для расшифровки таблицы
            int passw_length = passw.Length;
            // An empty password returns here, before it could be used as a zero-length key in the
            // loop.
            if (passw_length == 0) return;
            byte[] keystr = StrToByteArray(crypted_buffer); //Шифрованный текст
            int current_passw_pos = 0;
            int i;
            // Repeating-key XOR. With password "ab" (0x61, 0x62), byte 0 is XORed with 0x61, byte
            // 1 with 0x62, and byte 2 with 0x61 again.
            for (i = 0; i < keystr.Length; i++) //крутим в цикле шифрованный текст
            { 
                keystr[i] ^= passw[current_passw_pos]; //к каждой цифре шифрованного текста применяем очередной символ пароля
                current_passw_pos++; //переходим к следующему посимвольному паролю
                if (current_passw_pos == passw_length) current_passw_pos = 0; //закольцовываем пароль.
            }            
            // Bytes above 0x7F that result from the XOR decode to '?'.
            CodeTable = Encoding.ASCII.GetString(keystr); //Расшифрованный текст

            // With a wrong password the method returns here, leaving the controls as they are so
            // the user can keep typing.
            if (!CodeTable.Substring(0, TEST_STRING.Length).Equals(TEST_STRING)) return; //это регион проверки достоверности расшифровки
            // Disabling the box stops further TextChanged re-parses after a successful decryption.
            txtPassw.Enabled = false;
            txtSerial.Enabled = true;
            txtSerial.Focus();
            CodeTable = CodeTable.Substring(TEST_STRING.Length); //cтирает UNISYSTEM и начинает разбирать содержимое таблицы (имя, тид, ключ)

            CodeTableClass CTR; //таблица расшифровки
            // index marks the start of the current field and index_end the delimiter that ends it;
            // both move forward through the whole table.
            int index = 0;
            int index_end = 0;
            // The loop ends only through its breaks. Rows have the form serial TAB tid TAB key LF.
            // Example "A1\t7\tK9\n": the first tab is at 2, so Serial is "A1"; the second tab is
            // at 4, so TID is Substring(3,1), "7"; LF is at 7, so TKEY is Substring(5,2), "K9";
            // the next row starts at 8. A final row without LF is dropped.
            while (CodeTable != null)
            {
                CTR = new CodeTableClass(); //таблица расшифровки
                index_end = CodeTable.IndexOf("\t", index);
                if (index_end == -1) break;
                CTR.Serial = CodeTable.Substring(index, index_end - index);
                index = CodeTable.IndexOf("\t", index_end + 1);
                if (index == -1) break;
                index_end++;
                CTR.TID = CodeTable.Substring(index_end, index - index_end);
                index_end = CodeTable.IndexOf("\n", index);
                if (index_end == -1) break;
                index++;
                CTR.TKEY = CodeTable.Substring(index, index_end - index);
                index = index_end + 1;
                CodeTableArray.Add(CTR);
            }
            AutoCompleteStringCollection serials_source = new AutoCompleteStringCollection();
            foreach (CodeTableClass x in CodeTableArray) serials_source.Add(x.Serial);
            // If no rows were parsed the source is left empty; Unfreeze relies on that to
            // re-enable the password box.
            if (serials_source.Count > 0) txtSerial.AutoCompleteCustomSource = serials_source; 
        }	//Serial, TID, TKEY

        /// <summary>
        /// Holds CodeTableClass rows; when it is empty, btnLoad_Click writes ppd.ini instead of
        /// ppd_keys.dat.
        /// </summary>
        ArrayList CodeTableArray = new ArrayList(); //таблица расшифровки

        public KeyLoader() //конструктор формы KeyLoader
        {
            InitializeComponent();
        }

        private void KeyLoader_Load(object sender, EventArgs e) //событие: при запуске формы KeyLoader
        {
            // Adds COM1 to COM32 after the Auto item; each Tag holds the port name that
            // Chosen_ComPort reads.
            for (int i = 1; i <= 32; i++)
            {
                ToolStripMenuItem menuitem = new ToolStripMenuItem();
                menuitem.Text = "COM" + i;
                menuitem.Tag = "COM" + i;
                menuitem.Click += new EventHandler(this.Chosen_ComPort);
                mnuKeyloaderChooseCOMport.Items.Add(menuitem);
            }
            TryLoad();
            // With the designer's empty password this stops at the length check; real decryption
            // happens through txtPassw_TextChanged.
            if (crypted_buffer != null) TryParseCodeTable();
        }

        private void btnLoad_Click(object sender, EventArgs e) //событие: нажатие кнопки Загрузить
        {
            Console.WriteLine("btnLoad_Click");

            //при нажатии кнопки сначала убираем пробелы по краям введенных данных
            txtURL.Text = txtURL.Text.Trim();    
            // The trimmed values are written back to the boxes, so the checks and the written file
            // both use them.
            txtPort.Text = txtPort.Text.Trim();	
            txtRepeats.Text = txtRepeats.Text.Trim();   
            txtEKKApassw.Text = txtEKKApassw.Text.Trim();
            cmbEKKAspeed.Text = cmbEKKAspeed.Text.Trim();
            if (txtURL.Text.Length == 0)
            {
                MessageBox.Show("Введите URL сервера!", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (txtPort.Text.Length == 0)
            {
                MessageBox.Show("Введите порт!", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (txtRepeats.Text.Length == 0)
            {
                MessageBox.Show("Введите количество повторов!", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            int txtRepeats_value;
            if (!int.TryParse(txtRepeats.Text, out txtRepeats_value) || (txtRepeats_value < 1) || (txtRepeats_value > 99))
            {
                MessageBox.Show("Количество повторов должно быть в диапазоне от 1 до 99!", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            int baudrate;
            // The speed must parse and divide evenly by 4800. For example, 38400 is 8 × 4800 and
            // passes, while 10000 leaves 400 and is rejected.
            if (!int.TryParse(cmbEKKAspeed.Text, out baudrate) || (baudrate % 4800 > 0))
            {
                MessageBox.Show("Плохая скорость COM-порта ЭККА!", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            string passw = txtEKKApassw.Text;
            // "12321" becomes "12321=", written as "ecr_password=A12321="; an empty password gives
            // "ecr_password=A".
            if (passw.Length > 0) passw += "=";

            string path, ppd_keys_content;
            string ppd_content = "[PPD]\nurl=" + txtURL.Text + "\nport=" + txtPort.Text + "\necr_password=A" + passw + "\necr_baudrate=O" + cmbEKKAspeed.Text + "\ntry_send=" + txtRepeats_value.ToString() + "\ntype_ekka=-1\nauto_scr=name.scr\ntimeout_auto_scr=600\nauto_scr_enable=0\n";
            // A parsed table requires a serial and adds name, tid and key to the text; without a
            // table only the common settings go to ppd.ini.
            if (CodeTableArray.Count != 0) //Если таблица имеется
            {
                if (txtSerial.Text.Length == 0) //если в текстбоксе сириал нет ничего
                {
                    MessageBox.Show("Введите имя модема/терминала!", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                CodeTableClass CT = null; //элемент массива
                foreach (CodeTableClass x in CodeTableArray) //ищем по циклу введенный серийный номер в массиве
                {
                    // Exact, case-sensitive match; if serials repeat, the first row wins.
                    if (txtSerial.Text.Equals(x.Serial))
                    {
                        CT = x;
                        break;
                    }
                }
                if (CT == null)
                {
                    MessageBox.Show("Серийный номер не найден!", "Ошибка!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                //ВЫЩИТЫВАЕМ И ФОРМИРУЕМ КОНТЕНТ. в переменную ppd_keys_content записывается контент ppd_keys.dat, который будет сохранен в temp-папку
                ppd_keys_content = ppd_content + "name=" + txtSerial.Text + "\ntid=" + CT.TID + "\nkey=" + CT.TKEY + "\n";
                string tempFolder = Path.Combine(Path.GetTempPath(), UNIDEX_FOLDER_NAME); //[user]\\Temp-папка
                if (!Directory.Exists(tempFolder))
                {
                    Directory.CreateDirectory(tempFolder);
                }
                path = Path.Combine(tempFolder, "ppd_keys.dat"); //создаем в temp-папке файл в ppd_keys.dat
                // The old file is deleted first because FileMode.CreateNew throws when the file
                // already exists.
                if (File.Exists(path))
                {
                    File.Delete(path); //удаляем этот файл при надобности
                }
                
                using (FileStream fs = new FileStream(path, System.IO.FileMode.CreateNew))
                {
                    using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
                    {
                        sw.Write(ppd_keys_content); //записываем контент 
                        sw.Flush();
                    }
                }
            }
            else //для обратной совместимости если таблицы нет.
            {
                string tempFolder = Path.Combine(Path.GetTempPath(), UNIDEX_FOLDER_NAME);
                if (!Directory.Exists(tempFolder)) 
                {
                    Directory.CreateDirectory(tempFolder);
                }
                path = Path.Combine(tempFolder, "ppd.ini");
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                using (FileStream fs = new FileStream(path, System.IO.FileMode.CreateNew))
                {
                    using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
                    {
                        sw.Write(ppd_content);
                        sw.Flush();
                    }
                }
            }

            // The inputs stay disabled until frm_Disposed calls Unfreeze.
            Freeze();

            frm = new Form1();

            frm.Disposed += new EventHandler(this.frm_Disposed);
            frm.status_label.TextChanged += new EventHandler(this.ChangeLabel);

            frm.ChosenComPortName = KeyLoader_ChosenComPortName;

            frm.FilesToWrite.Add(path);

            // The extra file names are queued in Form1's lists only in the ppd_keys.dat branch.
            if (path.Contains("ppd_keys.dat"))
            {
                frm.FilesToDeleteFromKeyLoader.Add("ppd.ini");
                frm.FilesToLockFromKeyLoader.Add("ppd_keys.dat");
                Console.WriteLine("#1");
            }
        }

        /// <summary>
        /// Reports OK however Form1 ended. It deletes only ppd.ini; File.Delete does not throw when
        /// that file is absent and the folder exists, as it does after btnLoad_Click.
        /// </summary>
        private void frm_Disposed(object sender, EventArgs e)
        {
            lblStatus.Text = "OK!!!";
            Unfreeze();
            string tempFolder = Path.Combine(Path.GetTempPath(), UNIDEX_FOLDER_NAME);
            string path = Path.Combine(tempFolder, "ppd.ini");
            File.Delete(path); //удаляем ppd.ini из temp-папки
        }
        /// <summary>
        /// Copies Form1's status text into this form each time it changes.
        /// </summary>
        private void ChangeLabel(object sender, EventArgs e)
        {
            lblStatus.Text = frm.status_label.Text;
        }

        private void txtPassw_TextChanged(object sender, EventArgs e) //перепарсиваем таблицу если в пароле имеются изменения
        {
            TryParseCodeTable();
        }

        private void Freeze()	//замораживаем кнопки
        {
            txtPassw.Enabled = false;
            txtSerial.Enabled = false;
            txtURL.Enabled = false;
            txtPort.Enabled = false;
            txtRepeats.Enabled = false;
            btnLoad.Enabled = false;
            txtEKKApassw.Enabled = false;
            cmbEKKAspeed.Enabled = false;
        }

        /// <summary>
        /// The password box is re-enabled only when no rows were parsed, because a decrypted table
        /// needs no new password.
        /// </summary>
        private void Unfreeze()	//Отмораживаем кнопки
        {
            if (txtSerial.AutoCompleteCustomSource.Count == 0) txtPassw.Enabled = true; //если таблица пустая, а это было в блоке обратной совместимости, то oткрывается доступ для пароля
            txtSerial.Enabled = true;
            txtURL.Enabled = true;
            txtPort.Enabled = true;
            txtRepeats.Enabled = true;
            btnLoad.Enabled = true;
            txtEKKApassw.Enabled = true;
            cmbEKKAspeed.Enabled = true;
        }


        /// <summary>
        /// Opens the port menu at the mouse position.
        /// </summary>
        private void lblCOM_Click(object sender, EventArgs e) //событие: клик по лейблу COM
        {
            mnuKeyloaderChooseCOMport.Show(Cursor.Position);
        }

        /// <summary>
        /// Clears every check mark, including Auto, before checking the clicked item, so only one
        /// item stays checked.
        /// </summary>
        private void Chosen_ComPort(object sender, EventArgs e) //событие: при выборе из контекстного меню номера COMa
        {
            foreach (ToolStripMenuItem subitem in mnuKeyloaderChooseCOMport.Items)
            {
                subitem.Checked = false;
            }
            ((ToolStripMenuItem)sender).Checked = true;
            KeyLoader_ChosenComPortName = (string)(((ToolStripMenuItem)sender).Tag);
            lblCOM.Text = KeyLoader_ChosenComPortName;
        }

       

        /// <summary>
        /// Null port name means automatic choice, shown as "Авто".
        /// </summary>
        private void mnu_KeyLoader_ComPortAuto_Click(object sender, EventArgs e) //событие: выбор "авто" из контекстного меню
        {
            foreach (ToolStripMenuItem subitem in mnuKeyloaderChooseCOMport.Items)
            {
                subitem.Checked = false;
            }
            ((ToolStripMenuItem)sender).Checked = true;
            KeyLoader_ChosenComPortName = null;
            lblCOM.Text = "Авто";
        }

        /// <summary>
        /// One parsed row of the decrypted table.
        /// </summary>
        private class CodeTableClass //строка таблицы: серийный номер, TID и ключ
        {
            public string Serial;
            public string TID;
            public string TKEY;
        }
    }
}

/*
 * Shows a modal confirmation dialog with five answer buttons and returns the answer that was
 * pressed. The buttons are built in a loop from two parallel arrays, and each button's Tag carries
 * its result, so one click handler serves all of them. Closing the window any other way returns
 * Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace SelriLix
{
    /// <summary>
    /// Окно подтверждения с кнопками "Да", "Да для всех", "Нет", "Нет для всех" и "Отмена".
    /// Закрытие окна означает "Отмена".
    /// </summary>
    public class MemoryBox : Form
    {
        private Label lblText;
        /// <summary>
        /// Starts as Cancel, so closing the window by its title bar or Esc returns Cancel without
        /// any button handler running.
        /// </summary>
        private MemoryBoxResult result = MemoryBoxResult.Cancel;

        public MemoryBox()
        {
            string[] captions = { "Да", "Да для всех", "Нет", "Нет для всех", "Отмена" };
            MemoryBoxResult[] values = { MemoryBoxResult.Yes, MemoryBoxResult.YesToAll, MemoryBoxResult.No, MemoryBoxResult.NoToAll, MemoryBoxResult.Cancel };

            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            // Each 90-wide button sits in a 98-wide slot after a 12 px margin: 12 + 98 * 5 = 502,
            // and the last button ends at 12 + 98 * 4 + 90 = 494.
            this.ClientSize = new Size(12 + 98 * captions.Length, 100);

            lblText = new Label();
            lblText.Location = new Point(12, 12);
            lblText.Size = new Size(this.ClientSize.Width - 24, 40);
            this.Controls.Add(lblText);

            for (int i = 0; i < captions.Length; i++)
            {
                Button btn = new Button();
                btn.Text = captions[i];
                // The result rides on the Tag, so captions and values must keep the same length
                // and order.
                btn.Tag = values[i];
                btn.Location = new Point(12 + 98 * i, 62);
                btn.Size = new Size(90, 26);
                btn.Click += new EventHandler(this.btn_Click);
                this.Controls.Add(btn);
            }
        }

        private void btn_Click(object sender, EventArgs e)
        {
            result = (MemoryBoxResult)((Button)sender).Tag;
            Close();
        }

        public MemoryBoxResult ShowMemoryDialog(string text, string caption)
        {
            lblText.Text = text;
            this.Text = caption;
            // The same instance can be shown again, so the previous answer is cleared before each
            // showing.
            result = MemoryBoxResult.Cancel;
            ShowDialog();
            return result;
        }
    }
}

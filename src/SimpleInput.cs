/*
 * Modal one-line prompt: the caller shows it, checks the DialogResult (OK from 确定 or Enter, Cancel
 * from 取消 or Esc), then reads Value.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DorvoRia.Core
{
    /// <summary>单行输入对话框: 提示文字 + 输入框 + 确定/取消</summary>
    public class SimpleInput : Form
    {
        private TextBox txtValue;

        /// <summary>输入框中的文本</summary>
        public string Value { get { return txtValue.Text; } }

        public SimpleInput(string title, string prompt, string defaultValue)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;

            Label lblPrompt = new Label();
            lblPrompt.Text = prompt;
            lblPrompt.Location = new Point(12, 12);
            lblPrompt.AutoSize = true;
            Controls.Add(lblPrompt);
            // The text box sits 10 px below the label's preferred height, so a taller prompt
            // pushes it down.
            int y = 12 + lblPrompt.PreferredHeight + 10;

            txtValue = new TextBox();
            txtValue.Text = defaultValue;
            txtValue.Location = new Point(12, y);
            txtValue.Width = 300;
            Controls.Add(txtValue);
            y += 34;

            Button btnOk = new Button();
            btnOk.Text = "确定";
            btnOk.DialogResult = DialogResult.OK;
            btnOk.Location = new Point(156, y);
            Controls.Add(btnOk);
            Button btnCancel = new Button();
            btnCancel.Text = "取消";
            btnCancel.DialogResult = DialogResult.Cancel;
            // With the default 75 px button width, 取消 ends at x 312, in line with the text box's
            // right edge (12 + 300).
            btnCancel.Location = new Point(237, y);
            Controls.Add(btnCancel);
            AcceptButton = btnOk;
            CancelButton = btnCancel;

            // Width is at least 324, which is the 300 px box plus two 12 px margins, and grows for
            // a long prompt; the height leaves 36 px from the buttons' top.
            ClientSize = new Size(System.Math.Max(324, lblPrompt.PreferredWidth + 24), y + 36);
        }
    }
}

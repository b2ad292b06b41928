/*
 * A small modal prompt: a title, a prompt text that may run over several lines, one text box
 * holding the current value, and OK and Cancel. The form is built in code.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    public static class InputBox
    {
        /// <summary>
        /// Shows the prompt with value in the box. OK hands back the typed text; Cancel (or
        /// closing the window) hands back "", which every caller reads as "do nothing".
        /// </summary>
        public static DialogResult Display(string title, string prompt, ref string value)
        {
            using (Form form = new Form())
            {
                Label label = new Label();
                TextBox textBox = new TextBox();
                Button buttonOk = new Button();
                Button buttonCancel = new Button();

                form.Text = title;
                label.Text = prompt;
                textBox.Text = value;

                buttonOk.Text = "OK";
                buttonCancel.Text = "Cancel";
                buttonOk.DialogResult = DialogResult.OK;
                buttonCancel.DialogResult = DialogResult.Cancel;

                // The label is as tall as the wrapped prompt; the box and buttons go below it.
                int labelHeight = TextRenderer.MeasureText(prompt, label.Font, new Size(460, 0), TextFormatFlags.WordBreak).Height;
                label.SetBounds(12, 12, 460, labelHeight);
                form.Controls.Add(label);
                int top = 12 + labelHeight + 12;

                textBox.SetBounds(12, top, 460, 20);
                buttonOk.SetBounds(316, top + 36, 75, 25);
                buttonCancel.SetBounds(397, top + 36, 75, 25);
                textBox.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;

                form.ClientSize = new Size(484, top + 73);
                form.Controls.AddRange(new Control[] { textBox, buttonOk, buttonCancel });
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.ShowInTaskbar = false;
                form.AcceptButton = buttonOk;
                form.CancelButton = buttonCancel;
                form.ActiveControl = textBox;
                textBox.SelectAll();

                DialogResult result = form.ShowDialog();
                value = result == DialogResult.OK ? textBox.Text : "";
                return result;
            }
        }
    }
}

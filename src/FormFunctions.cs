/*
 * Form and control helpers. Most of them may be called from worker threads (network, telnet,
 * background saves), so each one hands its work to the form's UI thread with Invoke when
 * InvokeRequired, and does it directly otherwise. Also the generic key handling shared by the
 * forms: moving to the next field and clearing the entry fields.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    public static class FormFunctions
    {
        #region " Text, colour, visibility and focus    "
        /// <summary>
        /// appendMode 0 replaces the text, any other value appends to it. refresh repaints the
        /// control at once, so a message shows while the UI thread stays busy.
        /// </summary>
        public static void SetTextToControl(Form f, Control c, string text, int appendMode = 0, bool refresh = false)
        {
            if (f.InvokeRequired)
            {
                f.Invoke(new Action(() => SetTextToControl(f, c, text, appendMode, refresh)));
                return;
            }

            if (appendMode == 0)
            {
                c.Text = text;
            }
            else
            {
                c.Text += text;
            }

            if (refresh)
            {
                c.Refresh();
            }
        }

        public static void SetNewControlColor(Form f, Control c, Color foreColor, Color backColor)
        {
            if (f.InvokeRequired)
            {
                f.Invoke(new Action(() => SetNewControlColor(f, c, foreColor, backColor)));
                return;
            }
            c.ForeColor = foreColor;
            c.BackColor = backColor;
        }

        public static void SetControlVisibility(Form f, Control c, bool visible)
        {
            if (f.InvokeRequired)
            {
                f.Invoke(new Action(() => SetControlVisibility(f, c, visible)));
                return;
            }
            c.Visible = visible;
        }

        /// <summary>
        /// The control may be null when the form had no active control; then nothing gets focus.
        /// </summary>
        public static void SetNewControlFocus(Form f, Control c)
        {
            if (f.InvokeRequired)
            {
                f.Invoke(new Action(() => SetNewControlFocus(f, c)));
                return;
            }
            if (c != null)
            {
                c.Focus();
            }
        }

        public static string ReadTextBoxTextSafe(Form f, TextBox t)
        {
            if (f.InvokeRequired)
            {
                return (string)f.Invoke(new Func<string>(() => t.Text));
            }
            return t.Text;
        }

        public static string ReadComboBoxTextSafe(Form f, ComboBox c)
        {
            if (f.InvokeRequired)
            {
                return (string)f.Invoke(new Func<string>(() => c.Text));
            }
            return c.Text;
        }

        /// <summary>
        /// Shows a form created off the UI thread through its owner's thread when it has one.
        /// </summary>
        public static void FormShowSafe(Form f)
        {
            Form owner = f.Owner;
            if (owner != null && owner.InvokeRequired)
            {
                owner.Invoke(new Action(() => f.Show()));
                return;
            }
            f.Show();
        }

        public static void Beep()
        {
            System.Media.SystemSounds.Beep.Play();
        }
        #endregion

        #region " Menus, timers and progress bars       "
        /// <summary>
        /// Sets the check mark of a menu item.
        /// </summary>
        public static void SetMenuItemSafe(Form f, ToolStripMenuItem m, bool isChecked)
        {
            if (f.InvokeRequired)
            {
                f.Invoke(new Action(() => SetMenuItemSafe(f, m, isChecked)));
                return;
            }
            m.Checked = isChecked;
        }

        public static void SetTimerEnableSafe(Form f, Timer t, bool enabled)
        {
            // A forms timer only ticks when started on the UI thread.
            if (f.InvokeRequired)
            {
                f.Invoke(new Action(() => SetTimerEnableSafe(f, t, enabled)));
                return;
            }
            t.Enabled = enabled;
        }

        public static void SetProgressbarMaximumSafe(Form f, ProgressBar p, int maximum)
        {
            if (f.InvokeRequired)
            {
                f.Invoke(new Action(() => SetProgressbarMaximumSafe(f, p, maximum)));
                return;
            }
            p.Maximum = maximum;
        }

        /// <summary>
        /// The value is kept inside the bar's range, as the maximum may have shrunk meanwhile.
        /// </summary>
        public static void SetProgressbarValueSafe(Form f, ProgressBar p, int value)
        {
            if (f.InvokeRequired)
            {
                f.Invoke(new Action(() => SetProgressbarValueSafe(f, p, value)));
                return;
            }
            p.Value = Math.Max(p.Minimum, Math.Min(p.Maximum, value));
        }
        #endregion

        #region " List views                            "
        public static void SetClearListView(Form f, ListView l)
        {
            if (f.InvokeRequired)
            {
                f.Invoke(new Action(() => SetClearListView(f, l)));
                return;
            }
            l.Items.Clear();
        }

        /// <summary>
        /// Adds a row: text in the first column, then one sub-item per entry (unset entries as
        /// empty cells).
        /// </summary>
        public static void SetAddTextListViewItem(Form f, ListView l, string text, string[] subItems)
        {
            if (f.InvokeRequired)
            {
                f.Invoke(new Action(() => SetAddTextListViewItem(f, l, text, subItems)));
                return;
            }
            ListViewItem item = new ListViewItem(text);
            foreach (string s in subItems)
            {
                item.SubItems.Add(s ?? "");
            }
            l.Items.Add(item);
        }

        public static void SetInsertAddTextListViewItem(Form f, ListView l, ListViewItem item, int index)
        {
            if (f.InvokeRequired)
            {
                f.Invoke(new Action(() => SetInsertAddTextListViewItem(f, l, item, index)));
                return;
            }
            l.Items.Insert(index, item);
        }

        public static void SetRemoveTextListViewItem(Form f, ListView l, int index)
        {
            if (f.InvokeRequired)
            {
                f.Invoke(new Action(() => SetRemoveTextListViewItem(f, l, index)));
                return;
            }
            l.Items.RemoveAt(index);
        }
        #endregion

        #region " Entry fields and keys                 "
        /// <summary>
        /// Empties every entry box (TextBox or ComboBox named txtEntry...) on the form, in nested
        /// containers too. The prefill code fills band, mode, date and time again on entry.
        /// </summary>
        public static void ClearAllEntryTextBoxes(Form f)
        {
            if (f.InvokeRequired)
            {
                f.Invoke(new Action(() => ClearAllEntryTextBoxes(f)));
                return;
            }
            ClearEntryBoxesIn(f);
        }

        private static void ClearEntryBoxesIn(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                if ((c is TextBox || c is ComboBox) && c.Name.StartsWith("txtEntry", StringComparison.Ordinal))
                {
                    c.Text = "";
                }
                if (c.HasChildren)
                {
                    ClearEntryBoxesIn(c);
                }
            }
        }

        /// <summary>
        /// Moves the focus from the sender to the next field in tab order; the key is used up.
        /// </summary>
        public static void TabToNextField(object sender, KeyPressEventArgs e)
        {
            Control c = (Control)sender;
            Form f = c.FindForm();
            if (f != null)
            {
                f.SelectNextControl(c, true, true, true, true);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Key handling every form shares, called from a form's KeyPress (KeyPreview on) before
        /// its own keys: Escape closes a secondary window (an owned or modal form). The main
        /// window is neither, so its own Escape handling is untouched.
        /// </summary>
        public static void formGlobalKeypressGeneric(object sender, KeyPressEventArgs e)
        {
            Form f = sender as Form;
            if (f != null && e.KeyChar == (char)27 && !e.Handled && (f.Owner != null || f.Modal))
            {
                e.Handled = true;
                f.Close();
            }
        }
        #endregion
    }
}

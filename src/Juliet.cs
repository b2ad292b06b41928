/*
 * Juliet: the chatbot help window (Help > Ask Juliet). The constructor opens the window on
 * the given owner. Juliet answers a question with the menu commands of the owner whose names
 * hold its words, each with its path through the menus.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Before the window is built, the constructor walks the owner's main menu and records every
    /// leaf command as its full menu path. Each click of Ask then turns the question into keywords
    /// and lists up to eight recorded paths that contain any of them. The window is shown without
    /// being modal, owned by the given form.
    /// </summary>
    public class Juliet : Form
    {
        private readonly List<string> commands = new List<string>();
        private TextBox txtQuestion;
        private TextBox txtConversation;

        public Juliet(Form owner)
        {
            if (owner.MainMenuStrip != null)
            {
                foreach (ToolStripItem item in owner.MainMenuStrip.Items)
                {
                    ListCommands(item, "");
                }
            }
            InitializeComponent();
            Show(owner);
        }

        private void ListCommands(ToolStripItem item, string path)
        {
            // Ampersands (access-key marks) are dropped, so a path reads like the menu does, with
            // " > " between levels.
            string name = path + item.Text.Replace("&", "");
            ToolStripMenuItem menu = item as ToolStripMenuItem;
            // An item with sub-items is never listed itself, only its leaves. Items with empty
            // text, such as separators, are skipped.
            if (menu != null && menu.DropDownItems.Count > 0)
            {
                foreach (ToolStripItem child in menu.DropDownItems)
                {
                    ListCommands(child, name + " > ");
                }
            }
            else if (item.Text.Length > 0)
            {
                commands.Add(name);
            }
        }

        private void InitializeComponent()
        {
            txtQuestion = new TextBox { Dock = DockStyle.Bottom, Name = "txtQuestion" };
            Button btnAsk = new Button { Dock = DockStyle.Bottom, Name = "btnAsk", Text = "&Ask Juliet" };
            btnAsk.Click += btnAsk_Click;
            txtConversation = new TextBox
            {
                Dock = DockStyle.Fill,
                Multiline = true,
                Name = "txtConversation",
                ReadOnly = true,
                ScrollBars = ScrollBars.Vertical,
                Text = "Juliet: Hi! Ask me where to find something, for example \"How do I export ADIF?\"\r\n"
            };
            Controls.Add(txtConversation);
            Controls.Add(txtQuestion);
            Controls.Add(btnAsk);
            AcceptButton = btnAsk;
            ActiveControl = txtQuestion;
            ClientSize = new Size(560, 380);
            Name = "Juliet";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Ask Juliet";
        }

        private void btnAsk_Click(object sender, EventArgs e)
        {
            if (txtQuestion.Text.Trim().Length == 0)
            {
                return;
            }
            // Words of three letters or more that are not question words, so "how do I" matches nothing.
            string[] questionWords = { "how", "what", "where", "can", "you", "does", "the", "and", "for", "with" };
            string[] words = txtQuestion.Text.ToLower().Split(" ?!.,'\"".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Where(w => w.Length > 2 && !questionWords.Contains(w)).ToArray();
            // Both sides are lowered, so matching ignores case. One keyword found anywhere in a
            // path is enough.
            List<string> found = commands.Where(c => words.Any(w => c.ToLower().Contains(w))).ToList();
            // At most the first eight matches are shown, each on its own line.
            string answer = found.Count > 0
                ? "Try " + string.Join("\r\n    or ", found.Take(8))
                : "Sorry, I don't know that one. Help > View Online Help has much more.";
            txtConversation.AppendText("You: " + txtQuestion.Text + "\r\nJuliet: " + answer + "\r\n");
            txtQuestion.Text = "";
        }
    }
}

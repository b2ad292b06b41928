/*
 * frmNotesList: the notes list of calls and frequencies (Ctrl+H adds the call in the entry and
 * opens it). It follows MainWorker.NotesList through UpdatedListNote; clicking a note puts its
 * call and frequency in the main form's entry, and Delete drops the selected note.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Shows MainWorker.NotesList as a two-column list and rebuilds it on every UpdatedListNote.
    /// The constructor sets NotesListFormDisplaying and subscribes before the first fill.
    /// FormClosed unsubscribes and clears the flag, so a closed form does not stay on the static
    /// event. Clicking a row hands its call and frequency to DXFiltering.WorkSpot with the owner's
    /// entry controls. Delete only asks MainWorker to drop the note by its call, and the row goes
    /// when the list is rebuilt.
    /// </summary>
    public class frmNotesList : Form
    {
        #region Fields

        private ListView lvNotes;
        private Button btnDelete;

        #endregion

        public frmNotesList()
        {
            InitializeComponent();
            MainWorker.NotesListFormDisplaying = true;
            MainWorker.UpdatedListNote += ListNotes;
            ListNotes();
        }

        #region Component Setup

        private void InitializeComponent()
        {
            lvNotes = new ListView();
            btnDelete = new Button();
            SuspendLayout();

            lvNotes.Columns.Add("Call", 110);
            lvNotes.Columns.Add("Frequency", 100, HorizontalAlignment.Right);
            lvNotes.FullRowSelect = true;
            lvNotes.HideSelection = false;
            lvNotes.MultiSelect = false;
            lvNotes.Location = new Point(12, 12);
            lvNotes.Name = "lvNotes";
            lvNotes.Size = new Size(236, 260);
            lvNotes.View = View.Details;
            lvNotes.Click += lvNotes_Click;

            btnDelete.Location = new Point(12, 280);
            btnDelete.Name = "btnDelete";
            btnDelete.Size = new Size(85, 28);
            btnDelete.Text = "&Delete";
            btnDelete.Click += btnDelete_Click;

            ClientSize = new Size(260, 320);
            Controls.Add(lvNotes);
            Controls.Add(btnDelete);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "frmNotesList";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Notes";
            FormClosed += frmNotesList_FormClosed;
            ResumeLayout(false);
        }

        #endregion

        #region Event Handlers

        // Each note is "CALL|frequency".
        private void ListNotes()
        {
            // Clearing first rebuilds the list from scratch, which also drops the current
            // selection.
            lvNotes.Items.Clear();
            foreach (string note in MainWorker.NotesList)
            {
                string[] s = note.Split('|');
                // Split always yields at least one part, so s[0] exists. "CALL|14025.0" gives CALL
                // and 14025.0, and a note with no bar gets an empty frequency.
                lvNotes.Items.Add(new ListViewItem(new[] { s[0], s.Length > 1 ? s[1] : "" }));
            }
        }

        private void lvNotes_Click(object sender, EventArgs e)
        {
            // Without an owner there are no entry fields to fill, so the click does nothing.
            if (lvNotes.SelectedItems.Count == 0 || Owner == null)
            {
                return;
            }
            // The entry fields of the main form that opened the list.
            Control[] call = Owner.Controls.Find("txtEntryCall", true);
            Control[] frequency = Owner.Controls.Find("txtEntryFrequency", true);
            Control[] band = Owner.Controls.Find("txtEntryBand", true);
            Control[] mode = Owner.Controls.Find("txtEntryMode", true);
            // Find searches nested controls too. If any of the four is missing the click is
            // ignored, and the casts below expect two TextBoxes and then two ComboBoxes.
            if (call.Length == 0 || frequency.Length == 0 || band.Length == 0 || mode.Length == 0)
            {
                return;
            }
            ListViewItem item = lvNotes.SelectedItems[0];
            DXFiltering.WorkSpot((TextBox)call[0], (TextBox)frequency[0], (ComboBox)band[0], (ComboBox)mode[0], item.SubItems[0].Text, item.SubItems[1].Text, "");
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (lvNotes.SelectedItems.Count > 0)
            {
                MainWorker.DeleteNotesListItem(lvNotes.SelectedItems[0].SubItems[0].Text);
            }
        }

        private void frmNotesList_FormClosed(object sender, FormClosedEventArgs e)
        {
            MainWorker.UpdatedListNote -= ListNotes;
            MainWorker.NotesListFormDisplaying = false;
        }

        #endregion
    }
}

/*
 * frmVoiceNavigation: the spoken navigation options (Settings menu). Off, the Call field only,
 * or every entry field: entering a field then plays the field's wave file from the shared
 * profile folder (Call.wav, Name.wav, ...), as Form1's Enter handlers do for
 * Variables.VoiceNavigationEnabled 1 and 2. OK keeps the choice; the settings save it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmVoiceNavigation : Form
    {
        #region Fields

        private RadioButton[] rdoLevel;
        private Button btnOK;
        private Button btnCancel;

        #endregion

        public frmVoiceNavigation()
        {
            InitializeComponent();
            // The button index is the stored level, and values above 2 show as every field.
            rdoLevel[Math.Min((int)Variables.VoiceNavigationEnabled, 2)].Checked = true;
        }

        #region Component Setup

        private void InitializeComponent()
        {
            string[] captions = { "Off", "Announce the Call field only", "Announce every entry field" };
            rdoLevel = new RadioButton[captions.Length];
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();

            for (int i = 0; i < captions.Length; i++)
            {
                rdoLevel[i] = new RadioButton { AutoSize = true, Location = new Point(12, 12 + 28 * i), Name = "rdoLevel" + i, TabIndex = i, Text = captions[i] };
                Controls.Add(rdoLevel[i]);
            }

            btnOK.Location = new Point(112, 100);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(85, 28);
            btnOK.TabIndex = 3;
            btnOK.Text = "&OK";
            btnOK.Click += btnOK_Click;

            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(205, 100);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(85, 28);
            btnCancel.TabIndex = 4;
            btnCancel.Text = "&Cancel";

            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(302, 140);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmVoiceNavigation";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Voice Navigation";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The constructor checks one button and a radio group keeps one checked, so the stored
            // index is 0, 1 or 2.
            Variables.VoiceNavigationEnabled = (byte)Array.FindIndex(rdoLevel, r => r.Checked);
            // Setting DialogResult closes the form when it is shown with ShowDialog; Cancel leaves
            // the level unchanged.
            DialogResult = DialogResult.OK;
        }
    }
}

/*
 * frmSetupSpecific: the station setup dialog (Settings > Setup, Ctrl+S, and at start while no
 * station call is set). It edits the station details in Variables: call, name, operator,
 * initials, grid, latitude and longitude, state, county, country, continent, zones, section,
 * class, check, transmitter ID and Other 1, and whether it opens at every start. OK stores them
 * and saves the settings; Cancel leaves them as they were.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Edits copies of the station values: LoadValues fills the boxes from Variables at
    /// construction, and only btnOK_Click writes them back, after checking latitude and longitude.
    /// </summary>
    public class frmSetupSpecific : Form
    {
        #region Fields

        /// <summary>
        /// Two columns, a 230-pixel caption column and a field column filling the rest; rows are
        /// added one at a time by AddRow.
        /// </summary>
        private TableLayoutPanel tblFields;
        private TextBox txtCall;
        private TextBox txtName;
        private TextBox txtOperator;
        private TextBox txtInitials;
        private TextBox txtGrid;
        private TextBox txtLatitude;
        private TextBox txtLongitude;
        /// <summary>
        /// Kept as a field, unlike the other captions, because the constructor may change its text
        /// after layout.
        /// </summary>
        private Label lblState;
        private TextBox txtState;
        private TextBox txtCounty;
        private TextBox txtCountry;
        private TextBox txtContinent;
        private TextBox txtCQZone;
        private TextBox txtITUZone;
        private TextBox txtSection;
        private TextBox txtClass;
        private TextBox txtCheck;
        private TextBox txtTransmitterID;
        /// <summary>
        /// Kept as a field so the constructor can replace the caption with the user's own Other 1
        /// title.
        /// </summary>
        private Label lblOther1;
        private TextBox txtOther1;
        private CheckBox chkShowOnStartup;
        private Button btnLatLongFromGrid;
        private Button btnOK;
        private Button btnCancel;

        #endregion

        /// <summary>
        /// spcVisible is true when the main form shows its SPC (state / province / country) field;
        /// the station's own SPC is then the one kept in the state field.
        /// </summary>
        public frmSetupSpecific(bool spcVisible)
        {
            // Runs before the captions and values are set, since both write to controls it
            // creates.
            InitializeComponent();
            if (spcVisible)
            {
                lblState.Text = "State / Province / Country (SPC):";
            }
            // With no title set, the caption stays "Other 1:".
            if (Variables.UserOther1Title.Length > 0)
            {
                lblOther1.Text = Variables.UserOther1Title + ":";
            }
            LoadValues();
        }

        #region Component Setup

        private void InitializeComponent()
        {
            tblFields = new TableLayoutPanel();
            txtCall = new TextBox();
            txtName = new TextBox();
            txtOperator = new TextBox();
            txtInitials = new TextBox();
            txtGrid = new TextBox();
            txtLatitude = new TextBox();
            txtLongitude = new TextBox();
            lblState = new Label();
            txtState = new TextBox();
            txtCounty = new TextBox();
            txtCountry = new TextBox();
            txtContinent = new TextBox();
            txtCQZone = new TextBox();
            txtITUZone = new TextBox();
            txtSection = new TextBox();
            txtClass = new TextBox();
            txtCheck = new TextBox();
            txtTransmitterID = new TextBox();
            lblOther1 = new Label();
            txtOther1 = new TextBox();
            chkShowOnStartup = new CheckBox();
            btnLatLongFromGrid = new Button();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();

            tblFields.ColumnCount = 2;
            tblFields.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 230F));
            tblFields.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tblFields.Location = new Point(12, 12);
            tblFields.Name = "tblFields";
            tblFields.Size = new Size(470, 520);

            txtCall.CharacterCasing = CharacterCasing.Upper;
            txtGrid.CharacterCasing = CharacterCasing.Upper;
            txtContinent.CharacterCasing = CharacterCasing.Upper;
            txtSection.CharacterCasing = CharacterCasing.Upper;
            txtClass.CharacterCasing = CharacterCasing.Upper;
            txtInitials.CharacterCasing = CharacterCasing.Upper;
            txtOperator.CharacterCasing = CharacterCasing.Upper;

            AddRow("Call:", txtCall, "txtCall");
            AddRow("Name:", txtName, "txtName");
            AddRow("Operator:", txtOperator, "txtOperator");
            AddRow("Initials:", txtInitials, "txtInitials");
            AddRow("Grid:", txtGrid, "txtGrid");
            AddRow("Latitude (north +):", txtLatitude, "txtLatitude");
            AddRow("Longitude (west +, east -):", txtLongitude, "txtLongitude");
            lblState.Text = "State:";
            AddRow(lblState, txtState, "txtState");
            AddRow("County:", txtCounty, "txtCounty");
            AddRow("Country:", txtCountry, "txtCountry");
            AddRow("Continent:", txtContinent, "txtContinent");
            AddRow("CQ Zone:", txtCQZone, "txtCQZone");
            AddRow("ITU Zone:", txtITUZone, "txtITUZone");
            AddRow("Section:", txtSection, "txtSection");
            AddRow("Class:", txtClass, "txtClass");
            AddRow("Check:", txtCheck, "txtCheck");
            AddRow("Transmitter ID:", txtTransmitterID, "txtTransmitterID");
            lblOther1.Text = "Other 1:";
            AddRow(lblOther1, txtOther1, "txtOther1");

            chkShowOnStartup.AutoSize = true;
            chkShowOnStartup.Location = new Point(12, 545);
            chkShowOnStartup.Name = "chkShowOnStartup";
            chkShowOnStartup.TabIndex = 30;
            chkShowOnStartup.Text = "Show this form each time the program starts";

            btnLatLongFromGrid.Location = new Point(12, 575);
            btnLatLongFromGrid.Name = "btnLatLongFromGrid";
            btnLatLongFromGrid.Size = new Size(190, 28);
            btnLatLongFromGrid.TabIndex = 31;
            btnLatLongFromGrid.Text = "&Latitude / Longitude from Grid";
            btnLatLongFromGrid.Click += btnLatLongFromGrid_Click;

            btnOK.Location = new Point(300, 575);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(85, 28);
            btnOK.TabIndex = 32;
            btnOK.Text = "&OK";
            btnOK.Click += btnOK_Click;

            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(397, 575);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(85, 28);
            btnCancel.TabIndex = 33;
            btnCancel.Text = "&Cancel";

            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(494, 615);
            Controls.Add(tblFields);
            Controls.Add(chkShowOnStartup);
            Controls.Add(btnLatLongFromGrid);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmSetupSpecific";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Station Setup";
            ResumeLayout(false);
            PerformLayout();
        }

        private void AddRow(string caption, TextBox box, string name)
        {
            // Wraps a plain caption in a new Label so both overloads share one layout path.
            AddRow(new Label { Text = caption }, box, name);
        }

        private void AddRow(Label caption, TextBox box, string name)
        {
            // The new row's index is the current RowCount and also the box's TabIndex, so Tab
            // moves down the rows: Call is 0 and Other 1 is 17, before the checkbox (30) and the
            // buttons (31 to 33); eighteen 28-pixel rows take 504 of the table's 520 pixels.
            int row = tblFields.RowCount;
            tblFields.RowCount = row + 1;
            tblFields.RowStyles.Add(new RowStyle(SizeType.Absolute, 28F));
            caption.AutoSize = false;
            caption.Dock = DockStyle.Fill;
            caption.TextAlign = ContentAlignment.MiddleLeft;
            box.Name = name;
            box.Dock = DockStyle.Fill;
            box.TabIndex = row;
            tblFields.Controls.Add(caption, 0, row);
            tblFields.Controls.Add(box, 1, row);
        }

        #endregion

        #region Load And Save

        private void LoadValues()
        {
            txtCall.Text = Variables.userCall;
            txtName.Text = Variables.userName;
            txtOperator.Text = Variables.userOperator;
            txtInitials.Text = Variables.userInitials;
            txtGrid.Text = Variables.userGrid;
            // ToString here and TryParse in btnOK_Click both use the current culture, so a stored
            // value reads back unchanged when OK is pressed.
            txtLatitude.Text = Variables.userLatitude.ToString();
            txtLongitude.Text = Variables.userLongitude.ToString();
            txtState.Text = Variables.userState;
            txtCounty.Text = Variables.userCounty;
            txtCountry.Text = Variables.userCountry;
            txtContinent.Text = Variables.userContinent;
            txtCQZone.Text = Variables.userCQZone;
            txtITUZone.Text = Variables.userITUZone;
            txtSection.Text = Variables.userSection;
            txtClass.Text = Variables.userClass;
            txtCheck.Text = Variables.userCheck;
            txtTransmitterID.Text = Variables.userTransmitterID;
            txtOther1.Text = Variables.userOther1;
            chkShowOnStartup.Checked = Variables.userShowSettingsFormOnStartup;
        }

        #endregion

        #region Event Handlers

        private void btnLatLongFromGrid_Click(object sender, EventArgs e)
        {
            // A grid under four characters skips both conversions, so latitude and longitude stay
            // at -999 and the message below is shown.
            string grid = txtGrid.Text.Trim();
            double latitude = -999;
            double longitude = -999;
            // The latitude function gives -999 for a grid it cannot read; the longitude one
            // throws instead, so both outcomes mean the grid is not usable.
            try
            {
                if (grid.Length >= 4)
                {
                    latitude = GridFunctions.ConvertGridToLatitude(grid);
                    longitude = GridFunctions.ConvertGridToLongitude(grid);
                }
            }
            catch (Exception)
            {
                latitude = -999;
            }
            // -999 lies outside both valid ranges, so it cannot be confused with a real position.
            if (latitude == -999 || longitude == -999)
            {
                MessageBox.Show("Please enter a grid of at least four characters, e.g. FN31.", "Grid Needed", MessageBoxButtons.OK, MessageBoxIcon.Information);
                txtGrid.Focus();
                return;
            }
            // Only the boxes are filled; nothing reaches Variables until OK passes its checks.
            txtLatitude.Text = latitude.ToString();
            txtLongitude.Text = longitude.ToString();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            double latitude;
            double longitude;
            // Latitude and longitude are numbers in Variables, so text that is not a number is
            // sent back to be corrected rather than stored.
            if (!double.TryParse(txtLatitude.Text.Trim(), out latitude) || latitude < -90 || latitude > 90)
            {
                MessageBox.Show("Please enter the latitude as a number of degrees from -90 to 90 (north positive).", "Latitude", MessageBoxButtons.OK, MessageBoxIcon.Information);
                txtLatitude.Focus();
                return;
            }
            if (!double.TryParse(txtLongitude.Text.Trim(), out longitude) || longitude < -180 || longitude > 180)
            {
                MessageBox.Show("Please enter the longitude as a number of degrees from -180 to 180 (west positive, east negative).", "Longitude", MessageBoxButtons.OK, MessageBoxIcon.Information);
                txtLongitude.Focus();
                return;
            }

            // Text values are stored trimmed, so "  K1ABC " is kept as "K1ABC".
            Variables.userCall = txtCall.Text.Trim();
            Variables.userName = txtName.Text.Trim();
            Variables.userOperator = txtOperator.Text.Trim();
            Variables.userInitials = txtInitials.Text.Trim();
            Variables.userGrid = txtGrid.Text.Trim();
            Variables.userLatitude = latitude;
            Variables.userLongitude = longitude;
            Variables.userState = txtState.Text.Trim();
            Variables.userCounty = txtCounty.Text.Trim();
            Variables.userCountry = txtCountry.Text.Trim();
            Variables.userContinent = txtContinent.Text.Trim();
            Variables.userCQZone = txtCQZone.Text.Trim();
            Variables.userITUZone = txtITUZone.Text.Trim();
            Variables.userSection = txtSection.Text.Trim();
            Variables.userClass = txtClass.Text.Trim();
            Variables.userCheck = txtCheck.Text.Trim();
            Variables.userTransmitterID = txtTransmitterID.Text.Trim();
            Variables.userOther1 = txtOther1.Text.Trim();
            Variables.userShowSettingsFormOnStartup = chkShowOnStartup.Checked;

            // Settings.xml holds everything; CommonSettings.xml holds the station details that a
            // new settings folder starts from. SaveSettings reports its own errors.
            MainWorker.SaveSettings("");
            // A failure here is reported but does not stop the dialog closing with OK, since
            // Variables and Settings.xml already hold the new values.
            try
            {
                MainWorker.SaveCommonSettings();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error saving the common settings file.\r\n\r\n" + ex.Message, "Error Saving Settings File", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

            // OK tells the caller the values were stored; Cancel closes through the button's own
            // DialogResult, with no handler.
            DialogResult = DialogResult.OK;
            Close();
        }

        #endregion
    }
}

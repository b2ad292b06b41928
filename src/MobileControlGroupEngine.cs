/*
 * Keeps a registry of the main form's entry field groups (a caption label, its entry box and its
 * New! label, registered under one group name), their visibility, tab order and positions.
 * Positions are saved to and loaded from DataFile, an XML file, in the 1904 x 1014 reference
 * layout. OpenOptionsMenu shows the "Edit Fields Displayed" window, where fields are shown or
 * hidden, put in tab order, and, with repositioning enabled, dragged with the mouse.
 *
 * DataFile layout:
 *   <EntryFieldLayout>
 *     <Group Name="Call" Visible="True" TabIndex="0">
 *       <Control Name="txtEntryCall" X="120" Y="44" />
 *     </Group>
 *   </EntryFieldLayout>
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace ZalleDor
{
    public class MobileControlGroupEngine
    {
        #region Registry

        // Group names in registration order, each with its controls.
        private readonly List<string> groupNames = new List<string>();
        private readonly Dictionary<string, List<Control>> groupControls = new Dictionary<string, List<Control>>();
        private readonly Dictionary<string, int> groupTabIndex = new Dictionary<string, int>();
        private readonly Dictionary<string, bool> groupVisible = new Dictionary<string, bool>();
        private readonly HashSet<string> onlyMovableGroups = new HashSet<string>();
        private readonly Dictionary<Control, Cursor> originalCursors = new Dictionary<Control, Cursor>();

        // Drag state: the group being moved, where the mouse started and where its controls were.
        private string dragGroup = null;
        private Point dragStartMouse;
        private readonly Dictionary<Control, Point> dragStartLocations = new Dictionary<Control, Point>();

        private Form optionsForm = null;

        #endregion

        #region Properties

        private bool enabled = false;

        /// <summary>
        /// Repositioning mode: while true the registered groups follow the mouse when dragged, and
        /// the form refuses to log or open the spotting setup.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;
                foreach (Control c in groupControls.Values.SelectMany(l => l))
                {
                    if (!originalCursors.ContainsKey(c))
                    {
                        originalCursors[c] = c.Cursor;
                    }
                    c.Cursor = enabled ? Cursors.SizeAll : originalCursors[c];
                }
            }
        }

        /// <summary>
        /// File the layout is loaded from and saved to.
        /// </summary>
        public string DataFile { get; set; } = "";

        /// <summary>
        /// Reference width / current client width, so saved X positions are in the reference
        /// layout whatever the screen. 1 until the form has been fitted to the screen.
        /// </summary>
        public double HorizontalSaveMultiplier { get; set; } = 1d;

        /// <summary>
        /// Reference height / current client height, for saved Y positions.
        /// </summary>
        public double VerticalSaveMultiplier { get; set; } = 1d;

        #endregion

        #region Registration

        /// <summary>
        /// Adds a control to a group, creating the group (visible, tab index 0) on first use.
        /// </summary>
        public void RegisterControl(string group, Control control)
        {
            if (!groupControls.ContainsKey(group))
            {
                groupNames.Add(group);
                groupControls[group] = new List<Control>();
                groupTabIndex[group] = 0;
                groupVisible[group] = true;
            }
            groupControls[group].Add(control);

            control.MouseDown += Control_MouseDown;
            control.MouseMove += Control_MouseMove;
            control.MouseUp += Control_MouseUp;
        }

        public void SetTabIndex(string group, int index)
        {
            if (!groupControls.ContainsKey(group))
            {
                return;
            }
            groupTabIndex[group] = index;
            foreach (Control c in groupControls[group])
            {
                c.TabIndex = index;
            }
        }

        public void SetVisibility(string group, bool visible)
        {
            if (!groupControls.ContainsKey(group))
            {
                return;
            }
            groupVisible[group] = visible;
            foreach (Control c in groupControls[group])
            {
                // New! labels are shown by the entry checks, never by the layout; they are only
                // hidden with their group.
                if (!visible || !c.Name.StartsWith("lblNew", StringComparison.Ordinal))
                {
                    c.Visible = visible;
                }
            }
        }

        /// <summary>
        /// The group's layout setting, not the controls' current Visible (which is false while
        /// the form is hidden). An unknown group is not shown.
        /// </summary>
        public bool GetVisibility(string group)
        {
            bool visible;
            return groupVisible.TryGetValue(group, out visible) && visible;
        }

        /// <summary>
        /// An only-movable group can be dragged but not hidden or moved in the tab order, which
        /// keeps it (the call field) in place as the first field.
        /// </summary>
        public void SetOnlyMovable(string group, bool onlyMovable)
        {
            if (onlyMovable)
            {
                onlyMovableGroups.Add(group);
            }
            else
            {
                onlyMovableGroups.Remove(group);
            }
        }

        #endregion

        #region Saving and loading

        /// <summary>
        /// Applies the layout saved in DataFile over the defaults given at registration. Groups or
        /// controls the file does not name keep their defaults; a missing file changes nothing.
        /// </summary>
        public void LoadSavedPositions()
        {
            if (DataFile.Length == 0 || !ApplicationPath.FileExists(DataFile))
            {
                return;
            }

            try
            {
                XDocument doc;
                using (FileStream fs = new FileStream(DataFile, FileMode.Open, FileAccess.Read))
                {
                    doc = XDocument.Load(fs);
                }

                foreach (XElement g in doc.Root.Elements("Group"))
                {
                    string group = (string)g.Attribute("Name");
                    if (group == null || !groupControls.ContainsKey(group))
                    {
                        continue;
                    }

                    foreach (XElement ce in g.Elements("Control"))
                    {
                        Control c = groupControls[group].Find(x => x.Name == (string)ce.Attribute("Name"));
                        int x0, y0;
                        if (c != null && int.TryParse((string)ce.Attribute("X"), out x0) && int.TryParse((string)ce.Attribute("Y"), out y0))
                        {
                            c.Location = new Point((int)Math.Round(x0 / HorizontalSaveMultiplier), (int)Math.Round(y0 / VerticalSaveMultiplier));
                        }
                    }

                    int tab;
                    if (!onlyMovableGroups.Contains(group) && int.TryParse((string)g.Attribute("TabIndex"), out tab))
                    {
                        SetTabIndex(group, tab);
                    }

                    bool visible;
                    if (!onlyMovableGroups.Contains(group) && bool.TryParse((string)g.Attribute("Visible"), out visible))
                    {
                        SetVisibility(group, visible);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading the entry field layout file." + "\r\n\r\n" + ex.Message + "\r\n\r\n" + DataFile, "Error Loading Field Layout", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Writes every group's visibility, tab index and control positions to DataFile.
        /// </summary>
        private void SavePositions()
        {
            try
            {
                XElement root = new XElement("EntryFieldLayout");
                foreach (string group in groupNames)
                {
                    XElement g = new XElement("Group",
                        new XAttribute("Name", group),
                        new XAttribute("Visible", groupVisible[group].ToString()),
                        new XAttribute("TabIndex", groupTabIndex[group].ToString()));
                    foreach (Control c in groupControls[group])
                    {
                        g.Add(new XElement("Control",
                            new XAttribute("Name", c.Name),
                            new XAttribute("X", ((int)Math.Round(c.Left * HorizontalSaveMultiplier)).ToString()),
                            new XAttribute("Y", ((int)Math.Round(c.Top * VerticalSaveMultiplier)).ToString())));
                    }
                    root.Add(g);
                }

                using (FileStream fs = new FileStream(DataFile, FileMode.Create, FileAccess.Write))
                {
                    new XDocument(root).Save(fs);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error saving the entry field layout file." + "\r\n\r\n" + ex.Message + "\r\n\r\n" + DataFile, "Error Saving File", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        #endregion

        #region Dragging

        private string GroupOf(Control c)
        {
            foreach (string group in groupNames)
            {
                if (groupControls[group].Contains(c))
                {
                    return group;
                }
            }
            return null;
        }

        private void Control_MouseDown(object sender, MouseEventArgs e)
        {
            if (!enabled || e.Button != MouseButtons.Left)
            {
                return;
            }

            dragGroup = GroupOf((Control)sender);
            dragStartMouse = Control.MousePosition;
            dragStartLocations.Clear();
            foreach (Control c in groupControls[dragGroup])
            {
                dragStartLocations[c] = c.Location;
            }
        }

        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            if (!enabled || dragGroup == null)
            {
                return;
            }

            // The whole group moves by the mouse's travel, so label and box stay together.
            int dx = Control.MousePosition.X - dragStartMouse.X;
            int dy = Control.MousePosition.Y - dragStartMouse.Y;
            foreach (KeyValuePair<Control, Point> start in dragStartLocations)
            {
                start.Key.Location = new Point(start.Value.X + dx, start.Value.Y + dy);
            }
        }

        private void Control_MouseUp(object sender, MouseEventArgs e)
        {
            dragGroup = null;
        }

        #endregion

        #region Options window

        /// <summary>
        /// Opens the "Edit Fields Displayed" window, or brings it forward when it is open. It is
        /// not modal, so fields can be dragged on the main form while repositioning is enabled.
        /// Save applies the list (checked = shown, order = tab order) and writes DataFile; Cancel
        /// or closing the window puts dragged fields back.
        /// </summary>
        public void OpenOptionsMenu()
        {
            if (optionsForm != null && !optionsForm.IsDisposed)
            {
                optionsForm.Activate();
                return;
            }

            // Positions when the window opened, for Cancel.
            Dictionary<Control, Point> openingLocations = new Dictionary<Control, Point>();
            foreach (Control c in groupControls.Values.SelectMany(l => l))
            {
                openingLocations[c] = c.Location;
            }
            bool saved = false;

            Form f = new Form();
            f.Text = "Edit Fields Displayed, Position and Tab Order";
            f.FormBorderStyle = FormBorderStyle.FixedDialog;
            f.MaximizeBox = false;
            f.MinimizeBox = false;
            f.ShowInTaskbar = false;
            f.StartPosition = FormStartPosition.CenterScreen;
            f.ClientSize = new Size(420, 470);

            Label help = new Label();
            help.SetBounds(12, 9, 396, 44);
            help.Text = "Checked fields are displayed. The list order is the tab order; select a field and use Up and Down to change it.";

            CheckedListBox list = new CheckedListBox();
            list.SetBounds(12, 56, 300, 330);
            list.CheckOnClick = true;
            foreach (string group in groupNames.OrderBy(g => groupTabIndex[g]))
            {
                list.Items.Add(group, groupVisible[group]);
            }
            list.ItemCheck += (s, e) =>
            {
                // The call field cannot be hidden.
                if (onlyMovableGroups.Contains((string)list.Items[e.Index]))
                {
                    e.NewValue = CheckState.Checked;
                }
            };

            Button up = new Button();
            up.SetBounds(324, 56, 84, 28);
            up.Text = "Up";
            up.Click += (s, e) => MoveListItem(list, -1);

            Button down = new Button();
            down.SetBounds(324, 90, 84, 28);
            down.Text = "Down";
            down.Click += (s, e) => MoveListItem(list, 1);

            CheckBox reposition = new CheckBox();
            reposition.SetBounds(12, 394, 396, 24);
            reposition.Text = "Enable Repositioning (drag fields on the main form)";
            reposition.Checked = enabled;
            reposition.CheckedChanged += (s, e) => Enabled = reposition.Checked;

            Button save = new Button();
            save.SetBounds(232, 428, 84, 30);
            save.Text = "Save";
            save.Click += (s, e) =>
            {
                for (int i = 0; i < list.Items.Count; i++)
                {
                    string group = (string)list.Items[i];
                    SetVisibility(group, list.GetItemChecked(i));
                }
                ApplyListTabOrder(list);
                SavePositions();
                saved = true;
                f.Close();
            };

            Button cancel = new Button();
            cancel.SetBounds(324, 428, 84, 30);
            cancel.Text = "Cancel";
            cancel.Click += (s, e) => f.Close();

            f.FormClosed += (s, e) =>
            {
                Enabled = false;
                if (!saved)
                {
                    foreach (KeyValuePair<Control, Point> start in openingLocations)
                    {
                        start.Key.Location = start.Value;
                    }
                }
                optionsForm = null;
            };

            f.Controls.AddRange(new Control[] { help, list, up, down, reposition, save, cancel });
            f.AcceptButton = save;
            f.CancelButton = cancel;

            optionsForm = f;
            Form owner = groupControls.Values.SelectMany(l => l).Select(c => c.FindForm()).FirstOrDefault(x => x != null);
            if (owner != null)
            {
                f.Show(owner);
            }
            else
            {
                f.Show();
            }
        }

        /// <summary>
        /// Moves the selected group one place up (-1) or down (1); only-movable groups keep their
        /// place and nothing is moved past them.
        /// </summary>
        private void MoveListItem(CheckedListBox list, int step)
        {
            int from = list.SelectedIndex;
            int to = from + step;
            if (from < 0 || to < 0 || to >= list.Items.Count)
            {
                return;
            }
            if (onlyMovableGroups.Contains((string)list.Items[from]) || onlyMovableGroups.Contains((string)list.Items[to]))
            {
                return;
            }

            object item = list.Items[from];
            bool isChecked = list.GetItemChecked(from);
            list.Items.RemoveAt(from);
            list.Items.Insert(to, item);
            list.SetItemChecked(to, isChecked);
            list.SelectedIndex = to;
        }

        /// <summary>
        /// Gives the groups the tab indexes they had, in the list's order, so gaps such as the
        /// frequency display's 1002 stay after every entry field.
        /// </summary>
        private void ApplyListTabOrder(CheckedListBox list)
        {
            List<int> indexes = groupTabIndex.Values.OrderBy(i => i).ToList();
            for (int i = 0; i < list.Items.Count; i++)
            {
                SetTabIndex((string)list.Items[i], indexes[i]);
            }
        }

        #endregion
    }
}

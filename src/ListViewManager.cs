/*
 * Provides static helpers for WinForms list views: building columns, adding and removing rows,
 * copying rows to the clipboard as tab-separated text, and saving or restoring column order and
 * widths. Order and widths are kept in settings files keyed by column number. Order files map
 * display position to column index, while width files map column index to width. When a load
 * fails, the method shows a message and deletes the file, so the next load finds no file and
 * leaves the columns as they are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ZalleDor
{
    public static class ListviewManager
    {
        /// <summary>
        /// Clears any existing columns first, then adds one left-aligned column per header at a
        /// starting width of 100.
        /// </summary>
        public static void SetHeaders(ListView qlv, string[] qheaders, bool HideSelection = true)
        {
            qlv.HideSelection = HideSelection;
            qlv.Columns.Clear();
            foreach (string i in qheaders) qlv.Columns.Add(i, 100, HorizontalAlignment.Left);
        }

        /// <summary>
        /// Widths are applied to columns in order from column 0. Passing more widths than there are
        /// columns throws.
        /// </summary>
        public static void SetHeaderWidths(ListView qlv, int[] qwidths)
        {
            int itimes = 0;
            foreach (int i in qwidths)
            {
                qlv.Columns[itimes].Width = i;
                itimes++;
            }
        }

        public static void AddItem(ListView qlv, string qitem, string[] qsubitems)
        {
            // The first string becomes the item's text, and the array fills the following columns.
            qlv.Items.Add(qitem).SubItems.AddRange(qsubitems);
        }

        public static void InsertItem(ListView qlv, string qitem, string[] qsubitems, int row)
        {
        }

        public static void ClearItems(ListView qlv)
        {
            qlv.Items.Clear();
        }

        public static void RemoveItem(ListView qlv, int item)
        {
            qlv.Items.RemoveAt(item);
        }

        /// <summary>
        /// Produces a header line plus one line per row. Every cell is followed by a tab, and each
        /// line ends with CR LF. Column i reads SubItems[i], where SubItems[0] is the item text, so
        /// each row needs at least as many subitems as there are columns.
        /// </summary>
        public static void CopyListViewToClipboard(ListView lv)
        {
            StringBuilder myString = new StringBuilder();
            for (int i = 0; i < lv.Columns.Count; i++)
            {
                myString.Append(lv.Columns[i].Text);
                myString.Append("\t");
            }
            myString.Append("\r\n");
            for (int j = 0; j < lv.Items.Count; j++)
            {
                for (int i = 0; i < lv.Columns.Count; i++)
                {
                    myString.Append(lv.Items[j].SubItems[i].Text);
                    myString.Append("\t");
                }
                myString.Append("\r\n");
            }

            Clipboard.SetText(myString.ToString());
        }

        /// <summary>
        /// Uses the same layout as CopyListViewToClipboard, but writes only selected rows. The
        /// header line is written even when nothing is selected.
        /// </summary>
        public static void CopyListViewSelectedToClipboard(ListView lv)
        {
            StringBuilder myString = new StringBuilder();
            for (int i = 0; i < lv.Columns.Count; i++)
            {
                myString.Append(lv.Columns[i].Text);
                myString.Append("\t");
            }
            myString.Append("\r\n");
            for (int j = 0; j < lv.Items.Count; j++)
            {
                if (lv.Items[j].Selected == true)
                {
                    for (int i = 0; i < lv.Columns.Count; i++)
                    {
                        myString.Append(lv.Items[j].SubItems[i].Text);
                        myString.Append("\t");
                    }
                    myString.Append("\r\n");
                }
            }
            Clipboard.SetText(myString.ToString());
        }

        public static void SaveColumnOrder(ListView l, string path)
        {
            try
            {
                UserPreferencesGeneric myCustomSettings = new UserPreferencesGeneric();
                for (int i = 0; i < l.Columns.Count; i++)
                {
                    // Each entry is keyed by display position and stores the column's underlying
                    // index. For example, if column 3 is dragged to the front, the file saves "0"
                    // = "3".
                    myCustomSettings.UpdateUserPreferences(l.Columns[i].DisplayIndex.ToString(), l.Columns[i].Index.ToString());
                }

                myCustomSettings.SaveSettingsFile(path);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error saving colum order." + "\r\n\r\n" + ex.Message + "\r\n\r\n" + path, "Error Saving File", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        public static void LoadColumnOrder(ListView l, string path)
        {
            try
            {
                if (ApplicationPath.FileExists(path))
                {
                    UserPreferencesGeneric myCustomSettings = new UserPreferencesGeneric();
                    myCustomSettings.LoadSettingsFile(path);
                    for (int i = 0; i < l.Columns.Count; i++)
                    {
                        int sIndex = -1;
                        // Display positions are read back in order 0, 1, 2 and so on. A missing
                        // key leaves that position alone, and an index outside the column range
                        // throws into the catch below.
                        string sSetting = myCustomSettings.GetUserPerferences(i.ToString(), "");
                        if (sSetting.Length > 0)
                        {
                            int.TryParse(sSetting, out sIndex);
                            if (sIndex > -1) l.Columns[sIndex].DisplayIndex = i;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading column order file." + "\r\n\r\n" + ex.Message + "\r\n\r\n" + path, "Error Loading Column Order File", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                // The file is removed after a failed load so that the same error does not recur on
                // every load.
                ApplicationPath.DeleteFile(path);
            }
        }

        /// <summary>
        /// With AdjustForResolution, the saved value is normalised as described below. Otherwise
        /// the raw pixel width is stored under the column's index.
        /// </summary>
        public static void SaveColumnWidth(Form f, ListView l, string path, bool AdjustForResolution = true)
        {
            try
            {
                System.Drawing.Rectangle locCurrentScreen = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
                locCurrentScreen = Screen.FromControl(f).WorkingArea;
                // Widths are scaled to a 1920-wide screen, relative to the form's share of the
                // screen. Width 150 on a form filling a 1920 screen saves 150. On a 960-wide form
                // on that screen it saves 300, and on a form filling a 3840 screen it saves 75.
                double bwidth = 1920.0 / locCurrentScreen.Width;
                double cwidth = (double)f.Width / locCurrentScreen.Width;

                UserPreferencesGeneric myCustomSettings = new UserPreferencesGeneric();
                for (int i = 0; i < l.Columns.Count; i++)
                {
                    if (AdjustForResolution)
                    {
                        double temp = l.Columns[i].Width * bwidth / cwidth;
                        // Rounding is away from zero, so 150.5 is saved as 151.
                        int temp2 = (int)Math.Round(temp, 0, MidpointRounding.AwayFromZero);
                        myCustomSettings.UpdateUserPreferences(l.Columns[i].Index.ToString(), temp2.ToString());
                    }
                    else myCustomSettings.UpdateUserPreferences(l.Columns[i].Index.ToString(), l.Columns[i].Width.ToString());
                }
                myCustomSettings.SaveSettingsFile(path);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error saving colum width." + "\r\n\r\n" + ex.Message + "\r\n\r\n" + path, "Error Saving File", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        public static void LoadColumnWidth(ListView l, string path)
        {
            try
            {
                if (ApplicationPath.FileExists(path))
                {
                    UserPreferencesGeneric myCustomSettings = new UserPreferencesGeneric();
                    myCustomSettings.LoadSettingsFile(path);
                    for (int i = 0; i < l.Columns.Count; i++)
                    {
                        string sSetting = myCustomSettings.GetUserPerferences(i.ToString(), "");
                        if (sSetting.Length > 0)
                        {
                            int sIndex = 0;
                            // Stored values are applied as read, keyed by column index, and
                            // entries that fail to parse are skipped.
                            if (int.TryParse(sSetting, out sIndex)) l.Columns[i].Width = sIndex;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading column width file." + "\r\n\r\n" + ex.Message + "\r\n\r\n" + path, "Error Loading Column Width File", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                ApplicationPath.DeleteFile(path);
            }
        }
    }
}

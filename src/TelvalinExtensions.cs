/*
 * The Telvalin extensions to the main form: the world map that shows where the current call is
 * (red pin) and what was just logged (blue pin). AppendMenuItems adds the item that opens the map
 * to the View menu; worldMap is the open map window, if any.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    class TelvalinExtensions
    {
        /// <summary>
        /// The world map window last opened; it stays set after the window closes, so
        /// IsWorldMapActive checks whether it is still open.
        /// </summary>
        public static WorldMap worldMap = null;

        public static bool IsWorldMapActive
        {
            get { return worldMap != null && !worldMap.IsDisposed; }
        }

        #region Append Menu Items
        /// <summary>
        /// Adds "World Map" to the end of the given menu. Clicking it opens the map centred on the
        /// station's own position, or brings an open map to the front.
        /// </summary>
        public static void AppendMenuItems(ToolStripMenuItem menu)
        {
            ToolStripMenuItem worldMapItem = new ToolStripMenuItem("World Map");
            worldMapItem.Name = "telvalinWorldMapToolStripMenuItem";
            worldMapItem.Click += delegate (object sender, EventArgs e)
            {
                if (IsWorldMapActive)
                {
                    worldMap.WindowState = FormWindowState.Normal;
                    worldMap.BringToFront();
                    return;
                }
                // The map belongs to the form whose menu bar holds this menu.
                ToolStripItem topItem = menu;
                while (topItem.OwnerItem != null)
                {
                    topItem = topItem.OwnerItem;
                }
                // The map takes west longitudes as positive, the reverse of the station's setting.
                worldMap = new WorldMap(topItem.Owner.FindForm(), Variables.userLatitude, Variables.userLongitude * -1);
            };
            menu.DropDownItems.Add(new ToolStripSeparator());
            menu.DropDownItems.Add(worldMapItem);
        }
        #endregion
    }
}

/*
 * WorldMap: the spot map. Pins mark looked-up calls (red) and logged contacts (blue). The
 * constructor opens the window on the given owner, centred on the station's position (longitude
 * passed east-positive).
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class WorldMap : Form
    {
        public WorldMap(Form owner, double latitude, double longitude)
        {
            throw new NotImplementedException();
        }

        // Pins a call on the map. The only caller passes false for the three flags after the lifetime
        // and null for the two texts after the icon.
        public void AddMarker(double latitude, double longitude, string call, bool expires, int lifetimeMilliseconds, bool flash, bool centre, bool isSpot, string iconFile, string popupText, string qth, string frequency, string band, string mode, string status)
        {
            throw new NotImplementedException();
        }

        // Changes the pin of a call already on the map, e.g. to blue once the contact is logged.
        public void SetIcon(string call, string iconFile)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * WorldMap: the spot map. Pins mark looked-up calls (red), logged contacts (blue) and DX spots
 * (purple), each with its call, on a latitude/longitude grid drawn with System.Drawing
 * (equirectangular, the station's longitude in the middle, the station itself a green dot). A
 * pin with a lifetime is taken off when it runs out. The constructor opens the window on the
 * given owner, centred on the station's position (longitude passed east-positive), and makes it
 * the map TelvalinExtensions.worldMap points at.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    public class WorldMap : Form
    {
        #region Fields

        private class Marker
        {
            public double Latitude;
            public double Longitude;
            public string Call;
            public string Text;
            public Color Colour;
            // DateTime.MaxValue for a pin that stays.
            public DateTime Expires;
        }

        private readonly double homeLatitude;
        private readonly double homeLongitude;
        private readonly List<Marker> markers = new List<Marker>();
        private Timer tmrExpire;

        #endregion

        public WorldMap(Form owner, double latitude, double longitude)
        {
            homeLatitude = latitude;
            homeLongitude = longitude;
            InitializeComponent();
            TelvalinExtensions.worldMap = this;
            Owner = owner;
            Show();
        }

        #region Component Setup

        private void InitializeComponent()
        {
            tmrExpire = new Timer();
            SuspendLayout();
            tmrExpire.Interval = 1000;
            tmrExpire.Tick += tmrExpire_Tick;
            tmrExpire.Enabled = true;
            BackColor = Color.FromArgb(24, 52, 96);
            ClientSize = new Size(1000, 500);
            DoubleBuffered = true;
            Name = "WorldMap";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "World Map";
            Paint += WorldMap_Paint;
            Resize += delegate { Invalidate(); };
            FormClosed += delegate { tmrExpire.Dispose(); };
            ResumeLayout(false);
        }

        #endregion

        #region Markers

        /// <summary>
        /// Pins a call on the map (longitude east-positive), replacing an earlier pin of the call.
        /// The pin's colour is named by the start of the icon file ("red-pin.png"); a spot's pin
        /// also shows its band, mode and status. Pins that expire go after lifetimeMilliseconds.
        /// </summary>
        public void AddMarker(double latitude, double longitude, string call, bool expires, int lifetimeMilliseconds, bool flash, bool centre, bool isSpot, string iconFile, string popupText, string qth, string frequency, string band, string mode, string status)
        {
            markers.RemoveAll(m => m.Call == call);
            Marker marker = new Marker();
            marker.Latitude = latitude;
            marker.Longitude = longitude;
            marker.Call = call;
            marker.Text = isSpot ? call + " " + band + " " + mode + " " + (status ?? "") : call;
            marker.Colour = PinColour(iconFile);
            marker.Expires = expires ? DateTime.UtcNow.AddMilliseconds(lifetimeMilliseconds) : DateTime.MaxValue;
            markers.Add(marker);
            Invalidate();
        }

        /// <summary>
        /// Changes the pin of a call already on the map, e.g. to blue once the contact is logged;
        /// a blue pin then stays for the blue pin duration.
        /// </summary>
        public void SetIcon(string call, string iconFile)
        {
            foreach (Marker m in markers.FindAll(x => x.Call == call))
            {
                m.Colour = PinColour(iconFile);
                if (iconFile.StartsWith("blue"))
                {
                    m.Expires = DateTime.UtcNow.AddMilliseconds(MiscellaneousFunctions.CalcMilliseconds(Variables.WorldMapBluePinMinutesDuration));
                }
            }
            Invalidate();
        }

        private static Color PinColour(string iconFile)
        {
            Color c = Color.FromName((iconFile ?? "").Split('-')[0]);
            return c.IsKnownColor ? c : Color.Red;
        }

        #endregion

        #region Drawing

        // Equirectangular, with the station's longitude in the middle.
        private PointF ToPoint(double latitude, double longitude)
        {
            double x = ((longitude - homeLongitude + 540) % 360) / 360.0;
            double y = (90 - latitude) / 180.0;
            return new PointF((float)(x * ClientSize.Width), (float)(y * ClientSize.Height));
        }

        private void WorldMap_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            using (Pen grid = new Pen(Color.FromArgb(70, 110, 160)))
            {
                for (int lat = -60; lat <= 60; lat += 30)
                {
                    PointF p = ToPoint(lat, homeLongitude);
                    g.DrawLine(grid, 0, p.Y, ClientSize.Width, p.Y);
                }
                for (int lon = -180; lon < 180; lon += 30)
                {
                    PointF p = ToPoint(0, lon);
                    g.DrawLine(grid, p.X, 0, p.X, ClientSize.Height);
                }
            }
            PointF home = ToPoint(homeLatitude, homeLongitude);
            g.FillEllipse(Brushes.LimeGreen, home.X - 5, home.Y - 5, 10, 10);
            foreach (Marker m in markers)
            {
                PointF p = ToPoint(m.Latitude, m.Longitude);
                using (Brush b = new SolidBrush(m.Colour))
                {
                    g.FillEllipse(b, p.X - 5, p.Y - 12, 10, 10);
                    g.FillPolygon(b, new[] { new PointF(p.X - 3, p.Y - 4), new PointF(p.X + 3, p.Y - 4), new PointF(p.X, p.Y) });
                }
                g.DrawString(m.Text, Font, Brushes.White, p.X + 6, p.Y - 14);
            }
        }

        private void tmrExpire_Tick(object sender, EventArgs e)
        {
            if (markers.RemoveAll(m => m.Expires <= DateTime.UtcNow) > 0)
            {
                Invalidate();
            }
        }

        #endregion
    }
}

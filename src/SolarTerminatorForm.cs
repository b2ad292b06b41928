/*
 * SolarTerminatorForm: the gray-line (day/night terminator) map. The constructor opens the
 * window on the given owner. It draws, with System.Drawing, a latitude/longitude grid with the
 * night side shaded from the sun's position at the current UTC time, the twilight band lighter,
 * the sub-solar point and the station; it redraws each minute. IsActive tells SaveSettings
 * whether the window is open, so that it is reopened at the next start.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    public class SolarTerminatorForm : Form
    {
        // Open windows set this; SaveSettings stores it as GrayLineMapActiveOnForm1Close.
        public static bool IsActive = false;

        private Timer tmrRedraw;

        public SolarTerminatorForm(Form owner)
        {
            InitializeComponent();
            IsActive = true;
            Owner = owner;
            Show();
        }

        private void InitializeComponent()
        {
            tmrRedraw = new Timer();
            SuspendLayout();
            tmrRedraw.Interval = 60000;
            tmrRedraw.Tick += delegate { Invalidate(); };
            tmrRedraw.Enabled = true;
            BackColor = Color.FromArgb(90, 150, 220);
            ClientSize = new Size(720, 360);
            DoubleBuffered = true;
            Name = "SolarTerminatorForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Gray Line";
            Paint += SolarTerminatorForm_Paint;
            Resize += delegate { Invalidate(); };
            FormClosed += SolarTerminatorForm_FormClosed;
            ResumeLayout(false);
        }

        /// <summary>
        /// The sub-solar point at a UTC time: declination from the day of the year, longitude
        /// (east-positive) from the time of day with the equation of time.
        /// </summary>
        public static PointF SubSolarPoint(DateTime utc)
        {
            double day = utc.DayOfYear - 1 + utc.TimeOfDay.TotalHours / 24.0;
            double g = 2 * Math.PI / 365.0 * day;
            double declination = 0.006918 - 0.399912 * Math.Cos(g) + 0.070257 * Math.Sin(g) - 0.006758 * Math.Cos(2 * g)
                + 0.000907 * Math.Sin(2 * g) - 0.002697 * Math.Cos(3 * g) + 0.00148 * Math.Sin(3 * g);
            double equationMinutes = 229.18 * (0.000075 + 0.001868 * Math.Cos(g) - 0.032077 * Math.Sin(g) - 0.014615 * Math.Cos(2 * g) - 0.040849 * Math.Sin(2 * g));
            double longitude = -15.0 * (utc.TimeOfDay.TotalHours - 12 + equationMinutes / 60.0);
            longitude = ((longitude + 540) % 360) - 180;
            return new PointF((float)longitude, (float)(declination * 180 / Math.PI));
        }

        /// <summary>
        /// The sun's elevation in degrees at a place (longitude east-positive) for a sub-solar point.
        /// </summary>
        public static double SunElevation(double latitude, double longitude, PointF sun)
        {
            double r = Math.PI / 180;
            double cos = Math.Sin(latitude * r) * Math.Sin(sun.Y * r) + Math.Cos(latitude * r) * Math.Cos(sun.Y * r) * Math.Cos((longitude - sun.X) * r);
            return Math.Asin(Math.Max(-1, Math.Min(1, cos))) / r;
        }

        private void SolarTerminatorForm_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int w = ClientSize.Width;
            int h = ClientSize.Height;
            PointF sun = SubSolarPoint(DateTime.UtcNow);
            // Night and twilight are filled cell by cell, 4 pixels a side.
            using (Brush night = new SolidBrush(Color.FromArgb(20, 30, 70)))
            using (Brush twilight = new SolidBrush(Color.FromArgb(55, 80, 140)))
            {
                for (int y = 0; y < h; y += 4)
                {
                    double lat = 90 - (y + 2) * 180.0 / h;
                    for (int x = 0; x < w; x += 4)
                    {
                        double elevation = SunElevation(lat, (x + 2) * 360.0 / w - 180, sun);
                        if (elevation < -6)
                        {
                            g.FillRectangle(night, x, y, 4, 4);
                        }
                        else if (elevation < 0)
                        {
                            g.FillRectangle(twilight, x, y, 4, 4);
                        }
                    }
                }
            }
            using (Pen grid = new Pen(Color.FromArgb(120, 255, 255, 255)))
            {
                for (int i = 1; i < 6; i++)
                {
                    g.DrawLine(grid, 0, i * h / 6, w, i * h / 6);
                }
                for (int i = 1; i < 12; i++)
                {
                    g.DrawLine(grid, i * w / 12, 0, i * w / 12, h);
                }
            }
            float sx = (sun.X + 180) * w / 360f;
            float sy = (90 - sun.Y) * h / 180f;
            g.FillEllipse(Brushes.Yellow, sx - 7, sy - 7, 14, 14);
            // The station's longitude is kept west-positive.
            float hx = (float)((-Variables.userLongitude + 180) * w / 360);
            float hy = (float)((90 - Variables.userLatitude) * h / 180);
            g.FillEllipse(Brushes.LimeGreen, hx - 4, hy - 4, 8, 8);
            g.DrawString(DateTime.UtcNow.ToString("HH:mm") + " UTC", Font, Brushes.White, 4, 4);
        }

        private void SolarTerminatorForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            tmrRedraw.Dispose();
            IsActive = false;
        }
    }
}

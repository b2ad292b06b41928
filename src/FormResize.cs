/*
 * Fits a form laid out at a reference client size to the screen, shrinks it to a percentage, and
 * saves and restores its location and size. Scaling moves and sizes every child control in
 * proportion and, when asked, scales their fonts, so the layout keeps its look at any size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZalleDor
{
    public static class FormResize
    {
        #region Scaling

        /// <summary>
        /// Fits the form to fraction of its screen's working area, less reservedHeight pixels.
        /// The form's layout is taken to be in referenceWidth x referenceHeight client pixels, so
        /// every control is scaled from there; fonts scale by the smaller of the two factors.
        /// </summary>
        public static void Resize(Form f, double fraction, int reservedHeight, int referenceWidth, int referenceHeight, bool scaleFonts)
        {
            Rectangle area = Screen.FromControl(f).WorkingArea;
            int borderWidth = f.Width - f.ClientSize.Width;
            int borderHeight = f.Height - f.ClientSize.Height;

            double sx = (area.Width * fraction - borderWidth) / referenceWidth;
            double sy = (area.Height * fraction - borderHeight - reservedHeight) / referenceHeight;

            ScaleLayout(f, new Size((int)Math.Round(referenceWidth * sx), (int)Math.Round(referenceHeight * sy)), sx, sy, scaleFonts);
            CenterInArea(f, area);
        }

        /// <summary>
        /// Shrinks the form and its layout to fraction of its current size (0.8 gives 80%) and
        /// centres it on its screen.
        /// </summary>
        public static void MakeFormPercentageSmaller(Form f, double fraction, bool scaleFonts)
        {
            Size client = new Size((int)Math.Round(f.ClientSize.Width * fraction), (int)Math.Round(f.ClientSize.Height * fraction));
            ScaleLayout(f, client, fraction, fraction, scaleFonts);
            CenterInArea(f, Screen.FromControl(f).WorkingArea);
        }

        /// <summary>
        /// Gives the form its new client size, then scales the bounds of every control on it (and
        /// inside containers) by sx and sy. All bounds and fonts are read first, and the controls
        /// are placed after the resize, so anchoring and inherited fonts cannot scale a control
        /// twice.
        /// </summary>
        private static void ScaleLayout(Form f, Size newClientSize, double sx, double sy, bool scaleFonts)
        {
            if (sx <= 0 || sy <= 0)
            {
                return;
            }

            List<Control> controls = new List<Control>();
            CollectControls(f, controls);
            Dictionary<Control, Rectangle> bounds = controls.ToDictionary(c => c, c => c.Bounds);
            Dictionary<Control, Font> fonts = controls.ToDictionary(c => c, c => c.Font);

            f.ClientSize = newClientSize;

            f.SuspendLayout();
            if (scaleFonts)
            {
                float s = (float)Math.Min(sx, sy);
                foreach (Control c in controls)
                {
                    // The form's own font is left alone: with font auto-scaling it would rescale
                    // the whole form a second time.
                    c.Font = new Font(fonts[c].FontFamily, Math.Max(1f, fonts[c].Size * s), fonts[c].Style, fonts[c].Unit);
                }
            }
            foreach (Control c in controls)
            {
                // Split container panels take their bounds from the splitter.
                if (c is SplitterPanel)
                {
                    continue;
                }
                Rectangle b = bounds[c];
                c.SetBounds((int)Math.Round(b.X * sx), (int)Math.Round(b.Y * sy), (int)Math.Round(b.Width * sx), (int)Math.Round(b.Height * sy));
            }
            f.ResumeLayout();
        }

        private static void CollectControls(Control parent, List<Control> controls)
        {
            foreach (Control c in parent.Controls)
            {
                controls.Add(c);
                CollectControls(c, controls);
            }
        }

        private static void CenterInArea(Form f, Rectangle area)
        {
            f.StartPosition = FormStartPosition.Manual;
            f.Location = new Point(area.Left + Math.Max(0, (area.Width - f.Width) / 2), area.Top + Math.Max(0, (area.Height - f.Height) / 2));
        }

        #endregion

        #region Location and size

        /// <summary>
        /// Restores the location and size saved by SaveFormLocationAndSize. Returns false, leaving
        /// the form as it is, when the file is missing or unreadable, or (keepOnScreen) when the
        /// saved title bar would be off every screen. The size is not restored when locationOnly
        /// is set or a form size percentage between 20% and 100% is in effect, since that
        /// percentage decides the size; a restored size rescales the layout.
        /// </summary>
        public static bool OpenFormLocationAndSize(Form f, string path, bool locationOnly, bool keepOnScreen, bool showForm, bool scaleFonts, double formSizeFraction)
        {
            if (!ApplicationPath.FileExists(path))
            {
                return false;
            }

            try
            {
                UserPreferencesGeneric settings = new UserPreferencesGeneric();
                settings.LoadSettingsFile(path);

                int left, top, width, height;
                if (!int.TryParse(settings.GetUserPerferences("Left", ""), out left)
                    || !int.TryParse(settings.GetUserPerferences("Top", ""), out top)
                    || !int.TryParse(settings.GetUserPerferences("Width", ""), out width)
                    || !int.TryParse(settings.GetUserPerferences("Height", ""), out height))
                {
                    return false;
                }

                bool percentageInEffect = formSizeFraction > .2 && formSizeFraction < 1;
                if (!ApplyLocationAndSize(f, left, top, width, height, locationOnly || percentageInEffect, keepOnScreen, scaleFonts))
                {
                    return false;
                }
                if (showForm)
                {
                    f.Show();
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading form location and size file." + "\r\n\r\n" + ex.Message + "\r\n\r\n" + path, "Error Loading Form Location and Size", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                // A file that fails to load is deleted so the error does not repeat at every start.
                ApplicationPath.DeleteFile(path);
                return false;
            }
        }

        /// <summary>
        /// Applies a location and size kept in the settings, if they are usable (at least 100 x
        /// 100 and, with keepOnScreen, on a screen); otherwise the form keeps its placement.
        /// </summary>
        public static void CheckForValidManualLocationAndSizeAndShow(Form f, int left, int top, int height, int width, bool showForm, bool keepOnScreen, bool scaleFonts)
        {
            ApplyLocationAndSize(f, left, top, width, height, false, keepOnScreen, scaleFonts);
            if (showForm)
            {
                f.Show();
            }
        }

        private static bool ApplyLocationAndSize(Form f, int left, int top, int width, int height, bool locationOnly, bool keepOnScreen, bool scaleFonts)
        {
            if (width < 100 || height < 100)
            {
                return false;
            }

            // The title bar must be reachable: a point just inside its left end has to lie in
            // some screen's working area.
            Point titleBar = new Point(left + Math.Min(100, width / 2), top + 10);
            if (keepOnScreen && !Screen.AllScreens.Any(s => s.WorkingArea.Contains(titleBar)))
            {
                return false;
            }

            if (!locationOnly && (width != f.Width || height != f.Height))
            {
                int borderWidth = f.Width - f.ClientSize.Width;
                int borderHeight = f.Height - f.ClientSize.Height;
                Size client = new Size(width - borderWidth, height - borderHeight);
                ScaleLayout(f, client, (double)client.Width / f.ClientSize.Width, (double)client.Height / f.ClientSize.Height, scaleFonts);
            }

            f.StartPosition = FormStartPosition.Manual;
            f.Location = new Point(left, top);
            return true;
        }

        /// <summary>
        /// Saves the form's normal (not minimized or maximized) bounds. With resetToDefault the
        /// file is removed instead, so the next start uses the default placement.
        /// </summary>
        public static void SaveFormLocationAndSize(Form f, string path, bool resetToDefault)
        {
            try
            {
                if (resetToDefault)
                {
                    if (ApplicationPath.FileExists(path))
                    {
                        ApplicationPath.DeleteFile(path);
                    }
                    return;
                }

                Rectangle b = f.WindowState == FormWindowState.Normal ? f.Bounds : f.RestoreBounds;
                UserPreferencesGeneric settings = new UserPreferencesGeneric();
                settings.UpdateUserPreferences("Left", b.Left.ToString());
                settings.UpdateUserPreferences("Top", b.Top.ToString());
                settings.UpdateUserPreferences("Width", b.Width.ToString());
                settings.UpdateUserPreferences("Height", b.Height.ToString());
                settings.SaveSettingsFile(path);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error saving form location and size." + "\r\n\r\n" + ex.Message + "\r\n\r\n" + path, "Error Saving File", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        #endregion
    }
}

/*
 * Makes room for the DX spot list on the main form when DX spotting is on: the list is shown
 * across the bottom of the form. The form and the spot list are handed over in the static fields
 * before ResizeForDXSpotting runs; the main form then fits its log list above it.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public static class ResizeDXSpotting
    {
        /// <summary>
        /// The form that holds the spot list.
        /// </summary>
        public static Form f;

        /// <summary>
        /// The DX spot list. It keeps its left edge as laid out.
        /// </summary>
        public static Control c;

        /// <summary>
        /// Share of the form's client height the spot list takes, about nine rows at the
        /// reference size.
        /// </summary>
        private const double SpotListShare = 0.2;

        /// <summary>
        /// Shows the spot list along the bottom of the client area, stretched to the right edge,
        /// with the same small margin below and to the right.
        /// </summary>
        public static void ResizeForDXSpotting()
        {
            if (f == null || c == null)
            {
                return;
            }

            const int margin = 6;
            int height = (int)(f.ClientSize.Height * SpotListShare);
            c.SetBounds(c.Left, f.ClientSize.Height - height - margin, Math.Max(0, f.ClientSize.Width - c.Left - margin), height);
            c.Visible = true;
            c.BringToFront();
        }
    }
}

/*
 * SolarTerminatorForm: the gray-line (day/night terminator) map. The constructor opens the
 * window on the given owner. IsActive tells SaveSettings whether the window is open, so that it
 * is reopened at the next start.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class SolarTerminatorForm : Form
    {
        // Open windows set this; SaveSettings stores it as GrayLineMapActiveOnForm1Close.
        public static bool IsActive = false;

        public SolarTerminatorForm(Form owner)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * frmRigInterface: the rig interface setup for the given rig link (Ctrl+R).
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmRigInterface : Form
    {
        public frmRigInterface(RigInterface rig)
        {
            throw new NotImplementedException();
        }
    }
}

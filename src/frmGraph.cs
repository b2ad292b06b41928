/*
 * frmGraph: graph of contacts over time (Statistics menu).
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmGraph : Form
    {
        public frmGraph()
        {
            throw new NotImplementedException();
        }
    }
}

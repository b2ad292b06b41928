/*
 * Juliet: the chatbot help window (Help > Ask Juliet). The constructor opens the window on
 * the given owner.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class Juliet : Form
    {
        public Juliet(Form owner)
        {
            throw new NotImplementedException();
        }
    }
}

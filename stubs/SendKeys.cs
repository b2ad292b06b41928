/*
 * Stand-in for System.Windows.Forms.SendKeys. Under Mono on X11 its Send does nothing: no key
 * reaches the focused control, so "{tab}" never moves on (Leap Over RST Fields, the call field's
 * frequency entry). The program sends only "{tab}", so only that key is here: like a queued Tab
 * key it moves the focus to the next control in tab order once the current event has finished.
 */
namespace System.Windows.Forms
{
    public static class SendKeys
    {
        public static void Send(string keys)
        {
            foreach (Form f in Application.OpenForms)
            {
                if (f.ContainsFocus)
                {
                    // Queued like a key, so an Enter handler that sends it finishes first.
                    f.BeginInvoke((MethodInvoker)delegate
                    {
                        f.SelectNextControl(f.ActiveControl, true, true, true, true);
                    });
                    return;
                }
            }
        }
    }
}

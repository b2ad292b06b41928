/*
 * Adds an extension that sets a control's non-public DoubleBuffered property through reflection,
 * switching buffering on controls that don't expose it.
 */
namespace ZalleDor
{
    public static class ControlExtensions
    {
        public static void DoubleBuffered(this System.Windows.Forms.Control control, bool enable)
        {
            var doubleBufferPropertyInfo = control.GetType().GetProperty("DoubleBuffered", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            doubleBufferPropertyInfo.SetValue(control, enable, null);
        }
    }
}

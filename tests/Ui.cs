using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// Theme is one palette for the whole process, so the tests take turns with it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorneZa.Tests
{
    internal static class Ui
    {
        // Calls a control's protected handler, as the window message behind it would.
        public static void Raise(Control control, string handler, EventArgs e)
        {
            control.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic,
                null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        public static MouseEventArgs Mouse(int x, int y, int delta = 0)
        {
            return new MouseEventArgs(MouseButtons.Left, 1, x, y, delta);
        }

        public static KeyEventArgs Key(Keys key)
        {
            return new KeyEventArgs(key);
        }

        // The control painted by itself onto a fresh bitmap.
        public static Bitmap Render(Control control)
        {
            Bitmap bitmap = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bitmap, new Rectangle(0, 0, control.Width, control.Height));
            return bitmap;
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;

namespace NorneZa
{
    // A dialog's body: its children top to bottom across its width, each as tall as it asks for.
    // Its own Height becomes the total, which is how a dialog tells ScrollHost how tall it wants
    // to be.
    internal class Stack : Panel
    {
        private static readonly int Side = UiHelpers.ToPixels(20);
        private static readonly int Gap = UiHelpers.ToPixels(14);
        private int _laidWidth = -1;

        public Stack()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
        }

        public void Relayout()
        {
            _laidWidth = Width;
            int width = Math.Max(0, Width - 2 * Side);
            int y = Side;
            bool first = true;
            foreach (Control child in Controls)
            {
                // Before the dialog is shown every child reads as hidden, so a hidden child is
                // skipped only while the Stack shows; one with no height (an empty Banner) always.
                if (Visible && !child.Visible)
                {
                    continue;
                }
                IAutoHeight auto = child as IAutoHeight;
                int height = auto != null ? auto.HeightFor(width) : child.Height;
                if (height <= 0)
                {
                    continue;
                }
                if (!first)
                {
                    y += Gap;
                }
                first = false;
                child.SetBounds(Side, y, width, height);
                y += height;
            }
            Height = y + Side;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (Width != _laidWidth)
            {
                Relayout();
            }
        }
    }
}

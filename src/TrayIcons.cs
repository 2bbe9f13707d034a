/*
 * Builds the app's window icon and its per-state tray icons from embedded resources, keeping each
 * in a static field once it loads. Create picks a colour for an AgentState and uses DrawMark to
 * paint the mark in that colour onto a 32x32 bitmap, or paints a plain disc if the mark is absent.
 * It then adds a corner dot for Problem and turns the bitmap into an Icon. Every resource read
 * goes through Stream, which yields null rather than throwing, so callers fall back instead of
 * failing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace NorneZa
{
    internal enum AgentState { Idle, Working, Problem, Paused, Unconfigured }

    // The mark is an embedded PNG; when it cannot be loaded a plain disc in the state's colour
    // stands in for it.
    internal static class TrayIcons
    {
        private static Image _mark;
        private static Icon _app;

        public static Image Mark
        {
            // A null result is not stored, so while the resource is missing each access tries to
            // load it again.
            get { return _mark ?? (_mark = Load("NorneZa.assets.mark.png")); }
        }

        // Embedded as an .ico rather than .png: Explorer and the taskbar read the frame matching the
        // asking size, where a PNG is squashed from a different ratio
        public static Icon App
        {
            get
            {
                if (_app != null)
                {
                    return _app;
                }
                using (Stream s = Stream("NorneZa.app.ico"))
                {
                    // With no .ico resource, the window icon is the Idle tray icon: the blue mark
                    // or disc.
                    return _app = s != null ? new Icon(s) : Create(AgentState.Idle);
                }
            }
        }

        // One source for the mark in every place, recoloured to a single flat colour while its
        // transparency is kept
        public static void DrawMark(Graphics g, RectangleF box, Color colour)
        {
            Image mark = Mark;
            if (mark == null)
            {
                return;
            }
            using (ImageAttributes attrs = new ImageAttributes())
            {
                // The colour rows are zero and the last row adds the target colour, so every pixel
                // becomes that colour while the alpha row keeps its transparency; a
                // half-transparent pixel of any hue comes out as the colour at half opacity.
                attrs.SetColorMatrix(new ColorMatrix(new float[][]
                {
                    new float[5], new float[5], new float[5],
                    new float[] { 0, 0, 0, 1, 0 },
                    new float[] { colour.R / 255f, colour.G / 255f, colour.B / 255f, 0, 1f }
                }));
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                g.DrawImage(mark, new Rectangle((int)box.X, (int)box.Y, (int)box.Width, (int)box.Height),
                            0, 0, mark.Width, mark.Height, GraphicsUnit.Pixel, attrs);
            }
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool DestroyIcon(IntPtr handle);

        public static Icon Create(AgentState state)
        {
            // Idle and any other state fall through to blue; Paused and Unconfigured share the
            // grey.
            Color c = state == AgentState.Working ? Color.FromArgb(217, 119, 6)
                    : state == AgentState.Problem ? Color.FromArgb(220, 38, 38)
                    : state == AgentState.Paused || state == AgentState.Unconfigured ? Color.FromArgb(120, 129, 143)
                    : Color.FromArgb(37, 99, 235);
            using (Bitmap bmp = new Bitmap(32, 32))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.Clear(Color.Transparent);
                    if (Mark != null)
                    {
                        // A 32x26 box starting at y=3 leaves 3 pixels above and below the mark.
                        DrawMark(g, new RectangleF(0, 3, 32, 26), c);
                    }
                    else
                    {
                        using (SolidBrush b = new SolidBrush(c))
                        {
                            g.FillEllipse(b, 2, 2, 28, 28);
                        }
                    }
                    if (state == AgentState.Problem)
                    {
                        // The white disc and the 8-pixel coloured disc inset by 2 draw a coloured
                        // dot with a 2-pixel white rim in the lower-right corner.
                        using (SolidBrush white = new SolidBrush(Color.White)) { g.FillEllipse(white, 20, 19, 12, 12); }
                        using (SolidBrush dot = new SolidBrush(c)) { g.FillEllipse(dot, 22, 21, 8, 8); }
                    }
                }
                IntPtr h = bmp.GetHicon();
                try
                {
                    // Icon.FromHandle does not own the handle, so the clone is taken before the
                    // finally block releases the GDI handle from GetHicon.
                    using (Icon icon = Icon.FromHandle(h)) { return (Icon)icon.Clone(); }
                }
                finally
                {
                    DestroyIcon(h);
                }
            }
        }

        private static Image Load(string resource)
        {
            using (Stream s = Stream(resource))
            {
                if (s == null)
                {
                    return null;
                }
                using (Image img = Image.FromStream(s))
                {
                    // Copying into a new Bitmap lets the stream be disposed, which GDI+ otherwise
                    // forbids while the image from Image.FromStream is alive.
                    return new Bitmap(img);
                }
            }
        }

        private static Stream Stream(string resource)
        {
            try
            {
                return Assembly.GetExecutingAssembly().GetManifestResourceStream(resource);
            }
            catch
            {
                return null;
            }
        }
    }
}

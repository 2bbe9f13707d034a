using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace NorneZa
{
    // The line icons. Each is drawn on a 24-unit grid, fitted into the box and centred, as round
    // strokes of the given width.
    internal static class Glyph
    {
        public static void Draw(Graphics g, IconKind kind, RectangleF box, Color ink, float stroke)
        {
            float scale = Math.Min(box.Width, box.Height) / 24f;
            if (scale <= 0f)
            {
                return;
            }
            GraphicsState state = g.Save();
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.TranslateTransform(box.X + (box.Width - 24f * scale) / 2f, box.Y + (box.Height - 24f * scale) / 2f);
            g.ScaleTransform(scale, scale);
            // The pen lives on the grid, so its width is given back in grid units.
            using (Pen pen = new Pen(ink, stroke / scale))
            using (SolidBrush brush = new SolidBrush(ink))
            {
                pen.StartCap = pen.EndCap = LineCap.Round;
                pen.LineJoin = LineJoin.Round;
                Paint(g, kind, pen, brush);
            }
            g.Restore(state);
        }

        private static void Paint(Graphics g, IconKind kind, Pen pen, Brush brush)
        {
            switch (kind)
            {
                case IconKind.Cloud:
                    using (GraphicsPath path = new GraphicsPath())
                    {
                        path.AddArc(2.5f, 11f, 7f, 7f, 90, 180);
                        path.AddArc(7f, 5f, 10f, 10f, 180, 180);
                        path.AddArc(14.5f, 11f, 7f, 7f, 270, 180);
                        path.CloseFigure();
                        g.DrawPath(pen, path);
                    }
                    break;
                case IconKind.Monitor:
                    g.DrawRectangle(pen, 3f, 4f, 18f, 12f);
                    g.DrawLine(pen, 12f, 16f, 12f, 20f);
                    g.DrawLine(pen, 8f, 20f, 16f, 20f);
                    break;
                case IconKind.Sync:
                    // Two arcs chasing each other clockwise, each with a head on its tangent.
                    g.DrawArc(pen, 5f, 5f, 14f, 14f, 200, 140);
                    Head(g, pen, 18.58f, 9.61f, 0.34f, 0.94f);
                    g.DrawArc(pen, 5f, 5f, 14f, 14f, 20, 140);
                    Head(g, pen, 5.42f, 14.39f, -0.34f, -0.94f);
                    break;
                case IconKind.Up:
                    Arrow(g, pen, 12f, 19f, 12f, 5f);
                    break;
                case IconKind.Down:
                    Arrow(g, pen, 12f, 5f, 12f, 19f);
                    break;
                case IconKind.Both:
                    Arrow(g, pen, 8f, 19f, 8f, 5f);
                    Arrow(g, pen, 16f, 5f, 16f, 19f);
                    break;
                case IconKind.Clock:
                    g.DrawEllipse(pen, 3f, 3f, 18f, 18f);
                    g.DrawLines(pen, new[] { new PointF(12f, 7f), new PointF(12f, 12f), new PointF(15.5f, 14f) });
                    break;
                case IconKind.Bell:
                    using (GraphicsPath path = new GraphicsPath())
                    {
                        path.AddLine(5f, 17f, 7f, 15f);
                        path.AddLine(7f, 15f, 7f, 10.5f);
                        path.AddArc(7f, 5.5f, 10f, 10f, 180, 180);
                        path.AddLine(17f, 10.5f, 17f, 15f);
                        path.AddLine(17f, 15f, 19f, 17f);
                        path.CloseFigure();
                        g.DrawPath(pen, path);
                    }
                    g.DrawArc(pen, 10f, 18f, 4f, 3f, 0, 180);
                    break;
                case IconKind.Power:
                    g.DrawArc(pen, 5f, 5f, 14f, 14f, -60, 300);
                    g.DrawLine(pen, 12f, 3f, 12f, 11f);
                    break;
                case IconKind.Trash:
                    g.DrawLine(pen, 4f, 7f, 20f, 7f);
                    g.DrawLines(pen, new[] { new PointF(9f, 7f), new PointF(9f, 4.5f), new PointF(15f, 4.5f), new PointF(15f, 7f) });
                    g.DrawLines(pen, new[] { new PointF(6f, 7f), new PointF(7f, 20f), new PointF(17f, 20f), new PointF(18f, 7f) });
                    g.DrawLine(pen, 10f, 10.5f, 10f, 16.5f);
                    g.DrawLine(pen, 14f, 10.5f, 14f, 16.5f);
                    break;
                case IconKind.Undo:
                    g.DrawLine(pen, 5f, 9f, 14f, 9f);
                    g.DrawArc(pen, 9f, 9f, 10f, 10f, 270, 180);
                    g.DrawLine(pen, 14f, 19f, 8f, 19f);
                    Head(g, pen, 5f, 9f, -1f, 0f);
                    break;
                case IconKind.Check:
                    g.DrawLines(pen, new[] { new PointF(5f, 12.5f), new PointF(10f, 17.5f), new PointF(19f, 7f) });
                    break;
                case IconKind.Info:
                    g.DrawEllipse(pen, 3f, 3f, 18f, 18f);
                    g.DrawLine(pen, 12f, 11f, 12f, 16.5f);
                    Dot(g, pen, brush, 12f, 7.8f);
                    break;
                case IconKind.Warn:
                    g.DrawPolygon(pen, new[] { new PointF(12f, 3.5f), new PointF(21f, 19.5f), new PointF(3f, 19.5f) });
                    g.DrawLine(pen, 12f, 9.5f, 12f, 13.5f);
                    Dot(g, pen, brush, 12f, 16.5f);
                    break;
                case IconKind.Error:
                    g.DrawEllipse(pen, 3f, 3f, 18f, 18f);
                    g.DrawLine(pen, 9f, 9f, 15f, 15f);
                    g.DrawLine(pen, 15f, 9f, 9f, 15f);
                    break;
                case IconKind.Moon:
                    // A crescent: the part of one circle left outside a second, offset up and right.
                    using (GraphicsPath path = new GraphicsPath())
                    {
                        path.AddArc(4f, 4f, 16f, 16f, 8.6f, 252.8f);
                        path.AddArc(9.5f, 1.5f, 13f, 13f, 217f, -164f);
                        path.CloseFigure();
                        g.DrawPath(pen, path);
                    }
                    break;
                case IconKind.Sun:
                    g.DrawEllipse(pen, 8f, 8f, 8f, 8f);
                    for (int i = 0; i < 8; i++)
                    {
                        double a = i * Math.PI / 4;
                        float cx = (float)Math.Cos(a), cy = (float)Math.Sin(a);
                        g.DrawLine(pen, 12f + 6.5f * cx, 12f + 6.5f * cy, 12f + 9.5f * cx, 12f + 9.5f * cy);
                    }
                    break;
                case IconKind.Auto:
                    // Half light, half dark: a ring with its right half filled.
                    g.DrawEllipse(pen, 4f, 4f, 16f, 16f);
                    g.FillPie(brush, 4f, 4f, 16f, 16f, 270, 180);
                    break;
                case IconKind.Eye:
                    using (GraphicsPath path = new GraphicsPath())
                    {
                        path.AddBezier(2.5f, 12f, 6f, 5.5f, 18f, 5.5f, 21.5f, 12f);
                        path.AddBezier(21.5f, 12f, 18f, 18.5f, 6f, 18.5f, 2.5f, 12f);
                        path.CloseFigure();
                        g.DrawPath(pen, path);
                    }
                    g.DrawEllipse(pen, 9f, 9f, 6f, 6f);
                    break;
                case IconKind.Folder:
                    g.DrawPolygon(pen, new[] { new PointF(3f, 6f), new PointF(9f, 6f), new PointF(11f, 8f), new PointF(21f, 8f), new PointF(21f, 19f), new PointF(3f, 19f) });
                    break;
                case IconKind.Open:
                    // A box with an arrow leaving it through the top right corner.
                    g.DrawLines(pen, new[] { new PointF(18f, 13.5f), new PointF(18f, 19f), new PointF(5f, 19f), new PointF(5f, 6f), new PointF(10.5f, 6f) });
                    g.DrawLine(pen, 11f, 13f, 19f, 5f);
                    g.DrawLines(pen, new[] { new PointF(13.5f, 5f), new PointF(19f, 5f), new PointF(19f, 10.5f) });
                    break;
                case IconKind.Search:
                    g.DrawEllipse(pen, 4f, 4f, 11f, 11f);
                    g.DrawLine(pen, 13.5f, 13.5f, 20f, 20f);
                    break;
                case IconKind.Doc:
                    g.DrawPolygon(pen, new[] { new PointF(6f, 3f), new PointF(14f, 3f), new PointF(18f, 7f), new PointF(18f, 21f), new PointF(6f, 21f) });
                    g.DrawLines(pen, new[] { new PointF(14f, 3f), new PointF(14f, 7f), new PointF(18f, 7f) });
                    g.DrawLine(pen, 9f, 12f, 15f, 12f);
                    g.DrawLine(pen, 9f, 16f, 15f, 16f);
                    break;
                case IconKind.Close:
                    g.DrawLine(pen, 6f, 6f, 18f, 18f);
                    g.DrawLine(pen, 18f, 6f, 6f, 18f);
                    break;
                case IconKind.Play:
                    g.DrawPolygon(pen, new[] { new PointF(8f, 5f), new PointF(19f, 12f), new PointF(8f, 19f) });
                    break;
                case IconKind.Pause:
                    g.DrawLine(pen, 9f, 5f, 9f, 19f);
                    g.DrawLine(pen, 15f, 5f, 15f, 19f);
                    break;
            }
        }

        // A shaft with a head at its end.
        private static void Arrow(Graphics g, Pen pen, float fromX, float fromY, float toX, float toY)
        {
            g.DrawLine(pen, fromX, fromY, toX, toY);
            float length = (float)Math.Sqrt((toX - fromX) * (toX - fromX) + (toY - fromY) * (toY - fromY));
            Head(g, pen, toX, toY, (toX - fromX) / length, (toY - fromY) / length);
        }

        // Two arms swept back 45 degrees either side of the unit direction (dx, dy).
        private static void Head(Graphics g, Pen pen, float x, float y, float dx, float dy)
        {
            const float Arm = 4.5f, Cos = 0.7071f;
            float bx = -dx * Arm, by = -dy * Arm;
            g.DrawLines(pen, new[]
            {
                new PointF(x + (bx - by) * Cos, y + (bx + by) * Cos),
                new PointF(x, y),
                new PointF(x + (bx + by) * Cos, y + (by - bx) * Cos)
            });
        }

        // A round dot as wide as a little more than the stroke.
        private static void Dot(Graphics g, Pen pen, Brush brush, float x, float y)
        {
            float r = pen.Width * 0.65f;
            g.FillEllipse(brush, x - r, y - r, 2 * r, 2 * r);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using Xunit;

namespace NorneZa.Tests
{
    public class ArtTests
    {
        [Fact]
        public void EveryIconKindDrawsItsOwnPicture()
        {
            HashSet<string> pictures = new HashSet<string>();
            foreach (IconKind kind in Enum.GetValues(typeof(IconKind)))
            {
                using (Bitmap bitmap = new Bitmap(24, 24))
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    Glyph.Draw(g, kind, new RectangleF(0, 0, 24, 24), Color.Black, 1.5f);
                    StringBuilder alpha = new StringBuilder();
                    int ink = 0;
                    for (int y = 0; y < 24; y++)
                    {
                        for (int x = 0; x < 24; x++)
                        {
                            byte a = bitmap.GetPixel(x, y).A;
                            alpha.Append((char)a);
                            if (a > 128) ink++;
                        }
                    }
                    Assert.True(ink > 10, kind + " has no ink");
                    Assert.True(pictures.Add(alpha.ToString()), kind + " looks like another kind");
                }
            }
        }

        [Fact]
        public void CreateColoursTheTrayIconByState()
        {
            Color blue = Color.FromArgb(37, 99, 235), red = Color.FromArgb(220, 38, 38), grey = Color.FromArgb(120, 129, 143);
            Assert.Equal(new[] { blue, blue }, Pixels(AgentState.Idle, 16, 16, 21, 25));
            Assert.Equal(Color.FromArgb(217, 119, 6), Pixels(AgentState.Working, 16, 16)[0]);
            Assert.Equal(grey, Pixels(AgentState.Paused, 16, 16)[0]);
            Assert.Equal(grey, Pixels(AgentState.Unconfigured, 16, 16)[0]);
            // Problem adds a white ring round a red dot in the corner.
            Assert.Equal(new[] { red, Color.FromArgb(255, 255, 255), red }, Pixels(AgentState.Problem, 16, 16, 21, 25, 26, 25));
        }

        // The icon's colour at each (x, y) pair; every icon is 32 by 32.
        private static Color[] Pixels(AgentState state, params int[] at)
        {
            using (Icon icon = TrayIcons.Create(state))
            using (Bitmap bitmap = icon.ToBitmap())
            {
                Assert.Equal(new Size(32, 32), bitmap.Size);
                Color[] colours = new Color[at.Length / 2];
                for (int i = 0; i < colours.Length; i++)
                {
                    colours[i] = Color.FromArgb(bitmap.GetPixel(at[2 * i], at[2 * i + 1]).ToArgb());
                }
                return colours;
            }
        }

        [Fact]
        public void EmbeddedArtLoadsAndDrawMarkRecoloursKeepingAlpha()
        {
            Assert.NotNull(typeof(TrayIcons).Assembly.GetManifestResourceStream("NorneZa.app.ico"));
            Assert.NotNull(TrayIcons.App);
            Image mark = TrayIcons.Mark;
            Assert.Equal(new Size(40, 34), mark.Size);
            using (Bitmap bitmap = new Bitmap(40, 34, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    TrayIcons.DrawMark(g, new RectangleF(0, 0, 40, 34), Color.Red);
                }
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(20, 17).ToArgb());
                Assert.Equal(0, bitmap.GetPixel(0, 0).A);
            }
        }
    }
}

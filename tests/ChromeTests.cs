using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace NorneZa.Tests
{
    public class ChromeTests
    {
        private class Dialog : AppForm
        {
            public readonly List<ThemeMode> Picked = new List<ThemeMode>();

            public Dialog() : base("Agent settings", "Sync and pause")
            {
            }

            public Btn Button { get { return ThemeButton; } }
            public HeaderBar Band { get { return Header; } }
            public int Fit(int wanted) { return FitHeight(wanted); }

            protected override void OnThemePicked(ThemeMode mode)
            {
                Picked.Add(mode);
            }
        }

        private class Counter : Control, IThemed
        {
            public int Count;
            public void ApplyTheme() { Count++; }
        }

        [Fact]
        public void ThemeButtonCyclesRethemesEveryControlAndAClosedDialogStopsListening()
        {
            Theme.Set(ThemeMode.Auto, false);
            Counter deep = new Counter();
            Panel body = new Panel();
            body.Controls.Add(deep);
            using (Dialog dialog = new Dialog())
            {
                dialog.Controls.Add(body);
                dialog.Show();
                Assert.Equal(IconKind.Auto, dialog.Button.Icon);
                dialog.Button.PerformClick();
                Assert.Equal(IconKind.Sun, dialog.Button.Icon);
                dialog.Button.PerformClick();
                Assert.Equal(IconKind.Moon, dialog.Button.Icon);
                Assert.Equal(Theme.Bg, dialog.BackColor);
                dialog.Button.PerformClick();
                Assert.Equal(IconKind.Auto, dialog.Button.Icon);
                Assert.Equal(new[] { ThemeMode.Light, ThemeMode.Dark, ThemeMode.Auto }, dialog.Picked.ToArray());
                Assert.Equal(3, deep.Count);

                dialog.Close();
                Theme.Next();
                Assert.Equal(3, deep.Count);
            }
            Theme.Set(ThemeMode.Auto, false);
        }

        [Fact]
        public void HeaderShowsBadgeTitleAndThemeButton()
        {
            Theme.Set(ThemeMode.Light, false);
            using (Dialog dialog = new Dialog())
            {
                dialog.Width = 500;
                dialog.Show();
                HeaderBar band = dialog.Band;
                Assert.Same(band, dialog.Button.Parent);
                Assert.Equal(new Point(band.Width - UiHelpers.ToPixels(52), UiHelpers.ToPixels(14)), dialog.Button.Location);
                using (Bitmap shot = Ui.Render(band))
                {
                    // The mark, white on the dark badge, and ink where the title stands.
                    Assert.Equal(Color.White.ToArgb(), shot.GetPixel(UiHelpers.ToPixels(36), UiHelpers.ToPixels(30)).ToArgb());
                    Assert.Equal(Color.FromArgb(27, 34, 43), shot.GetPixel(UiHelpers.ToPixels(23), UiHelpers.ToPixels(29)));
                    int ink = 0;
                    for (int x = UiHelpers.ToPixels(64); x < UiHelpers.ToPixels(200); x++)
                    {
                        for (int y = UiHelpers.ToPixels(12); y < UiHelpers.ToPixels(50); y++)
                        {
                            if (shot.GetPixel(x, y).ToArgb() != Theme.Surface.ToArgb()) ink++;
                        }
                    }
                    Assert.True(ink > 100, "title and subtitle ink: " + ink);
                }
                dialog.Close();
            }
        }

        [Fact]
        public void FooterArrangesRightAlignedAndFitHeightCapsToTheScreen()
        {
            FooterBar footer = new FooterBar { Width = 400 };
            Btn close = new Btn("Close", Btn.Kind.Ghost);
            Btn save = new Btn("Save", Btn.Kind.Accent) { Width = 80 };
            footer.Arrange(close, save);
            Assert.Equal(400 - UiHelpers.ToPixels(20), save.Right);
            Assert.Equal(save.Left - UiHelpers.ToPixels(10), close.Right);
            Assert.Equal((footer.Height - save.Height) / 2, save.Top);

            // Shown and closed, as only a closed dialog stops listening to the theme.
            using (Dialog dialog = new Dialog())
            {
                dialog.Show();
                int room = Screen.FromPoint(Cursor.Position).WorkingArea.Height - UiHelpers.ToPixels(60);
                Assert.Equal(400, dialog.Fit(400));
                Assert.Equal(System.Math.Max(UiHelpers.ToPixels(360), room), dialog.Fit(100000));
                dialog.Close();
            }
        }
    }
}

using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace NorneZa.Tests
{
    public class ControlTests
    {
        [Fact]
        public void BtnClicksBySpaceEnterAndCodeUnlessDisabled()
        {
            Btn button = new Btn("Save", Btn.Kind.Accent);
            int clicks = 0;
            button.Click += delegate { clicks++; };
            Ui.Raise(button, "OnKeyDown", Ui.Key(Keys.Space));
            Ui.Raise(button, "OnKeyDown", Ui.Key(Keys.Return));
            button.PerformClick();
            Assert.Equal(3, clicks);

            button.Enabled = false;
            button.PerformClick();
            Ui.Raise(button, "OnKeyDown", Ui.Key(Keys.Space));
            Assert.Equal(3, clicks);
        }

        [Fact]
        public void BtnPreferredWidthFitsTextAndIcon()
        {
            Btn bare = new Btn("", Btn.Kind.Quiet);
            Assert.Equal(UiHelpers.ToPixels(30), bare.PreferredWidth);
            Btn full = new Btn("Browse", Btn.Kind.Ghost) { Icon = IconKind.Folder };
            Assert.Equal(TextRenderer.MeasureText("Browse", Theme.Bold).Width + UiHelpers.ToPixels(52), full.PreferredWidth);
        }

        [Fact]
        public void BtnKindsPaintTheirOwnFill()
        {
            Theme.Set(ThemeMode.Light, false);
            Assert.Equal(Theme.Accent.ToArgb(), Fill(new Btn("Go", Btn.Kind.Accent)));
            Assert.Equal(Theme.Danger.ToArgb(), Fill(new Btn("Go", Btn.Kind.Danger)));
            Assert.Equal(Theme.Surface.ToArgb(), Fill(new Btn("Go", Btn.Kind.Ghost)));
            Assert.Equal(Theme.AccentSoft.ToArgb(), Fill(new Btn("Go", Btn.Kind.Quiet) { Active = true }));
            Btn off = new Btn("Go", Btn.Kind.Accent) { Enabled = false };
            Assert.Equal(Theme.Track.ToArgb(), Fill(off));
        }

        private static int Fill(Btn button)
        {
            using (Bitmap shot = Ui.Render(button))
            {
                return shot.GetPixel(6, button.Height / 2).ToArgb();
            }
        }

        [Fact]
        public void ToggleFlipsByClickAndSpaceAndReportsRealChangesOnly()
        {
            Toggle toggle = new Toggle("Start with Windows", null, false);
            int changes = 0;
            toggle.CheckedChanged += delegate { changes++; };
            Ui.Raise(toggle, "OnClick", System.EventArgs.Empty);
            Assert.True(toggle.Checked);
            Ui.Raise(toggle, "OnKeyDown", Ui.Key(Keys.Space));
            Assert.False(toggle.Checked);
            toggle.Checked = false;
            Assert.Equal(2, changes);
        }

        [Fact]
        public void ChoiceSelectsByClickAndArrowsClampedAndReportsChangesOnly()
        {
            Choice choice = new Choice(new[] { "Idle", "Working", "Paused" }, new[] { "", "", "" },
                new[] { IconKind.Check, IconKind.Sync, IconKind.Pause }, 0) { Size = new Size(400, 60) };
            int changes = 0;
            choice.SelectedChanged += delegate { changes++; };
            int gap = UiHelpers.ToPixels(8), tile = (400 - 2 * gap) / 3;
            Ui.Raise(choice, "OnMouseDown", Ui.Mouse(2 * (tile + gap) + 5, 20));
            Assert.Equal(2, choice.SelectedIndex);
            // A click in the gap between tiles selects nothing.
            Ui.Raise(choice, "OnMouseDown", Ui.Mouse(tile + 1, 20));
            Ui.Raise(choice, "OnKeyDown", Ui.Key(Keys.Right));
            Assert.Equal(1, changes);
            Ui.Raise(choice, "OnKeyDown", Ui.Key(Keys.Left));
            Assert.Equal(1, choice.SelectedIndex);
            choice.SelectedIndex = 99;
            Assert.Equal(2, choice.SelectedIndex);
            choice.SelectedIndex = -5;
            Assert.Equal(0, choice.SelectedIndex);
            choice.SelectedIndex = 0;
            Assert.Equal(4, changes);
        }

        [Fact]
        public void StepperStepsAlongTheLadderByButtonsKeysAndWheel()
        {
            Stepper stepper = new Stepper("Pause for", 30) { Size = new Size(300, 36) };
            Ui.Raise(stepper, "OnMouseDown", Ui.Mouse(295, 10));
            Assert.Equal(45, stepper.Minutes);
            Ui.Raise(stepper, "OnMouseDown", Ui.Mouse(300 - UiHelpers.ToPixels(152) + 5, 10));
            Ui.Raise(stepper, "OnKeyDown", Ui.Key(Keys.Down));
            Assert.Equal(20, stepper.Minutes);
            Ui.Raise(stepper, "OnKeyDown", Ui.Key(Keys.Right));
            Assert.Equal(30, stepper.Minutes);

            // The wheel steps only while the stepper has focus.
            Ui.Raise(stepper, "OnMouseWheel", Ui.Mouse(10, 10, 120));
            Assert.Equal(30, stepper.Minutes);
            using (Form form = new Form())
            {
                form.Controls.Add(stepper);
                form.Show();
                stepper.Focus();
                Ui.Raise(stepper, "OnMouseWheel", Ui.Mouse(10, 10, 120));
                Assert.Equal(45, stepper.Minutes);
                Ui.Raise(stepper, "OnMouseWheel", Ui.Mouse(10, 10, -120));
                Assert.Equal(30, stepper.Minutes);
            }
        }

        [Fact]
        public void StepperSnapsOffLadderValuesAndHoldsItsEnds()
        {
            Stepper stepper = new Stepper("Pause for", 7);
            Ui.Raise(stepper, "OnKeyDown", Ui.Key(Keys.Up));
            Assert.Equal(10, stepper.Minutes);
            stepper.Minutes = 7;
            Ui.Raise(stepper, "OnKeyDown", Ui.Key(Keys.Down));
            Assert.Equal(3, stepper.Minutes);
            stepper.Minutes = 0;
            Ui.Raise(stepper, "OnKeyDown", Ui.Key(Keys.Down));
            Assert.Equal(1, stepper.Minutes);
            stepper.Minutes = 5000;
            Ui.Raise(stepper, "OnKeyDown", Ui.Key(Keys.Up));
            Assert.Equal(1440, stepper.Minutes);
        }

        [Fact]
        public void StepperFriendlyWords()
        {
            Assert.Equal("1 minute", Stepper.Friendly(1));
            Assert.Equal("45 minutes", Stepper.Friendly(45));
            Assert.Equal("1 h 30 m", Stepper.Friendly(90));
            Assert.Equal("1 hour", Stepper.Friendly(60));
            Assert.Equal("2 hours", Stepper.Friendly(120));
            Assert.Equal("a day", Stepper.Friendly(1440));
            Assert.Equal("a day", Stepper.Friendly(2880));
        }

        [Fact]
        public void BannerSaysInItsKindAndHidesWhenEmpty()
        {
            Theme.Set(ThemeMode.Light, false);
            Banner banner = new Banner { Width = 300 };
            Banner.Kind[] kinds = { Banner.Kind.Neutral, Banner.Kind.Working, Banner.Kind.Good, Banner.Kind.Warn, Banner.Kind.Bad };
            Color[] grounds = { Theme.SurfaceAlt, Theme.AccentSoft, Theme.SuccessSoft, Theme.WarningSoft, Theme.DangerSoft };
            for (int i = 0; i < kinds.Length; i++)
            {
                banner.Say("Synced 3 files", kinds[i]);
                Assert.True(banner.Visible);
                Assert.Equal(banner.HeightFor(300), banner.Height);
                using (Bitmap shot = Ui.Render(banner))
                {
                    Assert.Equal(grounds[i], shot.GetPixel(banner.Width - 10, 4));
                }
            }
            banner.Clear();
            Assert.False(banner.Visible);
            Assert.Equal(0, banner.Height);
            banner.Say("Again", Banner.Kind.Good);
            banner.Say(null, Banner.Kind.Good);
            Assert.Equal(0, banner.Height);
        }

        [Fact]
        public void RuleIsOneLinePixel()
        {
            Theme.Set(ThemeMode.Dark, false);
            Rule rule = new Rule { Size = new Size(50, 2) };
            Assert.Equal(1, rule.HeightFor(500));
            using (Bitmap shot = Ui.Render(rule))
            {
                Assert.Equal(Theme.Line, shot.GetPixel(25, 0));
            }
            Theme.Set(ThemeMode.Auto, false);
        }
    }
}

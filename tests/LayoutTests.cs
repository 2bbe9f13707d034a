/*
 * Builds the layout controls in code, drives their protected mouse and focus handlers through
 * Ui.Raise, and checks the bounds that result, with content.Top serving as the scroll offset.
 * Expected spacing goes through UiHelpers.ToPixels, so the numbers follow its scaling rather than
 * fixed pixels. The stack test sets the light theme first because Theme is shared by the whole
 * process.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace NorneZa.Tests
{
    public class LayoutTests
    {
        [Fact]
        public void ScrollHostScrollsByWheelTrackAndThumbWithinBothEnds()
        {
            // Content 1000 tall in a view 200 tall gives content.Top a range of 0 down to -800.
            Panel content = new Panel { Height = 1000 };
            ScrollHost host = new ScrollHost(content) { Size = new Size(300, 200) };
            int gutter = UiHelpers.ToPixels(14), notch = UiHelpers.ToPixels(60);
            Assert.Equal(300 - gutter, content.Width);

            Ui.Raise(host, "OnMouseWheel", Ui.Mouse(10, 10, -120));
            Assert.Equal(-notch, content.Top);
            Ui.Raise(host, "OnMouseWheel", Ui.Mouse(10, 10, 120));
            Ui.Raise(host, "OnMouseWheel", Ui.Mouse(10, 10, 120));
            Assert.Equal(0, content.Top);

            // A click on the track under the thumb goes a page down; it stops at the end.
            Ui.Raise(host, "OnMouseDown", Ui.Mouse(295, 195));
            Assert.Equal(-200, content.Top);
            // Six more pages would reach -1400, but the offset stops at -800.
            for (int i = 0; i < 6; i++) Ui.Raise(host, "OnMouseDown", Ui.Mouse(295, 195));
            Assert.Equal(-800, content.Top);
            // A click above the thumb pages up by the view height: -800 + 200 = -600.
            Ui.Raise(host, "OnMouseDown", Ui.Mouse(295, 5));
            Assert.Equal(-600, content.Top);
            Ui.Raise(host, "OnMouseUp", Ui.Mouse(295, 5));

            // The thumb dragged far past either end stops there.
            host.ScrollBy(-1000);
            int grab = UiHelpers.ToPixels(4) + 2;
            Ui.Raise(host, "OnMouseDown", Ui.Mouse(295, grab));
            Ui.Raise(host, "OnMouseMove", Ui.Mouse(295, grab + 40));
            int dragged = content.Top;
            // Each track pixel stands for several content pixels, so a 40 pixel drag moves the
            // content well past 40; the loose bounds keep the check from depending on the exact
            // thumb size.
            Assert.True(dragged < -100 && dragged > -800, "dragged to " + dragged);
            Ui.Raise(host, "OnMouseMove", Ui.Mouse(295, grab + 5000));
            Assert.Equal(-800, content.Top);
            Ui.Raise(host, "OnMouseMove", Ui.Mouse(295, grab - 5000));
            Assert.Equal(0, content.Top);
            Ui.Raise(host, "OnMouseUp", Ui.Mouse(295, grab));
            // Once the button is up, moves no longer drag.
            Ui.Raise(host, "OnMouseMove", Ui.Mouse(295, grab + 40));
            Assert.Equal(0, content.Top);
        }

        [Fact]
        public void ScrollHostRevealsAFocusedFieldAndDropsTheGutterOnceContentFits()
        {
            Panel content = new Panel { Height = 1000 };
            TextBox field = new TextBox { Top = 700, Height = 20 };
            content.Controls.Add(field);
            ScrollHost host = new ScrollHost(content) { Size = new Size(300, 200) };
            host.Watch(content);
            Ui.Raise(field, "OnGotFocus", System.EventArgs.Empty);
            // The field is scrolled just into view with a margin below it, so its bottom of 720
            // plus that margin ends at the view's bottom edge, 200.
            Assert.Equal(-(field.Bottom + UiHelpers.ToPixels(12) - 200), content.Top);

            // Once the content fits in the view, the gutter goes away and the offset returns to 0.
            content.Height = 150;
            Assert.Equal(300, content.Width);
            Assert.Equal(0, content.Top);
        }

        [Fact]
        public void StackLaysOutByHeightForAndABannerSayRelaysIt()
        {
            Theme.Set(ThemeMode.Light, false);
            Banner banner = new Banner();
            Toggle toggle = new Toggle("Start with Windows", "Open in the tray", true);
            Stepper stepper = new Stepper("Pause for", 30);
            Stack stack = new Stack();
            stack.Controls.AddRange(new Control[] { banner, toggle, stepper });
            stack.Width = 400;
            int side = UiHelpers.ToPixels(20), inner = 400 - 2 * side;
            // A banner that has said nothing takes no room, so the toggle starts at the top
            // padding.
            Assert.Equal(new Rectangle(side, side, inner, toggle.HeightFor(inner)), toggle.Bounds);
            int gap = stepper.Top - toggle.Bottom;
            Assert.True(gap > 0);
            Assert.Equal(stepper.HeightFor(inner), stepper.Height);
            Assert.Equal(stepper.Bottom + side, stack.Height);

            banner.Say("Saved", Banner.Kind.Good);
            Assert.Equal(new Rectangle(side, side, inner, banner.HeightFor(inner)), banner.Bounds);
            // A banner with a message takes its HeightFor height and pushes the toggle down by the
            // same gap used between the other controls.
            Assert.Equal(banner.Bottom + gap, toggle.Top);
            banner.Clear();
            Assert.Equal(side, toggle.Top);

            stack.Width = 300;
            Assert.Equal(300 - 2 * side, stepper.Width);
        }

        [Fact]
        public void RowPlacesFixedControlsFromTheRightAndTheFirstTakesTheRest()
        {
            TextBox grow = new TextBox();
            Btn first = new Btn("Browse", Btn.Kind.Ghost) { Width = 80 };
            Btn last = new Btn("Open", Btn.Kind.Ghost) { Width = 60, Height = 40 };
            Row row = new Row(grow, 10, first, last) { Size = new Size(300, 40) };
            // Fixed controls are placed right to left: 300 - 60 = 240, then 240 - 10 - 80 = 150,
            // where 10 is the spacing given to Row.
            Assert.Equal(240, last.Left);
            Assert.Equal(150, first.Left);
            // The first control takes what is left, 150 - 10 = 140, and is centred at its own
            // height.
            Assert.Equal(new Rectangle(0, (40 - grow.Height) / 2, 140, grow.Height), grow.Bounds);
            Assert.Equal(40, row.HeightFor(999));
        }
    }
}

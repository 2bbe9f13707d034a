using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;

namespace NorneZa
{
    internal enum IconKind
    {
        Cloud,
        Monitor,
        Sync,
        Up,
        Down,
        Both,
        Clock,
        Bell,
        Power,
        Trash,
        Undo,
        Check,
        Info,
        Warn,
        Error,
        Moon,
        Sun,
        Auto,
        Eye,
        Folder,
        Open,
        Search,
        Doc,
        Close,
        Play,
        Pause
    }

    internal interface IAutoHeight
    {
        int HeightFor(int width);
    }

    internal interface IThemed
    {
        void ApplyTheme();
    }

    internal enum ThemeMode { Auto, Light, Dark }

    // Scrolling lives on the form, not in every editor. A dialog just reports how tall it wants
    // to be; ScrollHost wraps it and supplies a wheel, a draggable thumb and keyboard reveal - the
    // same for every dialog.
    internal class ScrollHost : Panel
    {
        private readonly Control _content;
        private int _offset;
        private bool _dragging;
        private int _grabAt;
        private int _grabOffset;
        private static readonly int Gutter = UiHelpers.ToPixels(14);

        public ScrollHost(Control content)
        {
            _content = content;
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            Controls.Add(content);
            content.SizeChanged += delegate { Reflow(); };
        }

        private int Span { get { return Math.Max(0, _content.Height - ClientSize.Height); } }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Reflow();
        }

        // A dialog only states how tall it wants to be. The gutter is subtracted so the track is part
        // of this control rather than something each editor has to remember to leave room for.
        private void Reflow()
        {
            // Reserves the gutter only while the content overflows, so a dialog that fits keeps
            // the full width and no track is drawn for it.
            int width = ClientSize.Width - (Span > 0 ? Gutter : 0);
            if (width > 0 && _content.Width != width)
            {
                _content.Width = width;
            }
            // Clamps the kept offset after any resize, so content that grew shorter or a viewport
            // that grew taller never leaves a blank band below the content.
            _offset = Math.Max(0, Math.Min(Span, _offset));
            _content.Location = new Point(0, -_offset);
            Invalidate();
        }

        public void ScrollBy(int by)
        {
            // The target is clamped to 0..Span, so a wheel turn or page jump past either end stops
            // at the edge, and a request that changes nothing skips the repaint.
            int target = Math.Max(0, Math.Min(Span, _offset + by));
            if (target == _offset)
            {
                return;
            }
            _offset = target;
            _content.Top = -_offset;
            Invalidate();
        }

        // Scroll only when the child is actually outside the viewport - there is no sense nudging a
        // field that is already in full view
        public void Reveal(Control child)
        {
            int top = 0;
            // Sums Top up the parent chain until _content is reached, giving the child's position
            // in content coordinates. A child outside _content walks to the top and uses a
            // meaningless sum.
            for (Control walk = child; walk != null && !ReferenceEquals(walk, _content); walk = walk.Parent)
            {
                top += walk.Top;
            }
            int bottom = top + child.Height;
            int margin = UiHelpers.ToPixels(12);
            // The 12-pixel margin keeps a focused field clear of the viewport edge rather than
            // flush against it. The top check wins when the child is taller than the viewport.
            if (top - margin < _offset)
            {
                ScrollBy(top - margin - _offset);
            }
            else if (bottom + margin > _offset + ClientSize.Height)
            {
                ScrollBy(bottom + margin - _offset - ClientSize.Height);
            }
        }

        // Give every tab stop inside the hidden subtree a handler by walking it, so no individual
        // editor needs to know scrolling exists.
        public void Watch(Control root)
        {
            // Only controls present at the time of the call are hooked. Controls added later get
            // no reveal handler unless Watch runs again, and calling it twice on the same tree
            // attaches a second handler to each stop.
            foreach (Control child in root.Controls)
            {
                if (child.TabStop)
                {
                    child.GotFocus += delegate(object s, EventArgs e) { Reveal((Control)s); };
                }
                Watch(child);
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Each wheel notch, whatever the size of its delta, moves a fixed 60 scaled pixels.
            // Delta above zero (wheel forward) scrolls up.
            ScrollBy(-Math.Sign(e.Delta) * UiHelpers.ToPixels(60));
            base.OnMouseWheel(e);
        }

        private Rectangle Thumb
        {
            get
            {
                int travel = ClientSize.Height - UiHelpers.ToPixels(8);
                // The thumb is proportional to the visible fraction but never shorter than 36
                // scaled pixels. For example, a 400-pixel viewport over 1600 of content gives a
                // track of 392 and a thumb of 98.
                int height = Math.Max(UiHelpers.ToPixels(36), (int)(travel * ((double)ClientSize.Height / _content.Height)));
                // Places the thumb across the track space it does not cover. At half scroll with
                // the numbers above, it sits (392-98)/2 = 147 pixels down.
                int from = Span == 0 ? 0 : (int)((travel - height) * ((double)_offset / Span));
                return new Rectangle(ClientSize.Width - Gutter + UiHelpers.ToPixels(3), UiHelpers.ToPixels(4) + from, Gutter - UiHelpers.ToPixels(7), height);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (Span > 0 && e.X >= ClientSize.Width - Gutter)
            {
                Rectangle thumb = Thumb;
                if (e.Y < thumb.Top || e.Y > thumb.Bottom)
                {
                    // Clicking the track jumps a page towards where the click landed
                    ScrollBy(e.Y < thumb.Top ? -ClientSize.Height : ClientSize.Height);
                }
                else
                {
                    _dragging = true;
                    _grabAt = e.Y;
                    _grabOffset = _offset;
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_dragging)
            {
                int travel = ClientSize.Height - UiHelpers.ToPixels(8) - Thumb.Height;
                if (travel > 0)
                {
                    // Maps mouse travel to content travel by Span/track ratio, measured from the
                    // offset at grab time. Drift from rounding therefore does not accumulate over
                    // a drag.
                    int target = _grabOffset + (int)((e.Y - _grabAt) * ((double)Span / travel));
                    ScrollBy(target - _offset);
                }
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Cleared on any button release, not only the one that started the drag.
            _dragging = false;
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (SolidBrush bg = new SolidBrush(Theme.Bg))
            {
                e.Graphics.FillRectangle(bg, ClientRectangle);
            }
            // With nothing to scroll, only the background is painted, matching the gutter reserved
            // in Reflow.
            if (Span <= 0)
            {
                return;
            }
            Rectangle thumb = Thumb;
            UiHelpers.Fill(e.Graphics, thumb, thumb.Width / 2f, _dragging ? Theme.TextFaint : Theme.Track);
        }
    }

    // Two columns that can never collide. Only the first control resizes, and its right edge is given
    // a permanent gap from the second - nothing has to be renumbered when a translation is longer.
    internal class Row : Panel, IAutoHeight
    {
        private readonly Control _grow;
        private readonly Control[] _fixed;
        private readonly int _gap;

        public Row(Control grow, int gap, params Control[] rest)
        {
            _grow = grow;
            _fixed = rest;
            _gap = gap;
            BackColor = Color.Transparent;
            Controls.Add(grow);
            foreach (Control c in rest)
            {
                Controls.Add(c);
            }
        }

        public int HeightFor(int width)
        {
            // Width is ignored. The row is as tall as its tallest child, and children are centred
            // vertically in OnResize.
            int h = _grow.Height;
            foreach (Control c in _fixed)
            {
                h = Math.Max(h, c.Height);
            }
            return h;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            int right = Width;
            // Lays the fixed controls out from the right edge in reverse order, so the last
            // argument sits rightmost, each one separated by _gap.
            for (int i = _fixed.Length - 1; i >= 0; i--)
            {
                Control c = _fixed[i];
                c.SetBounds(right - c.Width, (Height - c.Height) / 2, c.Width, c.Height);
                right = c.Left - _gap;
            }
            // The growing control takes whatever is left, but never less than 40 pixels. On a very
            // narrow row it can then overlap the fixed controls.
            _grow.SetBounds(0, (Height - _grow.Height) / 2, Math.Max(40, right), _grow.Height);
        }
    }

    // The tinted band every dialog wears at its top: the service's mark, a title and one line saying
    // what is going on.
    internal class HeaderBar : Control
    {
        private readonly string _title;
        private readonly string _subtitle;

        public HeaderBar(string title, string subtitle)
        {
            _title = title;
            _subtitle = subtitle;
            Height = UiHelpers.ToPixels(60);
            Dock = DockStyle.Top;
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (SolidBrush band = new SolidBrush(Theme.Surface))
            {
                g.FillRectangle(band, ClientRectangle);
            }
            using (Pen line = new Pen(Theme.Border))
            {
                g.DrawLine(line, 0, Height - 1, Width, Height - 1);
            }

            RectangleF badge = new RectangleF(UiHelpers.ToPixels(20), UiHelpers.ToPixels(13), UiHelpers.ToPixelsF(32), UiHelpers.ToPixelsF(32));
            UiHelpers.Fill(g, badge, UiHelpers.ToPixelsF(9), Theme.IsDark ? Color.FromArgb(37, 44, 55) : Color.FromArgb(27, 34, 43));
            UiHelpers.Outline(g, badge, UiHelpers.ToPixelsF(9), Theme.IsDark ? Color.FromArgb(58, 68, 83) : Color.FromArgb(46, 56, 70), 1);
            TrayIcons.DrawMark(g, new RectangleF(badge.X + UiHelpers.ToPixelsF(6), badge.Y + UiHelpers.ToPixelsF(8), UiHelpers.ToPixelsF(20), UiHelpers.ToPixelsF(17)), Color.White);

            int x = UiHelpers.ToPixels(64);
            // The text starts at 64 and is Width-130 wide, so it stops 66 scaled pixels short of the
            // right edge, clear of the theme button placed at Width-52.
            UiHelpers.Draw(g, _title, Theme.Heading, Theme.Text, new Rectangle(x, UiHelpers.ToPixels(12), Width - UiHelpers.ToPixels(130), UiHelpers.ToPixels(21)), TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            UiHelpers.Draw(g, _subtitle, Theme.Small, Theme.TextFaint, new Rectangle(x, UiHelpers.ToPixels(33), Width - UiHelpers.ToPixels(130), UiHelpers.ToPixels(17)), TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        }
    }

    // Base for every dialog. Owns the chrome - the header band, the theme control and the repaint
    // cascade - so each class only declares what it is.
    internal class AppForm : Form
    {
        protected readonly HeaderBar Header;
        protected readonly Btn ThemeButton;
        private readonly Action _themeChanged;

        public AppForm(string title, string subtitle)
        {
            Text = "DorvoVex Agent";
            StartPosition = FormStartPosition.CenterScreen;
            AutoScaleMode = AutoScaleMode.Font;
            Font = Theme.Base;
            BackColor = Theme.Bg;
            Icon = TrayIcons.App;
            KeyPreview = true;

            Header = new HeaderBar(title, subtitle);
            // An empty caption, so the button shows only the icon for the current theme mode.
            ThemeButton = new Btn("", Btn.Kind.Quiet) { Width = UiHelpers.ToPixels(32), Height = UiHelpers.ToPixels(32), Icon = ThemeIcon() };
            ThemeButton.Click += delegate
            {
                Theme.Next();
                // Theme.Next runs first, so subclasses receive the mode that is now in effect.
                OnThemePicked(Theme.Mode);
            };
            Header.Controls.Add(ThemeButton);
            // Kept pinned to the header's right edge on every resize, since the header is docked
            // and changes width with the form.
            Header.Resize += delegate { ThemeButton.Location = new Point(Header.Width - UiHelpers.ToPixels(52), UiHelpers.ToPixels(14)); };
            Controls.Add(Header);

            // Unsubscribed in OnFormClosed: a form left registered would be repainted in its dead
            // state by every later theme change, and would never be collected
            _themeChanged = delegate { Repaint(); };
            Theme.Changed += _themeChanged;
        }

        protected virtual void OnThemePicked(ThemeMode mode)
        {
        }

        private static IconKind ThemeIcon()
        {
            switch (Theme.Mode)
            {
                case ThemeMode.Light: return IconKind.Sun;
                case ThemeMode.Dark: return IconKind.Moon;
                default: return IconKind.Auto;
            }
        }

        protected void Repaint()
        {
            BackColor = Theme.Bg;
            ThemeButton.Icon = ThemeIcon();
            // Invalidates the parent because the button sits on the header, whose painted band
            // changes colour with the theme.
            ThemeButton.Parent.Invalidate();
            UiHelpers.Retheme(this);
            UiHelpers.DarkTitleBar(this, Theme.IsDark);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The title bar can only be styled once a window handle exists, so it is also done
            // here for the theme active at creation.
            UiHelpers.DarkTitleBar(this, Theme.IsDark);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Theme.Changed -= _themeChanged;
            base.OnFormClosed(e);
        }

        // Every dialog is the same height it always was until the screen runs out of room. This is the
        // only place that knows how tall the screen is, so it does not repeat per editor.
        protected int FitHeight(int wanted)
        {
            // Uses the screen under the cursor, where a centred dialog will probably open, less 60
            // scaled pixels of headroom.
            int room = Screen.FromPoint(Cursor.Position).WorkingArea.Height - UiHelpers.ToPixels(60);
            // Never shrinks below 360 scaled pixels, even on a screen shorter than that. Content
            // past that height is left to ScrollHost.
            return Math.Min(wanted, Math.Max(UiHelpers.ToPixels(360), room));
        }
    }

    // The band under a dialog's content where its buttons live. Drawn like the header rather than
    // left as the form's bare colour, so a dialog ends with the same visual weight it begins with.
    internal class FooterBar : Control
    {
        public FooterBar()
        {
            Height = UiHelpers.ToPixels(56);
            Dock = DockStyle.Bottom;
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public void Arrange(params Control[] buttons)
        {
            // Buttons are right-aligned, with the last argument nearest a 20-pixel right margin
            // and 10 pixels between each pair. The layout depends on Width, so call this after the
            // footer has its final size.
            int x = Width - UiHelpers.ToPixels(20);
            for (int i = buttons.Length - 1; i >= 0; i--)
            {
                Control b = buttons[i];
                b.SetBounds(x - b.Width, (Height - b.Height) / 2, b.Width, b.Height);
                x = b.Left - UiHelpers.ToPixels(10);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (SolidBrush band = new SolidBrush(Theme.Surface))
            {
                e.Graphics.FillRectangle(band, ClientRectangle);
            }
            using (Pen line = new Pen(Theme.Border))
            {
                e.Graphics.DrawLine(line, 0, 0, Width, 0);
            }
        }
    }
}

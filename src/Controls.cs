/*
 * Painted WinForms controls: a push button, a pill switch, a row of selectable tiles, a minute
 * stepper over a fixed ladder, an inline message banner and a one-pixel divider. Every class turns
 * on user painting with double buffering and a transparent back colour, so OnPaint draws the whole
 * control from colours in Theme and sizes scaled through UiHelpers.ToPixels. The interactive ones
 * keep hover, press and focus state in fields and call Invalidate whenever that state changes, and
 * OnPaint reads it back. Classes implementing IAutoHeight report HeightFor(width) so a container
 * can size them, and Banner also asks a Stack parent to lay out again after its text changes.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace NorneZa {

  /// <summary>A painted push button.</summary>
  internal class Btn : Control, IThemed {
    /// <summary>
    /// Kind picks the colour scheme in OnPaint; Ghost has no case of its own and falls to the
    /// default branch, the only branch that sets an edge colour.
    /// </summary>
    internal enum Kind { Accent, Ghost, Quiet, Danger }
    private readonly Kind _kind;
    /// <summary>
    /// _hot holds between mouse enter and leave, _down between mouse down and up; leaving also
    /// clears _down, so dragging off the button does not leave it drawn pressed.
    /// </summary>
    private bool _hot, _down;
    public IconKind? Icon;
    private bool _active;
    /// <summary>
    /// Only the Quiet and default branches of OnPaint read the active flag, drawing a soft accent
    /// fill; the setter repaints only on a real change.
    /// </summary>
    public bool Active {
      get { return _active; }
      set { if (_active != value) { _active = value; Invalidate(); } }
    }

    public Btn(string text, Kind kind) {
      _kind = kind;
      Text = text;
      Height = UiHelpers.ToPixels(34);
      Width = UiHelpers.ToPixels(100);
      Font = Theme.Bold;
      Cursor = Cursors.Hand;
      // UserPaint with AllPaintingInWmPaint and OptimizedDoubleBuffer makes OnPaint draw
      // everything into a back buffer; SupportsTransparentBackColor is required before BackColor
      // can be set to Transparent below.
      SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor
               | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
      BackColor = Color.Transparent;
      TabStop = true;
    }

    public void ApplyTheme() { Invalidate(); }

    /// <summary>
    /// Text width, plus 22 scaled pixels when an icon is set, plus 30 of padding; where ToPixels(n)
    /// is n, a 60-pixel label with an icon gives 60 + 22 + 30 = 112.
    /// </summary>
    public int PreferredWidth {
      get { return (string.IsNullOrEmpty(Text) ? 0 : TextRenderer.MeasureText(Text, Font).Width) +
                    (Icon.HasValue ? UiHelpers.ToPixels(22) : 0) + UiHelpers.ToPixels(30); }
    }

    protected override void OnMouseEnter(EventArgs e) { _hot = true; Invalidate(); base.OnMouseEnter(e); }
    protected override void OnMouseLeave(EventArgs e) { _hot = false; _down = false; Invalidate(); base.OnMouseLeave(e); }
    /// <summary>
    /// Taking focus on press lets the focus ring and the Space and Return handling follow a mouse
    /// click.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e) { _down = true; Focus(); Invalidate(); base.OnMouseDown(e); }
    protected override void OnMouseUp(MouseEventArgs e) { _down = false; Invalidate(); base.OnMouseUp(e); }
    protected override void OnGotFocus(EventArgs e) { Invalidate(); base.OnGotFocus(e); }
    protected override void OnLostFocus(EventArgs e) { Invalidate(); base.OnLostFocus(e); }

    /// <summary>
    /// Declaring Space and Return as input keys makes them reach OnKeyDown instead of being
    /// consumed as dialog keys.
    /// </summary>
    protected override bool IsInputKey(Keys key) {
      return key == Keys.Space || key == Keys.Return || base.IsInputKey(key);
    }
    protected override void OnKeyDown(KeyEventArgs e) {
      if (e.KeyCode == Keys.Space || e.KeyCode == Keys.Return) { e.Handled = true; PerformClick(); }
      base.OnKeyDown(e);
    }

    /// <summary>
    /// The keyboard path ends here, and a disabled button raises no Click.
    /// </summary>
    public void PerformClick() { if (Enabled) OnClick(EventArgs.Empty); }

    protected override void OnPaint(PaintEventArgs e) {
      Graphics g = e.Graphics;
      // Shrinking by one pixel keeps the right and bottom of the outline inside the client area.
      RectangleF full = new RectangleF(0, 0, Width - 1, Height - 1);
      Color fill, ink;
      Color edge = Color.Empty;
      switch (_kind) {
        case Kind.Accent:
          // Accent: disabled shows the track colour, pressed darkens the hot accent 12% toward
          // black, and hover uses the hot accent.
          fill = !Enabled ? Theme.Track :
                 _down ? Theme.Mix(Theme.AccentHot, Color.Black, 0.12) :
                 _hot ? Theme.AccentHot : Theme.Accent;
          ink = Enabled ? Theme.OnAccent : Theme.TextFaint;
          break;
        case Kind.Danger:
          // Danger has no pressed look, darkens 10% on hover, and keeps white text even when
          // disabled.
          fill = !Enabled ? Theme.Track : _hot ? Theme.Mix(Theme.Danger, Color.Black, 0.10) : Theme.Danger;
          ink = Color.White;
          break;
        case Kind.Quiet:
          // Quiet is transparent unless active, hovered or pressed, so it shows whatever lies
          // behind it.
          fill = _active ? Theme.AccentSoft :
                 (_down || _hot) ? Theme.SurfaceAlt : Color.Transparent;
          ink = !Enabled ? Theme.TextFaint : _active ? Theme.Accent : Theme.TextDim;
          break;
        default:
          fill = _active ? Theme.AccentSoft :
                 _down ? Theme.SurfaceAlt :
                 _hot ? Theme.Mix(Theme.Surface, Theme.Accent, 0.05) : Theme.Surface;
          ink = !Enabled ? Theme.TextFaint : _active ? Theme.Accent : Theme.Text;
          // Only this branch sets edge, so Accent, Danger and Quiet buttons have no border; the
          // accent edge needs active, or hover while enabled.
          edge = _active || (_hot && Enabled) ? Theme.Accent : Theme.Border;
          break;
      }

      if (fill != Color.Transparent) UiHelpers.Fill(g, full, UiHelpers.Radius - 2, fill);
      if (edge != Color.Empty) UiHelpers.Outline(g, full, UiHelpers.Radius - 2, edge, 1f);
      // The focus ring sits two pixels inside the button's own edge, so it reads
      // as belonging to it rather than to the window behind it.
      if (Focused && Enabled) UiHelpers.Outline(g, RectangleF.Inflate(full, -2, -2), UiHelpers.Radius - 3, Theme.Ring, 1.4f);

      // Icon and word are measured together and centred together.
      int textW = string.IsNullOrEmpty(Text) ? 0 : TextRenderer.MeasureText(Text, Font).Width;
      float size = UiHelpers.ToPixelsF(16);
      // The 6-pixel gap is added only when there is text, so an icon-only button centres just the
      // glyph; text 50 wide with a 16-pixel icon gives glyphW 22 and, on a 100-wide button, left =
      // (100 − 50 − 22) / 2 = 14.
      int glyphW = Icon.HasValue ? (int)size + (textW > 0 ? UiHelpers.ToPixels(6) : 0) : 0;
      int left = (Width - textW - glyphW) / 2;

      if (Icon.HasValue)
        Glyph.Draw(g, Icon.Value, new RectangleF(left, (Height - size) / 2f, size, size), ink, UiHelpers.ToPixelsF(1.5f));

      if (textW > 0)
        UiHelpers.Draw(g, Text, Font, ink,
          new Rectangle(left + glyphW, 0, textW + 2, Height),
          TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine |
          TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
    }
  }

  /// <summary>A pill switch with a title and an optional note.</summary>
  internal class Toggle : Control, IAutoHeight {
    private static readonly int SwitchWidth = UiHelpers.ToPixels(38);
    private static readonly int SwitchHeight = UiHelpers.ToPixels(21);
    private readonly string _title, _note;
    private bool _checked, _hot;

    public event EventHandler CheckedChanged;

    public Toggle(string title, string note, bool value) {
      _title = title; _note = note; _checked = value;
      Cursor = Cursors.Hand;
      TabStop = true;
      SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor
               | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
      BackColor = Color.Transparent;
    }

    /// <summary>
    /// Setting the current value returns at once and raises nothing; a real change repaints, then
    /// raises CheckedChanged, for code and user changes alike.
    /// </summary>
    public bool Checked {
      get { return _checked; }
      set {
        if (_checked == value) return;
        _checked = value; Invalidate();
        if (CheckedChanged != null) CheckedChanged(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// The text column is the width minus the switch and a 14-pixel gap, floored at 40 so very
    /// narrow widths still measure.
    /// </summary>
    private int TextWidth(int width) { return Math.Max(40, width - SwitchWidth - UiHelpers.ToPixels(14)); }

    /// <summary>
    /// Title height, plus a 3-pixel gap and the note's height when there is a note, never less than
    /// the switch height, plus 8; a 17-pixel title and 15-pixel note give 17 + 3 + 15 = 35, then
    /// 43.
    /// </summary>
    public int HeightFor(int width) {
      int h = UiHelpers.MeasureHeight(_title, Theme.Base, TextWidth(width));
      if (!string.IsNullOrEmpty(_note)) h += UiHelpers.ToPixels(3) + UiHelpers.MeasureHeight(_note, Theme.Small, TextWidth(width));
      return Math.Max(SwitchHeight, h) + UiHelpers.ToPixels(8);
    }

    protected override void OnMouseEnter(EventArgs e) { _hot = true; Invalidate(); base.OnMouseEnter(e); }
    protected override void OnMouseLeave(EventArgs e) { _hot = false; Invalidate(); base.OnMouseLeave(e); }
    protected override void OnMouseDown(MouseEventArgs e) { Focus(); base.OnMouseDown(e); }
    /// <summary>
    /// A mouse click toggles through the Checked setter, so CheckedChanged fires; Space does the
    /// same in OnKeyDown.
    /// </summary>
    protected override void OnClick(EventArgs e) { Checked = !Checked; base.OnClick(e); }
    protected override void OnGotFocus(EventArgs e) { Invalidate(); base.OnGotFocus(e); }
    protected override void OnLostFocus(EventArgs e) { Invalidate(); base.OnLostFocus(e); }
    protected override bool IsInputKey(Keys key) { return key == Keys.Space || base.IsInputKey(key); }
    protected override void OnKeyDown(KeyEventArgs e) {
      if (e.KeyCode == Keys.Space) { e.Handled = true; Checked = !Checked; }
      base.OnKeyDown(e);
    }

    protected override void OnPaint(PaintEventArgs e) {
      Graphics g = e.Graphics;
      g.SmoothingMode = SmoothingMode.AntiAlias;
      // The highlight starts 6 scaled pixels left of the control and is 12 wider, so it reaches
      // past both sides of the client area.
      if (_hot || Focused) UiHelpers.Fill(g, new RectangleF(-UiHelpers.ToPixels(6), 0, Width + UiHelpers.ToPixels(12), Height - 2), UiHelpers.Radius - 2, Theme.SurfaceAlt);

      int textW = TextWidth(Width);
      int titleH = UiHelpers.MeasureHeight(_title, Theme.Base, textW);
      UiHelpers.Draw(g, _title, Theme.Base, Theme.Text, new Rectangle(0, 1, textW, titleH),
        TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak | TextFormatFlags.NoPadding);
      if (!string.IsNullOrEmpty(_note))
        UiHelpers.Draw(g, _note, Theme.Small, Theme.TextFaint, new Rectangle(0, titleH + UiHelpers.ToPixels(4), textW,
          UiHelpers.MeasureHeight(_note, Theme.Small, textW)),
          TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak | TextFormatFlags.NoPadding);

      // The track is pinned to the right edge, one pixel down to line up with the title drawn at y
      // = 1.
      RectangleF track = new RectangleF(Width - SwitchWidth, 1, SwitchWidth, SwitchHeight);
      UiHelpers.Fill(g, track, SwitchHeight / 2f, _checked ? Theme.Accent : Theme.Track);
      if (Focused) UiHelpers.Outline(g, RectangleF.Inflate(track, 2, 2), (SwitchHeight + 4) / 2f, Theme.Ring, 1.4f);

      float pad = UiHelpers.ToPixelsF(2.5f);
      // The thumb is inset by pad on every side; when checked it moves right by SwitchWidth −
      // SwitchHeight so it sits at the far end. Where ToPixels is identity: diameter 21 − 5 = 16,
      // x offset 2.5 off or 19.5 on.
      RectangleF thumb = new RectangleF(
        track.X + (_checked ? SwitchWidth - SwitchHeight + pad : pad),
        track.Y + pad, SwitchHeight - pad * 2, SwitchHeight - pad * 2);
      using (SolidBrush b = new SolidBrush(Color.White)) g.FillEllipse(b, thumb);
    }
  }

  /// <summary>Side-by-side tiles, one of which is selected.</summary>
  internal class Choice : Control, IAutoHeight {
    /// <summary>
    /// The arrays run in parallel: tile i reads _titles[i], _notes[i] and _icons[i], so notes and
    /// icons need at least as many entries as titles.
    /// </summary>
    private readonly string[] _titles, _notes;
    private readonly IconKind[] _icons;
    private int _index;

    public event EventHandler SelectedChanged;

    /// <summary>
    /// The starting index is stored as given; only the SelectedIndex setter clamps.
    /// </summary>
    public Choice(string[] titles, string[] notes, IconKind[] icons, int index) {
      _titles = titles; _notes = notes; _icons = icons; _index = index;
      Cursor = Cursors.Hand;
      TabStop = true;
      SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor
               | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
      BackColor = Color.Transparent;
    }

    public int SelectedIndex {
      get { return _index; }
      set {
        // Clamping to 0 through count − 1 means Left on the first tile or Right on the last leaves
        // the index unchanged, and then no event fires.
        int v = Math.Max(0, Math.Min(_titles.Length - 1, value));
        if (v == _index) return;
        _index = v; Invalidate();
        if (SelectedChanged != null) SelectedChanged(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// 11 top inset, an 18-pixel title row, a 3-pixel gap, the tallest note, and 11 at the bottom;
    /// notes are measured at the same width OnPaint gives noteR, so measurement and drawing agree.
    /// </summary>
    public int HeightFor(int width) {
      int tileW = TileWidth(width) - UiHelpers.ToPixels(21);
      int notes = 0;
      for (int i = 0; i < _titles.Length; i++) notes = Math.Max(notes, UiHelpers.MeasureHeight(_notes[i], Theme.Small, tileW));
      return UiHelpers.ToPixels(11) + UiHelpers.ToPixels(18) + UiHelpers.ToPixels(3) + notes + UiHelpers.ToPixels(11);
    }

    /// <summary>
    /// Gaps of 8 sit only between tiles, and integer division drops the remainder; width 400 with
    /// three tiles gives (400 − 16) / 3 = 128.
    /// </summary>
    private int TileWidth(int width) { return (width - (_titles.Length - 1) * UiHelpers.ToPixels(8)) / _titles.Length; }

    /// <summary>
    /// Tile i covers x from i·pitch up to, not including, i·pitch + tileW; an x in a gap or in the
    /// leftover remainder returns −1. Only x is tested.
    /// </summary>
    private int HitTest(int x) {
      int tileW = TileWidth(Width), pitch = tileW + UiHelpers.ToPixels(8);
      for (int i = 0; i < _titles.Length; i++)
        if (x >= i * pitch && x < i * pitch + tileW) return i;
      return -1;
    }

    /// <summary>
    /// Index of the tile under the pointer, or −1 when none.
    /// </summary>
    private int _hot = -1;

    protected override void OnMouseMove(MouseEventArgs e) {
      int h = HitTest(e.X);
      if (h != _hot) { _hot = h; Invalidate(); }
      base.OnMouseMove(e);
    }
    protected override void OnMouseLeave(EventArgs e) { _hot = -1; Invalidate(); base.OnMouseLeave(e); }
    protected override void OnMouseDown(MouseEventArgs e) {
      Focus();
      int i = HitTest(e.X);
      // A press in a gap between tiles changes focus but not the selection.
      if (i >= 0) SelectedIndex = i;
      base.OnMouseDown(e);
    }
    protected override bool IsInputKey(Keys key) {
      if (key == Keys.Left || key == Keys.Right) return true;
      return base.IsInputKey(key);
    }
    protected override void OnKeyDown(KeyEventArgs e) {
      if (e.KeyCode == Keys.Left) { SelectedIndex = _index - 1; e.Handled = true; }
      if (e.KeyCode == Keys.Right) { SelectedIndex = _index + 1; e.Handled = true; }
      base.OnKeyDown(e);
    }
    protected override void OnGotFocus(EventArgs e) { Invalidate(); base.OnGotFocus(e); }
    protected override void OnLostFocus(EventArgs e) { Invalidate(); base.OnLostFocus(e); }

    protected override void OnPaint(PaintEventArgs e) {
      Graphics g = e.Graphics;
      g.SmoothingMode = SmoothingMode.AntiAlias;
      int tileW = TileWidth(Width);
      for (int i = 0; i < _titles.Length; i++) {
        // The rectangle is one pixel narrower and shorter than the tile so its outline stays
        // inside it.
        RectangleF r = new RectangleF(i * (tileW + UiHelpers.ToPixels(8)), 0, tileW - 1, Height - 1);
        bool sel = i == _index;
        UiHelpers.Fill(g, r, UiHelpers.Radius - 2, sel ? Theme.AccentSoft : (_hot == i ? Theme.SurfaceAlt : Theme.Surface));
        UiHelpers.Outline(g, r, UiHelpers.Radius - 2, sel ? Theme.Accent : Theme.Border, sel ? 1.6f : 1f);
        if (sel && Focused) UiHelpers.Outline(g, RectangleF.Inflate(r, -3, -3), UiHelpers.Radius - 4, Theme.Ring, 1.3f);
        Color ink = sel ? Theme.Accent : Theme.TextDim;
        Glyph.Draw(g, _icons[i], new RectangleF(r.X + UiHelpers.ToPixels(10), UiHelpers.ToPixelsF(12), UiHelpers.ToPixelsF(15), UiHelpers.ToPixelsF(15)), ink, UiHelpers.ToPixelsF(1.6f));
        // The title starts 31 in (10 inset, 15 icon, 6 gap) and leaves 11 on the right.
        Rectangle titleR = new Rectangle((int)r.X + UiHelpers.ToPixels(31), UiHelpers.ToPixels(11), tileW - UiHelpers.ToPixels(42), UiHelpers.ToPixels(18));
        UiHelpers.Draw(g, _titles[i], Theme.Bold, sel ? Theme.Accent : Theme.Text, titleR,
          TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine |
          TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        Rectangle noteR = new Rectangle((int)r.X + UiHelpers.ToPixels(10), UiHelpers.ToPixels(32), tileW - UiHelpers.ToPixels(21), Height - UiHelpers.ToPixels(43));
        UiHelpers.Draw(g, _notes[i], Theme.Small, Theme.TextFaint, noteR,
          TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak | TextFormatFlags.NoPadding);
      }
    }
  }

  /// <summary>A duration in minutes, stepped along a fixed ladder of values.</summary>
  internal class Stepper : Control, IAutoHeight {
    /// <summary>
    /// Ascending rungs from 1 to 1440, the same bounds the Minutes setter clamps to.
    /// </summary>
    private static readonly int[] Ladder = { 1, 2, 3, 5, 10, 15, 20, 30, 45, 60, 90, 120, 180, 240, 360, 720, 1440 };
    private readonly string _title;
    private int _minutes;

    public Stepper(string title, int minutes) {
      _title = title; _minutes = minutes;
      TabStop = true;
      SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor
               | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
      BackColor = Color.Transparent;
    }

    public int Minutes {
      get { return _minutes; }
      // The setter clamps to 1–1440 and always repaints; no change event is raised.
      set { _minutes = Math.Max(1, Math.Min(1440, value)); Invalidate(); }
    }

    private static readonly int BoxWidth = UiHelpers.ToPixels(152);
    private static readonly int BoxHeight = UiHelpers.ToPixels(32);

    public int HeightFor(int width) { return BoxHeight + UiHelpers.ToPixels(4); }

    /// <summary>
    /// 1 → "1 minute", 45 → "45 minutes", 90 → "1 h 30 m", 120 → "2 hours", 1440 → "a day"; any
    /// whole-hour value of 24 hours or more also gives "a day".
    /// </summary>
    public static string Friendly(int minutes) {
      if (minutes < 60) return minutes + (minutes == 1 ? " minute" : " minutes");
      if (minutes % 60 != 0) return (minutes / 60) + " h " + (minutes % 60) + " m";
      int h = minutes / 60;
      return h < 24 ? h + (h == 1 ? " hour" : " hours") : "a day";
    }

    /// <summary>
    /// An exact rung moves one step; an off-ladder value first snaps to the largest rung not above
    /// it. For 50 that is 45 at index 8, so +1 gives 60 and −1 gives 30. Values below 1 snap to
    /// index 0.
    /// </summary>
    private void Step(int by) {
      int i = Array.IndexOf(Ladder, _minutes);
      if (i < 0) { i = 0; for (int k = 0; k < Ladder.Length; k++) if (Ladder[k] <= _minutes) i = k; }
      Minutes = Ladder[Math.Max(0, Math.Min(Ladder.Length - 1, i + by))];
    }

    private Rectangle BoxRect { get { return new Rectangle(Width - BoxWidth, 0, BoxWidth, BoxHeight); } }

    /// <summary>-1 for the – half, 1 for the + half, 0 for the number.</summary>
    private int HitTest(Point p) {
      Rectangle box = BoxRect;
      if (!box.Contains(p)) return 0;
      // The minus and plus zones are the outer 34 scaled pixels at each end of the box; the middle
      // shows the number.
      if (p.X < box.Left + UiHelpers.ToPixels(34)) return -1;
      if (p.X > box.Right - UiHelpers.ToPixels(34)) return 1;
      return 0;
    }

    private int _hot;

    protected override void OnMouseMove(MouseEventArgs e) {
      int h = HitTest(e.Location);
      // A hand cursor shows only over the minus and plus zones.
      Cursor = h == 0 ? Cursors.Default : Cursors.Hand;
      if (h != _hot) { _hot = h; Invalidate(); }
      base.OnMouseMove(e);
    }
    protected override void OnMouseLeave(EventArgs e) { _hot = 0; Invalidate(); base.OnMouseLeave(e); }
    protected override void OnMouseDown(MouseEventArgs e) {
      Focus();
      int h = HitTest(e.Location);
      if (h != 0) Step(h);
      base.OnMouseDown(e);
    }
    protected override void OnMouseWheel(MouseEventArgs e) {
      // The wheel steps only while the control has focus, one rung per wheel event whatever the
      // delta's size.
      if (Focused) Step(e.Delta > 0 ? 1 : -1);
      base.OnMouseWheel(e);
    }
    /// <summary>
    /// Arrow keys are claimed as input keys so they reach OnKeyDown rather than moving focus.
    /// </summary>
    protected override bool IsInputKey(Keys key) {
      return key == Keys.Left || key == Keys.Right || key == Keys.Up || key == Keys.Down ||
             base.IsInputKey(key);
    }
    protected override void OnKeyDown(KeyEventArgs e) {
      if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Right) { Step(1); e.Handled = true; }
      if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Left) { Step(-1); e.Handled = true; }
      base.OnKeyDown(e);
    }
    protected override void OnGotFocus(EventArgs e) { Invalidate(); base.OnGotFocus(e); }
    protected override void OnLostFocus(EventArgs e) { Invalidate(); base.OnLostFocus(e); }

    protected override void OnPaint(PaintEventArgs e) {
      Graphics g = e.Graphics;
      g.SmoothingMode = SmoothingMode.AntiAlias;
      UiHelpers.Draw(g, _title, Theme.Base, Theme.Text,
        new Rectangle(0, 0, Width - BoxWidth - UiHelpers.ToPixels(12), BoxHeight),
        TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine |
        TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);

      Rectangle box = BoxRect;
      RectangleF boxF = new RectangleF(box.X, box.Y, box.Width - 1, box.Height - 1);
      UiHelpers.Fill(g, boxF, UiHelpers.Radius - 2, Theme.Surface);
      UiHelpers.Outline(g, boxF, UiHelpers.Radius - 2, Focused ? Theme.Accent : Theme.Border, Focused ? 1.6f : 1f);

      // At either end the sign is drawn faint; a click there still calls Step, which clamps to the
      // same end rung.
      bool minEnd = _minutes <= 1, maxEnd = _minutes >= 1440;
      float bar = UiHelpers.ToPixelsF(11), tick = UiHelpers.ToPixelsF(2);
      // The minus bar starts 12 in from the left and the plus bar 23 from the right, which is 12
      // plus the 11-pixel bar width, so the two mirror each other.
      DrawSign(g, new RectangleF(box.X + UiHelpers.ToPixels(12), box.Y + BoxHeight / 2f - tick / 2f, bar, tick),
        false, minEnd ? Theme.TextFaint : (_hot == -1 ? Theme.Accent : Theme.TextDim));
      DrawSign(g, new RectangleF(box.Right - UiHelpers.ToPixels(23), box.Y + BoxHeight / 2f - tick / 2f, bar, tick),
        true, maxEnd ? Theme.TextFaint : (_hot == 1 ? Theme.Accent : Theme.TextDim));

      UiHelpers.Draw(g, Friendly(_minutes), Theme.Bold, Theme.Text,
        new Rectangle(box.X + UiHelpers.ToPixels(28), box.Y, box.Width - UiHelpers.ToPixels(56), box.Height),
        TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix |
        TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
    }

    /// <summary>
    /// The plus adds a second bar with width and height swapped, centred on the same point; an 11 ×
    /// 2 bar at (x, y) adds a 2 × 11 bar at (x + 4.5, y − 4.5).
    /// </summary>
    private static void DrawSign(Graphics g, RectangleF bar, bool plus, Color colour) {
      using (SolidBrush b = new SolidBrush(colour)) {
        g.FillRectangle(b, bar);
        if (plus) g.FillRectangle(b, bar.X + bar.Width / 2f - bar.Height / 2f,
                                     bar.Y - bar.Width / 2f + bar.Height / 2f, bar.Height, bar.Width);
      }
    }
  }

  /// <summary>An inline message in one of five kinds.</summary>
  internal class Banner : Control, IAutoHeight {
    internal enum Kind { Neutral, Working, Good, Warn, Bad }
    private Kind _kind;

    public Banner() {
      // The banner stays hidden until Say receives non-empty text.
      Visible = false;
      SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor
               | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
      BackColor = Color.Transparent;
      TabStop = false;
    }

    /// <summary>
    /// Null counts as empty: the banner hides and its height drops to 0; then a Stack parent lays
    /// out again so siblings move to fill or make room.
    /// </summary>
    public void Say(string message, Kind kind) {
      _kind = kind;
      Text = message ?? "";
      Visible = !string.IsNullOrEmpty(Text);
      Height = HeightFor(Width);
      Invalidate();
      Stack owner = Parent as Stack;
      if (owner != null) owner.Relayout();
    }

    public void Clear() { Say("", Kind.Neutral); }

    public int HeightFor(int width) {
      if (string.IsNullOrEmpty(Text)) return 0;
      // The text column is the width minus 48 (36 left inset, 12 right), floored at 40; the height
      // is at least 22 plus 20 of padding.
      return Math.Max(UiHelpers.ToPixels(22), UiHelpers.MeasureHeight(Text, Theme.Base, Math.Max(40, width - UiHelpers.ToPixels(48)))) + UiHelpers.ToPixels(20);
    }

    private void Palette(out Color back, out Color ink, out IconKind icon) {
      switch (_kind) {
        case Kind.Good: back = Theme.SuccessSoft; ink = Theme.Success; icon = IconKind.Check; break;
        case Kind.Warn: back = Theme.WarningSoft; ink = Theme.Warning; icon = IconKind.Warn; break;
        case Kind.Bad: back = Theme.DangerSoft; ink = Theme.Danger; icon = IconKind.Error; break;
        case Kind.Working: back = Theme.AccentSoft; ink = Theme.Accent; icon = IconKind.Sync; break;
        // Neutral and any value outside the named kinds take the default palette.
        default: back = Theme.SurfaceAlt; ink = Theme.TextDim; icon = IconKind.Info; break;
      }
    }

    protected override void OnPaint(PaintEventArgs e) {
      if (string.IsNullOrEmpty(Text)) return;
      Color back, ink; IconKind icon;
      Palette(out back, out ink, out icon);
      Graphics g = e.Graphics;
      UiHelpers.Fill(g, new RectangleF(0, 0, Width - 1, Height - 1), UiHelpers.Radius - 2, back);
      Glyph.Draw(g, icon, new RectangleF(UiHelpers.ToPixels(12), UiHelpers.ToPixelsF(11), UiHelpers.ToPixelsF(16), UiHelpers.ToPixelsF(16)), ink, UiHelpers.ToPixelsF(1.6f));
      UiHelpers.Draw(g, Text, Theme.Base, _kind == Kind.Neutral ? Theme.TextDim : ink,
        new Rectangle(UiHelpers.ToPixels(36), UiHelpers.ToPixels(10), Width - UiHelpers.ToPixels(48), Height - UiHelpers.ToPixels(18)),
        TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak | TextFormatFlags.NoPadding);
    }
  }

  /// <summary>A one-pixel horizontal divider.</summary>
  internal class Rule : Control, IAutoHeight {
    public Rule() {
      SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor
               | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
      BackColor = Color.Transparent;
      TabStop = false;
    }

    /// <summary>
    /// Always one pixel high; the line is drawn across the full width at y = 0.
    /// </summary>
    public int HeightFor(int width) { return 1; }
    protected override void OnPaint(PaintEventArgs e) {
      using (Pen p = new Pen(Theme.Line)) e.Graphics.DrawLine(p, 0, 0, Width, 0);
    }
  }
}

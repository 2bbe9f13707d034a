using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace NorneZa
{
    // Single source of truth for every colour, font and metric.
    //
    // Two themes: Light and Dark. Auto follows the Windows app-theme policy and
    // flips automatically when it changes. The palette is wholesale - backgrounds,
    // borders and dimmed text all come along.
    internal static class Theme
    {
        // --- the palette ---------------------------------------------------------
        public static Color Bg;
        public static Color Surface;
        public static Color SurfaceAlt;
        public static Color Border;          // 1px structural edges only
        public static Color Line;            // interior dividers (tile grid)
        public static Color Track;           // incomplete arc / inactive progress
        public static Color Ring;            // soft surround ring around the mark

        public static Color Text;            // primary ink
        public static Color TextDim;         // supporting text
        public static Color TextFaint;       // step kickers, helper text

        public static Color OnAccent;        // text on an accent fill (white in both)
        public static Color Accent;          // primary action / active ring
        public static Color AccentHot;
        public static Color AccentSoft;      // activity band / done fill

        public static Color Success, Warning, Danger;
        public static Color SuccessSoft, WarningSoft, DangerSoft;

        // --- typography, DPI-aware ----------------------------------------------
        //
        // `Scale` is the screen's effective text scale (measured text height over a
        // 15px baseline), clamped to 1..4.
        public static readonly float Scale;
        static float Measure()
        {
            try
            {
                var h = TextRenderer.MeasureText("Hg", Base).Height;   // a 15px baseline
                // A 30px measurement gives 2.0. Anything up to 15px gives 1.0 and anything from
                // 60px gives 4.0. A zero or negative height, or any exception, also gives 1.0.
                return h <= 0 ? 1f : Math.Max(1f, Math.Min(4f, h / 15f));
            }
            catch { return 1f; }
        }

        public static readonly Font Base, Bold, Small, SmallBold, Section, Heading, Mono;

        static Theme()
        {
            // Segoe UI first, Tahoma as fallback: WinForms places text with GDI,
            // and Segoe UI was tuned for exactly that.
            Base      = Pick(9.0f,  FontStyle.Regular);
            Bold      = Pick(9.0f,  FontStyle.Bold);
            Small     = Pick(8.25f, FontStyle.Regular);
            SmallBold = Pick(8.25f, FontStyle.Bold);
            Section   = Pick(9.75f, FontStyle.Bold);
            Heading   = Pick(12.0f, FontStyle.Bold);
            Mono      = PickMono(8.5f);
            // Measure reads Base, so this must run after the font assignments above.
            Scale     = Measure();
            // This fills the palette before any caller can read it; until then every colour is
            // Color.Empty. No handler can be attached yet, so nothing is announced.
            Set(ThemeMode.Auto, announce: false);
        }

        // ------------------------------------------------------------------
        public static event Action Changed;

        public static ThemeMode Mode { get; private set; }
        public static bool IsDark { get; private set; }

        // Wires UserPreferenceChanged so Auto really follows the OS switch at runtime.
        public static void Listen()
        {
            // Each call adds another handler, so call this once; otherwise one OS change raises
            // Changed several times.
            SystemEvents.UserPreferenceChanged += (s, e) =>
            {
                // The OS setting is re-read only in Auto mode. A fixed Light or Dark choice
                // ignores OS changes.
                if (e.Category == UserPreferenceCategory.General && Mode == ThemeMode.Auto)
                    Set(ThemeMode.Auto, announce: true);
            };
        }

        public static void Set(ThemeMode mode, bool announce)
        {
            Mode = mode;
            // Dark applies when chosen explicitly, or in Auto when Windows reports a dark app
            // theme.
            IsDark = mode == ThemeMode.Dark || (mode == ThemeMode.Auto && WindowsPrefersDark());

            if (IsDark)
            {
                Bg          = Rgb(22, 24, 29);
                Surface     = Rgb(30, 33, 40);
                SurfaceAlt  = Rgb(37, 41, 50);
                Border      = Rgb(46, 52, 62);
                Line        = Rgb(38, 43, 52);
                Track       = Rgb(58, 65, 77);
                Ring        = Rgb(96, 147, 246);

                Text        = Rgb(233, 236, 241);
                TextDim     = Rgb(163, 172, 186);
                TextFaint   = Rgb(121, 131, 146);

                Accent      = Rgb(59, 130, 246);
                AccentHot   = Rgb(96, 154, 250);
                AccentSoft  = Rgb(27, 42, 69);
                OnAccent    = Color.White;

                Success     = Rgb(74, 222, 128);
                Warning     = Rgb(251, 191, 36);
                Danger      = Rgb(248, 113, 113);
                SuccessSoft = Rgb(20, 43, 32);
                WarningSoft = Rgb(50, 39, 12);
                DangerSoft  = Rgb(54, 26, 28);
            }
            else
            {
                Bg          = Rgb(244, 246, 249);
                Surface     = Color.White;
                SurfaceAlt  = Rgb(247, 249, 252);
                Border      = Rgb(223, 228, 235);
                Line        = Rgb(234, 238, 243);
                Track       = Rgb(206, 213, 223);
                Ring        = Rgb(147, 180, 248);

                Text        = Rgb(21, 26, 34);
                TextDim     = Rgb(89, 99, 115);
                TextFaint   = Rgb(138, 148, 163);

                Accent      = Rgb(37, 99, 235);
                AccentHot   = Rgb(29, 78, 216);
                AccentSoft  = Rgb(235, 242, 254);
                OnAccent    = Color.White;

                Success     = Rgb(21, 127, 61);
                Warning     = Rgb(180, 83, 9);
                Danger      = Rgb(185, 28, 28);
                SuccessSoft = Rgb(236, 250, 241);
                WarningSoft = Rgb(255, 247, 234);
                DangerSoft  = Rgb(254, 240, 240);
            }

            // Changed fires only after every field is written, so handlers see a complete palette.
            // Setting the current mode again still announces.
            if (announce && Changed != null) Changed();
        }

        // Auto -> Light -> Dark -> Auto.
        public static ThemeMode Next()
        {
            // Auto, or any other value, moves to Light.
            var next = Mode == ThemeMode.Light ? ThemeMode.Dark
                     : Mode == ThemeMode.Dark  ? ThemeMode.Auto
                     : ThemeMode.Light;
            Set(next, announce: true);
            return next;
        }

        private static Color Rgb(int r, int g, int b) { return Color.FromArgb(r, g, b); }

        // Linear blend. `amount` 0 = a, 1 = b.
        public static Color Mix(Color a, Color b, double amount)
        {
            // The amount must stay within 0..1; outside that a component can leave 0..255 and
            // FromArgb throws. Alpha is dropped, so the result is opaque. Casts truncate:
            // Mix(Rgb(37,99,235), Black, 0.06) gives (34,93,220).
            return Color.FromArgb(
                (int)(a.R + (b.R - a.R) * amount),
                (int)(a.G + (b.G - a.G) * amount),
                (int)(a.B + (b.B - a.B) * amount));
        }

        // A button-hover tint: nudged toward white in the dark theme, toward black in the light one.
        public static Color Hover(Color c)
        {
            return Mix(c, IsDark ? Color.White : Color.Black, 0.06);
        }

        // Reads AppsUseLightTheme - the policy that drives "Dark mode" in Settings.
        // Fails safe to light.
        static bool WindowsPrefersDark()
        {
            try
            {
                using (var k = Registry.CurrentUser.OpenSubKey(
                    @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize"))
                {
                    // A missing key means no preference is recorded, so light applies.
                    if (k == null) return false;
                    object v = k.GetValue("AppsUseLightTheme");
                    // 0 means apps should use dark. A missing or non-integer value reads as light.
                    return v is int && (int)v == 0;
                }
            }
            catch { return false; }
        }

        // First installed family wins.
        static Font Pick(float size, FontStyle style)
        {
            foreach (var family in new[] { "Segoe UI", "Tahoma" })
                if (Installed(family))
                    return new Font(family, size, style, GraphicsUnit.Point);
            // This is reached only when neither family is installed.
            return new Font(SystemFonts.MessageBoxFont.FontFamily, size, style);
        }

        // Cascadia Mono ships with Windows 11 and has real digit alignment;
        // Consolas is the Windows 10 fallback. For device identifiers and
        // timestamps - never for body copy.
        static Font PickMono(float size)
        {
            foreach (var family in new[] { "Cascadia Mono", "Consolas", "Lucida Console" })
                if (Installed(family))
                    return new Font(family, size, FontStyle.Regular, GraphicsUnit.Point);
            return new Font(FontFamily.GenericMonospace, size);
        }

        // A missing family silently falls back to another one, so compare the resolved name.
        static bool Installed(string family)
        {
            try
            {
                // The probe font is disposed at once; only the resolved family name matters.
                using (var f = new Font(family, 9f))
                    return string.Equals(f.FontFamily.Name, family, StringComparison.OrdinalIgnoreCase);
            }
            catch { return false; }
        }
    }
}

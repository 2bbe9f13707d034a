/*
 * Checks the process-wide palette: cycling with Next, Set filling every public Color field in both
 * modes, Auto reading the current user's AppsUseLightTheme value, the Mix and Hover arithmetic,
 * and the preference handler that Listen attaches. Tests that listen to Changed unsubscribe in
 * finally, and the Auto, registry and Listen tests finish with the mode set to Auto.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace NorneZa.Tests
{
    public class ThemeTests
    {
        [Fact]
        public void NextCyclesAndAnnouncesOnlyAFinishedPalette()
        {
            Theme.Set(ThemeMode.Auto, false);
            List<string> seen = new List<string>();
            // Each entry is taken inside the Changed handler, so it shows what listeners see: Bg
            // and DangerSoft already match the new mode.
            Action heard = delegate { seen.Add(Theme.Mode + " " + Theme.IsDark + " " + Theme.Bg.R + " " + Theme.DangerSoft.R); };
            Theme.Changed += heard;
            try
            {
                Assert.Equal(ThemeMode.Light, Theme.Next());
                Assert.Equal(ThemeMode.Dark, Theme.Next());
                Assert.Equal(ThemeMode.Auto, Theme.Next());
            }
            finally
            {
                Theme.Changed -= heard;
            }
            // The Auto entry expects light, so the test assumes the machine's own setting reads as
            // light.
            Assert.Equal(new[] { "Light False 244 254", "Dark True 22 54", "Auto False 244 254" }, seen);
        }

        [Fact]
        public void SetWritesEveryColourOfEachMode()
        {
            FieldInfo[] colours = typeof(Theme).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.FieldType == typeof(Color)).ToArray();
            Theme.Set(ThemeMode.Light, false);
            // Both snapshots index the same colours array, so light[i] and colours[i] name the
            // same field.
            Color[] light = colours.Select(f => (Color)f.GetValue(null)).ToArray();
            Theme.Set(ThemeMode.Dark, false);
            for (int i = 0; i < colours.Length; i++)
            {
                Color dark = (Color)colours[i].GetValue(null);
                Assert.NotEqual(Color.Empty, dark);
                // Text on an accent fill is white in both modes.
                if (colours[i].Name != "OnAccent")
                {
                    Assert.True(light[i] != dark, colours[i].Name);
                }
            }
        }

        [Fact]
        public void AutoReadsAppsUseLightThemeUnderHkcu()
        {
            const string Path = @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize";
            // The test writes the current user's real setting, so it records whether the key and
            // the value existed in order to put them back afterwards.
            bool existed = Registry.CurrentUser.OpenSubKey(Path) != null;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Path))
            {
                object was = key.GetValue("AppsUseLightTheme");
                try
                {
                    // A value of 0 asks apps for dark, so Auto gives a dark palette.
                    key.SetValue("AppsUseLightTheme", 0, RegistryValueKind.DWord);
                    Theme.Set(ThemeMode.Auto, false);
                    Assert.True(Theme.IsDark);
                    // A fixed choice ignores the OS.
                    Theme.Set(ThemeMode.Light, false);
                    Assert.False(Theme.IsDark);
                    key.SetValue("AppsUseLightTheme", 1, RegistryValueKind.DWord);
                    Theme.Set(ThemeMode.Auto, false);
                    Assert.False(Theme.IsDark);
                    // A value that isn't a number reads as light.
                    key.SetValue("AppsUseLightTheme", "0");
                    Theme.Set(ThemeMode.Auto, false);
                    Assert.False(Theme.IsDark);
                }
                finally
                {
                    if (was != null)
                    {
                        key.SetValue("AppsUseLightTheme", was);
                    }
                    else
                    {
                        // Passing false keeps DeleteValue from throwing when the value is absent.
                        key.DeleteValue("AppsUseLightTheme", false);
                    }
                }
            }
            if (!existed)
            {
                Registry.CurrentUser.DeleteSubKey(Path, false);
            }
            // Re-reading Auto after the restore leaves the palette matching the machine again.
            Theme.Set(ThemeMode.Auto, false);
        }

        [Fact]
        public void MixTruncatesAndHoverLeansAwayFromTheGround()
        {
            // Mix moves each channel toward Black by 0.06: red 37 - 2.22 = 34.78 becomes 34, green
            // 93.06 becomes 93 and blue 220.9 becomes 220, so fractions are dropped rather than
            // rounded.
            Assert.Equal(Color.FromArgb(34, 93, 220), Theme.Mix(Color.FromArgb(37, 99, 235), Color.Black, 0.06));
            Color grey = Color.FromArgb(100, 100, 100);
            Theme.Set(ThemeMode.Dark, false);
            // On a dark ground grey 100 hovers lighter, to 109; on a light ground it hovers
            // darker, to 94.
            Assert.Equal(Color.FromArgb(109, 109, 109), Theme.Hover(grey));
            Theme.Set(ThemeMode.Light, false);
            Assert.Equal(Color.FromArgb(94, 94, 94), Theme.Hover(grey));
        }

        // Mono never raises UserPreferenceChanged, so the handler Listen attaches is called here
        // as the OS would call it.
        [Fact]
        public void ListenReReadsTheOsInAutoOnly()
        {
            Theme.Listen();
            // Single throws if no non-public nested method, or more than one, takes an object and
            // a UserPreferenceChangedEventArgs.
            MethodInfo handler = typeof(Theme).GetNestedTypes(BindingFlags.NonPublic)
                .SelectMany(t => t.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                .Single(m => m.GetParameters().Select(p => p.ParameterType)
                    .SequenceEqual(new[] { typeof(object), typeof(UserPreferenceChangedEventArgs) }));
            // Passing true lets Activator use a non-public parameterless constructor.
            object target = Activator.CreateInstance(handler.DeclaringType, true);
            int heard = 0;
            Action count = delegate { heard++; };
            Theme.Changed += count;
            try
            {
                Theme.Set(ThemeMode.Auto, false);
                handler.Invoke(target, new object[] { null, new UserPreferenceChangedEventArgs(UserPreferenceCategory.General) });
                // The switch to Dark below adds no count, so Set with false raises nothing, and
                // this single event comes from the handler re-reading the OS in Auto.
                Assert.Equal(1, heard);
                handler.Invoke(target, new object[] { null, new UserPreferenceChangedEventArgs(UserPreferenceCategory.Color) });
                Theme.Set(ThemeMode.Dark, false);
                // In a fixed mode the same General change is ignored: no event is raised and the
                // mode stays Dark.
                handler.Invoke(target, new object[] { null, new UserPreferenceChangedEventArgs(UserPreferenceCategory.General) });
                Assert.Equal(1, heard);
                Assert.Equal(ThemeMode.Dark, Theme.Mode);
            }
            finally
            {
                Theme.Changed -= count;
                Theme.Set(ThemeMode.Auto, false);
            }
        }
    }
}

using System;
using System.Windows.Forms;

namespace NorneZa.Example
{
    // Plays one of the agent's dialogs: every control of the library in one settings window.
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Theme.Listen();
            Application.Run(new SettingsDialog());
        }
    }

    internal class SettingsDialog : AppForm
    {
        private static readonly AgentState[] States = { AgentState.Idle, AgentState.Working, AgentState.Problem, AgentState.Paused };
        private readonly Banner _banner = new Banner();
        private readonly TextBox _folder;
        private readonly NotifyIcon _tray;

        public SettingsDialog() : base("Agent settings", "How the agent syncs, and when it rests")
        {
            Width = UiHelpers.ToPixels(560);
            _tray = new NotifyIcon { Icon = TrayIcons.Create(AgentState.Idle), Text = "Agent", Visible = true };

            Toggle startup = new Toggle("Start with Windows", "Open the agent in the tray when you sign in", true);
            startup.CheckedChanged += delegate { _banner.Say("Start with Windows: " + (startup.Checked ? "on" : "off"), Banner.Kind.Good); };

            Choice state = new Choice(new[] { "Idle", "Working", "Problem", "Paused" },
                new[] { "Blue mark", "Amber mark", "Red, with a ringed dot", "Grey mark" },
                new[] { IconKind.Check, IconKind.Sync, IconKind.Error, IconKind.Pause }, 0);
            state.SelectedChanged += delegate
            {
                AgentState picked = States[state.SelectedIndex];
                _tray.Icon = TrayIcons.Create(picked);
                _banner.Say("Tray icon: " + picked, picked == AgentState.Problem ? Banner.Kind.Bad : Banner.Kind.Working);
            };

            Stepper pause = new Stepper("Pause syncing for", 30);
            pause.MouseDown += Stepped;
            pause.MouseWheel += Stepped;
            pause.KeyDown += Stepped;

            _folder = new TextBox { Text = @"C:\Users\me\Sync", BorderStyle = BorderStyle.FixedSingle };
            Btn browse = new Btn("Browse", Btn.Kind.Ghost) { Icon = IconKind.Folder };
            browse.Width = browse.PreferredWidth;
            browse.Click += delegate { _banner.Say("Browse for a folder (" + _folder.Text + ")", Banner.Kind.Warn); };
            Row folderRow = new Row(_folder, UiHelpers.ToPixels(10), browse);
            OnThemePicked(Theme.Mode);

            Stack stack = new Stack();
            stack.Controls.AddRange(new Control[] { _banner, startup, state, pause, new Rule(), folderRow });
            _banner.Say("Change a setting: what you do is said here.", Banner.Kind.Neutral);
            ScrollHost host = new ScrollHost(stack) { Dock = DockStyle.Fill };
            host.Watch(stack);

            FooterBar footer = new FooterBar();
            Btn close = new Btn("Close", Btn.Kind.Ghost);
            Btn save = new Btn("Save", Btn.Kind.Accent) { Icon = IconKind.Check };
            close.Click += delegate { Close(); };
            save.Click += delegate { _banner.Say("Saved.", Banner.Kind.Good); };
            footer.Controls.AddRange(new Control[] { close, save });
            footer.Resize += delegate { footer.Arrange(close, save); };

            Controls.Add(footer);
            Controls.Add(host);
            // The filling body docks last, after the header and the footer.
            host.BringToFront();

            stack.Width = ClientSize.Width;
            Height = FitHeight(Header.Height + stack.Height + footer.Height + Height - ClientSize.Height);
        }

        // The stepper has no change event, so what it shows is reported after each gesture.
        private void Stepped(object sender, EventArgs e)
        {
            _banner.Say("Pause for " + Stepper.Friendly(((Stepper)sender).Minutes), Banner.Kind.Neutral);
        }

        protected override void OnThemePicked(ThemeMode mode)
        {
            _folder.BackColor = Theme.Surface;
            _folder.ForeColor = Theme.Text;
            if (IsHandleCreated)
            {
                _banner.Say("Theme: " + mode, Banner.Kind.Neutral);
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            _tray.Dispose();
            base.OnFormClosed(e);
        }
    }
}

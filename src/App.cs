/*
 * The WPF application: loads language and theme, opens the vault store on the data folder, shows
 * the unlock window and, once the vault is open, the main window. Closing the main window ends the
 * app; Lock saves, forgets the key and returns to the unlock window, and an idle timer locks after
 * Settings.AutoLockMinutes without input. The start switches of BootOptions (--unlock, --flow,
 * --demo, --smoke, --render and the rest) are carried out here.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Vault
{
    public class App : Application
    {
        public static App Instance { get; private set; }
        /// <summary>The switches that Program.Main parsed; it sets them before the app runs.</summary>
        public static BootOptions Options;
        public VaultDocument Doc;
        public VaultStore Store;
        public string MasterPassword;
        /// <summary>The open main window; Lock clears it before closing the window, so that close does not end the app.</summary>
        Vault.MainWindow _main;
        DateTime _lastInput = DateTime.Now;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Instance = this;
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            L.Set(BootOptions.LoadSavedLanguage());
            Theme.Load();
            SuedeThemes.Set(BootOptions.LoadSavedTheme());

            InputManager.Current.PreProcessInput += (s, ev) =>
            {
                if (ev.StagingItem.Input is MouseEventArgs || ev.StagingItem.Input is KeyboardEventArgs) _lastInput = DateTime.Now;
            };
            var idle = new DispatcherTimer { Interval = TimeSpan.FromSeconds(15) };
            idle.Tick += (s, ev) =>
            {
                if (Doc != null && Doc.Settings.AutoLockMinutes > 0
                    && (DateTime.Now - _lastInput).TotalMinutes >= Doc.Settings.AutoLockMinutes) Lock();
            };
            idle.Start();

            if (Options.Demo)
            {
                // Sample entries in a throw-away folder, so the data folder is neither read nor written.
                Store = new VaultStore(Path.Combine(Path.GetTempPath(), "AccountVaultDemo-" + Guid.NewGuid().ToString("N")));
                Exit += (s, ev) => { try { Directory.Delete(Store.Dir, true); } catch (Exception) { } };
                Unlocked(DemoDocument(), Guid.NewGuid().ToString("N"));
                return;
            }
            Store = new VaultStore(Options.DataDir);
            if (Options.UnlockPassword != null && !Options.Flow && !Options.NewVault && Store.Exists)
            {
                VaultDocument doc;
                try { doc = Store.Load(Options.UnlockPassword); }
                catch (Exception ex) { ShowUnlock(UnlockWindow.ErrorText(ex)); return; }
                Unlocked(doc, Options.UnlockPassword);
                return;
            }
            ShowUnlock(null);
        }

        void ShowUnlock(string error)
        {
            var w = new UnlockWindow(Store, Options.NewVault || !Store.Exists);
            if (error != null) w.ShowError(error);
            w.Closed += (s, e) =>
            {
                if (w.Doc != null) Unlocked(w.Doc, w.Password);
                else Shutdown(0);
            };
            if (Options.Flow) w.Loaded += (s, e) => w.Submit(Options.UnlockPassword ?? "");
            if (Options.RenderPath != null && string.Equals(Options.RenderTarget, "unlock", StringComparison.OrdinalIgnoreCase))
                RenderWhenShown(w);
            w.Show();
        }

        void Unlocked(VaultDocument doc, string password)
        {
            Doc = doc;
            MasterPassword = password;
            // --newvault applies to the first unlock window only; after a lock the new vault is unlocked.
            Options.NewVault = false;
            var main = new Vault.MainWindow();
            _main = main;
            if (Options.Width > 0) main.Width = Options.Width;
            if (Options.Height > 0) main.Height = Options.Height;
            main.Closed += (s, e) => { if (_main == main) Shutdown(0); };
            main.ContentRendered += (s, e) => Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => MainShown(main)));
            main.Show();
        }

        void MainShown(Vault.MainWindow main)
        {
            if (Options.Smoke)
            {
                string report = main.SmokeTest();
                try
                {
                    if (!string.IsNullOrEmpty(Options.LogPath)) File.WriteAllText(Options.LogPath, report);
                    else Console.Write(report);
                }
                catch (Exception ex) { Log(ex); }
                if (!Options.Stay) { Shutdown(report.StartsWith("errors=0" + Environment.NewLine, StringComparison.Ordinal) ? 0 : 1); return; }
            }
            if (Options.RenderPath == null) return;
            string target = (Options.RenderTarget ?? "main").ToLowerInvariant();
            Window shot = null;
            if (target == "main") shot = main;
            else if (target == "settings") shot = new SettingsWindow(Doc);
            else if (target == "editor") shot = new EntryEditorWindow(Doc, null, null);
            else if (target == "import") shot = new QuickImportWindow(Doc);
            if (shot == main) RenderNow(main);
            else if (shot != null)
            {
                shot.Owner = main;
                RenderWhenShown(shot);
                shot.Show();
            }
        }

        void RenderWhenShown(Window w)
        {
            w.ContentRendered += (s, e) => Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => RenderNow(w)));
        }

        /// <summary>Saves the window's content as PNG at --render, then ends the app unless --stay.</summary>
        void RenderNow(Window w)
        {
            try
            {
                var root = (FrameworkElement)w.Content;
                var bmp = new RenderTargetBitmap((int)Math.Ceiling(root.ActualWidth), (int)Math.Ceiling(root.ActualHeight), 96, 96, PixelFormats.Pbgra32);
                bmp.Render(root);
                var png = new PngBitmapEncoder();
                png.Frames.Add(BitmapFrame.Create(bmp));
                using (FileStream fs = File.Create(Options.RenderPath)) png.Save(fs);
            }
            catch (Exception ex) { Log(ex); }
            if (!Options.Stay) Shutdown(0);
        }

        public void SaveQuiet()
        {
            if (Doc == null || Store == null || MasterPassword == null) return;
            try { Store.Save(Doc, MasterPassword); }
            catch (Exception ex) { Log(ex); }
        }

        public void Lock()
        {
            if (Doc == null) return;
            SaveQuiet();
            Store.ClearKey();
            Doc = null;
            MasterPassword = null;
            Vault.MainWindow main = _main;
            _main = null;
            if (main != null) main.Close();
            ShowUnlock(null);
        }

        public void Log(Exception ex)
        {
            string path = Options != null && !string.IsNullOrEmpty(Options.LogPath)
                ? Options.LogPath : Path.Combine(Path.GetTempPath(), "accountvault.log");
            try { File.AppendAllText(path, DateTime.Now.ToString("s") + " " + ex + Environment.NewLine); }
            catch (Exception) { }
        }

        static VaultDocument DemoDocument()
        {
            var doc = new VaultDocument();
            doc.Settings.ThemeKey = SuedeThemes.Current.Key;
            string[][] rows =
            {
                new[] { Companies.Google, "sam.sample@gmail.com", "Sample-Pass-2026!" },
                new[] { Companies.Microsoft, "sam.sample@outlook.com", "Outlook#Demo42" },
                new[] { "github", "samsample", "gh-demo-7Qz!" },
                new[] { Companies.OpenAI, "sam.sample@gmail.com", "" },
                new[] { Companies.Other, "sam@example.com", "Other$Demo9" }
            };
            foreach (string[] r in rows)
            {
                var e = new Entry { Company = r[0], Username = r[1], Title = r[1], Password = r[2] };
                e.Url = Companies.DefaultUrlFor(r[0], doc.CountOf(r[0]));
                doc.Entries.Add(e);
            }
            doc.Entries[0].Favorite = true;
            return doc;
        }
    }
}

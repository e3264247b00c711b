/*
 * Settings and backup: auto-lock and clipboard times, a new master password, lock now, the
 * interface language, the vault folder (shown, moved, opened), the backup folder, an encrypted
 * backup copy, CSV export and import, and the about section. Every change is saved at once through
 * App.SaveQuiet; LanguageChanged tells the main window to rebuild itself.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Forms = System.Windows.Forms;

namespace Vault
{
    /// <summary>
    /// A settings dialog built on VaultWindow with base(true). After it closes, the caller checks
    /// LanguageChanged to decide whether the main window must be rebuilt.
    /// </summary>
    public class SettingsWindow : VaultWindow
    {
        /// <summary>
        /// Set to true when any language is picked, and never set back to false within this window.
        /// </summary>
        public bool LanguageChanged;
        readonly VaultDocument _doc;
        /// <summary>
        /// Build creates this again each time, so Status always writes to the footer that is
        /// currently shown.
        /// </summary>
        TextBlock _status;

        public SettingsWindow(VaultDocument doc)
            : base(true)
        {
            _doc = doc;
            Width = 620;
            Height = Math.Min(780, SystemParameters.WorkArea.Height - 40);
            Build();
        }

        /// <summary>Lays out every section again, so a new language or new numbers show at once.</summary>
        void Build()
        {
            Settings st = _doc.Settings;
            VaultStore store = App.Instance.Store;
            var body = new StackPanel();

            body.Children.Add(Section(L.T("sec_security")));
            body.Children.Add(Caption(L.T("autolock")));
            // The arrays pair by position: minutes[i] is labelled by minuteKeys[i], and 0 means
            // never. A stored value outside the list, such as 45, makes IndexOf return -1.
            int[] minutes = { 0, 15, 30, 60 };
            string[] minuteKeys = { "set_never", "set_15m", "set_30m", "set_1h" };
            body.Children.Add(Choices(minutes.Length, Array.IndexOf(minutes, st.AutoLockMinutes), i => ChoiceText(L.T(minuteKeys[i])),
                i => { st.AutoLockMinutes = minutes[i]; Saved(); }));
            body.Children.Add(Note(L.T("set_autolock_desc")));

            body.Children.Add(Caption(L.T("clip_clear")));
            // Here 0, meaning no clearing, comes last, while in the auto-lock list it comes first.
            // Only position links each value to its label, so both arrays must keep the same
            // order.
            int[] seconds = { 15, 30, 60, 0 };
            string[] secondKeys = { "set_15s", "set_30s", "set_60s", "set_no_clear" };
            body.Children.Add(Choices(seconds.Length, Array.IndexOf(seconds, st.ClipboardClearSeconds), i => ChoiceText(L.T(secondKeys[i])),
                i => { st.ClipboardClearSeconds = seconds[i]; Saved(); }));
            body.Children.Add(Note(L.T("set_clip_desc")));

            body.Children.Add(Caption(L.T("change_pw")));
            var pw = new SecretBox(40, 13.5);
            body.Children.Add(pw);
            body.Children.Add(Caption(L.T("ul_confirm")));
            var again = new SecretBox(40, 13.5);
            body.Children.Add(again);
            body.Children.Add(Note(L.T("ul_pw_hint_len")));
            var pwError = ErrorLine();
            body.Children.Add(pwError);
            var pwSave = SmallButton(L.T("save"), () =>
            {
                // The checks run in this order and the first failure wins. For example, "abc" with
                // a different confirmation reports ul_err_min8, not ul_err_mismatch.
                string error = pw.IsEmpty ? "ul_err_empty" : pw.Password.Length < 8 ? "ul_err_min8"
                    : pw.Password != again.Password ? "ul_err_mismatch" : null;
                ShowError(pwError, error == null ? null : L.T(error));
                if (error != null) return;
                // Replaces the master password held by App. Both boxes are then cleared, and Saved
                // calls SaveQuiet so the vault is written again.
                App.Instance.MasterPassword = pw.Password;
                pw.Password = "";
                again.Password = "";
                Saved();
            });
            pwSave.HorizontalAlignment = HorizontalAlignment.Left;
            pwSave.Margin = new Thickness(0, 10, 0, 0);
            body.Children.Add(pwSave);

            body.Children.Add(Caption(L.T("set_session")));
            body.Children.Add(Row(SmallButton(L.T("lock_now"), () =>
            {
                // Closing first ends this modal dialog before Lock runs.
                Close();
                // After the dialog has returned to the main window, which Lock then closes.
                Dispatcher.BeginInvoke(new Action(App.Instance.Lock));
            })));
            body.Children.Add(Note(L.T("set_session_desc")));

            body.Children.Add(Section(L.T("sec_general")));
            body.Children.Add(Caption(L.T("lang_title")));
            // Picking a language applies it, stores it in the boot options and in the vault
            // settings, saves, then calls Build so this dialog's own texts switch at once.
            body.Children.Add(Choices(L.Supported.Length, L.IndexOf(L.SelectedCode), i => ChoiceText(L.Supported[i].NativeName), i =>
            {
                string code = L.Supported[i].Code;
                L.Set(code);
                BootOptions.SaveLanguage(code);
                st.Language = code;
                LanguageChanged = true;
                Saved();
                Build();
            }));
            body.Children.Add(Note(L.T("lang_desc")));

            body.Children.Add(Section(L.T("sec_data")));
            body.Children.Add(Caption(L.T("vault_loc")));
            // A read-only view of the folder. It changes only when Build runs again, as it does
            // after ChangeLocation.
            body.Children.Add(new TextBox { Text = store.Dir, IsReadOnly = true, Style = Theme.S("Inp"), Height = 40, FontSize = 13 });
            body.Children.Add(Row(
                SmallButton(L.T("change_loc"), ChangeLocation),
                SmallButton(L.T("open_dir"), () => OpenFolder(App.Instance.Store.Dir)),
                SmallButton(L.T("open_bak"), () => OpenFolder(App.Instance.Store.BackupDir))));
            body.Children.Add(Row(
                SmallButton(L.T("exp_bak"), ExportBackup),
                SmallButton(L.T("exp_csv"), ExportCsv),
                SmallButton(L.T("imp_csv"), ImportCsv)));

            body.Children.Add(Section(L.T("sec_about")));
            body.Children.Add(Note(L.T("set_ver", "2.12.0")));
            // A missing vault file counts as 0 bytes in the stats line.
            long size = File.Exists(store.VaultPath) ? new FileInfo(store.VaultPath).Length : 0;
            // The entry count, file size and backup count are taken when Build runs. The import
            // path calls Build, so it refreshes them.
            body.Children.Add(Note(L.T("set_stats", _doc.Entries.Count, Ui.HumanBytes(size), store.ListBackups().Count)));
            body.Children.Add(Note(L.T("set_about_crypto")));
            body.Children.Add(Note(L.T("set_about_warn")));

            var footer = new Grid();
            footer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            footer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _status = Note(L.T("saved_instant"));
            _status.VerticalAlignment = VerticalAlignment.Center;
            footer.Children.Add(_status);
            var done = new Button { Style = Theme.S("BtnPrimary"), Content = L.T("done"), Padding = new Thickness(26, 0, 26, 0) };
            done.Click += (s, e) => Close();
            Grid.SetColumn(done, 1);
            footer.Children.Add(done);

            BuildDialog(L.T("settings"), L.T("saved_instant"), body, footer);
        }

        /// <summary>
        /// A bold gold heading with a 22-unit gap above it, which starts each group of settings.
        /// </summary>
        static TextBlock Section(string text)
        {
            return new TextBlock { Text = text, FontSize = 15, FontWeight = FontWeights.Bold, Foreground = Theme.B("Gold"),
                Margin = new Thickness(0, 22, 0, 0) };
        }

        /// <summary>
        /// Puts the buttons in one WrapPanel, so they move to the next line when the dialog is too
        /// narrow.
        /// </summary>
        static WrapPanel Row(params Button[] buttons)
        {
            var row = new WrapPanel { Margin = new Thickness(0, 10, 0, 0) };
            foreach (Button b in buttons) row.Children.Add(b);
            return row;
        }

        /// <summary>
        /// Every setting change calls this: the vault is saved quietly and the footer returns to
        /// the normal "saved" text in the muted colour.
        /// </summary>
        void Saved()
        {
            App.Instance.SaveQuiet();
            Status(L.T("saved_instant"), false);
        }

        void Status(string text, bool error)
        {
            _status.Text = text;
            // Errors show in red, and anything else shows in the theme's muted colour.
            _status.Foreground = error ? Theme.BrushFrom("#F87171") : Theme.B("Muted");
        }

        static void OpenFolder(string dir)
        {
            // Creating the folder first means Explorer opens a real directory even before any
            // backup has been written. The path is quoted so spaces survive.
            Directory.CreateDirectory(dir);
            Process.Start("explorer.exe", "\"" + dir + "\"");
        }

        /// <summary>
        /// Saves the vault into the chosen folder, copies the backups along, points the store and
        /// the saved location there, then removes the vault and backups from the old folder.
        /// </summary>
        void ChangeLocation()
        {
            VaultStore old = App.Instance.Store;
            var dlg = new Forms.FolderBrowserDialog { SelectedPath = old.Dir };
            if (dlg.ShowDialog() != Forms.DialogResult.OK) return;
            string dir = Path.GetFullPath(dlg.SelectedPath);
            // Full paths are compared without a trailing backslash and ignoring case, so
            // "D:\Vault\" and "d:\vault" count as the same folder and nothing is moved or deleted.
            if (string.Equals(dir.TrimEnd('\\'), Path.GetFullPath(old.Dir).TrimEnd('\\'), StringComparison.OrdinalIgnoreCase)) return;
            try
            {
                // The new folder gets the backups and a fresh save before the boot setting and the
                // store switch, and the old files are deleted last. An exception at any step skips
                // the remaining steps and shows its message in the footer.
                var store = new VaultStore(dir);
                Directory.CreateDirectory(store.BackupDir);
                // Backups are copied under their own names, replacing any files of the same name
                // already in the new backup folder.
                foreach (FileInfo f in old.ListBackups()) f.CopyTo(Path.Combine(store.BackupDir, f.Name), true);
                store.Save(_doc, App.Instance.MasterPassword);
                BootOptions.SaveDataDir(dir);
                App.Instance.Store = store;
                File.Delete(old.VaultPath);
                File.Delete(old.MetaPath);
                // The old backup folder is deleted recursively, with everything in it.
                if (Directory.Exists(old.BackupDir)) Directory.Delete(old.BackupDir, true);
                Build();
            }
            catch (Exception ex) { Status(ex.Message, true); }
        }

        void ExportBackup()
        {
            // The suggested name carries the current date as yyyyMMdd.
            var dlg = new SaveFileDialog { FileName = "vault-" + DateTime.Now.ToString("yyyyMMdd") + ".dat", Filter = "*.dat|*.dat" };
            if (dlg.ShowDialog(this) != true) return;
            try
            {
                // Saving first makes the copy hold the current entries. The exported file is the
                // encrypted vault file, copied unchanged.
                App.Instance.SaveQuiet();
                File.Copy(App.Instance.Store.VaultPath, dlg.FileName, true);
                Status(dlg.FileName, false);
            }
            catch (Exception ex) { Status(ex.Message, true); }
        }

        void ExportCsv()
        {
            var dlg = new SaveFileDialog { FileName = "accounts-" + DateTime.Now.ToString("yyyyMMdd") + ".csv", Filter = "CSV|*.csv" };
            if (dlg.ShowDialog(this) != true) return;
            try
            {
                // Writes UTF-8 with a byte-order mark, because UTF8Encoding(true) emits one.
                File.WriteAllText(dlg.FileName, Csv.Export(_doc.Entries), new UTF8Encoding(true));
                Status(dlg.FileName, false);
            }
            catch (Exception ex) { Status(ex.Message, true); }
        }

        void ImportCsv()
        {
            var dlg = new OpenFileDialog { Filter = "CSV|*.csv|*.*|*.*" };
            if (dlg.ShowDialog(this) != true) return;
            try
            {
                // The entries that Csv.Import returns are added after the existing ones. The vault
                // is then saved, and Build refreshes the entry count.
                _doc.Entries.AddRange(Csv.Import(File.ReadAllText(dlg.FileName)));
                App.Instance.SaveQuiet();
                Build();
            }
            catch (Exception ex) { Status(ex.Message, true); }
        }
    }
}

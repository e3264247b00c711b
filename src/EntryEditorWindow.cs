/*
 * Adds a new account or edits one. The form covers provider, username, account (required),
 * password with a generator and a strength line, login URL, phone, recovery email, address,
 * notes, tags, a picture and a key file. Saving checks the account and the URL; a new entry with
 * no provider chosen is filed by Companies.InferPriority over what was typed, and a blank URL
 * takes the provider's default address. Editing writes into the given entry; Result is the saved
 * entry and DialogResult is true.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace Vault
{
    public class EntryEditorWindow : VaultWindow
    {
        public Entry Result;
        readonly VaultDocument _doc;
        readonly Entry _existing;
        /// <summary>The chosen provider key; null until one is picked for a new entry.</summary>
        string _company;
        string _avatar, _keyName, _keyData;
        readonly HintInput _name, _account, _url, _phone, _recovery, _address, _notes, _tags;
        readonly SecretBox _pw;
        readonly TextBlock _strength, _urlNote, _keyLabel, _error;
        readonly Grid _avatarHost;

        public EntryEditorWindow(VaultDocument doc, Entry existing, string defaultCompany)
            : base(true)
        {
            _doc = doc;
            _existing = existing;
            Entry src = existing ?? new Entry();
            _company = existing != null ? existing.Company
                : (string.IsNullOrEmpty(defaultCompany) ? null : Companies.Normalize(defaultCompany));
            _avatar = src.AvatarBase64;
            _keyName = src.KeyFileName;
            _keyData = src.KeyFileBase64;
            Width = 580;
            Height = Math.Min(800, SystemParameters.WorkArea.Height - 40);

            var body = new StackPanel();
            body.Children.Add(Caption(L.T("companies")));
            int selected = Array.FindIndex(Companies.All, c => c.Key == _company);
            body.Children.Add(Choices(Companies.All.Length, selected, i =>
            {
                var sp = new StackPanel { Orientation = Orientation.Horizontal };
                sp.Children.Add(Ui.CompanyLogo(Companies.All[i].Key, 18));
                var name = ChoiceText(Companies.All[i].Key == Companies.Other ? L.T("other") : Companies.All[i].Name);
                name.Margin = new Thickness(7, 0, 0, 0);
                name.VerticalAlignment = VerticalAlignment.Center;
                sp.Children.Add(name);
                return sp;
            }, i => { _company = Companies.All[i].Key; UpdateUrlNote(); ShowAvatar(); }));
            body.Children.Add(Note(L.T("ed_co_hint")));

            body.Children.Add(Caption(L.T("username") + " · " + L.T("ed_optional")));
            // The title counts as a username only when it differs from the account, as the main window shows it.
            bool custom = existing != null && !string.Equals(src.Title.Trim(), src.Username.Trim(), StringComparison.OrdinalIgnoreCase);
            _name = Input(body, L.T("ed_name_ph"), custom ? src.Title : "");
            body.Children.Add(Note(L.T("ed_name_hint")));

            body.Children.Add(Caption(L.T("email_acc") + " · " + L.T("ed_required")));
            _account = Input(body, L.T("ed_acc_ph"), src.Username);

            body.Children.Add(Caption(L.T("password")));
            var pwRow = new Grid();
            pwRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            pwRow.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _pw = new SecretBox(40, 13.5);
            pwRow.Children.Add(_pw);
            var gen = Ui.IconButton(Ico.Refresh, L.T("ed_pw_gen_tip"), 15);
            gen.Width = 40; gen.Height = 40;
            gen.Margin = new Thickness(8, 0, 0, 0);
            gen.Click += (s, e) => _pw.Password = PasswordTools.Generate(20, true, true, true, true, true);
            Grid.SetColumn(gen, 1);
            pwRow.Children.Add(gen);
            body.Children.Add(pwRow);
            _strength = Note("");
            body.Children.Add(_strength);
            body.Children.Add(Note(L.T("ed_pw_hint")));
            _pw.Changed += (s, e) => UpdateStrength();
            _pw.Password = src.Password;

            body.Children.Add(Caption(L.T("ed_url_label") + " · " + L.T("ed_url_hint")));
            _url = Input(body, L.T("ed_url_ph"), src.Url);
            _urlNote = Note("");
            body.Children.Add(_urlNote);
            _url.Box.TextChanged += (s, e) => UpdateUrlNote();
            _account.Box.TextChanged += (s, e) => UpdateUrlNote();

            body.Children.Add(Caption(L.T("phone") + " · " + L.T("ed_optional")));
            _phone = Input(body, L.T("ed_phone_ph"), src.Phone);
            body.Children.Add(Caption(L.T("recovery") + " · " + L.T("ed_optional")));
            _recovery = Input(body, L.T("ed_rec_ph"), src.RecoveryEmail);
            body.Children.Add(Caption(L.T("address") + " · " + L.T("ed_optional")));
            _address = Input(body, L.T("ed_addr_ph"), src.Address);
            body.Children.Add(Caption(L.T("notes") + " · " + L.T("ed_optional")));
            _notes = Input(body, L.T("ed_notes_ph"), src.Notes);
            _notes.Box.Height = 74;
            _notes.Box.AcceptsReturn = true;
            _notes.Box.TextWrapping = TextWrapping.Wrap;
            _notes.Box.VerticalContentAlignment = VerticalAlignment.Top;
            _notes.Box.Padding = new Thickness(12, 8, 12, 8);
            body.Children.Add(Caption(L.T("tags") + " · " + L.T("ed_optional")));
            _tags = Input(body, "", src.Tags);

            body.Children.Add(Caption(L.T("avatar")));
            var avatarRow = new StackPanel { Orientation = Orientation.Horizontal };
            _avatarHost = new Grid { Margin = new Thickness(0, 0, 12, 0) };
            avatarRow.Children.Add(_avatarHost);
            avatarRow.Children.Add(SmallButton(L.T("pick_avatar"), PickAvatar));
            avatarRow.Children.Add(SmallButton(L.T("reset_avatar"), () => { _avatar = ""; ShowAvatar(); }));
            body.Children.Add(avatarRow);
            body.Children.Add(Note(L.T("ed_avatar_hint")));

            body.Children.Add(Caption(L.T("pem_label")));
            var keyRow = new StackPanel { Orientation = Orientation.Horizontal };
            _keyLabel = ChoiceText("");
            _keyLabel.VerticalAlignment = VerticalAlignment.Center;
            _keyLabel.Margin = new Thickness(0, 0, 12, 0);
            keyRow.Children.Add(_keyLabel);
            keyRow.Children.Add(SmallButton(L.T("pem_import"), ImportKey));
            keyRow.Children.Add(SmallButton(L.T("pem_remove"), () => { _keyName = ""; _keyData = ""; ShowKey(); }));
            body.Children.Add(keyRow);
            body.Children.Add(Note(L.T("pem_hint")));

            _error = ErrorLine();
            var footer = new Grid();
            footer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            footer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _error.Margin = new Thickness(0, 0, 12, 0);
            _error.VerticalAlignment = VerticalAlignment.Center;
            footer.Children.Add(_error);
            var buttons = new StackPanel { Orientation = Orientation.Horizontal };
            var cancel = new Button { Style = Theme.S("BtnGhost"), Content = L.T("cancel"), Padding = new Thickness(20, 0, 20, 0) };
            cancel.Click += (s, e) => Close();
            buttons.Children.Add(cancel);
            var save = new Button { Style = Theme.S("BtnPrimary"), Content = L.T("save"), Padding = new Thickness(26, 0, 26, 0),
                Margin = new Thickness(10, 0, 0, 0) };
            save.Click += (s, e) => Save();
            buttons.Children.Add(save);
            Grid.SetColumn(buttons, 1);
            footer.Children.Add(buttons);

            BuildDialog(L.T(existing == null ? "new_acc" : "ed_edit_acc"), L.T(existing == null ? "ed_new_sub" : "ed_edit_sub"), body, footer);
            UpdateStrength();
            UpdateUrlNote();
            ShowAvatar();
            ShowKey();
            Loaded += (s, e) => _account.Box.Focus();
        }

        static HintInput Input(StackPanel body, string hint, string text)
        {
            var input = new HintInput(hint, 40, 13.5);
            input.Text = text;
            body.Children.Add(input);
            return input;
        }

        /// <summary>The chosen provider, else the one the parser would infer from the typed fields.</summary>
        string CurrentCompany()
        {
            return _company ?? Companies.InferPriority(null, _url.Text, _name.Text + " " + _notes.Text, _account.Text);
        }

        /// <summary>The provider's default address, counting the accounts it already has besides this one.</summary>
        string DefaultUrl(string key)
        {
            int count = _doc.CountOf(key);
            if (_existing != null && _existing.Company == key && _doc.Entries.Contains(_existing)) count--;
            return Companies.DefaultUrlFor(key, count);
        }

        void UpdateStrength()
        {
            if (_pw.IsEmpty)
            {
                _strength.Text = L.T("ed_pw_empty");
                _strength.Foreground = Theme.B("Muted");
                return;
            }
            StrengthInfo info = PasswordTools.Strength(_pw.Password);
            _strength.Text = L.T("ed_pw_strength", info.Label, info.Bits);
            _strength.Foreground = Theme.BrushFrom(info.Color);
        }

        void UpdateUrlNote()
        {
            if (_urlNote == null) return;
            string key = CurrentCompany();
            if (_url.Text.Trim().Length > 0) _urlNote.Text = L.T("ed_url_open", Companies.Get(key).OpenLabel);
            else
            {
                string def = DefaultUrl(key);
                _urlNote.Text = def.Length > 0 ? L.T("ed_url_default", def) : L.T("ed_url_none");
            }
        }

        void ShowAvatar()
        {
            if (_avatarHost == null) return;
            _avatarHost.Children.Clear();
            _avatarHost.Children.Add(Ui.EntryAvatar(new Entry { Company = CurrentCompany(), AvatarBase64 = _avatar ?? "" }, 44));
        }

        void ShowKey()
        {
            _keyLabel.Text = string.IsNullOrEmpty(_keyData) ? L.T("pem_none") : _keyName;
        }

        /// <summary>The picture is scaled to 128 pixels wide and kept as PNG in Base64.</summary>
        void PickAvatar()
        {
            var dlg = new OpenFileDialog { Filter = L.T("avatar") + "|*.png;*.jpg;*.jpeg;*.bmp;*.gif" };
            if (dlg.ShowDialog(this) != true) return;
            try
            {
                var img = new BitmapImage();
                img.BeginInit();
                img.CacheOption = BitmapCacheOption.OnLoad;
                img.DecodePixelWidth = 128;
                img.UriSource = new Uri(dlg.FileName);
                img.EndInit();
                var png = new PngBitmapEncoder();
                png.Frames.Add(BitmapFrame.Create(img));
                using (var ms = new MemoryStream())
                {
                    png.Save(ms);
                    _avatar = Convert.ToBase64String(ms.ToArray());
                }
                ShowAvatar();
            }
            catch (Exception ex) { ShowError(_error, ex.Message); }
        }

        void ImportKey()
        {
            var dlg = new OpenFileDialog { Filter = L.T("pem_label") + "|*.pem;*.key;*.ppk;*.crt;*.cer;*.pub;*.txt|*.*|*.*" };
            if (dlg.ShowDialog(this) != true) return;
            try
            {
                var fi = new FileInfo(dlg.FileName);
                if (fi.Length > 2 * 1024 * 1024) { ShowError(_error, L.T("ed_err_pem_size")); return; }
                _keyData = Convert.ToBase64String(File.ReadAllBytes(fi.FullName));
                _keyName = fi.Name;
                ShowKey();
            }
            catch (Exception ex) { ShowError(_error, ex.Message); }
        }

        void Save()
        {
            string account = _account.Text.Trim();
            if (account.Length == 0) { ShowError(_error, L.T("ed_err_acc")); return; }
            string name = _name.Text.Trim();
            string url = _url.Text.Trim();
            if (url.Length > 0 && !UrlHelper.IsValid(url)) { ShowError(_error, L.T("ed_err_url")); return; }

            string company = CurrentCompany();
            Entry e = _existing ?? new Entry();
            if (_existing != null && e.Password != _pw.Password) e.PasswordChangedAt = DateTime.Now;
            e.Company = company;
            // As the parser does: with no name given, the account stands as the title.
            e.Title = name.Length > 0 ? name : account;
            e.Username = account;
            e.Password = _pw.Password;
            e.Url = url.Length > 0 ? url : DefaultUrl(company);
            e.Phone = _phone.Text.Trim();
            e.RecoveryEmail = _recovery.Text.Trim();
            e.Address = _address.Text.Trim();
            e.Notes = _notes.Text.Trim();
            e.Tags = _tags.Text.Trim();
            e.AvatarBase64 = _avatar ?? "";
            e.KeyFileName = _keyName ?? "";
            e.KeyFileBase64 = _keyData ?? "";
            e.UpdatedAt = DateTime.Now;
            Result = e;
            DialogResult = true;
        }
    }
}

/*
 * The first window: creates a vault (master password twice, an optional hint) when none exists or
 * --newvault asks for one, and otherwise unlocks the existing vault. Key derivation runs off the
 * UI thread while the button shows the busy text. On success Doc and Password are set and the
 * window closes; App then opens the main window. Closing it without that ends the app.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Vault
{
    /// <summary>
    /// The unlock window is built with base(false), unlike the other dialogs. App reads Doc and
    /// Password after it closes.
    /// </summary>
    public class UnlockWindow : VaultWindow
    {
        /// <summary>Set only when the vault was created or unlocked.</summary>
        public VaultDocument Doc;
        /// <summary>
        /// Set together with Doc, and only on success. It holds the master password as typed.
        /// </summary>
        public string Password;
        readonly VaultStore _store;
        readonly bool _create;
        readonly SecretBox _pw, _confirm;
        readonly HintInput _hint;
        readonly TextBlock _error, _submitText;
        readonly Button _submit;

        /// <summary>
        /// create chooses the layout. _confirm and _hint exist only when create is true, so any
        /// code that uses them checks _create or null first.
        /// </summary>
        public UnlockWindow(VaultStore store, bool create)
            : base(false)
        {
            _store = store;
            _create = create;
            Title = L.T("app");
            Width = 460;
            // The height follows the content, so the create layout comes out taller than the
            // unlock layout.
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.CanMinimize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            var root = new Grid { Background = SuedeThemes.ActiveBrush() };
            MakeDraggable(root);
            var buttons = (FrameworkElement)Chrome.WindowButtons(this);
            buttons.HorizontalAlignment = HorizontalAlignment.Right;
            buttons.VerticalAlignment = VerticalAlignment.Top;
            buttons.Margin = new Thickness(0, 10, 12, 0);

            var form = new StackPanel { Margin = new Thickness(44, 52, 44, 24) };
            var logo = Ui.Logo(52);
            logo.HorizontalAlignment = HorizontalAlignment.Center;
            form.Children.Add(logo);
            form.Children.Add(new TextBlock { Text = L.T(create ? "create_vault" : "unlock"), FontSize = 22, FontWeight = FontWeights.Bold,
                Foreground = Theme.B("Text"), HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 16, 0, 0) });
            form.Children.Add(new TextBlock { Text = L.T(create ? "create_sub" : "unlock_sub"), FontSize = 12.5, Foreground = Theme.B("Muted"),
                TextWrapping = TextWrapping.Wrap, TextAlignment = TextAlignment.Center, Margin = new Thickness(0, 6, 0, 8) });

            form.Children.Add(Caption(L.T(create ? "set_master_pw" : "master_pw")));
            _pw = new SecretBox(42, 14);
            _pw.Submitted += (s, e) => Submit();
            form.Children.Add(_pw);
            if (create)
            {
                form.Children.Add(Note(L.T("ul_pw_hint_len")));
                form.Children.Add(Caption(L.T("ul_confirm")));
                _confirm = new SecretBox(42, 14);
                _confirm.Submitted += (s, e) => Submit();
                form.Children.Add(_confirm);
                form.Children.Add(Caption(L.T("ul_hint_label")));
                _hint = new HintInput(L.T("ul_hint_ph"), 40, 13);
                form.Children.Add(_hint);
            }
            else
            {
                // The hint is read without the password and shown only when it is non-empty.
                string hint = store.ReadHint();
                if (hint.Length > 0) form.Children.Add(Note(L.T("ul_hint_prefix", hint)));
            }

            _error = ErrorLine();
            form.Children.Add(_error);
            _submitText = new TextBlock { Text = L.T(create ? "create_vault" : "unlock") };
            _submit = new Button { Style = Theme.S("BtnPrimary"), Height = 44, FontSize = 14, Content = _submitText,
                Margin = new Thickness(0, 18, 0, 0) };
            _submit.Click += (s, e) => Submit();
            form.Children.Add(_submit);

            if (create) form.Children.Add(Note(L.T("ul_note")));
            else
            {
                var forgot = new Button { Style = Theme.S("BtnSubtle"), Content = L.T("forgot_pw"), FontSize = 12, Height = 28,
                    Foreground = Theme.B("Gold"), HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 10, 0, 0) };
                forgot.Click += (s, e) => NoticeWindow.Show(this, L.T("ul_forgot_title"), L.T("ul_forgot_msg"), L.T("ok"));
                form.Children.Add(forgot);
            }
            form.Children.Add(new TextBlock { Text = L.T("ul_footer"), FontSize = 11, Foreground = Theme.B("Muted"),
                HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 22, 0, 0) });

            root.Children.Add(form);
            // The window buttons are added after the form, so they draw on top of it in the same
            // grid cell.
            root.Children.Add(buttons);
            Content = root;
            ApplyOuterSquircle();
            Loaded += (s, e) => _pw.FocusInput();
        }

        public void ShowError(string text)
        {
            ShowError(_error, text);
        }

        /// <summary>Fills the form with password (both boxes when creating) and submits it, as --flow asks.</summary>
        public void Submit(string password)
        {
            // Filling both boxes lets the create path pass the match check.
            _pw.Password = password;
            if (_confirm != null) _confirm.Password = password;
            Submit();
        }

        async void Submit()
        {
            // A disabled button means an attempt is already running. Enter in either box also
            // calls Submit, and this check stops a second key derivation from starting.
            if (!_submit.IsEnabled) return;
            string pw = _pw.Password;
            // Only an empty password is refused when unlocking. The length and match checks apply
            // only to creating, so a five-character password still goes on to Load.
            if (string.IsNullOrEmpty(pw)) { ShowError(L.T("ul_err_empty")); return; }
            if (_create && pw.Length < 8) { ShowError(L.T("ul_err_min8")); return; }
            if (_create && pw != _confirm.Password) { ShowError(L.T("ul_err_mismatch")); return; }

            ShowError("");
            _submit.IsEnabled = false;
            _submitText.Text = L.T(_create ? "ul_creating" : "ul_unlocking");
            try
            {
                VaultDocument doc;
                if (_create)
                {
                    // A new vault starts with the trimmed hint, the current language and the
                    // current theme, and is saved with the password before the window closes.
                    doc = new VaultDocument();
                    doc.Settings.Hint = _hint.Text.Trim();
                    doc.Settings.Language = L.SelectedCode;
                    doc.Settings.ThemeKey = SuedeThemes.Current.Key;
                    // Task.Run keeps the slow save or load off the UI thread. Each await resumes
                    // on the UI thread, so setting the fields and calling Close afterwards works.
                    await Task.Run(() => _store.Save(doc, pw));
                }
                else doc = await Task.Run(() => _store.Load(pw));
                Doc = doc;
                Password = pw;
                Close();
            }
            catch (Exception ex)
            {
                // On failure, a create shows ul_err_create with the exception message, and a load
                // is mapped through ErrorText. The button comes back, and the password is selected
                // so it can be retyped.
                ShowError(_create ? L.T("ul_err_create", ex.Message) : ErrorText(ex));
                _submit.IsEnabled = true;
                _submitText.Text = L.T(_create ? "create_vault" : "unlock");
                _pw.FocusInput();
                _pw.SelectAll();
            }
        }

        /// <summary>The ul_err_* text for a failed Store.Load.</summary>
        public static string ErrorText(Exception ex)
        {
            // A wrong password shows a fixed text, corruption shows its detail, and any other
            // exception falls through to the generic open text with its message.
            if (ex is WrongPasswordException) return L.T("ul_err_wrong");
            if (ex is VaultCorruptedException) return L.T("ul_err_corrupt", ex.Message);
            return L.T("ul_err_open", ex.Message);
        }
    }
}

/*
 * Builds three input controls by layering Grid children: a text box underneath, with a hint label,
 * an icon or a toggle button drawn over it. SearchBox and HintInput show their hint only while the
 * box is empty. SecretBox keeps a PasswordBox and a TextBox holding the same value, swaps which
 * one is visible, and reports edits and the Enter key through its own events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Controls.Primitives;
using WpfPath = System.Windows.Shapes.Path;

namespace Vault {
    // 带搜索图标的搜索框
    public class SearchBox : Grid {
        public TextBox Box;
        TextBlock _hint;
        public SearchBox(string hint, double height) {
            // Left padding 34 keeps typed text clear of the icon at margin 12; the hint's margin
            // of 35 lines it up with that text.
            Box = new TextBox { Style = Theme.S("Inp"), Height = height, Padding = new Thickness(34, 0, 10, 0), FontSize = 12.5 };
            Children.Add(Box);
            WpfPath icon = Ui.Icon(Ico.Search, 15, "Muted", 1.6);
            icon.HorizontalAlignment = HorizontalAlignment.Left;
            icon.Margin = new Thickness(12, 0, 0, 0);
            // The icon and hint ignore hit testing so clicks on them fall through to the TextBox
            // underneath.
            icon.IsHitTestVisible = false;
            Children.Add(icon);
            _hint = new TextBlock { Text = hint, Foreground = Theme.B("Muted"), FontSize = 12.5, Margin = new Thickness(35, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center, IsHitTestVisible = false };
            Children.Add(_hint);
            // All three handlers apply the same rule: the hint shows whenever the text is empty,
            // with or without focus.
            Box.TextChanged += delegate { UpdateHint(); };
            Box.GotKeyboardFocus += delegate { UpdateHint(); };
            Box.LostKeyboardFocus += delegate { UpdateHint(); };
            // Sets the initial state, since no event has fired yet.
            UpdateHint();
        }
        /// <summary>
        /// Null is stored as an empty string.
        /// </summary>
        public string Text { get { return Box.Text; } set { Box.Text = value ?? ""; } }
        void UpdateHint() { _hint.Visibility = String.IsNullOrEmpty(Box.Text) ? Visibility.Visible : Visibility.Collapsed; }
    }

    // 可显示/隐藏的秘钥输入框
    public class SecretBox : Grid {
        readonly PasswordBox _pw;
        readonly TextBox _plain;
        readonly Button _eye;
        public event EventHandler Changed;
        public event EventHandler Submitted;
        /// <summary>
        /// _visible says which input is shown; _sync is set while one input is written from the
        /// other, so the echoed change event returns early.
        /// </summary>
        bool _visible, _sync;

        public SecretBox(double height, double fontSize) {
            // Right padding 44 on both inputs keeps text clear of the 28-wide eye button at right
            // margin 7.
            _pw = new PasswordBox { Style = Theme.S("PwInp"), Height = height, FontSize = fontSize, Padding = new Thickness(12, 0, 44, 0) };
            _plain = new TextBox { Style = Theme.S("Inp"), Height = height, FontSize = fontSize, Padding = new Thickness(12, 0, 44, 0), Visibility = Visibility.Collapsed };
            Children.Add(_pw);
            Children.Add(_plain);
            _eye = new Button {
                Style = Theme.S("BtnIcon"),
                Content = Ui.Icon(Ico.Eye, 15, "Muted", 1.5),
                Width = 28, Height = 28, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 0, 7, 0),
                ToolTip = L.T("show_pw"), Focusable = false
            };
            // The button is not focusable, so clicking it leaves keyboard focus in the input, and
            // ToggleVisible then focuses the newly shown one.
            _eye.Click += delegate { ToggleVisible(); };
            Children.Add(_eye);
            // Example: typing in the PasswordBox sets _sync and copies the text into _plain, whose
            // TextChanged sees _sync and returns; Changed then fires once.
            _pw.PasswordChanged += delegate { if (_sync) return; _sync = true; _plain.Text = _pw.Password; _sync = false; Raise(); };
            _plain.TextChanged += delegate { if (_sync) return; _sync = true; _pw.Password = _plain.Text; _sync = false; Raise(); };
            _pw.KeyDown += OnKey;
            _plain.KeyDown += OnKey;
        }

        public string Password {
            // Reads from whichever input is shown; both normally hold the same value.
            get { return _visible ? _plain.Text : _pw.Password; }
            // Writes both inputs under _sync so neither handler raises Changed, then raises it
            // once here.
            set { _sync = true; _pw.Password = value ?? ""; _plain.Text = value ?? ""; _sync = false; Raise(); }
        }
        public bool IsEmpty { get { return String.IsNullOrEmpty(Password); } }
        /// <summary>
        /// The caret is moved to the end only for the TextBox.
        /// </summary>
        public void FocusInput() { if (_visible) { _plain.Focus(); _plain.CaretIndex = _plain.Text.Length; } else { _pw.Focus(); } }
        public void SelectAll() { if (_visible) _plain.SelectAll(); else _pw.SelectAll(); }

        public void ToggleVisible() {
            _visible = !_visible;
            // _visible has already flipped, so this reads the input that was shown until now and
            // copies its value into the one about to appear.
            string cur = _visible ? _pw.Password : _plain.Text;
            _sync = true;
            if (_visible) {
                _plain.Text = cur; _plain.Visibility = Visibility.Visible; _pw.Visibility = Visibility.Collapsed;
                _eye.Content = Ui.Icon(Ico.EyeOff, 15, "Gold", 1.5);
                _eye.ToolTip = L.T("hide_pw");
            } else {
                _pw.Password = cur; _pw.Visibility = Visibility.Visible; _plain.Visibility = Visibility.Collapsed;
                _eye.Content = Ui.Icon(Ico.Eye, 15, "Muted", 1.5);
                _eye.ToolTip = L.T("show_pw");
            }
            _sync = false;
            FocusInput();
        }

        void OnKey(object sender, KeyEventArgs e) {
            // Enter is marked handled only when something subscribes to Submitted; otherwise the
            // key keeps routing.
            if (e.Key == Key.Return && Submitted != null) { Submitted(this, EventArgs.Empty); e.Handled = true; }
        }
        void Raise() { if (Changed != null) Changed(this, EventArgs.Empty); }
    }

    // 带 placeholder 的普通输入框
    public class HintInput : Grid {
        public TextBox Box;
        TextBlock _hint;
        public HintInput(string hint, double height, double fontSize) {
            Box = new TextBox { Style = Theme.S("Inp"), Height = height, FontSize = fontSize };
            Children.Add(Box);
            _hint = new TextBlock { Text = hint, Foreground = Theme.B("Muted"), FontSize = fontSize, Margin = new Thickness(13, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center, IsHitTestVisible = false };
            Children.Add(_hint);
            // The hint changes only on TextChanged; before any change it keeps the TextBlock's
            // default Visible state.
            Box.TextChanged += delegate { _hint.Visibility = String.IsNullOrEmpty(Box.Text) ? Visibility.Visible : Visibility.Collapsed; };
        }
        /// <summary>
        /// Null is stored as an empty string.
        /// </summary>
        public string Text { get { return Box.Text; } set { Box.Text = value ?? ""; } }
    }
}

/*
 * Paste several accounts at once: the text is parsed by SmartImportParser as it changes, and each
 * parsed account shows as a row with its provider, account and masked password. A row opens the
 * editor to correct it or leaves the list; the import button returns the list as Result.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Vault
{
    /// <summary>
    /// A dialog built on VaultWindow with base(true). The caller should read Result only after
    /// ShowDialog returns true, because the import button is the only place that sets Result and
    /// DialogResult.
    /// </summary>
    public class QuickImportWindow : VaultWindow
    {
        /// <summary>
        /// Stays null until import. After import it is the very list held in _parsed, so it
        /// includes any removals made in the rows.
        /// </summary>
        public List<Entry> Result;
        readonly VaultDocument _doc;
        readonly HintInput _box;
        readonly StackPanel _rows;
        readonly TextBlock _previewTitle, _importText;
        readonly Button _import;
        /// <summary>
        /// Each text change replaces this list with whatever SmartImportParser.Parse returns. A
        /// removal therefore applies only to the list that was current when it happened.
        /// </summary>
        List<Entry> _parsed = new List<Entry>();

        public QuickImportWindow(VaultDocument doc)
            : base(true)
        {
            _doc = doc;
            Width = 620;
            // Keeps the dialog 40 units shorter than the work area on small screens. A 1040-high
            // work area gives 780, and a 700-high one gives 660.
            Height = Math.Min(780, SystemParameters.WorkArea.Height - 40);

            var body = new StackPanel();
            body.Children.Add(Caption(L.T("qi_prompt")));
            _box = new HintInput(L.T("qi_placeholder"), 180, 13);
            // Line breaks can be typed or pasted, and long text wraps and scrolls inside the box
            // of fixed height instead of widening it.
            _box.Box.AcceptsReturn = true;
            _box.Box.TextWrapping = TextWrapping.Wrap;
            _box.Box.VerticalContentAlignment = VerticalAlignment.Top;
            _box.Box.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            _box.Box.Padding = new Thickness(12, 9, 12, 9);
            // The placeholder, the second child, sits at the top left of the tall box.
            var hint = (TextBlock)_box.Children[1];
            hint.VerticalAlignment = VerticalAlignment.Top;
            hint.Margin = new Thickness(15, 10, 12, 0);
            // The whole text is parsed again on every keystroke or paste, and the preview is
            // redrawn from scratch.
            _box.Box.TextChanged += (s, e) => { _parsed = SmartImportParser.Parse(_box.Text, _doc); ShowRows(); };
            body.Children.Add(_box);

            var clip = Ui.BtnText("BtnGhost", L.T("read_clip"), Ico.Copy);
            clip.Height = 32;
            clip.HorizontalAlignment = HorizontalAlignment.Left;
            clip.Margin = new Thickness(0, 10, 0, 0);
            clip.Click += (s, e) =>
            {
                // Assigning _box.Text raises TextChanged, so a clipboard read parses and previews
                // at once. If the clipboard call throws, the exception is dropped and the box
                // keeps its text.
                try { if (Clipboard.ContainsText()) _box.Text = Clipboard.GetText(); }
                catch (Exception) { }
            };
            body.Children.Add(clip);

            // Starts empty; ShowRows fills it with either the empty text or the count text.
            _previewTitle = Caption("");
            _previewTitle.Margin = new Thickness(0, 18, 0, 8);
            body.Children.Add(_previewTitle);
            _rows = new StackPanel();
            body.Children.Add(_rows);

            var footer = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            var cancel = new Button { Style = Theme.S("BtnGhost"), Content = L.T("cancel"), Padding = new Thickness(20, 0, 20, 0) };
            cancel.Click += (s, e) => Close();
            footer.Children.Add(cancel);
            _importText = new TextBlock();
            _import = new Button { Style = Theme.S("BtnPrimary"), Content = _importText, Padding = new Thickness(22, 0, 22, 0),
                Margin = new Thickness(10, 0, 0, 0) };
            _import.Click += (s, e) =>
            {
                // A second guard besides the disabled button, so an empty list never becomes
                // Result.
                if (_parsed.Count == 0) return;
                Result = _parsed;
                // Setting DialogResult on a window shown with ShowDialog closes it and makes
                // ShowDialog return true.
                DialogResult = true;
            };
            footer.Children.Add(_import);

            BuildDialog(L.T("qi_title"), L.T("qi_sub"), body, footer);
            // The first call runs with an empty list, so before any text is entered the empty hint
            // shows and the import button is disabled.
            ShowRows();
            // Focus waits for Loaded because the text box must be in the visual tree before it can
            // take focus.
            Loaded += (s, e) => _box.Box.Focus();
        }

        /// <summary>
        /// Rebuilds every row from _parsed and is called after each parse, removal and confirmed
        /// edit. The count drives the title, the button text and whether import is enabled; for
        /// example, three entries give qi_preview_count with 3 and an enabled button.
        /// </summary>
        void ShowRows()
        {
            _rows.Children.Clear();
            _previewTitle.Text = _parsed.Count == 0 ? L.T("qi_preview_empty") : L.T("qi_preview_count", _parsed.Count);
            if (_parsed.Count == 0) _rows.Children.Add(Note(L.T("qi_empty_hint")));
            foreach (Entry e in _parsed) _rows.Children.Add(Row(e));
            _importText.Text = L.T("qi_btn_count", _parsed.Count);
            _import.IsEnabled = _parsed.Count > 0;
        }

        UIElement Row(Entry e)
        {
            var grid = new Grid();
            // Three columns: the avatar at its own size, the text taking the remaining width, and
            // the remove button at its own size.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.Children.Add(Ui.EntryAvatar(e, 32));

            var text = new StackPanel { Margin = new Thickness(12, 0, 8, 0), VerticalAlignment = VerticalAlignment.Center };
            CompanyInfo info = Companies.Get(e.Company);
            string account = string.IsNullOrEmpty(e.Username) ? L.T("qi_no_account") : e.Username;
            // The catch-all provider shows the localised "other" text instead of its stored name.
            // An empty username shows qi_no_account.
            text.Children.Add(new TextBlock { Text = (info.Key == Companies.Other ? L.T("other") : info.Name) + " · " + account,
                FontSize = 13.5, FontWeight = FontWeights.SemiBold, Foreground = Theme.B("Text"), TextTrimming = TextTrimming.CharacterEllipsis });
            // TextUtil.Mask always returns ten dots, so the row never shows how long the password
            // is.
            text.Children.Add(new TextBlock { Text = string.IsNullOrEmpty(e.Password) ? L.T("qi_no_pw") : L.T("qi_pw_prefix", TextUtil.Mask(e.Password)),
                FontSize = 12, Foreground = Theme.B("Muted"), Margin = new Thickness(0, 2, 0, 0) });
            Grid.SetColumn(text, 1);
            grid.Children.Add(text);

            var remove = Ui.IconButton(Ico.Close, L.T("qi_tip_remove"), 12);
            remove.Width = 28; remove.Height = 28;
            // Removes this exact entry object from the current list, then redraws.
            remove.Click += (s, ev) => { _parsed.Remove(e); ShowRows(); };
            Grid.SetColumn(remove, 2);
            grid.Children.Add(remove);

            var card = new Border
            {
                Background = Theme.B("Card"), BorderBrush = Theme.B("LineSoft"), BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(12), Padding = new Thickness(12, 9, 8, 9), Margin = new Thickness(0, 0, 0, 8),
                Cursor = Cursors.Hand, ToolTip = L.T("qi_tip_edit"), Child = grid
            };
            card.MouseLeftButtonUp += (s, ev) =>
            {
                // The editor gets this entry and its provider as the starting point. The rows are
                // redrawn only when the editor returns true.
                var dlg = new EntryEditorWindow(_doc, e, e.Company) { Owner = this };
                if (dlg.ShowDialog() == true) ShowRows();
            };
            return card;
        }
    }
}

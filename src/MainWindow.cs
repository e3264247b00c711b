/*
 * Builds the whole vault window in code: a title bar, a sidebar with provider rows, special Keys
 * and Favourites rows and theme dots, a central list of entry cards grouped by provider, and a
 * right-hand detail drawer. Fields such as _filter, _query, _selectedId, _detailOpen,
 * _showFullEmail and _collapsedGroups hold the view state. Reload turns that state into the
 * sidebar, header, list and detail panel, in that order. Most actions edit the shared document,
 * call _app.SaveQuiet, rebuild what changed and show a toast. Press-and-hold timers turn a mouse
 * press on a card or provider row into drag reordering, saved as entry SortOrder or as the
 * settings' CompanyOrder. Dialogs open through ShowModal, which dims the window while they are
 * shown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Threading;
using Microsoft.Win32;

namespace Vault
{
    /// <summary>
    /// The main vault window. BuildUi replaces the whole Content tree when the theme or language
    /// changes, so every control field below is reassigned each time, and any reference kept to an
    /// older control no longer points at what is on screen.
    /// </summary>
    public class MainWindow : VaultWindow
    {
        // ===== icon paths =====
        private const string GlyphLock = "M8,10.5 V7.5 A4,4 0 0 1 16,7.5 V10.5 M6,10.5 H18 V20.5 H6 Z";
        /// <summary>
        /// Every Glyph constant is plain path data handed to Ui.Icon, either directly or through
        /// Toast and IosActionIcon. Changing one changes only how an icon is drawn, never
        /// behaviour.
        /// </summary>
        private const string GlyphEye = "M2.5,12 C6,6.8 18,6.8 21.5,12 C18,17.2 6,17.2 2.5,12 Z M12,9.4 A2.6,2.6 0 1 0 12,14.6 A2.6,2.6 0 1 0 12,9.4";
        /// <summary>
        /// Used for the revealed state of the password eye and for the toast shown when personal
        /// details are hidden, so it is the visual opposite of GlyphEye.
        /// </summary>
        private const string GlyphEyeOff = "M3.5,3.5 L20.5,20.5 M9.6,5.4 C10.4,5.2 11.2,5.1 12,5.1 C16,5.1 19.3,7.4 21.2,10.3 M19.6,15.3 C18.4,16.7 16.6,17.9 14.7,18.6 M5.4,7.6 C4,8.8 3,10.3 2.5,12 C4.5,15.3 8,17.1 12,17.1";
        private const string GlyphAdd = "M12,4.5 V19.5 M4.5,12 H19.5";
        private const string GlyphDownload = "M12,4 V15 M7.5,10.5 L12,15 L16.5,10.5 M4.5,20 H19.5";
        private const string GlyphUpload = "M12,16 V5 M7.5,9.5 L12,5 L16.5,9.5 M4.5,20 H19.5";
        private const string GlyphSettings = "M12,8.6 A3.4,3.4 0 1 0 12,15.4 A3.4,3.4 0 1 0 12,8.6 M12,3 V5.2 M12,18.8 V21 M3,12 H5.2 M18.8,12 H21 M5.6,5.6 L7.2,7.2 M16.8,16.8 L18.4,18.4 M18.4,5.6 L16.8,7.2 M7.2,16.8 L5.6,18.4";
        private const string GlyphKey = "M12.2,11.8 L20.5,3.5 M17.4,6.6 L19.6,8.8 M15.2,8.8 L16.9,10.5 M3.5,16.5 A4.5,4.5 0 1 0 12.5,16.5 A4.5,4.5 0 1 0 3.5,16.5";
        private const string GlyphStar = "M12,3.2 L14.9,9.1 L21.5,10.1 L16.7,14.7 L17.9,21.2 L12,18.1 L6.1,21.2 L7.3,14.7 L2.5,10.1 L9.1,9.1 Z";
        private const string GlyphChevronRight = "M9,6 L15,12 L9,18";
        /// <summary>
        /// BuildGroupHeader picks the right chevron for a collapsed provider group and the down
        /// chevron for an expanded one.
        /// </summary>
        private const string GlyphChevronDown = "M6,9 L12,15 L18,9";
        /// <summary>
        /// Shown in the toast that appears when a press-and-hold turns into a card or provider
        /// drag.
        /// </summary>
        private const string GlyphSort = "M4,21 V14 M4,10 V3 M12,21 V12 M12,8 V3 M20,21 V16 M20,12 V3 M1.5,14 H6.5 M9.5,8 H14.5 M17.5,16 H22.5";
        private const string GlyphCheck = "M5,12.5 L10,17.5 L19,7";
        private const string GlyphClose = "M6,6 L18,18 M18,6 L6,18";
        private const string GlyphCopy = "M9,9 H19.5 V19.5 H9 Z M15,9 V4.5 H4.5 V15 H9";
        private const string GlyphOpenExternal = "M14,4 H20 V10 M20,4 L10.5,13.5 M18,14 V20 H4 V6 H10";
        private const string GlyphSearch = "M10,3.6 A6.4,6.4 0 1 0 10,16.4 A6.4,6.4 0 1 0 10,3.6 M14.6,14.6 L20.4,20.4";
        private const string GlyphTrash = "M4,7 H20 M9.5,7 V4 H14.5 V7 M6,7 V21 H18 V7 M10,11 V17 M14,11 V17";
        private const string GlyphInfo = "M12,3.6 A8.4,8.4 0 1 0 12,20.4 A8.4,8.4 0 1 0 12,3.6 M12,11 V16 M12,7.9 V8.1";
        private const string GlyphAlert = "M12,3.5 L22,20.5 H2 Z M12,9.5 V14 M12,17 V17.1";

        // ===== data =====
        private readonly App _app;
        /// <summary>
        /// Shared with the app. Entries and settings are changed in place here and written out only
        /// through _app.SaveQuiet.
        /// </summary>
        private readonly VaultDocument _doc;
        /// <summary>
        /// The active sidebar view: All, one provider (Company plus CompanyKey), entries with key
        /// files (Keys) or Favourites. It is always replaced with a new Filter and never changed in
        /// place.
        /// </summary>
        private Filter _filter;
        /// <summary>
        /// Search text. VisibleEntries lower-cases it and looks for it as a substring of each
        /// entry's SearchText. An empty string turns text filtering off, and BuildEmpty checks its
        /// length first when picking the empty-state message.
        /// </summary>
        private string _query = "";
        /// <summary>
        /// Display mode only. When false, usernames, titles, phones and addresses are masked
        /// through TextUtil. The value is mirrored into Settings.ShowFullEmail so it survives a
        /// restart.
        /// </summary>
        private bool _showFullEmail;

        // ===== detail panel (右侧抽屉，默认不显示) =====
        private string _selectedId;
        /// <summary>
        /// Works together with _selectedId: SelectedEntry returns an entry only when both are set,
        /// and OpenDetail and CloseDetail are the only methods that flip this flag.
        /// </summary>
        private bool _detailOpen;
        /// <summary>
        /// Third column of the body grid. Its width switches between 0 (drawer closed) and 372
        /// (drawer open), and BuildUi, OpenDetail and CloseDetail must agree on these values.
        /// </summary>
        private ColumnDefinition _detailCol;
        /// <summary>
        /// The right margin of the main panel drops from 24 to 10 while the drawer is open, so the
        /// two glass panels sit 20 units apart.
        /// </summary>
        private FrameworkElement _mainPanel;
        private FrameworkElement _detailPanel;

        // ===== single-entry drag/sort =====
        private DispatcherTimer _dragHoldTimer;
        /// <summary>
        /// The card a pending hold timer or an active entry drag belongs to. Event handlers compare
        /// against it by reference, so moves on other cards are ignored.
        /// </summary>
        private Border _dragCard;
        private Entry _dragEntry;
        /// <summary>
        /// _isDragging becomes true only when the hold timer fires with the button still down.
        /// _dragMoved becomes true after the first swap, and FinishDrag saves only when it is set.
        /// </summary>
        private bool _isDragging, _dragMoved;
        /// <summary>
        /// Measured relative to _listHost. Moving more than 10 units in either axis before the hold
        /// timer fires cancels the drag, so a click with slight movement stays a click.
        /// </summary>
        private Point _dragStartPoint;

        // ===== company drag/sort =====
        private const double CompanyDragHoldMs = 220;
        /// <summary>
        /// Provider keys whose group is collapsed in the grouped list. The set lives only for the
        /// window's lifetime and is never saved, but it survives list rebuilds and theme changes.
        /// </summary>
        private readonly HashSet<string> _collapsedGroups = new HashSet<string>();
        /// <summary>
        /// Non-null only while a provider hold is pending. The tick handler and
        /// CancelCompanyDragHold both null it, and MouseMove handlers read it to tell a pending
        /// hold apart from an active drag.
        /// </summary>
        private DispatcherTimer _companyDragTimer;
        private FrameworkElement _dragCompanyEl;
        private string _dragCompanyKey;
        /// <summary>
        /// _companyDragInSidebar decides whether FinishCompanyDrag reads the new order from the
        /// sidebar rows' Tags or from the list's group headers.
        /// </summary>
        private bool _isDraggingCompany, _companyDragMoved, _companyDragInSidebar;
        private Point _companyDragStart;

        // ===== controls =====
        private Border _emailToggleBtn, _emailToggleTrack;
        private Ellipse _emailToggleKnob;
        private TextBlock _emailToggleLabel;
        private SearchBox _search;
        /// <summary>
        /// _listHost holds two kinds of children: group headers (Grid, Tag "group:" plus key) and
        /// entry cards (Border whose DataContext is the Entry). The drag code tells them apart only
        /// by these markers.
        /// </summary>
        private StackPanel _companyHost, _listHost;
        private TextBlock _footerStats, _headerTitle, _headerSub;
        private Grid _headerBadgeHost;
        private ScrollViewer _listScroll;
        /// <summary>
        /// _emptyHost shares a cell with the list scroll viewer, and BuildList shows exactly one of
        /// the two. _toastHost sits over the body row.
        /// </summary>
        private Grid _emptyHost, _toastHost;
        private StackPanel _detailHost;
        /// <summary>
        /// Only one toast exists at a time. Toast stops this timer and clears the host before
        /// showing a new one.
        /// </summary>
        private DispatcherTimer _toastTimer;
        /// <summary>
        /// One clipboard-clear timer for the whole window. Copying again replaces both the timer
        /// and _clipText, so only the latest copy is cleared.
        /// </summary>
        private DispatcherTimer _clipTimer;
        /// <summary>
        /// The exact text last copied. The clear timer empties the clipboard only if it still holds
        /// this text.
        /// </summary>
        private string _clipText;

        public MainWindow() : base(false)
        {
            // App and document come from App statics first, because the settings read on the next
            // lines decide the theme and masking before any control is built.
            _app = App.Instance;
            _doc = _app.Doc;
            // Masking stays on (full details hidden) when the document or its settings are
            // missing.
            _showFullEmail = _doc != null && _doc.Settings != null && _doc.Settings.ShowFullEmail;
            // The stored theme is applied before BuildUi, because every brush is read from the
            // current theme while controls are created.
            if (_doc != null && _doc.Settings != null && !string.IsNullOrWhiteSpace(_doc.Settings.ThemeKey)) SuedeThemes.Set(_doc.Settings.ThemeKey);
            // Default view is All. A provider passed in startup options overrides it after
            // Companies.Normalize, and Reload later falls back to All if that provider is empty
            // and not AlwaysShow.
            _filter = new Filter(FilterKind.All, null);
            if (App.Options != null && !string.IsNullOrEmpty(App.Options.Filter))
                _filter = new Filter(FilterKind.Company, Companies.Normalize(App.Options.Filter));

            Title = L.T("app");
            // Size is capped at 1280 by 800 and at the work area minus 28, then shrunk to a 1.6
            // width/height ratio. Example: a 1366 by 728 work area gives h=700 and w=1280, so
            // width = min(1280, 700*1.6) = 1120 and height = 1120/1.6 = 700.
            double h = Math.Min(800, SystemParameters.WorkArea.Height - 28);
            double w = Math.Min(1280, SystemParameters.WorkArea.Width - 28);
            double aspectWidth = Math.Min(w, h * 1.6);
            double aspectHeight = aspectWidth / 1.6;
            Width = Math.Round(aspectWidth);
            Height = Math.Round(aspectHeight);
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // BuildUi must come before Reload, because Reload writes into the control fields
            // BuildUi creates.
            BuildUi();
            Reload();

            // PreviewKeyDown (tunnelling) lets the shortcuts in OnKeyDown see keys before a
            // focused child control handles them.
            PreviewKeyDown += OnKeyDown;
            Loaded += (s, e) => FadeIn();
            // Closing the window saves quietly, so in-place edits not yet saved are written out.
            Closed += (s, e) => _app.SaveQuiet();
        }

        // ===== 邮箱显示设置 =====

        private string FormatEmail(string raw)
        {
            // An empty account shows fixed placeholder text instead of a blank. Otherwise the raw
            // value is shown only in full-details mode and masked by TextUtil.MaskAccount the rest
            // of the time.
            if (string.IsNullOrEmpty(raw)) return "未填写账号";
            if (!_showFullEmail) return TextUtil.MaskAccount(raw);
            return raw;
        }


        /// <summary>
        /// Blank input gives an empty string. Trimming happens only in full mode, and the masked
        /// form is built from the raw value. FormatAddress below follows the same rule with
        /// MaskAddress.
        /// </summary>
        private string FormatPhone(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw)) return "";
            return _showFullEmail ? raw.Trim() : TextUtil.MaskPhone(raw);
        }

        private string FormatAddress(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw)) return "";
            return _showFullEmail ? raw.Trim() : TextUtil.MaskAddress(raw);
        }

        // 标题与账号不同时，标题作为“用户名”主行展示；其余信息收进分组。
        private bool HasCustomUsername(Entry e)
        {
            if (e == null || string.IsNullOrWhiteSpace(e.Title)) return false;
            return !string.Equals(e.Title.Trim(), (e.Username ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
        }

        private string PrimaryDisplayName(Entry e)
        {
            // A custom title takes the main line and is masked as a nickname in hidden mode.
            // Otherwise the username itself is the main line through FormatEmail.
            if (e == null) return "未填写账号";
            if (HasCustomUsername(e))
            {
                string name = e.Title.Trim();
                return _showFullEmail ? name : TextUtil.MaskNickname(name);
            }
            return FormatEmail(e.Username);
        }

        // ===== 公司顺序 =====

        private List<CompanyInfo> OrderedCompanies()
        {
            // Saved CompanyOrder comes first. Each saved key is resolved through Companies.TryGet,
            // unknown keys are dropped, and duplicates are removed by canonical Key. Every known
            // provider missing from the saved list is then appended in Companies.All order.
            // Example: saved [b, x, a] with All [a, b, c] gives [b, a, c] when x is unknown.
            var result = new List<CompanyInfo>();
            var seen = new HashSet<string>();
            if (_doc != null && _doc.Settings != null && _doc.Settings.CompanyOrder != null)
            {
                // Keys are compared after resolution, so two saved spellings that TryGet maps to
                // the same provider keep only the first position.
                foreach (string k in _doc.Settings.CompanyOrder)
                {
                    CompanyInfo info;
                    if (Companies.TryGet(k, out info) && !seen.Contains(info.Key))
                    {
                        result.Add(info); seen.Add(info.Key);
                    }
                }
            }
            // This second pass means a provider added to Companies.All after the order was saved
            // still appears, at the end.
            foreach (var info in Companies.All)
                if (!seen.Contains(info.Key)) { result.Add(info); seen.Add(info.Key); }
            return result;
        }

        /// <summary>
        /// Merges a reorder of only the visible providers into the full order. Positions held by
        /// visible keys are filled, in turn, with the new visible sequence, while hidden providers
        /// keep their slots.
        /// </summary>
        private void SaveCompanyOrder(List<string> visibleOrderedKeys)
        {
            if (_doc == null || _doc.Settings == null) return;
            var all = OrderedCompanies();
            // Example: full order [a, b, c, d], with only a and c visible and dragged to [c, a].
            // The slot of a becomes c, b stays, the slot of c becomes a, and d stays, giving [c,
            // b, a, d].
            var visible = new HashSet<string>(visibleOrderedKeys);
            var merged = new List<string>();
            int vi = 0;
            // Visible keys that never matched a slot in the full order, such as an unknown or
            // repeated key, are appended after the loop, so nothing passed in is lost.
            foreach (var info in all)
            {
                if (visible.Contains(info.Key))
                {
                    if (vi < visibleOrderedKeys.Count) merged.Add(visibleOrderedKeys[vi++]);
                }
                else merged.Add(info.Key);
            }
            while (vi < visibleOrderedKeys.Count) merged.Add(visibleOrderedKeys[vi++]);
            // The merged list replaces the saved order, and OrderedCompanies reads it back on the
            // next rebuild.
            _doc.Settings.CompanyOrder = merged;
            _app.SaveQuiet();
        }

        // ===================== BUILD =====================

        private void BuildUi()
        {
            // May run more than once (theme switch, language change). It replaces Content, so the
            // old tree and its handlers are dropped and every control field is reassigned.
            Title = L.T("app");
            var root = new Grid { Background = SuedeThemes.ActiveBrush(), ClipToBounds = true };
            Content = root;
            // Row 0 is a 58-unit title bar and row 1 holds the body. The dim overlay in ShowModal
            // spans both rows.
            root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(58) });
            root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            root.Children.Add(BuildTitleBar());

            var body = new Grid();
            // Columns: fixed 264 sidebar, star-sized main list, and the detail column whose width
            // _detailCol toggles.
            body.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(264) });
            body.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // Width follows the current _detailOpen, so a rebuild after a theme or language change
            // keeps the drawer open or closed as it was.
            _detailCol = new ColumnDefinition { Width = new GridLength(_detailOpen ? 372 : 0) };
            body.ColumnDefinitions.Add(_detailCol);
            var sidebar = BuildSidebar();
            Grid.SetColumn(sidebar, 0);
            body.Children.Add(sidebar);
            var main = BuildMain();
            Grid.SetColumn(main, 1);
            body.Children.Add(main);
            var detailPanel = BuildDetailPanel();
            Grid.SetColumn(detailPanel, 2);
            body.Children.Add(detailPanel);
            Grid.SetRow(body, 1);
            root.Children.Add(body);

            // Toasts float over the bottom of the body. IsHitTestVisible false keeps them from
            // blocking clicks on the list underneath.
            _toastHost = new Grid { VerticalAlignment = VerticalAlignment.Bottom, HorizontalAlignment = HorizontalAlignment.Center,
                IsHitTestVisible = false, Margin = new Thickness(0, 0, 0, 26) };
            Grid.SetRow(_toastHost, 1);
            root.Children.Add(_toastHost);
            // Called last, after Content is set, because it acts on the finished root.
            ApplyOuterSquircle();
        }

        private UIElement BuildTitleBar()
        {
            // Three columns: brand on the left, a star spacer, and tools on the right.
            var bar = new Border { Background = Brushes.Transparent, Padding = new Thickness(12, 10, 12, 4) };
            var grid = new Grid { Background = Brushes.Transparent };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var brand = new StackPanel { Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(14, 0, 0, 0) };
            var mark = Ui.Logo(24);
            mark.VerticalAlignment = VerticalAlignment.Center;
            brand.Children.Add(mark);
            brand.Children.Add(new TextBlock { Text = L.T("app"), FontSize = 13, FontWeight = FontWeights.SemiBold,
                Foreground = Theme.B("Text"), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(9, 0, 0, 0) });
            var versionBadge = new Border
            {
                Background = Theme.B("Card2"),
                BorderBrush = Theme.B("Line"),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(6),
                Padding = new Thickness(6, 1, 6, 1),
                Margin = new Thickness(8, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                Child = new TextBlock { Text = "v2.12.0", FontSize = 10.5, FontWeight = FontWeights.Medium, Foreground = Theme.B("Muted") }
            };
            brand.Children.Add(versionBadge);
            grid.Children.Add(brand);
            // MakeDraggable is applied to the whole title grid, including the empty middle column.
            MakeDraggable(grid);

            var tools = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 0, 6, 0) };
            // Ctrl+L in OnKeyDown reaches the same _app.Lock as this button.
            var lockBtn = new Button { Style = Theme.S("BtnIcon"), Width = 32, Height = 32,
                ToolTip = L.T("lock") + " (Ctrl+L)",
                Content = Ui.Icon(GlyphLock, 15, Theme.B("Text"), 1.7) };
            lockBtn.Click += (s, e) => _app.Lock();
            tools.Children.Add(lockBtn);

            // 隐藏信息开关：关闭时隐藏昵称/邮箱/电话/住址；只是显示模式，不影响保存的数据
            tools.Children.Add(BuildEmailToggle());
            tools.Children.Add(new Border { Width = 1, Height = 14, Background = Theme.B("Line"), Margin = new Thickness(10, 0, 6, 0) });
            tools.Children.Add(Chrome.WindowButtons(this));
            Grid.SetColumn(tools, 2);
            grid.Children.Add(tools);

            bar.Child = grid;
            return bar;
        }

        private UIElement BuildEmailToggle()
        {
            // The toggle is a Border, not a Button, so its press is handled in the preview handler
            // below.
            _emailToggleBtn = new Border
            {
                Height = 28,
                CornerRadius = new CornerRadius(14),
                BorderThickness = new Thickness(1),
                Padding = new Thickness(10, 0, 5, 0),
                Margin = new Thickness(6, 0, 0, 0),
                Cursor = Cursors.Hand,
                VerticalAlignment = VerticalAlignment.Center,
                ToolTip = L.T("tip_hide_info")
            };
            var sp = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            // The initial Text is replaced right away by UpdateEmailToggleVisual at the end of
            // this method.
            _emailToggleLabel = new TextBlock
            {
                Text = "隐藏信息",
                FontSize = 12,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 8, 0)
            };
            sp.Children.Add(_emailToggleLabel);
            _emailToggleTrack = new Border
            {
                Width = 34,
                Height = 20,
                CornerRadius = new CornerRadius(10),
                VerticalAlignment = VerticalAlignment.Center,
                Padding = new Thickness(2)
            };
            _emailToggleKnob = new Ellipse
            {
                Width = 16,
                Height = 16,
                Fill = Brushes.White,
                VerticalAlignment = VerticalAlignment.Center
            };
            _emailToggleTrack.Child = _emailToggleKnob;
            sp.Children.Add(_emailToggleTrack);
            _emailToggleBtn.Child = sp;

            // Marking the preview event handled stops the bubbling press from reaching the title
            // grid behind the pill.
            _emailToggleBtn.PreviewMouseLeftButtonDown += (s, ev) =>
            {
                // Order of steps: flip the mode, save it in settings, restyle the pill, then
                // rebuild the list and detail so every masked value is redrawn. Sidebar rows show
                // no personal data and are not rebuilt.
                ev.Handled = true;
                _showFullEmail = !_showFullEmail;
                if (_doc != null && _doc.Settings != null)
                {
                    _doc.Settings.ShowFullEmail = _showFullEmail;
                    _app.SaveQuiet();
                }
                UpdateEmailToggleVisual();
                BuildList(VisibleEntries());
                BuildDetail();
                Toast(_showFullEmail ? "已显示完整信息" : "已隐藏昵称、邮箱、电话与住址",
                    _showFullEmail ? GlyphEye : GlyphEyeOff);
            };

            UpdateEmailToggleVisual();
            return _emailToggleBtn;
        }

        // 刷新邮箱切换按钮外观
        private void UpdateEmailToggleVisual()
        {
            // Guard for calls made before BuildEmailToggle has created the parts.
            if (_emailToggleBtn == null) return;
            var theme = SuedeThemes.Current;
            // Full-details mode puts the knob on the right over the theme's primary colour. Hidden
            // mode puts it on the left over SwitchGreen. Pill colours also depend on
            // theme.IsLight.
            if (_showFullEmail)
            {
                _emailToggleBtn.Background = Theme.BrushFrom(theme.IsLight ? "#B0FFFFFF" : "#22FFFFFF");
                _emailToggleBtn.BorderBrush = Theme.BrushFrom(theme.IsLight ? "#28182028" : "#36FFFFFF");
                _emailToggleLabel.Text = L.T("show_info");
                _emailToggleLabel.Foreground = Theme.B("Text");
                _emailToggleTrack.Background = Theme.BrushFrom(theme.PrimaryBg);
                _emailToggleKnob.HorizontalAlignment = HorizontalAlignment.Right;
            }
            else
            {
                _emailToggleBtn.Background = Theme.BrushFrom(theme.IsLight ? "#CC1D242E" : "#38000000");
                _emailToggleBtn.BorderBrush = Theme.BrushFrom(theme.IsLight ? "#22182028" : "#32FFFFFF");
                _emailToggleLabel.Text = L.T("hide_info");
                _emailToggleLabel.Foreground = Theme.BrushFrom("#E4EFEA");
                _emailToggleTrack.Background = Theme.BrushFrom(theme.SwitchGreen);
                _emailToggleKnob.HorizontalAlignment = HorizontalAlignment.Left;
            }
        }

        private UIElement BuildSidebar()
        {
            // Sidebar: floating squircle glass panel, independent of the main content panel.
            var theme = SuedeThemes.Current;
            // Two rows: a scrolling top part (actions and provider list) and a fixed bottom part
            // (settings button and footer statistics).
            var root = new Grid();
            root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var top = new StackPanel { Margin = new Thickness(14, 16, 14, 8) };

            // This layout has no search box. OnKeyDown checks _search for null before Ctrl+F and
            // Escape use it.
            _search = null;

            var actions = new Grid { Margin = new Thickness(0, 0, 0, 2) };
            actions.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            actions.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(9) });
            actions.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var newBtn = Ui.BtnText("BtnPrimary", L.T("new"), GlyphAdd);
            newBtn.Height = 42;
            newBtn.FontSize = 13.5;
            newBtn.Padding = new Thickness(10, 0, 12, 0);
            newBtn.Click += (s, e) => NewEntry();
            newBtn.ToolTip = L.T("new_acc") + " (Ctrl+N)";
            actions.Children.Add(newBtn);

            var importBtn = Ui.BtnText("BtnGhost", L.T("import"), GlyphDownload);
            importBtn.Height = 42;
            importBtn.FontSize = 13.5;
            importBtn.Padding = new Thickness(10, 0, 12, 0);
            importBtn.Click += (s, e) => QuickImport();
            importBtn.ToolTip = L.T("quick_import");
            Grid.SetColumn(importBtn, 2);
            actions.Children.Add(importBtn);

            top.Children.Add(actions);

            top.Children.Add(new TextBlock { Text = L.T("companies"), FontSize = 11.5, FontWeight = FontWeights.SemiBold,
                Foreground = Theme.B("Muted"), Margin = new Thickness(8, 14, 0, 5) });
            _companyHost = new StackPanel();
            top.Children.Add(_companyHost);

            var topScroll = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                Content = top
            };
            Grid.SetRow(topScroll, 0);
            root.Children.Add(topScroll);

            var bottomStack = new StackPanel { Margin = new Thickness(13, 0, 13, 13) };
            bottomStack.Children.Add(new Border { Height = 1, Background = Theme.B("LineSoft"), Margin = new Thickness(0, 4, 0, 8) });
            var settingsBtn = Ui.BtnText("BtnSubtle", L.T("settings"), GlyphSettings);
            settingsBtn.HorizontalContentAlignment = HorizontalAlignment.Left;
            settingsBtn.HorizontalAlignment = HorizontalAlignment.Stretch;
            settingsBtn.Height = 32;
            settingsBtn.Click += (s, e) => OpenSettings();
            bottomStack.Children.Add(settingsBtn);
            _footerStats = new TextBlock { Text = "", FontSize = 11, Foreground = Theme.B("Muted"), Margin = new Thickness(10, 5, 0, 0) };
            bottomStack.Children.Add(_footerStats);
            Grid.SetRow(bottomStack, 1);
            root.Children.Add(bottomStack);

            var outerGlass = Ui.WrapSquircleGlass(root, 24, theme.GlassTint, theme.GlassRim,
                new Thickness(24, 10, 10, 56));
            // The height cap is taken from Height at build time, minus 134 but never below 460.
            // Example: Height 800 gives MaxHeight 666.
            outerGlass.MaxHeight = Math.Max(460, Height - 134);
            outerGlass.VerticalAlignment = VerticalAlignment.Center;

            var themeBar = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            // One clickable dot per entry in SuedeThemes.All. The active theme gets a brighter
            // ring and no hover change.
            for (int ti = 0; ti < SuedeThemes.All.Length; ti++)
            {
                var t = SuedeThemes.All[ti];
                // tKey and isActive are copied into locals inside the loop, so each dot's handlers
                // keep their own theme.
                string tKey = t.Key;
                bool isActive = string.Equals(tKey, theme.Key, StringComparison.OrdinalIgnoreCase);

                var outerRing = new Border
                {
                    Width = 16, Height = 16,
                    CornerRadius = new CornerRadius(8),
                    Margin = new Thickness(ti == 0 ? 0 : 7, 0, 0, 0),
                    Background = isActive ? Theme.BrushFrom("#42FFFFFF") : Theme.BrushFrom("#16FFFFFF"),
                    BorderBrush = isActive
                        ? Theme.BrushFrom(theme.IsLight ? "#B0182028" : "#E0FFFFFF")
                        : Theme.BrushFrom(theme.IsLight ? "#36182028" : "#40FFFFFF"),
                    BorderThickness = new Thickness(1),
                    Cursor = Cursors.Hand,
                    ToolTip = L.T("theme_" + t.Key)
                };
                var innerDot = new Border
                {
                    Width = 10, Height = 10,
                    CornerRadius = new CornerRadius(5),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Background = Theme.BrushFrom(t.DotHex)
                };
                outerRing.Child = innerDot;

                outerRing.MouseEnter += (s, e) =>
                {
                    if (!isActive) outerRing.BorderBrush = Theme.BrushFrom(theme.IsLight ? "#70182028" : "#99FFFFFF");
                };
                outerRing.MouseLeave += (s, e) =>
                {
                    if (!isActive) outerRing.BorderBrush = Theme.BrushFrom(theme.IsLight ? "#36182028" : "#40FFFFFF");
                };
                // SwitchTheme ignores a click on the theme that is already active.
                outerRing.MouseLeftButtonUp += (s, e) => SwitchTheme(tKey);

                themeBar.Children.Add(outerRing);
            }
            // The theme tray sits at the bottom of the same cell as the sidebar glass, overlaying
            // the 56-unit bottom margin given to outerGlass.
            var themeTray = new Border
            {
                Background = Theme.BrushFrom(theme.GlassTint),
                BorderBrush = Theme.BrushFrom(theme.GlassRim),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(14),
                Padding = new Thickness(11, 6, 11, 6),
                Margin = new Thickness(24, 0, 10, 22),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom,
                Effect = Ui.SoftShadow(16, 5, 0.36, 0.14),
                Child = themeBar
            };
            // Both children share one cell. outerGlass is centred vertically and the tray is
            // pinned to the bottom.
            return new Grid { Children = { outerGlass, themeTray } };
        }

        private void SwitchTheme(string themeKey)
        {
            // Comparing keys without case avoids a full rebuild when the current theme is picked
            // again.
            if (string.Equals(SuedeThemes.Current.Key, themeKey, StringComparison.OrdinalIgnoreCase)) return;
            // The choice is stored three ways: the active theme, the document settings (saved by
            // SaveQuiet) and BootOptions.SaveTheme, which keeps a copy outside the vault document.
            SuedeThemes.Set(themeKey);
            if (_doc != null && _doc.Settings != null) _doc.Settings.ThemeKey = themeKey;
            BootOptions.SaveTheme(themeKey);
            _app.SaveQuiet();
            // Brushes were read from the theme when each control was created, so only a full
            // BuildUi plus Reload shows the new theme.
            BuildUi();
            Reload();
        }

        private UIElement BuildMain()
        {
            var theme = SuedeThemes.Current;
            // Main: floating squircle glass panel, independent of the sidebar panel.
            var root = new Grid { Background = Brushes.Transparent };
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            var headerGrid = new Grid { Margin = new Thickness(24, 20, 24, 12) };
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            _headerBadgeHost = new Grid { VerticalAlignment = VerticalAlignment.Center };
            headerGrid.Children.Add(_headerBadgeHost);
            var titles = new StackPanel { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(14, 0, 0, 0) };
            _headerTitle = new TextBlock { Text = L.T("all_acc"), FontSize = 24, FontWeight = FontWeights.Bold, Foreground = Theme.B("Text") };
            titles.Children.Add(_headerTitle);
            _headerSub = new TextBlock { Text = "", FontSize = 12.5, Foreground = Theme.B("Muted"), Margin = new Thickness(0, 2, 0, 0) };
            titles.Children.Add(_headerSub);
            Grid.SetColumn(titles, 1);
            headerGrid.Children.Add(titles);
            root.Children.Add(headerGrid);

            // The list scroll viewer and _emptyHost share one grid cell, and BuildList toggles
            // their Visibility.
            var content = new Grid();
            _listScroll = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                Padding = new Thickness(22, 2, 18, 22)
            };
            _listHost = new StackPanel();
            _listScroll.Content = _listHost;
            content.Children.Add(_listScroll);

            _emptyHost = new Grid { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, Visibility = Visibility.Collapsed };
            content.Children.Add(_emptyHost);
            Grid.SetRow(content, 1);
            root.Children.Add(content);
            // The right margin depends on _detailOpen, matching the margins that OpenDetail and
            // CloseDetail set.
            _mainPanel = Ui.WrapSquircleGlass(root, 26, theme.GlassTint, theme.GlassRim,
                new Thickness(12, 26, _detailOpen ? 10 : 24, 24));
            return _mainPanel;
        }

        // 详情面板（右侧） - 独立的浮动玻璃面板

        private UIElement BuildDetailPanel()
        {
            var theme = SuedeThemes.Current;
            var scroll = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                Padding = new Thickness(18, 16, 18, 22)
            };
            _detailHost = new StackPanel();
            scroll.Content = _detailHost;
            _detailPanel = Ui.WrapSquircleGlass(scroll, 26, theme.GlassTint, theme.GlassRim,
                new Thickness(10, 26, 24, 24));
            // Starts collapsed unless a rebuild happens while the drawer is open.
            _detailPanel.Visibility = _detailOpen ? Visibility.Visible : Visibility.Collapsed;
            return _detailPanel;
        }

        private void OpenDetail(string entryId)
        {
            // wasClosed limits the spring animation to the first open. Choosing another entry
            // while the drawer is open just swaps its contents.
            bool wasClosed = !_detailOpen;
            _selectedId = entryId;
            _detailOpen = true;
            // Width 372 and the margin below must match BuildUi's column width and BuildMain's
            // open-state margin.
            if (_detailCol != null) _detailCol.Width = new GridLength(372);
            if (_mainPanel != null) _mainPanel.Margin = new Thickness(12, 26, 10, 24);
            if (_detailPanel != null)
            {
                _detailPanel.Visibility = Visibility.Visible;
                if (wasClosed) Ui.AnimateSpringIn(_detailPanel, 0.96, 26, 0, 260);
            }
            // The list is rebuilt so the selected-card highlight moves to the new entry before the
            // detail is drawn.
            BuildList(VisibleEntries());
            BuildDetail();
        }

        private void CloseDetail()
        {
            // Clears the selection as well as the flag, so SelectedEntry returns null and no card
            // stays highlighted after the rebuild.
            _detailOpen = false;
            _selectedId = null;
            if (_detailCol != null) _detailCol.Width = new GridLength(0);
            if (_mainPanel != null) _mainPanel.Margin = new Thickness(12, 26, 24, 24);
            if (_detailPanel != null) _detailPanel.Visibility = Visibility.Collapsed;
            // Only the list is rebuilt. The detail panel is collapsed and keeps its old content
            // until the next BuildDetail.
            BuildList(VisibleEntries());
        }


        // ===================== COMPANIES =====================

        private void BuildCompanies()
        {
            // Row order: the All row (total count), providers in OrderedCompanies order, a
            // separator, the Keys and Favourites rows, then "other" last. A provider with no
            // entries is skipped unless its AlwaysShow is set.
            _companyHost.Children.Clear();

            bool allActive = _filter.Kind == FilterKind.All;
            // The All row passes a null key. CompanyRow uses that for the generic logo and leaves
            // it out of dragging and of saved order.
            _companyHost.Children.Add(CompanyRow(null, L.T("all_acc"), _doc.Entries.Count, allActive));

            CompanyInfo otherInfo = null;
            int otherCount = 0;

            foreach (var info in OrderedCompanies())
            {
                int count = _doc.CountOf(info.Key);
                // "other" is held back in the loop so it can be added after the special rows,
                // outside the provider block.
                if (info.Key == "other") { otherInfo = info; otherCount = count; continue; }
                if (!info.AlwaysShow && count == 0) continue;

                bool active = _filter.Kind == FilterKind.Company && _filter.CompanyKey == info.Key;
                _companyHost.Children.Add(CompanyRow(info.Key, info.Name, count, active));
            }

            _companyHost.Children.Add(new Border { Height = 1, Background = Theme.BrushFrom("#16FFFFFF"), Margin = new Thickness(8, 8, 8, 8) });
            int keyCount = CountKeys();
            _companyHost.Children.Add(SpecialNavRow(FilterKind.Keys, L.T("nav_keys"), keyCount, _filter.Kind == FilterKind.Keys,
                GlyphKey, "#BF5AF2"));
            int favCount = CountFavorites();
            _companyHost.Children.Add(SpecialNavRow(FilterKind.Favorites, L.T("nav_favorites"), favCount, _filter.Kind == FilterKind.Favorites,
                GlyphStar, "#FFD60A"));
            // "other" follows the same visibility rule as any provider: it shows when AlwaysShow
            // is set or it has at least one entry.
            if (otherInfo != null && (otherInfo.AlwaysShow || otherCount > 0))
            {
                bool otherActive = _filter.Kind == FilterKind.Company && _filter.CompanyKey == "other";
                _companyHost.Children.Add(CompanyRow("other", L.T("other"), otherCount, otherActive));
            }
        }

        /// <summary>
        /// Counts entries whose KeyFileBase64 is non-blank. VisibleEntries uses the same test for
        /// the Keys view, so the badge count matches the list length when the query is empty.
        /// </summary>
        private int CountKeys()
        {
            int c = 0;
            foreach (var e in _doc.Entries)
                if (!string.IsNullOrWhiteSpace(e.KeyFileBase64)) c++;
            return c;
        }

        private int CountFavorites()
        {
            int c = 0;
            foreach (var e in _doc.Entries)
                if (e.Favorite) c++;
            return c;
        }

        private UIElement SpecialNavRow(FilterKind kind, string name, int count, bool active, string iconPath, string accentHex)
        {
            var row = new Grid { Height = 36, Margin = new Thickness(8, 0, 10, 0) };
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var accent = Theme.BrushFrom(accentHex);
            // The unselected badge background is the accent colour with a 0x22 alpha prefix. For
            // example, "#BF5AF2" becomes "#22BF5AF2".
            var badge = new Border
            {
                Width = 20, Height = 20,
                CornerRadius = new CornerRadius(6),
                Background = active
                    ? Theme.BrushFrom("#33FFFFFF")
                    : Theme.BrushFrom("#22" + accentHex.TrimStart('#')),
                VerticalAlignment = VerticalAlignment.Center,
                Child = Ui.Icon(iconPath, 12,
                                active ? Brushes.White : accent,
                                1.8, kind == FilterKind.Favorites)
            };
            row.Children.Add(badge);

            var txt = new TextBlock
            {
                Text = name,
                FontSize = 13.5,
                FontWeight = active ? FontWeights.SemiBold : FontWeights.Normal,
                Foreground = active ? Brushes.White : Theme.B("Text"),
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };
            Grid.SetColumn(txt, 1);
            row.Children.Add(txt);

            var cnt = new TextBlock
            {
                Text = count.ToString(),
                FontSize = 12,
                Foreground = active ? Theme.BrushFrom("#D0E8FF") : Theme.B("Muted"),
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(cnt, 2);
            row.Children.Add(cnt);

            var container = new Border
            {
                CornerRadius = new CornerRadius(10),
                Margin = new Thickness(0, 1, 0, 1),
                Background = active ? Theme.BrushFrom(SuedeThemes.Current.ActiveNavBg) : Brushes.Transparent,
                BorderBrush = active ? Theme.BrushFrom("#32FFFFFF") : Brushes.Transparent,
                BorderThickness = new Thickness(active ? 1 : 0),
                Cursor = Cursors.Hand,
                Child = row
            };
            container.MouseEnter += (s, e) => { if (!active) container.Background = Theme.BrushFrom("#16FFFFFF"); };
            container.MouseLeave += (s, e) => { if (!active) container.Background = Brushes.Transparent; };
            // These rows have no Tag and no drag handlers, so FinishCompanyDrag skips them when it
            // collects provider keys. Clicking one only replaces the filter and reloads.
            container.MouseLeftButtonUp += (s, e) => { _filter = new Filter(kind, null); Reload(); };
            return container;
        }

        private UIElement CompanyRow(string key, string name, int count, bool active)
        {
            var row = new Grid { Height = 36, Margin = new Thickness(8, 0, 10, 0) };
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // A null key means the All row, which gets the generic logo.
            row.Children.Add(key == null ? Ui.AllLogo(20) : Ui.CompanyLogo(key, 20));

            var txt = new TextBlock
            {
                Text = name,
                FontSize = 13.5,
                FontWeight = active ? FontWeights.SemiBold : FontWeights.Normal,
                Foreground = active ? Brushes.White : Theme.B("Text"),
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };
            Grid.SetColumn(txt, 1);
            row.Children.Add(txt);

            var cnt = new TextBlock
            {
                Text = count.ToString(),
                FontSize = 12,
                Foreground = active ? Theme.BrushFrom("#D0E8FF") : Theme.B("Muted"),
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(cnt, 2);
            row.Children.Add(cnt);

            // Tag carries the provider key. FinishCompanyDrag reads it back to learn the new
            // order, and rows without a key are skipped there.
            var container = new Border
            {
                CornerRadius = new CornerRadius(10),
                Margin = new Thickness(0, 1, 0, 1),
                Background = active ? Theme.BrushFrom(SuedeThemes.Current.ActiveNavBg) : Brushes.Transparent,
                BorderBrush = active ? Theme.BrushFrom("#32FFFFFF") : Brushes.Transparent,
                BorderThickness = new Thickness(active ? 1 : 0),
                Cursor = Cursors.Hand,
                Child = row,
                Tag = key   // null = “全部账号”行
            };
            // Hover changes are suppressed during a provider drag, so dragging across rows does
            // not flicker their backgrounds.
            if (key != null) container.ToolTip = L.T("tip_co_row");
            container.MouseEnter += (s, e) => { if (!active && !_isDraggingCompany) container.Background = Theme.BrushFrom("#1EFFFFFF"); };
            container.MouseLeave += (s, e) =>
            {
                if (!active && !_isDraggingCompany) container.Background = Brushes.Transparent;
            };

            // The press records its start point relative to _companyHost, the same space the
            // MouseMove handler measures against.
            container.MouseLeftButtonDown += (s, ev) =>
            {
                if (key == null) return;   // “全部账号”行不参与排序
                _companyDragStart = ev.GetPosition(_companyHost);
                StartCompanyDragHold(container, key, true);
                // 不 Handled：让 MouseLeftButtonUp 在同一元素上仍可触发筛选
            };
            // During a drag each move may swap this row with a neighbour. While the hold is still
            // pending, moving more than 10 units cancels it, so the press can only end as a click.
            container.MouseMove += (s, ev) =>
            {
                if (key == null) return;
                if (_isDraggingCompany && ReferenceEquals(_dragCompanyEl, container))
                {
                    HandleSidebarCompanyDragMove(container, ev.GetPosition(_companyHost).Y);
                }
                else if (_companyDragTimer != null && ReferenceEquals(_dragCompanyEl, container)
                         && ev.LeftButton == MouseButtonState.Pressed)
                {
                    Point cur = ev.GetPosition(_companyHost);
                    if (Math.Abs(cur.Y - _companyDragStart.Y) > 10 || Math.Abs(cur.X - _companyDragStart.X) > 10)
                        CancelCompanyDragHold();
                }
            };
            // Release either ends a drag (and saves the order if anything moved) or counts as a
            // click that applies this row's filter. A null key selects All.
            container.MouseLeftButtonUp += (s, ev) =>
            {
                if (key != null && _isDraggingCompany && ReferenceEquals(_dragCompanyEl, container))
                {
                    CancelCompanyDragHold();
                    FinishCompanyDrag(container);
                }
                else
                {
                    CancelCompanyDragHold();
                    _filter = key == null ? new Filter(FilterKind.All, null) : new Filter(FilterKind.Company, key);
                    Reload();
                }
            };
            // Losing capture, for example when another window takes the mouse, ends the drag the
            // same way a release does, so the row is never left dimmed and captured.
            container.LostMouseCapture += (s, ev) =>
            {
                if (_isDraggingCompany && ReferenceEquals(_dragCompanyEl, container))
                {
                    CancelCompanyDragHold();
                    FinishCompanyDrag(container);
                }
            };
            return container;
        }

        // ===================== RELOAD =====================

        private void Reload()
        {
            // A provider filter whose provider now has no entries and is not AlwaysShow falls back
            // to All. This happens, for example, after deleting or moving its last entry.
            if (_filter.Kind == FilterKind.Company)
            {
                var info = Companies.Get(_filter.CompanyKey);
                if (!info.AlwaysShow && _doc.CountOf(info.Key) == 0)
                    _filter = new Filter(FilterKind.All, null);
            }
            // The footer shows the total entry count.
            if (_footerStats != null) _footerStats.Text = L.T("footer_enc", _doc.Entries.Count);
            BuildCompanies();
            UpdateHeader();
            // The visible list is computed once and shared by EnsureSelection and BuildList.
            // EnsureSelection runs first, so a selection that dropped out of view is cleared
            // before the cards and detail are drawn.
            var list = VisibleEntries();
            EnsureSelection(list);
            BuildList(list);
            BuildDetail();
        }

        private void EnsureSelection(List<Entry> entries)
        {
            // Acts only while the drawer is open. The drawer closes when the list is empty, when
            // no id is selected, or when the selected id is not in the visible list.
            if (!_detailOpen) return;
            if (entries.Count == 0 || string.IsNullOrEmpty(_selectedId))
            {
                CloseDetail();
                return;
            }
            foreach (var e in entries) if (e.Id == _selectedId) return;
            CloseDetail();
        }

        private Entry SelectedEntry()
        {
            // Looks the entry up by id in the document on each call, so the detail always shows
            // current data, not an object kept from an earlier render.
            if (!_detailOpen || string.IsNullOrEmpty(_selectedId)) return null;
            return _doc.Find(_selectedId);
        }

        private void UpdateHeader()
        {
            // The header badge, title and subtitle are set per filter kind, and the counts are
            // recalculated from the document each time.
            _headerBadgeHost.Children.Clear();
            if (_filter.Kind == FilterKind.All)
            {
                _headerBadgeHost.Children.Add(Ui.AllLogo(36));
                _headerTitle.Text = L.T("all_acc");
                // With at least one provider in use the subtitle shows entries and providers.
                // Otherwise it shows only the entry count.
                int companyCount = _doc.CompanyCount;
                _headerSub.Text = companyCount > 0 ? L.T("total_sub", _doc.Entries.Count, companyCount) : L.T("count_acc", _doc.Entries.Count);
            }
            else if (_filter.Kind == FilterKind.Keys)
            {
                var ring = new Border
                {
                    Width = 36, Height = 36, CornerRadius = new CornerRadius(11),
                    Background = Theme.BrushFrom("#2A1D3D"),
                    BorderBrush = Theme.BrushFrom("#6E44B8"),
                    BorderThickness = new Thickness(1),
                    Child = Ui.Icon(GlyphKey, 18, Theme.BrushFrom("#C7A3FF"), 1.8)
                };
                _headerBadgeHost.Children.Add(ring);
                _headerTitle.Text = L.T("nav_keys");
                _headerSub.Text = L.T("keys_sub", CountKeys());
            }
            else if (_filter.Kind == FilterKind.Favorites)
            {
                var ring = new Border
                {
                    Width = 36, Height = 36, CornerRadius = new CornerRadius(11),
                    Background = Theme.BrushFrom("#302814"),
                    BorderBrush = Theme.BrushFrom("#997B1E"),
                    BorderThickness = new Thickness(1),
                    Child = Ui.Icon(GlyphStar, 18, Theme.BrushFrom("#FFD60A"), 1.8, true)
                };
                _headerBadgeHost.Children.Add(ring);
                _headerTitle.Text = L.T("nav_favorites");
                _headerSub.Text = L.T("fav_sub", CountFavorites());
            }
            else
            {
                var info = Companies.Get(_filter.CompanyKey);
                _headerBadgeHost.Children.Add(Ui.CompanyLogo(info.Key, 36));
                _headerTitle.Text = info.Key == "other" ? L.T("other") : info.Name;
                int count = _doc.CountOf(info.Key);
                _headerSub.Text = count == 0 ? L.T("empty_title") : L.T("count_acc", count);
            }
        }

        /// <summary>
        /// With nothing visible, the list scroll viewer is hidden and a freshly built empty-state
        /// panel is shown, since BuildEmpty's text depends on the current query and filter.
        /// </summary>
        private void BuildList(List<Entry> entries)
        {
            _listHost.Children.Clear();

            if (entries.Count == 0)
            {
                _listScroll.Visibility = Visibility.Collapsed;
                _emptyHost.Children.Clear();
                _emptyHost.Children.Add(BuildEmpty());
                _emptyHost.Visibility = Visibility.Visible;
                return;
            }

            _listScroll.Visibility = Visibility.Visible;
            _emptyHost.Visibility = Visibility.Collapsed;

            // A single-provider view lists cards flat, with no group headers, so no group dragging
            // or collapsing is possible there.
            if (_filter.Kind == FilterKind.Company)
            {
                for (int i = 0; i < entries.Count; i++)
                    _listHost.Children.Add(BuildCard(entries[i], i == 0, i == entries.Count - 1));
                return;
            }

            // Other views group cards under a header per provider, in OrderedCompanies order. A
            // provider with no visible entries gets no header, and the card order inside a group
            // comes from VisibleEntries' sort.
            foreach (var info in OrderedCompanies())
            {
                var groupList = new List<Entry>();
                // Matching uses the exact key against e.Company, so only entries whose Company
                // equals a key from OrderedCompanies are placed in a group.
                foreach (var e in entries) if (e.Company == info.Key) groupList.Add(e);
                if (groupList.Count == 0) continue;

                // A collapsed group adds just its header. The drag code then treats that header
                // alone as the group's block.
                bool collapsed = _collapsedGroups.Contains(info.Key);
                _listHost.Children.Add(BuildGroupHeader(info, groupList.Count, collapsed));
                if (collapsed) continue;

                for (int i = 0; i < groupList.Count; i++)
                    _listHost.Children.Add(BuildCard(groupList[i], i == 0, i == groupList.Count - 1));
            }
        }

        // 可视 Entry 列表
        private List<Entry> VisibleEntries()
        {
            // Filter first (provider, key file or favourite), then text search, then sort. The
            // result is a new list, so callers may sort or change it freely.
            var list = new List<Entry>();
            // The query is lower-cased and then compared ordinally, so matching ignores case only
            // as far as each entry's SearchText is itself lower-case.
            string q = _query.ToLowerInvariant();
            foreach (var e in _doc.Entries)
            {
                if (_filter.Kind == FilterKind.Company && e.Company != _filter.CompanyKey) continue;
                if (_filter.Kind == FilterKind.Keys && string.IsNullOrWhiteSpace(e.KeyFileBase64)) continue;
                if (_filter.Kind == FilterKind.Favorites && !e.Favorite) continue;
                if (q.Length == 0 || e.SearchText.IndexOf(q, StringComparison.Ordinal) >= 0) list.Add(e);
            }
            // Sort rule: entries with SortOrder 0 come before manually ordered ones, positive
            // SortOrders run in ascending order, and equal SortOrders are ordered newest UpdatedAt
            // first.
            list.Sort((a, b) =>
            {
                // Example: A(0, March), B(0, January), C(2), D(1) sort to A, B, D, C, because A
                // and B share 0 and fall back to recency.
                if (a.SortOrder != b.SortOrder)
                {
                    if (a.SortOrder > 0 && b.SortOrder > 0) return a.SortOrder.CompareTo(b.SortOrder);
                    if (a.SortOrder != 0) return 1;
                    return -1;
                }
                return b.UpdatedAt.CompareTo(a.UpdatedAt);
            });
            return list;
        }

        // ===================== GROUP HEADER =====================

        private UIElement BuildGroupHeader(CompanyInfo info, int count, bool collapsed)
        {
            // A transparent background makes the whole row, including empty space, receive mouse
            // events.
            var row = new Grid
            {
                Margin = new Thickness(6, 14, 6, 7),
                Cursor = Cursors.Hand,
                Background = Brushes.Transparent
            };
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var left = new StackPanel { Orientation = Orientation.Horizontal };
            left.Children.Add(Ui.CompanyLogo(info.Key, 18));
            left.Children.Add(new TextBlock
            {
                Text = info.Name,
                FontSize = 12.5,
                FontWeight = FontWeights.SemiBold,
                Foreground = Theme.B("Muted"),
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(8, 0, 0, 0)
            });
            left.Children.Add(new TextBlock
            {
                Text = count.ToString(),
                FontSize = 11.5,
                Foreground = Theme.BrushFrom("#636366"),
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(6, 0, 0, 0)
            });
            row.Children.Add(left);

            var chevron = Ui.Icon(collapsed ? GlyphChevronRight : GlyphChevronDown,
                11, Theme.BrushFrom("#636366"), 1.6);
            chevron.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetColumn(chevron, 1);
            row.Children.Add(chevron);

            // The "group:" prefix is the only marker that FindGroupEndIndex, FindPrevGroupStart
            // and FinishCompanyDrag use to find headers among the list's children.
            row.Tag = "group:" + info.Key;
            row.ToolTip = L.T("tip_co_group");

            // inSidebar false makes FinishCompanyDrag read the new order from the list's group
            // headers.
            row.MouseLeftButtonDown += (s, ev) =>
            {
                _companyDragStart = ev.GetPosition(_listHost);
                StartCompanyDragHold(row, info.Key, false);
            };
            // This mirrors the sidebar row logic, but measures against _listHost and moves whole
            // groups (header plus cards) instead of single rows.
            row.MouseMove += (s, ev) =>
            {
                if (_isDraggingCompany && ReferenceEquals(_dragCompanyEl, row))
                {
                    HandleCenterGroupDragMove(row, info.Key, ev.GetPosition(_listHost).Y);
                }
                else if (_companyDragTimer != null && ReferenceEquals(_dragCompanyEl, row)
                         && ev.LeftButton == MouseButtonState.Pressed)
                {
                    Point cur = ev.GetPosition(_listHost);
                    if (Math.Abs(cur.Y - _companyDragStart.Y) > 10 || Math.Abs(cur.X - _companyDragStart.X) > 10)
                        CancelCompanyDragHold();
                }
            };
            // A release that was not a drag toggles the group's collapsed state and rebuilds only
            // the list.
            row.MouseLeftButtonUp += (s, ev) =>
            {
                if (_isDraggingCompany && ReferenceEquals(_dragCompanyEl, row))
                {
                    CancelCompanyDragHold();
                    FinishCompanyDrag(row);
                }
                else
                {
                    CancelCompanyDragHold();
                    if (_collapsedGroups.Contains(info.Key)) _collapsedGroups.Remove(info.Key);
                    else _collapsedGroups.Add(info.Key);
                    BuildList(VisibleEntries());
                }
            };
            // Losing capture mid-drag ends the drag as a release would, so the header is restored
            // and any change is saved.
            row.LostMouseCapture += (s, ev) =>
            {
                if (_isDraggingCompany && ReferenceEquals(_dragCompanyEl, row))
                {
                    CancelCompanyDragHold();
                    FinishCompanyDrag(row);
                }
            };
            return row;
        }

        // ===================== COMPANY DRAG/SORT =====================

        private void StartCompanyDragHold(FrameworkElement el, string companyKey, bool inSidebar)
        {
            // Any earlier pending hold is cancelled first, so at most one provider hold timer is
            // ever running.
            CancelCompanyDragHold();
            _dragCompanyEl = el;
            _dragCompanyKey = companyKey;
            _companyDragInSidebar = inSidebar;
            _companyDragMoved = false;
            _companyDragTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(CompanyDragHoldMs) };
            // The timer fires once. It stops and clears itself, then starts the drag only if the
            // left button is still down and no other element has taken over the hold.
            _companyDragTimer.Tick += (s, e) =>
            {
                if (_companyDragTimer != null) { _companyDragTimer.Stop(); _companyDragTimer = null; }
                // Releasing before 220 ms means the click path in MouseLeftButtonUp has already
                // run, and no drag starts.
                if (Mouse.LeftButton != MouseButtonState.Pressed) return;
                if (!ReferenceEquals(_dragCompanyEl, el)) return;

                _isDraggingCompany = true;
                el.Opacity = 0.78;
                el.Cursor = SuedeThemes.GetDragCursor();
                // Capturing the mouse keeps MouseMove and MouseLeftButtonUp coming to this element
                // even when the pointer leaves it.
                el.CaptureMouse();
                Toast("上下拖动调整公司顺序，松开保存", GlyphSort);
            };
            _companyDragTimer.Start();
        }

        private void CancelCompanyDragHold()
        {
            // Only stops a pending hold. Drag flags and element styling are reset by
            // FinishCompanyDrag.
            if (_companyDragTimer != null) { _companyDragTimer.Stop(); _companyDragTimer = null; }
        }

        private void HandleSidebarCompanyDragMove(Border row, double pointerY)
        {
            // Index 0 is the All row and -1 means the row is no longer in the panel. Both stop the
            // move, so nothing is placed above All.
            int idx = _companyHost.Children.IndexOf(row);
            if (idx < 1) return;

            // Moving up requires idx > 1, which keeps the dragged row from swapping with the All
            // row at index 0.
            if (idx > 1)
            {
                var prev = _companyHost.Children[idx - 1] as FrameworkElement;
                if (prev != null)
                {
                    Point p = prev.TranslatePoint(new Point(0, 0), _companyHost);
                    // A swap happens once the pointer crosses the neighbour's vertical midpoint.
                    // Example: a neighbour at top 40 with height 36 swaps when the pointer is
                    // above 58. Each move event does at most one swap.
                    if (pointerY < p.Y + prev.ActualHeight * 0.5)
                    {
                        _companyHost.Children.RemoveAt(idx);
                        _companyHost.Children.Insert(idx - 1, row);
                        _companyDragMoved = true;
                        return;
                    }
                }
            }
            // Moving down uses the mirror test against the next row's midpoint. The neighbour may
            // be any child, including the separator or special rows.
            if (idx < _companyHost.Children.Count - 1)
            {
                var next = _companyHost.Children[idx + 1] as FrameworkElement;
                if (next != null)
                {
                    Point p = next.TranslatePoint(new Point(0, 0), _companyHost);
                    if (pointerY > p.Y + next.ActualHeight * 0.5)
                    {
                        _companyHost.Children.RemoveAt(idx);
                        _companyHost.Children.Insert(idx + 1, row);
                        _companyDragMoved = true;
                    }
                }
            }
        }

        private void HandleCenterGroupDragMove(Grid header, string companyKey, double pointerY)
        {
            // A group is a contiguous block from its header to the last card before the next
            // header. headerIdx and groupEnd bound the dragged block.
            int headerIdx = _listHost.Children.IndexOf(header);
            if (headerIdx < 0) return;
            int groupEnd = FindGroupEndIndex(headerIdx);

            // Moving up: the block swaps with the previous group once the pointer rises above the
            // previous header's bottom edge plus 24 units.
            if (headerIdx > 0)
            {
                int prevStart = FindPrevGroupStart(headerIdx);
                if (prevStart >= 0)
                {
                    var prevHeader = _listHost.Children[prevStart] as FrameworkElement;
                    if (prevHeader != null)
                    {
                        Point p = prevHeader.TranslatePoint(new Point(0, 0), _listHost);
                        // Inserting at prevStart puts the whole dragged block just before the
                        // previous header. The previous group then follows it unchanged.
                        if (pointerY < p.Y + prevHeader.ActualHeight + 24)
                        {
                            MoveListBlock(headerIdx, groupEnd, prevStart);
                            _companyDragMoved = true;
                            return;
                        }
                    }
                }
            }

            // Moving down applies only when another group follows. The swap happens once the
            // pointer passes the next header's midpoint.
            if (groupEnd < _listHost.Children.Count - 1)
            {
                int nextStart = groupEnd + 1;
                int nextEnd = FindGroupEndIndex(nextStart);
                var nextHeader = _listHost.Children[nextStart] as FrameworkElement;
                if (nextHeader != null)
                {
                    Point p = nextHeader.TranslatePoint(new Point(0, 0), _listHost);
                    if (pointerY > p.Y + nextHeader.ActualHeight * 0.5)
                    {
                        // The target index is counted after the dragged block is removed, so the
                        // block ends where the next group ended. Example: A at 0-2 and B at 3-4
                        // gives len 3, target 4-3+1 = 2, and the order [B, b1, A, a1, a2].
                        int len = groupEnd - headerIdx + 1;
                        int targetIdx = nextEnd - len + 1;
                        MoveListBlock(headerIdx, groupEnd, targetIdx);
                        _companyDragMoved = true;
                    }
                }
            }
        }

        private int FindGroupEndIndex(int headerIdx)
        {
            // Scans forward to the next "group:" header and returns the index just before it. With
            // no later header it returns the last child's index.
            int i = headerIdx + 1;
            for (; i < _listHost.Children.Count; i++)
            {
                var fe = _listHost.Children[i] as FrameworkElement;
                string tag = fe != null ? fe.Tag as string : null;
                if (tag != null && tag.StartsWith("group:", StringComparison.Ordinal)) break;
            }
            // For a header with no cards (collapsed group) this returns headerIdx itself, giving a
            // one-element block.
            return i - 1;
        }

        private int FindPrevGroupStart(int currentStart)
        {
            // Returns the nearest header above currentStart, or -1 when the block is already
            // first.
            for (int i = currentStart - 1; i >= 0; i--)
            {
                var fe = _listHost.Children[i] as FrameworkElement;
                string tag = fe != null ? fe.Tag as string : null;
                if (tag != null && tag.StartsWith("group:", StringComparison.Ordinal)) return i;
            }
            return -1;
        }

        private void MoveListBlock(int fromStart, int fromEnd, int targetIndex)
        {
            // Elements are collected first, then removed from the end backwards so earlier indexes
            // stay valid while removing.
            var blocks = new List<UIElement>();
            for (int i = fromStart; i <= fromEnd; i++) blocks.Add(_listHost.Children[i]);
            for (int i = fromEnd; i >= fromStart; i--) _listHost.Children.RemoveAt(i);
            // targetIndex refers to the shortened list. Clamping keeps Insert within 0 and the
            // current Count.
            if (targetIndex < 0) targetIndex = 0;
            if (targetIndex > _listHost.Children.Count) targetIndex = _listHost.Children.Count;
            for (int b = 0; b < blocks.Count; b++) _listHost.Children.Insert(targetIndex + b, blocks[b]);
        }

        private void FinishCompanyDrag(FrameworkElement el)
        {
            // Flags are copied before the reset because the reset has to happen before the capture
            // is released.
            bool moved = _companyDragMoved;
            bool inSidebar = _companyDragInSidebar;
            // Clearing _isDraggingCompany and _dragCompanyEl before ReleaseMouseCapture means the
            // LostMouseCapture raised by the release finds no drag and does not call this method
            // again.
            _isDraggingCompany = false;
            _companyDragMoved = false;
            _dragCompanyEl = null;
            _dragCompanyKey = null;
            el.Opacity = 1;
            el.Cursor = Cursors.Hand;
            if (el.IsMouseCaptured) el.ReleaseMouseCapture();

            // With no movement, nothing is saved or rebuilt. The element just gets its normal
            // opacity and cursor back.
            if (moved)
            {
                var keys = new List<string>();
                // Sidebar order comes from non-empty row Tags, which are only provider keys (the
                // All row and special rows carry no string Tag). List order comes from group
                // headers with the 6-character "group:" prefix removed.
                if (inSidebar)
                {
                    foreach (UIElement child in _companyHost.Children)
                    {
                        var fe = child as FrameworkElement;
                        string tag = fe != null ? fe.Tag as string : null;
                        if (!string.IsNullOrEmpty(tag)) keys.Add(tag);
                    }
                }
                else
                {
                    foreach (UIElement child in _listHost.Children)
                    {
                        var fe = child as FrameworkElement;
                        string tag = fe != null ? fe.Tag as string : null;
                        if (tag != null && tag.StartsWith("group:", StringComparison.Ordinal))
                            keys.Add(tag.Substring(6));
                    }
                }
                // Only the visible providers were reordered. SaveCompanyOrder merges them into the
                // full saved order, and Reload redraws both sidebar and list from it.
                SaveCompanyOrder(keys);
                Reload();
                Toast("公司排序已保存", GlyphCheck);
            }
        }

        // ===================== ENTRY CARD =====================

        private UIElement BuildCard(Entry e, bool isFirst, bool isLast)
        {
            var info = Companies.Get(e.Company);
            // The selected look follows _selectedId alone, so NewEntry or QuickImport can
            // highlight a card while the drawer stays closed.
            bool selected = e.Id == _selectedId;
            var theme = SuedeThemes.Current;

            // DataContext carries the Entry. HandleDragMove and FinishDrag use it to tell cards
            // from group headers and to find each card's provider.
            var card = new Border
            {
                Background = Theme.BrushFrom(selected ? theme.CardSelBg : theme.CardBg),
                BorderBrush = Theme.BrushFrom(selected ? theme.CardSelBorder : "#24FFFFFF"),
                BorderThickness = new Thickness(selected ? 1.4 : 1),
                CornerRadius = new CornerRadius(14),
                Margin = new Thickness(0, 0, 0, 8),
                Effect = Ui.SoftShadow(12, 3, 0.22, 0.09),
                Cursor = Cursors.Hand,
                DataContext = e,
                ToolTip = L.T("tip_entry_card")
            };

            var inner = new Grid();
            inner.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            inner.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var row = new Grid { Margin = new Thickness(15, 12, 13, 12) };
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var avWrap = new Grid { Margin = new Thickness(0, 0, 12, 0), VerticalAlignment = VerticalAlignment.Center };
            avWrap.Children.Add(Ui.EntryAvatar(e, 36));
            row.Children.Add(avWrap);

            var mid = new StackPanel { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 10, 0) };
            // The main line is the custom title or the username. untitled (no username and no
            // custom title) dims it to mark a placeholder.
            string name = PrimaryDisplayName(e);
            bool untitled = string.IsNullOrEmpty(e.Username) && !HasCustomUsername(e);
            mid.Children.Add(new TextBlock
            {
                Text = name,
                FontSize = 14.5, FontWeight = FontWeights.SemiBold,
                Foreground = untitled ? Theme.B("Muted") : Theme.B("Text"),
                TextTrimming = TextTrimming.CharacterEllipsis,
                TextWrapping = TextWrapping.NoWrap
            });

            // Subtitle: the formatted username when a custom title is the main line, then the
            // notes cut by TextUtil.Ellipsis to 30, joined by " · ". With neither, the provider
            // name is used.
            string sub = "";
            if (HasCustomUsername(e) && !string.IsNullOrEmpty(e.Username)) sub = FormatEmail(e.Username);
            if (!string.IsNullOrEmpty(e.Notes))
            {
                string note = TextUtil.Ellipsis(e.Notes, 30);
                sub = (sub.Length > 0 ? sub + " · " : "") + note;
            }
            if (sub.Length == 0) sub = info.Name;
            mid.Children.Add(new TextBlock
            {
                Text = sub,
                FontSize = 12,
                Foreground = Theme.B("Muted"),
                Margin = new Thickness(0, 2, 0, 0),
                TextTrimming = TextTrimming.CharacterEllipsis,
                TextWrapping = TextWrapping.NoWrap
            });
            Grid.SetColumn(mid, 1);
            row.Children.Add(mid);

            var right = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };

            // A card shows a key badge only when a key file is stored. A blank stored name shows
            // as ".pem".
            if (!string.IsNullOrWhiteSpace(e.KeyFileBase64))
            {
                string fileDisplay = string.IsNullOrWhiteSpace(e.KeyFileName) ? ".pem" : e.KeyFileName;
                var keyBadge = new Border
                {
                    Background = Theme.BrushFrom("#281D3D"),
                    BorderBrush = Theme.BrushFrom("#6E44B8"),
                    BorderThickness = new Thickness(1),
                    CornerRadius = new CornerRadius(8),
                    Padding = new Thickness(8, 3, 8, 3),
                    Margin = new Thickness(0, 0, 8, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                    Child = new TextBlock
                    {
                        Text = fileDisplay,
                        FontFamily = new FontFamily("Cascadia Mono, Consolas, Microsoft YaHei UI"),
                        FontSize = 11,
                        Foreground = Theme.BrushFrom("#C7A3FF"),
                        MaxWidth = 110,
                        TextTrimming = TextTrimming.CharacterEllipsis
                    }
                };
                right.Children.Add(keyBadge);
            }

            if (e.Favorite)
            {
                var star = Ui.Icon(GlyphStar, 13, Theme.BrushFrom("#FFD60A"), 1.6, true);
                star.Margin = new Thickness(0, 0, 8, 0);
                right.Children.Add(star);
            }

            // The label is chosen by comparing the provider's OpenLabel with one fixed string:
            // mail-style providers get the mail label and all others the site label. The tooltip
            // shows the URL that OpenEntry will use.
            var btn = new Button
            {
                Style = Theme.S("BtnGhost"),
                Height = 28,
                FontSize = 12,
                FontWeight = FontWeights.Medium,
                Foreground = Theme.B("Text"),
                Padding = new Thickness(11, 0, 11, 0),
                Content = info.OpenLabel == "打开邮箱" ? L.T("open_mail") : L.T("open_site"),
                ToolTip = Companies.OpenUrlFor(e)
            };
            // The click is marked handled, and OpenEntry runs without selecting the card.
            btn.Click += (s, ev) => { ev.Handled = true; OpenEntry(e); };
            right.Children.Add(btn);

            var caret = Ui.Icon(GlyphChevronRight, 11, Theme.B("Muted"), 1.7);
            caret.Margin = new Thickness(6, 0, 0, 0);
            right.Children.Add(caret);
            Grid.SetColumn(right, 2);
            row.Children.Add(right);

            inner.Children.Add(row);
            card.Child = inner;

            // Hover colours apply only to unselected cards and never during an entry drag, so the
            // drag highlight set in StartDragHold stays in place.
            card.MouseEnter += (s, e2) => { if (!selected && !_isDragging) { card.Background = Theme.BrushFrom(theme.CardHoverBg); card.BorderBrush = Theme.BrushFrom("#40FFFFFF"); } };
            card.MouseLeave += (s, e2) => { if (!selected && !_isDragging) { card.Background = Theme.BrushFrom(theme.CardBg); card.BorderBrush = Theme.BrushFrom("#24FFFFFF"); } };

            // A double click cancels the pending hold from the first press and opens the editor. A
            // single press starts the 220 ms hold that may turn into a drag.
            card.MouseLeftButtonDown += (s, ev) =>
            {
                if (ev.ClickCount == 2)
                {
                    CancelDragHold();
                    _selectedId = e.Id;
                    EditEntry(e);
                }
                else
                {
                    // The start point is in _listHost space, matching the point that the MouseMove
                    // threshold check uses.
                    _dragStartPoint = ev.GetPosition(_listHost);
                    StartDragHold(card, e);
                }
            };

            // During a drag, each move may swap the card with a neighbour from the same provider.
            // While the hold is pending, moving more than 10 units cancels it.
            card.MouseMove += (s, ev) =>
            {
                if (_isDragging && ReferenceEquals(_dragCard, card))
                {
                    HandleDragMove(card, e, ev.GetPosition(_listHost).Y);
                }
                else if (_dragHoldTimer != null && ReferenceEquals(_dragCard, card)
                         && ev.LeftButton == MouseButtonState.Pressed)
                {
                    Point cur = ev.GetPosition(_listHost);
                    if (Math.Abs(cur.Y - _dragStartPoint.Y) > 10 || Math.Abs(cur.X - _dragStartPoint.X) > 10)
                        CancelDragHold();
                }
            };

            // wasDragging is read before CancelDragHold. A release that was not a drag opens the
            // detail drawer for this entry. During a double click the first release opens the
            // drawer and the second press opens the editor.
            card.MouseLeftButtonUp += (s, ev) =>
            {
                bool wasDragging = _isDragging && ReferenceEquals(_dragCard, card);
                CancelDragHold();
                if (wasDragging)
                {
                    FinishDrag(card, e);
                }
                else
                {
                    OpenDetail(e.Id);
                }
            };

            // As with provider rows, losing capture mid-drag ends the drag as if the button were
            // released.
            card.LostMouseCapture += (s, ev) =>
            {
                if (_isDragging && ReferenceEquals(_dragCard, card))
                {
                    CancelDragHold();
                    FinishDrag(card, e);
                }
            };

            // The context menu is built on each right-click, so the favourite item's label matches
            // the entry's current state.
            card.MouseRightButtonUp += (s, ev) =>
            {
                var menu = BuildCardMenu(e);
                menu.PlacementTarget = card;
                menu.IsOpen = true;
            };

            return card;
        }

        // ===================== ENTRY DRAG/SORT =====================

        private void StartDragHold(Border card, Entry entry)
        {
            // At most one entry hold timer runs at a time. Starting a new hold cancels the old
            // one.
            CancelDragHold();
            _dragCard = card;
            _dragEntry = entry;
            _dragMoved = false;
            // Fires once after 220 ms. It starts the drag only if the left button is still down
            // and _dragCard is still this card.
            _dragHoldTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(220) };
            // The drag look (selected background, accent border, drag cursor) is undone by the
            // list rebuild at the end of FinishDrag.
            _dragHoldTimer.Tick += (s, e) =>
            {
                if (_dragHoldTimer != null) { _dragHoldTimer.Stop(); _dragHoldTimer = null; }
                if (Mouse.LeftButton != MouseButtonState.Pressed) return;
                if (!ReferenceEquals(_dragCard, card)) return;

                _isDragging = true;
                card.Opacity = 0.88;
                card.Cursor = SuedeThemes.GetDragCursor();
                card.Background = Theme.BrushFrom(SuedeThemes.Current.CardSelBg);
                card.BorderBrush = Theme.BrushFrom(SuedeThemes.Current.DragAccentHex);
                card.CaptureMouse();
                Toast("上下拖动调整顺序，松开保存", GlyphSort);
            };
            _dragHoldTimer.Start();
        }

        private void CancelDragHold()
        {
            if (_dragHoldTimer != null) { _dragHoldTimer.Stop(); _dragHoldTimer = null; }
        }

        private void HandleDragMove(Border card, Entry entry, double pointerY)
        {
            // A card no longer in _listHost, for example after a rebuild, is ignored.
            int idx = _listHost.Children.IndexOf(card);
            if (idx < 0) return;

            if (idx > 0)
            {
                // Group headers are Grids, not Borders, so as-Border gives null there. A card can
                // therefore never swap past its group header or into another provider's cards.
                var prev = _listHost.Children[idx - 1] as Border;
                var prevEntry = prev != null ? prev.DataContext as Entry : null;
                // A swap happens once the pointer crosses the neighbour card's vertical midpoint,
                // one swap per move event.
                if (prevEntry != null && prevEntry.Company == entry.Company)
                {
                    Point p = prev.TranslatePoint(new Point(0, 0), _listHost);
                    if (pointerY < p.Y + prev.ActualHeight * 0.5)
                    {
                        _listHost.Children.RemoveAt(idx);
                        _listHost.Children.Insert(idx - 1, card);
                        _dragMoved = true;
                        return;
                    }
                }
            }

            // Moving down mirrors the upward rule, using the next card's midpoint and the same
            // same-provider check.
            if (idx < _listHost.Children.Count - 1)
            {
                var next = _listHost.Children[idx + 1] as Border;
                var nextEntry = next != null ? next.DataContext as Entry : null;
                if (nextEntry != null && nextEntry.Company == entry.Company)
                {
                    Point p = next.TranslatePoint(new Point(0, 0), _listHost);
                    if (pointerY > p.Y + next.ActualHeight * 0.5)
                    {
                        _listHost.Children.RemoveAt(idx);
                        _listHost.Children.Insert(idx + 1, card);
                        _dragMoved = true;
                    }
                }
            }
        }

        private void FinishDrag(Border card, Entry entry)
        {
            // As in FinishCompanyDrag, the drag flags are cleared before the capture is released,
            // so the resulting LostMouseCapture does not end the drag a second time.
            bool moved = _dragMoved;
            _isDragging = false;
            _dragMoved = false;
            _dragCard = null;
            _dragEntry = null;
            card.Opacity = 1;
            card.Cursor = Cursors.Hand;
            if (card.IsMouseCaptured) card.ReleaseMouseCapture();

            if (moved)
            {
                // SortOrder is renumbered from 1 for this provider's cards in their on-screen
                // order. Example: cards shown C, A, B become 1, 2, 3. Entries of the provider not
                // on screen keep their old SortOrder.
                int order = 1;
                foreach (UIElement child in _listHost.Children)
                {
                    var b = child as Border;
                    var en = b != null ? b.DataContext as Entry : null;
                    // Only cards of the dragged entry's provider are renumbered. Other groups keep
                    // their SortOrder even though they share _listHost.
                    if (en != null && en.Company == entry.Company)
                        en.SortOrder = order++;
                }
                _app.SaveQuiet();
                _selectedId = entry.Id;
                // The list is rebuilt from data so the new SortOrder is applied, and the dragged
                // entry becomes the selected one.
                BuildList(VisibleEntries());
                BuildDetail();
                Toast("排序已保存", GlyphCheck);
            }
            else
            {
                // Even without a move the list is rebuilt, which restores the colours the drag
                // state gave the card.
                BuildList(VisibleEntries());
            }
        }


        // ===================== DETAIL =====================

        private void BuildDetail()
        {
            // The detail panel is rebuilt from scratch on every call, reading the entry through
            // SelectedEntry. With nothing selected it shows a hint placeholder.
            _detailHost.Children.Clear();
            var e = SelectedEntry();

            if (e == null)
            {
                var ph = new StackPanel { Margin = new Thickness(0, 140, 0, 0), HorizontalAlignment = HorizontalAlignment.Center };
                ph.Children.Add(Ui.Icon(GlyphKey, 30, Theme.BrushFrom("#48484A"), 1.5));
                ph.Children.Add(new TextBlock { Text = L.T("select_hint"), FontSize = 13.5, Foreground = Theme.B("Muted"),
                    HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 12, 0, 0) });
                _detailHost.Children.Add(ph);
                return;
            }

            var info = Companies.Get(e.Company);

            var header = new Grid { Margin = new Thickness(0, 0, 0, 14) };
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // favorite toggle
            var favBtn = new Button
            {
                Style = Theme.S("BtnIcon"), Width = 30, Height = 30,
                HorizontalAlignment = HorizontalAlignment.Left,
                ToolTip = e.Favorite ? L.T("unfav") : L.T("fav"),
                Content = Ui.Icon(GlyphStar, 16,
                                  e.Favorite ? Theme.BrushFrom("#FFD60A") : Theme.B("Muted"),
                                  1.6, e.Favorite)
            };
            // The favourite button's icon and tooltip reflect the state at build time.
            // ToggleFavorite's Reload rebuilds the panel to show the new state.
            favBtn.Click += (s, evt) => ToggleFavorite(e);
            header.Children.Add(favBtn);

            var actions = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            var editBtn = new Button { Style = Theme.S("BtnSubtle"), Height = 28, FontSize = 13.5, FontWeight = FontWeights.Medium,
                Foreground = Theme.B("Gold"), Padding = new Thickness(10, 0, 10, 0), Content = L.T("edit") };
            editBtn.Click += (s, ev) => EditEntry(e);
            actions.Children.Add(editBtn);

            var closeBtn = Ui.IconButton(GlyphClose, L.T("close_detail"), 13);
            closeBtn.Width = 28; closeBtn.Height = 28;
            closeBtn.Margin = new Thickness(4, 0, 0, 0);
            closeBtn.Click += (s, ev) => CloseDetail();
            actions.Children.Add(closeBtn);
            Grid.SetColumn(actions, 1);
            header.Children.Add(actions);

            _detailHost.Children.Add(header);

            var head = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(2, 0, 0, 18) };
            var avWrap = new Grid { Cursor = Cursors.Hand, ToolTip = L.T("edit") };
            avWrap.Children.Add(Ui.EntryAvatar(e, 50));
            // Clicking the large avatar opens the same editor as the Edit button.
            avWrap.MouseLeftButtonUp += (s, ev) => EditEntry(e);
            head.Children.Add(avWrap);
            var headText = new StackPanel { Margin = new Thickness(14, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            headText.Children.Add(new TextBlock { Text = PrimaryDisplayName(e), FontSize = 18, FontWeight = FontWeights.Bold,
                Foreground = Theme.B("Text"), MaxWidth = 230, TextTrimming = TextTrimming.CharacterEllipsis });
            headText.Children.Add(new TextBlock { Text = info.Key == "other" ? L.T("other") : info.Name, FontSize = 13, Foreground = Theme.B("Muted"), Margin = new Thickness(0, 2, 0, 0) });
            head.Children.Add(headText);
            _detailHost.Children.Add(head);

            // iOS设置风信息分组：账号 / 密码 / 访问地址
            var baseRows = new List<UIElement>();

            // 账号
            baseRows.Add(IosFieldRow(L.T("account"), FormatEmail(e.Username), Theme.B("Text"), false,
                IosActionIcon(GlyphCopy, L.T("copy_acc"), () => CopyText(e.Username, L.T("account")))));

            // 密码
            var pwValue = new TextBlock { Text = string.IsNullOrEmpty(e.Password) ? L.T("not_set") : TextUtil.Mask(e.Password), FontFamily = new FontFamily("Cascadia Mono, Consolas"),
                FontSize = 14, Foreground = string.IsNullOrEmpty(e.Password) ? Theme.B("Muted") : Theme.B("Text"), TextTrimming = TextTrimming.CharacterEllipsis, VerticalAlignment = VerticalAlignment.Center };
            var pwActions = new StackPanel { Orientation = Orientation.Horizontal };
            // Created with a null action because its click handler needs pwValue and the button
            // itself, and is attached just below.
            var pwEye = IosActionIcon(GlyphEye, L.T("password"), null);
            pwEye.Click += (s, ev) =>
            {
                if (string.IsNullOrEmpty(e.Password)) return;
                // masked is true when the text currently shows the plain password (it is neither
                // the mask nor the not-set text). Then the mask is put back. Otherwise the
                // password is revealed and the eye-off icon is shown.
                bool masked = pwValue.Text != TextUtil.Mask(e.Password) && pwValue.Text != L.T("not_set");
                if (masked) { pwValue.Text = TextUtil.Mask(e.Password);
                    pwEye.Content = Ui.Icon(GlyphEye, 15, Theme.B("Muted"), 1.6); }
                else { pwValue.Text = e.Password;
                    pwEye.Content = Ui.Icon(GlyphEyeOff, 15, Theme.B("Gold"), 1.6); }
            };
            var pwCopy = IosActionIcon(GlyphCopy, L.T("copy_pw"), () => CopyText(e.Password, L.T("password")));
            pwActions.Children.Add(pwEye);
            pwActions.Children.Add(pwCopy);
            baseRows.Add(IosCustomRow(L.T("password"), pwValue, pwActions));

            // 访问地址
            string host = Companies.OpenUrlFor(e);
            // The address row appears only when Companies.OpenUrlFor gives a non-empty URL. Both
            // the text and the icon go through OpenEntry.
            if (!string.IsNullOrEmpty(host))
            {
                var hostText = new TextBlock { Text = host, FontSize = 13, Foreground = Theme.B("Gold"), TextTrimming = TextTrimming.CharacterEllipsis,
                    Cursor = Cursors.Hand, VerticalAlignment = VerticalAlignment.Center };
                hostText.MouseLeftButtonUp += (s, ev) => OpenEntry(e);
                var openBtn = IosActionIcon(GlyphOpenExternal, L.T("open_url"), () => OpenEntry(e));
                baseRows.Add(IosCustomRow(L.T("url"), hostText, openBtn));
            }

            _detailHost.Children.Add(IosInsetGroup(baseRows));

            // PEM Key file section
            var keyCard = new Border
            {
                Background = !string.IsNullOrWhiteSpace(e.KeyFileBase64) ? Theme.BrushFrom("#1F192B") : Theme.B("Card"),
                BorderBrush = !string.IsNullOrWhiteSpace(e.KeyFileBase64) ? Theme.BrushFrom("#8E5CE6") : Theme.BrushFrom("#2A2E3D"),
                BorderThickness = new Thickness(!string.IsNullOrWhiteSpace(e.KeyFileBase64) ? 1.3 : 1),
                CornerRadius = new CornerRadius(13),
                Padding = new Thickness(14, 12, 12, 12),
                Margin = new Thickness(0, 12, 0, 0)
            };
            var keyGrid = new Grid();
            keyGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            keyGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var keyLeft = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            keyLeft.Children.Add(new TextBlock
            {
                Text = L.T("pem_label"),
                FontSize = 11,
                FontWeight = FontWeights.SemiBold,
                Foreground = !string.IsNullOrWhiteSpace(e.KeyFileBase64) ? Theme.BrushFrom("#C7A3FF") : Theme.B("Muted")
            });

            if (!string.IsNullOrWhiteSpace(e.KeyFileBase64))
            {
                string fileName = string.IsNullOrWhiteSpace(e.KeyFileName) ? "key.pem" : e.KeyFileName;
                // The size is estimated from the Base64 length as length*3/4, ignoring padding.
                // Example: 1368 characters show as about 1026 bytes.
                int estBytes = e.KeyFileBase64.Length * 3 / 4;
                keyLeft.Children.Add(new TextBlock
                {
                    Text = fileName + " (" + Ui.HumanBytes(estBytes) + ")",
                    FontFamily = new FontFamily("Cascadia Mono, Consolas, Microsoft YaHei UI"),
                    FontSize = 13,
                    FontWeight = FontWeights.SemiBold,
                    Foreground = Theme.B("Text"),
                    TextTrimming = TextTrimming.CharacterEllipsis,
                    Margin = new Thickness(0, 3, 8, 0)
                });

                var keyActions = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
                // Copy, export and replace are offered only when a key file is stored. With none
                // stored, only the upload button below is shown.
                keyActions.Children.Add(IosActionIcon(GlyphCopy, L.T("pem_copy_tip"), () => CopyKeyFileText(e)));
                keyActions.Children.Add(IosActionIcon(GlyphDownload, L.T("pem_export_tip"), () => ExportKeyFile(e)));
                keyActions.Children.Add(IosActionIcon(GlyphUpload, L.T("pem_replace_tip"), () => AttachKeyFileDirect(e)));

                Grid.SetColumn(keyActions, 1);
                keyGrid.Children.Add(keyActions);
            }
            else
            {
                keyLeft.Children.Add(new TextBlock
                {
                    Text = L.T("pem_not_uploaded"),
                    FontSize = 12.5,
                    Foreground = Theme.B("Muted"),
                    Margin = new Thickness(0, 3, 8, 0)
                });

                var uploadBtn = new Button
                {
                    Style = Theme.S("BtnGhost"),
                    Height = 28,
                    FontSize = 11.5,
                    Padding = new Thickness(11, 0, 11, 0),
                    Foreground = Theme.BrushFrom("#C7A3FF"),
                    Content = L.T("pem_upload"),
                    ToolTip = L.T("pem_upload_tip"),
                    VerticalAlignment = VerticalAlignment.Center
                };
                uploadBtn.Click += (s, ev) => AttachKeyFileDirect(e);
                Grid.SetColumn(uploadBtn, 1);
                keyGrid.Children.Add(uploadBtn);
            }

            keyGrid.Children.Add(keyLeft);
            keyCard.Child = keyGrid;
            _detailHost.Children.Add(keyCard);

            // 电话 / 恢复邮箱 / 住址（有内容才显示）
            var infoRows = new List<UIElement>();
            // Each contact row is added only when its field is non-blank. Phone, recovery e-mail
            // and address are masked by the current display mode, and their copy buttons always
            // copy the raw value.
            if (!string.IsNullOrWhiteSpace(e.Phone))
                infoRows.Add(IosFieldRow(L.T("phone"), FormatPhone(e.Phone), Theme.B("Text"), false,
                    IosActionIcon(GlyphCopy, L.T("phone"), () => CopyText(e.Phone, L.T("phone")))));
            if (!string.IsNullOrWhiteSpace(e.RecoveryEmail))
                infoRows.Add(IosFieldRow(L.T("recovery"), FormatEmail(e.RecoveryEmail), Theme.B("Text"), false,
                    IosActionIcon(GlyphCopy, L.T("recovery"), () => CopyText(e.RecoveryEmail, L.T("recovery")))));
            if (!string.IsNullOrWhiteSpace(e.Address))
                infoRows.Add(IosFieldRow(L.T("address"), FormatAddress(e.Address), Theme.B("Text"), true,
                    IosActionIcon(GlyphCopy, L.T("address"), () => CopyText(e.Address, L.T("address")))));
            // Notes are shown trimmed and never masked, with no copy button.
            if (!string.IsNullOrWhiteSpace(e.Notes))
                infoRows.Add(IosFieldRow(L.T("notes"), e.Notes.Trim(), Theme.B("Sub"), true, null));
            if (!string.IsNullOrWhiteSpace(e.Tags))
            {
                var tagPanel = new WrapPanel { Margin = new Thickness(0, 2, 0, 0) };
                // Tags are split on ASCII comma, full-width comma and space, with empty pieces
                // dropped. Example: "work, vpn" gives two chips.
                foreach (string tg in e.Tags.Split(new[] { ',', '，', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    tagPanel.Children.Add(new Border { Background = Theme.B("Card2"), CornerRadius = new CornerRadius(6),
                        Padding = new Thickness(8, 2, 8, 2), Margin = new Thickness(0, 0, 6, 4),
                        Child = new TextBlock { Text = tg.Trim(), FontSize = 11.5, Foreground = Theme.B("Sub") } });
                infoRows.Add(IosCustomRow(L.T("tags"), tagPanel, null));
            }
            // The info group is added only when at least one row exists, so an entry without extra
            // details shows no empty box.
            if (infoRows.Count > 0)
            {
                var group = IosInsetGroup(infoRows);
                group.Margin = new Thickness(0, 14, 0, 0);
                _detailHost.Children.Add(group);
            }

            // 操作分组
            var actionRows = new List<UIElement>();
            // The open action is labelled with the provider's own OpenLabel. Delete goes through
            // DeleteEntry's confirmation.
            actionRows.Add(IosActionRow(info.OpenLabel, "#0A84FF", () => OpenEntry(e)));
            actionRows.Add(IosActionRow(L.T("delete_acc"), "#FF453A", () => DeleteEntry(e)));
            var actionsGroup = IosInsetGroup(actionRows);
            actionsGroup.Margin = new Thickness(0, 14, 0, 0);
            _detailHost.Children.Add(actionsGroup);

            var meta = new TextBlock { Text = L.T("last_mod", TextUtil.Full(e.UpdatedAt)), FontSize = 11.5,
                Foreground = Theme.B("Muted"), HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 14, 0, 0) };
            _detailHost.Children.Add(meta);
        }

        // ---- IOS STYLED DETAIL COMPONENTS ----

        private static Border IosInsetGroup(List<UIElement> rows)
        {
            // A thin divider goes between rows but not after the last one, so a one-row group has
            // no divider.
            var stack = new StackPanel();
            for (int i = 0; i < rows.Count; i++)
            {
                stack.Children.Add(rows[i]);
                if (i < rows.Count - 1)
                {
                    stack.Children.Add(new Border
                    {
                        Height = 0.8, Background = Theme.BrushFrom("#2C2C2E"),
                        Margin = new Thickness(14, 0, 0, 0)
                    });
                }
            }
            return new Border
            {
                Background = Theme.B("Card"), BorderBrush = Theme.B("LineSoft"),
                BorderThickness = new Thickness(0.8), CornerRadius = new CornerRadius(12),
                ClipToBounds = true, Child = stack
            };
        }

        private static UIElement IosFieldRow(string label, string value, Brush fg, bool wrap,
                                             UIElement trailing)
        {
            // wrap true lets long values such as addresses and notes wrap fully. Otherwise the
            // text stays on one line and ends in an ellipsis.
            var tb = new TextBlock
            {
                Text = value, FontSize = 13.5, Foreground = fg,
                TextWrapping = wrap ? TextWrapping.Wrap : TextWrapping.NoWrap,
                TextTrimming = wrap ? TextTrimming.None : TextTrimming.CharacterEllipsis,
                VerticalAlignment = VerticalAlignment.Center
            };
            return IosCustomRow(label, tb, trailing);
        }

        private static UIElement IosCustomRow(string label, UIElement content, UIElement trailing)
        {
            // The trailing element is optional. Without it the label and content take the whole
            // row.
            var grid = new Grid { Margin = new Thickness(14, 10, 10, 10) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var left = new StackPanel { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 8, 0) };
            left.Children.Add(new TextBlock { Text = label, FontSize = 11.5, Foreground = Theme.B("Muted"), Margin = new Thickness(0, 0, 0, 3) });
            left.Children.Add(content);
            grid.Children.Add(left);

            if (trailing != null)
            {
                Grid.SetColumn(trailing, 1);
                grid.Children.Add(trailing);
            }
            return grid;
        }

        private static Button IosActionIcon(string iconData, string tooltip, Action onClick)
        {
            var btn = new Button
            {
                Style = Theme.S("BtnIcon"), Width = 30, Height = 30, ToolTip = tooltip,
                VerticalAlignment = VerticalAlignment.Center,
                Content = Ui.Icon(iconData, 15, Theme.BrushFrom("#0A84FF"), 1.6)
            };
            // A null action leaves the button without a handler so the caller can attach its own,
            // as the password eye does.
            if (onClick != null) btn.Click += (s, e) => onClick();
            return btn;
        }

        private static UIElement IosActionRow(string text, string colorHex, Action onClick)
        {
            var row = new Border
            {
                Background = Brushes.Transparent,
                Padding = new Thickness(14, 12, 14, 12),
                Cursor = Cursors.Hand,
                Child = new TextBlock
                {
                    Text = text, FontSize = 14, FontWeight = FontWeights.Medium,
                    Foreground = Theme.BrushFrom(colorHex),
                    HorizontalAlignment = HorizontalAlignment.Center
                }
            };
            row.MouseEnter += (s, e) => row.Background = Theme.BrushFrom("#2C2C2E");
            row.MouseLeave += (s, e) => row.Background = Brushes.Transparent;
            // onClick is called without a null check, so every caller must pass an action.
            row.MouseLeftButtonUp += (s, e) => onClick();
            return row;
        }

        // ===================== CARD MENU =====================

        private ContextMenu BuildCardMenu(Entry e)
        {
            // Each item calls the same method as the matching button in the card or detail panel.
            // The favourite label is chosen from the entry's current state.
            var menu = new ContextMenu
            {
                Background = Theme.BrushFrom("#2C2C2E"),
                BorderBrush = Theme.BrushFrom("#38383A"),
                Foreground = Theme.B("Text"),
                Padding = new Thickness(4),
                HasDropShadow = true,
                Items =
                {
                    MenuItem("打开", (s, ev) => OpenEntry(e)),
                    MenuItem("复制账号", (s, ev) => CopyText(e.Username, "账号")),
                    MenuItem("复制密码", (s, ev) => CopyText(e.Password, "密码")),
                    MenuItem(e.Favorite ? "取消收藏" : "收藏", (s, ev) => ToggleFavorite(e)),
                    new Separator(),
                    MenuItem("编辑", (s, ev) => EditEntry(e)),
                    MenuItem("删除", (s, ev) => DeleteEntry(e))
                }
            };
            return menu;
        }

        /// <summary>
        /// Helper with the same name as the WPF MenuItem type. Inside it, new MenuItem refers to
        /// the control class.
        /// </summary>
        private MenuItem MenuItem(string header, RoutedEventHandler click)
        {
            var mi = new MenuItem { Header = header, FontSize = 12.5, Padding = new Thickness(10, 5, 18, 5) };
            mi.Click += click;
            return mi;
        }

        // ===================== EMPTY STATE =====================

        private UIElement BuildEmpty()
        {
            var box = new StackPanel { Width = 300 };
            var badge = new Border
            {
                Width = 56, Height = 56, CornerRadius = new CornerRadius(14),
                Background = Theme.BrushFrom("#1C1C1E"),
                HorizontalAlignment = HorizontalAlignment.Center
            };
            string title, sub;
            // The message depends on the case, in this order: an active search first, then the
            // Keys view, Favourites, a single provider, and finally a vault with no entries at
            // all. Every case shows a button that opens NewEntry.
            if (_query.Length > 0)
            {
                badge.Child = Ui.Icon(GlyphSearch, 24, "Muted", 1.5);
                title = "没有匹配的账号";
                sub = "换个关键词试试，或清空搜索";
            }
            else if (_filter.Kind == FilterKind.Keys)
            {
                badge.Child = Ui.Icon(GlyphKey, 24, Theme.BrushFrom("#C7A3FF"), 1.6);
                title = L.T("nav_keys");
                sub = L.T("pem_upload_tip");
            }
            else if (_filter.Kind == FilterKind.Favorites)
            {
                badge.Child = Ui.Icon(GlyphStar, 24, Theme.BrushFrom("#FFD60A"), 1.6, true);
                title = L.T("nav_favorites");
                sub = L.T("fav_sub", 0);
            }
            else if (_filter.Kind == FilterKind.Company)
            {
                var info = Companies.Get(_filter.CompanyKey);
                badge.Child = Ui.CompanyLogo(info.Key, 36);
                badge.Background = Brushes.Transparent;
                title = "还没有 " + info.Name + " 账号";
                sub = "点左侧「新建」或「导入」添加账号";
            }
            else
            {
                badge.Child = Ui.Icon(GlyphKey, 24, "Muted", 1.5);
                title = "还没有账号";
                sub = "点左侧「新建」或「导入」添加你的第一个账号";
            }
            box.Children.Add(badge);
            box.Children.Add(new TextBlock { Text = title, FontSize = 16, FontWeight = FontWeights.SemiBold,
                Foreground = Theme.B("Text"), HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 14, 0, 0) });
            box.Children.Add(new TextBlock { Text = sub, FontSize = 12.5, Foreground = Theme.B("Muted"),
                TextWrapping = TextWrapping.Wrap, TextAlignment = TextAlignment.Center, Margin = new Thickness(0, 6, 0, 0) });
            var btn = Ui.BtnText("BtnPrimary", "新建账号", GlyphAdd);
            btn.HorizontalAlignment = HorizontalAlignment.Center;
            btn.Margin = new Thickness(0, 16, 0, 0);
            btn.Click += (s, e) => NewEntry();
            box.Children.Add(btn);
            return box;
        }

        // ===================== ACTIONS =====================

        private void ToggleFavorite(Entry e)
        {
            // Changed in place on the entry, then saved. Reload refreshes the Favourites count
            // and, in the Favourites view, drops an unstarred entry from the list.
            e.Favorite = !e.Favorite;
            _app.SaveQuiet();
            Reload();
            Toast(e.Favorite ? "已加入收藏" : "已取消收藏", GlyphStar);
        }

        private void QuickImport()
        {
            // Every returned entry is added only when the dialog returns true with a non-empty
            // result.
            var dlg = new QuickImportWindow(_doc);
            var ok = ShowModal(dlg);
            if (ok == true && dlg.Result != null && dlg.Result.Count > 0)
            {
                foreach (var e in dlg.Result) _doc.Entries.Add(e);
                // The first imported entry is selected, and the view switches to All so every
                // imported entry is visible whichever provider it belongs to.
                _selectedId = dlg.Result[0].Id;
                _filter = new Filter(FilterKind.All, null);
                _app.SaveQuiet();
                Reload();
                Toast("已一键导入 " + dlg.Result.Count + " 个账号", GlyphCheck);
            }
        }

        private void NewEntry()
        {
            // In a provider view, that provider is passed to the editor as the default. Elsewhere
            // no default is passed.
            var def = _filter.Kind == FilterKind.Company ? _filter.CompanyKey : null;
            var dlg = new EntryEditorWindow(_doc, null, def);
            var ok = ShowModal(dlg);
            if (ok == true && dlg.Result != null)
            {
                _doc.Entries.Add(dlg.Result);
                _selectedId = dlg.Result.Id;
                _app.SaveQuiet();
                // If the new entry belongs to a different provider than the one shown, the view
                // switches to All so the new entry is visible.
                if (_filter.Kind == FilterKind.Company && _filter.CompanyKey != dlg.Result.Company)
                    _filter = new Filter(FilterKind.All, null);
                Reload();
                Toast("已保存到 " + Companies.NameOf(dlg.Result.Company), GlyphCheck);
            }
        }

        private void EditEntry(Entry e)
        {
            // The existing entry is passed to the editor and no result is copied back here. On OK
            // this method only selects the entry, saves and reloads.
            var dlg = new EntryEditorWindow(_doc, e, e.Company);
            var ok = ShowModal(dlg);
            if (ok == true)
            {
                _selectedId = e.Id;
                _app.SaveQuiet();
                Reload();
                Toast("修改已保存", GlyphCheck);
            }
        }

        private void DeleteEntry(Entry e)
        {
            // Removal happens only after confirmation. A cancelled dialog leaves the document
            // unchanged.
            var confirmed = ConfirmWindow.Ask(this, "删除这个账号？",
                Companies.NameOf(e.Company) + " 账号「" + PrimaryDisplayName(e) + "」将从本地保险箱中永久移除。",
                "删除", true);
            if (!confirmed) return;
            _doc.Entries.Remove(e);
            // Clearing the selection lets EnsureSelection in Reload close the drawer, and Reload
            // also falls back to All if this was the provider's last entry.
            if (_selectedId == e.Id) _selectedId = null;
            _app.SaveQuiet();
            Reload();
            Toast("已删除", GlyphTrash);
        }

        private void OpenEntry(Entry e)
        {
            // The URL comes from Companies.OpenUrlFor. An entry without one gets an info toast
            // instead of an error.
            string url = Companies.OpenUrlFor(e);
            if (string.IsNullOrEmpty(url))
            {
                Toast("这个账号还没有访问地址，点「编辑」补上", GlyphInfo);
                return;
            }
            OpenUrl(url);
        }

        private void OpenUrl(string url)
        {
            // UrlHelper.IsValid is checked first. The browser is then started with
            // UrlHelper.Normalize's form, while the toast shows only the host.
            if (!UrlHelper.IsValid(url))
            {
                Toast("网址格式不正确", GlyphAlert);
                return;
            }
            try
            {
                // UseShellExecute true hands the URL to the system's default handler instead of
                // starting it as an executable path.
                Process.Start(new ProcessStartInfo(UrlHelper.Normalize(url)) { UseShellExecute = true });
                Toast("已在浏览器打开 " + UrlHelper.Host(url), GlyphOpenExternal);
            }
            catch (Exception ex)
            {
                // Failures to launch are logged and shown as a toast, never thrown to the caller.
                _app.Log(ex);
                Toast("打开失败：" + ex.Message, GlyphAlert);
            }
        }

        private void AttachKeyFileDirect(Entry e)
        {
            var dialog = new OpenFileDialog
            {
                Title = "选择密钥文件 (.pem / .key / .ppk)",
                Filter = "密钥与证书文件|*.pem;*.key;*.ppk;*.crt;*.cer;*.p12;*.pfx;*.pub;*.txt|所有文件|*.*"
            };
            if (dialog.ShowDialog(this) != true) return;
            try
            {
                var fi = new FileInfo(dialog.FileName);
                // The 2 MB limit (2,097,152 bytes) is checked on the file size before the file is
                // read, so an oversized file is never loaded.
                if (fi.Length > 2 * 1024 * 1024)
                {
                    Toast("密钥文件过大（最大支持 2 MB）", GlyphAlert);
                    return;
                }

                e.KeyFileName = fi.Name;
                // The file is stored as Base64 inside the entry, together with its name, and
                // UpdatedAt is moved so the entry sorts as recently changed.
                e.KeyFileBase64 = Convert.ToBase64String(File.ReadAllBytes(dialog.FileName));
                e.UpdatedAt = DateTime.Now;
                _app.SaveQuiet();
                // Only the detail panel is rebuilt here. The card's key badge and the Keys count
                // change on the next list or Reload.
                BuildDetail();

                Toast("已加密保存密钥文件：" + fi.Name, GlyphKey);
            }
            catch (Exception ex)
            {
                _app.Log(ex);
                Toast("导入密钥文件失败：" + ex.Message, GlyphAlert);
            }
        }

        private void CopyKeyFileText(Entry e)
        {
            // Nothing happens when no key file is stored. The UI offers this action only when one
            // exists.
            if (string.IsNullOrWhiteSpace(e.KeyFileBase64)) return;
            try
            {
                // The stored bytes are decoded as UTF-8 text and copied through CopyText, so the
                // clipboard-clear rule applies here too. The catch handles Base64 that fails to
                // decode.
                byte[] data = Convert.FromBase64String(e.KeyFileBase64);
                string text = Encoding.UTF8.GetString(data);
                CopyText(text, "密钥文本");
            }
            catch (Exception ex)
            {
                _app.Log(ex);
                Toast("无法以文本复制该密钥文件", GlyphAlert);
            }
        }

        private void ExportKeyFile(Entry e)
        {
            // The default file name is the stored name, or "key.pem" when it is blank. The decoded
            // bytes are written unchanged.
            if (string.IsNullOrWhiteSpace(e.KeyFileBase64)) return;
            var dialog = new SaveFileDialog
            {
                Title = "导出密钥文件",
                FileName = string.IsNullOrWhiteSpace(e.KeyFileName) ? "key.pem" : e.KeyFileName,
                Filter = "密钥文件 (*.pem;*.key;*.ppk)|*.pem;*.key;*.ppk|所有文件 (*.*)|*.*"
            };
            if (dialog.ShowDialog(this) != true) return;
            try
            {
                byte[] data = Convert.FromBase64String(e.KeyFileBase64);
                File.WriteAllBytes(dialog.FileName, data);
                Toast("密钥文件已导出", GlyphDownload);
            }
            catch (Exception ex)
            {
                _app.Log(ex);
                Toast("导出失败：" + ex.Message, GlyphAlert);
            }
        }

        private void CopyText(string text, string label)
        {
            // Empty text gives an info toast naming the label, and the clipboard is left
            // untouched.
            if (string.IsNullOrEmpty(text))
            {
                Toast("没有可复制的" + label, GlyphInfo);
                return;
            }
            // Clipboard.SetText can throw when another process holds the clipboard. The error is
            // logged and reported, and no clear is scheduled.
            try { Clipboard.SetText(text); }
            catch (Exception ex)
            {
                _app.Log(ex);
                Toast("复制失败：" + ex.Message, GlyphAlert);
                return;
            }
            // ClipboardClearSeconds of 0 or less turns automatic clearing off. A positive value
            // schedules a clear after that many seconds and says so in the toast.
            int sec = _doc.Settings.ClipboardClearSeconds;
            if (sec > 0)
            {
                ScheduleClipboardClear(text, sec);
                Toast(label + "已复制 · " + sec + " 秒后清除", GlyphCopy);
            }
            else
            {
                Toast(label + "已复制", GlyphCopy);
            }
        }

        private void ScheduleClipboardClear(string text, int seconds)
        {
            // Any earlier clear timer is stopped, so only the latest copy is cleared, after its
            // own delay.
            if (_clipTimer != null) _clipTimer.Stop();
            _clipText = text;
            _clipTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(seconds) };
            _clipTimer.Tick += (s, e) =>
            {
                _clipTimer.Stop();
                try
                {
                    // The clipboard is cleared only if it still holds exactly the copied text, so
                    // anything copied since then is kept. Clipboard errors at this point are
                    // ignored.
                    if (Clipboard.ContainsText() && Clipboard.GetText() == _clipText)
                        Clipboard.Clear();
                }
                catch (Exception) { /* ignore */ }
            };
            _clipTimer.Start();
        }

        private void OpenSettings()
        {
            // Settings need the document. Nothing happens when it is missing.
            if (_doc == null) return;
            var dlg = new SettingsWindow(_doc);
            ShowModal(dlg);
            // A language change rebuilds the whole UI so every label is created again, and the
            // saved query is put back afterwards.
            if (IsLoaded && dlg.LanguageChanged)
            {
                string savedQuery = _query;
                BuildUi();
                if (!string.IsNullOrEmpty(savedQuery)) _search.Text = savedQuery;
            }
            // Reload always runs after the dialog while the window is loaded, because settings
            // such as clipboard time or display options may have changed.
            if (IsLoaded) Reload();
        }

        // ===================== MODAL WRAPPER =====================

        private bool? ShowModal(Window dlg)
        {
            // A black overlay at alpha 184 of 255 is added over both root rows and fades in over
            // 140 ms while the dialog is open.
            var dim = new Border { Background = new SolidColorBrush(Color.FromArgb(184, 0, 0, 0)), Opacity = 0 };
            Grid.SetRowSpan(dim, 2);
            ((Grid)Content).Children.Add(dim);
            dim.BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(140)));
            // The try/finally removes the overlay even if the dialog throws. The dialog's own
            // result is returned unchanged.
            try
            {
                dlg.Owner = this;
                dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                return dlg.ShowDialog();
            }
            finally
            {
                ((Grid)Content).Children.Remove(dim);
            }
        }

        // ===================== TOAST =====================

        private void Toast(string message, string iconData)
        {
            // A new toast replaces the current one right away. The old timer is stopped so it
            // cannot fade the new toast.
            if (_toastTimer != null) _toastTimer.Stop();
            _toastHost.Children.Clear();

            var toast = new Border
            {
                Background = Theme.BrushFrom("#F21C222B"),
                BorderBrush = Theme.BrushFrom("#38FFFFFF"),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(18),
                Padding = new Thickness(14, 8, 16, 8),
                Margin = new Thickness(0, 0, 0, 6),
                Opacity = 0,
                RenderTransform = new TranslateTransform(0, 8),
                Effect = new DropShadowEffect { Color = Colors.Black, BlurRadius = 18, ShadowDepth = 6, Direction = 270, Opacity = 0.38 }
            };
            var sp = new StackPanel { Orientation = Orientation.Horizontal };
            var ico = Ui.Icon(iconData, 14, Theme.BrushFrom("#7CC4E8"), 1.7);
            ico.Margin = new Thickness(0, 0, 8, 0);
            sp.Children.Add(ico);
            sp.Children.Add(new TextBlock { Text = message, FontSize = 12.5, FontWeight = FontWeights.Medium,
                Foreground = Brushes.White, VerticalAlignment = VerticalAlignment.Center });
            toast.Child = sp;
            _toastHost.Children.Add(toast);

            // The toast fades in over 140 ms while sliding up 8 units over 180 ms.
            toast.BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(140)));
            var slide = new DoubleAnimation(8, 0, TimeSpan.FromMilliseconds(180)) { EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut } };
            ((TranslateTransform)toast.RenderTransform).BeginAnimation(TranslateTransform.YProperty, slide);

            // After 2200 ms the toast fades out over 200 ms, then removes itself, so each toast is
            // visible for about 2.4 seconds in total.
            _toastTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(2200) };
            _toastTimer.Tick += (s, e) =>
            {
                _toastTimer.Stop();
                var fade = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(200));
                // The toast removes only itself, so a newer toast already in the host is not
                // removed.
                fade.Completed += (a, b) => _toastHost.Children.Remove(toast);
                toast.BeginAnimation(OpacityProperty, fade);
            };
            _toastTimer.Start();
        }

        // ===================== SMOKE TEST =====================

        internal string SmokeTest()
        {
            // Self-check run against the live document. It returns "errors=N" followed by any
            // exception text.
            var sb = new StringBuilder();
            int errors = 0;
            var added = new List<Entry>();
            try
            {
                // Adds 60 test entries cycling through Companies.All. Every 7th has an empty
                // password and every 3rd gets multi-line notes with special characters.
                for (int i = 0; i < 60; i++)
                {
                    var e = new Entry
                    {
                        Company = Companies.All[i % Companies.All.Length].Key,
                        Username = "user" + i + "@example.com",
                        Password = (i % 7 == 0) ? "" : "Pw" + i + "!abcXYZ",
                        Url = Companies.DefaultUrlFor(Companies.All[i % Companies.All.Length].Key, i % 3),
                        Notes = (i % 3 == 0) ? "多行备注\n第二行 <tag> & quotes" : "",
                        Title = "user" + i + "@example.com"
                    };
                    _doc.Entries.Add(e); added.Add(e);
                }
                Reload();
                foreach (var info in Companies.All)
                {
                    // For each provider, the visible count under that provider's filter (empty
                    // query) must equal CountOf for that provider, otherwise an error is counted.
                    _filter = new Filter(FilterKind.Company, info.Key);
                    Reload();
                    var visible = VisibleEntries();
                    // This comparison relies on _query being empty here, because VisibleEntries
                    // also applies the search text.
                    if (visible.Count != _doc.CountOf(info.Key)) errors++;
                }
                _filter = new Filter(FilterKind.All, null);
                _query = "example";
                Reload();
                _query = "不存在的关键字";
                Reload();
                _query = "";
                Reload();
                _app.SaveQuiet();

                // After saving, the vault is loaded again from the store with the master password.
                // A different entry count counts as an error.
                var reload = _app.Store.Load(_app.MasterPassword);
                if (reload.Entries.Count != _doc.Entries.Count) errors++;

                // The test entries are removed and the document saved again, so the vault returns
                // to its earlier contents.
                foreach (var e in added) _doc.Entries.Remove(e);
                _app.SaveQuiet();
                Reload();
            }
            catch (Exception ex)
            {
                errors++;
                sb.AppendLine(ex.ToString());
                // A failed run removes its test entries too, so they are not left in the vault.
                foreach (var e in added) _doc.Entries.Remove(e);
                _app.SaveQuiet();
            }
            return "errors=" + errors + Environment.NewLine + sb;
        }

        // ===================== KEYBOARD =====================

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // inText records whether a text or password box has focus. It only affects the last
            // Escape step.
            bool ctrl = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            var focused = Keyboard.FocusedElement;
            bool inText = focused is TextBox || focused is PasswordBox;

            // Ctrl+N, Ctrl+F and Ctrl+L are marked handled so the focused control does not also
            // act on them.
            if (ctrl && e.Key == Key.N) { NewEntry(); e.Handled = true; return; }

            if (ctrl && e.Key == Key.F)
            {
                // Ctrl+F does nothing while no search box exists, and the key is still marked
                // handled.
                if (_search != null) { _search.Box.Focus(); _search.Box.SelectAll(); }
                e.Handled = true; return;
            }

            if (ctrl && e.Key == Key.L) { _app.Lock(); e.Handled = true; return; }

            // Escape works in steps: close the drawer first, otherwise clear a non-empty search,
            // otherwise drop focus unless a text box has it. Escape is never marked handled.
            if (e.Key == Key.Escape)
            {
                if (_detailOpen) { CloseDetail(); return; }
                if (_search != null && _search.Text.Length > 0) { _search.Text = ""; _search.Box.Focus(); return; }
                if (!inText) Keyboard.ClearFocus();
                return;
            }
        }

        private void FadeIn()
        {
            // Fades the window in over 180 ms with an ease-out curve. The constructor calls this
            // from Loaded.
            var a = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(180));
            a.EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut };
            BeginAnimation(OpacityProperty, a);
        }
    }
}

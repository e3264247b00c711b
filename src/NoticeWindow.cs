/*
 * Shows a modal notice dialog with an icon, a title, a wrapped message and a single dismiss
 * button. The static Show builds the window, attaches it to an owner when one is given, and blocks
 * in ShowDialog until the user dismisses it. The constructor assembles the whole visual tree in
 * code.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace Vault
{
    #region NoticeWindow
    public class NoticeWindow : VaultWindow
    {
        /// <summary>
        /// When owner is null, the window keeps the placement chosen in the constructor.
        /// </summary>
        public static void Show(Window owner, string title, string message, string okText)
        {
            NoticeWindow w = new NoticeWindow(title, message, okText);
            if (owner != null)
            {
                w.Owner = owner;
                w.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            w.ShowDialog();
        }

        public NoticeWindow(string title, string message, string okText)
            : base(false)
        {
            Title = title;
            Width = 440;
            // The width is fixed and the height follows the content, so long messages grow the
            // window downward instead of being cut off.
            SizeToContent = SizeToContent.Height;
            // Owner is normally unset while the constructor runs, so this usually picks
            // centre-screen; Show sets Owner afterwards and switches to CenterOwner.
            WindowStartupLocation = Owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
            ResizeMode = ResizeMode.NoResize;

            Border body = new Border();
            body.Background = Theme.B("Bg");
            body.BorderBrush = Theme.B("Line");
            body.BorderThickness = new Thickness(1);
            body.CornerRadius = new CornerRadius(12);
            body.Padding = new Thickness(24, 22, 24, 20);
            Content = body;

            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // The auto column holds the icon, and the star column takes the remaining width so the
            // message can wrap.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            Border iconBubble = new Border();
            iconBubble.Width = 38; iconBubble.Height = 38;
            iconBubble.CornerRadius = new CornerRadius(11);
            iconBubble.Background = Theme.B("GoldTint");
            iconBubble.VerticalAlignment = VerticalAlignment.Top;
            iconBubble.Margin = new Thickness(0, 2, 14, 0);
            iconBubble.Child = Ui.Icon(Ico.Info, 19, "Gold", 1.5);
            grid.Children.Add(iconBubble);

            StackPanel content = new StackPanel();
            TextBlock titleBlock = new TextBlock();
            titleBlock.Text = title;
            titleBlock.FontSize = 15;
            titleBlock.FontWeight = FontWeights.SemiBold;
            titleBlock.Foreground = Theme.B("Text");
            content.Children.Add(titleBlock);

            TextBlock messageBlock = new TextBlock();
            messageBlock.Text = message;
            messageBlock.FontSize = 12.5;
            messageBlock.Foreground = Theme.B("Sub");
            messageBlock.TextWrapping = TextWrapping.Wrap;
            messageBlock.LineHeight = 21;
            messageBlock.Margin = new Thickness(0, 8, 0, 0);
            content.Children.Add(messageBlock);

            // A null okText falls back to a built-in Chinese label.
            Button ok = new Button { Style = Theme.S("BtnGhost"), Content = new TextBlock { Text = okText ?? "知道了", FontSize = 13 } };
            ok.HorizontalAlignment = HorizontalAlignment.Right;
            ok.Margin = new Thickness(0, 18, 0, 0);
            ok.Padding = new Thickness(22, 0, 22, 0);
            ok.Click += (s, e) => Close();
            content.Children.Add(ok);

            // Places the text stack in the second column, beside the icon.
            Grid.SetColumn(content, 1);
            grid.Children.Add(content);
            body.Child = grid;
            // PreviewKeyDown tunnels, so Escape or Enter closes the dialog before the focused
            // button handles the key.
            PreviewKeyDown += (object s, KeyEventArgs e) =>
            {
                if (e.Key == Key.Escape || e.Key == Key.Return) Close();
            };
            // Focus moves to the button once the window has loaded, so keyboard input lands in the
            // dialog at once.
            Loaded += (s, e) => ok.Focus();
        }
    }
    #endregion
}

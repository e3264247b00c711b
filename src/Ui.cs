/*
 * Small visual building blocks shared by the windows: the app mark, provider and entry badges,
 * line icons drawn from the 24-unit path data in Ico, icon and text buttons, the glass panels,
 * a theme-aware shadow, the drawer's spring-in animation and a byte-count formatter.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using WpfPath = System.Windows.Shapes.Path;

namespace Vault
{
    public static class Ui
    {
        public static FrameworkElement Logo(double size)
        {
            return Badge(size, Theme.B("GoldTint"), Theme.B("Gold"), Icon(Ico.Shield, size * 0.66, "Gold", 1.5));
        }

        public static UIElement AllLogo(double size)
        {
            return Badge(size, Theme.B("Card2"), Theme.B("Line"), Icon(Ico.Grid, size * 0.6, "Text", 1.4));
        }

        /// <summary>
        /// The provider's colour on its tint, with the first letter of its name; the catch-all
        /// shows a globe instead.
        /// </summary>
        public static UIElement CompanyLogo(string key, double size)
        {
            CompanyInfo info = Companies.Get(key);
            Brush color = Theme.Company(info.Key);
            UIElement mark = info.Key == Companies.Other
                ? (UIElement)Icon(Ico.Globe, size * 0.66, color, 1.4)
                : new TextBlock { Text = info.Name.Substring(0, 1), FontSize = size * 0.48, FontWeight = FontWeights.Bold,
                    Foreground = color, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            return Badge(size, Theme.CompanyTint(info.Key), color, mark);
        }

        /// <summary>
        /// The entry's own picture when its AvatarBase64 decodes, else its provider's logo.
        /// </summary>
        public static UIElement EntryAvatar(Entry e, double size)
        {
            if (e != null && !string.IsNullOrEmpty(e.AvatarBase64))
            {
                try
                {
                    var img = new BitmapImage();
                    using (var ms = new MemoryStream(Convert.FromBase64String(e.AvatarBase64)))
                    {
                        img.BeginInit();
                        img.CacheOption = BitmapCacheOption.OnLoad;
                        img.DecodePixelWidth = (int)(size * 2);
                        img.StreamSource = ms;
                        img.EndInit();
                    }
                    img.Freeze();
                    return Badge(size, new ImageBrush(img) { Stretch = Stretch.UniformToFill }, Theme.B("Line"), null);
                }
                catch (Exception) { }
            }
            return CompanyLogo(e != null ? e.Company : null, size);
        }

        static FrameworkElement Badge(double size, Brush background, Brush rim, UIElement child)
        {
            return new Border
            {
                Width = size, Height = size, CornerRadius = new CornerRadius(size * 0.3),
                Background = background, BorderBrush = rim, BorderThickness = new Thickness(1),
                VerticalAlignment = VerticalAlignment.Center, Child = child
            };
        }

        public static WpfPath Icon(string path, double size, string brushKey, double thickness)
        {
            return Icon(path, size, Theme.B(brushKey), thickness, false);
        }

        public static WpfPath Icon(string path, double size, Brush brush, double thickness)
        {
            return Icon(path, size, brush, thickness, false);
        }

        /// <summary>
        /// Draws path data made for a 24-unit square at the given size; the stroke keeps its
        /// thickness, and filled also paints the inside.
        /// </summary>
        public static WpfPath Icon(string path, double size, Brush brush, double thickness, bool filled)
        {
            var data = new GeometryGroup { Transform = new ScaleTransform(size / 24, size / 24) };
            data.Children.Add(Geometry.Parse(path));
            return new WpfPath
            {
                Data = data, Width = size, Height = size, Stroke = brush, StrokeThickness = thickness,
                Fill = filled ? brush : null, StrokeLineJoin = PenLineJoin.Round,
                StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round,
                VerticalAlignment = VerticalAlignment.Center
            };
        }

        public static Button IconButton(string path, string tip, double size)
        {
            return new Button { Style = Theme.S("BtnIcon"), ToolTip = tip, Content = Icon(path, size, "Text", 1.6) };
        }

        /// <summary>
        /// A button of the given style with an icon before its text; the icon takes the button's
        /// text colour.
        /// </summary>
        public static Button BtnText(string styleKey, string text, string path)
        {
            var btn = new Button { Style = Theme.S(styleKey) };
            var icon = Icon(path, 15, Brushes.Transparent, 1.7);
            icon.SetBinding(Shape.StrokeProperty, new Binding("Foreground") { Source = btn });
            icon.Margin = new Thickness(0, 0, 7, 0);
            var sp = new StackPanel { Orientation = Orientation.Horizontal };
            sp.Children.Add(icon);
            sp.Children.Add(new TextBlock { Text = text, VerticalAlignment = VerticalAlignment.Center });
            btn.Content = sp;
            return btn;
        }

        /// <summary>
        /// A floating rounded panel with the theme's glass tint and rim around child.
        /// </summary>
        public static FrameworkElement WrapSquircleGlass(UIElement child, double radius, string tintHex, string rimHex, Thickness margin)
        {
            return new Border
            {
                Child = child, CornerRadius = new CornerRadius(radius), Margin = margin,
                Background = Theme.BrushFrom(tintHex), BorderBrush = Theme.BrushFrom(rimHex), BorderThickness = new Thickness(1),
                Effect = SoftShadow(26, 6, 0.34, 0.12)
            };
        }

        /// <summary>A downward shadow, stronger on the dark themes than on the light one.</summary>
        public static Effect SoftShadow(double blur, double depth, double darkOpacity, double lightOpacity)
        {
            return new DropShadowEffect
            {
                Color = Colors.Black, BlurRadius = blur, ShadowDepth = depth, Direction = 270,
                Opacity = SuedeThemes.Current.IsLight ? lightOpacity : darkOpacity
            };
        }

        /// <summary>
        /// Fades the element in while it grows from scale and slides in from offset units to the
        /// right, overshooting slightly like a spring.
        /// </summary>
        public static void AnimateSpringIn(FrameworkElement element, double scale, double offset, int delayMs, int ms)
        {
            var grow = new ScaleTransform(scale, scale);
            var slide = new TranslateTransform(offset, 0);
            var group = new TransformGroup();
            group.Children.Add(grow);
            group.Children.Add(slide);
            element.RenderTransformOrigin = new Point(0.5, 0.5);
            element.RenderTransform = group;
            TimeSpan begin = TimeSpan.FromMilliseconds(delayMs);
            Duration time = new Duration(TimeSpan.FromMilliseconds(ms));
            var ease = new BackEase { Amplitude = 0.3, EasingMode = EasingMode.EaseOut };
            element.Opacity = 0;
            element.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0, 1, time) { BeginTime = begin });
            grow.BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation(scale, 1, time) { BeginTime = begin, EasingFunction = ease });
            grow.BeginAnimation(ScaleTransform.ScaleYProperty, new DoubleAnimation(scale, 1, time) { BeginTime = begin, EasingFunction = ease });
            slide.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(offset, 0, time) { BeginTime = begin, EasingFunction = ease });
        }

        /// <summary>For example 512 gives "512 B", 1536 gives "1.5 KB" and 3145728 gives "3 MB".</summary>
        public static string HumanBytes(long bytes)
        {
            if (bytes < 1024) return bytes + " B";
            if (bytes < 1024 * 1024) return (bytes / 1024.0).ToString("0.#") + " KB";
            return (bytes / (1024.0 * 1024)).ToString("0.#") + " MB";
        }
    }
}

/*
 * Defines five fixed colour themes and turns the selected one into WPF visuals: a tiling noise
 * texture brush, a set of application-wide brush resources, and a drag cursor drawn at runtime.
 * SuedeThemes holds the process-wide Current theme, which starts as the first entry and changes
 * only through Set. Set resolves a key through Get and then calls ApplyResources, which reads
 * Current, so the two steps must run in that order. GetBrush and GetDragCursor build their result
 * from the theme's fields and keep it keyed by theme Key, so switching back to a theme reuses the
 * earlier object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Vault {
    // 绒布纹理 5 款主题：底色、玻璃态、卡片与按钮配色。
    public class SuedeThemeSpec {
        /// <summary>
        /// Identifier matched case-insensitively by Get and used as the key of both caches, so each
        /// entry needs a distinct value.
        /// </summary>
        public string Key;
        public string Name;
        /// <summary>
        /// Chooses which of the two resource sets ApplyResources writes; the dark themes all
        /// receive the same values there.
        /// </summary>
        public bool IsLight;
        /// <summary>
        /// Base colour of the generated texture and, at alpha 228, the fill of the drag cursor
        /// body.
        /// </summary>
        public byte R, G, B;        // 纹理底色
        public string DotHex;       // 底色 #RRGGBB
        // —— 玻璃态 —— //
        public string GlassTint;    // 高光
        public string GlassRim;     // 描边
        // —— 卡片选中态 —— //
        public string CardBg, CardHoverBg, CardSelBg, CardSelBorder;
        public string ActiveNavBg, PrimaryBg, SwitchGreen;
        /// <summary>
        /// Opaque #RRGGBB colour parsed with WPF's ColorConverter for the cursor outline and centre
        /// dot; only its RGB channels are kept, and alpha is set to 225.
        /// </summary>
        public string DragAccentHex;
    }

    public static class SuedeThemes {
        /// <summary>
        /// Order matters: index 0 is the startup theme and the fallback for blank or unknown keys.
        /// </summary>
        public static readonly SuedeThemeSpec[] All = new SuedeThemeSpec[] {
            new SuedeThemeSpec { Key = "black",    Name = "深曜炭黑", IsLight = false, R = 29,  G = 33,  B = 40, DotHex = "#1D2128",
                GlassTint = "#16FFFFFF", GlassRim = "#30FFFFFF",
                CardBg = "#4A0E1014",  CardHoverBg = "#64161A22", CardSelBg = "#781B222E", CardSelBorder = "#8884A8D6", ActiveNavBg = "#CC283242", PrimaryBg = "#354861", SwitchGreen = "#4A8C72",
                DragAccentHex = "#84A8D6" },
            new SuedeThemeSpec { Key = "white",    Name = "素雅绒白", IsLight = true,  R = 232, G = 236, B = 239, DotHex = "#E8ECEF",
                GlassTint = "#6EFFFFFF", GlassRim = "#22182028",
                CardBg = "#CCFFFFFF",  CardHoverBg = "#EBFFFFFF", CardSelBg = "#FFFFFFFF", CardSelBorder = "#991E242E", ActiveNavBg = "#E61E242E", PrimaryBg = "#1E242E", SwitchGreen = "#4A8C72",
                DragAccentHex = "#34465E" },
            new SuedeThemeSpec { Key = "deepgreen", Name = "极夜墨绿", IsLight = false, R = 18,  G = 43,  B = 38, DotHex = "#122B26",
                GlassTint = "#16FFFFFF", GlassRim = "#32FFFFFF",
                CardBg = "#48071412",  CardHoverBg = "#620B1F1B", CardSelBg = "#780D2621", CardSelBorder = "#8866B3A1", ActiveNavBg = "#CC103029", PrimaryBg = "#22574C", SwitchGreen = "#46856D",
                DragAccentHex = "#66B3A1" },
            new SuedeThemeSpec { Key = "purple",   Name = "深曜暮紫", IsLight = false, R = 43,  G = 33,  B = 61, DotHex = "#2B213D",
                GlassTint = "#1AFFFFFF", GlassRim = "#38FFFFFF",
                CardBg = "#46130E1F",  CardHoverBg = "#601C142E", CardSelBg = "#7824193B", CardSelBorder = "#88B49AE8", ActiveNavBg = "#CC281D40", PrimaryBg = "#533C82", SwitchGreen = "#4C8D78",
                DragAccentHex = "#B49AE8" },
            new SuedeThemeSpec { Key = "pink",     Name = "深雾玫粉", IsLight = false, R = 71,  G = 37,  B = 52, DotHex = "#472534",
                GlassTint = "#1BFFFFFF", GlassRim = "#3AFFFFFF",
                CardBg = "#46221018",  CardHoverBg = "#60321723", CardSelBg = "#78401C2C", CardSelBorder = "#88E09CB8", ActiveNavBg = "#CC471F31", PrimaryBg = "#7D3E59", SwitchGreen = "#4E8E77",
                DragAccentHex = "#E09CB8" },
        };

        /// <summary>
        /// Both caches compare keys ignoring case, and a cached entry is kept for the rest of the
        /// process.
        /// </summary>
        static readonly Dictionary<string, Brush> BrushCache = new Dictionary<string, Brush>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Cursor> DragCursorCache = new Dictionary<string, Cursor>(StringComparer.OrdinalIgnoreCase);

        // 根据当前主题生成与卡片色系一致的自绘拖拽光标（.cur，32px）
        public static Cursor GetDragCursor() {
            SuedeThemeSpec t = Current;
            Cursor cached;
            // A cache hit returns the same Cursor object that earlier calls received.
            if (DragCursorCache.TryGetValue(t.Key, out cached)) return cached;
            try {
                using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(32, 32, System.Drawing.Imaging.PixelFormat.Format32bppArgb)) {
                    using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp)) {
                        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        g.Clear(System.Drawing.Color.Transparent);
                        System.Drawing.Color bodyFill = System.Drawing.Color.FromArgb(228, t.R, t.G, t.B);
                        System.Windows.Media.Color ac = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(t.DragAccentHex);
                        System.Drawing.Color accent = System.Drawing.Color.FromArgb(225, ac.R, ac.G, ac.B);
                        // 圆角身体
                        using (System.Drawing.Drawing2D.GraphicsPath p = new System.Drawing.Drawing2D.GraphicsPath()) {
                            // Rounded rectangle 18x28 from (7,2), spanning x 7–25 and y 2–30 of
                            // the 32px canvas; radius 9 makes each arc 18 wide, the full width, so
                            // the top and bottom ends are fully round.
                            float x = 7, y = 2, w = 18, h = 28, r = 9;
                            p.AddArc(x, y, r * 2, r * 2, 180, 90);
                            p.AddArc(x + w - r * 2, y, r * 2, r * 2, 270, 90);
                            p.AddArc(x + w - r * 2, y + h - r * 2, r * 2, r * 2, 0, 90);
                            p.AddArc(x, y + h - r * 2, r * 2, r * 2, 90, 90);
                            p.CloseFigure();
                            using (System.Drawing.SolidBrush sb = new System.Drawing.SolidBrush(bodyFill)) g.FillPath(sb, p);
                            using (System.Drawing.Pen pen = new System.Drawing.Pen(accent, 1.4f)) g.DrawPath(pen, p);
                        }
                        // 白色排序图标（上下两个 V 形折线）
                        using (System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(245, 244, 248, 250), 1.8f)) {
                            pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                            pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                            pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
                            // Upper chevron rises from (12.2,11.2) to its apex at (16,7.2); the
                            // lower one mirrors it downward, leaving the middle free for the dot.
                            g.DrawLines(pen, new System.Drawing.PointF[] {
                                new System.Drawing.PointF(12.2f, 11.2f), new System.Drawing.PointF(16.0f, 7.2f), new System.Drawing.PointF(19.8f, 11.2f) });
                            g.DrawLines(pen, new System.Drawing.PointF[] {
                                new System.Drawing.PointF(12.2f, 20.8f), new System.Drawing.PointF(16.0f, 24.8f), new System.Drawing.PointF(19.8f, 20.8f) });
                        }
                        // A 3.4-wide dot at 14.3 is centred on (16,16), the same point written as
                        // the hotspot below.
                        using (System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(accent)) g.FillEllipse(b, 14.3f, 14.3f, 3.4f, 3.4f);
                        // 以 PNG 图像数据写成 .cur（热点居中）
                        byte[] pngData;
                        using (System.IO.MemoryStream png = new System.IO.MemoryStream()) {
                            // PNG encoding keeps the alpha channel; its bytes become the cursor
                            // image in place of a bitmap with masks.
                            bmp.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                            pngData = png.ToArray();
                        }
                        using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                        using (BinaryWriter bw = new BinaryWriter(ms)) {
                            // Six-byte header of the icon/cursor file format: reserved 0, type 2
                            // meaning cursor, one image.
                            bw.Write((ushort)0); bw.Write((ushort)2); bw.Write((ushort)1);
                            // Start of the 16-byte directory entry: width and height 32, no
                            // palette, reserved byte.
                            bw.Write((byte)32); bw.Write((byte)32); bw.Write((byte)0); bw.Write((byte)0);
                            // In a cursor entry these two fields are the hotspot X and Y, here the
                            // centre (16,16).
                            bw.Write((ushort)16); bw.Write((ushort)16);
                            // Image byte count and offset; 22 is the 6-byte header plus the single
                            // 16-byte entry, so the PNG follows immediately.
                            bw.Write((uint)pngData.Length); bw.Write((uint)22);
                            bw.Write(pngData);
                            // Rewinding lets the Cursor constructor read from the first header
                            // byte.
                            bw.Flush(); ms.Position = 0;
                            Cursor cur = new Cursor(ms);
                            // Only a successfully built cursor is stored; after any exception
                            // nothing is cached, so the caller gets the system hand cursor and the
                            // next call tries to build it again.
                            DragCursorCache[t.Key] = cur;
                            return cur;
                        }
                    }
                }
            } catch { }
            // 回退：如果构建失败就退回系统手型光标
            return Cursors.Hand;
        }

        /// <summary>
        /// Private setter: only Set and the static constructor change it.
        /// </summary>
        public static SuedeThemeSpec Current { get; private set; }

        /// <summary>
        /// Static field initialisers run before this body, so All is already filled when its first
        /// entry is taken.
        /// </summary>
        static SuedeThemes() { Current = All[0]; }

        // 按 key 进行匹配；空字符串 / 无效值时兜底第一款主题（炭黑）
        public static SuedeThemeSpec Get(string key) {
            if (!String.IsNullOrWhiteSpace(key)) {
                foreach (SuedeThemeSpec t in All) {
                    // Example: " PINK " is trimmed and matched ignoring case, returning the pink
                    // theme; "blue" matches nothing and falls through to All[0].
                    if (String.Equals(t.Key, key.Trim(), StringComparison.OrdinalIgnoreCase)) return t;
                }
            }
            return All[0];
        }

        /// <summary>
        /// Current must be assigned before ApplyResources, which reads Current.IsLight; an unknown
        /// key still succeeds by selecting the first theme.
        /// </summary>
        public static void Set(string key) { Current = Get(key); ApplyResources(); }

        // 按当前主题刷新界面色彩资源：浅色模式下文字 / 线条 / 面板切换为深色高对比配色。
        public static void ApplyResources() {
            // Without a running WPF Application nothing is written and the call just returns.
            if (Application.Current == null || Application.Current.Resources == null) return;
            ResourceDictionary d = Application.Current.Resources;
            // A null Current is treated as dark.
            bool light = Current != null && Current.IsLight;
            if (light) {
                // Each assignment replaces the dictionary entry, so elements bound to these keys
                // through DynamicResource pick up the new brush, while StaticResource lookups keep
                // the old one.
                d["Text"]        = Theme.BrushFrom("#161C24");
                d["Sub"]         = Theme.BrushFrom("#3F4D5C");
                d["Muted"]       = Theme.BrushFrom("#667686");
                d["Line"]        = Theme.BrushFrom("#24182028");
                d["LineSoft"]    = Theme.BrushFrom("#16182028");
                d["InpBg"]       = Theme.BrushFrom("#CCFFFFFF");
                d["Card"]        = Theme.BrushFrom("#CCFFFFFF");
                d["Card2"]       = Theme.BrushFrom("#EBFFFFFF");
                d["Sel"]         = Theme.BrushFrom("#FFFFFFFF");
                d["Gold"]        = Theme.BrushFrom("#2B5C7A");
                d["BtnPriBg"]    = Theme.BrushFrom("#1D242E");
                d["BtnPriHover"] = Theme.BrushFrom("#2D3746");
                d["BtnPriBorder"]= Theme.BrushFrom("#28182028");
                d["BtnPriFg"]    = Theme.BrushFrom("#FFFFFF");
                d["BtnGhoBg"]    = Theme.BrushFrom("#B8FFFFFF");
                d["BtnGhoHover"] = Theme.BrushFrom("#E0FFFFFF");
                d["BtnGhoBorder"]= Theme.BrushFrom("#24182028");
                d["BtnGhoFg"]    = Theme.BrushFrom("#182028");
                d["BtnSubHover"] = Theme.BrushFrom("#16182028");
            } else {
                d["Text"]        = Theme.BrushFrom("#F3F7FA");
                d["Sub"]         = Theme.BrushFrom("#C9DCE6");
                d["Muted"]       = Theme.BrushFrom("#9AB3C2");
                d["Line"]        = Theme.BrushFrom("#34FFFFFF");
                d["LineSoft"]    = Theme.BrushFrom("#20FFFFFF");
                d["InpBg"]       = Theme.BrushFrom("#42081016");
                d["Card"]        = Theme.BrushFrom("#480A141C");
                d["Card2"]       = Theme.BrushFrom("#6611202B");
                d["Sel"]         = Theme.BrushFrom("#80152D3D");
                d["Gold"]        = Theme.BrushFrom("#6BB5D6");
                d["BtnPriBg"]    = Theme.BrushFrom("#34FFFFFF");
                d["BtnPriHover"] = Theme.BrushFrom("#48FFFFFF");
                d["BtnPriBorder"]= Theme.BrushFrom("#52FFFFFF");
                d["BtnPriFg"]    = Theme.BrushFrom("#FFFFFF");
                d["BtnGhoBg"]    = Theme.BrushFrom("#24000000");
                d["BtnGhoHover"] = Theme.BrushFrom("#3A000000");
                d["BtnGhoBorder"]= Theme.BrushFrom("#2EFFFFFF");
                d["BtnGhoFg"]    = Theme.BrushFrom("#F3F7FA");
                d["BtnSubHover"] = Theme.BrushFrom("#20FFFFFF");
            }
        }

        // 当前活动纹理笔刷
        public static Brush ActiveBrush() { return GetBrush(Current.Key); }

        // 构建某款主题的绒布纹理笔刷：256x256 程序生成、可平铺、冻结后跨窗口共用
        // 纹理由固定种子的随机噪声与其四邻平均混合而成，叠加在主题底色上。
        public static Brush GetBrush(string key) {
            // Blank or unknown keys resolve to the first theme and share its cache entry.
            SuedeThemeSpec t = Get(key);
            Brush cached;
            if (BrushCache.TryGetValue(t.Key, out cached)) return cached;

            const int size = 256;
            // 固定种子：各主题纹理图案相同，仅底色不同
            int baseSeed = 20261211;
            // 噪声场：每点取两个均匀随机数之和减 1，落在 [-1, 1]
            Random rnd = new Random(baseSeed);
            double[] noise = new double[size * size];
            // The sum of two uniform values minus 1 follows a triangular distribution peaked at 0,
            // so most pixels stay close to the base colour and only a few reach the extremes.
            for (int i = 0; i < noise.Length; i++) noise[i] = rnd.NextDouble() + rnd.NextDouble() - 1.0;

            byte[] buf = new byte[size * size * 4];
            for (int y = 0; y < size; y++) {
                // Example: at y=0 the upper neighbour is row 255, and at x=255 the right neighbour
                // is column 0.
                int ym1 = (y - 1 + size) % size;
                int yp1 = (y + 1) % size;
                for (int x = 0; x < size; x++) {
                    int xm1 = (x - 1 + size) % size;
                    int xp1 = (x + 1) % size;
                    // 高频噪声项
                    double n = noise[y * size + x];
                    // 四邻平均（环绕取值，保证可平铺）
                    double l = (noise[y * size + xm1] + noise[y * size + xp1] + noise[ym1 * size + x] + noise[yp1 * size + x]) * 0.25;
                    // 柔和的起伏：噪声与四邻平均按 62:38 混合
                    double v = n * 0.62 + l * 0.38;
                    // 放大为对底色的亮度偏移
                    double f = v * 5.8;

                    // v lies in [-1,1], so f lies in [-5.8,5.8], and the slightly larger blue
                    // factor tints bright spots cooler. Example for the black theme at f=5.8: red
                    // 29+5.45→34, green 33+5.68→39, blue 40+5.92→46. The clamp keeps results
                    // within 0–255 for any base colour.
                    int rr = Math.Max(0, Math.Min(255, (int)Math.Round(t.R + f * 0.94)));
                    int gg = Math.Max(0, Math.Min(255, (int)Math.Round(t.G + f * 0.98)));
                    int bb = Math.Max(0, Math.Min(255, (int)Math.Round(t.B + f * 1.02)));
                    int off = (y * size + x) * 4;
                    // Bytes go blue, green, red, alpha to match PixelFormats.Bgra32 below; alpha
                    // 255 makes the texture fully opaque.
                    buf[off + 0] = (byte)bb;
                    buf[off + 1] = (byte)gg;
                    buf[off + 2] = (byte)rr;
                    buf[off + 3] = 255;
                }
            }
            // 96 DPI keeps one pixel per device-independent unit; the stride is 256*4 = 1024 bytes
            // per row.
            BitmapSource src = BitmapSource.Create(size, size, 96, 96, PixelFormats.Bgra32, null, buf, size * 4);
            src.Freeze();
            // An absolute 256x256 viewport with Stretch None repeats the image at its native size
            // instead of scaling it to the painted area.
            ImageBrush b = new ImageBrush(src) {
                TileMode = TileMode.Tile,
                Viewport = new Rect(0, 0, size, size),
                ViewportUnits = BrushMappingMode.Absolute,
                Stretch = Stretch.None,
            };
            b.Freeze();
            BrushCache[t.Key] = b;
            return b;
        }
    }
}

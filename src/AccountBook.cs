/*
 * Holds the vault's data model and a registry of known services that entries are filed under.
 * Companies keeps an ordered array of CompanyInfo records whose last element is the catch-all. Get
 * and TryGet resolve a key or display name against that array and fall back to the last element on
 * a miss. Infer passes an entry's URL, its title plus notes, and its username to InferPriority,
 * which asks InferFromText about each source in turn and keeps the first answer that isn't Other.
 * Entry, Settings and VaultDocument are plain XML-serialized records, and SearchText and
 * Filter.Title read display names back through the same registry.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Vault
{
    // 公司元数据:分区名、配色、默认网址、引导文字
    public class CompanyInfo
    {
        /// <summary>
        /// TryGet matches this value exactly (ordinal, case-sensitive, after trimming the input)
        /// before it tries any display name, and VaultDocument.CountOf compares Entry.Company
        /// against it.
        /// </summary>
        public string Key;          // 稳定标识,写入 vault,不随翻译改变
        public string Name;         // 显示名
        public string ColorHex;     // 品牌配色
        public string DefaultUrl;   // 缺省网址
        public string Hint;         // 未填账号/网址时的灰色引导文字
        public CompanyKind Kind;
        public bool AlwaysShow;     // true = 无条目也显示(Google/Microsoft 常驻)

        public CompanyInfo(string key, string name, string color, string defaultUrl,
            string hint, CompanyKind kind, bool alwaysShow)
        {
            Key = key; Name = name; ColorHex = color; DefaultUrl = defaultUrl;
            Hint = hint; Kind = kind; AlwaysShow = alwaysShow;
        }

        // 点开按钮的文字,按种类区分
        public string OpenLabel
        {
            // Mail gets one label key and Service another; Other, and any further kind, falls
            // through to the third key.
            get
            {
                if (Kind == CompanyKind.Mail) return L.T("open_mail");
                if (Kind == CompanyKind.Service) return L.T("open_site");
                return L.T("open_url");
            }
        }
    }

    // 内置公司注册表;顺序 = 分区的兜底顺序,最后一项「其他」为兜底
    public static class Companies
    {
        /// <summary>
        /// InferFromText reuses several of these constants as search terms (openai, anthropic,
        /// meta, wechat, apple, microsoft, qq, google). Changing a constant's text therefore
        /// changes what gets matched as well as what gets stored.
        /// </summary>
        public const string Google = "google";
        public const string Microsoft = "microsoft";
        public const string Apple = "apple";
        public const string WeChat = "wechat";
        public const string Meta = "meta";
        public const string OpenAI = "openai";
        public const string Anthropic = "anthropic";
        public const string QQ = "qq";
        public const string Other = "other";

        // 头部顺序:Google, Microsoft, Apple, 微信, Meta, AI(OpenAI/Anthropic)
        public static readonly CompanyInfo[] All = new[]
        {
            // ====== 邮箱 / 头部 ======
            new CompanyInfo(Google,    "Google",  "#4285F4", "https://mail.google.com/mail/u/0/",   "一键进入 Gmail",         CompanyKind.Mail,    true),
            new CompanyInfo(Microsoft, "Microsoft","#00A4EF","https://outlook.live.com/mail/0/",   "一键进入 Outlook",       CompanyKind.Mail,    true),
            new CompanyInfo(Apple,     "Apple",   "#A2AAAD", "https://www.icloud.com/",             "一键进入 iCloud",       CompanyKind.Mail,    false),
            new CompanyInfo(WeChat,    "微信",     "#07C160", "https://wx.qq.com/",                  "打开微信",              CompanyKind.Service, false),
            new CompanyInfo(Meta,      "Meta",    "#0081FB", "https://accountscenter.meta.com/",    "打开 Meta",             CompanyKind.Service, false),
            // ====== AI
            new CompanyInfo(OpenAI,    "OpenAI",  "#10A37F", "https://chatgpt.com/",                "直达 ChatGPT",          CompanyKind.Service, false),
            new CompanyInfo(Anthropic, "Claude",  "#D97757", "https://claude.ai/",                  "直达 Claude",           CompanyKind.Service, false),

            // ====== 其他服务 ======
            new CompanyInfo("github",   "GitHub",   "#6E7681", "https://github.com/",                "打开 GitHub",           CompanyKind.Service, false),
            new CompanyInfo("steam",    "Steam",    "#1B2838", "https://store.steampowered.com/",    "打开 Steam",            CompanyKind.Service, false),
            new CompanyInfo("amazon",   "Amazon",   "#FF9900", "https://www.amazon.com/",            "打开 Amazon",           CompanyKind.Service, false),
            new CompanyInfo("paypal",   "PayPal",   "#0070BA", "https://www.paypal.com/",            "打开 PayPal",           CompanyKind.Service, false),
            new CompanyInfo("netflix",  "Netflix",  "#E50914", "https://www.netflix.com/",           "打开 Netflix",          CompanyKind.Service, false),
            new CompanyInfo("spotify",  "Spotify",  "#1DB954", "https://open.spotify.com/",          "打开 Spotify",          CompanyKind.Service, false),
            new CompanyInfo("discord",  "Discord",  "#5865F2", "https://discord.com/app",            "打开 Discord",          CompanyKind.Service, false),
            new CompanyInfo("linkedin", "LinkedIn", "#0A66C2", "https://www.linkedin.com/",          "打开 LinkedIn",         CompanyKind.Service, false),
            new CompanyInfo("reddit",   "Reddit",   "#FF4500", "https://www.reddit.com/",            "打开 Reddit",           CompanyKind.Service, false),
            new CompanyInfo("netease",  "网易邮箱", "#D43C33", "https://mail.163.com/",                "一键进入网易邮箱",       CompanyKind.Mail,    false),
            new CompanyInfo("line",     "LINE",     "#06C755", "https://line.me/",                    "打开 LINE",             CompanyKind.Service, false),
            new CompanyInfo("kakao",    "Kakao",    "#FEE500", "https://accounts.kakao.com/",        "打开 Kakao",            CompanyKind.Service, false),
            new CompanyInfo("shopee",   "Shopee",   "#EE4D2D", "https://shopee.com/",                "打开 Shopee",           CompanyKind.Service, false),
            new CompanyInfo("whatsapp", "WhatsApp", "#25D366", "https://web.whatsapp.com/",          "打开 WhatsApp",         CompanyKind.Service, false),
            new CompanyInfo("proton",   "Proton",   "#6D4AFF", "https://mail.proton.me/",            "一键进入 Proton Mail",   CompanyKind.Mail,    false),
            new CompanyInfo("shopify",  "Shopify",  "#95BF47", "https://admin.shopify.com/",         "打开 Shopify",          CompanyKind.Service, false),
            new CompanyInfo(QQ,        "QQ",      "#12B7F5", "https://mail.qq.com/",                "一键进入 QQ 邮箱",       CompanyKind.Mail,    false),
            // ====== 主流社交/社交媒体 ======
            new CompanyInfo("twitter",  "X / Twitter","#343A40", "https://x.com/",                    "打开 X",                CompanyKind.Service, false),
            new CompanyInfo("instagram","Instagram", "#C13584", "https://www.instagram.com/",        "打开 Instagram",        CompanyKind.Service, false),
            new CompanyInfo("telegram", "Telegram",  "#229ED9", "https://web.telegram.org/",          "打开 Telegram",         CompanyKind.Service, false),
            new CompanyInfo("facebook", "Facebook",  "#1877F2", "https://www.facebook.com/",          "打开 Facebook",         CompanyKind.Service, false),
            // ====== 中文场景社交 ======
            new CompanyInfo("bilibili", "哔哩哔哩", "#FB7299", "https://www.bilibili.com/",            "打开哔哩哔哩",          CompanyKind.Service, false),
            new CompanyInfo("douyin",   "抖音",     "#30343B", "https://www.douyin.com/",              "打开抖音",              CompanyKind.Service, false),
            new CompanyInfo("kuaishou", "快手",     "#FF4906", "https://www.kuaishou.com/",            "打开快手",              CompanyKind.Service, false),
            // ======末位(兜底)
            new CompanyInfo(Other,     "其他",     "#8B95A3","",                                       "自定义网址",            CompanyKind.Other,   false)
        };

        // 按 key(或显示名)查找;找不到时返回「其他」
        public static CompanyInfo Get(string keyOrName)
        {
            // Any miss, whether null, blank or an unknown key, yields the last array element, so
            // Other must stay last in All. For example, Get("nope") returns the Other record with
            // its empty DefaultUrl.
            CompanyInfo info;
            return TryGet(keyOrName, out info) ? info : All[All.Length - 1];
        }

        public static bool TryGet(string keyOrName, out CompanyInfo info)
        {
            // info is cleared first, so every false return leaves it null.
            info = null;
            if (string.IsNullOrWhiteSpace(keyOrName)) return false;
            // Only surrounding whitespace is forgiven and the comparison is ordinal and
            // case-sensitive. So " GitHub " matches a display name, but "GITHUB" matches nothing.
            string k = keyOrName.Trim();
            // All keys are tried before any display name, so a key match wins over a display name
            // that happens to equal the same text.
            foreach (var c in All)
                if (c.Key == k) { info = c; return true; }
            // 再按显示名匹配
            foreach (var c in All)
                if (c.Name == k) { info = c; return true; }
            return false;
        }

        public static string Normalize(string value)
        {
            // Turns a key or display name into its canonical key. For example, "GitHub" becomes
            // "github" through the name pass, and any unmatched value, null included, becomes
            // "other".
            return Get(value).Key;
        }

        public static string NameOf(string key)
        {
            return Get(key).Name;
        }

        // 选择分区时的缺省网址。Google/Microsoft 按已有账号数切到对应子账号
        public static string DefaultUrlFor(string key, int existingCount)
        {
            // Unknown keys resolve to Other, whose DefaultUrl is empty.
            var c = Get(key);
            // Clamps the count to the range 0..9 for the mailbox index. For example, 12 existing
            // accounts give slot 9, a negative count gives slot 0, and 2 gives slot 2.
            int idx = existingCount < 0 ? 0 : (existingCount > 9 ? 9 : existingCount);
            // Only the Google and Microsoft keys build an indexed URL; every other company ignores
            // the count and returns its fixed DefaultUrl.
            if (c.Key == Google) return "https://mail.google.com/mail/u/" + idx + "/";
            if (c.Key == Microsoft) return "https://outlook.live.com/mail/" + idx + "/";
            return c.DefaultUrl;
        }

        // 从邮箱/网址/备注智能归公司;找不到就是「其他」
        public static string Infer(Entry e)
        {
            // Null title or notes become empty strings and the explicit hint is null, so the URL
            // is consulted first. For example, an entry with an empty URL and a title mentioning
            // github files under github whatever its username says, because context text outranks
            // the account.
            return InferPriority(null, e.Url, (e.Title ?? "") + " " + (e.Notes ?? ""), e.Username);
        }

        // 显式值优先,再看网址,然后标题/备注,最后才用账号。
        public static string InferPriority(string explicitHint, string url, string contextText, string account)
        {
            // Each source is searched on its own rather than concatenated, so a match in an
            // earlier source beats any match in a later one. A null or blank source returns Other
            // and simply passes control to the next source.
            string primary = InferFromText(explicitHint);
            if (primary != Other) return primary;
            primary = InferFromText(url);
            if (primary != Other) return primary;
            primary = InferFromText(contextText);
            if (primary != Other) return primary;
            // The account is the last resort, and its result is returned as is, Other included.
            return InferFromText(account);
        }

        // 短词按整词匹配,避免误命中更长的单词。
        // 边界只看 ASCII 字母数字,中文紧贴英文词不影响归类。
        private static bool HasWord(string text, string word)
        {
            // Scans every ordinal occurrence and accepts the first one whose neighbours on both
            // sides are non-alphanumeric ASCII characters or string edges. For example, in "egpt
            // gpt" the hit at index 1 is rejected because 'e' precedes it. The scan then resumes
            // at 4, and the hit at 5 ends at the string's end, so the result is true.
            int start = 0;
            int at;
            while ((at = text.IndexOf(word, start, StringComparison.Ordinal)) >= 0)
            {
                bool left = at == 0 || !IsAsciiLetterOrDigit(text[at - 1]);
                int end = at + word.Length;
                bool right = end >= text.Length || !IsAsciiLetterOrDigit(text[end]);
                if (left && right) return true;
                // Resuming after the whole rejected hit skips any occurrence that overlaps it.
                start = at + word.Length;
            }
            return false;
        }

        private static bool IsAsciiLetterOrDigit(char c)
        {
            // Dots, '@', hyphens, underscores and spaces are not letters here, so a word inside a
            // dotted domain or right after '@' still counts as a whole word.
            return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9');
        }

        public static string InferFromText(string raw)
        {
            // Lowercasing with the invariant culture makes every ASCII term case-insensitive and
            // leaves the Chinese terms unchanged.
            if (string.IsNullOrWhiteSpace(raw)) return Other;
            // The tests run top to bottom and the first hit wins, so order settles ties. For
            // example, text containing both "github" and "gmail" returns github, because the mail
            // providers are checked last.
            string t = raw.ToLowerInvariant();
            // ---- AI(长词按子串;短词 gpt/sora 用边界) ----
            if (t.IndexOf(OpenAI, StringComparison.Ordinal) >= 0 || t.IndexOf("chatgpt", StringComparison.Ordinal) >= 0
                || HasWord(t, "gpt") || HasWord(t, "gpt4") || HasWord(t, "gpt-4") || HasWord(t, "sora"))
                return OpenAI;
            // Plain substring tests like these match the term anywhere, including inside longer
            // words or domains.
            if (t.IndexOf("claude", StringComparison.Ordinal) >= 0 || t.IndexOf(Anthropic, StringComparison.Ordinal) >= 0)
                return Anthropic;
            // ---- 其他服务 ----
            if (t.IndexOf("github", StringComparison.Ordinal) >= 0) return "github";
            if (t.IndexOf("steam", StringComparison.Ordinal) >= 0) return "steam";
            // "aws" must stand as a whole word, while the longer terms are matched as substrings.
            if (t.IndexOf("amazon", StringComparison.Ordinal) >= 0 || t.IndexOf("亚马逊", StringComparison.Ordinal) >= 0
                || HasWord(t, "aws")) return "amazon";
            if (t.IndexOf("paypal", StringComparison.Ordinal) >= 0 || t.IndexOf("贝宝", StringComparison.Ordinal) >= 0)
                return "paypal";
            if (t.IndexOf("netflix", StringComparison.Ordinal) >= 0 || t.IndexOf("奈飞", StringComparison.Ordinal) >= 0
                || t.IndexOf("网飞", StringComparison.Ordinal) >= 0)
                return "netflix";
            if (t.IndexOf("spotify", StringComparison.Ordinal) >= 0) return "spotify";
            if (t.IndexOf("discord", StringComparison.Ordinal) >= 0) return "discord";
            if (t.IndexOf("linkedin", StringComparison.Ordinal) >= 0 || t.IndexOf("领英", StringComparison.Ordinal) >= 0)
                return "linkedin";
            if (t.IndexOf("reddit", StringComparison.Ordinal) >= 0) return "reddit";
            // Several mail domains map to the one netease section; a bare "163" without ".com"
            // does not match.
            if (t.IndexOf("163.com", StringComparison.Ordinal) >= 0 || t.IndexOf("126.com", StringComparison.Ordinal) >= 0
                || t.IndexOf("yeah.net", StringComparison.Ordinal) >= 0 || t.IndexOf("netease", StringComparison.Ordinal) >= 0
                || t.IndexOf("网易", StringComparison.Ordinal) >= 0)
                return "netease";
            // The bare word needs boundaries: in "online", "line" sits at index 2 after 'n' and is
            // rejected, while "line.me" is caught by the substring test.
            if (t.IndexOf("line.me", StringComparison.Ordinal) >= 0 || t.IndexOf("line账号", StringComparison.Ordinal) >= 0
                || HasWord(t, "line"))
                return "line";
            if (t.IndexOf("kakao", StringComparison.Ordinal) >= 0) return "kakao";
            if (t.IndexOf("shopee", StringComparison.Ordinal) >= 0 || t.IndexOf("虾皮", StringComparison.Ordinal) >= 0)
                return "shopee";
            if (t.IndexOf("whatsapp", StringComparison.Ordinal) >= 0) return "whatsapp";
            // "proton" alone must be a whole word; the longer forms are matched as substrings.
            if (t.IndexOf("proton.me", StringComparison.Ordinal) >= 0 || t.IndexOf("protonmail", StringComparison.Ordinal) >= 0
                || HasWord(t, "proton"))
                return "proton";
            if (t.IndexOf("shopify", StringComparison.Ordinal) >= 0) return "shopify";
            // ---- 主流社交/社交媒体(短词 ins/ig/fb/tg 用边界防误匹配) ----
            if (t.IndexOf("meta.com", StringComparison.Ordinal) >= 0 || t.IndexOf("meta账号", StringComparison.Ordinal) >= 0
                || t.IndexOf("meta账户", StringComparison.Ordinal) >= 0 || t.IndexOf("meta ai", StringComparison.Ordinal) >= 0
                || t.IndexOf("oculus", StringComparison.Ordinal) >= 0 || HasWord(t, Meta))
                return Meta;
            // The short forms ins and ig need boundaries: "insurance" fails because 's' follows
            // "ins".
            if (t.IndexOf("instagram", StringComparison.Ordinal) >= 0 || t.IndexOf("ins账号", StringComparison.Ordinal) >= 0
                || t.IndexOf("ig账号", StringComparison.Ordinal) >= 0 || HasWord(t, "ins") || HasWord(t, "ig"))
                return "instagram";
            if (t.IndexOf("facebook", StringComparison.Ordinal) >= 0 || t.IndexOf("fb.com", StringComparison.Ordinal) >= 0
                || t.IndexOf("fb账号", StringComparison.Ordinal) >= 0 || t.IndexOf("脸书", StringComparison.Ordinal) >= 0
                || HasWord(t, "fb"))
                return "facebook";
            if (t.IndexOf("twitter", StringComparison.Ordinal) >= 0 || t.IndexOf("x.com", StringComparison.Ordinal) >= 0
                || t.IndexOf("x/twitter", StringComparison.Ordinal) >= 0 || t.IndexOf("x账号", StringComparison.Ordinal) >= 0
                || t.IndexOf("推特", StringComparison.Ordinal) >= 0)
                return "twitter";
            if (t.IndexOf("telegram", StringComparison.Ordinal) >= 0 || t.IndexOf("t.me", StringComparison.Ordinal) >= 0
                || t.IndexOf("tg账号", StringComparison.Ordinal) >= 0 || t.IndexOf("电报", StringComparison.Ordinal) >= 0
                || t.IndexOf("纸飞机", StringComparison.Ordinal) >= 0 || HasWord(t, "tg"))
                return "telegram";
            if (t.IndexOf("bilibili", StringComparison.Ordinal) >= 0 || t.IndexOf("b站", StringComparison.Ordinal) >= 0
                || t.IndexOf("哔哩", StringComparison.Ordinal) >= 0)
                return "bilibili";
            if (t.IndexOf("douyin", StringComparison.Ordinal) >= 0 || t.IndexOf("抖音", StringComparison.Ordinal) >= 0
                || t.IndexOf("tiktok", StringComparison.Ordinal) >= 0)
                return "douyin";
            if (t.IndexOf("kuaishou", StringComparison.Ordinal) >= 0 || t.IndexOf("快手", StringComparison.Ordinal) >= 0)
                return "kuaishou";
            // ---- WeChat / Apple ----
            if (t.IndexOf("weixin", StringComparison.Ordinal) >= 0 || t.IndexOf(WeChat, StringComparison.Ordinal) >= 0
                || t.IndexOf("wxid_", StringComparison.Ordinal) >= 0 || t.IndexOf("微信", StringComparison.Ordinal) >= 0)
                return WeChat;
            // The bare word apple must stand alone, and the two mail domains are matched together
            // with their '@', so only addresses at those domains count.
            if (t.IndexOf("icloud", StringComparison.Ordinal) >= 0 || t.IndexOf("apple.com", StringComparison.Ordinal) >= 0
                || t.IndexOf("apple id", StringComparison.Ordinal) >= 0 || t.IndexOf("appleid", StringComparison.Ordinal) >= 0
                || t.IndexOf("苹果", StringComparison.Ordinal) >= 0 || HasWord(t, Apple)
                || t.IndexOf("@me.com", StringComparison.Ordinal) >= 0 || t.IndexOf("@mac.com", StringComparison.Ordinal) >= 0)
                return Apple;
            // ---- Microsoft / QQ / Google ----
            if (t.IndexOf("outlook", StringComparison.Ordinal) >= 0 || t.IndexOf("hotmail", StringComparison.Ordinal) >= 0
                || t.IndexOf("live.com", StringComparison.Ordinal) >= 0 || t.IndexOf(Microsoft, StringComparison.Ordinal) >= 0
                || t.IndexOf("微软", StringComparison.Ordinal) >= 0 || t.IndexOf("xbox", StringComparison.Ordinal) >= 0
                || HasWord(t, "msn"))
                return Microsoft;
            // Checked after the Microsoft terms and before Google. A bare qq needs boundaries, so
            // a digits-only account containing no qq text falls through to Other.
            if (t.IndexOf("qq.com", StringComparison.Ordinal) >= 0 || t.IndexOf("qq邮箱", StringComparison.Ordinal) >= 0
                || t.IndexOf("qq号", StringComparison.Ordinal) >= 0
                || t.IndexOf("qq账号", StringComparison.Ordinal) >= 0 || t.IndexOf("tencent", StringComparison.Ordinal) >= 0
                || t.IndexOf("腾讯", StringComparison.Ordinal) >= 0 || HasWord(t, QQ))
                return QQ;
            // Google comes last among the known services, and the google key itself is a substring
            // term, so any text containing it matches here.
            if (t.IndexOf("gmail", StringComparison.Ordinal) >= 0 || t.IndexOf("googlemail", StringComparison.Ordinal) >= 0
                || t.IndexOf(Google, StringComparison.Ordinal) >= 0 || t.IndexOf("youtube", StringComparison.Ordinal) >= 0
                || t.IndexOf("谷歌", StringComparison.Ordinal) >= 0)
                return Google;
            // InferPriority treats this result as a signal to try the next source.
            return Other;
        }

        // 打开条目去哪:专用网址有效就用(规范化后);没有就用该公司的默认入口
        public static string OpenUrlFor(Entry e)
        {
            // The lookup falls back to Other, whose empty DefaultUrl leads to the empty-string
            // result below.
            var c = Get(e.Company);
            // A stored URL is used only when UrlHelper.IsValid accepts it; otherwise the company's
            // entry point replaces it.
            if (!string.IsNullOrEmpty(e.Url) && UrlHelper.IsValid(e.Url))
                return UrlHelper.Normalize(e.Url);
            if (!string.IsNullOrEmpty(c.DefaultUrl)) return c.DefaultUrl;
            // Empty means there is nowhere to open: there is no accepted URL and the company has
            // no default.
            return "";
        }
    }

    // 一条账号记录
    public class Entry
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Company { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Url { get; set; }
        public string Notes { get; set; }
        public string Phone { get; set; }
        public string RecoveryEmail { get; set; }
        public string Address { get; set; }
        public string Membership { get; set; }
        public string AvatarBase64 { get; set; }
        public string KeyFileName { get; set; }
        public string KeyFileBase64 { get; set; }
        public int SortOrder { get; set; }
        public string Category { get; set; }
        public string Tags { get; set; }
        public bool Favorite { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
        public DateTime PasswordChangedAt { get; set; }

        public Entry()
        {
            // Format "N" gives 32 hex digits without hyphens, and Find matches on this exact
            // string.
            Id = Guid.NewGuid().ToString("N");
            // Every string starts empty rather than null, though the ?? guards in SearchText still
            // cover null values assigned later.
            Title = string.Empty;
            // New entries sit in the catch-all section until a company is assigned.
            Company = Companies.Other;
            Username = string.Empty;
            Password = string.Empty;
            Url = string.Empty;
            Notes = string.Empty;
            Phone = string.Empty;
            RecoveryEmail = string.Empty;
            Address = string.Empty;
            Membership = string.Empty;
            AvatarBase64 = string.Empty;
            KeyFileName = string.Empty;
            KeyFileBase64 = string.Empty;
            Category = string.Empty;
            Tags = string.Empty;
            Favorite = false;
            // The three timestamps use local time and come from separate calls, so they can differ
            // by a tick.
            CreatedAt = DateTime.Now;
            UpdatedAt = DateTime.Now;
            PasswordChangedAt = DateTime.Now;
        }

        /// <summary>
        /// XmlIgnore keeps this computed value out of the serialized vault.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string SearchText
        {
            get
            {
                // Password, Membership, Category, avatar and key-file data are left out. The
                // company contributes its display name, so an unknown key is searchable under the
                // catch-all's name.
                return ((Title ?? "") + " " + (Username ?? "") + " " + (Url ?? "") + " " + (Notes ?? "") +
                    " " + (Phone ?? "") + " " + (RecoveryEmail ?? "") + " " + (Address ?? "") + " " +
                    (Tags ?? "") + " " + Companies.NameOf(Company)).ToLowerInvariant();
            }
        }

        public Entry Clone()
        {
            // This is a shallow copy, but every property is a string, number, bool or DateTime, so
            // the copy shares no mutable state with the original.
            return (Entry)MemberwiseClone();
        }
    }

    // 金库级设置:自动锁(0=不限时)、剪贴板清除秒数、提示等
    public class Settings
    {
        public int AutoLockMinutes { get; set; }
        public int ClipboardClearSeconds { get; set; }
        public string Hint { get; set; }
        public bool ShowFullEmail { get; set; }
        public string Language { get; set; } // 界面语言,缺省 auto
        public string ThemeKey { get; set; } // 主题,缺省 black
        public List<string> CompanyOrder { get; set; }

        public Settings()
        {
            AutoLockMinutes = 0;
            ClipboardClearSeconds = 30;
            Hint = string.Empty;
            ShowFullEmail = false;
            Language = "auto";
            ThemeKey = "black";
            CompanyOrder = new List<string>();
        }
    }

    // 磁盘上的金库文档:version + entries + settings
    [System.Xml.Serialization.XmlRoot("vault")]
    public class VaultDocument
    {
        /// <summary>
        /// This is a runtime-only flag that XmlIgnore excludes from the file.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool Migrated;

        public int Version { get; set; }
        public List<Entry> Entries { get; set; }
        public Settings Settings { get; set; }

        public VaultDocument()
        {
            // New documents start at version 2. On deserialization the constructor runs first, so
            // a file lacking a Version element keeps this value.
            Version = 2;
            Entries = new List<Entry>();
            Settings = new Settings();
        }

        public Entry Find(string id)
        {
            // Null or empty ids never match; otherwise a linear scan returns the first entry with
            // that id, or null.
            if (string.IsNullOrEmpty(id)) return null;
            foreach (var e in Entries)
                if (e.Id == id) return e;
            return null;
        }

        public int CountOf(string companyKey)
        {
            int n = 0;
            foreach (var e in Entries)
                if (e.Company == companyKey) n++;
            return n;
        }

        public int CompanyCount
        {
            get
            {
                // Counts distinct Company values, with null counting as one value. List.Contains
                // makes this quadratic in the number of entries.
                var seen = new List<string>();
                foreach (var e in Entries)
                    if (!seen.Contains(e.Company)) seen.Add(e.Company);
                return seen.Count;
            }
        }
    }

    // 当前选中的左侧分区
    public class Filter
    {
        public FilterKind Kind;
        public string CompanyKey;

        public Filter(FilterKind kind, string companyKey)
        {
            Kind = kind;
            CompanyKey = companyKey;
        }

        public string Title
        {
            // Any kind other than Company shows the all-accounts title.
            get { return Kind == FilterKind.Company ? Companies.NameOf(CompanyKey) : "全部账号"; }
        }
    }
}

/*
 * Keeps the encrypted vault file, its backups and a plain hint file in one directory, and builds
 * WPF theme brushes. Load derives a key from the password and the salt and iteration count stored
 * in the file, decrypts, deserializes the XML, fills missing fields and upgrades documents older
 * than version 2. Load and Save share a cached key, salt, iteration count and password, so a Save
 * with the same password skips key derivation. Save serializes and encrypts first, then copies the
 * old file into backups, writes a temporary file and swaps it in, and writes the hint last.
 * Theme.Load must run before Company or CompanyTint, because only it fills their brush tables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using System.Windows.Markup;

namespace Vault {

    public class VaultStore {
        public string Dir { get; private set; }
        /// <summary>
        /// The directory is created at construction, so the path properties below can be used at
        /// once.
        /// </summary>
        public VaultStore(string dir) { Dir = dir; Directory.CreateDirectory(Dir); }
        public string VaultPath { get { return Path.Combine(Dir, "vault.dat"); } }
        public string BackupDir { get { return Path.Combine(Dir, "backups"); } }
        public string MetaPath { get { return Path.Combine(Dir, "vault.meta"); } }
        public bool Exists { get { return File.Exists(VaultPath); } }

        // ---- 会话内密钥缓存：解锁后保存信封用，免重复跑 PBKDF2（解密成功才会缓存）----
        private byte[] _cachedKey;
        private byte[] _cachedSalt;
        private int _cachedIters;
        private string _cachedPassword;

        /// <summary>
        /// The cache is set only after DecryptWithKey returns, so a call that throws leaves any
        /// earlier cache as it was; the file is not written here.
        /// </summary>
        public VaultDocument Load(string password) {
            byte[] envelope = File.ReadAllBytes(VaultPath);

            byte[] salt  = VaultCrypto.ReadSalt(envelope);
            int    iters = VaultCrypto.ReadIterations(envelope);
            byte[] key   = VaultCrypto.DeriveKey(password, salt, iters);
            byte[] plain = VaultCrypto.DecryptWithKey(key, envelope);
            // 走到这里 = 认证通过（口令正确），缓存密钥供后续保存免重算
            _cachedKey = key; _cachedSalt = salt; _cachedIters = iters; _cachedPassword = password;

            XmlSerializer ser = new XmlSerializer(typeof(VaultDocument));
            VaultDocument doc;
            using (MemoryStream ms = new MemoryStream(plain)) {
                doc = (VaultDocument)ser.Deserialize(ms);
            }
            // Entries and Settings are filled in so that callers can iterate and read settings
            // without null checks.
            if (doc == null) throw new VaultCorruptedException("数据内容为空");
            if (doc.Entries == null) doc.Entries = new List<Entry>();
            if (doc.Settings == null) doc.Settings = new Settings();

            // ---- 向后兼容迁移 ----
            // version 1 的文档升级到 version 2：
            // 把每条记录的公司由字段推断出来写入模型，并把应用锁定
            // 值 5 分钟迁移到 0（不锁定）。其他值保持不变。
            bool legacy = doc.Version < 2;
            foreach (Entry e in doc.Entries) {
                // 字符串字段兜底（旧文件可能缺省）
                if (e.Id == null || e.Id.Length == 0) e.Id = Guid.NewGuid().ToString("N");
                // Each missing string becomes empty, so later code never sees null on an entry.
                if (e.Title == null) e.Title = "";
                if (e.Username == null) e.Username = "";
                if (e.Password == null) e.Password = "";
                if (e.Url == null) e.Url = "";
                if (e.Notes == null) e.Notes = "";
                if (e.Tags == null) e.Tags = "";
                if (e.Category == null) e.Category = "";
                if (e.AvatarBase64 == null) e.AvatarBase64 = "";
                if (e.KeyFileName == null) e.KeyFileName = "";
                if (e.KeyFileBase64 == null) e.KeyFileBase64 = "";

                // 公司：只有旧版文档（version<2）或该记录没有有效公司
                // 时才推断；否则只做规范化。
                if (legacy || string.IsNullOrWhiteSpace(e.Company))
                    e.Company = Companies.Infer(e);
                else
                    e.Company = Companies.Normalize(e.Company);
            }
            // Example: a version 1 document with AutoLockMinutes 5 comes back as version 2 with
            // AutoLockMinutes 0 and Migrated set; any other lock value, such as 10, is kept.
            if (legacy) {
                doc.Version = 2;          // 升级版本号，下次保存即落盘
                if (doc.Settings.AutoLockMinutes == 5)
                    doc.Settings.AutoLockMinutes = 0;   // 5 -> 不锁定
                doc.Migrated = true;
            }
            return doc;
        }

        /// <summary>
        /// Encryption runs before any file is touched, so if it throws, both the vault and its
        /// backups stay unchanged.
        /// </summary>
        public void Save(VaultDocument doc, string password) {
            byte[] plain = Serialize(doc);

            // 口令未变 -> 复用已缓存密钥 + 本次新 IV（PBKDF2 只跑一次，会话内保存极快）
            // 口令变了 -> 另起一轮 PBKDF2（慢一次），并刷新缓存
            byte[] envelope;
            if (_cachedKey != null && _cachedSalt != null && string.Equals(_cachedPassword, password, StringComparison.Ordinal)) {
                envelope = VaultCrypto.EncryptWithKey(_cachedKey, _cachedSalt, _cachedIters, plain);
            } else {
                byte[] salt = VaultCrypto.NewSalt();
                // A fresh salt with 240000 iterations is used for every new or changed password,
                // and the cache then holds that key.
                byte[] key  = VaultCrypto.DeriveKey(password, salt, VaultCrypto.Iterations);
                envelope = VaultCrypto.EncryptWithKey(key, salt, VaultCrypto.Iterations, plain);
                _cachedKey = key; _cachedSalt = salt; _cachedIters = VaultCrypto.Iterations; _cachedPassword = password;
            }

            // The current file is copied to backups before it is overwritten; BackupExisting
            // swallows its own errors, so a failed backup does not stop the save.
            BackupExisting();
            // The envelope goes to a sibling temporary file first, so the vault path holds either
            // the old or the new complete content when the swap succeeds.
            string tmp = VaultPath + ".tmp";
            File.WriteAllBytes(tmp, envelope);
            if (File.Exists(VaultPath)) {
                try {
                    File.Replace(tmp, VaultPath, null, true);
                } catch (Exception) {
                    // If Replace throws, the temporary file is copied over the vault and then
                    // removed; a successful Replace leaves no temporary file.
                    File.Copy(tmp, VaultPath, true);
                    TryDelete(tmp);
                }
            } else {
                File.Move(tmp, VaultPath);
            }
            // The hint is written only after the vault, and it sits outside the encrypted envelope
            // as a single line.
            WriteHint(doc.Settings == null ? "" : doc.Settings.Hint);
        }

        // 清除会话密钥缓存
        public void ClearKey() { _cachedKey = null; _cachedSalt = null; _cachedPassword = null; }

        public static byte[] Serialize(VaultDocument doc) {
            XmlSerializer ser = new XmlSerializer(typeof(VaultDocument));
            // UTF-8 without a byte order mark and with no indentation, so the plaintext holds only
            // the XML bytes.
            var opts = new System.Xml.XmlWriterSettings { Indent = false, Encoding = new System.Text.UTF8Encoding(false) };
            using (var ms = new MemoryStream()) {
                using (var xw = System.Xml.XmlWriter.Create(ms, opts)) {
                    ser.Serialize(xw, doc);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Unlike Load, this does no null filling or migration.
        /// </summary>
        public static VaultDocument Deserialize(byte[] plain) {
            XmlSerializer ser = new XmlSerializer(typeof(VaultDocument));
            using (MemoryStream ms = new MemoryStream(plain)) {
                return (VaultDocument)ser.Deserialize(ms);
            }
        }

        /// <summary>
        /// Returns the text after the first line that starts with "hint=", or empty when the file
        /// is missing or unreadable; a hint written with a line break comes back only up to that
        /// break.
        /// </summary>
        public string ReadHint() {
            try {
                if (!File.Exists(MetaPath)) return "";
                foreach (string line in File.ReadAllLines(MetaPath)) {
                    if (line.StartsWith("hint=", StringComparison.Ordinal)) return line.Substring(5);
                }
            } catch (Exception) { }
            return "";
        }
        public void WriteHint(string hint) {
            try {
                File.WriteAllText(MetaPath, "hint=" + (hint ?? ""), new System.Text.UTF8Encoding(false));
            } catch (Exception) { }
        }

        /// <summary>
        /// Names copies by local time to the second; a clash within the same second adds a counter,
        /// as in vault-20240101-120000-1.dat, and the counter goes up until a free name is found.
        /// </summary>
        public void BackupExisting() {
            try {
                if (!File.Exists(VaultPath)) return;
                Directory.CreateDirectory(BackupDir);
                string stamp = DateTime.Now.ToString("yyyyMMdd-HHmmss");
                string dest = Path.Combine(BackupDir, "vault-" + stamp + ".dat");
                int n = 1;
                while (File.Exists(dest)) {
                    dest = Path.Combine(BackupDir, "vault-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + "-" + n + ".dat");
                    n++;
                }
                // With overwrite false, an existing name throws, and the catch below swallows it,
                // so no backup is written on that call.
                File.Copy(VaultPath, dest, false);
                TrimBackups(20);   // 只需保留最近 20 份备份
            } catch (Exception) { }
        }

        /// <summary>
        /// Sorts newest first by creation time and deletes everything from index keep onward; for
        /// example, with 23 files and keep 20, the three oldest go.
        /// </summary>
        private void TrimBackups(int keep) {
            try {
                DirectoryInfo di = new DirectoryInfo(BackupDir);
                FileInfo[] files = di.GetFiles("*.dat");
                if (files.Length <= keep) return;
                List<FileInfo> list = new List<FileInfo>(files);
                list.Sort(delegate(FileInfo a, FileInfo b) { return b.CreationTime.CompareTo(a.CreationTime); });
                for (int i = keep; i < list.Count; i++) TryDelete(list[i].FullName);
            } catch (Exception) { }
        }

        /// <summary>
        /// Returns an empty list when the backup folder is missing or cannot be read, so callers
        /// need no try block.
        /// </summary>
        public List<FileInfo> ListBackups() {
            List<FileInfo> list = new List<FileInfo>();
            try {
                if (!Directory.Exists(BackupDir)) return list;
                DirectoryInfo di = new DirectoryInfo(BackupDir);
                list.AddRange(di.GetFiles("*.dat"));
                list.Sort(delegate(FileInfo a, FileInfo b) { return b.CreationTime.CompareTo(a.CreationTime); });
            } catch (Exception) { }
            return list;
        }

        private static void TryDelete(string path) { try { File.Delete(path); } catch (Exception) { } }
    }

    // ---------------- Theme ----------------
    public static class Theme {
        /// <summary>
        /// Holds the merged theme dictionary after Load; it is null before that.
        /// </summary>
        public static ResourceDictionary Dict;

        /// <summary>
        /// Needs Application.Current, and throws if the theme.xaml resource is not embedded.
        /// </summary>
        public static void Load() {
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            using (Stream s = asm.GetManifestResourceStream("theme.xaml")) {
                if (s == null) throw new InvalidOperationException("缺少嵌入资源 theme.xaml");
                Dict = (ResourceDictionary)XamlReader.Load(s);
            }
            Application.Current.Resources.MergedDictionaries.Add(Dict);

            // 按公司生成品牌色画刷与淡底画刷，启动时一次性生成。
            foreach (var c in Companies.All) {
                // Each company gets a solid brand brush and a tint with alpha 36 of 255, about 14
                // percent opacity, and both are frozen so they can be shared freely.
                Color color = ParseColor(c.ColorHex);
                var brush = new SolidColorBrush(color);
                brush.Freeze();
                CompanyBrushes[c.Key] = brush;
                var tint  = new SolidColorBrush(Color.FromArgb(36, color.R, color.G, color.B));
                tint.Freeze();
                CompanyTints[c.Key] = tint;
            }
        }

        // ---- 公司品牌色 ----
        private static readonly Dictionary<string, Brush> CompanyBrushes = new Dictionary<string, Brush>();
        private static readonly Dictionary<string, Brush> CompanyTints   = new Dictionary<string, Brush>();

        /// <summary>
        /// Example: "#FF8800" gives R 255, G 136, B 0, opaque; eight digits are read as alpha
        /// first; any other length gives gray; non-hex digits throw, and null is not handled.
        /// </summary>
        public static Color ParseColor(string hex) {
            if (hex.StartsWith("#")) hex = hex.Substring(1);
            if (hex.Length == 6)
                return Color.FromRgb(Convert.ToByte(hex.Substring(0,2),16), Convert.ToByte(hex.Substring(2,2),16), Convert.ToByte(hex.Substring(4,2),16));
            if (hex.Length == 8)
                return Color.FromArgb(Convert.ToByte(hex.Substring(0,2),16), Convert.ToByte(hex.Substring(2,2),16), Convert.ToByte(hex.Substring(4,2),16), Convert.ToByte(hex.Substring(6,2),16));
            return Colors.Gray;
        }

        /// <summary>
        /// FindResource throws when the key is missing from the application resources.
        /// </summary>
        public static Brush B(string key) { return (Brush)Application.Current.FindResource(key); }
        public static Style S(string key) { return (Style)Application.Current.FindResource(key); }

        // 公司 key -> 品牌色 / 品牌色淡底（找不到回落「其他」）
        public static Brush Company(string key)     { Brush b; return (key != null && CompanyBrushes.TryGetValue(key, out b)) ? b : CompanyBrushes["other"]; }
        /// <summary>
        /// Unknown or null keys fall back to the "other" entry, so Load must have added a company
        /// keyed "other", or this lookup throws.
        /// </summary>
        public static Brush CompanyTint(string key) { Brush b; return (key != null && CompanyTints.TryGetValue(key, out b)) ? b : CompanyTints["other"]; }

        // 任意 #RRGGBB -> 冻结画刷
        public static Brush BrushFrom(string hex) { var b = new SolidColorBrush(ParseColor(hex)); b.Freeze(); return b; }
    }
}

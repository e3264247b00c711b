using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Vault;
using Xunit;

namespace AccountVault.Tests
{
    public class VaultTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "AccountVaultTests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
        }

        static string RepoRoot([CallerFilePath] string file = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));
        }

        VaultStore SavedStore(string password)
        {
            var doc = new VaultDocument();
            doc.Entries.Add(new Entry { Company = "google", Username = "sam@gmail.com", Password = "a<>&\"'pw", Notes = "line1\nline2" });
            doc.Settings.ClipboardClearSeconds = 60;
            var store = new VaultStore(_dir);
            store.Save(doc, password);
            return store;
        }

        [Fact]
        public void SelfTestRunPassesEveryCheck()
        {
            string log = Path.Combine(Path.GetTempPath(), "selftest-" + Guid.NewGuid().ToString("N") + ".log");
            int code = SelfTest.Run(log);
            string text = File.ReadAllText(log);
            File.Delete(log);
            Assert.True(code == 0, text);
            Assert.DoesNotContain("[FAIL]", text);
        }

        [Fact]
        public void VaultStoreRoundTripsDocumentThroughAFreshStore()
        {
            SavedStore("correct horse");
            VaultDocument back = new VaultStore(_dir).Load("correct horse");
            Assert.Equal("sam@gmail.com", back.Entries[0].Username);
            Assert.Equal("a<>&\"'pw", back.Entries[0].Password);
            Assert.Equal(60, back.Settings.ClipboardClearSeconds);

            // A file written with another iteration count still opens after a save with the same password.
            var store = new VaultStore(_dir);
            byte[] salt = VaultCrypto.NewSalt();
            File.WriteAllBytes(store.VaultPath, VaultCrypto.EncryptWithKey(VaultCrypto.DeriveKey("pw", salt, 1000), salt, 1000, VaultStore.Serialize(back)));
            store.Save(store.Load("pw"), "pw");
            Assert.Equal("sam@gmail.com", new VaultStore(_dir).Load("pw").Entries[0].Username);
        }

        [Fact]
        public void WrongPasswordAndDamagedFilesAreRefused()
        {
            VaultStore store = SavedStore("correct horse");
            Assert.Throws<WrongPasswordException>(() => new VaultStore(_dir).Load("wrong horse"));

            byte[] bytes = File.ReadAllBytes(store.VaultPath);
            bytes[bytes.Length - 40] ^= 0x5A;
            File.WriteAllBytes(store.VaultPath, bytes);
            Assert.Throws<WrongPasswordException>(() => new VaultStore(_dir).Load("correct horse"));

            File.WriteAllBytes(store.VaultPath, bytes.Take(20).ToArray());
            Assert.Throws<VaultCorruptedException>(() => new VaultStore(_dir).Load("correct horse"));
            File.WriteAllText(store.VaultPath, "not a vault file at all, just some text here");
            Assert.Throws<VaultCorruptedException>(() => new VaultStore(_dir).Load("correct horse"));
        }

        [Fact]
        public void CsvKeepsQuotesCommasAndLineBreaks()
        {
            var e = new Entry { Company = "github", Title = "work, main", Username = "dev\"x\"", Password = "p,\"q\"\r\nr", Notes = "a\nb", Favorite = true };
            string csv = Csv.Export(new List<Entry> { e, new Entry { Company = "qq", Username = "12345" } });
            List<Entry> back = Csv.Import(csv);
            Assert.Equal(2, back.Count);
            Assert.Equal("work, main", back[0].Title);
            Assert.Equal("dev\"x\"", back[0].Username);
            Assert.Equal(e.Password, back[0].Password);
            Assert.Equal("a\nb", back[0].Notes);
            Assert.True(back[0].Favorite);
            Assert.Equal("qq", back[1].Company);
            Assert.Empty(Csv.Import(""));
        }

        [Fact]
        public void MasksKeepOnlyTheAllowedParts()
        {
            Assert.Equal("tes***@gmail.com", TextUtil.MaskAccount("test.work@gmail.com"));
            Assert.Equal("ab***", TextUtil.MaskAccount("ab"));
            Assert.Equal("139****5678", TextUtil.MaskPhone("13912345678"));
            Assert.Equal("123****", TextUtil.MaskPhone("1234567"));
            Assert.Equal(TextUtil.Mask("x"), TextUtil.Mask("a much longer password"));
            Assert.DoesNotContain("x", TextUtil.Mask("x"));
        }

        [Fact]
        public void UrlsAreNormalisedValidatedAndChosenForOpening()
        {
            Assert.Equal("https://github.com", UrlHelper.Normalize(" github.com "));
            Assert.Equal("http://a.com", UrlHelper.Normalize("http://a.com"));
            Assert.True(UrlHelper.IsValid("example.com/a?b=1"));
            Assert.False(UrlHelper.IsValid("not a url"));
            Assert.False(UrlHelper.IsValid("ftp://example.com"));
            Assert.False(UrlHelper.IsValid("nodot"));
            Assert.Equal("https://example.com/login", Companies.OpenUrlFor(new Entry { Company = "google", Url = "example.com/login" }));
            Assert.Equal(Companies.Get("google").DefaultUrl, Companies.OpenUrlFor(new Entry { Company = "google", Url = "bad url" }));
            Assert.Equal("", Companies.OpenUrlFor(new Entry { Company = "other", Url = "" }));
        }

        [Fact]
        public void BootOptionsReadValueSwitches()
        {
            BootOptions o = BootOptions.Parse(new[] { "--DATA", "D:/v", "--width", "abc", "--height", "700", "--unlock", "pw", "--filter", "fav", "--smoke", "--log" });
            Assert.Equal("D:/v", o.DataDir);
            Assert.Equal(0, o.Width);
            Assert.Equal(700, o.Height);
            Assert.Equal("pw", o.UnlockPassword);
            Assert.Equal("fav", o.Filter);
            Assert.True(o.Smoke);
            Assert.Null(o.LogPath);
        }

        [Fact]
        public void SmartImportParserSplitsAPastedBlock()
        {
            string text = "sam.one@gmail.com----Pass-One-1\r\n\r\nsam.two@outlook.com\r\nTwo#Pass2";
            List<Entry> rows = SmartImportParser.Parse(text, new VaultDocument());
            Assert.Equal(2, rows.Count);
            Assert.Equal("sam.one@gmail.com", rows[0].Username);
            Assert.Equal("google", rows[0].Company);
            Assert.Equal("Pass-One-1", rows[0].Password);
            Assert.Equal("sam.two@outlook.com", rows[1].Username);
            Assert.Equal("microsoft", rows[1].Company);
            Assert.Equal("Two#Pass2", rows[1].Password);
            Assert.Empty(SmartImportParser.Parse("   ", null));
        }

        [Fact]
        public void SmartImportParserStoresEveryListedLabel()
        {
            List<Entry> rows = SmartImportParser.Parse("网站: GitHub\n用户名: dev-one\n密码: pw-1\n登录地址: https://code.example.org/login", new VaultDocument());
            Assert.Single(rows);
            Assert.Equal("github", rows[0].Company);
            Assert.Equal("dev-one", rows[0].Username);
            Assert.Equal("https://code.example.org/login", rows[0].Url);
            Assert.True(string.IsNullOrEmpty(rows[0].Address));
        }

        [Fact]
        public void EmbeddedThemeNamesEveryKeyTheCodeAsksFor()
        {
            string theme;
            using (Stream s = typeof(VaultStore).Assembly.GetManifestResourceStream("theme.xaml"))
            {
                Assert.NotNull(s);
                theme = new StreamReader(s).ReadToEnd();
            }
            var keys = new HashSet<string>();
            var patterns = new[] { @"Theme\.[BS]\(""(\w+)""\)", @"BtnText\(""(\w+)""", @",\s*[\d.]+,\s*""(\w+)""\s*," };
            foreach (string file in Directory.GetFiles(Path.Combine(RepoRoot(), "src"), "*.cs"))
                foreach (string p in patterns)
                    foreach (Match m in Regex.Matches(File.ReadAllText(file), p)) keys.Add(m.Groups[1].Value);
            Assert.Contains("BtnPrimary", keys);
            foreach (string key in keys) Assert.True(theme.Contains("x:Key=\"" + key + "\""), "theme.xaml lacks " + key);
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Vault
{
    /// <summary>无头自测</summary>
    public static class SelfTest
    {
        public static int Run(string logPath)
        {
            var sb = new StringBuilder();
            int passed = 0, failed = 0;
            Action<string, bool, string> ok = delegate(string name, bool cond, string detail)
            {
                if (cond) passed++; else failed++;
                sb.AppendLine((cond ? "[PASS] " : "[FAIL] ") + name + (string.IsNullOrEmpty(detail) ? "" : "  -> " + detail));
            };

            string tmp = Path.Combine(Path.GetTempPath(), "AccountVaultSelfTest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tmp);
            try
            {
                // 1) 加解密往返 + 错误密码 + 篡改检测
                var rnd = new Random(7);
                byte[] src = new byte[100000];
                rnd.NextBytes(src);
                byte[] enc = VaultCrypto.Encrypt("P@ssw0rd-中文-2026", src);
                byte[] dec = VaultCrypto.Decrypt("P@ssw0rd-中文-2026", enc);
                ok("AES 加解密往返", BytesEqual(src, dec), "长度 " + src.Length);
                ok("密文与明文不同", !BytesEqual(src, enc), "");
                bool wrongRejected = false;
                try { VaultCrypto.Decrypt("", enc); }
                catch (WrongPasswordException) { wrongRejected = true; }
                ok("错误主密码被拒绝", wrongRejected, "");
                byte[] tampered = (byte[])enc.Clone();
                tampered[tampered.Length / 2] ^= 0x5A;
                bool tamperRejected = false;
                try { VaultCrypto.Decrypt("P@ssw0rd-中文-2026", tampered); }
                catch (Exception) { tamperRejected = true; }
                ok("篡改文件被拒绝", tamperRejected, "");

                // 2) 保险箱读写往返
                var store = new VaultStore(Path.Combine(tmp, "data"));
                var doc = new VaultDocument();
                doc.Settings.Hint = "生日 + 宠物名";
                doc.Settings.AutoLockMinutes = 0;
                var e1 = new Entry();
                e1.Title = "me@example.com";
                e1.Company = "google";
                e1.Username = "me@example.com"; e1.Password = "a<>&\"'密码";
                e1.Url = "https://mail.google.com/mail/u/0/"; e1.Tags = "工作,代码"; e1.Favorite = true;
                e1.Phone = "12345"; e1.RecoveryEmail = "recovery@example.com"; e1.Address = "Test address"; e1.Membership = "是";
                doc.Entries.Add(e1);
                var e2 = new Entry();
                e2.Title = "QQ 邮箱"; e2.Company = "qq"; e2.Username = "12345@qq.com"; e2.Password = "x";
                e2.Url = "https://mail.qq.com/";
                doc.Entries.Add(e2);
                store.Save(doc, "master-key-123");
                ok("保险箱文件已写入", store.Exists, store.VaultPath);
                ok("明文不外泄", File.ReadAllBytes(store.VaultPath).Length > 0
                   && !Encoding.UTF8.GetString(File.ReadAllBytes(store.VaultPath)).Contains("Google"), "");
                var loaded = store.Load("master-key-123");
                ok("新增资料加密保存往返", loaded.Entries[0].Phone == e1.Phone && loaded.Entries[0].RecoveryEmail == e1.RecoveryEmail
                   && loaded.Entries[0].Address == e1.Address && loaded.Entries[0].Membership == e1.Membership, "");
                ok("新增平台可识别", Companies.Get("instagram").Name == "Instagram" && Companies.Get("kuaishou").Name == "快手"
                   && Companies.Get("apple").Name == "Apple" && Companies.Get("wechat").Name == "微信"
                   && Companies.Get("github").Name == "GitHub" && Companies.Get("line").Name == "LINE"
                   && Companies.Get("kakao").Name == "Kakao" && Companies.Get("shopee").Name == "Shopee"
                   && Companies.Get("proton").Name == "Proton", "");
                ok("条目数量一致", loaded.Entries.Count == 2, loaded.Entries.Count.ToString());
                ok("特殊字符保真", loaded.Entries[0].Password == "a<>&\"'密码", loaded.Entries[0].Password);
                ok("收藏状态保真", loaded.Entries[0].Favorite, "");
                ok("标签保真", loaded.Entries[0].Tags == "工作,代码", loaded.Entries[0].Tags);
                ok("公司保真", loaded.Entries[0].Company == "google" && loaded.Entries[1].Company == "qq",
                   loaded.Entries[0].Company + " / " + loaded.Entries[1].Company);
                ok("设置保真", loaded.Settings.Hint == "生日 + 宠物名" && loaded.Settings.AutoLockMinutes == 0, "");
                ok("密码提示已落盘", store.ReadHint() == "生日 + 宠物名", store.ReadHint());
                // 自动备份
                store.Save(loaded, "master-key-123");
                ok("自动备份已生成", store.ListBackups().Count >= 1, store.ListBackups().Count.ToString());

                // 3) CSV 往返
                string csv = Csv.Export(loaded.Entries);
                var back = Csv.Import(csv);
                ok("新增资料 CSV 往返", back.Count > 0 && back[0].Phone == e1.Phone && back[0].RecoveryEmail == e1.RecoveryEmail
                   && back[0].Address == e1.Address && back[0].Membership == e1.Membership, "");
                ok("CSV 往返数量", back.Count == 2, back.Count.ToString());
                ok("CSV 公司列", csv.Contains("Google"), csv.Split('\n')[0].Trim());
                ok("CSV 引号/换行处理", csv.Contains("\"a<>&\"\"'密码\""), csv.Split('\n')[1].Trim());
                var e3 = new Entry(); e3.Company = "microsoft"; e3.Username = "带,逗号\"引号"; e3.Notes = "第一行\n第二行";
                var back3 = Csv.Import(Csv.Export(new List<Entry> { e3 }));
                ok("CSV 复杂字段", back3.Count == 1 && back3[0].Username == e3.Username && back3[0].Notes == e3.Notes
                   && back3[0].Company == "microsoft", "");

                // 4) 公司推测 / 默认地址
                var gm = new Entry(); gm.Url = "https://mail.google.com/mail/u/1/";
                var ol = new Entry(); ol.Url = "https://outlook.live.com/mail/0/";
                var an = new Entry(); an.Url = "https://claude.ai/";
                ok("公司推测", Companies.Infer(gm) == "google" && Companies.Infer(ol) == "microsoft" && Companies.Infer(an) == "anthropic",
                   Companies.Infer(gm) + "/" + Companies.Infer(ol) + "/" + Companies.Infer(an));
                ok("默认邮箱地址", Companies.DefaultUrlFor("google", 2) == "https://mail.google.com/mail/u/2/"
                   && Companies.DefaultUrlFor("microsoft", 1) == "https://outlook.live.com/mail/1/", "");

                // 5) 旧格式兼容（无 company、5 分钟自动锁定 -> 迁移）
                var legacy = new VaultDocument();
                legacy.Version = 1; legacy.Settings.AutoLockMinutes = 5;
                var le = new Entry(); le.Company = null; le.Title = "旧邮箱"; le.Username = "old@gmail.com";
                le.Url = "https://mail.google.com/mail/u/0/";
                legacy.Entries.Add(le);
                var legacyStore = new VaultStore(Path.Combine(tmp, "legacy"));
                File.WriteAllBytes(legacyStore.VaultPath, VaultCrypto.Encrypt("legacy-pass", VaultStore.Serialize(legacy)));
                var lq = legacyStore.Load("legacy-pass");
                ok("旧数据公司迁移", lq.Entries[0].Company == "google", lq.Entries[0].Company);
                ok("旧数据默认不自动锁定", lq.Settings.AutoLockMinutes == 0 && lq.Migrated, lq.Settings.AutoLockMinutes + " migrated=" + lq.Migrated);

                // 6) 密码生成 + 强度
                var gen = PasswordTools.Generate(24, true, true, true, true, false);
                ok("生成密码长度", gen.Length == 24, gen);
                bool hasLower = false, hasUpper = false, hasDigit = false, hasSymbol = false;
                foreach (char c in gen)
                {
                    if (char.IsLower(c)) hasLower = true; else if (char.IsUpper(c)) hasUpper = true; else if (char.IsDigit(c)) hasDigit = true; else hasSymbol = true;
                }
                ok("生成密码包含全部字符类", hasLower && hasUpper && hasDigit && hasSymbol, gen);
                var genAmb = PasswordTools.Generate(32, true, true, true, true, true);
                bool noAmb = true;
                foreach (char c in genAmb) if ("lI1O0o".IndexOf(c) >= 0) noAmb = false;
                ok("避免易混淆字符", noAmb, genAmb);
                ok("强度识别", PasswordTools.Strength(genAmb).Level >= 2, PasswordTools.Strength(genAmb).Bits + " bits");

                // 7) URL 处理
                ok("URL 补全协议", UrlHelper.Normalize("github.com") == "https://github.com", UrlHelper.Normalize("github.com"));
                ok("URL 有效性", UrlHelper.IsValid("https://example.com/a?b=1"), "");

                // 8) 语种
                ok("20 种语言支持与切换",
                   L.Supported.Length == 21 && new Func<bool>(delegate
                   {
                       L.Set("en"); bool en = L.T("app") == "AccountPad"; L.Set("ja"); bool jp = L.T("lock") == "ロック"; L.Set("zh-CN");
                       return en && jp;
                   })(), "langs=" + (L.Supported.Length - 1));
                ok("邮箱/电话/住址/昵称脱敏显示",
                   TextUtil.MaskAccount("test.work@gmail.com") == "tes***@gmail.com"
                   && TextUtil.MaskAccount("88442211@qq.com") == "884***@qq.com"
                   && TextUtil.MaskAccount("ab@outlook.com") == "ab***@outlook.com"
                   && TextUtil.MaskAccount("myaccount") == "mya***"
                   && TextUtil.MaskPhone("13912345678") == "139****5678"
                   && TextUtil.MaskAddress("1234 Sample St, Tacoma") == "123******"
                   && TextUtil.MaskNickname("主工作账号") == "主工***", TextUtil.MaskNickname("主工作账号") + " / " + TextUtil.MaskAccount("test.work@gmail.com"));

                // 9) 剪贴板智能批量导入：一次多账号精准分开，平台稳定识别，账号密码不串行
                var smart = SmartImportParser.Parse(
                    "Meta" + "\n" + "alice@gmail.com----Pass123!" + "\n\n" + "未知站点|bob123|Sec!99"
                    + "\n\n" + "平台：微信" + "\n" + "账号：wx_test" + "\n" + "密码：WxPass!88"
                    + "\n" + "平台：OpenAI" + "\n" + "账号：gpt@gmail.com" + "\n" + "密码：GptPass!99"
                    + "\n\n" + "user1@gmail.com" + "\n" + "PwLine1!" + "\n" + "user2@outlook.com" + "\n" + "PwLine2!"
                    + "\n\n" + "Meta 账号：m@outlook.com 密码：MetaPw!9", doc);
                ok("剪贴板批量多账号精准识别",
                   smart.Count == 7
                   && smart[0].Company == "meta" && smart[0].Password == "Pass123!"
                   && smart[1].Company == "other" && smart[1].Username == "bob123"
                   && smart[2].Company == "wechat" && smart[2].Password == "WxPass!88"
                   && smart[3].Company == "openai" && smart[3].Username == "gpt@gmail.com"
                   && smart[4].Company == "google" && smart[4].Password == "PwLine1!"
                   && smart[5].Company == "microsoft" && smart[5].Password == "PwLine2!"
                   && smart[6].Company == "meta" && smart[6].Username == "m@outlook.com",
                   "parsed=" + smart.Count);
            }
            catch (Exception ex)
            {
                failed++;
                sb.AppendLine("[FAIL] 未捕获异常: " + ex);
            }
            finally
            {
                try { Directory.Delete(tmp, true); } catch (Exception) { }
            }

            sb.AppendLine();
            sb.AppendLine("PASSED=" + passed + " FAILED=" + failed);
            string report = sb.ToString();
            try { if (!string.IsNullOrEmpty(logPath)) File.WriteAllText(logPath, report, new UTF8Encoding(false)); }
            catch (Exception) { }
            try { Console.Out.Write(report); Console.Out.Flush(); } catch (Exception) { }
            return failed == 0 ? 0 : 1;
        }

        private static bool BytesEqual(byte[] a, byte[] b)
        {
            if (a.Length != b.Length) return false;
            for (int i = 0; i < a.Length; i++) if (a[i] != b[i]) return false;
            return true;
        }
    }
}

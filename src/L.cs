/*
 * Holds every interface text of the app in per-language tables and resolves a text key to the text
 * for the current language. The static constructor fills all tables once through BuildAll and Reg.
 * Set then turns a stored choice, or "auto" through DetectSystem, into ActiveCode, which every
 * later T call reads. T walks a fixed chain: active language, English, Simplified Chinese, then
 * the key itself, so partial tables still yield text. The params overload of T formats that text
 * with arguments, and IndexOf maps a code back to its position in Supported. All of this state is
 * static and shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Vault
{
    /// <summary>
    /// 全局多语言。内置 20 种语言的覆盖字典，缺失 key 依次回退到英文、简体中文。
    /// </summary>
    public static class L
    {
        /// <summary>界面语言候选</summary>
        public static readonly LangOption[] Supported = new[]
        {
            new LangOption("auto", "自动 / Auto"),
            new LangOption("zh-CN", "简体中文"),
            new LangOption("en", "English"),
            new LangOption("zh-TW", "繁體中文"),
            new LangOption("es", "Español"),
            new LangOption("fr", "Français"),
            new LangOption("de", "Deutsch"),
            new LangOption("ja", "日本語"),
            new LangOption("ko", "한국어"),
            new LangOption("pt", "Português"),
            new LangOption("ru", "Русский"),
            new LangOption("ar", "العربية"),
            new LangOption("hi", "हिन्दी"),
            new LangOption("it", "Italiano"),
            new LangOption("tr", "Türkçe"),
            new LangOption("vi", "Tiếng Việt"),
            new LangOption("th", "ไทย"),
            new LangOption("id", "Bahasa Indonesia"),
            new LangOption("nl", "Nederlands"),
            new LangOption("pl", "Polski"),
            new LangOption("uk", "Українська"),
        };

        /// <summary>
        /// The code last passed to Set, with blank input turned into "auto". It is kept as given
        /// even when no table exists for it, so it records the choice rather than what is shown. It
        /// starts as "auto" and is never null or blank afterwards.
        /// </summary>
        public static string SelectedCode { get; private set; }
        /// <summary>
        /// The code whose table T consults first. Set only ever assigns "en", a code returned by
        /// DetectSystem, or a code that has a registered table. That code keeps the caller's
        /// casing, which still matches because Dict ignores case. It is never null once the static
        /// constructor has run.
        /// </summary>
        public static string ActiveCode { get; private set; }

        /// <summary>
        /// Language code to (text key to text). Codes match ignoring case, so "ZH-cn" finds the
        /// "zh-CN" table. The inner tables built by Reg compare keys ordinally, so text keys are
        /// case-sensitive: "Save" does not find "save".
        /// </summary>
        static readonly Dictionary<string, Dictionary<string, string>> Dict =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Runs once, before the first use of L. Static field initialisers run before this body, so
        /// Dict and Supported already exist when BuildAll fills the tables.
        /// </summary>
        static L()
        {
            // The stored choice starts as automatic, but nothing in this constructor runs
            // detection.
            SelectedCode = "auto";
            // Until Set is called, T serves Simplified Chinese whatever the system language is. A
            // Set("auto") call is what switches to the detected language.
            ActiveCode = "zh-CN";
            // Registers all twenty tables before Set, DetectSystem or T can read Dict, since the
            // first touch of L runs this constructor to completion.
            BuildAll();
        }

        /// <summary>
        /// Records a choice and picks the active table. Traces: Set("fr") gives ActiveCode "fr";
        /// Set("xx") keeps SelectedCode "xx" but sets ActiveCode to "en"; Set("auto") on a "de-AT"
        /// system gives "de". Automatic mode is resolved only at the moment of this call, so a
        /// later change of system language needs another Set call to take effect.
        /// </summary>
        public static void Set(string code)
        {
            // Null, empty or whitespace-only input means automatic, the same way IndexOf treats
            // blank input as the auto entry.
            if (string.IsNullOrWhiteSpace(code)) code = "auto";
            // Stored before validation: an unknown code stays in SelectedCode while ActiveCode
            // falls back below.
            SelectedCode = code;
            // "auto" is matched ignoring case, so "AUTO" also triggers detection. Any other code
            // is kept only if Dict has a table for it, otherwise English is used. A code with a
            // table but odd casing, such as "JA", is stored as given and still finds the "ja"
            // table.
            if (string.Equals(code, "auto", StringComparison.OrdinalIgnoreCase))
                ActiveCode = DetectSystem();
            else
                ActiveCode = Dict.ContainsKey(code) ? code : "en";
        }

        /// <summary>
        /// Finds the position of a code in Supported, ignoring case. Index 0 is the "auto" entry,
        /// which doubles as the result for blank or unknown codes. For example, IndexOf("de") is 6,
        /// IndexOf("xx") is 0 and IndexOf(null) is 0.
        /// </summary>
        public static int IndexOf(string code)
        {
            // Blank input returns 0 straight away, the auto entry, matching how Set turns a blank
            // code into "auto".
            if (string.IsNullOrWhiteSpace(code)) return 0;
            // Linear scan over the 21 entries of Supported; the first entry whose code matches
            // wins.
            for (var i = 0; i < Supported.Length; i++)
                if (string.Equals(Supported[i].Code, code, StringComparison.OrdinalIgnoreCase)) return i;
            // With no match it returns the auto entry rather than -1, so the result is always a
            // usable index into Supported.
            return 0;
        }

        /// <summary>
        /// Maps the current UI culture to a code that has a table. Traditional Chinese regions and
        /// scripts are tested before the generic Chinese test, because "zh-TW" also starts with
        /// "zh" and would otherwise land in Simplified Chinese. Traces: "zh-HK" gives "zh-TW",
        /// "zh-SG" gives "zh-CN", "pt-BR" gives "pt", and "sv-SE" gives "sv", which has no table,
        /// so the result is "en".
        /// </summary>
        public static string DetectSystem()
        {
            // Any exception raised while reading the culture is swallowed, so detection still
            // yields a code: English, from the final return.
            try
            {
                // Name is the full culture tag, such as "zh-HK" or "fr-CA". It is read once and
                // reused by the prefix and substring tests below.
                var name = CultureInfo.CurrentUICulture.Name;
                // Hong Kong, Macau, Taiwan and any name containing the Hant script subtag all map
                // to the Traditional table. Every test here ignores case, and the first three are
                // prefix matches.
                if (name.StartsWith("zh-TW", StringComparison.OrdinalIgnoreCase)
                    || name.StartsWith("zh-HK", StringComparison.OrdinalIgnoreCase)
                    || name.StartsWith("zh-MO", StringComparison.OrdinalIgnoreCase)
                    || name.IndexOf("Hant", StringComparison.OrdinalIgnoreCase) >= 0) return "zh-TW";
                // The remaining Chinese names, such as "zh-CN", "zh-SG" or plain "zh", use
                // Simplified Chinese.
                if (name.StartsWith("zh", StringComparison.OrdinalIgnoreCase)) return "zh-CN";
                // For other languages only the two-letter language code is used, so the region is
                // ignored: "es-MX" becomes "es". Lower-casing keeps the returned code consistent
                // with the registered codes, although Dict would match either case.
                var two = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLowerInvariant();
                // Only codes that have a table are returned, which keeps ActiveCode pointing at a
                // registered table.
                if (Dict.ContainsKey(two)) return two;
            }
            catch (Exception) { }
            // Reached for any language without a table, and after an exception above.
            return "en";
        }

        /// <summary>取文案。回退顺序：当前语言 → 英文 → 简体中文 → key 本身。</summary>
        public static string T(string key)
        {
            // The first hit wins. Example: with ActiveCode "ar" and key "copy_pw", the Arabic
            // table lacks the key and English has "Copy Password", which is returned. The key must
            // not be null, since Dictionary lookups reject a null key with ArgumentNullException.
            Dictionary<string, string> d;
            // Step one is the active table. It normally exists because ActiveCode only takes
            // registered codes, and TryGetValue means a missing table just skips to the next step.
            if (Dict.TryGetValue(ActiveCode, out d))
            {
                string v;
                // A hit in the active language ends the search, so English and Chinese values are
                // never consulted for keys the active table has.
                if (d.TryGetValue(key, out v)) return v;
            }
            Dictionary<string, string> en;
            // Step two is English. Partial tables such as ja or pl rely on it for keys they lack:
            // "theme_pink" with ja active yields "Dusty Rose".
            if (Dict.TryGetValue("en", out en))
            {
                string v;
                if (en.TryGetValue(key, out v)) return v;
            }
            Dictionary<string, string> zh;
            // Step three is Simplified Chinese, reached only for keys absent from both the active
            // table and the English table.
            if (Dict.TryGetValue("zh-CN", out zh))
            {
                string v;
                if (zh.TryGetValue(key, out v)) return v;
            }
            // Last resort: the key itself is returned, so a mistyped key such as "sav" appears on
            // screen as "sav" instead of the call throwing.
            return key;
        }

        /// <summary>带格式化参数的文案，如 T("last_mod", date)。</summary>
        public static string T(string key, params object[] args)
        {
            // Looks the text up first, then substitutes the arguments. With English active,
            // T("total_sub", 12, 3) gives "12 accounts · 3 companies". If the text has more
            // placeholders than arguments, as in T("total_sub", 12), string.Format throws
            // FormatException and the unformatted "{0} accounts · {1} companies" is returned.
            // Extra arguments are ignored. Dates and numbers are formatted with the thread's
            // current culture, not with ActiveCode.
            try { return string.Format(T(key), args); } catch (Exception) { return T(key); }
        }
        /// <summary>
        /// Turns a flat key, value, key, value array into one language table and stores it under
        /// lang. Example: {"a","1","b","2","c"} gives a→1 and b→2. The unpaired "c" is dropped
        /// because the loop requires i+1 to be in range.
        /// </summary>
        static void Reg(string lang, string[] pairs)
        {
            // Ordinal comparer: text keys must match exactly, including case, unlike the language
            // codes in Dict.
            var d = new Dictionary<string, string>(StringComparer.Ordinal);
            // Uses the indexer rather than Add, so a key listed twice keeps its later value
            // instead of throwing.
            for (var i = 0; i + 1 < pairs.Length; i += 2) d[pairs[i]] = pairs[i + 1];
            // Replaces any table already stored under this code (matched ignoring case) instead of
            // merging, so calling Reg twice for one language keeps only the second list.
            Dict[lang] = d;
        }

        /// <summary>
        /// Registers twenty tables, one for each non-auto code in Supported, so every code picked
        /// from that list resolves to its own table in Set. The zh-CN and en tables are by far the
        /// largest. The others list fewer keys and depend on T's fallback for the rest.
        /// Placeholders such as {0} let each language put the argument where its grammar needs it.
        /// </summary>
        static void BuildAll()
        {
            // Simplified Chinese table, also T's third fallback. Values containing {0} or {1} are
            // format templates for the params overload of T. The qi_placeholder value holds
            // embedded \n line breaks, so it spans several lines when shown.
            Reg("zh-CN", new[] {
              "app","账号管理板",
              "lock","锁定","hide_info","隐藏信息","show_info","显示信息","search","搜索","new","新建","new_acc","新建账号","import","导入","quick_import","一键导入",
              "companies","公司","all_acc","全部账号","settings","设置与备份","edit","编辑","delete","删除","delete_acc","删除账号","save","保存","cancel","取消","done","完成","ok","好的",
              "account","账号","email_acc","邮箱 / 账号","username","用户名 / 昵称","password","密码","url","网址","phone","电话","recovery","辅助邮箱","address","住址","notes","备注","tags","标签",
              "open_mail","打开邮箱","open_site","打开网站","open_url","打开网址","copy_acc","复制账号","copy_pw","复制密码","fav","收藏","unfav","取消收藏",
              "select_hint","选择一个账号查看详情","empty_title","还没有账号","empty_desc","点左侧「新建」或「导入」添加账号","no_match","没有匹配的账号","last_mod","最后修改于 {0}","count_acc","{0} 个账号","total_sub","共 {0} 个账号 · {1} 家公司","footer_enc","{0} 个账号 · AES-256 本地加密",
              "sec_security","安全","sec_general","语言与界面","sec_data","数据与备份","sec_about","关于",
              "lang_title","界面语言","lang_desc","支持全球 20 种常用语言，切换后立即生效",
              "autolock","自动锁定","clip_clear","剪贴板自动清除","change_pw","修改主密码","lock_now","立即锁定","vault_loc","秘钥数据文件存放位置","change_loc","更改存放位置","open_dir","打开所在文件夹","open_bak","打开备份文件夹",
              "exp_bak","导出加密备份","exp_csv","导出 CSV","imp_csv","导入 CSV",
              "unlock","解锁","create_vault","创建账号本","master_pw","主密码","set_master_pw","设置主密码","unlock_sub","输入主密码，解锁你的账号库","create_sub","第一次使用，先为你的账号库设置一把钥匙","forgot_pw","忘记主密码？",
              "other","其他","avatar","头像","pick_avatar","选择头像","reset_avatar","恢复默认","generate","生成","read_clip","读取剪贴板","preview","识别预览","not_set","未设置","saved_instant","修改即时保存","copied","{0}已复制",
              "qi_title","一键导入账号","qi_sub","自动识别剪贴板中的公司、账号与密码，无法识别的公司自动归入「其他」","qi_prompt","粘贴账号信息（支持单条、批量多行或「账号/密码」键值格式）",
              "qi_placeholder","示例格式（支持一次粘贴多条，空行分隔）：\n平台：Google\n用户名：山姆·示例\n账号：sam.sample@gmail.com\n密码：MyPass2026!\n手机：13800138000\n辅助邮箱：backup@outlook.com\n备注：工作主账号",
              "qi_preview_empty","识别预览 · 暂无可导入条目","qi_empty_hint","粘贴内容后将在此自动识别并预览公司、账号和密码","qi_preview_count","识别预览 · 已自动解析 {0} 个账号（点击任意条目可编辑）",
              "qi_btn_count","一键导入 ({0})","qi_tip_edit","点击编辑此账号信息","qi_tip_remove","移出导入列表","qi_no_account","未填写账号","qi_no_pw","未识别到密码","qi_pw_prefix","密码：{0}",
              "ed_edit_acc","编辑账号","ed_new_sub","选公司、填邮箱和密码，一个按钮直接进入","ed_edit_sub","修改后立即加密保存","ed_avatar_hint","可选 · 加密保存在本地","ed_name_ph","填写后主页将优先显示此用户名","ed_name_hint","可选 · 优先于邮箱显示",
              "ed_acc_ph","例如：name@gmail.com","ed_required","必填","ed_optional","可选","ed_pw_hint","点右侧可生成 20 位随机密码","ed_pw_gen_tip","生成 20 位随机密码","ed_pw_empty","还没有填写密码","ed_pw_strength","强度 {0} · 约 {1} bit",
              "pem_label","密钥文件 (.pem)","pem_hint","支持 .pem / .key / .ppk / .crt · 加密保存","pem_import","导入密钥文件 (.pem)","pem_remove","移除","pem_none","未添加","pem_not_uploaded","未上传",
              "pem_upload","上传 .pem","pem_upload_tip","选择 .pem / .key / .ppk 密钥文件并加密保存","pem_copy_tip","复制 PEM 文本","pem_export_tip","导出密钥文件","pem_replace_tip","更换密钥文件",
              "ed_co_hint","决定默认访问地址","ed_url_label","访问地址","ed_url_hint","点按钮时打开","ed_url_ph","例如：https://mail.google.com/mail/u/0/","ed_url_default","留空将使用 {0}","ed_url_none","留空则不显示打开按钮","ed_url_open","卡片上的「{0}」会打开这个地址",
              "ed_phone_ph","绑定的电话号码","ed_rec_ph","用于恢复账号的邮箱","ed_addr_ph","个人地址","ed_notes_ph","用途、绑定信息、二次验证…",
              "ed_err_acc","请填写邮箱或账号","ed_err_url","访问地址格式不正确，例如 mail.google.com","ed_err_pem_size","密钥文件过大（最大支持 2 MB）",
              "set_autolock_desc","默认不锁定，一次登录用到关闭；可改为闲置后自动收起","set_never","永不","set_15m","15 分钟","set_30m","30 分钟","set_1h","1 小时","set_clip_desc","复制密码后自动清空，避免留在剪贴板里","set_15s","15 秒","set_30s","30 秒","set_60s","60 秒","set_no_clear","不自动清除",
              "set_session","会话","set_session_desc","立即锁定后需要重新输入主密码","set_stats","共 {0} 个账号 · 加密文件 {1} · 自动备份 {2} 个","set_ver","版本 {0} · Windows 桌面版",
              "set_about_crypto","加密方式：AES-256-CBC + HMAC-SHA256（加密后再校验完整性），密钥由 PBKDF2-SHA256 迭代 240,000 次派生。数据只保存在本机，不联网、不上传。","set_about_warn","主密码不会被保存，忘记后无法找回。建议定期导出加密备份。",
              "ul_note","主密码只用来加密本机数据，不会上传、也不会被保存。忘记后无法找回，请记牢或写在安全的地方。","ul_confirm","再次输入","ul_hint_label","密码提示（可选）","ul_hint_ph","例如：老地方 + 生日","ul_hint_prefix","提示：{0}","ul_footer","AES-256 加密 · 数据只保存在本机",
              "ul_forgot_title","关于主密码","ul_forgot_msg","主密码只存在于你的记忆里，没有找回通道。\n\n如果确实忘记了，可以删除数据目录中的 vault.dat 重新开始，但旧数据将无法解密。",
              "ul_unlocking","正在解锁…","ul_creating","正在创建…","ul_pw_hint_len","至少 8 位，建议 16 位以上","ul_err_min8","主密码至少需要 8 位","ul_err_mismatch","两次输入的密码不一致","ul_err_empty","请输入主密码","ul_err_wrong","主密码不正确，请重试","ul_err_create","创建失败：{0}","ul_err_corrupt","数据文件无法读取：{0}","ul_err_open","打开失败：{0}",
              "nav_keys","密钥","nav_favorites","收藏","keys_sub","共 {0} 个含密钥文件的账号","fav_sub","共 {0} 个收藏账号",
              "close_detail","关闭详情","tip_hide_info","单击切换显示或隐藏昵称、邮箱、电话、住址及辅助邮箱","tip_co_row","单击筛选 · 长按上下拖动调整公司顺序","tip_co_group","单击折叠/展开 · 长按上下拖动调整公司顺序","tip_entry_card","单击查看详情 · 双击编辑 · 长按上下拖动排序",
              "win_min","最小化","win_max","最大化","win_restore","还原","win_close","关闭","show_pw","显示密码","hide_pw","隐藏密码",
              "theme_black","深曜炭黑","theme_white","素雅绒白","theme_deepgreen","极夜墨绿","theme_purple","深曜暮紫","theme_pink","深雾玫粉"
            });

            // English table, T's second fallback, so any key missing from a partial table appears
            // in English. Its templates keep the same placeholder numbers as the Chinese ones,
            // e.g. ed_pw_strength takes {0} and {1}, so a single call with two arguments works in
            // both.
            Reg("en", new[] {
              "app","AccountPad",
              "lock","Lock","hide_info","Hide Info","show_info","Show Info","search","Search","new","New","new_acc","New Account","import","Import","quick_import","Quick Import",
              "companies","Companies","all_acc","All Accounts","settings","Settings & Backup","edit","Edit","delete","Delete","delete_acc","Delete Account","save","Save","cancel","Cancel","done","Done","ok","OK",
              "account","Account","email_acc","Email / Account","username","Username / Nickname","password","Password","url","Website","phone","Phone","recovery","Recovery Email","address","Address","notes","Notes","tags","Tags",
              "open_mail","Open Mail","open_site","Open Site","open_url","Open URL","copy_acc","Copy Account","copy_pw","Copy Password","fav","Favorite","unfav","Unfavorite",
              "select_hint","Select an account to view details","empty_title","No Accounts Yet","empty_desc","Click New or Import on the left to add accounts","no_match","No matching accounts","last_mod","Updated {0}","count_acc","{0} accounts","total_sub","{0} accounts · {1} companies","footer_enc","{0} accounts · AES-256 Local",
              "sec_security","Security","sec_general","Language & Appearance","sec_data","Data & Backup","sec_about","About",
              "lang_title","Interface Language","lang_desc","20 languages supported, applied immediately",
              "autolock","Auto-Lock","clip_clear","Auto-Clear Clipboard","change_pw","Change Master Password","lock_now","Lock Now","vault_loc","Vault Key File Location","change_loc","Change Location","open_dir","Open Folder","open_bak","Open Backups",
              "exp_bak","Export Encrypted Backup","exp_csv","Export CSV","imp_csv","Import CSV",
              "unlock","Unlock","create_vault","Create Book","master_pw","Master Password","set_master_pw","Set Master Password","unlock_sub","Enter your master password to unlock","create_sub","Set a master password for your local vault","forgot_pw","Forgot password?",
              "other","Other","avatar","Avatar","pick_avatar","Choose Image","reset_avatar","Reset","generate","Generate","read_clip","Paste Clipboard","preview","Preview","not_set","Not set","saved_instant","Changes saved automatically","copied","{0} copied",
              "qi_title","Quick Import Accounts","qi_sub","Auto-detect company, account, and password from clipboard (unmatched go to Other)","qi_prompt","Paste account info (single, multi-line batch, or Key: Value format)",
              "qi_placeholder","Example (paste multiple accounts separated by blank lines):\nPlatform: Google\nUsername: Sam Sample\nAccount: sam.sample@gmail.com\nPassword: MyPass2026!\nPhone: +1 555-019-2834\nRecovery Email: backup@outlook.com\nNotes: Main work account",
              "qi_preview_empty","Preview · No items detected","qi_empty_hint","Paste text above to auto-detect and preview company, account, and password","qi_preview_count","Preview · {0} accounts detected (click any item to edit)",
              "qi_btn_count","Quick Import ({0})","qi_tip_edit","Click to edit this account","qi_tip_remove","Remove from list","qi_no_account","No account","qi_no_pw","No password detected","qi_pw_prefix","Password: {0}",
              "ed_edit_acc","Edit Account","ed_new_sub","Choose a company, enter account & password, then save","ed_edit_sub","Changes are encrypted and saved immediately","ed_avatar_hint","Optional · Encrypted locally","ed_name_ph","Shown first on the home screen if set","ed_name_hint","Optional · Shown instead of email",
              "ed_acc_ph","e.g. name@gmail.com","ed_required","Required","ed_optional","Optional","ed_pw_hint","Click Generate for a 20-char random password","ed_pw_gen_tip","Generate 20-char random password","ed_pw_empty","No password entered yet","ed_pw_strength","Strength {0} · ~{1} bits",
              "pem_label","Key File (.pem)","pem_hint","Supports .pem / .key / .ppk / .crt · Encrypted","pem_import","Import Key File (.pem)","pem_remove","Remove","pem_none","Not added","pem_not_uploaded","Not uploaded",
              "pem_upload","Upload .pem","pem_upload_tip","Select a .pem / .key / .ppk file to encrypt & save","pem_copy_tip","Copy PEM Text","pem_export_tip","Export Key File","pem_replace_tip","Replace Key File",
              "ed_co_hint","Sets the default login URL","ed_url_label","Login URL","ed_url_hint","Opened when clicking the button","ed_url_ph","e.g. https://mail.google.com/mail/u/0/","ed_url_default","Leave blank to use {0}","ed_url_none","Leave blank to hide the Open button","ed_url_open","Clicking \"{0}\" on the card opens this URL",
              "ed_phone_ph","Linked phone number","ed_rec_ph","Recovery email address","ed_addr_ph","Personal address","ed_notes_ph","Usage, linked services, 2FA backup notes...",
              "ed_err_acc","Please enter an email or account","ed_err_url","Invalid URL format, e.g. mail.google.com","ed_err_pem_size","Key file is too large (max 2 MB)",
              "set_autolock_desc","Unlocked until closed by default; or auto-lock after inactivity","set_never","Never","set_15m","15 min","set_30m","30 min","set_1h","1 hour","set_clip_desc","Automatically clear copied passwords from clipboard","set_15s","15 sec","set_30s","30 sec","set_60s","60 sec","set_no_clear","Never",
              "set_session","Session","set_session_desc","Require master password again immediately","set_stats","{0} accounts · Vault {1} · {2} auto-backups","set_ver","Version {0} · Windows Desktop",
              "set_about_crypto","Encryption: AES-256-CBC + HMAC-SHA256 (Encrypt-then-MAC) with PBKDF2-SHA256 (240,000 iterations). Stored locally only — never uploaded.","set_about_warn","Your master password is never stored and cannot be recovered. Export encrypted backups regularly.",
              "ul_note","Your master password encrypts local data only and is never uploaded or stored. It cannot be recovered if forgotten.","ul_confirm","Confirm Password","ul_hint_label","Password Hint (Optional)","ul_hint_ph","e.g. Favorite place + year","ul_hint_prefix","Hint: {0}","ul_footer","AES-256 Encrypted · Stored Locally Only",
              "ul_forgot_title","About Master Password","ul_forgot_msg","Your master password exists only in your memory and cannot be recovered.\n\nIf forgotten, you can delete vault.dat in the data folder to start over, but old data cannot be decrypted.",
              "ul_unlocking","Unlocking...","ul_creating","Creating...","ul_pw_hint_len","At least 8 chars, 16+ recommended","ul_err_min8","Master password must be at least 8 characters","ul_err_mismatch","Passwords do not match","ul_err_empty","Please enter your master password","ul_err_wrong","Incorrect master password. Please try again.","ul_err_create","Failed to create vault: {0}","ul_err_corrupt","Cannot read vault file: {0}","ul_err_open","Failed to open vault: {0}",
              "nav_keys","Keys","nav_favorites","Favorites","keys_sub","{0} accounts with key files","fav_sub","{0} favorite accounts",
              "close_detail","Close","tip_hide_info","Click to show or hide nickname, email, phone, address, and recovery email","tip_co_row","Click to filter · Long-press and drag to reorder companies","tip_co_group","Click to collapse/expand · Long-press and drag to reorder","tip_entry_card","Click for details · Double-click to edit · Long-press and drag to reorder",
              "win_min","Minimize","win_max","Maximize","win_restore","Restore","win_close","Close","show_pw","Show Password","hide_pw","Hide Password",
              "theme_black","Obsidian Charcoal","theme_white","Satin Ivory","theme_deepgreen","Midnight Pine","theme_purple","Deep Dusk Purple","theme_pink","Dusty Rose"
            });

            // Traditional Chinese table: core labels, tooltips, window buttons and theme names. It
            // has no qi_, ed_, pem_, set_ or ul_ keys, so import, editor, settings and unlock
            // texts appear in English. Its "copied" value puts {0} at the end, where the
            // Simplified version puts it first.
            Reg("zh-TW", new[] {
              "app","帳號管理板",
              "lock","鎖定","hide_info","隱藏資訊","show_info","顯示資訊","search","搜尋","new","新增","new_acc","新增帳號","import","匯入","quick_import","一鍵匯入",
              "companies","公司","all_acc","全部帳號","settings","設定與備份","edit","編輯","delete","刪除","delete_acc","刪除帳號","save","儲存","cancel","取消","done","完成","ok","確定",
              "account","帳號","email_acc","電子郵件 / 帳號","username","使用者名稱 / 暱稱","password","密碼","url","網址","phone","電話","recovery","備用信箱","address","住址","notes","備註","tags","標籤",
              "open_mail","開啟信箱","open_site","開啟網站","open_url","開啟網址","copy_acc","複製帳號","copy_pw","複製密碼","fav","收藏","unfav","取消收藏","select_hint","選擇一個帳號檢視詳情",
              "empty_title","還沒有帳號","empty_desc","點左側「新增」或「匯入」加入帳號","no_match","沒有符合的帳號","last_mod","最後修改於 {0}","count_acc","{0} 個帳號","total_sub","共 {0} 個帳號 · {1} 家公司","footer_enc","{0} 個帳號 · AES-256 本機加密",
              "sec_security","安全性","sec_general","語言與介面","sec_data","資料與備份","sec_about","關於","lang_title","介面語言","lang_desc","支援全球 20 種常用語言，切換後立即生效",
              "autolock","自動鎖定","clip_clear","剪貼簿自動清除","change_pw","修改主密碼","lock_now","立即鎖定","vault_loc","金鑰資料檔存放位置","change_loc","變更存放位置","open_dir","開啟所在資料夾","open_bak","開啟備份資料夾",
              "exp_bak","匯出加密備份","exp_csv","匯出 CSV","imp_csv","匯入 CSV","unlock","解鎖","create_vault","建立帳號本","master_pw","主密碼","set_master_pw","設定主密碼","unlock_sub","輸入主密碼解鎖您的帳號庫","create_sub","首次使用，請為本機帳號庫設定主密碼","forgot_pw","忘記主密碼？",
              "other","其他","avatar","頭像","pick_avatar","選擇頭像","reset_avatar","恢復預設","generate","產生","read_clip","讀取剪貼簿","preview","識別預覽","not_set","未設定","saved_instant","變更已自動儲存","copied","已複製{0}",
              "tip_hide_info","單擊切換顯示或隱藏暱稱、信箱、電話、住址及備用信箱","tip_co_row","單擊篩選 · 長按上下拖曳調整公司順序","tip_co_group","單擊折疊/展開 · 長按上下拖曳調整公司順序","tip_entry_card","單擊檢視詳情 · 雙擊編輯 · 長按上下拖曳排序",
              "win_min","最小化","win_max","最大化","win_restore","還原","win_close","關閉","show_pw","顯示密碼","hide_pw","隱藏密碼","theme_black","深曜炭黑","theme_white","素雅絨白","theme_deepgreen","極夜墨綠","theme_purple","深曜暮紫","theme_pink","深霧玫粉"
            });

            // Japanese table: keys from app through copied only. Everything else, such as
            // tooltips, window buttons and theme names, comes from English. Its total_sub template
            // still uses both {0} and {1}, so T needs two arguments for it.
            Reg("ja", new[] {
              "app","アカウント保管庫",
              "lock","ロック","hide_info","情報を隠す","show_info","情報を表示","search","検索","new","新規","new_acc","新規アカウント","import","インポート","quick_import","一括インポート",
              "companies","サービス","all_acc","すべて","settings","設定とバックアップ","edit","編集","delete","削除","delete_acc","アカウントを削除","save","保存","cancel","キャンセル","done","完了","ok","OK",
              "account","アカウント","email_acc","メール / ID","username","ユーザー名","password","パスワード","url","URL","phone","電話","recovery","再設定用メール","address","住所","notes","メモ","tags","タグ",
              "open_mail","メールを開く","open_site","サイトを開く","open_url","開く","copy_acc","アカウントをコピー","copy_pw","パスワードをコピー","fav","お気に入り","unfav","お気に入り解除","select_hint","アカウントを選択して詳細を表示",
              "empty_title","アカウントがありません","empty_desc","左の「新規」または「インポート」から追加","no_match","一致するアカウントがありません","last_mod","更新: {0}","count_acc","{0} 件","total_sub","{0} 件のアカウント · {1} サービス","footer_enc","{0} 件 · AES-256 ローカル暗号化",
              "sec_security","セキュリティ","sec_general","言語と表示","sec_data","データとバックアップ","sec_about","アプリについて","lang_title","表示言語","lang_desc","20言語に対応・即時反映","autolock","自動ロック","clip_clear","クリップボード自動消去","change_pw","マスターパスワード変更",
              "lock_now","今すぐロック","vault_loc","暗号化データの保存先","change_loc","保存先を変更","open_dir","フォルダを開く","open_bak","バックアップを開く","exp_bak","暗号化バックアップ出力","exp_csv","CSV 出力","imp_csv","CSV 取込","unlock","ロック解除","create_vault","保管庫を作成","master_pw","マスターパスワード","set_master_pw","マスターパスワード設定","unlock_sub","マスターパスワードを入力してください","create_sub","ローカル保管庫のマスターパスワードを設定","forgot_pw","パスワードをお忘れですか？",
              "other","その他","avatar","アイコン","pick_avatar","画像を選択","reset_avatar","リセット","generate","生成","read_clip","貼り付け","preview","プレビュー","not_set","未設定","saved_instant","変更は自動保存されます","copied","{0}をコピーしました"
            });

            // Korean table with the same key range as Japanese. For example, T("count_acc", 4)
            // gives "4개 계정".
            Reg("ko", new[] {
              "app","계정 보관함",
              "lock","잠금","hide_info","정보 숨기기","show_info","정보 표시","search","검색","new","새로 만들기","new_acc","새 계정","import","가져오기","quick_import","빠른 가져오기",
              "companies","회사","all_acc","전체 계정","settings","설정 및 백업","edit","편집","delete","삭제","delete_acc","계정 삭제","save","저장","cancel","취소","done","완료","ok","확인",
              "account","계정","email_acc","이메일 / 계정","username","사용자 이름","password","비밀번호","url","웹사이트","phone","전화번호","recovery","복구 이메일","address","주소","notes","메모","tags","태그",
              "open_mail","메일 열기","open_site","사이트 열기","open_url","열기","copy_acc","계정 복사","copy_pw","비밀번호 복사","fav","즐겨찾기","unfav","즐겨찾기 해제","select_hint","세부 정보를 볼 계정을 선택하세요",
              "empty_title","계정이 없습니다","empty_desc","왼쪽에서 새 계정을 추가하거나 가져오세요","no_match","일치하는 계정이 없습니다","last_mod","수정됨: {0}","count_acc","{0}개 계정","total_sub","{0}개 계정 · {1}개 회사","footer_enc","{0}개 계정 · AES-256 로컬 암호화",
              "sec_security","보안","sec_general","언어 및 화면","sec_data","데이터 및 백업","sec_about","정보","lang_title","표시 언어","lang_desc","20개 언어 지원, 즉시 적용","autolock","자동 잠금","clip_clear","클립보드 자동 지우기","change_pw","마스터 비밀번호 변경",
              "lock_now","지금 잠금","vault_loc","암호화 파일 저장 위치","change_loc","위치 변경","open_dir","폴더 열기","open_bak","백업 폴더","exp_bak","암호화 백업 내보내기","exp_csv","CSV 내보내기","imp_csv","CSV 가져오기","unlock","잠금 해제","create_vault","보관함 만들기","master_pw","마스터 비밀번호","set_master_pw","마스터 비밀번호 설정","unlock_sub","마스터 비밀번호를 입력하세요","create_sub","로컬 보관함의 마스터 비밀번호 설정","forgot_pw","비밀번호를 잊으셨나요?",
              "other","기타","avatar","프로필 사진","pick_avatar","이미지 선택","reset_avatar","초기화","generate","생성","read_clip","클립보드 읽기","preview","미리보기","not_set","미설정","saved_instant","변경 사항이 자동 저장됩니다","copied","{0} 복사됨"
            });

            // Spanish table with the same key range as Japanese. T("last_mod", x) yields
            // "Modificado: " followed by x, formatted with the current culture.
            Reg("es", new[] {
              "app","Bóveda de Cuentas",
              "lock","Bloquear","hide_info","Ocultar","show_info","Mostrar","search","Buscar","new","Nuevo","new_acc","Nueva cuenta","import","Importar","quick_import","Importación rápida",
              "companies","Empresas","all_acc","Todas las cuentas","settings","Ajustes y copia","edit","Editar","delete","Eliminar","delete_acc","Eliminar cuenta","save","Guardar","cancel","Cancelar","done","Listo","ok","Aceptar",
              "account","Cuenta","email_acc","Correo / Cuenta","username","Usuario / Apodo","password","Contraseña","url","Sitio web","phone","Teléfono","recovery","Correo de recuperación","address","Dirección","notes","Notas","tags","Etiquetas",
              "open_mail","Abrir correo","open_site","Abrir sitio","open_url","Abrir enlace","copy_acc","Copiar cuenta","copy_pw","Copiar contraseña","fav","Favorito","unfav","Quitar favorito","select_hint","Selecciona una cuenta para ver detalles",
              "empty_title","Sin cuentas","empty_desc","Usa Nuevo o Importar para añadir cuentas","no_match","Sin coincidencias","last_mod","Modificado: {0}","count_acc","{0} cuentas","total_sub","{0} cuentas · {1} empresas","footer_enc","{0} cuentas · AES-256 Local",
              "sec_security","Seguridad","sec_general","Idioma","sec_data","Datos y copia","sec_about","Acerca de","lang_title","Idioma de la interfaz","lang_desc","20 idiomas disponibles","autolock","Bloqueo automático","clip_clear","Limpiar portapapeles","change_pw","Cambiar contraseña maestra",
              "lock_now","Bloquear ahora","vault_loc","Ubicación del archivo cifrado","change_loc","Cambiar ubicación","open_dir","Abrir carpeta","open_bak","Abrir copias","exp_bak","Exportar copia cifrada","exp_csv","Exportar CSV","imp_csv","Importar CSV","unlock","Desbloquear","create_vault","Crear bóveda","master_pw","Contraseña maestra","set_master_pw","Definir contraseña maestra","unlock_sub","Introduce tu contraseña maestra","create_sub","Crea una contraseña maestra local","forgot_pw","¿Olvidaste la contraseña?",
              "other","Otros","avatar","Avatar","pick_avatar","Elegir imagen","reset_avatar","Restablecer","generate","Generar","read_clip","Pegar portapapeles","preview","Vista previa","not_set","Sin definir","saved_instant","Guardado automático","copied","{0} copiado"
            });

            // French table with the same key range. Keys are the same strings in every table and
            // only the values differ, so one key set drives every language.
            Reg("fr", new[] {
              "app","Coffre de Comptes",
              "lock","Verrouiller","hide_info","Masquer","show_info","Afficher","search","Rechercher","new","Nouveau","new_acc","Nouveau compte","import","Importer","quick_import","Import rapide",
              "companies","Services","all_acc","Tous les comptes","settings","Réglages et sauvegarde","edit","Modifier","delete","Supprimer","delete_acc","Supprimer le compte","save","Enregistrer","cancel","Annuler","done","Terminé","ok","OK",
              "account","Compte","email_acc","E-mail / Compte","username","Nom d'utilisateur","password","Mot de passe","url","Site web","phone","Téléphone","recovery","E-mail de secours","address","Adresse","notes","Notes","tags","Tags",
              "open_mail","Ouvrir mail","open_site","Ouvrir site","open_url","Ouvrir lien","copy_acc","Copier compte","copy_pw","Copier mot de passe","fav","Favori","unfav","Retirer favori","select_hint","Sélectionnez un compte",
              "empty_title","Aucun compte","empty_desc","Cliquez sur Nouveau ou Importer","no_match","Aucun résultat","last_mod","Modifié le {0}","count_acc","{0} comptes","total_sub","{0} comptes · {1} services","footer_enc","{0} comptes · AES-256 Local",
              "sec_security","Sécurité","sec_general","Langue","sec_data","Données et sauvegarde","sec_about","À propos","lang_title","Langue de l'interface","lang_desc","20 langues prises en charge","autolock","Verrouillage auto","clip_clear","Vider le presse-papiers","change_pw","Changer mot de passe",
              "lock_now","Verrouiller","vault_loc","Emplacement du coffre","change_loc","Changer dossier","open_dir","Ouvrir dossier","open_bak","Sauvegardes","exp_bak","Exporter sauvegarde","exp_csv","Exporter CSV","imp_csv","Importer CSV","unlock","Déverrouiller","create_vault","Créer le coffre","master_pw","Mot de passe principal","set_master_pw","Définir mot de passe","unlock_sub","Entrez votre mot de passe principal","create_sub","Définissez un mot de passe local","forgot_pw","Mot de passe oublié ?",
              "other","Autre","avatar","Avatar","pick_avatar","Choisir image","reset_avatar","Réinitialiser","generate","Générer","read_clip","Coller","preview","Aperçu","not_set","Non défini","saved_instant","Enregistrement auto","copied","{0} copié"
            });

            // German table with the same key range. DetectSystem reaches it for any German culture
            // name, such as "de-AT" or "de-CH", through the two-letter code.
            Reg("de", new[] {
              "app","Kontotresor",
              "lock","Sperren","hide_info","Ausblenden","show_info","Anzeigen","search","Suchen","new","Neu","new_acc","Neues Konto","import","Import","quick_import","Schnellimport",
              "companies","Anbieter","all_acc","Alle Konten","settings","Einstellungen & Backup","edit","Bearbeiten","delete","Löschen","delete_acc","Konto löschen","save","Speichern","cancel","Abbrechen","done","Fertig","ok","OK",
              "account","Konto","email_acc","E-Mail / Konto","username","Benutzername","password","Passwort","url","Website","phone","Telefon","recovery","Wiederherstellung","address","Adresse","notes","Notizen","tags","Tags",
              "open_mail","Mail öffnen","open_site","Website öffnen","open_url","Öffnen","copy_acc","Konto kopieren","copy_pw","Passwort kopieren","fav","Favorit","unfav","Kein Favorit","select_hint","Konto auswählen",
              "empty_title","Noch keine Konten","empty_desc","Klicke links auf Neu oder Import","no_match","Keine Treffer","last_mod","Geändert: {0}","count_acc","{0} Konten","total_sub","{0} Konten · {1} Anbieter","footer_enc","{0} Konten · AES-256 Lokal",
              "sec_security","Sicherheit","sec_general","Sprache","sec_data","Daten & Backup","sec_about","Über","lang_title","Sprache","lang_desc","20 Sprachen verfügbar","autolock","Automatische Sperre","clip_clear","Zwischenablage leeren","change_pw","Master-Passwort ändern",
              "lock_now","Jetzt sperren","vault_loc","Speicherort der Tresordatei","change_loc","Ordner ändern","open_dir","Ordner öffnen","open_bak","Backups öffnen","exp_bak","Backup exportieren","exp_csv","CSV exportieren","imp_csv","CSV importieren","unlock","Entsperren","create_vault","Tresor erstellen","master_pw","Master-Passwort","set_master_pw","Master-Passwort festlegen","unlock_sub","Master-Passwort eingeben","create_sub","Master-Passwort für lokalen Tresor festlegen","forgot_pw","Passwort vergessen?",
              "other","Sonstige","avatar","Avatar","pick_avatar","Bild wählen","reset_avatar","Zurücksetzen","generate","Erzeugen","read_clip","Einfügen","preview","Vorschau","not_set","Nicht festgelegt","saved_instant","Automatisch gespeichert","copied","{0} kopiert"
            });

            // Portuguese table: it serves both "pt-BR" and "pt-PT", because detection drops the
            // region.
            Reg("pt", new[] {
              "app","Cofre de Contas",
              "lock","Bloquear","hide_info","Ocultar","show_info","Mostrar","search","Pesquisar","new","Novo","new_acc","Nova conta","import","Importar","quick_import","Importação rápida",
              "companies","Empresas","all_acc","Todas as contas","settings","Configurações","edit","Editar","delete","Excluir","delete_acc","Excluir conta","save","Salvar","cancel","Cancelar","done","Concluir","ok","OK",
              "account","Conta","email_acc","E-mail / Conta","username","Usuário","password","Senha","url","Site","phone","Telefone","recovery","E-mail de recuperação","address","Endereço","notes","Notas","tags","Tags",
              "open_mail","Abrir e-mail","open_site","Abrir site","open_url","Abrir","copy_acc","Copiar conta","copy_pw","Copiar senha","fav","Favorito","unfav","Remover favorito","select_hint","Selecione uma conta",
              "empty_title","Nenhuma conta","empty_desc","Use Novo ou Importar à esquerda","no_match","Sem resultados","last_mod","Atualizado: {0}","count_acc","{0} contas","total_sub","{0} contas · {1} empresas","footer_enc","{0} contas · AES-256 Local",
              "sec_security","Segurança","sec_general","Idioma","sec_data","Dados e Backup","sec_about","Sobre","lang_title","Idioma","lang_desc","20 idiomas suportados","autolock","Bloqueio automático","clip_clear","Limpar área de transferência","change_pw","Alterar senha mestra",
              "lock_now","Bloquear","vault_loc","Local do arquivo criptografado","change_loc","Alterar local","open_dir","Abrir pasta","open_bak","Backups","exp_bak","Exportar backup","exp_csv","Exportar CSV","imp_csv","Importar CSV","unlock","Desbloquear","create_vault","Criar cofre","master_pw","Senha mestra","set_master_pw","Definir senha mestra","unlock_sub","Digite sua senha mestra","create_sub","Defina uma senha mestra local","forgot_pw","Esqueceu a senha?",
              "other","Outros","avatar","Avatar","pick_avatar","Escolher imagem","reset_avatar","Redefinir","generate","Gerar","read_clip","Colar","preview","Visualização","not_set","Não definido","saved_instant","Salvo automaticamente","copied","{0} copiado"
            });

            // Russian table with the same range as the other mid-size tables. Abbreviated
            // templates like "{0} акк." still need exactly one argument.
            Reg("ru", new[] {
              "app","Хранилище аккаунтов",
              "lock","Блокировать","hide_info","Скрыть","show_info","Показать","search","Поиск","new","Новый","new_acc","Новый аккаунт","import","Импорт","quick_import","Быстрый импорт",
              "companies","Сервисы","all_acc","Все аккаунты","settings","Настройки и бэкап","edit","Изменить","delete","Удалить","delete_acc","Удалить аккаунт","save","Сохранить","cancel","Отмена","done","Готово","ok","ОК",
              "account","Аккаунт","email_acc","Email / Логин","username","Имя / Ник","password","Пароль","url","Сайт","phone","Телефон","recovery","Резервная почта","address","Адрес","notes","Заметки","tags","Теги",
              "open_mail","Открыть почту","open_site","Открыть сайт","open_url","Открыть","copy_acc","Копировать логин","copy_pw","Копировать пароль","fav","В избранное","unfav","Убрать","select_hint","Выберите аккаунт",
              "empty_title","Нет аккаунтов","empty_desc","Нажмите Новый или Импорт слева","no_match","Ничего не найдено","last_mod","Изменено: {0}","count_acc","{0} акк.","total_sub","{0} акк. · {1} сервисов","footer_enc","{0} акк. · AES-256 Локально",
              "sec_security","Безопасность","sec_general","Язык","sec_data","Данные и бэкап","sec_about","О программе","lang_title","Язык интерфейса","lang_desc","Поддержка 20 языков","autolock","Автоблокировка","clip_clear","Очистка буфера","change_pw","Сменить мастер-пароль",
              "lock_now","Заблокировать","vault_loc","Путь к файлу хранилища","change_loc","Изменить путь","open_dir","Открыть папку","open_bak","Папка бэкапов","exp_bak","Экспорт бэкапа","exp_csv","Экспорт CSV","imp_csv","Импорт CSV","unlock","Разблокировать","create_vault","Создать","master_pw","Мастер-пароль","set_master_pw","Задать мастер-пароль","unlock_sub","Введите мастер-пароль","create_sub","Создайте мастер-пароль","forgot_pw","Забыли пароль?",
              "other","Другое","avatar","Аватар","pick_avatar","Выбрать фото","reset_avatar","Сбросить","generate","Создать","read_clip","Вставить","preview","Предпросмотр","not_set","Не задано","saved_instant","Сохраняется автоматически","copied","{0} скопирован"
            });

            // Arabic table: only core labels, section titles and unlock words. Keys such as
            // copy_pw or select_hint fall back to English, so an Arabic screen mixes both
            // languages.
            Reg("ar", new[] {
              "app","خزنة الحسابات",
              "lock","قفل","hide_info","إخفاء","show_info","إظهار","search","بحث","new","جديد","new_acc","حساب جديد","import","استيراد","quick_import","استيراد سريع",
              "companies","الشركات","all_acc","كل الحسابات","settings","الإعدادات والنسخ","edit","تعديل","delete","حذف","delete_acc","حذف الحساب","save","حفظ","cancel","إلغاء","done","تم","ok","حسناً",
              "account","الحساب","email_acc","البريد / الحساب","username","اسم المستخدم","password","كلمة المرور","url","الموقع","phone","الهاتف","recovery","بريد الاسترداد","address","العنوان","notes","ملاحظات","tags","الوسوم",
              "open_mail","فتح البريد","open_site","فتح الموقع","open_url","فتح",
              "other","أخرى","sec_security","الأمان","sec_general","اللغة","sec_data","البيانات والنسخ","sec_about","حول","lang_title","لغة الواجهة","vault_loc","موقع ملف المفتاح","change_loc","تغيير الموقع","unlock","فتح القفل","create_vault","إنشاء الخزنة","master_pw","كلمة المرور الرئيسية"
            });

            // Hindi table with the same small key set as Arabic. Templates such as count_acc and
            // total_sub are absent, so their English forms are used and formatted.
            Reg("hi", new[] {
              "app","अकाउंट वॉल्ट",
              "lock","लॉक","hide_info","छिपाएँ","show_info","दिखाएँ","search","खोजें","new","नया","new_acc","नया खाता","import","आयात","quick_import","त्वरित आयात",
              "companies","कंपनियाँ","all_acc","सभी खाते","settings","सेटिंग्स और बैकअप","edit","संपादित करें","delete","हटाएँ","delete_acc","खाता हटाएँ","save","सहेजें","cancel","रद्द करें","done","पूर्ण","ok","ठीक है",
              "account","खाता","email_acc","ईमेल / खाता","username","उपयोगकर्ता नाम","password","पासवर्ड","url","वेबसाइट","phone","फ़ोन","recovery","रिकवरी ईमेल","address","पता","notes","नोट्स","tags","टैग",
              "open_mail","मेल खोलें","open_site","साइट खोलें","open_url","खोलें",
              "other","अन्य","sec_security","सुरक्षा","sec_general","भाषा","sec_data","डेटा और बैकअप","sec_about","परिचय","lang_title","भाषा","vault_loc","डेटा फ़ाइल स्थान","change_loc","स्थान बदलें","unlock","अनलॉक","create_vault","वॉल्ट बनाएँ","master_pw","मास्टर पासवर्ड"
            });

            // Italian table with the small key set. T("lock_now") with it active returns the
            // English "Lock Now".
            Reg("it", new[] {
              "app","Cassaforte Account",
              "lock","Blocca","hide_info","Nascondi","show_info","Mostra","search","Cerca","new","Nuovo","new_acc","Nuovo account","import","Importa","quick_import","Importa rapido",
              "companies","Servizi","all_acc","Tutti gli account","settings","Impostazioni","edit","Modifica","delete","Elimina","delete_acc","Elimina account","save","Salva","cancel","Annulla","done","Fine","ok","OK",
              "account","Account","email_acc","Email / Account","username","Nome utente","password","Password","url","Sito web","phone","Telefono","recovery","Email di recupero","address","Indirizzo","notes","Note","tags","Tag",
              "open_mail","Apri mail","open_site","Apri sito","open_url","Apri",
              "other","Altro","sec_security","Sicurezza","sec_general","Lingua","sec_data","Dati e backup","sec_about","Info","lang_title","Lingua interfaccia","vault_loc","Posizione file cifrato","change_loc","Cambia cartella","unlock","Sblocca","create_vault","Crea cassaforte","master_pw","Password principale"
            });

            // Turkish table with the small key set. Keys are compared ordinally, so
            // culture-specific casing rules never affect which entry a lookup finds.
            Reg("tr", new[] {
              "app","Hesap Kasası",
              "lock","Kilitle","hide_info","Gizle","show_info","Göster","search","Ara","new","Yeni","new_acc","Yeni Hesap","import","İçe Aktar","quick_import","Hızlı İçe Aktar",
              "companies","Şirketler","all_acc","Tüm Hesaplar","settings","Ayarlar ve Yedek","edit","Düzenle","delete","Sil","delete_acc","Hesabı Sil","save","Kaydet","cancel","İptal","done","Bitti","ok","Tamam",
              "account","Hesap","email_acc","E-posta / Hesap","username","Kullanıcı Adı","password","Şifre","url","Web Sitesi","phone","Telefon","recovery","Kurtarma E-postası","address","Adres","notes","Notlar","tags","Etiketler",
              "open_mail","Postayı Aç","open_site","Siteyi Aç","open_url","Aç",
              "other","Diğer","sec_security","Güvenlik","sec_general","Dil","sec_data","Veri ve Yedek","sec_about","Hakkında","lang_title","Arayüz Dili","vault_loc","Şifreli Dosya Konumu","change_loc","Konumu Değiştir","unlock","Kilidi Aç","create_vault","Kasa Oluştur","master_pw","Ana Şifre"
            });

            // Vietnamese table with the small key set. unlock_sub and create_sub are missing, so
            // those subtitles appear in English while the unlock button text is Vietnamese.
            Reg("vi", new[] {
              "app","Két Tài Khoản",
              "lock","Khóa","hide_info","Ẩn thông tin","show_info","Hiện thông tin","search","Tìm kiếm","new","Mới","new_acc","Tài khoản mới","import","Nhập","quick_import","Nhập nhanh",
              "companies","Dịch vụ","all_acc","Tất cả tài khoản","settings","Cài đặt & Sao lưu","edit","Sửa","delete","Xóa","delete_acc","Xóa tài khoản","save","Lưu","cancel","Hủy","done","Xong","ok","OK",
              "account","Tài khoản","email_acc","Email / Tài khoản","username","Tên người dùng","password","Mật khẩu","url","Trang web","phone","Điện thoại","recovery","Email khôi phục","address","Địa chỉ","notes","Ghi chú","tags","Thẻ",
              "open_mail","Mở mail","open_site","Mở web","open_url","Mở",
              "other","Khác","sec_security","Bảo mật","sec_general","Ngôn ngữ","sec_data","Dữ liệu & Sao lưu","sec_about","Giới thiệu","lang_title","Ngôn ngữ hiển thị","vault_loc","Vị trí tệp mã hóa","change_loc","Đổi thư mục","unlock","Mở khóa","create_vault","Tạo két","master_pw","Mật khẩu chính"
            });

            // Thai table with the small key set. "save" and "notes" share one Thai value here,
            // which is fine because lookups go by key, not by value.
            Reg("th", new[] {
              "app","ตู้เก็บบัญชี",
              "lock","ล็อก","hide_info","ซ่อนข้อมูล","show_info","แสดงข้อมูล","search","ค้นหา","new","ใหม่","new_acc","เพิ่มบัญชี","import","นำเข้า","quick_import","นำเข้าด่วน",
              "companies","บริษัท","all_acc","บัญชีทั้งหมด","settings","ตั้งค่าและสำรองข้อมูล","edit","แก้ไข","delete","ลบ","delete_acc","ลบบัญชี","save","บันทึก","cancel","ยกเลิก","done","เสร็จสิ้น","ok","ตกลง",
              "account","บัญชี","email_acc","อีเมล / บัญชี","username","ชื่อผู้ใช้","password","รหัสผ่าน","url","เว็บไซต์","phone","โทรศัพท์","recovery","อีเมลสำรอง","address","ที่อยู่","notes","บันทึก","tags","แท็ก",
              "open_mail","เปิดเมล","open_site","เปิดเว็บ","open_url","เปิด",
              "other","อื่นๆ","sec_security","ความปลอดภัย","sec_general","ภาษา","sec_data","ข้อมูลและการสำรอง","sec_about","เกี่ยวกับ","lang_title","ภาษาของแอป","vault_loc","ที่เก็บไฟล์เข้ารหัส","change_loc","เปลี่ยนโฟลเดอร์","unlock","ปลดล็อก","create_vault","สร้างตู้เก็บ","master_pw","รหัสผ่านหลัก"
            });

            // Indonesian table, registered under "id", the same two-letter code that DetectSystem
            // produces for Indonesian cultures.
            Reg("id", new[] {
              "app","Brankas Akun",
              "lock","Kunci","hide_info","Sembunyikan","show_info","Tampilkan","search","Cari","new","Baru","new_acc","Akun Baru","import","Impor","quick_import","Impor Cepat",
              "companies","Layanan","all_acc","Semua Akun","settings","Pengaturan & Cadangan","edit","Edit","delete","Hapus","delete_acc","Hapus Akun","save","Simpan","cancel","Batal","done","Selesai","ok","OK",
              "account","Akun","email_acc","Email / Akun","username","Nama Pengguna","password","Kata Sandi","url","Situs Web","phone","Telepon","recovery","Email Pemulihan","address","Alamat","notes","Catatan","tags","Tag",
              "open_mail","Buka Email","open_site","Buka Situs","open_url","Buka",
              "other","Lainnya","sec_security","Keamanan","sec_general","Bahasa","sec_data","Data & Cadangan","sec_about","Tentang","lang_title","Bahasa Tampilan","vault_loc","Lokasi File Terenkripsi","change_loc","Ubah Lokasi","unlock","Buka Kunci","create_vault","Buat Brankas","master_pw","Sandi Utama"
            });

            // Dutch table with the small key set. Anything beyond it, including the count and date
            // templates, uses English.
            Reg("nl", new[] {
              "app","Accountkluis",
              "lock","Vergrendel","hide_info","Verbergen","show_info","Tonen","search","Zoeken","new","Nieuw","new_acc","Nieuw account","import","Importeren","quick_import","Snel importeren",
              "companies","Diensten","all_acc","Alle accounts","settings","Instellingen & Back-up","edit","Bewerken","delete","Verwijderen","delete_acc","Account verwijderen","save","Opslaan","cancel","Annuleren","done","Klaar","ok","OK",
              "account","Account","email_acc","E-mail / Account","username","Gebruikersnaam","password","Wachtwoord","url","Website","phone","Telefoon","recovery","Herstel-e-mail","address","Adres","notes","Notities","tags","Tags",
              "open_mail","Open mail","open_site","Open site","open_url","Openen",
              "other","Overig","sec_security","Beveiliging","sec_general","Taal","sec_data","Gegevens & Back-up","sec_about","Over","lang_title","Taal","vault_loc","Locatie versleuteld bestand","change_loc","Locatie wijzigen","unlock","Ontgrendelen","create_vault","Kluis maken","master_pw","Hoofdwachtwoord"
            });

            // Polish table, with the same keys as the other short tables from Arabic onward.
            Reg("pl", new[] {
              "app","Sejf Kont",
              "lock","Zablokuj","hide_info","Ukryj","show_info","Pokaż","search","Szukaj","new","Nowy","new_acc","Nowe konto","import","Importuj","quick_import","Szybki import",
              "companies","Usługi","all_acc","Wszystkie konta","settings","Ustawienia i kopia","edit","Edytuj","delete","Usuń","delete_acc","Usuń konto","save","Zapisz","cancel","Anuluj","done","Gotowe","ok","OK",
              "account","Konto","email_acc","E-mail / Konto","username","Nazwa użytkownika","password","Hasło","url","Strona","phone","Telefon","recovery","E-mail zapasowy","address","Adres","notes","Notatki","tags","Tagi",
              "open_mail","Otwórz pocztę","open_site","Otwórz stronę","open_url","Otwórz",
              "other","Inne","sec_security","Bezpieczeństwo","sec_general","Język","sec_data","Dane i kopia","sec_about","O aplikacji","lang_title","Język interfejsu","vault_loc","Lokalizacja pliku","change_loc","Zmień folder","unlock","Odblokuj","create_vault","Utwórz sejf","master_pw","Hasło główne"
            });

            // Ukrainian table under "uk", registered last. Because Reg replaces rather than
            // merges, a later "uk" registration would discard this one entirely.
            Reg("uk", new[] {
              "app","Сховище акаунтів",
              "lock","Блокувати","hide_info","Приховати","show_info","Показати","search","Пошук","new","Новий","new_acc","Новий акаунт","import","Імпорт","quick_import","Швидкий імпорт",
              "companies","Сервіси","all_acc","Усі акаунти","settings","Налаштування","edit","Змінити","delete","Видалити","delete_acc","Видалити акаунт","save","Зберегти","cancel","Скасувати","done","Готово","ok","ОК",
              "account","Акаунт","email_acc","Email / Логін","username","Ім'я користувача","password","Пароль","url","Сайт","phone","Телефон","recovery","Резервна пошта","address","Адреса","notes","Нотатки","tags","Теги",
              "open_mail","Відкрити пошту","open_site","Відкрити сайт","open_url","Відкрити",
              "other","Інше","sec_security","Безпека","sec_general","Мова","sec_data","Дані та резервні копії","sec_about","Про програму","lang_title","Мова інтерфейсу","vault_loc","Шлях до файлу сховища","change_loc","Змінити шлях","unlock","Розблокувати","create_vault","Створити","master_pw","Майстер-пароль"
            });
        }
    }
}

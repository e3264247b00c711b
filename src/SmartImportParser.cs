/*
 * Turns pasted free-form text into a list of Entry records. Parse normalises line endings, splits
 * on blank lines and then on lines made only of divider characters, and routes each chunk one of
 * three ways. A single short line naming a known provider becomes the section heading and yields
 * no entry. A chunk with at least two recognised "label: value" lines goes to ParseLabeledStream.
 * Anything else is read line by line by ParseLineStream, which pairs an email line with a password
 * line or falls back to ParseSingleLine. Every entry without a URL gets one from
 * Companies.DefaultUrlFor, which is passed the document's CountOf for the chosen company, or 0
 * when doc is null.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Vault
{
    // 智能粘贴: 把任意"账号资料日记"风格的文本解析成 Entry 列表。
    // 不依赖固定模板: 兼容
    //   - FB/Gmail 维护群格式 (编号 / 1.广告账户 1 ---登录账号：... ---登录密码：... ---辅助邮箱：... ---建议地址：...)
    //   - 一行式: email ----- password -- recovery-email
    //   - 字段标签: 账号: xxx \n 密码: yyy              (银行 / 中文日记)
    //   - 键值混合: email 密码 ----- user:..
    public static class SmartImportParser
    {
        private static readonly Regex EmailRegex = new Regex(
            @"[A-Za-z0-9._%+\-]+@[A-Za-z0-9.\-]+\.[A-Za-z]{2,}", RegexOptions.Compiled);
        private static readonly Regex UrlRegex = new Regex(
            @"https?://[^\s,;|]+", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        // 单独成行的分隔线 "----------------…" / "========…" / "……"，出现时前后断记录
        private static readonly Regex DividerLineRegex = new Regex(
            @"^[\s\-=_*—~·•]{3,}$", RegexOptions.Compiled);
        // 行首序号去除
        private static readonly Regex LeadingNumRegex = new Regex(
            @"^\s*\d+[\.\)、]\s*", RegexOptions.Compiled);

        /// <summary>
        /// Returns an empty list for null or whitespace input. doc may be null; every lookup on it
        /// falls back to a count of 0.
        /// </summary>
        public static List<Entry> Parse(string rawText, VaultDocument doc)
        {
            var results = new List<Entry>();
            if (string.IsNullOrWhiteSpace(rawText)) return results;

            // "\r\n" must be replaced before a lone "\r". In the other order each CRLF would
            // become two newlines, and every line would then look like a blank-line block break.
            string normalized = rawText.Replace("\r\n", "\n").Replace("\r", "\n");
            // 先按双换行（空白行）做第一次切分（连续多空行视为 1 次）
            string[] blocks = Regex.Split(normalized.Trim(), @"\n\s*\n+");

            // 用于追踪 FB 子组: "1.广告账户A" 这种表头可以影响下一行条目的公司归属
            string sectionCompany = "other";

            foreach (string block in blocks)
            {
                // A chunk that ends in a divider does not produce an empty piece. Two records on
                // either side of a "-----" line become two pieces, even without a blank line
                // between them.
                var lines = SplitByDividerLines(block);
                foreach (string sub in lines)
                {
                    string trimmed = sub.Trim();
                    // Skipping whitespace-only pieces keeps the header check below from seeing an
                    // empty line.
                    if (trimmed.Length == 0) continue;

                    // 单行 && 没有账号密码 → 很可能是公司标题（"1.广告账户1" / "梯子"）
                    var rawLinesArr = trimmed.Split('\n');
                    // Only a one-line piece can be a heading here. In a multi-line piece, heading
                    // lines are handled inside ParseLineStream or ParseLabeledStream instead.
                    if (rawLinesArr.Length == 1)
                    {
                        string headerCandidate = TryExtractHeaderCompany(rawLinesArr[0].Trim());
                        // "other" is the sentinel for "no provider recognised" in all the
                        // Companies and header helpers. A recognised heading sets the section for
                        // the next piece only and produces no entry.
                        if (headerCandidate != "other")
                        {
                            sectionCompany = headerCandidate;
                            continue;
                        }
                    }

                    // 多字段键值对块（含"账号/账户:" "密码:" 配对）走专用解析
                    if (IsLabeledBlock(trimmed))
                    {
                        // The heading becomes this stream's fallback company, not its first
                        // choice. The reset means one heading never applies to two pieces.
                        ParseLabeledStream(trimmed, sectionCompany, doc, results);
                        sectionCompany = "other";   // 字段块自身携带公司信息
                        continue;
                    }

                    // 一段内可能含多个编号条目（如 "1. ...\n2. ...\n3-9. ..." 整段贴来）
                    // 改成按行流式解析，先移除每行的编号前缀，再匹配已知模式
                    string inSection = sectionCompany;
                    // ParseLineStream may change inSection through ref when it meets headings
                    // mid-stream. That change lives only in this local copy and is dropped when
                    // the piece ends, so headings inside a piece never reach the next piece.
                    sectionCompany = "other";   // 注意：消费之后即重置，避免影响下一段
                    ParseLineStream(rawLinesArr, ref inSection, doc, results);
                }
            }
            return results;
        }

        // 按单独成行的分隔线(---- / ==== / ••••)把一段切成多块——
        // 这样"分隔线两侧共享字段(账号/密码)但提示词连在一起"的文本也能拆出多条
        private static List<string> SplitByDividerLines(string block)
        {
            // result holds finished pieces and current holds the lines gathered since the last
            // divider. Divider lines are dropped and never appear in a piece.
            var result = new List<string>();
            var current = new List<string>();
            foreach (string raw in block.Split('\n'))
            {
                // The line is trimmed first so indented dividers also count. An empty line cannot
                // match because the pattern needs at least three characters.
                if (DividerLineRegex.IsMatch(raw.Trim()))
                {
                    if (current.Count > 0)
                    {
                        // Guarded by Count > 0, so consecutive dividers, or a divider on the first
                        // line, add no empty pieces.
                        result.Add(string.Join("\n", current.ToArray()));
                        current.Clear();
                    }
                    continue;
                }
                current.Add(raw);
            }
            // Flushes the lines after the last divider. Without this the final record of every
            // chunk would be lost.
            if (current.Count > 0) result.Add(string.Join("\n", current.ToArray()));
            return result;
        }

        // 把一段文本按行流式解析成多个 Entry —— 适配 "整段合并" 的贴入(无空行分隔)
        private static void ParseLineStream(string[] rawLines, ref string sectionCompany,
                                            VaultDocument doc, List<Entry> results)
        {
            // Blank lines are removed up front so that lines[i + 1] below is always the next
            // non-empty line.
            var lines = new List<string>();
            foreach (string raw in rawLines)
            {
                string s = raw.Trim();
                if (s.Length > 0) lines.Add(s);
            }

            int i = 0;
            while (i < lines.Count)
            {
                // "3. foo" becomes "foo". A line that was only a number, such as "12.", becomes
                // empty and is skipped.
                string line = StripLeadingNumber(lines[i]);
                if (line.Length == 0) { i++; continue; }

                // 公司/分区标题 ("1.广告账户1" "梯子" 这种没账号密码的行)
                string headerCandidate = TryExtractHeaderCompany(line);
                // Unlike in Parse, a heading here changes the company for all later lines of the
                // same stream.
                if (headerCandidate != "other")
                {
                    sectionCompany = headerCandidate;
                    i++;
                    continue;
                }

                // 纯 email 行 + 下一行是密码 (例: FFXIV 格式)
                if (IsPureEmailLine(line) && i + 1 < lines.Count)
                {
                    // The candidate password is also stripped of a leading number, so "2.
                    // Pa55word" pairs as "Pa55word".
                    string nextLine = StripLeadingNumber(lines[i + 1]);
                    if (IsLikelyStandalonePassword(nextLine))
                    {
                        var ex = new Entry();
                        ex.Username = EmailRegex.Match(line).Value;
                        ex.Password = nextLine;
                        // 把本行其余文本(标签/提示词)当成 notes
                        string extra = line.Replace(ex.Username, "").Trim();
                        ex.Title = ex.Username;
                        ex.Notes = extra;
                        // The section heading wins. Only without one is the provider inferred from
                        // the leftover text and the username.
                        ex.Company = sectionCompany != "other"
                            ? sectionCompany
                            : Companies.InferPriority(extra, ex.Url, ex.Notes, ex.Username);
                        if (string.IsNullOrWhiteSpace(ex.Url))
                            ex.Url = Companies.DefaultUrlFor(ex.Company, doc?.CountOf(ex.Company) ?? 0);
                        results.Add(ex);
                        // Both the email line and its password line are consumed, so the password
                        // is never parsed again as a record of its own.
                        i += 2;
                        continue;
                    }
                }

                // Returns null only when the line leaves no tokens, for example a line that held
                // nothing but a URL.
                var entry = ParseSingleLine(line, sectionCompany, doc);
                if (entry != null) results.Add(entry);
                i++;
            }
        }

        private static string StripLeadingNumber(string line)
        {
            if (string.IsNullOrEmpty(line)) return "";
            // The pattern is anchored and the count is 1, so only the leading "N." / "N)" / "N、"
            // goes. Digits later in the line are kept.
            return LeadingNumRegex.Replace(line, "", 1).Trim();
        }

        // 行只含一个 email(无密码列, 下一行是密码)
        private static bool IsPureEmailLine(string line)
        {
            // An address must be present, and any column separator means the line already carries
            // a password, so it is not "pure".
            if (!EmailRegex.IsMatch(line)) return false;
            if (line.IndexOf("----", StringComparison.Ordinal) >= 0
                || line.IndexOf("---") >= 0
                || line.IndexOf('|') >= 0
                || line.IndexOf('\t') >= 0)
                return false;
            // email 之外的剩余文本很短时才算"纯 email"
            string rest = EmailRegex.Replace(line, "").Trim();
            return rest.Length <= 8 && rest.IndexOf(':') < 0 && rest.IndexOf('：') < 0;
        }

        // 看起来像独立一行的密码,用于和 email 行配对
        private static bool IsLikelyStandalonePassword(string line)
        {
            // Every check below rejects a line that more likely starts a new record than completes
            // this one.
            if (string.IsNullOrWhiteSpace(line)) return false;
            if (line.Length > 80) return false;                  // 太长的不像密码
            if (EmailRegex.IsMatch(line)) return false;          // 下一行又是 email → 不是密码
            if (UrlRegex.IsMatch(line)) return false;
            // 纯中文短行或包含标签的不算
            if (TryExtractHeaderCompany(line) != "other") return false;
            if (line.IndexOf("----", StringComparison.Ordinal) >= 0
                || line.IndexOf('|') >= 0
                || line.IndexOf('\t') >= 0)
                return false;
            string key, val;
            // A labelled line such as "密码: x" is left to the stream parsers, which read it with
            // its label.
            if (TrySplitLabel(line, out key, out val)) return false; // 带标签 (密码:xxx) 不算
            return true;
        }

        // 判断整行是不是"公司/分区标题" (例: "1.广告账户1" "Reddit" "梯子")
        // 严格条件: 单行 + 无账号密码字段 + 字数短 + 命中已知 brand
        private static string TryExtractHeaderCompany(string line)
        {
            // Headings must be at most 32 characters. Anything holding an address, a URL, a
            // separator or either colon carries data and is rejected.
            if (string.IsNullOrWhiteSpace(line) || line.Length > 32) return "other";
            if (EmailRegex.IsMatch(line) || UrlRegex.IsMatch(line)) return "other";
            if (line.IndexOf("----", StringComparison.Ordinal) >= 0
                || line.IndexOf('|') >= 0 || line.IndexOf('\t') >= 0
                || line.IndexOf(':') >= 0 || line.IndexOf('：') >= 0)
                return "other";
            // A run of five or more digits, such as a phone or account number, disqualifies the
            // line even if it names a provider.
            if (Regex.IsMatch(line, @"\d{5,}")) return "other"; // 含长数字=大概率是账号
            // The final decision comes from Companies.InferFromText. Its "other" result means the
            // line is not a heading.
            return Companies.InferFromText(line);
        }

        // 段是否为"标签式"记录: ≥ 2 行明显是 'label:' 或 'label：' 开头
        private static bool IsLabeledBlock(string block)
        {
            // Any two recognised labels are enough. They need not be an account and a password:
            // "电话: 1\n备注: x" also qualifies.
            var lines = block.Split('\n');
            if (lines.Length < 2) return false;
            int labeled = 0;
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                string key, val;
                if (TrySplitLabel(line, out key, out val)) labeled++;
            }
            return labeled >= 2;
        }

        // 尝试从一行里拆出 (标签, 值)
        private static bool TrySplitLabel(string line, out string key, out string val)
        {
            // key and val stay null whenever false is returned.
            key = null; val = null;
            if (string.IsNullOrWhiteSpace(line)) return false;

            // A full-width colon anywhere in the line takes priority over an ASCII one, even if
            // the ASCII colon comes first.
            int idx = line.IndexOf('：');
            if (idx < 0) idx = line.IndexOf(':');
            // Index 0 means an empty label. Beyond 16 characters the text is treated as prose that
            // happens to contain a colon.
            if (idx <= 0 || idx > 16) return false;

            // Lowercased so "Password" and "EMAIL" match the lowercase keys.
            string k = line.Substring(0, idx).Trim().ToLowerInvariant();
            // 排除看起来像 URL 的(如 https://...)
            if (k.StartsWith("http", StringComparison.Ordinal)) return false;
            if (k.IndexOf('@') >= 0) return false;

            if (!IsKnownLabel(k)) return false;
            key = k;
            val = line.Substring(idx + 1).Trim();
            return true;
        }

        private static bool IsKnownLabel(string k)
        {
            // Matching is by substring, so any label containing one of these keys counts. "登录密码"
            // contains "密码", "my email" contains "email", and "website" contains "site".
            string[] keys = new string[] {
                // 公司/平台 (topic — 单独标签时用来切换下一段条目的 company)
                "公司", "平台", "网站", "类型", "所属", "company", "platform", "service", "site",
                // 账号
                "账号", "帐号", "邮箱", "账户", "登录名", "登录账号", "account", "email", "mail", "user", "username", "login",
                "昵称", "用户名", "名称", "姓名", "标题", "name", "nickname", "title",
                // 密码
                "密码", "口令", "登录密码", "pass", "password", "pwd", "pw",
                // 网址
                "网址", "链接", "登录地址", "url", "link",
                // 电话
                "电话", "手机", "手机号", "phone", "tel", "mobile",
                // 辅助邮箱
                "辅助邮箱", "备用邮箱", "密保邮箱", "绑定邮箱", "recovery", "backup",
                // 住址
                "住址", "地址", "地区", "address",
                // 备注
                "备注", "说明", "note", "notes", "remark"
            };
            foreach (string known in keys)
                if (k == known || k.IndexOf(known, StringComparison.Ordinal) >= 0) return true;
            return false;
        }

        // 解析"标签式"段落
        // 进入新条目的触发条件:
        //   - 出现公司行 (公司 / 平台 / 类型) 且当前条目已有 username 或 password
        //   - 出现账号行 (账号 / 邮箱 / 账户) 且当前条目已有 username
        //   - 出现密码行 且当前条目已有 password
        //   - 出现昵称行 且当前条目 username 和 password 都已有
        private static void ParseLabeledStream(string block, string defaultCompany,
                                               VaultDocument doc, List<Entry> results)
        {
            // cur, companyHint, nickname and extraNotes together describe the entry being built.
            // commit resets all four, so nothing leaks into the next entry.
            Entry cur = null;
            string companyHint = "";
            string nickname = "";
            var extraNotes = new List<string>();

            Action commit = () =>
            {
                // Nothing pending, for example when the block ended right after a commit.
                if (cur == null) return;
                // 没有账号也没有密码 → 视作空块,跳过
                if (string.IsNullOrWhiteSpace(cur.Username) && string.IsNullOrWhiteSpace(cur.Password))
                {
                    // A record with neither username nor password is dropped along with its hint,
                    // nickname and notes.
                    cur = null; companyHint = ""; nickname = ""; extraNotes.Clear();
                    return;
                }
                // A record with only a nickname and a password still gets a username.
                if (string.IsNullOrWhiteSpace(cur.Username))
                    cur.Username = nickname;
                cur.Title = string.IsNullOrWhiteSpace(nickname) ? cur.Username : nickname;
                cur.Notes = string.Join("\n", extraNotes.ToArray());
                string inferred = Companies.InferPriority(companyHint, cur.Url, cur.Title + " " + cur.Notes, cur.Username);
                // Here the inferred provider beats the section heading. ParseLineStream and
                // ParseSingleLine put the heading first instead.
                cur.Company = inferred != "other" ? inferred : defaultCompany;
                if (string.IsNullOrWhiteSpace(cur.Url))
                    cur.Url = Companies.DefaultUrlFor(cur.Company, doc != null ? doc.CountOf(cur.Company) : 0);
                results.Add(cur);
                cur = null; companyHint = ""; nickname = ""; extraNotes.Clear();
            };

            foreach (string rawLine in block.Split('\n'))
            {
                string line = rawLine.Trim();
                if (line.Length == 0) continue;
                // The line is trimmed before stripping the number, so indented numbered lines are
                // also cleaned.
                line = StripLeadingNumber(line);
                if (line.Length == 0) continue;

                string key, val;
                if (TrySplitLabel(line, out key, out val))
                {
                    bool isCompanyKey = key.IndexOf("公司", StringComparison.Ordinal) >= 0
                                     || key.IndexOf("平台", StringComparison.Ordinal) >= 0
                                     || key.IndexOf("类型", StringComparison.Ordinal) >= 0
                                     || key.IndexOf("网站", StringComparison.Ordinal) >= 0
                                     || key.IndexOf("所属", StringComparison.Ordinal) >= 0
                                     || key.IndexOf("site", StringComparison.Ordinal) >= 0
                                     || key.IndexOf("company", StringComparison.Ordinal) >= 0
                                     || key.IndexOf("platform", StringComparison.Ordinal) >= 0
                                     || key.IndexOf("service", StringComparison.Ordinal) >= 0;
                    // Recovery is tested first because its labels, such as "辅助邮箱", also contain
                    // "邮箱", which would otherwise make them account labels.
                    bool isRecoveryEmailKey = key.IndexOf("辅助", StringComparison.Ordinal) >= 0
                                     || key.IndexOf("备用", StringComparison.Ordinal) >= 0
                                     || key.IndexOf("密保", StringComparison.Ordinal) >= 0
                                     || key.IndexOf("绑定邮箱", StringComparison.Ordinal) >= 0
                                     || key.IndexOf("recovery", StringComparison.Ordinal) >= 0
                                     || key.IndexOf("backup", StringComparison.Ordinal) >= 0;
                    // "pass" is matched as a substring, so "passcode" and "password" both count.
                    // The recovery exclusion keeps a label like "recovery pass" out of the
                    // password.
                    bool isPasswordKey = !isRecoveryEmailKey &&
                                        (key.IndexOf("密码", StringComparison.Ordinal) >= 0
                                      || key.IndexOf("口令", StringComparison.Ordinal) >= 0
                                      || key == "pwd" || key == "pw"
                                      || key.IndexOf("pass", StringComparison.Ordinal) >= 0);
                    // "name" must match exactly, so "username" is not a nickname key and falls
                    // through to the account test below via "user".
                    bool isNickKey    = !isRecoveryEmailKey && !isPasswordKey &&
                                        (key.IndexOf("昵称", StringComparison.Ordinal) >= 0
                                      || key.IndexOf("姓名", StringComparison.Ordinal) >= 0
                                      || key == "name" || key == "nickname" || key == "title" || key == "名称");
                    // Tested last, so a label that is also a password, nickname or recovery key
                    // never sets the username.
                    bool isAccountKey = !isRecoveryEmailKey && !isPasswordKey && !isNickKey &&
                                        (key.IndexOf("账号", StringComparison.Ordinal) >= 0
                                      || key.IndexOf("帐号", StringComparison.Ordinal) >= 0
                                      || key.IndexOf("邮箱", StringComparison.Ordinal) >= 0
                                      || key.IndexOf("账户", StringComparison.Ordinal) >= 0
                                      || key.IndexOf("用户名", StringComparison.Ordinal) >= 0
                                      || key.IndexOf("登录名", StringComparison.Ordinal) >= 0
                                      || key.IndexOf("email", StringComparison.Ordinal) >= 0
                                      || key.IndexOf("mail", StringComparison.Ordinal) >= 0
                                      || key.IndexOf("account", StringComparison.Ordinal) >= 0
                                      || key.IndexOf("user", StringComparison.Ordinal) >= 0
                                      || key.IndexOf("login", StringComparison.Ordinal) >= 0);

                    // 当前条目已经完整 + 进入新身份(公司/账号/密码/昵称)字段 = 切到下一条条目
                    if (cur != null)
                    {
                        // A key that would overwrite a filled identity field starts a new entry.
                        // "账号: a / 密码: 1 / 账号: b / 密码: 2" yields two entries, split at the second
                        // "账号".
                        bool haveAnyId = !string.IsNullOrEmpty(cur.Username) || !string.IsNullOrEmpty(cur.Password);
                        bool startNew =
                            (isCompanyKey && haveAnyId)
                            || (isAccountKey && !string.IsNullOrEmpty(cur.Username))
                            || (isPasswordKey && !string.IsNullOrEmpty(cur.Password))
                            || (isNickKey && !string.IsNullOrEmpty(cur.Username) && !string.IsNullOrEmpty(cur.Password));
                        if (startNew) commit();
                    }
                    // Created on demand, so a block that begins with any label opens an entry.
                    if (cur == null) cur = new Entry();

                    // A label that itself names a provider also steers inference for this entry.
                    if (Companies.InferFromText(key) != "other")
                        companyHint += " " + key;

                    // The first matching branch wins, in the same precedence as the key tests
                    // above. A recognised label that fits no branch, such as "地区", still opens
                    // cur, but its value is not stored.
                    if      (isRecoveryEmailKey) cur.RecoveryEmail = val;
                    else if (isPasswordKey)      cur.Password = val;
                    else if (isCompanyKey)       companyHint += " " + val;
                    else if (isNickKey)          nickname = val;
                    else if (isAccountKey)       cur.Username = val;
                    else if (key.IndexOf("网址", StringComparison.Ordinal) >= 0
                          || key.IndexOf("链接", StringComparison.Ordinal) >= 0
                          || key.IndexOf("登录地址", StringComparison.Ordinal) >= 0
                          || key.IndexOf("url", StringComparison.Ordinal) >= 0
                          || key.IndexOf("link", StringComparison.Ordinal) >= 0)  cur.Url = val;
                    else if (key.IndexOf("电话", StringComparison.Ordinal) >= 0
                          || key.IndexOf("手机", StringComparison.Ordinal) >= 0
                          || key.IndexOf("phone", StringComparison.Ordinal) >= 0
                          || key.IndexOf("tel", StringComparison.Ordinal) >= 0)   cur.Phone = val;
                    else if (key.IndexOf("住址", StringComparison.Ordinal) >= 0
                          || key.IndexOf("地址", StringComparison.Ordinal) >= 0
                          || key.IndexOf("address", StringComparison.Ordinal) >= 0) cur.Address = val;
                    else if (key.IndexOf("备注", StringComparison.Ordinal) >= 0
                          || key.IndexOf("说明", StringComparison.Ordinal) >= 0
                          || key.IndexOf("note", StringComparison.Ordinal) >= 0
                          || key.IndexOf("remark", StringComparison.Ordinal) >= 0) extraNotes.Add(val);
                }
                else
                {
                    // 不带 label 又是一种意图:
                    //   1) 公司/平台标题(账户1 / Reddit ...) — TryExtractHeaderCompany 判定命中品牌,
                    //      就视为新条目的家族
                    //   2) 纯 email 行 — 当前条目还没有 Username 时赋给 Username
                    string headerComp = TryExtractHeaderCompany(line);
                    // A provider heading closes the current entry only when it already has a
                    // username or password. Otherwise the heading joins the pending entry's hint.
                    if (headerComp != "other")
                    {
                        // 新公司标题 → 切到下一条
                        if (cur != null && (!string.IsNullOrEmpty(cur.Username) || !string.IsNullOrEmpty(cur.Password)))
                            commit();
                        if (cur == null) cur = new Entry();
                        companyHint += " " + line;
                    }
                    else
                    {
                        // 纯 email 行 ("email" → 另一行 "password")
                        if (cur == null) cur = new Entry();
                        // Only the first bare address fills the username. Later ones, and any
                        // other text, go to both the hint and the notes.
                        if (string.IsNullOrEmpty(cur.Username) && EmailRegex.IsMatch(line))
                            cur.Username = EmailRegex.Match(line).Value;
                        else
                        {
                            companyHint += " " + line;
                            extraNotes.Add(line);
                        }
                    }
                }
            }
            // Flushes the last entry, which no later label ever triggers.
            commit();
        }

        // 解析单行记录
        private static Entry ParseSingleLine(string line, string sectionCompany, VaultDocument doc)
        {
            // Precedence: a URL is removed first, then a labelled pair is tried, then separator
            // splitting.
            var e = new Entry();

            // 抽 URL
            var urlMatch = UrlRegex.Match(line);
            string remaining = line;
            // The URL is taken out before splitting so its "://" cannot trigger the colon split or
            // be torn into tokens.
            if (urlMatch.Success)
            {
                e.Url = urlMatch.Value;
                remaining = remaining.Replace(urlMatch.Value, " ").Trim();
            }

            // 抽 账号: / 密码: pair
            var accMatch = Regex.Match(remaining, @"(?:账号|帐号|邮箱|account|email|user)\s*[:：]\s*([^\s,;|]+)", RegexOptions.IgnoreCase);
            var pwMatch  = Regex.Match(remaining, @"(?:密码|口令|password|pass|pwd|pw)\s*[:：]\s*([^\s,;|]+)",  RegexOptions.IgnoreCase);
            // Both labels must be present. A line with only one of them goes on to separator
            // splitting.
            if (accMatch.Success && pwMatch.Success)
            {
                e.Username = accMatch.Groups[1].Value.Trim();
                e.Password = pwMatch.Groups[1].Value.Trim();
                string rest = remaining.Replace(accMatch.Value, " ").Replace(pwMatch.Value, " ").Trim();
                e.Title = e.Username;
                e.Notes = rest;
                e.Company = sectionCompany != "other"
                    ? sectionCompany
                    : Companies.InferPriority(rest, e.Url, e.Notes, e.Username);
                if (string.IsNullOrWhiteSpace(e.Url))
                    e.Url = Companies.DefaultUrlFor(e.Company, doc?.CountOf(e.Company) ?? 0);
                return e;
            }

            // 分隔符: ---- / --- / \t / | / , / ，
            string[] tokens = null;
            if (remaining.IndexOf("----", StringComparison.Ordinal) >= 0)
                tokens = remaining.Split(new string[] { "----" }, StringSplitOptions.RemoveEmptyEntries);
            else if (remaining.IndexOf("---") >= 0)
                tokens = remaining.Split(new string[] { "---" }, StringSplitOptions.RemoveEmptyEntries);
            else if (remaining.IndexOf('\t') >= 0)
                tokens = remaining.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
            else if (remaining.IndexOf('|') >= 0)
                tokens = remaining.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            else if (remaining.IndexOf('，') >= 0 || remaining.IndexOf(',') >= 0)
                tokens = remaining.Split(new char[] { ',', '，' }, StringSplitOptions.RemoveEmptyEntries);
            else if (remaining.IndexOf(':') >= 0 || remaining.IndexOf('：') >= 0)
                tokens = remaining.Split(new char[] { ':', '：' }, StringSplitOptions.RemoveEmptyEntries);
            else
                tokens = Regex.Split(remaining, @"\s+");  // 按空格切

            var clean = new List<string>();
            foreach (string t in tokens)
            {
                string p = t.Trim();
                if (p.Length > 0) clean.Add(p);
            }

            // A line that held only a URL leaves an empty remainder. Splitting that yields one
            // empty token, so clean is empty and no entry is made.
            if (clean.Count == 0) return null;

            string inferHint = "";
            int emailIdx = -1;
            for (int i = 0; i < clean.Count; i++)
                if (EmailRegex.IsMatch(clean[i])) { emailIdx = i; break; }

            if (emailIdx >= 0)
            {
                e.Username = EmailRegex.Match(clean[emailIdx]).Value;
                if (emailIdx + 1 < clean.Count) e.Password = clean[emailIdx + 1];
                var notesList = new List<string>();
                for (int i = 0; i < clean.Count; i++)
                {
                    if (i == emailIdx || i == emailIdx + 1) continue;
                    if (EmailRegex.IsMatch(clean[i]) && string.IsNullOrEmpty(e.RecoveryEmail))
                        e.RecoveryEmail = EmailRegex.Match(clean[i]).Value;
                    else
                    {
                        inferHint += " " + clean[i];
                        notesList.Add(clean[i]);
                    }
                }
                e.Notes = string.Join(" · ", notesList.ToArray());
            }
            else if (clean.Count >= 2)
            {
                // 启发式: 如果第 1 段长得像公司/平台名(短英文/含品牌), 把它当 company_hint
                bool firstIsProviderHint = Companies.InferFromText(clean[0]) != "other"
                                    || (ContainsCjk(clean[0]) && !ContainsCjk(clean[1]));
                // With three or more tokens, the first is taken as a provider hint when it names a
                // provider, or when it has CJK and the second does not. "工作 | user1 | pw" uses
                // "工作" as the hint.
                if (clean.Count >= 3 && firstIsProviderHint)
                {
                    // "Twitter | x@y | Pass..." → 第 1 段作 company_hint
                    inferHint = clean[0];
                    e.Username = clean[1];
                    e.Password = clean[2];
                    if (clean.Count > 3)
                    {
                        var noteParts = new List<string>();
                        for (int i = 3; i < clean.Count; i++) { inferHint += " " + clean[i]; noteParts.Add(clean[i]); }
                        e.Notes = string.Join(" · ", noteParts.ToArray());
                    }
                }
                else
                {
                    // Otherwise the first two tokens are username and password, and any further
                    // tokens become notes and hint.
                    e.Username = clean[0];
                    e.Password = clean[1];
                    if (clean.Count > 2)
                    {
                        var noteParts = new List<string>();
                        for (int i = 2; i < clean.Count; i++) { inferHint += " " + clean[i]; noteParts.Add(clean[i]); }
                        e.Notes = string.Join(" · ", noteParts.ToArray());
                    }
                }
            }
            else
            {
                // 只有 1 段 — 当前段只放到 Username 中(只有账号, 密码留空)
                e.Username = clean[0];
            }

            // The title is the username, or null when a single-token line left none.
            e.Title = e.Username;

            // 公司归属: 优先级 inferHint > sectionCompany > 自动推断
            string fromHint = Companies.InferFromText(inferHint);
            // Here a hint taken from the tokens outranks the section heading. Inference from URL,
            // notes and username comes last.
            if (fromHint != "other")      e.Company = fromHint;
            else if (sectionCompany != "other") e.Company = sectionCompany;
            else                                     e.Company = Companies.InferPriority(null, e.Url, e.Notes, e.Username);

            if (string.IsNullOrWhiteSpace(e.Url))
                e.Url = Companies.DefaultUrlFor(e.Company, doc?.CountOf(e.Company) ?? 0);

            return e;
        }

        /// <summary>
        /// Only the basic CJK Unified Ideographs block, U+4E00 to U+9FFF, is checked. Kana, Hangul,
        /// extension blocks and full-width punctuation do not count.
        /// </summary>
        private static bool ContainsCjk(string s)
        {
            if (string.IsNullOrEmpty(s)) return false;
            foreach (char c in s)
                if (c >= 0x4E00 && c <= 0x9FFF) return true;
            return false;
        }
    }
}

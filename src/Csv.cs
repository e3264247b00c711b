/*
 * Plain CSV export and import of entries (RFC 4180: fields holding a comma, quote or line break
 * are quoted, with quotes doubled). The first row names the columns; the company column holds
 * the provider's display name, and Import turns names or keys back into keys through
 * Companies.Normalize. Import reads columns by their header name, so their order may differ.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Vault
{
    public static class Csv
    {
        static readonly string[] Columns =
        {
            "company", "title", "username", "password", "url", "phone", "recovery_email",
            "address", "membership", "notes", "tags", "favorite"
        };

        public static string Export(List<Entry> entries)
        {
            var sb = new StringBuilder();
            sb.Append(string.Join(",", Columns)).Append("\r\n");
            foreach (Entry e in entries)
            {
                string[] row =
                {
                    Companies.NameOf(e.Company), e.Title, e.Username, e.Password, e.Url, e.Phone,
                    e.RecoveryEmail, e.Address, e.Membership, e.Notes, e.Tags, e.Favorite ? "true" : "false"
                };
                for (int i = 0; i < row.Length; i++)
                {
                    if (i > 0) sb.Append(',');
                    sb.Append(Quote(row[i]));
                }
                sb.Append("\r\n");
            }
            return sb.ToString();
        }

        public static List<Entry> Import(string text)
        {
            var result = new List<Entry>();
            List<List<string>> rows = Parse(text ?? "");
            if (rows.Count == 0) return result;
            var index = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < rows[0].Count; i++) index[rows[0][i].Trim()] = i;
            for (int r = 1; r < rows.Count; r++)
            {
                List<string> row = rows[r];
                if (row.TrueForAll(string.IsNullOrWhiteSpace)) continue;
                Func<string, string> get = delegate(string name)
                {
                    int i;
                    return index.TryGetValue(name, out i) && i < row.Count ? row[i] : "";
                };
                var e = new Entry();
                e.Company = Companies.Normalize(get("company"));
                e.Title = get("title");
                e.Username = get("username");
                e.Password = get("password");
                e.Url = get("url");
                e.Phone = get("phone");
                e.RecoveryEmail = get("recovery_email");
                e.Address = get("address");
                e.Membership = get("membership");
                e.Notes = get("notes");
                e.Tags = get("tags");
                e.Favorite = string.Equals(get("favorite").Trim(), "true", StringComparison.OrdinalIgnoreCase);
                result.Add(e);
            }
            return result;
        }

        static string Quote(string field)
        {
            string s = field ?? "";
            if (s.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0) return s;
            return "\"" + s.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Splits the text into rows of fields. Outside quotes, CR LF, LF or CR ends a row; inside
        /// quotes everything is kept as written, and a doubled quote stands for one quote.
        /// </summary>
        static List<List<string>> Parse(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false, any = false;
            int i = text.Length > 0 && text[0] == '\uFEFF' ? 1 : 0;
            for (; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"') field.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                    else quoted = false;
                    continue;
                }
                any = true;
                if (c == '"') quoted = true;
                else if (c == ',') { row.Add(field.ToString()); field.Clear(); }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    row.Add(field.ToString()); field.Clear();
                    rows.Add(row); row = new List<string>();
                    any = false;
                }
                else field.Append(c);
            }
            if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
            return rows;
        }
    }
}

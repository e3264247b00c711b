/*
 * Display helpers for the vault window: masks that keep only the start (and for phones the end)
 * of a personal value, a fixed run of dots for passwords, a one-line shortening of long text and
 * the date format of the "last modified" line.
 */
using System;

namespace Vault
{
    public static class TextUtil
    {
        /// <summary>
        /// Keeps the first three characters of the local part and the whole domain:
        /// "test.work@gmail.com" gives "tes***@gmail.com", "myaccount" gives "mya***".
        /// </summary>
        public static string MaskAccount(string account)
        {
            if (string.IsNullOrEmpty(account)) return "";
            string s = account.Trim();
            int at = s.IndexOf('@');
            string local = at >= 0 ? s.Substring(0, at) : s;
            string domain = at >= 0 ? s.Substring(at) : "";
            return Head(local, 3) + "***" + domain;
        }

        /// <summary>"13912345678" gives "139****5678"; a number of seven or fewer keeps only its head.</summary>
        public static string MaskPhone(string phone)
        {
            if (string.IsNullOrWhiteSpace(phone)) return "";
            string s = phone.Trim();
            if (s.Length <= 7) return Head(s, 3) + "****";
            return s.Substring(0, 3) + "****" + s.Substring(s.Length - 4);
        }

        public static string MaskAddress(string address)
        {
            if (string.IsNullOrWhiteSpace(address)) return "";
            return Head(address.Trim(), 3) + "******";
        }

        public static string MaskNickname(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) return "";
            return Head(name.Trim(), 2) + "***";
        }

        /// <summary>
        /// The same ten dots for every password, so the length is not shown either.
        /// </summary>
        public static string Mask(string password)
        {
            return new string('•', 10);
        }

        /// <summary>
        /// Line breaks become spaces; text longer than max is cut to max characters plus "…".
        /// </summary>
        public static string Ellipsis(string text, int max)
        {
            if (string.IsNullOrEmpty(text)) return "";
            string s = text.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ').Trim();
            return s.Length > max ? s.Substring(0, max) + "…" : s;
        }

        public static string Full(DateTime time)
        {
            return time.ToString("yyyy-MM-dd HH:mm");
        }

        static string Head(string s, int n)
        {
            return s.Length > n ? s.Substring(0, n) : s;
        }
    }
}

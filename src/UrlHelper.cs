/*
 * Normalises what a user types as an address: a bare host such as "github.com" gets "https://"
 * in front. IsValid accepts http and https addresses whose host is a dotted name or localhost.
 */
using System;

namespace Vault
{
    public static class UrlHelper
    {
        public static string Normalize(string url)
        {
            if (string.IsNullOrWhiteSpace(url)) return "";
            string s = url.Trim();
            if (s.IndexOf("://", StringComparison.Ordinal) >= 0) return s;
            return "https://" + s;
        }

        public static bool IsValid(string url)
        {
            Uri u;
            if (string.IsNullOrWhiteSpace(url) || url.Trim().IndexOf(' ') >= 0) return false;
            if (!Uri.TryCreate(Normalize(url), UriKind.Absolute, out u)) return false;
            if (u.Scheme != Uri.UriSchemeHttp && u.Scheme != Uri.UriSchemeHttps) return false;
            return u.Host.IndexOf('.') > 0 && !u.Host.EndsWith(".", StringComparison.Ordinal) || u.Host == "localhost";
        }

        /// <summary>The host of the address, or the text itself when it is not a valid address.</summary>
        public static string Host(string url)
        {
            Uri u;
            return Uri.TryCreate(Normalize(url), UriKind.Absolute, out u) ? u.Host : (url ?? "");
        }
    }
}

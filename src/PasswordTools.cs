/*
 * Generates random passwords and estimates password strength, with no state shared between the
 * two. Generate clamps the length, empties disabled pools, optionally strips look-alike
 * characters, takes one character from each remaining pool, fills the rest from their union and
 * shuffles, drawing every random index through NextInt. Strength infers a pool size from the
 * character classes present, multiplies its log2 by the length and maps the rounded bits to one of
 * four levels.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Vault
{
    /// <summary>Password generation + strength estimation.</summary>
    public class StrengthInfo
    {
        public int Level;     // 0 bad, 1 ok, 2 good, 3 excellent
        public int Bits;      // estimated entropy bits
        public string Label;  // weak / fair / strong / excellent
        public string Color;  // matching badge color hex "#RRGGBB"
        public string Hint;
    }

    public static class PasswordTools
    {
        public const string Lower   = "abcdefghijklmnopqrstuvwxyz";
        public const string Upper   = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        public const string Digits  = "0123456789";
        public const string Symbols = "!@#$%^&*()-_=+[]{}:,.?/";
        /// <summary>
        /// With avoidAmbiguous these are removed from every pool, e.g. Lower and Upper keep 24
        /// letters each and Digits keeps 8.
        /// </summary>
        const string Ambiguous      = "lI1O0o";

        /// <summary>Generate a random password using a CSPRNG.</summary>
        public static string Generate(int length, bool lower, bool upper, bool digits, bool symbols,
                                      bool avoidAmbiguous)
        {
            // Length is clamped into 4..128 and an empty selection falls back to lowercase; since
            // there are at most four pools, the minimum of 4 leaves room for one character from
            // each.
            if (length < 4) length = 4;
            if (length > 128) length = 128;
            if (!lower && !upper && !digits && !symbols) lower = true;

            string lo = Filter(Lower,   avoidAmbiguous, lower);
            string up = Filter(Upper,   avoidAmbiguous, upper);
            string di = Filter(Digits,  avoidAmbiguous, digits);
            string sy = Filter(Symbols, avoidAmbiguous, symbols);
            string all = lo + up + di + sy;
            if (all.Length == 0) all = Lower;

            // Guarantee at least one char from each enabled pool.
            var must = new System.Collections.Generic.List<string>();
            if (lo.Length > 0) must.Add(lo);
            if (up.Length > 0) must.Add(up);
            if (di.Length > 0) must.Add(di);
            if (sy.Length > 0) must.Add(sy);

            var sb = new StringBuilder(length);
            // Each enabled pool contributes one character first, so a 4-character password with
            // all four pools has exactly one from each.
            foreach (var set in must)
                if (sb.Length < length) sb.Append(Pick(set));
            while (sb.Length < length) sb.Append(Pick(all));

            // Fisher-Yates shuffle so the guaranteed chars don't sit at the front.
            char[] chars = sb.ToString().ToCharArray();
            // Walking i down and swapping with a j in 0..i lets the guaranteed characters land at
            // any position.
            for (int i = chars.Length - 1; i > 0; i--)
            {
                int j = NextInt(i + 1);
                char t = chars[i]; chars[i] = chars[j]; chars[j] = t;
            }
            return new string(chars);
        }

        static string Filter(string src, bool avoidAmbiguous, bool enabled)
        {
            // A disabled pool becomes empty, which keeps it out of both the union and the
            // guaranteed list.
            if (!enabled) return "";
            var sb = new StringBuilder();
            foreach (char c in src)
                if (!avoidAmbiguous || Ambiguous.IndexOf(c) < 0) sb.Append(c);
            return sb.ToString();
        }

        static char Pick(string set) { return set[NextInt(set.Length)]; }

        /// <summary>Uniform random int in [0, max) from a CSPRNG.</summary>
        static int NextInt(int max)
        {
            if (max <= 1) return 0;
            var bytes = new byte[4];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(bytes);
            uint v = BitConverter.ToUInt32(bytes, 0);
            // Four random bytes form an unsigned 32-bit value reduced modulo max, giving a result
            // in 0..max-1.
            return (int)(v % (uint)max);
        }

        /// <summary>Rough entropy-based strength estimate (no network, pure local).</summary>
        public static StrengthInfo Strength(string password)
        {
            var info = new StrengthInfo();
            if (string.IsNullOrEmpty(password))
            {
                info.Level = 0; info.Bits = 0; info.Label = "空";
                info.Color = "#5B6472"; info.Hint = "建议使用 16 位以上的随机密码";
                return info;
            }

            bool hasLower = false, hasUpper = false, hasDigit = false, hasSym = false, hasWide = false;
            foreach (char c in password)
            {
                if (c >= 'a' && c <= 'z') hasLower = true;
                else if (c >= 'A' && c <= 'Z') hasUpper = true;
                else if (c >= '0' && c <= '9') hasDigit = true;
                else if (c > 127) hasWide = true;
                else hasSym = true;
            }
            int pool = 0;
            if (hasLower) pool += 26;
            if (hasUpper) pool += 26;
            if (hasDigit) pool += 10;
            if (hasSym) pool += 32;
            if (hasWide) pool += 100;

            // Example: "Abc12345" has pool 26+26+10=62, so 8 × log2 62 ≈ 47.6, rounded to 48 bits,
            // which is level 1.
            double bits = password.Length * Math.Log(Math.Max(pool, 2), 2);
            int b = (int)Math.Round(bits);
            info.Bits = b;

            // Rounded bits below 36 give level 0, 36 to 55 level 1, 56 to 79 level 2, and 80 or
            // more level 3.
            if (b < 36) { info.Level = 0; info.Label = "弱"; info.Color = "#F87171"; info.Hint = "很容易被猜到，建议加长或换随机密码"; }
            else if (b < 56) { info.Level = 1; info.Label = "一般"; info.Color = "#FBBF24"; info.Hint = "能用，但建议再长一些"; }
            else if (b < 80) { info.Level = 2; info.Label = "强"; info.Color = "#4ADE80"; info.Hint = "强度不错"; }
            else { info.Level = 3; info.Label = "极强"; info.Color = "#34D399"; info.Hint = "随机且足够长，很适合重要账号"; }

            // Extremely short passwords are always weak regardless of mix.
            if (password.Length < 8)
            {
                // Bits keeps its computed value while level, label, colour and hint are replaced;
                // e.g. "aB3$xY" scores 6 × log2 94 ≈ 39 bits, level 1, but ends at level 0.
                info.Level = 0; info.Label = "弱"; info.Color = "#F87171";
                info.Hint = "太短了，至少 12 位更安全";
            }
            return info;
        }
    }
}

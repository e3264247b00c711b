/*
 * Turns the process arguments into a BootOptions instance and keeps three one-line UTF-8 settings
 * files for data folder, language and theme inside the default folder under the user's
 * application-data directory. Parse first loads the remembered data folder, so a --data switch
 * overrides it for this run without changing the saved file. The load methods return a default
 * when a file is missing, blank or unreadable. The language and theme savers swallow errors, while
 * SaveDataDir lets file errors reach its caller.
 */
using System;
using System.IO;
using System.Text;

namespace Vault
{
    /// <summary>Command-line switches understood by AccountVault.exe.</summary>
    public class BootOptions
    {
        /// <summary>
        /// Starts as the remembered folder from LoadSavedDataDir and is replaced by the value after
        /// --data.
        /// </summary>
        public string DataDir;
        public bool   SelfTest;
        public string LogPath;
        public string RenderPath;
        public string RenderTarget;
        public string UnlockPassword;
        public bool   Demo;
        public bool   Smoke;
        public bool   NewVault;
        public bool   Flow;
        public bool   Stay;
        public string Filter;
        /// <summary>
        /// Stays 0 unless --width is followed by a number; double.TryParse uses the current culture
        /// and leaves 0 when parsing fails. Height works the same way with --height.
        /// </summary>
        public double Width;
        public double Height;

        /// <summary>Default data folder: %APPDATA%\AccountVault\</summary>
        public static string DefaultDataDir
        {
            get
            {
                return Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AccountVault");
            }
        }

        /// <summary>One-line config file that remembers a custom data folder.</summary>
        public static string LocationConfigPath
        {
            get { return Path.Combine(DefaultDataDir, "vault.location"); }
        }

        /// <summary>One-line config file storing the last chosen UI language.</summary>
        public static string LanguageConfigPath
        {
            get { return Path.Combine(DefaultDataDir, "vault.lang"); }
        }

        public static string LoadSavedLanguage()
        {
            try
            {
                if (File.Exists(LanguageConfigPath))
                {
                    // Contents are trimmed, so a trailing newline is ignored and whitespace-only
                    // content falls through to the default.
                    string s = File.ReadAllText(LanguageConfigPath, Encoding.UTF8).Trim();
                    if (!string.IsNullOrEmpty(s)) return s;
                }
            }
            catch (Exception) { }
            return "auto";
        }

        public static void SaveLanguage(string lang)
        {
            try
            {
                Directory.CreateDirectory(DefaultDataDir);
                // Blank input is stored as "auto", the same value LoadSavedLanguage returns when
                // nothing is saved; the encoding writes no byte-order mark.
                File.WriteAllText(LanguageConfigPath, string.IsNullOrWhiteSpace(lang) ? "auto" : lang.Trim(),
                                  new UTF8Encoding(false));
            }
            catch (Exception) { }
        }

        /// <summary>One-line config file storing the last chosen theme key.</summary>
        public static string ThemeConfigPath
        {
            get { return Path.Combine(DefaultDataDir, "vault.theme"); }
        }

        public static string LoadSavedTheme()
        {
            try
            {
                if (File.Exists(ThemeConfigPath))
                {
                    string s = File.ReadAllText(ThemeConfigPath, Encoding.UTF8).Trim();
                    if (!string.IsNullOrEmpty(s)) return s;
                }
            }
            catch (Exception) { }
            return "black";
        }

        public static void SaveTheme(string themeKey)
        {
            try
            {
                Directory.CreateDirectory(DefaultDataDir);
                // Blank keys are stored as "black", the same default LoadSavedTheme returns.
                File.WriteAllText(ThemeConfigPath, string.IsNullOrWhiteSpace(themeKey) ? "black" : themeKey.Trim(),
                                  new UTF8Encoding(false));
            }
            catch (Exception) { }
        }

        public static string LoadSavedDataDir()
        {
            try
            {
                if (File.Exists(LocationConfigPath))
                {
                    string saved = File.ReadAllText(LocationConfigPath, Encoding.UTF8).Trim();
                    if (!string.IsNullOrEmpty(saved)) return saved;
                }
            }
            catch (Exception) { /* fall back to the default folder */ }
            return DefaultDataDir;
        }

        /// <summary>
        /// Has no try/catch, so directory or file errors reach the caller. Choosing a blank folder
        /// or the default, compared case-insensitively after trimming, deletes the config file so
        /// LoadSavedDataDir falls back to DefaultDataDir.
        /// </summary>
        public static void SaveDataDir(string dir)
        {
            // Creates the default folder first because the config file lives there even when it
            // points elsewhere.
            Directory.CreateDirectory(DefaultDataDir);
            if (string.IsNullOrWhiteSpace(dir)
                || string.Equals(dir.Trim(), DefaultDataDir, StringComparison.OrdinalIgnoreCase))
            {
                if (File.Exists(LocationConfigPath)) File.Delete(LocationConfigPath);
            }
            else File.WriteAllText(LocationConfigPath, dir.Trim(), new UTF8Encoding(false));
        }

        public static BootOptions Parse(string[] args)
        {
            var o = new BootOptions();
            o.DataDir = LoadSavedDataDir();
            for (int i = 0; i < args.Length; i++)
            {
                string a = args[i];
                // Switch names match case-insensitively; unknown arguments are skipped, and a
                // switch given twice keeps its last value.
                switch (a.ToLowerInvariant())
                {
                    case "--selftest": o.SelfTest = true; break;
                    case "--demo":     o.Demo = true; break;
                    case "--smoke":    o.Smoke = true; break;
                    case "--newvault": o.NewVault = true; break;
                    case "--flow":     o.Flow = true; break;
                    case "--stay":     o.Stay = true; break;
                    // Value switches read the next argument and advance i past it, and a value
                    // switch in last position is ignored. For example "--data D:\v --width abc"
                    // gives DataDir "D:\v" and Width 0.
                    case "--filter":  if (i + 1 < args.Length) o.Filter = args[++i]; break;
                    case "--width":   if (i + 1 < args.Length) double.TryParse(args[++i], out o.Width); break;
                    case "--height":  if (i + 1 < args.Length) double.TryParse(args[++i], out o.Height); break;
                    case "--data":    if (i + 1 < args.Length) o.DataDir = args[++i]; break;
                    case "--log":     if (i + 1 < args.Length) o.LogPath = args[++i]; break;
                    case "--render":  if (i + 1 < args.Length) o.RenderPath = args[++i]; break;
                    case "--target":  if (i + 1 < args.Length) o.RenderTarget = args[++i]; break;
                    case "--unlock":  if (i + 1 < args.Length) o.UnlockPassword = args[++i]; break;
                }
            }
            return o;
        }
    }
}

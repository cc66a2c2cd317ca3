/*
 * Keeps an INI file in memory as case-insensitive sections holding case-insensitive keys. The
 * constructor loads it, getters read from memory with a default, and SetValue changes memory only.
 * Save then rewrites the whole file from memory, so nothing reaches disk until Save is called.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Wpf.Ui.Gallery
{
    /// <summary>
    /// The program's settings file (follow2.ini): the members of IniFileHidden, read from and
    /// written to the path it is given.
    /// </summary>
    public class IniFile
    {
        /// <summary>
        /// Both levels ignore case, so [Database] and [DATABASE] are the same section, and STORENO
        /// and StoreNo are the same key.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        private readonly string filePath;

        public IniFile(string argPath)
        {
            filePath = argPath;
            Load();
        }

        public void Load()
        {
            sections.Clear();
            // A missing file leaves every section empty, so each getter returns its default.
            if (!File.Exists(filePath))
                return;
            // Key lines before the first [section] header are skipped, because currentSection is
            // still empty.
            string currentSection = string.Empty;
            foreach (var line in File.ReadLines(filePath))
            {
                if (line.Trim().StartsWith("[") && line.Trim().EndsWith("]"))
                {
                    currentSection = line.Trim(new char[] { ' ', '[', ']' });
                    // A repeated header starts that section over, dropping the keys read under it
                    // earlier.
                    sections[currentSection] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                }
                else if (!string.IsNullOrWhiteSpace(currentSection))
                {
                    // Splitting at the first "=" keeps any later "=" in the value: "a=b=c" gives
                    // key a and value b=c. Lines with no "=" are ignored.
                    var keyValue = line.Split(new[] { '=' }, 2);
                    if (keyValue.Length == 2)
                        sections[currentSection][keyValue[0].Trim()] = keyValue[1].Trim();
                }
            }
        }

        public void Save()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
                using (var writer = new StreamWriter(filePath))
                {
                    // Save writes only what is held in memory, so comments and ignored lines from
                    // the loaded file are not kept.
                    foreach (var section in sections)
                    {
                        writer.WriteLine($"[{section.Key}]");
                        foreach (var kvp in section.Value)
                            writer.WriteLine($"{kvp.Key}={kvp.Value}");
                        writer.WriteLine();
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed write is shown to the user instead of being thrown to the caller.
                Utility.ShowAlert(ex.Message);
            }
        }

        public string GetValue(string section, string key, string defaultValue = "")
        {
            if (sections.TryGetValue(section, out var sectionDict) && sectionDict.TryGetValue(key, out var value))
                return value;
            return defaultValue;
        }

        public bool GetBooleanValue(string section, string key, bool defaultValue = false)
        {
            string value = GetValue(section, key, null);
            // Only "true" in any case reads as true, so "1" or "yes" read as false. A missing key
            // gives the default.
            return value == null ? defaultValue : value.ToLower() == "true";
        }

        public int GetIntegerValue(string section, string key, int defaultValue = 0)
        {
            // A missing value or one that is not a whole number, such as "12px", gives the
            // default.
            return int.TryParse(GetValue(section, key, null), out int value) ? value : defaultValue;
        }

        public void SetBooleanValue(string section, string key, bool value)
        {
            SetValue(section, key, value ? "TRUE" : "FALSE");
        }

        public void SetValue(string section, string key, string value)
        {
            if (!sections.TryGetValue(section, out var sectionDict))
            {
                sectionDict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                sections[section] = sectionDict;
            }
            sectionDict[key] = value;
        }
    }
}

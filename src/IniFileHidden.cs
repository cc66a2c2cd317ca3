/*
 * Keeps a two-level section/key/value store in memory, loaded from a hidden INI file and written
 * back to it. The constructor makes sure the folder and the file exist and are hidden. A new file
 * gets a DEFAULT section, and then the constructor calls Load to fill the dictionary. Getters and
 * setters only touch the in-memory dictionary, and nothing reaches disk until Save rewrites the
 * whole file from it. Section and key lookups ignore case throughout.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Wpf.Ui.Gallery
{
    public class IniFileHidden
    {
        /// <summary>
        /// Maps each section name to its key/value map. Both levels compare ordinal-ignore-case, so
        /// "Default" and "DEFAULT" are the same section.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> sections;
        private string filePath = "";

        public IniFileHidden(string argPath)
        {
			filePath = argPath;
            string folderPath = @"C:\follow2\cc";
            string fullPath = Path.Combine(folderPath, "cc.ini");
            // Folder and file setup failures are only written to the console. Load still runs
            // afterwards and throws if the file could not be created.
            try
            {
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                    File.SetAttributes(folderPath, FileAttributes.Hidden);
                }
                else if ((File.GetAttributes(folderPath) & FileAttributes.Hidden) != FileAttributes.Hidden)
                {
                    // Adds Hidden to the existing attributes instead of replacing them, so an
                    // existing folder keeps its other flags.
                    File.SetAttributes(folderPath, File.GetAttributes(folderPath) | FileAttributes.Hidden);
                }

                if (!File.Exists(fullPath))
                {
                    // Seeds a new file so that Load finds one DEFAULT section holding SECURE=True.
                    File.WriteAllText(fullPath, "[DEFAULT]\nSECURE=True");
                    File.SetAttributes(fullPath, FileAttributes.Hidden);
                }
            }
            catch (Exception ex) {
                Console.WriteLine("Error: " + ex.Message);
            }
            // Whatever path was passed in, every later Load and Save uses cc.ini in the fixed
            // folder.
            filePath = fullPath;
            // Must exist before Load runs, because Load clears and refills it.
            sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            Load();
		}
        public void Load()
        {
            // Clearing first makes Load a full reload, so entries set in memory but not yet saved
            // are discarded.
            sections.Clear();
            string currentSection = string.Empty;

            foreach (var line in File.ReadLines(filePath))
            {
                // A trimmed line wrapped in brackets starts a section. A repeated header replaces
                // the earlier section's entries with an empty map.
                if (line.Trim().StartsWith("[") && line.Trim().EndsWith("]"))
                {
                    currentSection = line.Trim(new char[] { '[', ']' });
                    sections[currentSection] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                }
                else if (!string.IsNullOrWhiteSpace(currentSection))
                {
                    // Lines before the first header are ignored. Splitting into at most two parts
                    // keeps any further '=' in the value, so "a=b=c" gives key "a" and value
                    // "b=c". "KEY=" leaves one part and is skipped, and so are blank lines.
                    var keyValue = line.Split(new[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries);
                    if (keyValue.Length == 2)
                    {
                        var key = keyValue[0].Trim();
                        var value = keyValue[1].Trim();
                        // A later duplicate key overwrites the earlier value.
                        sections[currentSection][key] = value;
                    }
                }
            }
        }

        public void Save()
        {
            try
            {
                // Windows refuses to open an existing hidden or read-only file for overwriting, so
                // these flags are cleared before the StreamWriter opens it.
                if (File.Exists(filePath))
                {
					FileAttributes attributes = File.GetAttributes(filePath);

                    if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        File.SetAttributes(filePath, attributes & ~FileAttributes.ReadOnly);
                        Console.WriteLine("File is no longer read-only: " + filePath);
                    }

                    if ((attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                    {
                        File.SetAttributes(filePath, attributes & ~FileAttributes.Hidden);
                        Console.WriteLine("File is no longer hidden: " + filePath);
                    }
                }
		
				// Rewrites the file from scratch in dictionary order: each section is a header,
				// then its key=value lines, then a blank line. Anything in the file that is not
				// held in memory is lost.
				using (var writer = new StreamWriter(filePath))
				{
					foreach (var section in sections)
					{
						writer.WriteLine($"[{section.Key}]");
						foreach (var kvp in section.Value)
						{
							writer.WriteLine($"{kvp.Key}={kvp.Value}");
						}
						writer.WriteLine();
					}
				}

                // Hidden becomes the only attribute, so a file that was read-only is no longer
                // read-only after saving.
                File.SetAttributes(filePath, FileAttributes.Hidden);
            }
            catch(Exception ex)
            {
                // Any failure is reported through Utility.ShowAlert instead of being thrown to the
                // caller.
                Utility.ShowAlert(ex.Message);
            }
        }

        public bool GetBooleanValue(string section, string key, bool defaultValue = false)
        {
            if (sections.TryGetValue(section, out var sectionDict) &&
                sectionDict.TryGetValue(key, out var value))
            {
                // Matches "true" or "false" in any case, so both the TRUE/FALSE written by
                // SetBooleanValue and the seeded "True" are read. Any other text falls back to
                // defaultValue.
                if (value.ToLower() == "true") return true;
                if (value.ToLower() == "false") return false;
            }
            return defaultValue;
        }

        public string GetValue(string section, string key, string defaultValue = "")
        {
            if (sections.TryGetValue(section, out var sectionDict) &&
                sectionDict.TryGetValue(key, out var value))
            {
                return value;
            }
            return defaultValue;
        }

        public int GetIntegerValue(string section, string key, int defaultValue = 0)
        {
            if (sections.TryGetValue(section, out var sectionDict) &&
                sectionDict.TryGetValue(key, out var value))
            {
                // int.Parse throws for a stored value that is not a whole number; the default only
                // covers a missing section or key.
                return int.Parse(value);
            }
            return defaultValue;
        }

        public double GetDoubleValue(string section, string key, double defaultValue = 0.0)
        {
            if (sections.TryGetValue(section, out var sectionDict) &&
                sectionDict.TryGetValue(key, out var value))
            {
                // double.Parse uses the current culture, so the decimal separator it expects
                // depends on machine settings.
                return double.Parse(value);
            }
            return defaultValue;
        }

        public void SetBooleanValue(string section, string key, bool value)
        {
            // Stored as upper-case TRUE or FALSE, and the section is created if it is missing.
            string transformedValue = "FALSE";
                if(value)
                    transformedValue = "TRUE";
			
            if (!sections.TryGetValue(section, out var sectionDict))
            {
                sectionDict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                sections[section] = sectionDict;
            }
            sectionDict[key] = transformedValue;
        }
        public void SetValue(string section, string key, string value)
        {
            if (!sections.TryGetValue(section, out var sectionDict))
            {
                // With the section absent, GetValue returns "". Setting an empty value into a
                // missing section therefore stores nothing, while any non-empty value creates the
                // section.
                if (GetValue(section, key, "") != value)
                {
                    sectionDict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    sections[section] = sectionDict;
                }
            }
            if (sectionDict != null)
                sectionDict[key] = value;
        }

 
        public List<string> GetSectionNames()
        {
            // Returns a new list copied from the keys, so callers can change it without affecting
            // the store.
            return [.. sections.Keys];
        }
    }

}

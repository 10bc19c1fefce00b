using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace FolderCompare.Models
{
    /// <summary>
    /// User-editable list of folder names (or path fragments) to exclude from the
    /// scan. Stored as JSON.
    ///
    /// File format (Exclusions.json):
    /// {
    ///   "FolderExclusions": [
    ///     ".git",
    ///     "bin",
    ///     "obj",
    ///     "node_modules"
    ///   ]
    /// }
    ///
    /// Matching (case-insensitive): an entry containing a backslash is matched as a
    /// fragment of the full path; any other entry must equal the folder name exactly.
    /// </summary>
    public class ExclusionSettings
    {
        public List<string> FolderExclusions { get; set; } = new();

        private static readonly JsonSerializerOptions JsonOpts = new()
        {
            WriteIndented = true
        };

        /// <summary>Settings file next to the executable.</summary>
        public static string TemplatePath =>
            Path.Combine(AppContext.BaseDirectory, "Templates", "Exclusions.json");

        /// <summary>User-writable settings file in %AppData%\Smekal Folder Compare.</summary>
        public static string UserPath =>
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Solvelix Folder Compare",
                "Exclusions.json");

        /// <summary>
        /// Prefers the user settings file in %AppData%; falls back to the file next to
        /// the executable. Saves and returns the defaults when neither can be read.
        /// </summary>
        public static ExclusionSettings Load()
        {
            // The user file is tried first, so a copy in %AppData% overrides the one next to the
            // executable; a missing file, unreadable file or invalid JSON moves on to the next
            // path.
            foreach (var path in new[] { UserPath, TemplatePath })
            {
                try
                {
                    if (!File.Exists(path)) continue;
                    var json     = File.ReadAllText(path);
                    var settings = JsonSerializer.Deserialize<ExclusionSettings>(json);
                    // A file containing only the JSON literal null deserializes to null and is
                    // treated like a missing file.
                    if (settings != null)
                    {
                        settings.Normalise();
                        return settings;
                    }
                }
                catch { /* try next location */ }
            }

            // Reached when neither file yields settings; the defaults are an empty list, so
            // nothing is excluded.
            var fallback = Defaults();
            fallback.Save();
            return fallback;
        }

        private void Normalise()
        {
            // A null list from JSON becomes empty; blank entries are dropped, the rest trimmed,
            // and duplicates differing only in case collapse to the first one seen.
            FolderExclusions = (FolderExclusions ?? new())
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .Select(s => s.Trim())
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        public ExclusionSettings Clone() => new()
        {
            FolderExclusions = new List<string>(FolderExclusions)
        };

        /// <summary>Path of the last successful save (for UI diagnostics).</summary>
        public static string LastSavedPath { get; private set; } = string.Empty;

        /// <summary>
        /// Writes next to the executable and then removes the user file in %AppData%;
        /// falls back to %AppData%\Smekal Folder Compare\Exclusions.json if that
        /// location is not writable.
        /// </summary>
        public bool Save()
        {
            // Normalising before serializing keeps blanks and case-duplicates out of the written
            // file.
            Normalise();

            var json = JsonSerializer.Serialize(this, JsonOpts);
            // The location next to the executable is tried first; the user path is only written
            // when that write throws.
            foreach (var path in new[] { TemplatePath, UserPath })
            {
                try
                {
                    var dir = Path.GetDirectoryName(path);
                    if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                    File.WriteAllText(path, json);
                    LastSavedPath = path;
                    // After a successful write next to the executable, a leftover user file is
                    // deleted, because Load reads the user file first and would otherwise shadow
                    // the new settings.
                    if (string.Equals(path, TemplatePath, StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            if (File.Exists(UserPath)) File.Delete(UserPath);
                        }
                        catch
                        {
                            /* alte User-Datei kann ohne Rechte nicht entfernt werden */
                        }
                    }

                    // Returns after the first successful write, so at most one location holds the
                    // new content.
                    return true;
                }
                catch
                {
                    // try next location
                }
            }

            // Both locations failed; LastSavedPath keeps its previous value.
            return false;
        }

        public static ExclusionSettings Defaults() => new()
        {
            FolderExclusions = new List<string>()
        };

        /// <summary>
        /// Returns true if the given folder should be skipped.
        /// </summary>
        public bool IsExcluded(string fullPath, string folderName)
        {
            foreach (var raw in FolderExclusions)
            {
                // Entries are checked again here because the list can be changed after Load or
                // Save normalised it.
                if (string.IsNullOrWhiteSpace(raw)) continue;
                var entry = raw.Trim();

                // Path-fragment match — only when the entry looks like a path.
                if (entry.Contains('\\'))
                {
                    // A trailing backslash is stripped, so "src\gen\" also matches a full path
                    // ending in "src\gen".
                    if (fullPath.IndexOf(entry.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase) >= 0)
                        return true;
                    continue;
                }

                // Folder-name match — exact only, no substring across arbitrary
                // characters (so "bin" does not skip "MyProject\bin\Debug").
                if (string.Equals(folderName, entry, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }
    }
}

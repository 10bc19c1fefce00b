/*
 * One scanned file or folder: its location, size, timestamp, optional version and content hash,
 * and, for a folder, the entries nested in it as Children.
 */
using System;
using System.Collections.Generic;

namespace FolderCompare.Models
{
    public class FileEntry
    {
        public string Path { get; set; } = string.Empty;
        public string RelativePath { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public long SizeBytes { get; set; }
        public DateTime Modified { get; set; }
        public string? Version { get; set; }
        public bool IsFolder { get; set; }

        public string? ContentHash { get; set; }

        public List<FileEntry> Children { get; set; } = new();
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Evviria.Tests
{
    /// <summary>
    /// A new folder per test class, removed afterwards, with helpers to write files into it and
    /// read entries back from an exported settings file.
    /// </summary>
    public class TempFolder : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "evviria-tests-" + Guid.NewGuid().ToString("N"));

        public TempFolder()
        {
            Directory.CreateDirectory(Root);
        }

        public string Write(string relativePath, string text)
        {
            var path = Path.Combine(Root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>The entries of a settings file, each as a dictionary of key to value.</summary>
        public static List<Dictionary<string, string>> ReadEntries(string text)
        {
            var entries = new List<Dictionary<string, string>>();
            foreach (var line in text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (line.StartsWith("EVVIRIA_PDF_COMPRESSOR_ENTRY_START_UTF8 "))
                    entries.Add(new Dictionary<string, string>());
                else
                    entries.Last()[line.Substring(0, line.IndexOf(' '))] = line.Substring(line.IndexOf(' ') + 1);
            }
            return entries;
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }

    public class RecordingLogger : Evviria.Compatibility.ILogger
    {
        public readonly List<string> Lines = new List<string>();

        public void WriteLine(string line)
        {
            Lines.Add(line);
        }
    }
}

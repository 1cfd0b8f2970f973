using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace Evviria.Compatibility
{
    /// <summary>
    /// Reads legacy settings into dictionaries of option to value: batch command lines, whose
    /// options are lower-case keys such as "-in", and XML tag files, whose elements give keys of
    /// their names from below the root, such as "&lt;header&gt;&lt;font&gt;".
    /// </summary>
    public class CVSettingsParser
    {
        private ILogger logger = new CVSettingsLogger();

        public void SetLogger(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Parses one batch command. Tokens before the first option, such as the program, are
        /// dropped, and "-config FILE" adds the tags of that file.
        /// </summary>
        public Dictionary<string, string> GetCVBatchSettings(string cmd)
        {
            var settings = new Dictionary<string, string>();
            AddOptions(cmd, settings);
            return settings;
        }

        /// <summary>
        /// Parses a watched-folder file: one dictionary per folder element, each marked "watched".
        /// </summary>
        public List<Dictionary<string, string>> GetCVWatchedSettings(string cfgpath, out bool fileOpened)
        {
            var result = new List<Dictionary<string, string>>();
            var doc = LoadXml(cfgpath);
            fileOpened = doc != null;
            if (doc == null)
                return result;

            XmlDocument sites = null;
            foreach (var folder in doc.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                var settings = new Dictionary<string, string>();
                var options = folder["options"];
                if (options != null)
                    AddOptions(options.InnerText, settings);
                AddTags(folder, "", settings, new Dictionary<string, int>());
                settings["watched"] = "";
                foreach (var key in new[] { "<upload><site>", "<download><site>" })
                {
                    if (!settings.ContainsKey(key))
                        continue;
                    sites = sites ?? LoadXml(GetFtpSitesPath(cfgpath));
                    if (sites != null)
                        AddSite(sites, settings[key], settings);
                }
                result.Add(settings);
            }
            return result;
        }

        private void AddOptions(string cmd, Dictionary<string, string> settings)
        {
            var tokens = Regex.Matches(cmd, "(?:\"[^\"]*\"|[^\\s\"])+").Cast<Match>().Select(m => m.Value).ToList();
            int i = tokens.FindIndex(IsOption);
            while (i >= 0 && i < tokens.Count)
            {
                var key = tokens[i++].ToLowerInvariant();
                // "-in" may be followed by the modifiers -dir and -lst before its path.
                var modifiers = new List<string>();
                while (key == "-in" && i < tokens.Count && (tokens[i].ToLowerInvariant() == "-dir" || tokens[i].ToLowerInvariant() == "-lst"))
                    modifiers.Add(tokens[i++].ToLowerInvariant());
                int start = i;
                while (i < tokens.Count && !IsOption(tokens[i]))
                    i++;
                var value = String.Join(" ", tokens.GetRange(start, i - start));

                if (modifiers.Contains("-dir"))
                    settings["-dir"] = "";
                if (modifiers.Contains("-lst"))
                {
                    settings["-lst"] = value;
                    value = String.Join(" ", modifiers) + " " + value;
                }
                settings[key] = value;

                if (key == "-config")
                {
                    var doc = LoadXml(value.Trim('"'));
                    if (doc != null)
                        AddTags(doc.DocumentElement, "", settings, new Dictionary<string, int>());
                }
            }
        }

        private static bool IsOption(string token)
        {
            return token.Length > 1 && token[0] == '-' && Char.IsLetter(token[1]);
        }

        /// <summary>
        /// A value is the element's own text; else, when it holds only empty elements, their tags;
        /// else its outer XML. The Nth ocrzone or barzone element is keyed by its tag and N.
        /// </summary>
        private static void AddTags(XmlElement parent, string prefix, Dictionary<string, string> settings, Dictionary<string, int> zoneCounts)
        {
            foreach (var element in parent.ChildNodes.OfType<XmlElement>())
            {
                if (prefix.Length == 0 && element.Name == "options")
                    continue;
                var key = prefix + "<" + element.Name + ">";
                var children = element.ChildNodes.OfType<XmlElement>().ToList();
                var text = String.Concat(element.ChildNodes.OfType<XmlText>().Select(t => t.Value)).Trim();
                if (element.Name == "ocrzone" || element.Name == "barzone")
                {
                    int n;
                    zoneCounts.TryGetValue(element.Name, out n);
                    zoneCounts[element.Name] = n + 1;
                    key = "<" + element.Name + ">" + n;
                }

                if (text.Length > 0)
                    settings[key] = text;
                else if (children.Count > 0 && children.All(c => !c.HasChildNodes))
                    settings[key] = String.Concat(children.Select(c => "<" + c.Name + ">"));
                else if (children.Count > 0)
                    settings[key] = element.OuterXml;
                else
                    settings[key] = "";
                AddTags(element, key, settings, zoneCounts);
            }
        }

        private static void AddSite(XmlDocument sites, string name, Dictionary<string, string> settings)
        {
            foreach (var site in sites.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                if (site["name"] == null || site["name"].InnerText.Trim() != name)
                    continue;
                settings["<site><" + name + ">"] = "";
                foreach (var field in site.ChildNodes.OfType<XmlElement>())
                    settings["<site><" + name + "><" + field.Name + ">"] = field.InnerText.Trim();
            }
        }

        /// <summary>
        /// The sites file lies in the product data folder of the watched-folder file, in the
        /// layout that GetWFConfigFilePath and GetFTPConfigFilePath give.
        /// </summary>
        private static string GetFtpSitesPath(string cfgpath)
        {
            const string wfLayout = @"watchedfolder\WatchedFolder.cfg";
            if (cfgpath.EndsWith(wfLayout, StringComparison.OrdinalIgnoreCase))
                return cfgpath.Substring(0, cfgpath.Length - wfLayout.Length) + @"ftp\ftp_sites.cfg";
            return Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(Path.GetFullPath(cfgpath))), "ftp", "ftp_sites.cfg");
        }

        private XmlDocument LoadXml(string path)
        {
            try
            {
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                // Read from a stream, since a path given as a URI has its backslashes changed.
                using (var stream = File.OpenRead(path))
                    doc.Load(stream);
                return doc;
            }
            catch (Exception e)
            {
                logger.WriteLine("ERROR: Cannot read settings file " + path + "\n" + e.Message);
                return null;
            }
        }
    }
}

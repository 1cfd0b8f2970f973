// Stand-in for the legacy product's GUI library (CVGUI), which cannot be had. It holds only the
// members that the compatibility library calls, and reads a saved GUI profile of this form:
//   <profile>
//     <options>-in "IN" -out "OUT" -lossless ...</options>   the job's options, batch form
//     <zonefile>ZONES.xml</zonefile>                          optional; a file with <ocrzones>
//     <header>...</header> ...                                tag sections
//   </profile>
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace CVGUI.PdfGUI
{
    public static class PdfGUIConstants
    {
        public enum JobTypeSpecifier { GROUP_CONVERT }
    }

    public static class SettingsParserModule
    {
        internal static XmlDocument Profile;

        internal static XmlDocument Load(string path)
        {
            var doc = new XmlDocument { XmlResolver = null };
            using (var stream = File.OpenRead(path))
                doc.Load(stream);
            return doc;
        }

        /// <summary>Loads a saved profile; false when it cannot be read.</summary>
        public static bool LoadUserXMLSettings(ref string path, bool loadOptions, bool loadWindow, bool loadZones)
        {
            try
            {
                var doc = Load(path);
                Profile = doc;
                MainModule.OCROptions.zones.filename = doc.DocumentElement["zonefile"]?.InnerText.Trim() ?? "";
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }

    public static class MainModule
    {
        public class ZoneOptions { public string filename = ""; }
        public class OCROptionsType { public ZoneOptions zones = new ZoneOptions(); }

        public static OCROptionsType OCROptions = new OCROptionsType();
        public static string RunOptions = "";
        public static string PdfOptions = "";

        /// <summary>
        /// Writes the loaded tag sections, and the zone file's ocrzones, to NAME.xml in the temp
        /// folder and returns its path.
        /// </summary>
        public static string CreateXMLConfigFile(string name, PdfGUIConstants.JobTypeSpecifier type)
        {
            var config = new XmlDocument();
            var root = config.AppendChild(config.CreateElement("config"));
            foreach (var section in SettingsParserModule.Profile.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                if (section.Name != "options" && section.Name != "zonefile")
                    root.AppendChild(config.ImportNode(section, true));
            }
            if (OCROptions.zones.filename.Length > 0)
            {
                var zones = SettingsParserModule.Load(OCROptions.zones.filename);
                root.AppendChild(config.ImportNode(zones.SelectSingleNode("//ocrzones"), true));
            }
            var path = Path.Combine(Path.GetTempPath(), name + ".xml");
            config.Save(path);
            return path;
        }

        /// <summary>
        /// Splits the loaded options into the program with its input and output options
        /// (RunOptions) and the other options with the config file (PdfOptions).
        /// </summary>
        public static void BuildCompressionCommand(string configPath, string zonesFile)
        {
            RunOptions = "cvcompress.exe";
            PdfOptions = "";
            bool inOut = false;
            var options = SettingsParserModule.Profile.DocumentElement["options"]?.InnerText ?? "";
            foreach (Match token in Regex.Matches(options, "(?:\"[^\"]*\"|[^\\s\"])+"))
            {
                if (Regex.IsMatch(token.Value, "^-[A-Za-z]"))
                    inOut = Regex.IsMatch(token.Value, "^-(in|out|dir|lst)$", RegexOptions.IgnoreCase);
                if (inOut)
                    RunOptions += " " + token.Value;
                else
                    PdfOptions += " " + token.Value;
            }
            PdfOptions += " -config \"" + configPath + "\"";
        }
    }
}

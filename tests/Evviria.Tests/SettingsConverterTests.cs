/*
 * Checks how SettingsConverter turns legacy command lines, batch files, watched-folder configs and
 * saved GUI profiles into entries of the settings file. Each test has its own temp folder and a
 * converter that logs to a RecordingLogger. Imports build up in the converter until an export
 * writes them out. Export writes to a StringWriter and parses the entries into name/value
 * dictionaries, so string values keep their quotes. Refused input is checked through the logged
 * lines and an export with no entries.
 */
using System;
using System.IO;
using System.Linq;
using Evviria.Compatibility;
using Xunit;

namespace Evviria.Tests
{
    public class SettingsConverterTests : IDisposable
    {
        private readonly TempFolder temp = new TempFolder();
        private readonly RecordingLogger logger = new RecordingLogger();
        private readonly SettingsConverter converter = new SettingsConverter();

        public SettingsConverterTests()
        {
            converter.SetLogger(logger);
        }

        public void Dispose()
        {
            temp.Dispose();
        }

        private System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>> Export()
        {
            var writer = new StringWriter();
            // The export itself must succeed; only the entries are returned.
            Assert.True(converter.ExportEvviriaSettings(writer));
            return TempFolder.ReadEntries(writer.ToString());
        }

        private static string Value<T>(T member)
        {
            // Entries store enum members as integer text. The cast goes through object because a
            // generic T cannot be cast to int directly.
            return ((int)(object)member).ToString();
        }

        [Fact]
        public void BatchCommandBecomesOneEntryOfTheSettingsFile()
        {
            Assert.True(converter.ImportCVBatchSettings("\"C:\\Tools\\cvcompress.exe\" -in \"/data/in\" -dir -out \"/data/out\" -lossless -acroversion 228 -userpw secret -timeoutenabled on -processingtimeout 120", "Scans"));
            var path = Path.Combine(temp.Root, "out.dat");
            // The old content must be replaced, not appended to, since exactly one entry is read
            // back.
            File.WriteAllText(path, "old content\n");
            Assert.True(converter.ExportEvviriaSettings(path, true));

            var entry = Assert.Single(TempFolder.ReadEntries(File.ReadAllText(path)));
            Assert.Equal("\"Scans\"", entry["name"]);
            // Values quoted on the command line stay quoted in the entry, while flags such as -dir
            // become 1.
            Assert.Equal("\"/data/in\"", entry["pathIn"]);
            Assert.Equal("1", entry["isDir"]);
            Assert.Equal("\"/data/out\"", entry["pathOut"]);
            Assert.Equal("0", entry["outNext"]);
            Assert.Equal("1", entry["jb2Lossless"]);
            // -acroversion 228 maps to PDF_14_0.
            Assert.Equal(Value(PdfCompressorSettings.OutputSettings.Evviria_PDF_Version.PDF_14_0), entry["outputFormat"]);
            // The password is not written as given: the value must be a quoted string made only of
            // letters, digits, +, / and =.
            Assert.Matches("^\"[A-Za-z0-9+/=]+\"$", entry["pdfPasswd"]);
            Assert.Equal("1", entry["timeOutEnabled"]);
            Assert.Equal("120", entry["processingTimeOut"]);

            // The export consumed the entry; the writer form writes the next import alone.
            Assert.True(converter.ImportCVBatchSettings("cvcompress.exe -in /data/a.tif -out /data/out", "Next"));
            // Only the new import is written, so the earlier export left no entry behind.
            Assert.Equal("\"Next\"", Assert.Single(Export())["name"]);
        }

        [Theory]
        [InlineData("cvcompress.exe -in -dir -lst /data/folders.txt -out /data/out", "ERROR: Cannot convert job with folder list -dir -lst")]
        [InlineData("cvcompress.exe -in /data/a.tif -rscdpi high", "ERROR: Argument for -rscdpi option must be an integer")]
        [InlineData("cvcompress.exe -template \"/nowhere/base.dat\" -in /data/a.tif", "ERROR: Template file \"/nowhere/base.dat\" not found")]
        public void BatchCommandThatCannotBeConvertedIsRefused(string cmd, string message)
        {
            // A refused command returns false, logs its error and adds no entry.
            Assert.False(converter.ImportCVBatchSettings(cmd));
            Assert.Contains(message, logger.Lines);
            Assert.Empty(Export());
        }

        [Fact]
        public void ExportNeedsADatFile()
        {
            converter.ImportCVBatchSettings("cvcompress.exe -in /data/a.tif -out /data/out");
            var path = Path.Combine(temp.Root, "out.txt");
            // The wrong extension fails the export before anything is written, so no file is
            // created.
            Assert.False(converter.ExportEvviriaSettings(path, true));
            Assert.False(File.Exists(path));
            Assert.Contains("Error: Exported settings file must have extension '.dat'", logger.Lines);
        }

        [Fact]
        public void BatchFileGivesOneEntryPerLegacyCommand()
        {
            // The file holds an echo line, a blank line and two commands whose program names
            // differ in path and case. Both commands are converted.
            var bat = temp.Write("jobs.bat", "@echo off\r\n\"C:\\Tools\\cvcompress.exe\" -in /data/a.tif -out /data/out\r\n\r\nCVCONVERT.EXE -in /data/b.tif -out /data/out2\r\n");
            converter.ImportCvBatchFiles(new[] { bat });

            var entries = Export();
            // Entries are named after the batch file with a #index counted from 0.
            Assert.Equal(new[] { "\"Batch \"jobs.bat\" #0\"", "\"Batch \"jobs.bat\" #1\"" }, entries.Select(e => e["name"]));
            Assert.Equal("/data/b.tif", entries[1]["pathIn"]);
            Assert.Contains("Skipping non-SOLNELIN command \"@echo off\"", logger.Lines);
        }

        private const string WatchedFolders =
            "<watchedfolders>" +
            "<folder><options>-in \"/data/hot\" -out \"/data/done\" -clobber</options><upload><site>Archive</site></upload></folder>" +
            "<folder><options>-in \"/data/hot2\" -out \"/data/done2\"</options><download><site>Missing</site></download></folder>" +
            "</watchedfolders>";

        private const string FtpSites =
            "<sites><site><name>Archive</name><hostname>localhost</hostname><use_sftp>true</use_sftp><port>2222</port>" +
            "<default_folder>/up</default_folder><username>anonymous</username><password>guest</password>" +
            "<abort_after>30</abort_after><idle_timeout>90</idle_timeout><passive>false</passive></site></sites>";

        [Fact]
        public void WatchedFolderFileGivesOneHotFolderEntryPerFolder()
        {
            // The FTP sites file sits at data/ftp, beside the data/watchedfolder folder that holds
            // the watched-folder config.
            var cfg = temp.Write("data/watchedfolder/WatchedFolder.cfg", WatchedFolders);
            temp.Write("data/ftp/ftp_sites.cfg", FtpSites);
            converter.ImportCVWatchedSettings(new[] { cfg });

            var entries = Export();
            Assert.Equal(new[] { "\"WatchedFolder1\"", "\"WatchedFolder2\"" }, entries.Select(e => e["name"]));
            Assert.All(entries, e => Assert.Equal("1", e["isHot"]));
            Assert.All(entries, e => Assert.Equal("1", e["isDir"]));
            Assert.Equal("\"/data/hot\"", entries[0]["pathIn"]);
            // -clobber turns on overwriting of output.
            Assert.Equal("1", entries[0]["ovwrtOut"]);
            // The first folder's upload site Archive fills the output FTP fields. use_sftp true
            // gives SSH FTP, passive false gives 0, username anonymous gives anonymous login, and
            // idle_timeout 90 becomes the disconnect value.
            Assert.Equal("1", entries[0]["ftpOutputActivated"]);
            Assert.Equal("\"localhost\"", entries[0]["ftpOutHost"]);
            Assert.Equal("1", entries[0]["ftpOutUseSSHFtp"]);
            Assert.Equal("2222", entries[0]["ftpOutPort"]);
            Assert.Equal("\"/up\"", entries[0]["ftpOutDefaultFolder"]);
            Assert.Equal("0", entries[0]["ftpOutUsePassiveTransfers"]);
            Assert.Equal("1", entries[0]["ftpOutUseAnonymousLogin"]);
            Assert.Equal("90", entries[0]["ftpOutDisconnect"]);
            // The second folder's download site Missing is not defined. Input FTP is still turned
            // on, but with an empty host, and the error is logged.
            Assert.Equal("1", entries[1]["ftpInputActivated"]);
            Assert.Equal("\"\"", entries[1]["ftpInHost"]);
            Assert.Contains("ERROR: Cannot convert FTP site Missing\nNo such site is defined in the FTP config file", logger.Lines);
        }

        [Fact]
        public void UnreadableWatchedFolderFileGivesNoEntry()
        {
            // A config file that cannot be read returns false and adds no entry.
            Assert.False(converter.ImportCVWatchedSettings(Path.Combine(temp.Root, "missing.cfg")));
            Assert.Empty(Export());
            Assert.Contains(logger.Lines, l => l.StartsWith("ERROR: Cannot read settings file"));
        }

        [Fact]
        public void SavedGuiProfileIsConvertedWholeThroughTheLegacyGui()
        {
            var zones = temp.Write("zones.xml", "<zones><ocrzones><ocrzone>300 600 900 1200</ocrzone></ocrzones></zones>");
            var profile = temp.Write("Invoices.cfg", "<profile><options>-in \"/data/in\" -dir -out \"/data/out\" -oocr -acroversion 229</options>" +
                "<zonefile>" + zones + "</zonefile><title>Invoices</title></profile>");
            // The missing second profile adds nothing and does not stop the first one from being
            // converted.
            converter.ImportCvGuiSettings(new[] { profile, Path.Combine(temp.Root, "missing.cfg") });

            var entry = Assert.Single(Export());
            // The entry name comes from the profile's file name without its extension.
            Assert.Equal("\"Invoices\"", entry["name"]);
            Assert.Equal("\"/data/in\"", entry["pathIn"]);
            Assert.Equal("\"/data/out\"", entry["pathOut"]);
            // -acroversion 229 maps to PDF_14_5.
            Assert.Equal(Value(PdfCompressorSettings.OutputSettings.Evviria_PDF_Version.PDF_14_5), entry["outputFormat"]);
            Assert.Equal("\"Invoices\"", entry["title"]);
            Assert.Equal("1", entry["zonalOcrMode"]);
            Assert.Equal("3073", entry["ocrZonePos0"]);
            // Each zone coordinate is scaled by 10/3, so 300, 600, 900 and 1200 become 1000, 2000,
            // 3000 and 4000.
            Assert.Equal(new[] { "1000", "2000", "3000", "4000" }, new[] { "P1X", "P1Y", "P2X", "P2Y" }.Select(p => entry["ocrZone" + p + "Dist0"]));
            // No temporary _fxconv_ config file may remain after the conversion.
            Assert.Empty(Directory.GetFiles(Path.GetTempPath(), "_fxconv_*.xml"));
        }

        [Fact]
        public void LegacySettingsAreFoundUnderAllUsersProfile()
        {
            var product = SettingsConverter.SolneLinProductID.CVPROD_PDFCOMPRESSOR;
            var saved = Environment.GetEnvironmentVariable("ALLUSERSPROFILE");
            // Points ALLUSERSPROFILE at the temp folder so the lookups find only files written
            // here. The finally block restores the variable.
            Environment.SetEnvironmentVariable("ALLUSERSPROFILE", temp.Root);
            try
            {
                // An empty folder holds no legacy settings.
                Assert.False(SettingsConverter.IsSolneLinSettingsExisting(product));

                var gui = SettingsConverter.GetGuiDataFolder(product);
                temp.Write(Path.Combine(gui, "Invoices.cfg"), "<profile/>");
                temp.Write(Path.Combine(gui, "Invoices.cfgx"), "<profile/>");
                Assert.True(SettingsConverter.IsSolneLinSettingsExisting(product));
                // Only .cfg files count as GUI profiles; the .cfgx file is left out.
                Assert.Equal(new[] { Path.Combine(gui, "Invoices.cfg") }, SettingsConverter.EnumCvSettingsFiles(product));

                Directory.Delete(gui, true);
                temp.Write(SettingsConverter.GetWFConfigFilePath(product), WatchedFolders);
                temp.Write(SettingsConverter.GetFTPConfigFilePath(product), FtpSites);
                // With the GUI folder gone, the watched-folder config alone is enough for settings
                // to exist. The FTP file next to it is also found.
                Assert.True(SettingsConverter.IsSolneLinSettingsExisting(product));
                Assert.True(converter.ImportCVWatchedSettings(SettingsConverter.GetWFConfigFilePath(product)));
                Assert.Equal("\"localhost\"", Export()[0]["ftpOutHost"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("ALLUSERSPROFILE", saved);
            }
        }

        [Fact]
        public void TemplateEntryIsTheBaseThatTheCommandOverrides()
        {
            converter.ImportCVBatchSettings("cvcompress.exe -in /data/old -out /data/done -acroversion 328 -lossless", "Base");
            var template = Path.Combine(temp.Root, "base.dat");
            // The first export becomes the template file for the next command.
            converter.ExportEvviriaSettings(template, true);

            Assert.True(converter.ImportCVBatchSettings("cvcompress.exe -template \"" + template + "\" -in /data/new -acroversion 129", "Derived"));
            var entry = Assert.Single(Export());
            // The command overrides pathIn and acroversion, while pathOut and lossless come from
            // the template. Unquoted /data/new is written unquoted.
            Assert.Equal("/data/new", entry["pathIn"]);
            Assert.Equal("/data/done", entry["pathOut"]);
            Assert.Equal("1", entry["jb2Lossless"]);
            // -acroversion 129 maps to PDF_1_2.
            Assert.Equal(Value(PdfCompressorSettings.OutputSettings.Evviria_PDF_Version.PDF_1_2), entry["outputFormat"]);
        }

        [Fact]
        public void ConversionLogGoesToTheLogFileOrTheGivenLogger()
        {
            var fileConverter = new SettingsConverter();
            var log = Path.Combine(temp.Root, "convert.log");
            // A converter without a logger writes to the log file set here.
            fileConverter.SetLogPath(log);
            fileConverter.ImportCVBatchSettings("cvcompress.exe -in /data/a.tif -mt -acroversion 7 -rscdpi x");
            // The first run logs only the header and the error, with no notice for -mt or
            // -acroversion 7.
            Assert.Equal(new[] { "--- Converting SOLNELIN settings ---", "ERROR: Argument for -rscdpi option must be an integer" }, File.ReadAllLines(log));
            // The second run appends to the same log, with no -rscdpi error.
            fileConverter.ImportCVBatchSettings("cvcompress.exe -in /data/a.tif -mt -acroversion 7");
            var lines = File.ReadAllLines(log);
            Assert.Contains("INFO: Ignoring flag -mt for multithreading. Feature does not have a conversion in this product", lines);
            // An unknown -acroversion falls back to PDF 1.7 with a warning.
            Assert.Contains("WARNING: No conversion for -acroversion 7 for output PDF format. Using PDF 1.7", lines);

            converter.ImportCVBatchSettings("cvcompress.exe -in /data/a.tif -mt");
            // With a logger set, the same notices go to the logger instead of a file.
            Assert.Contains("INFO: Ignoring flag -mt for multithreading. Feature does not have a conversion in this product", logger.Lines);
        }

        [Fact]
        public void TagSectionsOfAConfigFileSetHeaderFooterAndViewer()
        {
            var config = temp.Write("tags.xml", "<config>" +
                "<header><font>Fancy-Script</font><stype><date><odd>m/d</odd></date></stype></header>" +
                "<footer><position><even><left/></even><odd><right/></odd></position><stype><custom><odd>Case</odd></custom></stype></footer>" +
                "<bates><prefix>AB</prefix><location>footer</location></bates>" +
                "<Deskew>auto</Deskew><crop><padbox>0.5 1.25 2 0.12345</padbox></crop>" +
                "<viewerpref><fitwindow>true</fitwindow><centerwindow>false</centerwindow><displaytitle>true</displaytitle>" +
                "<menubar>true</menubar><toolbar>false</toolbar><windowui>true</windowui><pagemode>FullScreen</pagemode><pagelayout>OneColumn</pagelayout></viewerpref>" +
                "</config>");
            Assert.True(converter.ImportCVBatchSettings("cvcompress.exe -in /data/a.tif -config \"" + config + "\""));

            var entry = Assert.Single(Export());
            // An unknown font falls back to Helvetica.
            Assert.Equal(Value(Enumeration.FONT.HELVETICA), entry["textFont0"]);
            // The date format m/d becomes %#m/%#d in the header slot, 0.
            Assert.Equal("\"%#m/%#d\"", entry["textOdd0"]);
            Assert.Equal(Value(Enumeration.AnnotPosition.LEFT), entry["textPosHorEven1"]);
            Assert.Equal(Value(Enumeration.AnnotPosition.RIGHT), entry["textPosHorOdd1"]);
            // The footer, slot 1, gets its custom odd text followed by the bates prefix and a %s
            // placeholder, so Case and AB give CaseAB %s. The bates stamping flag is also set.
            Assert.Equal("\"CaseAB %s\"", entry["textOdd1"]);
            Assert.Equal("1", entry["batesStampingEnabled"]);
            var flags = Enumeration.ViewerLayoutFlags.FIT_TO_WINDOW | Enumeration.ViewerLayoutFlags.SHOW_TITLE |
                        Enumeration.ViewerLayoutFlags.SHOW_TOOLBAR | Enumeration.ViewerLayoutFlags.OPEN_DISPLAY_MODE_FULL_SCREEN;
            Assert.Equal(((int)flags).ToString(), entry["viewerLayout"]);
            Assert.Equal(Value(Enumeration.PageLayoutType.COLUMN_LAYOUT), entry["pageLayout"]);
            // A Deskew value of auto turns deskew on.
            Assert.Equal("1", entry["deskew"]);
            // Padding is rounded to three decimals, so 0.12345 becomes 0.123, and whole numbers
            // drop their decimals, so 2 stays 2.
            Assert.Equal(new[] { "0.5", "1.25", "2", "0.123" },
                new[] { "Left", "Top", "Right", "Bottom" }.Select(side => entry["preprocPadding" + side]));
        }

        [Fact]
        public void ScheduleStartsAtTheLocalSlotOfTheDayInUtc()
        {
            // A zone whose date is not today's UTC date at this hour.
            var zone = Environment.GetEnvironmentVariable("TZ");
            // Picks a zone whose local date differs from the UTC date. From 10:00 UTC, Kiritimati
            // at UTC+14 is already on the next day; before 10:00, Etc/GMT+12, which is UTC-12, is
            // still on the previous day. Clearing the cache makes TimeZoneInfo.Local read the new
            // TZ.
            Environment.SetEnvironmentVariable("TZ", DateTime.UtcNow.Hour >= 10 ? "Pacific/Kiritimati" : "Etc/GMT+12");
            TimeZoneInfo.ClearCachedData();
            try
            {
                // Every weekday gets the same slot, so the result does not depend on the day the
                // test runs.
                var days = String.Join(" ", Enum.GetNames(typeof(DayOfWeek)).Select(day => day + " 12:00PM-01:30PM"));
                var config = temp.Write("schedule.xml", "<config><schedule>" + days + "</schedule></config>");
                Assert.True(converter.ImportCVBatchSettings("cvcompress.exe -in /data/in -dir -config \"" + config + "\""));

                var entry = Assert.Single(Export());
                // The expected start is 12:00 local time on the UTC date, in Unix seconds. With
                // UTC+14 that is 22:00 UTC on the day before.
                var start = DateTime.UtcNow.Date.AddHours(12) - TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
                Assert.Equal(((int)(start - new DateTime(1970, 1, 1)).TotalSeconds).ToString(), entry["schedStart"]);
                // 12:00PM to 01:30PM lasts 90 minutes.
                Assert.Equal("90", entry["schedDuration"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void FileListInputIsJoinedAndMergedIntoOnePdf()
        {
            var list = temp.Write("list.txt", "/data/a.tif\n/data/b.tif\n");
            Assert.True(converter.ImportCVBatchSettings("cvcompress.exe -in -lst \"" + list + "\" -out \"/data/out/all.pdf\""));

            var entry = Assert.Single(Export());
            // The listed files are joined with ;, and a ; follows the last one as well.
            Assert.Equal("\"/data/a.tif;/data/b.tif;\"", entry["pathIn"]);
            Assert.Equal("1", entry["isFileList"]);
            Assert.Equal("1", entry["merge"]);
            // The output path is split into its folder and its file name without the extension,
            // and the listed files are merged into one PDF.
            Assert.Equal("\"/data/out\"", entry["pathOut"]);
            Assert.Equal("\"all\"", entry["outputTemplate"]);
        }

        [Fact]
        public void OcrLanguagesAreBitsOfTheirLanguageFields()
        {
            Assert.True(converter.ImportCVBatchSettings("cvcompress.exe -in /data/a.tif -lang english German latin klingon"));

            var entry = Assert.Single(Export());
            // Language names match regardless of case. english and German set bits 0 and 1 of the
            // first field, so the value is 3.
            Assert.Equal((1 + 2).ToString(), entry["ocrLang0"]);
            // latin is bit 39, which falls in the second field as bit 39-32 = 7.
            Assert.Equal((1 << (39 - 32)).ToString(), entry["ocrLang1"]);
            Assert.Contains("WARNING: No conversion for language klingon. No OCR will be performed for this language", logger.Lines);
        }

        [Fact]
        public void BatchCommandIsSplitIntoLowerCaseOptionsWithTheirValues()
        {
            var parser = new CVSettingsParser();
            var plain = parser.GetCVBatchSettings("\"C:\\Program Files\\cvcompress.exe\" -IN \"/data/a b.tif\" -dir -Lossless -ext tif pdf");
            // Option names are lowercased and kept in command order. Flags map to empty values,
            // and a multi-word value such as tif pdf stays whole.
            Assert.Equal(new[] { "-in", "-dir", "-lossless", "-ext" }, plain.Keys);
            Assert.Equal(new[] { "\"/data/a b.tif\"", "", "", "tif pdf" }, plain.Values);

            var dirFirst = parser.GetCVBatchSettings("cvcompress.exe -in -dir \"/data/in\"");
            // A value written after -dir still belongs to -in.
            Assert.Equal("\"/data/in\"", dirFirst["-in"]);
            Assert.Equal("", dirFirst["-dir"]);

            var list = parser.GetCVBatchSettings("cvcompress.exe -in -lst list.txt -out x");
            // For -in -lst, -in receives the whole -lst list.txt text and -lst gets its own value.
            // No -dir key is added.
            Assert.Equal("-lst list.txt", list["-in"]);
            Assert.Equal("list.txt", list["-lst"]);
            Assert.False(list.ContainsKey("-dir"));
        }
    }
}

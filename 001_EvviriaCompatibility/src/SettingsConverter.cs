/*
 * Converts job settings from a source PDF tool's command lines, watched-folder configs and
 * GUI-saved files into entries of a target settings data file. Each import turns its input into a
 * flat key/value dictionary held in the cvsettings field. SetCVSettings then applies an optional
 * template, sends every key through the cv_convfuncs table to a Convert* handler that writes into
 * the PdfCompressorSettings object in the settings field, and queues that object in settingslist.
 * ExportEvviriaSettings later flattens each queued object into foxitsettings through
 * SetEvviriaSettings, writes one entry block per job and empties the queue. Because the handlers
 * read cvsettings and write settings as shared fields, each import must replace settings and fill
 * cvsettings before SetCVSettings runs, so jobs are converted one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evviria.Compatibility
{
    /// <summary>
    /// One instance carries a whole import-and-export run. settingslist keeps growing across any
    /// number of import calls and is only emptied by an export that writes every entry.
    /// </summary>
    public class SettingsConverter
    {
        /// <summary>
        /// Prefix for messages about a value with no mapping. Callers append the flag and value
        /// with their own leading spaces, e.g. NoConversionFor + " -acroversion " + "999" gives "No
        /// conversion for -acroversion 999".
        /// </summary>
        private const string NoConversionFor = "No conversion for";
        /// <summary>
        /// Sentence appended after "Ignoring flag &lt;key&gt;." when SetCVSettings meets a key that
        /// has no handler.
        /// </summary>
        private const string NoConversion = "Feature does not have a conversion in this product";

        /// <summary>
        /// Numeric product IDs. GetProgramDataPathForProduct accepts only these three members and
        /// throws ArgumentException for any other integer cast to this type.
        /// </summary>
        public enum SolneLinProductID
        {
            CVPROD_PDFCOMPRESSOR = 8,
            CVPROD_PREMIEROCR = 9,
            CVPROD_MAESTRO = 16
        }

        /// <summary>
        /// Key/value lines of one output entry. SetEvviriaSettings fills it just before the entry
        /// is written, and it is cleared right after, so between writes it never holds more than
        /// one job's keys.
        /// </summary>
        private Dictionary<string, string> foxitsettings;
        /// <summary>
        /// Source settings of the job being converted. Handlers also look up related keys here,
        /// beyond the one they were called for, so it must hold the current job's full dictionary
        /// while SetCVSettings runs.
        /// </summary>
        private Dictionary<string, string> cvsettings;
        private List<Dictionary<string, string>> cvsettingslist;

        /// <summary>
        /// Maps a lowercase source key to its handler. SetCVSettings lowercases each key before the
        /// lookup, so a key added here must be lowercase to ever match.
        /// </summary>
        private Dictionary<string, Action<string>> cv_convfuncs;
        /// <summary>
        /// Lowercase source keys that have no mapping, each with a readable feature name. The name
        /// is used only in the info message SetCVSettings logs when it skips such a key.
        /// </summary>
        private Dictionary<string, string> cv_inconvertible;

        /// <summary>
        /// The target object the handlers write into. Each import assigns a fresh instance before
        /// converting, and that same instance is what gets queued in settingslist on success.
        /// </summary>
        private PdfCompressorSettings settings;
        /// <summary>
        /// Converted jobs waiting to be written. ExportEvviriaSettings consumes them in list order
        /// and clears the list once every entry has been written.
        /// </summary>
        private List<PdfCompressorSettings> settingslist;

        /// <summary>
        /// Destination of all log lines from this class. It is also passed to each CVSettingsParser
        /// that an import creates.
        /// </summary>
        private ILogger logger;

        public SettingsConverter()
        {
            // A placeholder. Every import method replaces settings with a new, named instance
            // before any handler runs.
            settings = new PdfCompressorSettings("");
            settingslist = new List<PdfCompressorSettings>();

            cvsettings = new Dictionary<string, string>();
            cvsettingslist = new List<Dictionary<string, string>>();

            foxitsettings = new Dictionary<string, string>();

            cv_convfuncs = new Dictionary<string, Action<string>>();
            cv_inconvertible = new Dictionary<string, string>();
            // SetLogPath reaches the log path through a cast to CVSettingsLogger, and this default
            // logger is of that type.
            logger = new CVSettingsLogger();

            // Called after the fields above exist. The handler delegates and lambdas bind to this
            // instance and read the settings and cvsettings fields when they are invoked, not when
            // they are registered.
            InitConvFuncs();
            InitInconvertible();
        }

        /// <summary>
        /// Set path for logging file.
        /// </summary>
        /// <param name="path">Path for log file.</param>
        public void SetLogPath(string path)
        {
            (logger as CVSettingsLogger).SetLogPath(path);
        }

        /// <summary>
        /// Set the logger to be used for logging during conversion.
        /// </summary>
        /// <param name="logger">Logger to be used for logging during conversion.</param>
        public void SetLogger(ILogger logger)
        {
            // The new logger receives every later report and is handed to each CVSettingsParser
            // that later imports create.
            this.logger = logger;
        }

        /// <summary>
        /// Enumerate Enterprise Edition product common appdata paths.
        /// </summary>
        private static string GetProgramDataPathForProduct(SolneLinProductID prodID)
        {
            // ALLUSERSPROFILE names the all-users data root. An empty value falls back to the
            // fixed root below.
            var programdata = Environment.GetEnvironmentVariable("ALLUSERSPROFILE");
            var dpath = "";
            if (programdata.Length == 0)
            {
                programdata = @"C:\ProgramData";
            }
            // Each product maps to its own fixed subfolder under that root. The GUI,
            // watched-folder and FTP paths below are all built on this result.
            switch (prodID)
            {
                case SolneLinProductID.CVPROD_PDFCOMPRESSOR:
                    dpath = System.IO.Path.Combine(programdata, @"SolneLin\PdfCompressor");
                    break;
                case SolneLinProductID.CVPROD_MAESTRO:
                    dpath = System.IO.Path.Combine(programdata, @"SolneLin\Maestro");
                    break;
                case SolneLinProductID.CVPROD_PREMIEROCR:
                    dpath = System.IO.Path.Combine(programdata, @"Lorvolin\PremierOCR");
                    break;
                // Reached only for an integer cast to SolneLinProductID that matches none of the
                // three members.
                default:
                    throw new ArgumentException("Invalid product ID.");
            }

            return dpath;
        }

        /// <summary>
        /// Get the path to the GUI-saved settings files for the given SOLNELIN product.
        /// </summary>
        public static string GetGuiDataFolder(SolneLinProductID prodID)
        {
            // The GUI settings folder is the product's data folder with "GUI" appended, for
            // example C:\ProgramData\SolneLin\PdfCompressor\GUI.
            var dpath = GetProgramDataPathForProduct(prodID);

            return System.IO.Path.Combine(dpath, "GUI");
        }

        /// <summary>
        /// Get the path to the watched folder settings file for the given SOLNELIN product.
        /// </summary>
        public static string GetWFConfigFilePath(SolneLinProductID prodID)
        {
            // The watched-folder config file sits at a fixed relative path inside the product
            // folder. This method does not check whether the file exists.
            var dpath = GetProgramDataPathForProduct(prodID);
            return System.IO.Path.Combine(dpath, @"watchedfolder\WatchedFolder.cfg");
        }

        /// <summary>
        /// Get the path to the FTP settings file for the given SOLNELIN product.
        /// </summary>
        public static string GetFTPConfigFilePath(SolneLinProductID prodID)
        {
            // Same pattern as the watched-folder path, pointing at the FTP site list file. The
            // file is not checked for existence here.
            var dpath = GetProgramDataPathForProduct(prodID);
            return System.IO.Path.Combine(dpath, @"ftp\ftp_sites.cfg");
        }

        /// <summary>
        /// Lazily yields the full paths of a product's GUI-saved settings files. Nothing touches
        /// the disk until the sequence is enumerated, and a missing GUI folder yields an empty
        /// sequence instead of an error.
        /// </summary>
        public static IEnumerable<string> EnumCvSettingsFiles(SolneLinProductID prodID)
        {
            var settingsFolder = GetGuiDataFolder(prodID);
            if (System.IO.Directory.Exists(settingsFolder))
            {
                var di = new System.IO.DirectoryInfo(settingsFolder);
                // With a three-letter extension, the "*.cfg" pattern also matches longer
                // extensions that begin with .cfg. The Where filter therefore keeps only files
                // whose extension is exactly .cfg, compared without regard to case.
                foreach (var fileInfo in di.GetFiles("*.cfg").Where(fi => String.Compare(".cfg", fi.Extension, StringComparison.OrdinalIgnoreCase) == 0))
                {
                    yield return fileInfo.FullName;
                }
            }
        }

        /// <summary>
        /// Checks if any SOLNELIN settings are available for batch conversion.
        /// </summary>
        /// <param name="prodID">The ID of the product.</param>
        /// <returns>True if any SOLNELIN settings are available (watchfolder settings or batch settings) otherwise false.</returns>
        public static bool IsSolneLinSettingsExisting(SolneLinProductID prodID)
        {
            // A watched-folder config alone is enough, and in that case the GUI folder is not
            // scanned at all.
            if (System.IO.File.Exists(GetWFConfigFilePath(prodID)))
                return true;

            // Any stops after the first yielded path, so the scan ends as soon as one matching
            // file is found.
            return EnumCvSettingsFiles(prodID).Any();
        }

        /// <summary>
        /// Warnings go to standard output as well as to the log. Errors (below) go to standard
        /// error, and info lines go only to the log.
        /// </summary>
        private void ReportConversionWarning(string msg)
        {
            Console.WriteLine("WARNING: " + msg);
            logger.WriteLine("WARNING: " + msg);
        }

        /// <summary>
        /// The console shows only the short message. The detail, when present, is appended on a new
        /// line in the log only.
        /// </summary>
        private void ReportConversionError(string errmsg, string errdetailmsg)
        {
            Console.Error.WriteLine("ERROR: " + errmsg);
            if (!String.IsNullOrEmpty(errdetailmsg))
                logger.WriteLine("ERROR: " + errmsg + "\n" + errdetailmsg);
            else
                logger.WriteLine("ERROR: " + errmsg);
        }

        /// <summary>
        /// Info lines reach the log only, never the console. They are used for keys that are
        /// skipped by design.
        /// </summary>
        private void ReportConversionInfo(string msg)
        {
            logger.WriteLine("INFO: " + msg);
        }

        /// <summary>
        /// Convert SOLNELIN batch (command-line) settings.
        /// </summary>
        /// <param name="cmd">The SOLNELIN command-line command from the batch file.</param>
        /// <param name="name">The name to assign to this new profile.</param>
        /// <returns>True if the conversion is successful, otherwise false.</returns>
        public bool ImportCVBatchSettings(string cmd, string name = "")
        {
            // A new named target replaces the previous job's object before parsing, so handlers
            // cannot write into an object already queued in settingslist.
            settings = new PdfCompressorSettings(name);
            var cvs = new CVSettingsParser();
            // The parser gets this logger only when one is set; otherwise it keeps its own.
            if (logger != null)
            {
                cvs.SetLogger(logger);
            }
            // Stored in the field rather than a local, because every handler that SetCVSettings
            // invokes reads related keys from cvsettings.
            cvsettings = cvs.GetCVBatchSettings(cmd);
            // A command that yields no keys counts as a failed import and queues nothing; the
            // fresh settings object is simply dropped.
            if (cvsettings.Count > 0)
            {
                // Only a job that passes SetCVSettings is queued. A rejected job leaves
                // settingslist unchanged.
                if (SetCVSettings())
                {
                    settingslist.Add(settings);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Convert SOLNELIN watched folder settings.
        /// </summary>
        /// <param name="watchFolderSettings">Watchfolder settings.</param>
        public void ImportCVWatchedSettings(IEnumerable<string> watchFolderSettings)
        {
            // Each path goes to the single-file overload below. Its bool result, which says
            // whether the file could be opened, is ignored here.
            foreach (var watchFolderSetting in watchFolderSettings)
            {
                ImportCVWatchedSettings(watchFolderSetting);
            }
        }

        /// <summary>
        /// Convert SOLNELIN watched folder settings.
        /// </summary>
        /// <param name="cfgpath">The path of the watched folder settings file.</param>
        public bool ImportCVWatchedSettings(string cfgpath)
        {
            // Empties the previous job's source keys before parsing, so none of them can leak into
            // the watched-folder jobs.
            cvsettings.Clear();
            bool fileOpened = true;
            var cvs = new CVSettingsParser();
            if (logger != null)
            {
                cvs.SetLogger(logger);
            }
            // A local list holding one source dictionary per watched folder found in the file. The
            // parser reports through fileOpened whether it could read the file at all.
            var cvsettingslist = cvs.GetCVWatchedSettings(cfgpath, out fileOpened);
            int ctr = 0;
            foreach (var watchedFolder in cvsettingslist)
            {
                // Entries are named WatchedFolder1, WatchedFolder2 and so on, in file order. The
                // counter starts again at 1 on every call, so two files produce repeated names.
                settings = new PdfCompressorSettings("WatchedFolder" + (++ctr).ToString());
                Console.WriteLine("Adding settings from Watched Folder " + ctr.ToString());
                // The field must point at this folder's dictionary before SetCVSettings runs,
                // since the handlers read it through cvsettings.
                cvsettings = watchedFolder;
                // A folder whose conversion is rejected is skipped, and the remaining folders in
                // the file are still converted.
                if (SetCVSettings())
                {
                    settingslist.Add(settings);
                }
            }
            // Reports only whether the file was opened. A file whose folders all failed to convert
            // still returns true.
            return fileOpened;
        }

        /// <summary>
        /// Export Evviria settings in the resulting settingslist. The settings previously converted to Evviria settings
        /// will be removed from settingslist.
        /// </summary>
        /// <param name="outpath">Settings datafile path.</param>
        public bool ExportEvviriaSettings(string outpath, bool overwrite)
        {
            // ctr numbers the entries in each header line and also decides which write may
            // truncate the file.
            int ctr = 0;
            bool append = true;
            // The check is case-sensitive, so a path ending in ".DAT" is rejected and nothing is
            // written.
            if (!outpath.EndsWith(".dat"))
            {
                Console.Error.WriteLine("Exported settings file must have extension '.dat'");
                logger.WriteLine("Error: Exported settings file must have extension '.dat'");
                return false;
            }
            // The loop variable shadows the settings field. SetEvviriaSettings receives each
            // queued object in turn and flattens it into foxitsettings.
            foreach (var settings in settingslist)
            {
                SetEvviriaSettings(settings);
                try
                {
                    // With overwrite set, only the first entry (ctr 0) opens the file without
                    // appending, truncating what was there. Every later entry, and every entry
                    // when overwrite is false, appends to the end.
                    append = (overwrite && ctr == 0) ? false : true;
                    // The writer is reopened for each entry and closed by the using block before
                    // the next one, so each entry is flushed to disk on its own.
                    using (var sw = new System.IO.StreamWriter(outpath, append))
                    {
                        // Each entry starts with a marker line holding the entry index and the
                        // current local time, followed by one "key value" line per setting.
                        sw.WriteLine("EVVIRIA_PDF_COMPRESSOR_ENTRY_START_UTF8 " + ctr.ToString() + " imported from SOLNELIN PdfCompressor " + DateTime.Now.ToString("dddd, dd MMMM yyyy HH:mm:ss"));
                        foreach (var setting in foxitsettings)
                        {
                            sw.WriteLine(setting.Key + " " + setting.Value);
                        }
                    }
                }
                catch (Exception e)
                {
                    // On any write error the method stops and returns false. Entries already
                    // written stay in the file, and settingslist and foxitsettings are left as
                    // they are.
                    Console.Error.WriteLine(e.Message);
                    logger.WriteLine(e.Message);
                    return false;
                }
                // Clearing after each entry matters because SetEvviriaSettings only sets keys.
                // Without it, zone or barcode keys from a job with more zones would carry over
                // into the next entry.
                ctr++;
                foxitsettings.Clear();
            }
            // Reached only when every entry was written. A full export therefore leaves the queue
            // empty, and a second export writes nothing.
            settingslist.Clear();
            return true;
        }

        /// <summary>
        /// Write the converted settings to the given TextWriter in the EvviRia settings format.
        /// </summary>
        /// <param name="textWriter">The TextWriter to write settings to</param>
        /// <returns>true if successful</returns>
        public bool ExportEvviriaSettings(System.IO.TextWriter textWriter)
        {
            // Same entry format as the file overload, but the caller owns the writer. Nothing is
            // opened, flushed or closed here, and there is no extension check.
            int ctr = 0;
            foreach (var settings in settingslist)
            {
                SetEvviriaSettings(settings);
                try
                {
                    textWriter.WriteLine("EVVIRIA_PDF_COMPRESSOR_ENTRY_START_UTF8 " + ctr.ToString() + " imported from SOLNELIN PdfCompressor " + DateTime.Now.ToString("dddd, dd MMMM yyyy HH:mm:ss"));
                    foreach (var setting in foxitsettings)
                    {
                        textWriter.WriteLine(setting.Key + " " + setting.Value);
                    }
                }
                catch (Exception e)
                {
                    // Unlike the file overload, the error goes only to the log, not to the
                    // console.
                    logger.WriteLine(e.Message);
                    return false;
                }
                ctr++;
                foxitsettings.Clear();
            }
            // As in the file overload, the queue is emptied only after all entries were written.
            settingslist.Clear();
            return true;
        }

        /// <summary>
        /// Keys listed here only change the wording of the info message; a key missing from both
        /// tables is still skipped, just without a feature name. Dictionary.Add throws on a
        /// repeated key, so each key may appear only once.
        /// </summary>
        private void InitInconvertible()
        {
            // BATCH

            // parallel processing doesn't pass
            cv_inconvertible.Add("-mt", "multithreading");
            // no feature for allowable compression ratio
            cv_inconvertible.Add("-mincompratio", "minimum compression ratio");
            cv_inconvertible.Add("-m", "symbolic matching type");
            cv_inconvertible.Add("-halftone", "bitonal compression");
            cv_inconvertible.Add("-mrcresample", "MRC auto-resampling");
            cv_inconvertible.Add("-mrcsegtype", "MRC segmentation");
            cv_inconvertible.Add("-dctsc", "JPEG color smoothing");
            cv_inconvertible.Add("-dctsg", "JPEG greyscale smoothing");
            cv_inconvertible.Add("-cconc", "ICC-based color image compression");
            cv_inconvertible.Add("-ccong", "ICC-based greyscale image compression");
            // no feature inline image compression
            cv_inconvertible.Add("-inline", "inline image compression");
            cv_inconvertible.Add("-huffman", "huffman encoding");
            cv_inconvertible.Add("-jpxresample", "JPEG2000 image stream auto-compresssion");
            cv_inconvertible.Add("-ecompress", "generated PDF compression");
            cv_inconvertible.Add("-mrcpred", "MRC picture reduction");
            cv_inconvertible.Add("-mrcpdctquality", "MRC picture quality");
            // Keys in angle brackets come from the config-file form of the settings rather than
            // from command-line flags, and they are matched the same way.
            cv_inconvertible.Add("<enable_logging>", "watched folder logging");
            cv_inconvertible.Add("-pdfpageprintmargin", "output page margins");
            cv_inconvertible.Add("<redact>", "redaction");
            cv_inconvertible.Add("<stamp>", "stamping");
            cv_inconvertible.Add("<metadata>", "metadata");
            cv_inconvertible.Add("-log", "color logging");
            cv_inconvertible.Add("-pdfres", "rasterized PDF resolution");
            cv_inconvertible.Add("-pdfbw", "rasterized PDF colorspace");
            // Several flags can share one description; only the key has to be unique.
            cv_inconvertible.Add("-pdfgray", "rasterized PDF colorspace");
            cv_inconvertible.Add("-pdfcolor", "rasterized PDF colorspace");
            cv_inconvertible.Add("-kbg", "rasterized PDF background dithering");
            cv_inconvertible.Add("-rsbdpi", "bitonal resampling");
            cv_inconvertible.Add("-rscinterp", "color interpolation");
            cv_inconvertible.Add("-rsginterp", "greyscale interpolation");
            cv_inconvertible.Add("-rsbinterp", "bitonal interpolation");
            cv_inconvertible.Add("-rsbdwndpi", "bitonal downsampling");
            cv_inconvertible.Add("-rsbupdpi", "bitonal upsampling");
            cv_inconvertible.Add("-rsc", "color resampling");
            cv_inconvertible.Add("-rscg", "greyscale resampling");
            cv_inconvertible.Add("-rsb", "bitonal resampling");
            cv_inconvertible.Add("-mrcbinarypdf", "auto-thresholding");
            cv_inconvertible.Add("-ocrwordconf", "OCR word confidence");
            cv_inconvertible.Add("-ocrdict", "OCR dictionary");
            cv_inconvertible.Add("-ocrtwod", "OCR 2-D recognition");
            cv_inconvertible.Add("-lsize", "line-based OCR");
            cv_inconvertible.Add("-ot", "OCR timeout");
            cv_inconvertible.Add("-omergeoutput", "OCR output merging");
        }

        /// <summary>
        /// Several keys share one handler. Such handlers read all of their related keys from
        /// cvsettings themselves, so running once per key gives the same result each time, apart
        /// from repeating any warning.
        /// </summary>
        private void InitConvFuncs()
        {
            // BATCH
            cv_convfuncs.Add("-userpw", ConvertUserPW);
            cv_convfuncs.Add("-ownerpw", ConvertOwnerPW);
            cv_convfuncs.Add("-encrypt", ConvertEncrypt);
            cv_convfuncs.Add("-generatethumbnails", ConvertGenerateThumbnails);
            cv_convfuncs.Add("-thumbnailsize", ConvertThumbnailSize);
            cv_convfuncs.Add("-linearize", ConvertLinearized);
            cv_convfuncs.Add("-acroversion", ConvertAcroversion);
            cv_convfuncs.Add("-pdfargbprofile", ConvertPdfICCProfile);
            cv_convfuncs.Add("-split", ConvertSplit);
            cv_convfuncs.Add("-stream", ConvertStream);
            // The color and grey down-sampling flags both end in ConvertResampleDown, which
            // combines them into one MaxDPI. The up and plain dpi pairs below work the same way
            // for MinDPI and for both bounds.
            cv_convfuncs.Add("-rscdwndpi", ConvertResampleDown);
            cv_convfuncs.Add("-rsgdwndpi", ConvertResampleDown);
            cv_convfuncs.Add("-rscupdpi", ConvertResampleUp);
            cv_convfuncs.Add("-rsgupdpi", ConvertResampleUp);
            cv_convfuncs.Add("-rscdpi", ConvertResample);
            cv_convfuncs.Add("-rsgdpi", ConvertResample);
            cv_convfuncs.Add("-lossless", ConvertLossless);
            cv_convfuncs.Add("-colorcomptype", ConvertColorCompType);
            cv_convfuncs.Add("-mrccolorcomptype", ConvertMRCColorCompType);
            cv_convfuncs.Add("-mrcquality", ConvertMRCQuality);
            // Color and grey JPEG quality share one target Quality value. ConvertQualitycg takes
            // the larger of the two when both are present.
            cv_convfuncs.Add("-qualityc", ConvertQualitycg);
            cv_convfuncs.Add("-qualityg", ConvertQualitycg);
            cv_convfuncs.Add("-jpxratioc", ConvertJpxRatiocg);
            cv_convfuncs.Add("-jpxratiog", ConvertJpxRatiocg);
            // The path handlers depend on other keys (-lst, -dir, -out and the upload and download
            // folders), which they read from cvsettings rather than from their argument.
            cv_convfuncs.Add("-in", ConvertPathIn);
            cv_convfuncs.Add("-out", ConvertPathOut);
            cv_convfuncs.Add("-dir", ConvertIsDir);
            cv_convfuncs.Add("-ext", ConvertExt);
            cv_convfuncs.Add("-onsuccess", ConvertOnSuccess);
            cv_convfuncs.Add("-onfailure", ConvertOnFailure);
            cv_convfuncs.Add("-r", ConvertRecurse);
            cv_convfuncs.Add("-clobber", ConvertClobber);
            cv_convfuncs.Add("-mergedir", ConvertMerge);
            cv_convfuncs.Add("-tagpdf", ConvertTagPdf);
            cv_convfuncs.Add("-thumb", ConvertKeepRemoveThumbnails);
            
            // These two lambdas capture this instance and read the settings field when called.
            // They therefore write into the current job's object even though they were built in
            // the constructor.
            cv_convfuncs.Add("-timeoutenabled", GarteNor.Helpers.ConvertHelper.ConvertBool(x => settings.general.TimeOutEnabled = x));
            cv_convfuncs.Add("-processingtimeout", GarteNor.Helpers.ConvertHelper.ConvertInt(x => settings.general.ProcessingTimeOut = x));

            cv_convfuncs.Add("-pdfpagedim", ConvertPageDim);
            cv_convfuncs.Add("-pdfpagesize", ConvertPageSize);

            // IMAGE PROCESSING
            cv_convfuncs.Add("-c", ConvertClean);
            cv_convfuncs.Add("-v", ConvertDespeckle);
            // Five remapping flags share one handler. It picks a single ColorConversion in a fixed
            // priority from whichever of these keys are present.
            cv_convfuncs.Add("-c2g", ConvertColorRemapping);
            cv_convfuncs.Add("-ditherc", ConvertColorRemapping);
            cv_convfuncs.Add("-ditherg", ConvertColorRemapping);
            cv_convfuncs.Add("-c2b", ConvertColorRemapping);
            cv_convfuncs.Add("-g2b", ConvertColorRemapping);
            cv_convfuncs.Add("-hb", ConvertSmoothBitonal);
            cv_convfuncs.Add("-hc", ConvertSmoothCG);
            cv_convfuncs.Add("-hg", ConvertSmoothCG);
            cv_convfuncs.Add("-removeblankpages", ConvertDeleteBlankPages);

            // OCR AND ZONES
            cv_convfuncs.Add("-oocr", ConvertOcr);
            // Several OCR handlers test for other keys, such as -o, before they enable a feature.
            cv_convfuncs.Add("-ocrmode", ConvertOcrMode);
            cv_convfuncs.Add("-dsoff", ConvertDetectOrientation);
            cv_convfuncs.Add("-ostreamtext", ConvertSkipOcrPages);
            cv_convfuncs.Add("-obarcode", ConvertBarcode);
            cv_convfuncs.Add("-lang", ConvertOcrLangs);
            cv_convfuncs.Add("-ocroutput", ConvertOcrOutput);

            // TEMPLATES
            cv_convfuncs.Add("<viewerpref>", ConvertViewerPreferences);
            // Template-style keys such as "<title>" carry document info and header and footer
            // values taken from the config file.
            cv_convfuncs.Add("<title>", ConvertTitle);
            cv_convfuncs.Add("<author>", ConvertAuthor);
            cv_convfuncs.Add("<subject>", ConvertSubject);
            cv_convfuncs.Add("<keywords>", ConvertKeywords);
            cv_convfuncs.Add("<deskew>", ConvertDeskew);
            cv_convfuncs.Add("<schedule>", ConvertSchedule);
            cv_convfuncs.Add("<annotation>", ConvertAnnotation);
            cv_convfuncs.Add("<watermark>", ConvertWatermark);
            // Nested keys like "<watermark><opacity>" are single flat keys in cvsettings, with the
            // bracket levels joined into one string.
            cv_convfuncs.Add("<watermark><opacity>", ConvertTransparency);
            cv_convfuncs.Add("<header><position><even>", ConvertHeaderPositionEven);
            cv_convfuncs.Add("<header><position><odd>", ConvertHeaderPositionOdd);
            cv_convfuncs.Add("<footer><position><even>", ConvertFooterPositionEven);
            cv_convfuncs.Add("<footer><position><odd>", ConvertFooterPositionOdd);
            cv_convfuncs.Add("<header><font>", ConvertHeaderFont);
            cv_convfuncs.Add("<footer><font>", ConvertFooterFont);
            cv_convfuncs.Add("<header><color>", ConvertHeaderFontColor);
            cv_convfuncs.Add("<footer><color>", ConvertFooterFontColor);
            cv_convfuncs.Add("<header><size>", ConvertHeaderFontSize);
            cv_convfuncs.Add("<footer><size>", ConvertFooterFontSize);
            cv_convfuncs.Add("<header><stype><date><even>", ConvertHeaderDateEven);
            cv_convfuncs.Add("<footer><stype><date><even>", ConvertFooterDateEven);
            cv_convfuncs.Add("<header><stype><date><odd>", ConvertHeaderDateOdd);
            cv_convfuncs.Add("<footer><stype><date><odd>", ConvertFooterDateOdd);
            cv_convfuncs.Add("<header><stype><page><even>", ConvertHeaderPageNumEven);
            cv_convfuncs.Add("<footer><stype><page><even>", ConvertFooterPageNumEven);
            cv_convfuncs.Add("<header><stype><page><odd>", ConvertHeaderPageNumOdd);
            cv_convfuncs.Add("<footer><stype><page><odd>", ConvertFooterPageNumOdd);
            cv_convfuncs.Add("<header><stype><custom><even>", ConvertHeaderTextEven);
            cv_convfuncs.Add("<header><stype><custom><odd>", ConvertHeaderTextOdd);
            cv_convfuncs.Add("<footer><stype><custom><even>", ConvertFooterTextEven);
            cv_convfuncs.Add("<footer><stype><custom><odd>", ConvertFooterTextOdd);
            // "<bates>" only switches stamping on. Its prefix and location keys are read later by
            // SetCVSettings, not by a handler of their own.
            cv_convfuncs.Add("<bates>", ConvertBates);
            cv_convfuncs.Add("<invert>", ConvertColorInversion);
            cv_convfuncs.Add("<crop><mode>", ConvertCropMode);
            cv_convfuncs.Add("<crop><innerbox>", ConvertCropBoxInner);
            cv_convfuncs.Add("<crop><outerbox>", ConvertCropBoxOuter);
            cv_convfuncs.Add("<crop><padbox>", ConvertPadBox);
            cv_convfuncs.Add("<crop><fillmode>", ConvertPaddingColor);
            cv_convfuncs.Add("<ocr><pagerange>", ConvertOcrPageRange);
            cv_convfuncs.Add("<ocr><alternate>", ConvertOcrAlternate);
            // Zone and site handlers are triggered by one marker key each. They then walk the
            // numbered or named keys ("<ocrzone>0", "<site><name><...>"), which SetCVSettings
            // itself skips without a message.
            cv_convfuncs.Add("<ocrzones>", ConvertOcrZones);
            cv_convfuncs.Add("<barzones>", ConvertBarZones);
            cv_convfuncs.Add("<upload><site>", ConvertFtpOut);
            cv_convfuncs.Add("<download><site>", ConvertFtpIn);
            cv_convfuncs.Add("<auditlog>", ConvertAuditLog);
            cv_convfuncs.Add("<bates><startpage>", ConvertBatesStartPage);
        }

        /// <summary>
        /// Rejects a job early when a listed numeric flag holds non-integer text, so the handlers
        /// that call Int32.Parse on these keys do not throw partway through a conversion. Only the
        /// keys listed here are checked.
        /// </summary>
        private bool CheckNumericArgs()
        {
            int num;
            var numArgs = new String[] { "-rscupdpi", "-rscdwndpi", "-rscdpi", "-rsgupdpi", "-rsgdwndpi", "-rsgdpi", "-mrcquality" };
            foreach (var a in numArgs)
            {
                if (cvsettings.ContainsKey(a))
                {
                    if (!int.TryParse(cvsettings[a], out num))
                    {
                        ReportConversionError("Argument for " + a + " option must be an integer", null);
                        return false;
                    }
                }
            }

            // For -encrypt only the first, second and last space-separated words are checked,
            // because the middle words carry passwords. For example, "3 2 ownpw userpw 264" checks
            // 3, 2 and 264.
            if (cvsettings.ContainsKey("-encrypt"))
            {
                var encargs = cvsettings["-encrypt"].Split(' ');
                if (!int.TryParse(encargs[0], out num) || !int.TryParse(encargs[1], out num) || !int.TryParse(encargs[encargs.Length - 1], out num))
                {
                    ReportConversionError("Argument for -encrypt option must be an integer", null);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gate that runs before the template and any handler. A false result leaves settings
        /// exactly as it was created.
        /// </summary>
        private bool CanConvert()
        {
            // An -in value containing both "-dir" and "-lst" text is refused outright, and an
            // error is logged.
            if (cvsettings.ContainsKey("-in") &&
                cvsettings["-in"].Contains("-dir") &&
                cvsettings["-in"].Contains("-lst"))
            {
                ReportConversionError("Cannot convert job with folder list -dir -lst", null);
                return false;
            }
            if (!CheckNumericArgs())
                return false;

            return true;
        }

        /// <summary>
        /// Converts one job in a fixed order: gate checks, template base, watched-folder flags,
        /// per-key handlers, then fix-ups that need the handler results (Bates text and output
        /// location). It returns false only from the gate or a missing template; exceptions thrown
        /// by handlers propagate to the caller.
        /// </summary>
        private bool SetCVSettings()
        {
            logger.WriteLine("--- Converting SOLNELIN settings ---");
            if (!CanConvert())
            {
                return false;
            }
            // A template is an output-format data file whose values become the starting point. The
            // handlers below then override only what the job sets explicitly.
            if (cvsettings.ContainsKey("-template"))
            {
                var templatesettings = new Dictionary<string, string>();
                // The path may arrive wrapped in double quotes, which are trimmed. The error
                // message below shows the raw value.
                var fpath = cvsettings["-template"].Trim('"');
                if (!System.IO.File.Exists(fpath))
                {
                    ReportConversionError("Template file " + cvsettings["-template"] + " not found", null);
                    return false;
                }
                var lines = System.IO.File.ReadAllLines(fpath);
                foreach (var line in lines)
                {
                    // Each line is split at its first space into a key and a trimmed value, e.g.
                    // "quality 7" gives key "quality" and value "7". Lines with no space, or
                    // starting with one, are ignored, and a repeated key keeps its last value.
                    int firstspace = line.IndexOf(' ');
                    if (firstspace > 0)
                        templatesettings[line.Substring(0, firstspace)] = line.Substring(firstspace + 1).Trim();
                }
                RestoreEvviriaSettings(settings, templatesettings);
            }

            // Watched-folder jobs carry a "watched" marker key. Its flags are set after the
            // template, so the template cannot undo them, while the -in and -dir handlers can
            // still change them.
            if (cvsettings.ContainsKey("watched"))
            {
                settings.input.IsHot = "1";
                settings.input.IsDir = "1";
                settings.input.IsFileList = "0";
            }
            // The lookups in both tables lowercase the key first. Handlers run in the dictionary's
            // enumeration order, so when two handlers write the same target field, the later one
            // wins.
            foreach (var setting in cvsettings)
            {
                if (cv_convfuncs.ContainsKey(setting.Key.ToLowerInvariant()))
                {
                    cv_convfuncs[setting.Key.ToLowerInvariant()].Invoke(setting.Value);
                }
                else if (!setting.Key.Equals("-config") &&
                         !setting.Key.Equals("<barzone>") &&
                         !setting.Key.Contains("<ocrzone>") &&
                         !setting.Key.Equals("watched") &&
                         !setting.Key.Equals("<sites>") &&
                         !setting.Key.Contains("<site>") &&
                         !setting.Key.Contains("<upload>") &&
                         !setting.Key.Contains("<download>"))
                {
                    // Keys excluded just above are either structural or consumed by other
                    // handlers, so they are skipped without any message. Every other unmatched key
                    // gets an info line, which includes the feature name when cv_inconvertible has
                    // one.
                    if (cv_inconvertible.ContainsKey(setting.Key.ToLowerInvariant()))
                    {
                        ReportConversionInfo("Ignoring flag " + setting.Key + " for " + cv_inconvertible[setting.Key.ToLowerInvariant()] + ". " + NoConversion);
                    }
                    else
                    {
                        ReportConversionInfo("Ignoring flag " + setting.Key + ". " + NoConversion);
                    }
                }
            }
            // Bates numbering is added to the header or footer text only after all handlers have
            // run, because the text handlers write those same fields.
            if (settings.annotations.UseBates.Equals("1"))
            {
                string prefix = "";
                if (cvsettings.ContainsKey("<bates><prefix>"))
                    prefix = cvsettings["<bates><prefix>"];
                if (cvsettings.ContainsKey("<bates><location>"))
                {
                    if (cvsettings["<bates><location>"].Equals("header"))
                    {
                        // Quotes are stripped, the prefix and a " %s" placeholder are appended,
                        // and the result is quoted again. For example, "\"Page %P\"" with prefix
                        // "AB" becomes "\"Page %PAB %s\"". Any location other than "header" goes
                        // to the footer, and without a location key nothing is appended.
                        settings.annotations.HeaderTextEven = Enquote(settings.annotations.HeaderTextEven.Trim('"') + prefix + " %s");
                        settings.annotations.HeaderTextOdd = Enquote(settings.annotations.HeaderTextOdd.Trim('"') + prefix + " %s");
                    }
                    else
                    {
                        settings.annotations.FooterTextEven = Enquote(settings.annotations.FooterTextEven.Trim('"') + prefix + " %s");
                        settings.annotations.FooterTextOdd = Enquote(settings.annotations.FooterTextOdd.Trim('"') + prefix + " %s");
                    }
                }
            }

            // When output would land in the input folder, OutNext is set. If overwriting is also
            // on, renaming with a template is forced, and split jobs get the page-range pattern.
            // Otherwise OutNext is cleared.
            if (settings.input.IsDir.Equals("1"))
            {
                // For a folder input, the two paths are compared exactly as stored, quotes
                // included.
                if (settings.input.Path.Equals(settings.output.Path))
                {
                    settings.output.OutNext = "1";
                    if (settings.output.Overwrite == "1")
                    {
                        settings.output.Rename = "1";
                        if (settings.output.Split == "1")
                        {
                            // Split jobs get the same pattern ConvertSplit sets; unsplit jobs use
                            // "%F" alone.
                            settings.output.RenameTemplate = "\"%F_%02P-%02L\"";
                        }
                        else
                        {
                            settings.output.RenameTemplate = "\"%F\"";
                        }
                    }
                }
                else
                {
                    settings.output.OutNext = "0";
                }
            }
            else
            {
                // For a file or file-list input, the folder of the input path is compared with the
                // unquoted output path. An input path of exactly two quote characters skips the
                // check and leaves OutNext as it was.
                try
                {
                    if (!settings.input.Path.Equals("\"\""))
                    {
                        // Any exception from path handling in this block is caught below and
                        // treated as output elsewhere, giving OutNext 0.
                        var inpath = System.IO.Path.GetDirectoryName(settings.input.Path.Trim('"'));
                        if (inpath.Equals(settings.output.Path.Trim('"')))
                        {
                            settings.output.OutNext = "1";
                            if (settings.output.Overwrite == "1")
                            {
                                settings.output.Rename = "1";
                                if (settings.output.Split == "1")
                                {
                                    settings.output.RenameTemplate = "\"%F_%02P-%02L\"";
                                }
                                else
                                {
                                    settings.output.RenameTemplate = "\"%F\"";
                                }
                            }
                        }
                        else
                        {
                            settings.output.OutNext = "0";
                        }
                    }
                }
                catch (Exception)
                {
                    settings.output.OutNext = "0";
                }
            }

            return true;
        }

        /// <summary>
        /// Adds surrounding double quotes unless the value already starts or ends with one. "abc"
        /// becomes "\"abc\"", while "\"abc" is returned unchanged.
        /// </summary>
        private string Enquote(string s)
        {
            if (!s.StartsWith("\"") && !s.EndsWith("\""))
                return "\"" + s + "\"";
            return s;
        }

        /// <summary>
        /// Maps the pagemode text from the viewer preferences; unlisted values leave both layout
        /// fields untouched. FullScreen adds a bit to the viewer layout instead of setting the
        /// document layout.
        /// </summary>
        private void ConvertPageMode(string val)
        {
            switch (val)
            {
                case "UseNone":
                    settings.output.InitialDocLayout = ((int)Enumeration.DocLayoutType.PAGE_ONLY).ToString();
                    break;
                case "UseOutlines":
                    settings.output.InitialDocLayout = ((int)Enumeration.DocLayoutType.OUTLINE_AND_PAGE).ToString();
                    break;
                case "UseThumbs":
                    settings.output.InitialDocLayout = ((int)Enumeration.DocLayoutType.THUMBNAIL_OVER_PAGE).ToString();
                    break;
                case "FullScreen":
                    // InitialViewerLayout must already hold an integer string (from the defaults
                    // or a template), or this parse throws.
                    var viewerLayout = Int32.Parse(settings.output.InitialViewerLayout);
                    viewerLayout |= (int)Enumeration.ViewerLayoutFlags.OPEN_DISPLAY_MODE_FULL_SCREEN;
                    settings.output.InitialViewerLayout = viewerLayout.ToString();
                    break;
            }
        }

        /// <summary>
        /// Unlisted page layouts leave InitialPageLayout as it was.
        /// </summary>
        private void ConvertPageLayout(string val)
        {
            switch (val)
            {
                case "SinglePage":
                    settings.output.InitialPageLayout = ((int)Enumeration.PageLayoutType.SINGLE_PAGE).ToString();
                    break;
                case "OneColumn":
                    settings.output.InitialPageLayout = ((int)Enumeration.PageLayoutType.COLUMN_LAYOUT).ToString();
                    break;
                case "TwoColumnLeft":
                    settings.output.InitialPageLayout = ((int)Enumeration.PageLayoutType.LEFT_SCROLL).ToString();
                    break;
                case "TwoColumnRight":
                    settings.output.InitialPageLayout = ((int)Enumeration.PageLayoutType.RIGHT_SCROLL).ToString();
                    break;
            }
        }

        /// <summary>
        /// Builds viewer flags from the XML fragment stored under "&lt;viewerpref&gt;" and ORs them
        /// into the existing InitialViewerLayout, so flags that came from the template are kept.
        /// </summary>
        private void ConvertViewerPreferences(string val)
        {
            int layoutflags = 0;
            var doc = new System.Xml.XmlDocument();
            // With no resolver, loading the fragment cannot pull in external entities or DTDs.
            doc.XmlResolver = null;
            doc.LoadXml(val);

            // The first node must be the preferences element, and its children are the individual
            // settings.
            System.Xml.XmlNode vprefs = doc.FirstChild;
            if (vprefs.HasChildNodes)
            {
                // Only the first six children are read as flags. pagemode and pagelayout are found
                // by name afterwards, wherever they appear.
                for (int i = 0; i < 6; ++i)
                {
                    var n = vprefs.ChildNodes[i];
                    // The first three flags are set when their value is "true". The menubar,
                    // toolbar and windowui flags are set when the value is anything else.
                    if (n.InnerText.Equals("true"))
                    {
                        if (n.Name.Equals("fitwindow"))
                            layoutflags |= (int)Enumeration.ViewerLayoutFlags.FIT_TO_WINDOW;
                        if (n.Name.Equals("centerwindow"))
                            layoutflags |= (int)Enumeration.ViewerLayoutFlags.CENTER_WINDOW;
                        if (n.Name.Equals("displaytitle"))
                            layoutflags |= (int)Enumeration.ViewerLayoutFlags.SHOW_TITLE;
                    }
                    else
                    {
                        if (n.Name.Equals("menubar"))
                            layoutflags |= (int)Enumeration.ViewerLayoutFlags.SHOW_MENUBAR;
                        if (n.Name.Equals("toolbar"))
                            layoutflags |= (int)Enumeration.ViewerLayoutFlags.SHOW_TOOLBAR;
                        if (n.Name.Equals("windowui"))
                            layoutflags |= (int)Enumeration.ViewerLayoutFlags.SHOW_WINDOWUI;
                    }
                }
                // Runs before the final OR below, so a FullScreen bit that ConvertPageMode writes
                // into InitialViewerLayout is read back and kept.
                ConvertPageMode(vprefs["pagemode"].InnerText);
                ConvertPageLayout(vprefs["pagelayout"].InnerText);
            }

            // ORing keeps bits set earlier; for example, an existing layout of 4 combined with new
            // flags 3 gives 7.
            var lflags = Int32.Parse(settings.output.InitialViewerLayout);
            lflags |= layoutflags;
            settings.output.InitialViewerLayout = lflags.ToString();
        }

        /// <summary>
        /// The password is stored encrypted, typed as a batch user password, and quoted for the
        /// output line.
        /// </summary>
        private void ConvertUserPW(string val)
        {
            var enc = Encryption.SetEncryptedPassword((int)PdfCompressorSettings.SecuritySettings.PasswordType.BATCH_USER, val);
            settings.security.InputUserPassword = Enquote(enc);
        }

        private void ConvertOwnerPW(string val)
        {
            var enc = Encryption.SetEncryptedPassword((int)PdfCompressorSettings.SecuritySettings.PasswordType.BATCH_OWNER, val);
            settings.security.InputOwnerPassword = Enquote(enc);
        }

        /// <summary>
        /// The value is space-separated: a compatibility code, a password mode, then passwords and
        /// an access number. Mode "1" carries the owner password and access at positions 2 and 3;
        /// mode "2" carries owner, user and access at positions 2, 3 and 4.
        /// </summary>
        private void ConvertEncrypt(string val)
        {
            var args = val.Split(' ');
            int cvaccess = 0;
            // Only codes "2" and "3" change Compatibility; any other code keeps the current value.
            if (args[0].Equals("2"))
            {
                settings.security.Compatibility = ((int)Enumeration.PdfCompatibility.ACROBAT_5).ToString();
            }
            else if (args[0].Equals("3"))
            {
                settings.security.Compatibility = ((int)Enumeration.PdfCompatibility.ACROBAT_6).ToString();
            }
            if (args[1].Equals("1"))
            {
                var ownerencpw = Encryption.SetEncryptedPassword((int)PdfCompressorSettings.SecuritySettings.PasswordType.OUTPUT_OWNER, args[2]);
                settings.security.NeedPermPass = "1";
                settings.security.OutputOwnerPassword = Enquote(ownerencpw);
                cvaccess = Int32.Parse(args[3]);
            }
            else if (args[1].Equals("2"))
            {
                var ownerencpw = Encryption.SetEncryptedPassword((int)PdfCompressorSettings.SecuritySettings.PasswordType.OUTPUT_OWNER, args[2]);
                var userencpw = Encryption.SetEncryptedPassword((int)PdfCompressorSettings.SecuritySettings.PasswordType.OUTPUT_USER, args[3]);
                settings.security.NeedPermPass = "1";
                settings.security.OutputOwnerPassword = Enquote(ownerencpw);
                settings.security.NeedOpenPass = "1";
                settings.security.OutputUserPassword = Enquote(userencpw);
                cvaccess = Int32.Parse(args[4]);
            }
            // With a mode other than "1" or "2", cvaccess stays 0 and ConvertAccess(0) yields 0,
            // yet the security mode is still set to standard.
            settings.security.Access = ConvertAccess(cvaccess).ToString();
            settings.security.SecurityMode = ((int)PdfCompressorSettings.SecuritySettings.SecurityType.STANDARD).ToString();
        }

        /// <summary>
        /// Moves permission bits from the source layout to the target layout using BitVector32
        /// masks, where each CreateMask doubles the previous one. Source bits 8 to 128 move down
        /// one position to 4 to 64, and source bits 256, 512 and 1024 move up one position to 512,
        /// 1024 and 2048. For example, 8 + 256 = 264 becomes 4 + 512 = 516.
        /// </summary>
        private int ConvertAccess(int cvaccess)
        {
            var origaccess = new System.Collections.Specialized.BitVector32(cvaccess);
            var mask1 = System.Collections.Specialized.BitVector32.CreateMask();
            var mask2 = System.Collections.Specialized.BitVector32.CreateMask(mask1);
            // These three masks (1, 2, 4) only set the starting point; the source bits they cover
            // are never read.
            var mask3 = System.Collections.Specialized.BitVector32.CreateMask(mask2);

            var maskOldAccess1 = System.Collections.Specialized.BitVector32.CreateMask(mask3);
            var maskOldAccess2 = System.Collections.Specialized.BitVector32.CreateMask(maskOldAccess1);
            var maskOldAccess3 = System.Collections.Specialized.BitVector32.CreateMask(maskOldAccess2);
            var maskOldAccess4 = System.Collections.Specialized.BitVector32.CreateMask(maskOldAccess3);
            var maskOldAccess5 = System.Collections.Specialized.BitVector32.CreateMask(maskOldAccess4);
            var maskOldAccess6 = System.Collections.Specialized.BitVector32.CreateMask(maskOldAccess5);
            var maskOldAccess7 = System.Collections.Specialized.BitVector32.CreateMask(maskOldAccess6);
            var maskOldAccess8 = System.Collections.Specialized.BitVector32.CreateMask(maskOldAccess7);

            var newaccess = new System.Collections.Specialized.BitVector32(0);
            // Three nested CreateMask calls produce 4, so the first target bit is 4 and target
            // bits 1 and 2 stay clear.
            var maskNewAccess1 = System.Collections.Specialized.BitVector32.CreateMask(System.Collections.Specialized.BitVector32.CreateMask(System.Collections.Specialized.BitVector32.CreateMask()));
            var maskNewAccess2 = System.Collections.Specialized.BitVector32.CreateMask(maskNewAccess1);
            var maskNewAccess3 = System.Collections.Specialized.BitVector32.CreateMask(maskNewAccess2);
            var maskNewAccess4 = System.Collections.Specialized.BitVector32.CreateMask(maskNewAccess3);
            var maskNewAccess5 = System.Collections.Specialized.BitVector32.CreateMask(maskNewAccess4);
            // Three nested calls again skip two positions. After 64 the next target bit is 512, so
            // 128 and 256 are never set.
            var maskNewAccess6 = System.Collections.Specialized.BitVector32.CreateMask(System.Collections.Specialized.BitVector32.CreateMask(System.Collections.Specialized.BitVector32.CreateMask(maskNewAccess5)));
            var maskNewAccess7 = System.Collections.Specialized.BitVector32.CreateMask(maskNewAccess6);
            var maskNewAccess8 = System.Collections.Specialized.BitVector32.CreateMask(maskNewAccess7);

            if (origaccess[maskOldAccess1])
                newaccess[maskNewAccess1] = true;
            if (origaccess[maskOldAccess2])
                newaccess[maskNewAccess2] = true;
            if (origaccess[maskOldAccess3])
                newaccess[maskNewAccess3] = true;
            if (origaccess[maskOldAccess4])
                newaccess[maskNewAccess4] = true;
            if (origaccess[maskOldAccess5])
                newaccess[maskNewAccess5] = true;
            if (origaccess[maskOldAccess6])
                newaccess[maskNewAccess6] = true;
            if (origaccess[maskOldAccess7])
                newaccess[maskNewAccess7] = true;
            if (origaccess[maskOldAccess8])
                newaccess[maskNewAccess8] = true;

            // Data returns the combined integer, which ConvertEncrypt writes as a decimal string.
            return newaccess.Data;
        }

        /// <summary>
        /// "all" and "first" are matched without regard to case. Anything else logs a warning and
        /// leaves the thumbnail flags as they were.
        /// </summary>
        private void ConvertGenerateThumbnails(string val)
        {
            if (val.Equals("all", StringComparison.OrdinalIgnoreCase))
            {
                settings.output.MakeThumb = "1";
                settings.output.MakeThumbFirst = "0";
            }
            else if (val.Equals("first", StringComparison.OrdinalIgnoreCase))
            {
                settings.output.MakeThumb = "1";
                settings.output.MakeThumbFirst = "1";
            }
            else
            {
                ReportConversionWarning(NoConversionFor + " -generateThumbnails " + val + ". No thumbnails will be generated");
            }
        }

        /// <summary>
        /// A single size value is used for both width and height.
        /// </summary>
        private void ConvertThumbnailSize(string val)
        {
            settings.output.ThumbX = val;
            settings.output.ThumbY = val;
        }

        private void ConvertWatermark(string val)
        {
            settings.annotations.WatermarkPath = Enquote(val);
        }

        /// <summary>
        /// Converts an opacity fraction into a transparency percentage; 0.25 gives 100 - 25 = 75.
        /// The product is truncated toward zero before the subtraction, and Single.Parse uses the
        /// current culture.
        /// </summary>
        private void ConvertTransparency(string val)
        {
            var opacity = Single.Parse(val);
            settings.annotations.WatermarkTransparency = (100 - ((int)(opacity * 100))).ToString();
        }

        private void ConvertTitle(string val)
        {
            settings.annotations.Title = Enquote(val);
        }

        private void ConvertAuthor(string val)
        {
            settings.annotations.Author = Enquote(val);
        }

        private void ConvertSubject(string val)
        {
            settings.annotations.Subject = Enquote(val);
        }

        private void ConvertKeywords(string val)
        {
            settings.annotations.Keywords = Enquote(val);
        }

        /// <summary>
        /// Only the exact lowercase "on" enables linearizing. Every other value, including "ON",
        /// turns it off.
        /// </summary>
        private void ConvertLinearized(string val)
        {
            if (val.Equals("on"))
                settings.output.Linearize = "1";
            else
                settings.output.Linearize = "0";
        }

        /// <summary>
        /// Turns a weekly day and time list into one recurring window: an interval in days (7 for
        /// one day, 1 for all seven, otherwise the current value), a start in seconds since 1970
        /// UTC, and a duration in minutes. Only the earliest window on the nearest scheduled day is
        /// kept.
        /// </summary>
        private void ConvertSchedule(string val)
        {
            ReportConversionWarning("Converted SOLNELIN schedule may differ from original");
            settings.general.IsScheduled = "1";
            // Words alternate between a day name and a time span, e.g. "Monday 09:30PM-11:00PM
            // Friday 08:00AM-10:00AM". Even indexes are days and odd indexes are their spans.
            var words = val.Split(new []{' ', '\t', '\n'}, StringSplitOptions.RemoveEmptyEntries);
            SortedSet<DayOfWeek> days = new SortedSet<DayOfWeek>(); 
            // Unrecognised day words are skipped. The SortedSet drops repeated days and iterates
            // them with Sunday first.
            for (int i = 0; i < words.Length; i += 2)
            {
                if (words[i].Equals("Sunday"))
                    days.Add(DayOfWeek.Sunday);
                else if (words[i].Equals("Monday"))
                    days.Add(DayOfWeek.Monday);
                else if (words[i].Equals("Tuesday"))
                    days.Add(DayOfWeek.Tuesday);
                else if (words[i].Equals("Wednesday"))
                    days.Add(DayOfWeek.Wednesday);
                else if (words[i].Equals("Thursday"))
                    days.Add(DayOfWeek.Thursday);
                else if (words[i].Equals("Friday"))
                    days.Add(DayOfWeek.Friday);
                else if (words[i].Equals("Saturday"))
                    days.Add(DayOfWeek.Saturday);
            }
            // Two to six days leave ScheduleInterval at its template or default value.
            if (days.Count == 1)
            {
                settings.general.ScheduleInterval = "7";
            }
            else if (days.Count == 7)
            {
                settings.general.ScheduleInterval = "1";
            }

            // Reference point for ScheduleStart, which is stored as whole seconds since this UTC
            // epoch.
            var basetime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var nowtimeUTC = DateTime.UtcNow;
            // Removes hours, minutes and seconds, so the start is built from midnight of the
            // current UTC day.
            var nowtime = nowtimeUTC.Subtract(new TimeSpan(nowtimeUTC.Hour, nowtimeUTC.Minute, nowtimeUTC.Second));
            var nextday = DateTime.Today.DayOfWeek;
            var duration = new TimeSpan();
            var closestTime = new TimeSpan(23, 59, 0);
            // Finds the scheduled day with the fewest days ahead of today, counting forward. With
            // today Thursday, Monday is 4 days ahead and Friday 1, so Friday wins. A day equal to
            // today counts as 0 and wins outright.
            var nextdaydiff = 7;
            foreach (var d in days)
            {
                var day_diff = (int)d - (int)nowtime.DayOfWeek;
                if (day_diff < 0)
                    day_diff = 7 + day_diff;
                if (day_diff < nextdaydiff)
                {
                    nextday = d;
                    nextdaydiff = day_diff;
                }
                // When today is scheduled, today's spans are scanned for the earliest start. The
                // loop after the date shift repeats that scan for nextday.
                if (day_diff == 0)
                {
                    for (int i = 1; i < words.Length; i += 2)
                    {
                        if (words[i - 1].Trim().Equals(nextday.ToString()))
                        {
                            TimeSpan spanStart, spanEnd;
                            GetCVJobTimeSpans(words[i], out spanStart, out spanEnd);
                            if (spanStart.CompareTo(closestTime) < 0)
                            {
                                closestTime = spanStart;
                                duration = spanEnd.Subtract(spanStart);
                            }
                        }
                    }
                }
            }
            // Moves the midnight date forward to the chosen day, wrapping across the end of the
            // week. Going from Friday to Monday adds 7 - (5 - 1) = 3 days.
            if (nextday > nowtime.DayOfWeek)
                nowtime = nowtime.AddDays(nextday - nowtime.DayOfWeek);
            else if (nextday < nowtime.DayOfWeek)
                nowtime = nowtime.AddDays(7 - (nowtime.DayOfWeek - nextday));
            // Picks the earliest start among the chosen day's spans. closestTime begins at 23:59,
            // so only spans starting earlier are taken.
            for (int i = 1; i < words.Length; i += 2)
            {
                if (words[i - 1].Trim().Equals(nextday.ToString()))
                {
                    TimeSpan spanStart, spanEnd;
                    GetCVJobTimeSpans(words[i], out spanStart, out spanEnd);
                    if (spanStart.CompareTo(closestTime) < 0)
                    {
                        closestTime = spanStart;
                        duration = spanEnd.Subtract(spanStart);
                    }
                }
            }

            // Adds the chosen start time to midnight; a 21:30 start gives that day at 21:30.
            nowtime = nowtime.AddHours(closestTime.Hours).AddMinutes(closestTime.Minutes);
            // Subtracts the local offset from UTC, which corrects the start time from local time
            // to UTC.
            nowtime = nowtime.Subtract(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now));
            // A start exactly one day after the epoch gives 86400. The cast to int limits
            // ScheduleStart to the signed 32-bit range.
            var timeuntil = nowtime.Subtract(basetime);
            settings.general.ScheduleStart = ((int)timeuntil.TotalSeconds).ToString();
            // A 21:30 to 23:00 window is 5400 seconds, written as 90 minutes.
            settings.general.ScheduleDuration = ((int)(duration.TotalSeconds / 60)).ToString();
        }

        /// <summary>
        /// Parses "hh:mmXX-hh:mmXX": characters 0–1 are the hour, 3–4 the minutes, and everything
        /// from index 5 is the AM/PM marker. "09:30PM-11:00PM" gives 21:30 and 23:00; "12:15AM"
        /// gives 00:15, while "12:15PM" stays 12:15.
        /// </summary>
        private void GetCVJobTimeSpans(string cvtimespan, out TimeSpan start, out TimeSpan end)
        {
            var times = cvtimespan.Split('-');
            var ss = times[0].Substring(5);
            var sh = Int32.Parse(times[0].Substring(0, 2));
            var sm = Int32.Parse(times[0].Substring(3, 2));
            if (ss.Trim().Equals("AM") && sh == 12)
            {
                sh = 0;
            }
            if (ss.Trim().Equals("PM") && sh != 12)
            {
                sh += 12;
            }
            var es = times[1].Substring(5);
            var eh = Int32.Parse(times[1].Substring(0, 2));
            var em = Int32.Parse(times[1].Substring(3, 2));
            if (es.Trim().Equals("AM") && eh == 12)
            {
                eh = 0;
            }
            if (es.Trim().Equals("PM") && eh != 12)
            {
                eh += 12;
            }
            start = new TimeSpan(sh, sm, 0);
            end = new TimeSpan(eh, em, 0);
        }

        /// <summary>
        /// Maps numeric source version codes one to one onto target PdfVersion values. An unlisted
        /// code logs a warning and leaves PdfVersion at its template or default value.
        /// </summary>
        private void ConvertAcroversion(string val)
        {
            if (val.Equals("8"))
                settings.output.PdfVersion = ((int)PdfCompressorSettings.OutputSettings.Evviria_PDF_Version.PDF_1_0).ToString();
            else if (val.Equals("128"))
                settings.output.PdfVersion = ((int)PdfCompressorSettings.OutputSettings.Evviria_PDF_Version.PDF_1_1).ToString();
            else if (val.Equals("129"))
                settings.output.PdfVersion = ((int)PdfCompressorSettings.OutputSettings.Evviria_PDF_Version.PDF_1_2).ToString();

            else if (val.Equals("228"))
                settings.output.PdfVersion = ((int)PdfCompressorSettings.OutputSettings.Evviria_PDF_Version.PDF_14_0).ToString();
            else if (val.Equals("229"))
                settings.output.PdfVersion = ((int)PdfCompressorSettings.OutputSettings.Evviria_PDF_Version.PDF_14_5).ToString();
            else if (val.Equals("230"))
                settings.output.PdfVersion = ((int)PdfCompressorSettings.OutputSettings.Evviria_PDF_Version.PDF_14_3).ToString();

            else if (val.Equals("328"))
                settings.output.PdfVersion = ((int)PdfCompressorSettings.OutputSettings.Evviria_PDF_Version.PDF_A_1a2005).ToString();
            else if (val.Equals("329"))
                settings.output.PdfVersion = ((int)PdfCompressorSettings.OutputSettings.Evviria_PDF_Version.PDF_A_1u2005).ToString();
            else if (val.Equals("330"))
                settings.output.PdfVersion = ((int)PdfCompressorSettings.OutputSettings.Evviria_PDF_Version.PDF_A_1b2005).ToString();
            else
                ReportConversionWarning(NoConversionFor + " -acroversion " + val + " for output PDF format. Using PDF 1.7");
        }

        /// <summary>
        /// Maps codes "0" to "3" onto output color profiles. Any other code keeps the current
        /// ICCProfile and logs a warning.
        /// </summary>
        private void ConvertPdfICCProfile(string val)
        {
            if (val.Equals("0"))
                settings.output.ICCProfile = ((int)PdfCompressorSettings.OutputSettings.ICCProfileType.CMYK).ToString();
            else if (val.Equals("1"))
                settings.output.ICCProfile = ((int)PdfCompressorSettings.OutputSettings.ICCProfileType.BW).ToString();
            else if (val.Equals("2"))
                settings.output.ICCProfile = ((int)PdfCompressorSettings.OutputSettings.ICCProfileType.GRAY).ToString();
            else if (val.Equals("3"))
                settings.output.ICCProfile = ((int)PdfCompressorSettings.OutputSettings.ICCProfileType.SRGB).ToString();
            else
                ReportConversionWarning(NoConversionFor + " -pdfARGBProfile " + val + " for output PDF color profile. Using SRGB");
        }

        /// <summary>
        /// Splitting always turns renaming on, with a fixed template built from the base name and
        /// two-digit page fields.
        /// </summary>
        private void ConvertSplit(string val)
        {
            settings.output.Split = "1";
            // A bare -split with no value splits into one-page chunks.
            if (String.IsNullOrEmpty(val))
            {
                settings.output.SplitSize = "1";
            }
            else
            {
                settings.output.SplitSize = val;
            }
            settings.output.Rename = "1";
            settings.output.RenameTemplate = "\"%F_%02P-%02L\"";
        }

        /// <summary>
        /// The key's presence alone selects automatic PDF rasterizing; the value is ignored.
        /// </summary>
        private void ConvertStream(string val)
        {
            settings.input.RasterizePdfs = ((int)PdfCompressorSettings.InputSettings.PDFHandling.Auto).ToString();
        }

        /// <summary>
        /// Sets MaxDPI to the larger of the color and grey down-sampling targets. Each target comes
        /// from its own down flag, else the shared dpi flag, else the current MaxDPI, and the
        /// result is clamped to 0–9600; for example, -rscdwndpi 400 with -rsgdwndpi 250 gives 400.
        /// The argument itself is not used.
        /// </summary>
        private void ConvertResampleDown(string val)
        {
            ReportConversionWarning("Converted SOLNELIN color and greyscale resampling options may differ from original");
            var targetdpi = 300;
            var targetgdpi = 300;
            // The initial 300 values are always overwritten by one of the three branches.
            if (cvsettings.ContainsKey("-rscdwndpi"))
            {
                targetdpi = Int32.Parse(cvsettings["-rscdwndpi"]);
            }
            else if (cvsettings.ContainsKey("-rscdpi"))
            {
                targetdpi = Int32.Parse(cvsettings["-rscdpi"]);
            }
            else
            {
                targetdpi = Int32.Parse(settings.imageproc.MaxDPI);
            }

            if (cvsettings.ContainsKey("-rsgdwndpi"))
            {
                targetgdpi = Int32.Parse(cvsettings["-rsgdwndpi"]);
            }
            else if (cvsettings.ContainsKey("-rsgdpi"))
            {
                targetgdpi = Int32.Parse(cvsettings["-rsgdpi"]);
            }
            else
            {
                targetgdpi = Int32.Parse(settings.imageproc.MaxDPI);
            }
            var maxdpi = Math.Max(targetdpi, targetgdpi);
            if (maxdpi < 0)
                maxdpi = 0;
            if (maxdpi > 9600)
                maxdpi = 9600;
            settings.imageproc.MaxDPI = maxdpi.ToString();
        }

        /// <summary>
        /// Mirror of ConvertResampleDown for MinDPI, taking the smaller target. -rscupdpi 150 with
        /// -rsgupdpi 100 gives 100, clamped to 0–9600.
        /// </summary>
        private void ConvertResampleUp(string val)
        {
            ReportConversionWarning("Converted SOLNELIN color and greyscale resampling options may differ from original");
            int targetdpi = 200;
            int targetgdpi = 200;
            if (cvsettings.ContainsKey("-rscupdpi"))
            {
                targetdpi = Int32.Parse(cvsettings["-rscupdpi"]);
            }
            else if (cvsettings.ContainsKey("-rscdpi"))
            {
                targetdpi = Int32.Parse(cvsettings["-rscdpi"]);
            }
            else
            {
                targetdpi = Int32.Parse(settings.imageproc.MinDPI);
            }

            if (cvsettings.ContainsKey("-rsgupdpi"))
            {
                targetgdpi = Int32.Parse(cvsettings["-rsgupdpi"]);
            }
            else if (cvsettings.ContainsKey("-rsgdpi"))
            {
                targetgdpi = Int32.Parse(cvsettings["-rsgdpi"]);
            }
            else
            {
                targetgdpi = Int32.Parse(settings.imageproc.MinDPI);
            }
            var mindpi = Math.Min(targetdpi, targetgdpi);
            if (mindpi < 0)
                mindpi = 0;
            if (mindpi > 9600)
                mindpi = 9600;
            settings.imageproc.MinDPI = mindpi.ToString();
        }

        /// <summary>
        /// Sets MinDPI and MaxDPI to the same value, which fixes the resolution. With both -rscdpi
        /// and -rsgdpi present the larger wins, so 150 and 300 give 300 for both bounds.
        /// </summary>
        private void ConvertResample(string val)
        {
            int res = Int32.Parse(val);
            if (cvsettings.ContainsKey("-rscdpi") && cvsettings.ContainsKey("-rsgdpi"))
            {
                res = Math.Max(Int32.Parse(cvsettings["-rscdpi"]), Int32.Parse(cvsettings["-rsgdpi"]));
            }

            if (res < 0)
                res = 0;
            if (res > 9600)
                res = 9600;

            val = res.ToString();
            settings.imageproc.MinDPI = val;
            settings.imageproc.MaxDPI = val;
        }

        private void ConvertLossless(string val)
        {
            settings.compression.JBIG2Lossless = "1";
        }

        private void ConvertColorCompType(string val)
        {
            if (val.Equals("0"))
                settings.compression.ImageCodec = ((int)Enumeration.ImageCodec.JPEG).ToString();
            else if (val.Equals("1"))
                settings.compression.ImageCodec = ((int)Enumeration.ImageCodec.JPEG2K).ToString();
        }

        private void ConvertMRCColorCompType(string val)
        {
            if (val.Equals("0"))
                settings.compression.ImageCodec = ((int)Enumeration.ImageCodec.JPEG).ToString();
            if (val.Equals("1"))
                settings.compression.ImageCodec = ((int)Enumeration.ImageCodec.JPEG2K).ToString();
        }

        /// <summary>
        /// Clamps only from above: 15 becomes 10, while 0 or negative values pass through
        /// unchanged. It writes the same Quality field as the JPEG and JPEG 2000 handlers.
        /// </summary>
        private void ConvertMRCQuality(string val)
        {
            int qVal = Int32.Parse(val);
            if (qVal > 10)
                qVal = 10;   
            settings.compression.Quality = qVal.ToString();        
        }

        /// <summary>
        /// Maps 0–100 JPEG quality onto a 1–10 scale by dividing by ten and rounding up. -qualityc
        /// 75 with -qualityg 60 takes 75, giving 7.5 and then 8.
        /// </summary>
        private void ConvertQualitycg(string val)
        {
            // Skipped when the job picks a compression type other than "0"; in that case the JPEG
            // 2000 handler sets Quality instead.
            if (cvsettings.ContainsKey("-colorcomptype") && !cvsettings["-colorcomptype"].Equals("0"))
                return;
            
            var qVal = Double.Parse(val);
            if (cvsettings.ContainsKey("-qualityc") && cvsettings.ContainsKey("-qualityg"))
            {
                qVal = Math.Max(Double.Parse(cvsettings["-qualityc"]), Double.Parse(cvsettings["-qualityg"]));
            }
            qVal = qVal / 10.0;
            settings.compression.Quality = Math.Ceiling(qVal).ToString();
        }

        /// <summary>
        /// Maps a JPEG 2000 rate to a quality step by thresholds: up to 0.005 gives 1, up to 0.01
        /// gives 2, up to 0.02 gives 5, up to 0.04 gives 8, and anything above gives 10, so 0.015
        /// gives 5. It runs only when -colorcomptype is absent or "1", and with both color and grey
        /// rates it uses the larger.
        /// </summary>
        private void ConvertJpxRatiocg(string val)
        {
            if (cvsettings.ContainsKey("-colorcomptype") && !cvsettings["-colorcomptype"].Equals("1"))
                return;

            var bppVal = Double.Parse(val);
            if (cvsettings.ContainsKey("-jpxratioc") && cvsettings.ContainsKey("-jpxratiog"))
            {
                bppVal = Math.Max(Double.Parse(cvsettings["-jpxratioc"]), Double.Parse(cvsettings["-jpxratiog"]));
            }
            if (bppVal <= 0.005)
                settings.compression.Quality = "1";
            else if (bppVal > 0.005 && bppVal <= 0.01)
                settings.compression.Quality = "2";
            else if (bppVal > 0.01 && bppVal <= 0.02)
                settings.compression.Quality = "5";
            else if (bppVal > 0.02 && bppVal <= 0.04)
                settings.compression.Quality = "8";
            else if (bppVal > 0.04 && bppVal != 1.0)
                settings.compression.Quality = "10";
            else if ((bppVal == 1.0 && !cvsettings.ContainsKey("-jpxresample")) || (cvsettings.ContainsKey("-jpxresample") && cvsettings["-jpxresample"].Equals("0")))
            {
                // Reached only for a rate of exactly 1.0. It selects step 11 and turns off color
                // optimisation, unless a -jpxresample key with a value other than "0" is present,
                // in which case Quality is left unchanged.
                settings.compression.Quality = "11";
                settings.compression.OptimizeColorPdf = "0";
            }
        }

        /// <summary>
        /// Defaults to centre for any text other than "&lt;left&gt;" or "&lt;right&gt;".
        /// </summary>
        private int ConvertHeaderFooterPosition(string val)
        {
            int res = (int)Enumeration.AnnotPosition.CENTER;
            if (val.Equals("<left>"))
                res = (int)Enumeration.AnnotPosition.LEFT;
            else if (val.Equals("<center>"))
                res = (int)Enumeration.AnnotPosition.CENTER;
            else if (val.Equals("<right>"))
                res = (int)Enumeration.AnnotPosition.RIGHT;
            return res;
        }

        private void ConvertHeaderPositionEven(string val)
        {
            settings.annotations.HeaderPosEven = ConvertHeaderFooterPosition(val).ToString();
        }

        private void ConvertHeaderPositionOdd(string val)
        {
            settings.annotations.HeaderPosOdd = ConvertHeaderFooterPosition(val).ToString();
        }

        private void ConvertFooterPositionEven(string val)
        {
            settings.annotations.FooterPosEven = ConvertHeaderFooterPosition(val).ToString();
        }

        private void ConvertFooterPositionOdd(string val)
        {
            settings.annotations.FooterPosOdd = ConvertHeaderFooterPosition(val).ToString();
        }

        private void ConvertHeaderTextEven(string val)
        {
            settings.annotations.HeaderTextEven = Enquote(val);
        }

        private void ConvertHeaderTextOdd(string val)
        {
            settings.annotations.HeaderTextOdd = Enquote(val);
        }

        private void ConvertFooterTextEven(string val)
        {
            settings.annotations.FooterTextEven = Enquote(val);
        }

        private void ConvertFooterTextOdd(string val)
        {
            settings.annotations.FooterTextOdd = Enquote(val);
        }

        /// <summary>
        /// Only a switch; the prefix and location are applied at the end of SetCVSettings.
        /// </summary>
        private void ConvertBates(string val)
        {
            settings.annotations.UseBates = "1";
        }

        /// <summary>
        /// Packs "red green blue" into one integer with red in the low byte. "255 128 0" gives 255
        /// + 128·256 + 0·65536 = 33023.
        /// </summary>
        private int ConvertColor(string val)
        {
            var colors = val.Split(' ');
            int red = Int32.Parse(colors[0]);
            int green = Int32.Parse(colors[1]);
            int blue = Int32.Parse(colors[2]);
            return (((0 | blue) << 8) | green) << 8 | red;
        }

        private void ConvertHeaderFontColor(string val)
        {
            settings.annotations.HeaderFontColor = ConvertColor(val).ToString();
        }

        private void ConvertFooterFontColor(string val)
        {
            settings.annotations.FooterFontColor = ConvertColor(val).ToString();
        }

        private void ConvertHeaderFontSize(string val)
        {
            // "xxpt"
            val = val.Remove(val.Length - 2);
            // For "12pt" the last two characters are removed and 12 is parsed, which also turns a
            // form like "012pt" into "12".
            settings.annotations.HeaderFontSize = Int32.Parse(val).ToString();
        }

        private void ConvertFooterFontSize(string val)
        {
            // "xxpt"
            val = val.Remove(val.Length - 2);
            settings.annotations.FooterFontSize = Int32.Parse(val).ToString();
        }

        /// <summary>
        /// Matches exact, case-sensitive standard font names. Any other name falls back to the
        /// HELVETICA member and logs an info message.
        /// </summary>
        private int ConvertFont(string val)
        {
            if (val.Equals("Times-Roman"))
                return (int)(Enumeration.FONT.TIMES_ROMAN);
            if (val.Equals("Times-Bold"))
                return (int)(Enumeration.FONT.TIMES_BOLD);
            if (val.Equals("Times-Italic"))
                return (int)(Enumeration.FONT.TIMES_ITALIC);
            if (val.Equals("Times-BoldItalic"))
                return (int)(Enumeration.FONT.TIMES_BOLD_ITALIC);
            if (val.Equals("Helvetica"))
                return (int)(Enumeration.FONT.HELVETICA);
            if (val.Equals("Helvetica-Bold"))
                return (int)(Enumeration.FONT.HELVETICA_BOLD);
            if (val.Equals("Helvetica-Oblique"))
                return (int)(Enumeration.FONT.HELVETICA_OBLIQUE);
            if (val.Equals("Helvetica-BoldOblique"))
                return (int)(Enumeration.FONT.HELVETICA_BOLD_OBLIQUE);
            if (val.Equals("Courier"))
                return (int)(Enumeration.FONT.COURIER);
            if (val.Equals("Courier-Bold"))
                return (int)(Enumeration.FONT.COURIER_BOLD);
            if (val.Equals("Courier-Oblique"))
                return (int)(Enumeration.FONT.COURIER_OBLIQUE);
            if (val.Equals("Courier-BoldOblique"))
                return (int)(Enumeration.FONT.COURIER_BOLD_OBLIQUE);

            ReportConversionInfo(NoConversionFor + " font " + val + ". Using Helvetica");
            return (int)(Enumeration.FONT.HELVETICA);
        }

        private void ConvertHeaderFont(string val)
        {
            settings.annotations.HeaderFont = ConvertFont(val).ToString();
        }

        private void ConvertFooterFont(string val)
        {
            settings.annotations.FooterFont = ConvertFont(val).ToString();
        }

        /// <summary>
        /// Converts a source date pattern into a %-style pattern, where single-letter parts map to
        /// the %# forms and doubled letters to the plain forms. "m/d/yyyy" gives "%#m/%#d/%Y", and
        /// "dd/mm/yy" gives "%d/%m/%y".
        /// </summary>
        private string ConvertDate(string val)
        {
            // m/d
            if (val.Equals("m/d"))
            {
                return "%#m/%#d";
            }
            // m/d/yy
            if (val.Equals("m/d/yy"))
            {
                return "%#m/%#d/%y";
            }
            // m/d/yyyy
            if (val.Equals("m/d/yyyy"))
            {
                return "%#m/%#d/%Y";
            }
            // mm/dd/yy
            if (val.Equals("mm/dd/yy"))
            {
                return "%m/%d/%y";
            }
            // mm/dd/yyyy
            if (val.Equals("mm/dd/yyyy"))
            {
                return "%m/%d/%Y";
            }
            // d/m/yy
            if (val.Equals("d/m/yy"))
            {
                return "%#d/%#m/%y";
            }
            // d/m/yyyy
            if (val.Equals("d/m/yyyy"))
            {
                return "%#d/%#m/%Y";
            }
            // dd/mm/yy
            if (val.Equals("dd/mm/yy"))
            {
                return "%d/%m/%y";
            }
            // dd/mm/yyyy
            if (val.Equals("dd/mm/yyyy"))
            {
                return "%d/%m/%Y";
            }
            // mm/yy
            if (val.Equals("mm/yy"))
            {
                return "%m/%y";
            }
            // mm/yyyy
            if (val.Equals("mm/yyyy"))
            {
                return "%m/%Y";
            }
            // yy-mm-dd
            if (val.Equals("yy-mm-dd"))
            {
                return "%y-%m-%d";
            }
            // yyyy-mm-dd
            if (val.Equals("yyyy-mm-dd"))
            {
                return "%Y-%m-%d";
            }
            // An unlisted pattern is logged, and the literal text "m/d" is returned.
            ReportConversionInfo(NoConversionFor + " annotation date format '" + val + ". Using 'm/d'");
            return "m/d";
        }

        /// <summary>
        /// Only logs a warning; the actual header and footer keys have handlers of their own.
        /// </summary>
        private void ConvertAnnotation(string val)
        {
            ReportConversionWarning("Converted SOLNELIN annotations may differ from original");
        }

        /// <summary>
        /// The date, page number and custom text handlers all write the same HeaderTextEven field,
        /// so for a given position the handler that runs last wins.
        /// </summary>
        private void ConvertHeaderDateEven(string val)
        {
            settings.annotations.HeaderTextEven = Enquote(ConvertDate(val));
        }

        private void ConvertHeaderDateOdd(string val)
        {
            settings.annotations.HeaderTextOdd = Enquote(ConvertDate(val));
        }

        private void ConvertFooterDateEven(string val)
        {
            settings.annotations.FooterTextEven = Enquote(ConvertDate(val));
        }

        private void ConvertFooterDateOdd(string val)
        {
            settings.annotations.FooterTextOdd = Enquote(ConvertDate(val));
        }

        /// <summary>
        /// Only "M" and "Page M" are recognised, with M standing for the page number. Anything else
        /// becomes "%P" and logs an info message.
        /// </summary>
        private string ConvertPageNum(string val)
        {
            if (val.Equals("M"))
            {
                return "%P";
            }
            if (val.Equals("Page M"))
            {
                return "Page %P";
            }
            ReportConversionInfo(NoConversionFor + " annotation page number format " + val + ". Using '%P'");
            return "%P";
        }

        private void ConvertHeaderPageNumEven(string val)
        {
            settings.annotations.HeaderTextEven = Enquote(ConvertPageNum(val));
        }

        private void ConvertHeaderPageNumOdd(string val)
        {
            settings.annotations.HeaderTextOdd = Enquote(ConvertPageNum(val));
        }

        private void ConvertFooterPageNumEven(string val)
        {
            settings.annotations.FooterTextEven = Enquote(ConvertPageNum(val));
        }

        private void ConvertFooterPageNumOdd(string val)
        {
            settings.annotations.FooterTextOdd = Enquote(ConvertPageNum(val));
        }

        /// <summary>
        /// Only "auto" turns deskewing on. Other modes log a warning and leave Deskew as it was.
        /// </summary>
        private void ConvertDeskew(string val)
        {
            if (val.Equals("auto"))
                settings.imageproc.Deskew = "1";
            else
                ReportConversionWarning(NoConversionFor + " deskew mode " + val + ". Deskewing is off");
        }

        /// <summary>
        /// Joins the lines of the -lst file into one quoted, semicolon-terminated string, so lines
        /// "a.tif" and "b.tif" give "\"a.tif;b.tif;\"". A read error is logged and the lines read
        /// so far are still returned, so an unreadable file gives "\"\"".
        /// </summary>
        private string ConcatFileList()
        {
            var listpath = cvsettings["-lst"];
            var filelisting = "";
            try
            {
                using (var reader = new System.IO.StreamReader(listpath.Trim('"')))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        filelisting += (line + ";");
                    }
                }
            }
            catch (Exception e)
            {
                logger.WriteLine(e.Message);
                Console.Error.WriteLine(e.Message);
            }

            filelisting = filelisting.Insert(0, "\"");
            filelisting = filelisting.Insert(filelisting.Length, "\"");
            return filelisting;
        }

        /// <summary>
        /// Three cases, in order: an FTP download folder replaces the input path with a folder
        /// input; an -lst without -dir becomes a file list; anything else is taken as the path text
        /// as given.
        /// </summary>
        private void ConvertPathIn(string val)
        {
            if (cvsettings.ContainsKey("<download><folder>"))
            {
                settings.input.Path = Enquote(cvsettings["<download><folder>"]);
                settings.input.IsDir = "1";
                settings.input.IsFileList = "0";
                return;
            }

            // In the file-list case, merging is also turned on when -out names a .pdf file, so the
            // listed files go into one output document.
            if (val.Contains("-lst") && !cvsettings.ContainsKey("-dir"))
            {
                settings.input.Path = ConcatFileList();
                settings.input.IsDir = "0";
                settings.input.IsFileList = "1";

                if (cvsettings.ContainsKey("-out"))
                {
                    if (cvsettings["-out"].Trim('"').EndsWith(".pdf"))
                    {
                        settings.input.Merge = "1";
                    }
                }
                return;
            }
            else
            {
                // IsDir is not touched here. ConvertIsDir or the watched marker sets it when
                // either applies.
                settings.input.Path = val;
                settings.input.IsFileList = "0";
            }
        }

        /// <summary>
        /// An FTP upload folder takes precedence over -out and sends output away from the input
        /// folder. A .pdf target is split into a folder and a rename template: "\"out\result.pdf\""
        /// gives path "\"out\"" and template "\"result\"".
        /// </summary>
        private void ConvertPathOut(string val)
        {
            if (cvsettings.ContainsKey("<upload><folder>"))
            {
                settings.output.Path = Enquote(cvsettings["<upload><folder>"]);
                settings.output.OutNext = "0";
                return;
            }

            var outpath = val.Trim('"');
            // The .pdf check is case-sensitive and is made on the unquoted text.
            if (outpath.EndsWith(".pdf"))
            {
                settings.output.Rename = "1";
                settings.output.RenameTemplate = Enquote(System.IO.Path.GetFileNameWithoutExtension(outpath));
                val = Enquote(System.IO.Path.GetDirectoryName(outpath));
            }
            settings.output.Path = val;
        }

        /// <summary>
        /// The key's presence alone marks a folder input; the value is ignored.
        /// </summary>
        private void ConvertIsDir(string val)
        {
            settings.input.IsDir = "1";
        }

        /// <summary>
        /// Builds an input-format bit set by testing the whole value for substrings, so "tif pdf"
        /// gives TIFF_IN | PDF_IN. Tokens are not split, so any text containing "png" selects PNG.
        /// The result replaces the current Formats instead of adding to it.
        /// </summary>
        private void ConvertExt(string val)
        {
            int formats = 0;
            if (val.Contains("tif") || val.Contains("tiff"))
            {
                formats |= (int)Enumeration.ImportFormats.TIFF_IN;
            }

            if (val.Contains("jpg") || val.Contains("jpeg"))
            {
                formats |= (int)Enumeration.ImportFormats.JPG_IN;
            }

            if (val.Contains("bmp"))
            {
                formats |= (int)Enumeration.ImportFormats.BMP_IN;
            }

            if (val.Contains("jp2"))
            {
                formats |= (int)Enumeration.ImportFormats.J2K_IN;
            }

            if (val.Contains("pnm"))
            {
                formats |= (int)Enumeration.ImportFormats.PNM_IN;
            }

            if (val.Contains("pdf"))
            {
                formats |= (int)Enumeration.ImportFormats.PDF_IN;
            }

            if (val.Contains("png"))
            {
                formats |= (int)Enumeration.ImportFormats.PNG_IN;
            }

            if (val.Contains("gif"))
            {
                formats |= (int)Enumeration.ImportFormats.GIF_IN;
            }

            settings.input.Formats = formats.ToString();
        }

        /// <summary>
        /// A single word selects delete ("delete" in any case) or no action. "moveto &lt;path&gt;"
        /// selects moving, with the path taken as all the text after "moveto " so spaces survive:
        /// "moveto done files" gives "done files".
        /// </summary>
        private void ConvertOnSuccess(string val)
        {
            var words = val.Split(new []{' ', '\t', '\n'}, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 1)
            {
                if (val.Equals("delete", StringComparison.OrdinalIgnoreCase))
                {
                    settings.postproc.Action = ((int)PdfCompressorSettings.PostProcSettings.PostAction.PDelete).ToString();
                }
                else
                {
                    settings.postproc.Action = ((int)PdfCompressorSettings.PostProcSettings.PostAction.Pnothing).ToString();
                }
            }
            else if (words.Length > 1 && words[0].Equals("moveto", StringComparison.OrdinalIgnoreCase))
            {
                // IndexOf runs on the lowercased copy, whose character positions match the
                // original, so the path keeps its original case.
                string movepath = val.Substring(val.ToLowerInvariant().IndexOf("moveto") + 7);
                settings.postproc.Action = ((int)PdfCompressorSettings.PostProcSettings.PostAction.PMove).ToString();
                settings.postproc.MovePath = movepath;
            }
        }

        /// <summary>
        /// Same "moveto &lt;path&gt;" form as ConvertOnSuccess, but matched case-sensitively. Any
        /// other value leaves the error action unchanged.
        /// </summary>
        private void ConvertOnFailure(string val)
        {
            var words = val.Split(new[] { ' ', '\t', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 1 && words[0].Equals("moveto"))
            {
                string errorpath = val.Substring(val.IndexOf("moveto") + 7);
                settings.postproc.ErrorAction = "1";
                settings.postproc.ErrorPath = errorpath;
            }
        }

        private void ConvertRecurse(string val)
        {
            settings.input.Recurse = "1";
        }

        /// <summary>
        /// Turning overwriting on always turns auto-renaming off.
        /// </summary>
        private void ConvertClobber(string val)
        {
            settings.output.Overwrite = "1";
            settings.output.AutoRename = "0";
        }

        private void ConvertMerge(string val)
        {
            settings.input.Merge = "1";
        }

        private void ConvertClean(string val)
        {
            // lossless and clean not supported
            if (cvsettings.ContainsKey("-lossless"))
            {
                settings.imageproc.Clean = "0";
                return;
            }
            else
            {
                // Any value other than "ON" (in any case) turns cleaning off.
                settings.imageproc.Clean = val.Equals("ON", StringComparison.OrdinalIgnoreCase) ? "1" : "0";
            }
        }

        private void ConvertDespeckle(string val)
        {
            settings.imageproc.Despeckle = "1";
        }

        /// <summary>
        /// Chooses one color conversion from the remapping keys in a fixed order: -c2g, then
        /// -ditherc, then -c2b with -ditherg, then -c2b with -g2b, then each key alone. It runs
        /// once for each remapping key present and reaches the same result every time.
        /// </summary>
        private void ConvertColorRemapping(string val)
        {
            ReportConversionWarning("Converted SOLNELIN color remapping may differ from original");
            if (cvsettings.ContainsKey("-c2g"))
            {
                settings.imageproc.ColorConversion = ((int)PdfCompressorSettings.ImageProcSettings.ConversionTo.ConvertToGreyscale).ToString();
            }
            else if (cvsettings.ContainsKey("-ditherc"))
            {
                settings.imageproc.ColorConversion = ((int)PdfCompressorSettings.ImageProcSettings.ConversionTo.ConvertToGreyscaleDithered).ToString();
            }
            else if (cvsettings.ContainsKey("-c2b") && cvsettings.ContainsKey("-ditherg"))
            {
                settings.imageproc.ColorConversion = ((int)PdfCompressorSettings.ImageProcSettings.ConversionTo.ConvertToGreyscaleDithered).ToString();
            }
            else if (cvsettings.ContainsKey("-c2b") && cvsettings.ContainsKey("-g2b"))
            {
                // Close bitonal thresholds are merged into one. -c2b 120 and -g2b 126 differ by 6,
                // giving bitonal at ceil(123) = 123; -c2b 100 and -g2b 130 differ by 30 and fall
                // back to dithered greyscale.
                double ctob = Double.Parse(cvsettings["-c2b"]);
                double gtob = Double.Parse(cvsettings["-g2b"]);
                if (Math.Abs(ctob - gtob) < 10.0)
                {
                    settings.imageproc.ColorConversion = ((int)PdfCompressorSettings.ImageProcSettings.ConversionTo.ConvertToBitonal).ToString();
                    settings.imageproc.ColorConversionThreshold = ((int)Math.Ceiling((ctob + gtob) / 2.0)).ToString();
                }
                else
                {
                    settings.imageproc.ColorConversion = ((int)PdfCompressorSettings.ImageProcSettings.ConversionTo.ConvertToGreyscaleDithered).ToString();
                }
            }
            else if (cvsettings.ContainsKey("-c2b"))
            {
                settings.imageproc.ColorConversion = ((int)PdfCompressorSettings.ImageProcSettings.ConversionTo.ConvertToBitonal).ToString();
                settings.imageproc.ColorConversionThreshold = cvsettings["-c2b"];
            }
            else if (cvsettings.ContainsKey("-ditherg"))
            {
                settings.imageproc.ColorConversion = ((int)PdfCompressorSettings.ImageProcSettings.ConversionTo.ConvertToGreyscaleDithered).ToString();
            }
            else if (cvsettings.ContainsKey("-g2b"))
            {
                settings.imageproc.ColorConversion = ((int)PdfCompressorSettings.ImageProcSettings.ConversionTo.ConvertToBitonal).ToString();
                settings.imageproc.ColorConversionThreshold = cvsettings["-g2b"];
            }
        }

        /// <summary>
        /// Only "auto" and "manual" are mapped; other values leave ColorInversion as it was.
        /// </summary>
        private void ConvertColorInversion(string val)
        {
            if (val.Equals("auto"))
                settings.imageproc.ColorInversion = ((int)Enumeration.InvertType.DETECT).ToString();
            if (val.Equals("manual"))
                settings.imageproc.ColorInversion = ((int)Enumeration.InvertType.USER).ToString();
        }

        /// <summary>
        /// Any mode except "fixed" logs the warning, including unknown modes, which then set
        /// cropping to none.
        /// </summary>
        private void ConvertCropMode(string val)
        {
            if (!val.Equals("fixed"))
                ReportConversionWarning("Bitonal cropping mode is automatic; color and greyscale images will not be cropped");

            if (val.Equals("fixed"))
                settings.imageproc.Cropping = ((int)Enumeration.CropType.USER).ToString();
            else if (val.Equals("auto"))
                settings.imageproc.Cropping = ((int)Enumeration.CropType.AUTO).ToString();
            else if (val.Equals("constrained"))
                settings.imageproc.Cropping = ((int)Enumeration.CropType.AUTO_LIMITED).ToString();
            else
                settings.imageproc.Cropping = ((int)Enumeration.CropType.NONE).ToString();
        }

        private void ConvertPaddingColor(string val)
        {
            settings.imageproc.PaddingColor = val;
        }

        /// <summary>
        /// Takes four space-separated padding values in left, top, right, bottom order and trims
        /// each, as text, to at most three digits after its last dot. "0.12345" becomes "0.123" and
        /// "2" stays "2". Fewer than four values makes the indexing throw.
        /// </summary>
        private void ConvertPadBox(string val)
        {
            var padcoords = val.Split(' ');
            for (int i = 0; i < padcoords.Length; i++)
            {
                var lastDot = padcoords[i].LastIndexOf('.');
                var lastDigitPos = lastDot < 0 ? padcoords[i].Length : Math.Min(lastDot + 4, padcoords[i].Length);
                padcoords[i] = padcoords[i].Substring(0, lastDigitPos);
            }
            settings.imageproc.PadLeft = padcoords[0];
            settings.imageproc.PadTop = padcoords[1];
            settings.imageproc.PadRight = padcoords[2];
            settings.imageproc.PadBottom = padcoords[3];
        }

        /// <summary>
        /// Scales up to four decimal coordinates by 1000 and truncates them, negating the last two.
        /// "0.5 0.25 0.75 1.0" gives 500, 250, -750 and -1000, and missing values stay 0.
        /// </summary>
        private int[] ConvertCropBox(string val)
        {
            var cropcoords = val.Split(' ');
            var result = new int[4];
            for (int i = 0; i < cropcoords.Length; i++)
            {
                result[i] = (int)Math.Truncate(Double.Parse(cropcoords[i]) * 1000.0f);
            }
            result[2] = result[2] * (-1);
            result[3] = result[3] * (-1);
            return result;
        }

        /// <summary>
        /// The inner box is stored as crop box 2, and the outer box (below) as crop box 1.
        /// </summary>
        private void ConvertCropBoxInner(string val)
        {
            var convCropBox = ConvertCropBox(val);
            settings.imageproc.CropBox2X1 = convCropBox[0].ToString();
            settings.imageproc.CropBox2Y1 = convCropBox[1].ToString();
            settings.imageproc.CropBox2X2 = convCropBox[2].ToString();
            settings.imageproc.CropBox2Y2 = convCropBox[3].ToString();
        }

        private void ConvertCropBoxOuter(string val)
        {
            var convCropBox = ConvertCropBox(val);
            settings.imageproc.CropBox1X1 = convCropBox[0].ToString();
            settings.imageproc.CropBox1Y1 = convCropBox[1].ToString();
            settings.imageproc.CropBox1X2 = convCropBox[2].ToString();
            settings.imageproc.CropBox1Y2 = convCropBox[3].ToString();
        }

        /// <summary>
        /// Passes the value through unchanged.
        /// </summary>
        private void ConvertSmoothBitonal(string val)
        {
            settings.imageproc.SmoothBW = val;
        }

        /// <summary>
        /// Color and grey smoothing share one target field; the color value wins when both are set.
        /// </summary>
        private void ConvertSmoothCG(string val)
        {
            if (cvsettings.ContainsKey("-hc"))
                settings.imageproc.SmoothCG = cvsettings["-hc"];
            else if (cvsettings.ContainsKey("-hg"))
                settings.imageproc.SmoothCG = cvsettings["-hg"];
        }

        /// <summary>
        /// Enables OCR only when the job also has an -o key. The value of -oocr itself is not read.
        /// </summary>
        private void ConvertOcr(string val)
        {
            if (cvsettings.ContainsKey("-o"))
                settings.ocr.UseOCR = "1";
        }

        /// <summary>
        /// "realtime" and "fast" map to the fast mode. Every other value, including superaccurate,
        /// maps to the slow mode, and only superaccurate logs an info message.
        /// </summary>
        private void ConvertOcrMode(string val)
        {
            if (val.Equals("realtime", StringComparison.OrdinalIgnoreCase) || val.Equals("fast", StringComparison.OrdinalIgnoreCase))
                settings.ocr.Mode = ((int)PdfCompressorSettings.OCRSettings.OCRMode.FAST).ToString();
            else
            {
                if (val.ToLowerInvariant().Contains("superaccurate"))
                {
                    ReportConversionInfo(NoConversionFor + " OCR mode " + val + ". Using Accurate");
                }
                settings.ocr.Mode = ((int)PdfCompressorSettings.OCRSettings.OCRMode.SLOW).ToString();
            }
        }

        /// <summary>
        /// The key's presence turns orientation detection off; its value is ignored.
        /// </summary>
        private void ConvertDetectOrientation(string val)
        {
            settings.ocr.DetectOrientation = "0";
        }

        /// <summary>
        /// Only "2" makes OCR skip pages that already have text; any other value clears the flag.
        /// </summary>
        private void ConvertSkipOcrPages(string val)
        {
            if (val.Equals("2"))
                settings.ocr.SkipPagesWithOCRData = "1";
            else
                settings.ocr.SkipPagesWithOCRData = "0";
        }

        /// <summary>
        /// Expects exactly two space-separated values, start and end, which are stored as text
        /// without being parsed.
        /// </summary>
        private void ConvertOcrPageRange(string val)
        {
            var range = val.Split(' ');
            if (range.Length != 2)
            {
                ReportConversionError("OCR page range malformed. Using all pages", null);
                settings.ocr.UsePageRange = "0";
                return;
            }
            settings.ocr.UsePageRange = "1";
            settings.ocr.PageRangeStart = range[0];
            settings.ocr.PageRangeEnd = range[1];
        }

        /// <summary>
        /// "off", "odd" and "even" map to page filters; other values keep the current filter.
        /// </summary>
        private void ConvertOcrAlternate(string val)
        {
            if (val.Equals("off"))
                settings.ocr.PageRangeFilter = ((int)PdfCompressorSettings.OCRSettings.PageRangeFilterType.ALL).ToString();
            else if (val.Equals("odd"))
                settings.ocr.PageRangeFilter = ((int)PdfCompressorSettings.OCRSettings.PageRangeFilterType.ODD).ToString();
            else if (val.Equals("even"))
                settings.ocr.PageRangeFilter = ((int)PdfCompressorSettings.OCRSettings.PageRangeFilterType.EVEN).ToString();
        }

        /// <summary>
        /// Adds a language value to the numeric slot named by fxlangsetting; a slot "ocrLang1"
        /// holding "0" plus 4 gives "4". Unknown slot names are ignored, and each slot must already
        /// hold an unsigned integer string.
        /// </summary>
        private void AddLang(string fxlangsetting, uint fxlangval)
        {
            switch (fxlangsetting)
            {
                case "ocrLang0":
                    settings.ocr.Lang0 = (UInt32.Parse(settings.ocr.Lang0) + fxlangval).ToString();
                    break;
                case "ocrLang1":
                    settings.ocr.Lang1 = (UInt32.Parse(settings.ocr.Lang1) + fxlangval).ToString();
                    break;
                case "ocrLang2":
                    settings.ocr.Lang2 = (UInt32.Parse(settings.ocr.Lang2) + fxlangval).ToString();
                    break;
                case "ocrLang3":
                    settings.ocr.Lang3 = (UInt32.Parse(settings.ocr.Lang3) + fxlangval).ToString();
                    break;
                case "ocrLang4":
                    settings.ocr.Lang4 = (UInt32.Parse(settings.ocr.Lang4) + fxlangval).ToString();
                    break;
                case "ocrLang5":
                    settings.ocr.Lang5 = (UInt32.Parse(settings.ocr.Lang5) + fxlangval).ToString();
                    break;
                case "ocrLang6":
                    settings.ocr.Lang6 = (UInt32.Parse(settings.ocr.Lang6) + fxlangval).ToString();
                    break;
                case "ocrLang7":
                    settings.ocr.Lang7 = (UInt32.Parse(settings.ocr.Lang7) + fxlangval).ToString();
                    break;
            }
        }

        /// <summary>
        /// Resets slot 1 before adding, so its template value does not mix with the converted
        /// languages; the other slots keep their values and are added to. Language codes are split
        /// on single spaces and uppercased before the lookup.
        /// </summary>
        private void ConvertOcrLangs(string val)
        {
            settings.ocr.Lang1 = "0";
            var ocrlangs = new OCRLangs();
            foreach (var lang in val.Split(' '))
            {
                // CV2FXLang returns null for an unmapped code, and otherwise a pair of slot name
                // and value that is passed to AddLang.
                var convval = ocrlangs.CV2FXLang(lang.ToUpperInvariant());
                if (convval == null)
                    ReportConversionWarning("No conversion for language " + lang + ". No OCR will be performed for this language");
                else
                    AddLang(convval.Item1, convval.Item2);
            }
        }

        /// <summary>
        /// Picks the DPI used to convert zone pixels to inches: whichever of MinDPI and MaxDPI lies
        /// closer to 300, with ties going to MaxDPI. For example, 150 and 400 give 400, since 100
        /// is less than 150.
        /// </summary>
        private int GetPx2InConvFactor()
        {
            // Re-running the resample handlers here means the result does not depend on whether
            // the zone keys were handled before or after the resample keys.
            if (settings.imageproc.MinDPI.Equals("200") && settings.imageproc.MaxDPI.Equals("300"))
            {
                // max dpi and min dpi were not set
                // set using -rsc
                if (cvsettings.ContainsKey("-rscdwndpi"))
                    ConvertResampleDown(cvsettings["-rscdwndpi"]);
                if (cvsettings.ContainsKey("-rsgdwndpi"))
                    ConvertResampleDown(cvsettings["-rsgdwndpi"]);
                if (cvsettings.ContainsKey("-rscupdpi"))
                    ConvertResampleUp(cvsettings["-rscupdpi"]);
                if (cvsettings.ContainsKey("-rsgupdpi"))
                    ConvertResampleUp(cvsettings["-rsgupdpi"]);
                if (cvsettings.ContainsKey("-rscdpi"))
                    ConvertResample(cvsettings["-rscdpi"]);
                if (cvsettings.ContainsKey("-rsgdpi"))
                    ConvertResample(cvsettings["-rsgdpi"]);
            }

            int res;
            int dpimin = Int32.Parse(settings.imageproc.MinDPI);
            int dpimax = Int32.Parse(settings.imageproc.MaxDPI);
            if (Math.Abs(300 - dpimin) < Math.Abs(300 - dpimax))
                res = dpimin;
            else
                res = dpimax;
            return res;
        }

        /// <summary>
        /// Converts the numbered "&lt;ocrzone&gt;N" keys, counting from 0 until the first gap, into
        /// inch zones named "Zone 1", "Zone 2" and so on. Each pixel value is divided by the DPI
        /// and scaled by 1000, so 600 pixels at 300 dpi gives 2000. Nothing happens without an -o
        /// or -oocr key.
        /// </summary>
        private void ConvertOcrZones(string val)
        {
            ReportConversionInfo("Converting SOLNELIN OCR zone units from pixels to inches. Conversion may be inexact");
            if (cvsettings.ContainsKey("-o") || cvsettings.ContainsKey("-oocr"))
            {
                settings.ocr.UseZones = "1";
                int dpi = GetPx2InConvFactor();

                int zctr = 0;
                while (cvsettings.ContainsKey("<ocrzone>" + zctr.ToString()))
                {
                    var ocrzonecoor = cvsettings["<ocrzone>" + zctr.ToString()].Split(' ');
                    // The int cast truncates, so 601 pixels at 300 dpi gives 2003.33… and is
                    // stored as 2003.
                    settings.ocr.zones.Add(new RecZone("Zone " + (zctr + 1).ToString(), (int)(Double.Parse(ocrzonecoor[0]) / dpi * 1000), (int)(Double.Parse(ocrzonecoor[1]) / dpi * 1000), (int)(Double.Parse(ocrzonecoor[2]) / dpi * 1000), (int)(Double.Parse(ocrzonecoor[3]) / dpi * 1000), APIConstants.Unit.Inch));
                    zctr++;
                }
            }
        }

        /// <summary>
        /// Same conversion as ConvertOcrZones, applied to the "&lt;barzone&gt;N" keys, with each
        /// zone becoming a barcode profile named "Barcode N". It requires -o or -obarcode, and
        /// UseBarcode is not set here.
        /// </summary>
        private void ConvertBarZones(string val)
        {
            ReportConversionInfo("Converting SOLNELIN barcode zone units from pixels to inches. Conversion may be inexact");
            if (cvsettings.ContainsKey("-o") || cvsettings.ContainsKey("-obarcode"))
            {
                int dpi = GetPx2InConvFactor();

                int zctr = 0;
                while (cvsettings.ContainsKey("<barzone>" + zctr.ToString()))
                {
                    var barzonecoor = cvsettings["<barzone>" + zctr.ToString()].Split(' ');
                    settings.barcode.profiles.Add(new BarcodeProfile("Barcode " + (zctr + 1).ToString(), new RecZone("Zone " + (zctr + 1).ToString(), (int)(Double.Parse(barzonecoor[0]) / dpi * 1000), (int)(Double.Parse(barzonecoor[1]) / dpi * 1000), (int)(Double.Parse(barzonecoor[2]) / dpi * 1000), (int)(Double.Parse(barzonecoor[3]) / dpi * 1000), APIConstants.Unit.Inch)));
                    zctr++;
                }
            }
        }

        /// <summary>
        /// Barcode reading is enabled only when -o is present. With no zone keys, a single profile
        /// without a zone is added, which SetEvviriaSettings writes as a content-area profile.
        /// </summary>
        private void ConvertBarcode(string val)
        {
            if (cvsettings.ContainsKey("-o"))
                settings.barcode.UseBarcode = "1";
            if (!cvsettings.ContainsKey("<barzone>0"))
                settings.barcode.profiles.Add(new BarcodeProfile("Barcode 1", null));
        }

        private void ConvertFtpIn(string val)
        {
            ConvertFtp(val, settings.input);
        }

        private void ConvertFtpOut(string val)
        {
            ConvertFtp(val, settings.output);
        }

        /// <summary>
        /// Fills the input or output FTP settings from the "&lt;site&gt;&lt;name&gt;&lt;field&gt;"
        /// keys of the site named by val. The target object is identified by its runtime type; for
        /// any other type ftpsettings stays null and no fields are written.
        /// </summary>
        private void ConvertFtp(string val, object options)
        {
            PdfCompressorSettings.FTPSettings ftpsettings = null;
            if (options is PdfCompressorSettings.InputSettings)
            {
                ftpsettings = (options as PdfCompressorSettings.InputSettings).ftp;
                if (cvsettings.ContainsKey("<download><site>") && ftpsettings != null)
                    ftpsettings.IsFtp = "1";
            }
            else if (options is PdfCompressorSettings.OutputSettings)
            {
                ftpsettings = (options as PdfCompressorSettings.OutputSettings).ftp;
                if (cvsettings.ContainsKey("<upload><site>") && ftpsettings != null)
                    ftpsettings.IsFtp = "1";
            }
            // A site missing from the FTP config is reported and skipped. A site that is present
            // must have every field read below, or the lookup throws KeyNotFoundException.
            if (!cvsettings.ContainsKey("<site><" + val + ">"))
            {
                ReportConversionError("Cannot convert FTP site " + val, "No such site is defined in the FTP config file");
                return;
            }
            // The password goes through Encryption.SetEncryptedPassword with type code 4 before it
            // is quoted.
            var pass = Encryption.SetEncryptedPassword(4, cvsettings["<site><" + val + "><password>"]);
            if (ftpsettings != null)
            {
                ftpsettings.Host = Enquote(cvsettings["<site><" + val + "><hostname>"]);
                // Only the exact text "false" turns SFTP or passive mode off; any other text turns
                // it on.
                ftpsettings.UseSSHFTP = cvsettings["<site><" + val + "><use_sftp>"].Equals("false") ? "0" : "1";
                ftpsettings.Port = cvsettings["<site><" + val + "><port>"];
                ftpsettings.DefaultFolder = Enquote(cvsettings["<site><" + val + "><default_folder>"]);
                ftpsettings.Username = Enquote(cvsettings["<site><" + val + "><username>"]);
                ftpsettings.Password = Enquote(pass);
                ftpsettings.ConnectionTimeout = cvsettings["<site><" + val + "><abort_after>"];
                ftpsettings.IdleTimeout = cvsettings["<site><" + val + "><idle_timeout>"];
                ftpsettings.UsePassiveTransfer = cvsettings["<site><" + val + "><passive>"].Equals("false") ? "0" : "1";
                // Anonymous login is set only for the exact pair "anonymous" and "guest";
                // otherwise UseAnonymous keeps its current value.
                if (cvsettings["<site><" + val + "><username>"].Equals("anonymous") && cvsettings["<site><" + val + "><password>"].Equals("guest"))
                    ftpsettings.UseAnonymous = "1";
            }
        }

        /// <summary>
        /// Maps one- or two-character output codes to auxiliary OCR formats. Each matched case
        /// returns at once, and every unmatched value, including null, falls through to the
        /// warning. Codes '4', '6' and '7' share the RTF format and differ only in RichTextFormat.
        /// </summary>
        private void ConvertOcrOutput(string val)
        {
            if (val != null)
            {
                switch (val.Length)
                {
                    case 1:
                        switch (val[0])
                        {
                            case '0':
                                settings.ocr.AuxFormats = ((int)APIConstants.OCRAuxFormat.PLAIN_TEXT).ToString();
                                settings.ocr.TextFormat = ((int)APIConstants.TextFormat.UNICODE).ToString();
                                settings.ocr.KeepTextLayout = "1";
                                return;
                            case '1':
                                settings.ocr.AuxFormats = ((int)APIConstants.OCRAuxFormat.XML).ToString();
                                return;
                            case '2':
                                settings.ocr.AuxFormats = ((int)APIConstants.OCRAuxFormat.HOCR).ToString();
                                return;
                            case '3':
                                settings.ocr.AuxFormats = ((int)APIConstants.OCRAuxFormat.ALTO).ToString();
                                return;
                            case '4':
                                settings.ocr.AuxFormats = ((int)APIConstants.OCRAuxFormat.RTF).ToString();
                                settings.ocr.RichTextFormat = ((int)APIConstants.RichTextFormat.RICH_TEXT).ToString();
                                return;
                            case '6':
                                settings.ocr.AuxFormats = ((int)APIConstants.OCRAuxFormat.RTF).ToString();
                                settings.ocr.RichTextFormat = ((int)APIConstants.RichTextFormat.FORMATTED_TEXT).ToString();
                                return;
                            case '7':
                                settings.ocr.AuxFormats = ((int)APIConstants.OCRAuxFormat.RTF).ToString();
                                settings.ocr.RichTextFormat = ((int)APIConstants.RichTextFormat.PLAIN_TEXT).ToString();
                                return;
                            case '9':
                                settings.ocr.AuxFormats = ((int)APIConstants.OCRAuxFormat.FULL_XML).ToString();
                                settings.ocr.XMLLevel = APIConstants.OCRAuxXMLLevel.Full;
                                return;
                        }
                        break;
                    case 2:
                        switch (val)
                        {
                            case "15":
                                settings.ocr.AuxFormats = ((int)APIConstants.OCRAuxFormat.DOCX).ToString();
                                return;
                            case "16":
                                settings.ocr.AuxFormats = ((int)APIConstants.OCRAuxFormat.PLAIN_TEXT).ToString();
                                settings.ocr.TextFormat = ((int)APIConstants.TextFormat.VARIABLE_TEXT).ToString();
                                settings.ocr.KeepTextLayout = "1";
                                return;
                        }
                        break;
                }
            }
            ReportConversionWarning(NoConversionFor + " -ocroutput " + val + ". No output will be produced in this format");
        }

        /// <summary>
        /// The key's presence sets both blank-page flags, and SetEvviriaSettings later writes the
        /// two matching output keys from ExcludeBlankPages.
        /// </summary>
        public void ConvertDeleteBlankPages(string val)
        {
            settings.input.DetectBlankPages = "1";
            settings.output.ExcludeBlankPages = "1";
        }

        /// <summary>
        /// Enables audit logging. The client code and file path keys are optional, and the Bates
        /// sub-key only produces a warning.
        /// </summary>
        public void ConvertAuditLog(string val)
        {
            settings.general.WriteAuditLog = "1";
            if (cvsettings.ContainsKey("<auditlog><clientcode>"))
                settings.general.AuditClientID = Enquote(cvsettings["<auditlog><clientcode>"]);
            if (cvsettings.ContainsKey("<auditlog><filepath>"))
            {
                // The suffix goes before the last dot, so "C:\logs\audit.txt" becomes
                // "C:\logs\audit_evviria.txt". A path with no dot makes Insert throw.
                var path = cvsettings["<auditlog><filepath>"];
                settings.general.AuditLogPath = Enquote(path.Insert(path.LastIndexOf('.'), "_evviria"));
            }
            if (cvsettings.ContainsKey("<auditlog><bates>"))
            {
                ReportConversionWarning(NoConversionFor + " <bates> tag of audit log options");
            }
        }

        /// <summary>
        /// Stored as given, without checking that it is a number.
        /// </summary>
        private void ConvertBatesStartPage(string val)
        {
            settings.annotations.BatesStart = val;
        }

        private void ConvertTagPdf(string val)
        {
            settings.output.AddTags = "1";
        }

        /// <summary>
        /// "on" and "off" are matched without regard to case; any other value keeps thumbnails and
        /// logs a warning.
        /// </summary>
        private void ConvertKeepRemoveThumbnails(string val)
        {
            if (val.ToLowerInvariant().Equals("on"))
            {
                settings.output.KeepRemoveThumbnails = ((int)PdfCompressorSettings.OutputSettings.ThumbnailRemoveOption.Keep).ToString();
            }
            else if (val.ToLowerInvariant().Equals("off"))
            {
                settings.output.KeepRemoveThumbnails = ((int)PdfCompressorSettings.OutputSettings.ThumbnailRemoveOption.Remove).ToString();
            }
            else
            {
                settings.output.KeepRemoveThumbnails = ((int)PdfCompressorSettings.OutputSettings.ThumbnailRemoveOption.Keep).ToString();
                ReportConversionWarning(NoConversionFor+"-thumb "+val+".");
            }
        }

        /// <summary>
        /// Parses "width;height" as decimals scaled by 100 and truncated, so "8.5;11" gives 850 and
        /// 1100 with a custom page format. An empty value changes nothing, and any other number of
        /// parts throws ArgumentException, which propagates out of SetCVSettings.
        /// </summary>
        private void ConvertPageDim(string val)
        {
            if (!String.IsNullOrEmpty(val))
            {
                var dims = val.Split(';');
                if (dims.Length == 2)
                {
                    settings.output.PageScaleWidth = ((int)(Decimal.Parse(dims[0]) * 100)).ToString();
                    settings.output.PageScaleHeight = ((int)(Decimal.Parse(dims[1]) * 100)).ToString();
                }
                else
                {
                    throw new ArgumentException("Invalid page scale dimension values.");
                }
                settings.output.PageScaleFormat = ((int)PdfCompressorSettings.OutputSettings.PageFormat.CUSTOM).ToString();
            }
        }

        /// <summary>
        /// Enum.Parse accepts a case-sensitive member name or a numeric string; an unknown name
        /// throws.
        /// </summary>
        private void ConvertPageSize(string val)
        {
            settings.output.PageScaleFormat = ((int)Enum.Parse(typeof(PdfCompressorSettings.OutputSettings.PageFormat), val)).ToString();
        }

        /// <summary>
        /// Equivalent to assigning through the indexer: it overwrites an existing key or adds a new
        /// one.
        /// </summary>
        private void SetOrAddEvviriaSetting(string key, string value)
        {
            if (foxitsettings.ContainsKey(key))
            {
                foxitsettings[key] = value;
            }
            else
            {
                foxitsettings.Add(key, value);
            }
        }

        /// <summary>
        /// Calls setter only when the template has the key, so a missing key leaves the object's
        /// current value. The template therefore overlays the object rather than replacing it.
        /// </summary>
        private static void SetSettingIfExists(Dictionary<string, string> settings, string key, Action<string> setter)
        {
            string val;
            if (settings.TryGetValue(key, out val))
            {
                setter(val);
            }
        }

        /// <summary>
        /// This is the reverse of SetEvviriaSettings, using the same keys. It lets an existing
        /// output-format file act as the base for a converted job.
        /// </summary>
        private static void RestoreEvviriaSettings(PdfCompressorSettings pdfcsettings, Dictionary<string, string> template)
        {
            // General Options Tab
            SetSettingIfExists(template, "priority", x => pdfcsettings.general.Priority = x);
            SetSettingIfExists(template, "scheduled", x => pdfcsettings.general.IsScheduled = x);
            SetSettingIfExists(template, "schedStart", x => pdfcsettings.general.ScheduleStart = x);
            SetSettingIfExists(template, "schedInterval", x => pdfcsettings.general.ScheduleInterval = x);
            SetSettingIfExists(template, "schedDuration", x => pdfcsettings.general.ScheduleDuration = x);
            SetSettingIfExists(template, "uncodedPasswd", x => pdfcsettings.general.UseUncodedPasswords = x);
            // These two values are converted here: timeOutEnabled counts as true only for "1", and
            // processingTimeOut must parse as an integer or the whole restore throws.
            SetSettingIfExists(template, "timeOutEnabled", x => { pdfcsettings.general.TimeOutEnabled = x == "1"; });
            SetSettingIfExists(template, "processingTimeOut", x => pdfcsettings.general.ProcessingTimeOut = Int32.Parse(x));

            // Image Compression Tab
            SetSettingIfExists(template, "quality", x => pdfcsettings.compression.Quality = x);
            SetSettingIfExists(template, "profile", x => pdfcsettings.compression.DocumentClass = x);
            SetSettingIfExists(template, "bilevel", x => pdfcsettings.compression.BitonalCodec = x);
            SetSettingIfExists(template, "jb2PattMatch", x => pdfcsettings.compression.JBIG2Mode = x);
            SetSettingIfExists(template, "jb2Lossless", x => pdfcsettings.compression.JBIG2Lossless = x);
            SetSettingIfExists(template, "imgEnhMode", x => pdfcsettings.compression.SegmentationResolution = x);
            SetSettingIfExists(template, "imgCoder", x => pdfcsettings.compression.ImageCodec = x);
            SetSettingIfExists(template, "optBitonal", x => pdfcsettings.compression.OptimizeBitonalPdf = x);
            SetSettingIfExists(template, "optColor", x => pdfcsettings.compression.OptimizeColorPdf = x);


            // Textual Data Recognition Tab
            SetSettingIfExists(template, "optOcr", x => pdfcsettings.ocr.UseOCR = x);
            // addStructTags sets ocr.TagOCR here, and the same value sets output.AddTags again in
            // the output section.
            SetSettingIfExists(template, "addStructTags", x => pdfcsettings.ocr.TagOCR = x);
            SetSettingIfExists(template, "fastOcr", x => pdfcsettings.ocr.Mode = x);
            SetSettingIfExists(template, "detectOrient", x => pdfcsettings.ocr.DetectOrientation = x);
            SetSettingIfExists(template, "ocrPageRange", x => pdfcsettings.ocr.UsePageRange = x);
            SetSettingIfExists(template, "ocrPageRangeStart", x => pdfcsettings.ocr.PageRangeStart = x);
            SetSettingIfExists(template, "ocrPageRangeEnd", x => pdfcsettings.ocr.PageRangeEnd = x);
            SetSettingIfExists(template, "ocrPageRangeFilter", x => pdfcsettings.ocr.PageRangeFilter = x);
            SetSettingIfExists(template, "ocrFormats", x => pdfcsettings.ocr.AuxFormats = x);
            SetSettingIfExists(template, "ocrLang0", x => pdfcsettings.ocr.Lang0 = x);
            SetSettingIfExists(template, "ocrLang1", x => pdfcsettings.ocr.Lang1 = x);
            SetSettingIfExists(template, "ocrLang2", x => pdfcsettings.ocr.Lang2 = x);
            SetSettingIfExists(template, "ocrLang3", x => pdfcsettings.ocr.Lang3 = x);
            SetSettingIfExists(template, "ocrLang4", x => pdfcsettings.ocr.Lang4 = x);
            SetSettingIfExists(template, "ocrLang5", x => pdfcsettings.ocr.Lang5 = x);
            SetSettingIfExists(template, "ocrLang6", x => pdfcsettings.ocr.Lang6 = x);
            SetSettingIfExists(template, "ocrLang7", x => pdfcsettings.ocr.Lang7 = x);
            string oxml, oword;
            // Both keys are needed to decide the XML level. Together they encode Full (1,0),
            // Simplified (0,0), Word (1,1) and Line (0,1), which is the same table
            // SetEvviriaSettings writes.
            if (template.TryGetValue("ocrFullXML", out oxml) && 
                template.TryGetValue("ocrWordLevel", out oword))
            {
                if (oxml == "1" && oword == "0")
                    pdfcsettings.ocr.XMLLevel = APIConstants.OCRAuxXMLLevel.Full;
                else if (oxml == "0" && oword == "0")
                    pdfcsettings.ocr.XMLLevel = APIConstants.OCRAuxXMLLevel.Simplified;
                else if (oxml == "1" && oword == "1")
                    pdfcsettings.ocr.XMLLevel = APIConstants.OCRAuxXMLLevel.Word;
                else if (oxml == "0" && oword == "1")
                    pdfcsettings.ocr.XMLLevel = APIConstants.OCRAuxXMLLevel.Line;
            }            
            SetSettingIfExists(template, "ocrTXT", x => pdfcsettings.ocr.TextFormat = x);
            SetSettingIfExists(template, "ocrRTF", x => pdfcsettings.ocr.RichTextFormat = x);
            SetSettingIfExists(template, "ocrRetainTextLayout", x => pdfcsettings.ocr.KeepTextLayout = x);
            SetSettingIfExists(template, "ocrSkipIfTextOnPage", x => pdfcsettings.ocr.SkipPagesWithOCRData = x);
            SetSettingIfExists(template, "zonalOcrMode", x => pdfcsettings.ocr.UseZones = x);
            // Zones are rebuilt from scratch. Indexes 0, 1, 2 and so on are read until the first
            // missing ocrZoneName, and each index needs all four coordinate keys.
            pdfcsettings.ocr.zones.Clear();
            for (int i = 0; template.ContainsKey(String.Format("ocrZoneName{0}", i)); ++i)
            {
                var ocrposition = template[String.Format("ocrZonePos{0}", i)];
                // A position of "3073" means inch units and any other value means pixels.
                // SetEvviriaSettings writes 3073 or 3072 to match.
                var rzone = new RecZone(template[String.Format("ocrZoneName{0}", i)], Int32.Parse(template[String.Format("ocrZoneP1XDist{0}", i)], System.Globalization.CultureInfo.InvariantCulture), Int32.Parse(template[String.Format("ocrZoneP1YDist{0}", i)], System.Globalization.CultureInfo.InvariantCulture), Int32.Parse(template[String.Format("ocrZoneP2XDist{0}", i)], System.Globalization.CultureInfo.InvariantCulture), Int32.Parse(template[String.Format("ocrZoneP2YDist{0}", i)], System.Globalization.CultureInfo.InvariantCulture), ocrposition == "3073" ? APIConstants.Unit.Inch : APIConstants.Unit.Pixel);
                pdfcsettings.ocr.zones.Add(rzone);
            }
            SetSettingIfExists(template, "barcode", x => pdfcsettings.barcode.UseBarcode = x);
            pdfcsettings.barcode.profiles.Clear();
            // Barcode profiles are rebuilt the same way. Only position codes RelativeToPage and
            // AbsoluteInInch carry a zone; any other code gives a profile with a null zone.
            for (int i = 0; template.ContainsKey(String.Format("barcodeName{0}", i)); ++i)
            {
                // The barcode position must parse as an integer, whereas the OCR zone position is
                // compared as text.
                var barcodeposition = Int32.Parse(template[String.Format("barcodePos{0}", i)]);
                var rzone = barcodeposition == (int)Enumeration.BarcodePosition.RelativeToPage || barcodeposition == (int)Enumeration.BarcodePosition.AbsoluteInInch ? 
                    new RecZone(template[String.Format("barcodeName{0}", i)], Int32.Parse(template[String.Format("barP1XDist{0}", i)], System.Globalization.CultureInfo.InvariantCulture), Int32.Parse(template[String.Format("barP1YDist{0}", i)], System.Globalization.CultureInfo.InvariantCulture), Int32.Parse(template[String.Format("barP2XDist{0}", i)], System.Globalization.CultureInfo.InvariantCulture), Int32.Parse(template[String.Format("barP2YDist{0}", i)], System.Globalization.CultureInfo.InvariantCulture), barcodeposition == (int)Enumeration.BarcodePosition.AbsoluteInInch ? APIConstants.Unit.Inch : APIConstants.Unit.Pixel) : 
                    null;
                var profile = new BarcodeProfile(template[String.Format("barcodeName{0}", i)], rzone);
                pdfcsettings.barcode.profiles.Add(profile);
            }

            // Image Processing Tab
            SetSettingIfExists(template, "dpiMin", x => pdfcsettings.imageproc.MinDPI = x);
            SetSettingIfExists(template, "dpiMax", x => pdfcsettings.imageproc.MaxDPI = x);
            SetSettingIfExists(template, "deskew", x => pdfcsettings.imageproc.Deskew = x);

            SetSettingIfExists(template, "preprocClean", x => pdfcsettings.imageproc.Clean = x);
            SetSettingIfExists(template, "preprocDespeckle", x => pdfcsettings.imageproc.Despeckle = x);
            SetSettingIfExists(template, "preprocSmoothBW", x => pdfcsettings.imageproc.SmoothBW = x);
            SetSettingIfExists(template, "preprocSmoothCG", x => pdfcsettings.imageproc.SmoothCG = x);

            SetSettingIfExists(template, "preprocColorConversion", x => pdfcsettings.imageproc.ColorConversion = x);
            SetSettingIfExists(template, "preprocColorConvThreshold", x => pdfcsettings.imageproc.ColorConversionThreshold = x);

            SetSettingIfExists(template, "preprocColorInversion", x => pdfcsettings.imageproc.ColorInversion = x);

            SetSettingIfExists(template, "preprocCropping", x => pdfcsettings.imageproc.Cropping = x);
            SetSettingIfExists(template, "preprocCroppingUnit", x => pdfcsettings.imageproc.CroppingUnit = x);
            SetSettingIfExists(template, "preprocCropBox1X1", x => pdfcsettings.imageproc.CropBox1X1 = x);
            SetSettingIfExists(template, "preprocCropBox1Y1", x => pdfcsettings.imageproc.CropBox1Y1 = x);
            SetSettingIfExists(template, "preprocCropBox1X2", x => pdfcsettings.imageproc.CropBox1X2 = x);
            SetSettingIfExists(template, "preprocCropBox1Y2", x => pdfcsettings.imageproc.CropBox1Y2 = x);
            SetSettingIfExists(template, "preprocCropBox2X1", x => pdfcsettings.imageproc.CropBox2X1 = x);
            SetSettingIfExists(template, "preprocCropBox2Y1", x => pdfcsettings.imageproc.CropBox2Y1 = x);
            SetSettingIfExists(template, "preprocCropBox2X2", x => pdfcsettings.imageproc.CropBox2X2 = x);
            SetSettingIfExists(template, "preprocCropBox2Y2", x => pdfcsettings.imageproc.CropBox2Y2 = x);

            SetSettingIfExists(template, "preprocPaddingLeft", x => pdfcsettings.imageproc.PadLeft = x);
            SetSettingIfExists(template, "preprocPaddingTop", x => pdfcsettings.imageproc.PadTop = x);
            SetSettingIfExists(template, "preprocPaddingRight", x => pdfcsettings.imageproc.PadRight = x);
            SetSettingIfExists(template, "preprocPaddingBottom", x => pdfcsettings.imageproc.PadBottom = x);
            SetSettingIfExists(template, "preprocPaddingColor", x => pdfcsettings.imageproc.PaddingColor = x);


            // Input Locations Tab
            SetSettingIfExists(template, "recurse", x => pdfcsettings.input.Recurse = x);
            // Paths and passwords are copied as stored, including any quotes, so the exported
            // entry writes them back unchanged.
            SetSettingIfExists(template, "pathIn", x => pdfcsettings.input.Path = x);
            SetSettingIfExists(template, "isDir", x => pdfcsettings.input.IsDir = x);
            SetSettingIfExists(template, "isFileList", x => pdfcsettings.input.IsFileList = x);
            SetSettingIfExists(template, "isHot", x => pdfcsettings.input.IsHot = x);
            SetSettingIfExists(template, "seconds", x => pdfcsettings.input.HotCheckInterval = x);
            SetSettingIfExists(template, "formatsIn", x => pdfcsettings.input.Formats = x);
            SetSettingIfExists(template, "merge", x => pdfcsettings.input.Merge = x);
            SetSettingIfExists(template, "blankPageDtctn", x => pdfcsettings.input.DetectBlankPages = x);
            SetSettingIfExists(template, "deleteBlankPages", x => pdfcsettings.output.ExcludeBlankPages = x);
            SetSettingIfExists(template, "rasterizePdfInput", x => pdfcsettings.input.RasterizePdfs = x);

            // Output Locations Tab
            SetSettingIfExists(template, "outNext", x => pdfcsettings.output.OutNext = x);
            SetSettingIfExists(template, "pathOut", x => pdfcsettings.output.Path = x);
            SetSettingIfExists(template, "ovwrtOut", x => pdfcsettings.output.Overwrite = x);
            SetSettingIfExists(template, "suffixOut", x => pdfcsettings.output.AutoRename = x);
            SetSettingIfExists(template, "suffixStr", x => pdfcsettings.output.AutoRenameSuffix = x);
            SetSettingIfExists(template, "cleanOut", x => pdfcsettings.output.DeleteEmpty = x);
            SetSettingIfExists(template, "outputFormat", x => pdfcsettings.output.PdfVersion = x);
            SetSettingIfExists(template, "outputIntentIcc", x => pdfcsettings.output.ICCProfile = x);
            SetSettingIfExists(template, "thumbOut", x => pdfcsettings.output.MakeThumb = x);
            SetSettingIfExists(template, "thumbFirst", x => pdfcsettings.output.MakeThumbFirst = x);
            SetSettingIfExists(template, "thumbQ", x => pdfcsettings.output.ThumbQuality = x);
            SetSettingIfExists(template, "thumbX", x => pdfcsettings.output.ThumbX = x);
            SetSettingIfExists(template, "thumbY", x => pdfcsettings.output.ThumbY = x);
            SetSettingIfExists(template, "pageThumbMode", x => pdfcsettings.output.KeepRemoveThumbnails = x);
            SetSettingIfExists(template, "linearized", x => pdfcsettings.output.Linearize = x);
            SetSettingIfExists(template, "splitOutput", x => pdfcsettings.output.Split = x);
            SetSettingIfExists(template, "chunkPages", x => pdfcsettings.output.SplitSize = x);
            SetSettingIfExists(template, "pageLayout", x => pdfcsettings.output.InitialPageLayout = x);
            SetSettingIfExists(template, "docLayout", x => pdfcsettings.output.InitialDocLayout = x);
            SetSettingIfExists(template, "viewerLayout", x => pdfcsettings.output.InitialViewerLayout = x);
            SetSettingIfExists(template, "initialZoom", x => pdfcsettings.output.InitialZoom = x);
            SetSettingIfExists(template, "initialPage", x => pdfcsettings.output.InitialPage = x);
            SetSettingIfExists(template, "addStructTags", x => pdfcsettings.output.AddTags = x);
            SetSettingIfExists(template, "pageScaleFormat", x => pdfcsettings.output.PageScaleFormat = x);
            SetSettingIfExists(template, "pageScaleUnit", x => pdfcsettings.output.PageScaleUnit = x);
            SetSettingIfExists(template, "pageScaleWidth", x => pdfcsettings.output.PageScaleWidth = x);
            SetSettingIfExists(template, "pageScaleHeight", x => pdfcsettings.output.PageScaleHeight = x);
            SetSettingIfExists(template, "renameOutput", x => pdfcsettings.output.Rename = x);
            SetSettingIfExists(template, "outputTemplate", x => pdfcsettings.output.RenameTemplate = x);

            // Input file processing rules tab
            SetSettingIfExists(template, "modeIn", x => pdfcsettings.postproc.Action = x);
            SetSettingIfExists(template, "moveOnErr", x => pdfcsettings.postproc.ErrorAction = x);
            SetSettingIfExists(template, "cleanIn", x => pdfcsettings.postproc.DeleteEmpty = x);
            SetSettingIfExists(template, "cleanMove", x => pdfcsettings.postproc.DeleteEmptyOnMove = x);
            SetSettingIfExists(template, "cleanErr", x => pdfcsettings.postproc.DeleteEmptyOnError = x);
            SetSettingIfExists(template, "pathMove", x => pdfcsettings.postproc.MovePath = x);
            SetSettingIfExists(template, "pathErr", x => pdfcsettings.postproc.ErrorPath = x);

            // Output file encryption tab
            SetSettingIfExists(template, "needOpenPass", x => pdfcsettings.security.NeedOpenPass = x);
            SetSettingIfExists(template, "needPermPass", x => pdfcsettings.security.NeedPermPass = x);
            SetSettingIfExists(template, "pdfIPPasswd", x => pdfcsettings.security.InputOwnerPassword = x);
            SetSettingIfExists(template, "pdfPasswd", x => pdfcsettings.security.InputUserPassword = x);
            SetSettingIfExists(template, "pdfOPPasswd", x => pdfcsettings.security.OutputOwnerPassword = x);
            SetSettingIfExists(template, "pdfOOPasswd", x => pdfcsettings.security.OutputUserPassword = x);
            SetSettingIfExists(template, "secMode", x => pdfcsettings.security.SecurityMode = x);
            SetSettingIfExists(template, "compatibility", x => pdfcsettings.security.Compatibility = x);
            SetSettingIfExists(template, "access", x => pdfcsettings.security.Access = x);

            // Output file annotation tab
            SetSettingIfExists(template, "title", x => pdfcsettings.annotations.Title = x);
            SetSettingIfExists(template, "author", x => pdfcsettings.annotations.Author = x);
            SetSettingIfExists(template, "subject", x => pdfcsettings.annotations.Subject = x);
            SetSettingIfExists(template, "keywords", x => pdfcsettings.annotations.Keywords = x);
            SetSettingIfExists(template, "textOdd0", x => pdfcsettings.annotations.HeaderTextOdd = x);
            SetSettingIfExists(template, "textEven0", x => pdfcsettings.annotations.HeaderTextEven = x);
            SetSettingIfExists(template, "textPosHorOdd0", x => pdfcsettings.annotations.HeaderPosOdd = x);
            SetSettingIfExists(template, "textPosHorEven0", x => pdfcsettings.annotations.HeaderPosEven = x);

            SetSettingIfExists(template, "textFont0", x => pdfcsettings.annotations.HeaderFont = x);
            SetSettingIfExists(template, "textFontSize0", x => pdfcsettings.annotations.HeaderFontSize = x);
            SetSettingIfExists(template, "textFontColor0", x => pdfcsettings.annotations.HeaderFontColor = x);

            SetSettingIfExists(template, "textOdd1", x => pdfcsettings.annotations.FooterTextOdd = x);
            SetSettingIfExists(template, "textEven1", x => pdfcsettings.annotations.FooterTextEven = x);
            SetSettingIfExists(template, "textPosHorOdd1", x => pdfcsettings.annotations.FooterPosOdd = x);
            SetSettingIfExists(template, "textPosHorEven1", x => pdfcsettings.annotations.FooterPosEven = x);

            SetSettingIfExists(template, "textFont1", x => pdfcsettings.annotations.FooterFont = x);
            SetSettingIfExists(template, "textFontSize1", x => pdfcsettings.annotations.FooterFontSize = x);
            SetSettingIfExists(template, "textFontColor1", x => pdfcsettings.annotations.FooterFontColor = x);

            SetSettingIfExists(template, "pathWatermark", x => pdfcsettings.annotations.WatermarkPath = x);
            SetSettingIfExists(template, "transparency", x => pdfcsettings.annotations.WatermarkTransparency = x);

            SetSettingIfExists(template, "batesStampingEnabled", x => pdfcsettings.annotations.UseBates = x);
            SetSettingIfExists(template, "batesStampingNextValue", x => pdfcsettings.annotations.BatesStart = x);

            // FTP settings for Input Location 
            var ftpIn = pdfcsettings.input.ftp;
            // Copied into the input FTP object held by the settings; a template with no FTP keys
            // leaves that object as constructed.
            SetSettingIfExists(template, "ftpInputActivated", x => ftpIn.IsFtp = x);
            SetSettingIfExists(template, "ftpInHost", x => ftpIn.Host = x);
            SetSettingIfExists(template, "ftpInDefaultFolder", x => ftpIn.DefaultFolder = x);
            SetSettingIfExists(template, "ftpInUsername", x => ftpIn.Username = x);
            SetSettingIfExists(template, "ftpInPassword", x => ftpIn.Password = x);
            // skip ftpInUseFtps entry, does not exist in PdfCompressor
            SetSettingIfExists(template, "ftpInUseSSHFtp", x => ftpIn.UseSSHFTP = x);
            SetSettingIfExists(template, "ftpInUsePassiveTransfers", x => ftpIn.UsePassiveTransfer = x);
            SetSettingIfExists(template, "ftpInUseAnonymousLogin", x => ftpIn.UseAnonymous = x);
            SetSettingIfExists(template, "ftpInPort", x => ftpIn.Port = x);
            SetSettingIfExists(template, "ftpInTimeout", x => ftpIn.ConnectionTimeout = x);
            SetSettingIfExists(template, "ftpInDisconnect", x => ftpIn.IdleTimeout = x);

            // FTP settings for Output Location
            var ftpOut = pdfcsettings.output.ftp;
            SetSettingIfExists(template, "ftpOutputActivated", x => ftpOut.IsFtp = x);
            SetSettingIfExists(template, "ftpOutHost", x => ftpOut.Host = x);
            SetSettingIfExists(template, "ftpOutDefaultFolder", x => ftpOut.DefaultFolder = x);
            SetSettingIfExists(template, "ftpOutUsername", x => ftpOut.Username = x);
            SetSettingIfExists(template, "ftpOutPassword", x => ftpOut.Password = x);
            // skip ftpOutUseFtps entry, does not exist in PdfCompressor
            SetSettingIfExists(template, "ftpOutUseSSHFtp", x => ftpOut.UseSSHFTP = x);
            SetSettingIfExists(template, "ftpOutUsePassiveTransfers", x => ftpOut.UsePassiveTransfer = x);
            SetSettingIfExists(template, "ftpOutUseAnonymousLogin", x => ftpOut.UseAnonymous = x);
            SetSettingIfExists(template, "ftpOutPort", x => ftpOut.Port = x);
            SetSettingIfExists(template, "ftpOutTimeout", x => ftpOut.ConnectionTimeout = x);
            SetSettingIfExists(template, "ftpOutDisconnect", x => ftpOut.IdleTimeout = x);

            SetSettingIfExists(template, "writeAuditLog", x => pdfcsettings.general.WriteAuditLog = x);
            SetSettingIfExists(template, "clientIdAuditLog", x => pdfcsettings.general.AuditClientID = x);
            SetSettingIfExists(template, "pathAuditLog", x => pdfcsettings.general.AuditLogPath = x);
        }
        /// <summary>
        /// Writes every field of pdfcsettings into foxitsettings under the same keys that
        /// RestoreEvviriaSettings reads, so an exported entry can serve as a template. Values are
        /// written as stored, so any quoting done by the handlers carries through.
        /// </summary>
        private void SetEvviriaSettings(PdfCompressorSettings pdfcsettings)
        {
            // An entry gets a quoted name and a "listdefault 0" line only when it has a non-empty
            // name.
            if (pdfcsettings.EntryName.Length > 0)
            {
                foxitsettings["listdefault"] = "0";
                foxitsettings["name"] = "\"" + pdfcsettings.EntryName + "\"";
            }

            // General Options Tab
            SetOrAddEvviriaSetting("priority", pdfcsettings.general.Priority);
            SetOrAddEvviriaSetting("scheduled", pdfcsettings.general.IsScheduled);
            SetOrAddEvviriaSetting("schedStart", pdfcsettings.general.ScheduleStart);
            SetOrAddEvviriaSetting("schedInterval", pdfcsettings.general.ScheduleInterval);
            SetOrAddEvviriaSetting("schedDuration", pdfcsettings.general.ScheduleDuration);
            SetOrAddEvviriaSetting("uncodedPasswd", pdfcsettings.general.UseUncodedPasswords);
            // The only fields stored as bool and int; they are turned back into "1"/"0" and a
            // decimal string.
            SetOrAddEvviriaSetting("timeOutEnabled", (pdfcsettings.general.TimeOutEnabled) ? "1" : "0");
            SetOrAddEvviriaSetting("processingTimeOut", pdfcsettings.general.ProcessingTimeOut.ToString());

            // Image Compression Tab
            SetOrAddEvviriaSetting("quality", pdfcsettings.compression.Quality);
            SetOrAddEvviriaSetting("profile", pdfcsettings.compression.DocumentClass);
            SetOrAddEvviriaSetting("bilevel", pdfcsettings.compression.BitonalCodec);
            SetOrAddEvviriaSetting("jb2PattMatch", pdfcsettings.compression.JBIG2Mode);
            SetOrAddEvviriaSetting("jb2Lossless", pdfcsettings.compression.JBIG2Lossless);
            SetOrAddEvviriaSetting("imgEnhMode", pdfcsettings.compression.SegmentationResolution);
            SetOrAddEvviriaSetting("imgCoder", pdfcsettings.compression.ImageCodec);
            SetOrAddEvviriaSetting("optBitonal", pdfcsettings.compression.OptimizeBitonalPdf);
            SetOrAddEvviriaSetting("optColor", pdfcsettings.compression.OptimizeColorPdf);

            // Textual Data Recognition Tab
            SetOrAddEvviriaSetting("optOcr", pdfcsettings.ocr.UseOCR);
            SetOrAddEvviriaSetting("addStructTags", pdfcsettings.ocr.TagOCR);
            SetOrAddEvviriaSetting("fastOcr", pdfcsettings.ocr.Mode);
            SetOrAddEvviriaSetting("detectOrient", pdfcsettings.ocr.DetectOrientation);
            SetOrAddEvviriaSetting("ocrPageRange", pdfcsettings.ocr.UsePageRange);
            SetOrAddEvviriaSetting("ocrPageRangeStart", pdfcsettings.ocr.PageRangeStart);
            SetOrAddEvviriaSetting("ocrPageRangeEnd", pdfcsettings.ocr.PageRangeEnd);
            SetOrAddEvviriaSetting("ocrPageRangeFilter", pdfcsettings.ocr.PageRangeFilter);
            SetOrAddEvviriaSetting("ocrFormats", pdfcsettings.ocr.AuxFormats);
            SetOrAddEvviriaSetting("ocrLang0", pdfcsettings.ocr.Lang0);
            SetOrAddEvviriaSetting("ocrLang1", pdfcsettings.ocr.Lang1);
            SetOrAddEvviriaSetting("ocrLang2", pdfcsettings.ocr.Lang2);
            SetOrAddEvviriaSetting("ocrLang3", pdfcsettings.ocr.Lang3);
            SetOrAddEvviriaSetting("ocrLang4", pdfcsettings.ocr.Lang4);
            SetOrAddEvviriaSetting("ocrLang5", pdfcsettings.ocr.Lang5);
            SetOrAddEvviriaSetting("ocrLang6", pdfcsettings.ocr.Lang6);
            SetOrAddEvviriaSetting("ocrLang7", pdfcsettings.ocr.Lang7);
            // An XMLLevel that matches none of the four values writes neither key.
            if (pdfcsettings.ocr.XMLLevel.Equals(APIConstants.OCRAuxXMLLevel.Full))
            {
                SetOrAddEvviriaSetting("ocrFullXML", "1");
                SetOrAddEvviriaSetting("ocrWordLevel", "0");
            }
            else if (pdfcsettings.ocr.XMLLevel.Equals(APIConstants.OCRAuxXMLLevel.Simplified))
            {
                SetOrAddEvviriaSetting("ocrFullXML", "0");
                SetOrAddEvviriaSetting("ocrWordLevel", "0");
            }
            else if (pdfcsettings.ocr.XMLLevel.Equals(APIConstants.OCRAuxXMLLevel.Word))
            {
                SetOrAddEvviriaSetting("ocrFullXML", "1");
                SetOrAddEvviriaSetting("ocrWordLevel", "1");
            }
            else if (pdfcsettings.ocr.XMLLevel.Equals(APIConstants.OCRAuxXMLLevel.Line))
            {
                SetOrAddEvviriaSetting("ocrFullXML", "0");
                SetOrAddEvviriaSetting("ocrWordLevel", "1");
            }

            SetOrAddEvviriaSetting("ocrTXT", pdfcsettings.ocr.TextFormat);
            SetOrAddEvviriaSetting("ocrRTF", pdfcsettings.ocr.RichTextFormat);
            SetOrAddEvviriaSetting("ocrRetainTextLayout", pdfcsettings.ocr.KeepTextLayout);
            SetOrAddEvviriaSetting("ocrSkipIfTextOnPage", pdfcsettings.ocr.SkipPagesWithOCRData);
            SetOrAddEvviriaSetting("zonalOcrMode", pdfcsettings.ocr.UseZones);
            // Zones are written with indexes 0 to Count-1, which matches the loop in
            // RestoreEvviriaSettings that reads until the first gap.
            for (int i = 0; i < pdfcsettings.ocr.zones.Count; ++i)
            {
                var rzone = pdfcsettings.ocr.zones[i];
                SetOrAddEvviriaSetting(String.Format("ocrZoneName{0}", i), rzone.Name);
                var ocrposition = rzone.Unit == APIConstants.Unit.Inch ? "3073" : "3072";
                SetOrAddEvviriaSetting(String.Format("ocrZonePos{0}", i), ocrposition);
                SetOrAddEvviriaSetting(String.Format("ocrZoneP1XDist{0}", i), rzone.Left.ToString());
                SetOrAddEvviriaSetting(String.Format("ocrZoneP1YDist{0}", i), rzone.Top.ToString());
                SetOrAddEvviriaSetting(String.Format("ocrZoneP2XDist{0}", i), rzone.Right.ToString());
                SetOrAddEvviriaSetting(String.Format("ocrZoneP2YDist{0}", i), rzone.Bottom.ToString());
            }

            SetOrAddEvviriaSetting("barcode", pdfcsettings.barcode.UseBarcode);
            for (int i = 0; i < pdfcsettings.barcode.profiles.Count; ++i)
            {
                var profile = pdfcsettings.barcode.profiles[i];
                SetOrAddEvviriaSetting(String.Format("barcodeName{0}", i), profile.Name);
                // Every profile is exported with barcode type "0" and its list index, whatever it
                // had on import.
                SetOrAddEvviriaSetting(String.Format("barcodeType{0}", i), "\"0\""); // 0 means Any
                SetOrAddEvviriaSetting(String.Format("barcodeIndex{0}", i), i.ToString());
                // Profiles without a zone use the content-area position. A zone in inches becomes
                // AbsoluteInInch and any other unit RelativeToPage, and only profiles with a zone
                // get coordinate keys.
                int barcodepos = (int)Enumeration.BarcodePosition.ContentArea;
                if (profile.Zone != null)
                {
                    if (pdfcsettings.barcode.profiles[i].Zone.Unit == APIConstants.Unit.Inch)
                        barcodepos = (int)Enumeration.BarcodePosition.AbsoluteInInch;
                    else
                        barcodepos = (int)Enumeration.BarcodePosition.RelativeToPage;
                }
                SetOrAddEvviriaSetting(String.Format("barcodePos{0}", i), barcodepos.ToString());
                if (profile.Zone != null)
                {
                    SetOrAddEvviriaSetting(String.Format("barP1XDist{0}", i), profile.Zone.Left.ToString());
                    SetOrAddEvviriaSetting(String.Format("barP1YDist{0}", i), profile.Zone.Top.ToString());
                    SetOrAddEvviriaSetting(String.Format("barP2XDist{0}", i), profile.Zone.Right.ToString());
                    SetOrAddEvviriaSetting(String.Format("barP2YDist{0}", i), profile.Zone.Bottom.ToString());
                }
            }

            // Image Processing Tab
            SetOrAddEvviriaSetting("dpiMin", pdfcsettings.imageproc.MinDPI);
            SetOrAddEvviriaSetting("dpiMax", pdfcsettings.imageproc.MaxDPI);

            SetOrAddEvviriaSetting("deskew", pdfcsettings.imageproc.Deskew);

            SetOrAddEvviriaSetting("preprocClean", pdfcsettings.imageproc.Clean);
            SetOrAddEvviriaSetting("preprocDespeckle", pdfcsettings.imageproc.Despeckle);
            SetOrAddEvviriaSetting("preprocSmoothBW", pdfcsettings.imageproc.SmoothBW);
            SetOrAddEvviriaSetting("preprocSmoothCG", pdfcsettings.imageproc.SmoothCG);

            SetOrAddEvviriaSetting("preprocColorConversion", pdfcsettings.imageproc.ColorConversion);
            SetOrAddEvviriaSetting("preprocColorConvThreshold", pdfcsettings.imageproc.ColorConversionThreshold);

            SetOrAddEvviriaSetting("preprocColorInversion", pdfcsettings.imageproc.ColorInversion);

            SetOrAddEvviriaSetting("preprocCropping", pdfcsettings.imageproc.Cropping);
            SetOrAddEvviriaSetting("preprocCroppingUnit", pdfcsettings.imageproc.CroppingUnit);
            SetOrAddEvviriaSetting("preprocCropBox1X1", pdfcsettings.imageproc.CropBox1X1);
            SetOrAddEvviriaSetting("preprocCropBox1Y1", pdfcsettings.imageproc.CropBox1Y1);
            SetOrAddEvviriaSetting("preprocCropBox1X2", pdfcsettings.imageproc.CropBox1X2);
            SetOrAddEvviriaSetting("preprocCropBox1Y2", pdfcsettings.imageproc.CropBox1Y2);
            SetOrAddEvviriaSetting("preprocCropBox2X1", pdfcsettings.imageproc.CropBox2X1);
            SetOrAddEvviriaSetting("preprocCropBox2Y1", pdfcsettings.imageproc.CropBox2Y1);
            SetOrAddEvviriaSetting("preprocCropBox2X2", pdfcsettings.imageproc.CropBox2X2);
            SetOrAddEvviriaSetting("preprocCropBox2Y2", pdfcsettings.imageproc.CropBox2Y2);

            SetOrAddEvviriaSetting("preprocPaddingLeft", pdfcsettings.imageproc.PadLeft);
            SetOrAddEvviriaSetting("preprocPaddingTop", pdfcsettings.imageproc.PadTop);
            SetOrAddEvviriaSetting("preprocPaddingRight", pdfcsettings.imageproc.PadRight);
            SetOrAddEvviriaSetting("preprocPaddingBottom", pdfcsettings.imageproc.PadBottom);
            SetOrAddEvviriaSetting("preprocPaddingColor", pdfcsettings.imageproc.PaddingColor);


            // Input Locations Tab
            SetOrAddEvviriaSetting("recurse", pdfcsettings.input.Recurse);
            SetOrAddEvviriaSetting("pathIn", pdfcsettings.input.Path);
            SetOrAddEvviriaSetting("isDir", pdfcsettings.input.IsDir);
            SetOrAddEvviriaSetting("isFileList", pdfcsettings.input.IsFileList);
            SetOrAddEvviriaSetting("isHot", pdfcsettings.input.IsHot);
            SetOrAddEvviriaSetting("seconds", pdfcsettings.input.HotCheckInterval);
            SetOrAddEvviriaSetting("formatsIn", pdfcsettings.input.Formats);
            SetOrAddEvviriaSetting("merge", pdfcsettings.input.Merge);
            SetOrAddEvviriaSetting("blankPageDtctn", pdfcsettings.input.DetectBlankPages);
            SetOrAddEvviriaSetting("deleteBlankPages", pdfcsettings.output.ExcludeBlankPages);
            SetOrAddEvviriaSetting("rasterizePdfInput", pdfcsettings.input.RasterizePdfs);

            // Output Locations Tab
            SetOrAddEvviriaSetting("outNext", pdfcsettings.output.OutNext);
            SetOrAddEvviriaSetting("pathOut", pdfcsettings.output.Path);
            SetOrAddEvviriaSetting("ovwrtOut", pdfcsettings.output.Overwrite);
            SetOrAddEvviriaSetting("suffixOut", pdfcsettings.output.AutoRename);
            SetOrAddEvviriaSetting("suffixStr", pdfcsettings.output.AutoRenameSuffix);
            SetOrAddEvviriaSetting("cleanOut", pdfcsettings.output.DeleteEmpty);
            SetOrAddEvviriaSetting("outputFormat", pdfcsettings.output.PdfVersion);
            SetOrAddEvviriaSetting("outputIntentIcc", pdfcsettings.output.ICCProfile);
            SetOrAddEvviriaSetting("thumbOut", pdfcsettings.output.MakeThumb);
            SetOrAddEvviriaSetting("thumbFirst", pdfcsettings.output.MakeThumbFirst);
            SetOrAddEvviriaSetting("thumbQ", pdfcsettings.output.ThumbQuality);
            SetOrAddEvviriaSetting("thumbX", pdfcsettings.output.ThumbX);
            SetOrAddEvviriaSetting("thumbY", pdfcsettings.output.ThumbY);
            SetOrAddEvviriaSetting("pageThumbMode", pdfcsettings.output.KeepRemoveThumbnails);
            SetOrAddEvviriaSetting("linearized", pdfcsettings.output.Linearize);
            SetOrAddEvviriaSetting("splitOutput", pdfcsettings.output.Split);
            SetOrAddEvviriaSetting("chunkPages", pdfcsettings.output.SplitSize);
            SetOrAddEvviriaSetting("pageLayout", pdfcsettings.output.InitialPageLayout);
            SetOrAddEvviriaSetting("docLayout", pdfcsettings.output.InitialDocLayout);
            SetOrAddEvviriaSetting("viewerLayout", pdfcsettings.output.InitialViewerLayout);
            SetOrAddEvviriaSetting("initialZoom", pdfcsettings.output.InitialZoom);
            SetOrAddEvviriaSetting("initialPage", pdfcsettings.output.InitialPage);
            SetOrAddEvviriaSetting("pageScaleFormat", pdfcsettings.output.PageScaleFormat);
            SetOrAddEvviriaSetting("pageScaleUnit", pdfcsettings.output.PageScaleUnit);
            SetOrAddEvviriaSetting("pageScaleWidth", pdfcsettings.output.PageScaleWidth);
            SetOrAddEvviriaSetting("pageScaleHeight", pdfcsettings.output.PageScaleHeight);
            // Written after the input section, so these values replace the blankPageDtctn and
            // deleteBlankPages written above. Any ExcludeBlankPages value other than "1" or "0"
            // keeps those earlier values.
            if (pdfcsettings.output.ExcludeBlankPages.Equals("1"))
            {
                SetOrAddEvviriaSetting("blankPageDtctn", "1");
                SetOrAddEvviriaSetting("deleteBlankPages", "1");
            }
            else if (pdfcsettings.output.ExcludeBlankPages.Equals("0"))
            {
                SetOrAddEvviriaSetting("blankPageDtctn", "0");
                SetOrAddEvviriaSetting("deleteBlankPages", "0");
            }
            SetOrAddEvviriaSetting("outputTemplate", pdfcsettings.output.RenameTemplate);
            SetOrAddEvviriaSetting("renameOutput", pdfcsettings.output.Rename);

            // Input file processing rules tab
            SetOrAddEvviriaSetting("modeIn", pdfcsettings.postproc.Action);
            SetOrAddEvviriaSetting("moveOnErr", pdfcsettings.postproc.ErrorAction);
            SetOrAddEvviriaSetting("cleanIn", pdfcsettings.postproc.DeleteEmpty);
            SetOrAddEvviriaSetting("cleanMove", pdfcsettings.postproc.DeleteEmptyOnMove);
            SetOrAddEvviriaSetting("cleanErr", pdfcsettings.postproc.DeleteEmptyOnError);
            SetOrAddEvviriaSetting("pathMove", pdfcsettings.postproc.MovePath);
            SetOrAddEvviriaSetting("pathErr", pdfcsettings.postproc.ErrorPath);

            // Output file encryption tab
            SetOrAddEvviriaSetting("needOpenPass", pdfcsettings.security.NeedOpenPass);
            SetOrAddEvviriaSetting("needPermPass", pdfcsettings.security.NeedPermPass);
            SetOrAddEvviriaSetting("pdfIPPasswd", pdfcsettings.security.InputOwnerPassword);
            SetOrAddEvviriaSetting("pdfPasswd", pdfcsettings.security.InputUserPassword);
            SetOrAddEvviriaSetting("pdfOPPasswd", pdfcsettings.security.OutputOwnerPassword);
            SetOrAddEvviriaSetting("pdfOOPasswd", pdfcsettings.security.OutputUserPassword);
            SetOrAddEvviriaSetting("secMode", pdfcsettings.security.SecurityMode);
            SetOrAddEvviriaSetting("compatibility", pdfcsettings.security.Compatibility);
            SetOrAddEvviriaSetting("access", pdfcsettings.security.Access);

            // Output file annotation tab
            SetOrAddEvviriaSetting("title", pdfcsettings.annotations.Title);
            SetOrAddEvviriaSetting("author", pdfcsettings.annotations.Author);
            SetOrAddEvviriaSetting("subject", pdfcsettings.annotations.Subject);
            SetOrAddEvviriaSetting("keywords", pdfcsettings.annotations.Keywords);
            SetOrAddEvviriaSetting("textOdd0", pdfcsettings.annotations.HeaderTextOdd);
            SetOrAddEvviriaSetting("textEven0", pdfcsettings.annotations.HeaderTextEven);
            SetOrAddEvviriaSetting("textPosHorOdd0", pdfcsettings.annotations.HeaderPosOdd);
            SetOrAddEvviriaSetting("textPosHorEven0", pdfcsettings.annotations.HeaderPosEven);

            SetOrAddEvviriaSetting("textFont0", pdfcsettings.annotations.HeaderFont);
            SetOrAddEvviriaSetting("textFontSize0", pdfcsettings.annotations.HeaderFontSize);
            SetOrAddEvviriaSetting("textFontColor0", pdfcsettings.annotations.HeaderFontColor);

            SetOrAddEvviriaSetting("textOdd1", pdfcsettings.annotations.FooterTextOdd);
            SetOrAddEvviriaSetting("textEven1", pdfcsettings.annotations.FooterTextEven);
            SetOrAddEvviriaSetting("textPosHorOdd1", pdfcsettings.annotations.FooterPosOdd);
            SetOrAddEvviriaSetting("textPosHorEven1", pdfcsettings.annotations.FooterPosEven);

            SetOrAddEvviriaSetting("textFont1", pdfcsettings.annotations.FooterFont);
            SetOrAddEvviriaSetting("textFontSize1", pdfcsettings.annotations.FooterFontSize);
            SetOrAddEvviriaSetting("textFontColor1", pdfcsettings.annotations.FooterFontColor);

            SetOrAddEvviriaSetting("pathWatermark", pdfcsettings.annotations.WatermarkPath);
            SetOrAddEvviriaSetting("transparency", pdfcsettings.annotations.WatermarkTransparency);

            SetOrAddEvviriaSetting("batesStampingEnabled", pdfcsettings.annotations.UseBates);
            SetOrAddEvviriaSetting("batesStampingNextValue", pdfcsettings.annotations.BatesStart);

            // FTP settings for Input Locations Tab
            var ftpIn = pdfcsettings.input.ftp;
            SetOrAddEvviriaSetting("ftpInputActivated", ftpIn.IsFtp);
            SetOrAddEvviriaSetting("ftpInHost", ftpIn.Host);
            SetOrAddEvviriaSetting("ftpInDefaultFolder", ftpIn.DefaultFolder);
            SetOrAddEvviriaSetting("ftpInUsername", ftpIn.Username);
            SetOrAddEvviriaSetting("ftpInPassword", ftpIn.Password);
            // Written as a constant "0" for every entry.
            SetOrAddEvviriaSetting("ftpInUseFtps", "0");
            SetOrAddEvviriaSetting("ftpInUseSSHFtp", ftpIn.UseSSHFTP);
            SetOrAddEvviriaSetting("ftpInUsePassiveTransfers", ftpIn.UsePassiveTransfer);
            SetOrAddEvviriaSetting("ftpInUseAnonymousLogin", ftpIn.UseAnonymous);
            SetOrAddEvviriaSetting("ftpInPort", ftpIn.Port);
            SetOrAddEvviriaSetting("ftpInTimeout", ftpIn.ConnectionTimeout);
            SetOrAddEvviriaSetting("ftpInDisconnect", ftpIn.IdleTimeout);

            // FTP settigns for Output Locations Tab
            var ftpOut = pdfcsettings.output.ftp;
            SetOrAddEvviriaSetting("ftpOutputActivated", ftpOut.IsFtp);
            SetOrAddEvviriaSetting("ftpOutHost", ftpOut.Host);
            SetOrAddEvviriaSetting("ftpOutDefaultFolder", ftpOut.DefaultFolder);
            SetOrAddEvviriaSetting("ftpOutUsername", ftpOut.Username);
            SetOrAddEvviriaSetting("ftpOutPassword", ftpOut.Password);
            SetOrAddEvviriaSetting("ftpOutUseFtps", "0");
            SetOrAddEvviriaSetting("ftpOutUseSSHFtp", ftpOut.UseSSHFTP);
            SetOrAddEvviriaSetting("ftpOutUsePassiveTransfers", ftpOut.UsePassiveTransfer);
            SetOrAddEvviriaSetting("ftpOutUseAnonymousLogin", ftpOut.UseAnonymous);
            SetOrAddEvviriaSetting("ftpOutPort", ftpOut.Port);
            SetOrAddEvviriaSetting("ftpOutTimeout", ftpOut.ConnectionTimeout);
            SetOrAddEvviriaSetting("ftpOutDisconnect", ftpOut.IdleTimeout);

            SetOrAddEvviriaSetting("writeAuditLog", pdfcsettings.general.WriteAuditLog);
            SetOrAddEvviriaSetting("clientIdAuditLog", pdfcsettings.general.AuditClientID);
            SetOrAddEvviriaSetting("pathAuditLog", pdfcsettings.general.AuditLogPath);
        }

        /// <summary>
        /// Convert given SOLNELIN batch files.
        /// </summary>
        /// <param name="batchFiles">Batch files.</param>
        public void ImportCvBatchFiles(IEnumerable<string> batchFiles)
        {
            // Each batch file is read line by line. A failure in one file is logged and ends that
            // file, and the next file is still processed.
            foreach (var batchFile in batchFiles)
            {
                try
                {
                    logger.WriteLine($"Import batch file \"{batchFile}\"");
                    using (var batchReader = new System.IO.StreamReader(batchFile))
                    {
                        // Lines are read one at a time. Empty lines are skipped, and lines naming
                        // neither tool executable (checked without regard to case) are logged and
                        // skipped.
                        string line = batchReader.ReadLine();
                        int ctr = 0;
                        while (line != null)
                        {
                            // Check if empty line
                            if (line.Length == 0)
                            {
                                line = batchReader.ReadLine();
                                continue;
                            }
                            // Check if valid cv command
                            if (!line.ToLower().Contains(@"cvcompress.exe") && !line.ToLower().Contains(@"cvconvert.exe"))
                            {
                                logger.WriteLine($"Skipping non-SOLNELIN command \"{line}\"");
                                line = batchReader.ReadLine();
                                continue;
                            }
                            logger.WriteLine($"Import command \"{line}\"");
                            // Job names number the imported command lines of each file from 0,
                            // e.g. Batch "jobs.bat" #0. The counter advances even when a
                            // conversion is rejected.
                            var jobName = $"Batch \"{System.IO.Path.GetFileName(batchFile)}\" #{ctr}";
                            ImportCVBatchSettings(line, jobName);
                            ctr++;
                            line = batchReader.ReadLine();
                        }
                    }
                }
                catch (Exception e)
                {
                    logger.WriteLine($"Failed with {e.Message}");
                }
            }
        }

        /// <summary>
        /// Convert given SOLNELIN saved settings.
        /// </summary>
        /// <param name="settingsFiles">Settings files.</param>
        public void ImportCvGuiSettings(IEnumerable<string> settingsFiles)
        {
            // Converts each GUI-saved file by having the GUI module rebuild the command line it
            // would run, then feeding that line to ImportCVBatchSettings under the file's base
            // name. The GUI module keeps its options in static members, so for each file the load,
            // config creation and command building must run in this order.
            var cppOutConfigPath = "";

            foreach (var cvsettingspath in settingsFiles)
            {
                logger.WriteLine($"Importing settings from \"{cvsettingspath}\"");
                var path = cvsettingspath;

                // A file that fails to load is skipped with no further logging. path is passed by
                // ref, and its value after the call names the job.
                if (CVGUI.PdfGUI.SettingsParserModule.LoadUserXMLSettings(ref path, true, false, true))
                {
                    try
                    {
                        var dt = DateTime.Now;
                        // Creates a temporary config file named "_fxconv_" followed by the current
                        // time as yyyyMMddHHmmss, used for building the command; the finally block
                        // below removes it.
                        cppOutConfigPath = CVGUI.PdfGUI.MainModule.CreateXMLConfigFile($"_fxconv_{dt.Year:D4}{dt.Month:D2}{dt.Day:D2}{dt.Hour:D2}{dt.Minute:D2}{dt.Second:D2}", CVGUI.PdfGUI.PdfGUIConstants.JobTypeSpecifier.GROUP_CONVERT);

                        CVGUI.PdfGUI.MainModule.BuildCompressionCommand(cppOutConfigPath, CVGUI.PdfGUI.MainModule.OCROptions.zones.filename);
                        // The command text is the module's run options followed by its PDF
                        // options, as left by BuildCompressionCommand.
                        var command = string.Concat(CVGUI.PdfGUI.MainModule.RunOptions, CVGUI.PdfGUI.MainModule.PdfOptions);
                        try
                        {
                            // Only failures of the conversion itself are caught and logged here.
                            // An exception while creating the config or building the command
                            // propagates out of this method and ends the loop over the remaining
                            // files.
                            ImportCVBatchSettings(command, System.IO.Path.GetFileNameWithoutExtension(path));
                        }
                        catch (Exception ex)
                        {
                            logger.WriteLine($"Error importing settings from file {path}:\n" + ex.Message);
                        }
                    }
                    finally
                    {
                        // Deletes the temporary config whether or not building and importing
                        // succeeded.
                        if (System.IO.File.Exists(cppOutConfigPath))
                        {
                            System.IO.File.Delete(cppOutConfigPath);
                        }
                    }
                }
            }
        }
    }
}

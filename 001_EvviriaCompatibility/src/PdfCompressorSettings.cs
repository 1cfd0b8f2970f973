/*
 * Holds one named settings entry as ten groups of fields. Each group is a nested class created
 * along with the entry, so no group starts as null. Most values are strings in file form: switches
 * are "0" or "1", numbers are digits, and an empty text is the two characters of a pair of quotes.
 * A few fields are typed instead: the timeout pair, XMLLevel, and the zone and barcode profile
 * lists. Choice fields hold the number of an enum member, as the PdfVersion and ICCProfile
 * defaults show.
 */
using System.Collections.Generic;

namespace Evviria.Compatibility
{
    /// <summary>
    /// One entry of the settings file, grouped as the tabs of the settings dialog. Values are kept
    /// as the strings that are written to the file; text and path fields hold a quoted value.
    /// </summary>
    public class PdfCompressorSettings
    {
        /// <summary>
        /// Stored exactly as passed to the constructor, with no quotes added.
        /// </summary>
        public string EntryName;
        /// <summary>
        /// Every group is created here, so a new entry already holds all of its defaults before any
        /// value is set.
        /// </summary>
        public GeneralSettings general = new GeneralSettings();
        public CompressionSettings compression = new CompressionSettings();
        public OCRSettings ocr = new OCRSettings();
        public BarcodeSettings barcode = new BarcodeSettings();
        public ImageProcSettings imageproc = new ImageProcSettings();
        public InputSettings input = new InputSettings();
        public OutputSettings output = new OutputSettings();
        public PostProcSettings postproc = new PostProcSettings();
        public SecuritySettings security = new SecuritySettings();
        public AnnotationSettings annotations = new AnnotationSettings();

        public PdfCompressorSettings(string name)
        {
            EntryName = name;
        }

        public class GeneralSettings
        {
            public string Priority = "0", IsScheduled = "0", ScheduleStart = "0", ScheduleInterval = "0", ScheduleDuration = "0";
            public string UseUncodedPasswords = "0", WriteAuditLog = "0", AuditClientID = "\"\"", AuditLogPath = "\"\"";
            /// <summary>
            /// Unlike the string fields beside them, these two are typed and start as false and 0.
            /// </summary>
            public bool TimeOutEnabled;
            public int ProcessingTimeOut;
        }

        public class CompressionSettings
        {
            /// <summary>
            /// Quality starts at "6", the same value that JobProperties.quality starts with in the
            /// wizard's job data.
            /// </summary>
            public string Quality = "6", DocumentClass = "0", BitonalCodec = "0", JBIG2Mode = "0", JBIG2Lossless = "0";
            public string SegmentationResolution = "0", ImageCodec = "0", OptimizeBitonalPdf = "1", OptimizeColorPdf = "1";
        }

        public class OCRSettings
        {
            /// <summary>
            /// FAST is 0 and SLOW is 1, so the Mode default of "1" below selects SLOW.
            /// </summary>
            public enum OCRMode { FAST, SLOW }
            public enum PageRangeFilterType { ALL, ODD, EVEN }

            public string UseOCR = "0", TagOCR = "0", Mode = "1", DetectOrientation = "1", UsePageRange = "0";
            /// <summary>
            /// PageRangeFilter "0" is the number of PageRangeFilterType.ALL, and AuxFormats "0"
            /// sets no OCRAuxFormat bit.
            /// </summary>
            public string PageRangeStart = "1", PageRangeEnd = "1", PageRangeFilter = "0", AuxFormats = "0";
            /// <summary>
            /// All eight language words start at "0", so a new entry selects no OCR language.
            /// </summary>
            public string Lang0 = "0", Lang1 = "0", Lang2 = "0", Lang3 = "0", Lang4 = "0", Lang5 = "0", Lang6 = "0", Lang7 = "0";
            public string TextFormat = "0", RichTextFormat = "0", KeepTextLayout = "0", SkipPagesWithOCRData = "0", UseZones = "0";
            public APIConstants.OCRAuxXMLLevel XMLLevel = APIConstants.OCRAuxXMLLevel.Simplified;
            /// <summary>
            /// Starts empty; each RecZone carries its own unit, so zones in pixels and in inches
            /// can sit in one list.
            /// </summary>
            public List<RecZone> zones = new List<RecZone>();
        }

        public class BarcodeSettings
        {
            public string UseBarcode = "0";
            /// <summary>
            /// Starts empty, like the OCR zone list.
            /// </summary>
            public List<BarcodeProfile> profiles = new List<BarcodeProfile>();
        }

        public class ImageProcSettings
        {
            /// <summary>
            /// None is 0, which is what the ColorConversion default of "0" holds.
            /// </summary>
            public enum ConversionTo { None, ConvertToGreyscale, ConvertToGreyscaleDithered, ConvertToBitonal }

            public string MinDPI = "200", MaxDPI = "300", Deskew = "0", Clean = "0", Despeckle = "0", SmoothBW = "0", SmoothCG = "0";
            public string ColorConversion = "0", ColorConversionThreshold = "128", ColorInversion = "0", Cropping = "0", CroppingUnit = "0";
            /// <summary>
            /// The two crop boxes are each given as two corner points and start at all zeros.
            /// </summary>
            public string CropBox1X1 = "0", CropBox1Y1 = "0", CropBox1X2 = "0", CropBox1Y2 = "0";
            public string CropBox2X1 = "0", CropBox2Y1 = "0", CropBox2X2 = "0", CropBox2Y2 = "0";
            public string PadLeft = "0", PadTop = "0", PadRight = "0", PadBottom = "0", PaddingColor = "0";
        }

        /// <summary>
        /// Input and output each create their own instance, so changing one leaves the other as it
        /// was.
        /// </summary>
        public class FTPSettings
        {
            public string IsFtp = "0", Host = "\"\"", DefaultFolder = "\"\"", Username = "\"\"", Password = "\"\"";
            public string UseSSHFTP = "0", UsePassiveTransfer = "1", UseAnonymous = "0", Port = "21", ConnectionTimeout = "30", IdleTimeout = "60";
        }

        public class InputSettings
        {
            public enum PDFHandling { Never, Auto, Always }

            public string Path = "\"\"", IsDir = "0", IsFileList = "0", IsHot = "0", HotCheckInterval = "10", Recurse = "0";
            public string Formats = "0", Merge = "0", DetectBlankPages = "0", RasterizePdfs = "0";
            public FTPSettings ftp = new FTPSettings();
        }

        public class OutputSettings
        {
            /// <summary>
            /// PDF_1_7 comes first, so PdfVersion defaults to "0". Reordering this enum, or
            /// ICCProfileType, changes what those defaults write.
            /// </summary>
            public enum Evviria_PDF_Version { PDF_1_7, PDF_1_0, PDF_1_1, PDF_1_2, PDF_14_0, PDF_14_3, PDF_14_5, PDF_A_1a2005, PDF_A_1b2005, PDF_A_1u2005 }
            public enum ICCProfileType { SRGB, CMYK, BW, GRAY }
            public enum ThumbnailRemoveOption { Keep, Remove }
            public enum PageFormat { ORIGINAL, CUSTOM, LETTER, LEGAL, TABLOID, EXECUTIVE, A3, A4, A5, B4, B5 }

            /// <summary>
            /// The rename suffix is quoted text like the paths, while the switch beside it is the
            /// bare digit "1".
            /// </summary>
            public string Path = "\"\"", OutNext = "0", Overwrite = "0", AutoRename = "1", AutoRenameSuffix = "\"_1\"", DeleteEmpty = "0";
            public string PdfVersion = ((int)Evviria_PDF_Version.PDF_1_7).ToString(), ICCProfile = ((int)ICCProfileType.SRGB).ToString();
            public string MakeThumb = "0", MakeThumbFirst = "0", ThumbQuality = "75", ThumbX = "128", ThumbY = "128", KeepRemoveThumbnails = "0";
            public string Linearize = "0", Split = "0", SplitSize = "1", ExcludeBlankPages = "0", AddTags = "0";
            public string InitialPageLayout = "0", InitialDocLayout = "0", InitialViewerLayout = "0", InitialZoom = "0", InitialPage = "1";
            public string PageScaleFormat = "0", PageScaleUnit = "0", PageScaleWidth = "0", PageScaleHeight = "0";
            public string Rename = "0", RenameTemplate = "\"\"";
            public FTPSettings ftp = new FTPSettings();
        }

        public class PostProcSettings
        {
            /// <summary>
            /// Action and ErrorAction start at "0", the number of Pnothing.
            /// </summary>
            public enum PostAction { Pnothing, PMove, PDelete }

            public string Action = "0", ErrorAction = "0", DeleteEmpty = "0", DeleteEmptyOnMove = "0", DeleteEmptyOnError = "0";
            public string MovePath = "\"\"", ErrorPath = "\"\"";
        }

        public class SecuritySettings
        {
            /// <summary>The password slots of Encryption.SetEncryptedPassword; slot 4 is the FTP password.</summary>
            public enum PasswordType { BATCH_USER, BATCH_OWNER, OUTPUT_OWNER, OUTPUT_USER }
            /// <summary>
            /// NONE is 0, which is what the SecurityMode default of "0" holds.
            /// </summary>
            public enum SecurityType { NONE, STANDARD }

            /// <summary>
            /// Every password starts as an empty quoted text.
            /// </summary>
            public string NeedOpenPass = "0", NeedPermPass = "0", InputOwnerPassword = "\"\"", InputUserPassword = "\"\"";
            public string OutputOwnerPassword = "\"\"", OutputUserPassword = "\"\"", SecurityMode = "0", Compatibility = "0", Access = "0";
        }

        public class AnnotationSettings
        {
            public string Title = "\"\"", Author = "\"\"", Subject = "\"\"", Keywords = "\"\"";
            /// <summary>
            /// Header and footer positions start at "1", the number of CENTER in
            /// Enumeration.AnnotPosition.
            /// </summary>
            public string HeaderTextOdd = "\"\"", HeaderTextEven = "\"\"", HeaderPosOdd = "1", HeaderPosEven = "1";
            /// <summary>
            /// Font "0" is the number of TIMES_ROMAN in Enumeration.FONT.
            /// </summary>
            public string HeaderFont = "0", HeaderFontSize = "10", HeaderFontColor = "0";
            public string FooterTextOdd = "\"\"", FooterTextEven = "\"\"", FooterPosOdd = "1", FooterPosEven = "1";
            public string FooterFont = "0", FooterFontSize = "10", FooterFontColor = "0";
            /// <summary>
            /// Bates numbering is off by default, with its counter starting at 1.
            /// </summary>
            public string WatermarkPath = "\"\"", WatermarkTransparency = "0", UseBates = "0", BatesStart = "1";
        }
    }
}

/*
 * Names the numbers that settings entries store for dialog choices (Enumeration) and for values
 * shared with the recognition API (APIConstants). Enums without explicit values count from 0 in
 * declaration order, so a stored "1" for DocLayoutType means OUTLINE_AND_PAGE. The [Flags] enums
 * give each member its own bit, so several choices add up to one number.
 */
using System;

namespace Evviria.Compatibility
{
    /// <summary>
    /// Values of the settings file that stand for a choice in the settings dialog.
    /// </summary>
    public static class Enumeration
    {
        public enum DocLayoutType { PAGE_ONLY, OUTLINE_AND_PAGE, THUMBNAIL_OVER_PAGE }

        /// <summary>
        /// Viewer options combine by OR: FIT_TO_WINDOW with CENTER_WINDOW gives 2 + 4 = 6, and 0
        /// selects none.
        /// </summary>
        [Flags]
        public enum ViewerLayoutFlags
        {
            OPEN_DISPLAY_MODE_FULL_SCREEN = 1, FIT_TO_WINDOW = 2, CENTER_WINDOW = 4, SHOW_TITLE = 8,
            SHOW_MENUBAR = 16, SHOW_TOOLBAR = 32, SHOW_WINDOWUI = 64
        }

        public enum PageLayoutType { SINGLE_PAGE, COLUMN_LAYOUT, LEFT_SCROLL, RIGHT_SCROLL }
        public enum PdfCompatibility { ACROBAT_5, ACROBAT_6 }
        public enum ImageCodec { JPEG, JPEG2K }
        public enum AnnotPosition { LEFT, CENTER, RIGHT }

        /// <summary>
        /// A member's position is its stored number, so TIMES_ROMAN is 0 and COURIER is 8;
        /// inserting a member shifts every number after it.
        /// </summary>
        public enum FONT
        {
            TIMES_ROMAN, TIMES_BOLD, TIMES_ITALIC, TIMES_BOLD_ITALIC, HELVETICA, HELVETICA_BOLD, HELVETICA_OBLIQUE,
            HELVETICA_BOLD_OBLIQUE, COURIER, COURIER_BOLD, COURIER_OBLIQUE, COURIER_BOLD_OBLIQUE
        }

        public enum InvertType { NONE, DETECT, USER }
        public enum CropType { NONE, AUTO, AUTO_LIMITED, USER }

        /// <summary>
        /// Input formats add up the same way: TIFF_IN with PDF_IN is 1 + 32 = 33.
        /// </summary>
        [Flags]
        public enum ImportFormats
        {
            TIFF_IN = 1, JPG_IN = 2, BMP_IN = 4, J2K_IN = 8, PNM_IN = 16, PDF_IN = 32, PNG_IN = 64, GIF_IN = 128
        }

        public enum BarcodePosition { ContentArea, RelativeToPage, AbsoluteInInch }
    }

    /// <summary>
    /// Values that the settings file shares with the engine's recognition API.
    /// </summary>
    public static class APIConstants
    {
        public enum Unit { Pixel, Inch }

        /// <summary>
        /// Output formats are bits too: PLAIN_TEXT with XML gives 3.
        /// </summary>
        [Flags]
        public enum OCRAuxFormat { PLAIN_TEXT = 1, XML = 2, HOCR = 4, ALTO = 8, RTF = 16, FULL_XML = 32, DOCX = 64 }

        public enum TextFormat { UNICODE, VARIABLE_TEXT }
        public enum RichTextFormat { RICH_TEXT, FORMATTED_TEXT, PLAIN_TEXT }
        public enum OCRAuxXMLLevel { Simplified, Full, Word, Line }
    }
}

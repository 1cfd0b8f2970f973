using System;

namespace Evviria.Compatibility
{
    /// <summary>
    /// Maps legacy OCR language names to this product's language set, in which the language with
    /// id k is bit k % 32 of the field ocrLang{k / 32}.
    /// </summary>
    public class OCRLangs
    {
        private static readonly string[] languages =
        {
            "ENGLISH", "GERMAN", "FRENCH", "SPANISH", "ITALIAN", "PORTUGUESE", "DUTCH", "SWEDISH",
            "DANISH", "NORWEGIAN", "FINNISH", "ICELANDIC", "POLISH", "CZECH", "SLOVAK", "SLOVENIAN",
            "CROATIAN", "SERBIAN", "HUNGARIAN", "ROMANIAN", "BULGARIAN", "RUSSIAN", "UKRAINIAN", "GREEK",
            "TURKISH", "ESTONIAN", "LATVIAN", "LITHUANIAN", "CATALAN", "BASQUE", "GALICIAN", "IRISH",
            "WELSH", "AFRIKAANS", "ALBANIAN", "INDONESIAN", "MALAY", "TAGALOG", "SWAHILI", "LATIN"
        };

        public Tuple<string, uint> CV2FXLang(string NAME)
        {
            int k = Array.IndexOf(languages, NAME);
            if (k < 0)
                return null;
            return Tuple.Create("ocrLang" + (k / 32), 1u << (k % 32));
        }
    }
}

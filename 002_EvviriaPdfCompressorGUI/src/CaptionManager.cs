namespace Common.Utilities.UI
{
    public static class CaptionManager
    {
        /// <summary>
        /// The caption of a key from the string resources, or the key itself when there is none.
        /// </summary>
        public static string GetCaption(string key)
        {
            return Evviria.PdfCompressor.GUI.Resources.Strings.ResourceManager.GetString(key) ?? key;
        }
    }
}

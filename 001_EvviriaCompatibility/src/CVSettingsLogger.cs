namespace Evviria.Compatibility
{
    public interface ILogger
    {
        void WriteLine(string line);
    }

    /// <summary>
    /// The converter's default logger. It writes nothing until SetLogPath names a file, then
    /// appends each line to it.
    /// </summary>
    public class CVSettingsLogger : ILogger
    {
        private string logPath;

        public void SetLogPath(string path)
        {
            logPath = path;
        }

        public void WriteLine(string line)
        {
            if (!string.IsNullOrEmpty(logPath))
                System.IO.File.AppendAllText(logPath, line + System.Environment.NewLine);
        }
    }
}

namespace Evviria.PdfCompressor
{
    public delegate void JobProgressChangedHandler(JobProgressEventArgs progressEventArgs);

    /// <summary>
    /// One progress message of the engine, for the core that sent it. An empty message means the
    /// core is idle.
    /// </summary>
    public class JobProgressEventArgs
    {
        public int Core { get; private set; }
        public string Message { get; private set; }

        public JobProgressEventArgs(int core, string message)
        {
            Core = core;
            Message = message;
        }
    }

    public class EngineSettings
    {
        /// <summary>The number of cores that jobs use.</summary>
        public int useCpu;
    }

    public interface IPdfCeJobEngine
    {
        event JobProgressChangedHandler JobProgressChanged;
        EngineSettings Settings { get; }
    }
}

namespace Evviria.PdfCompressor
{
    /// <summary>
    /// What every engine entry point returns.
    /// </summary>
    public enum StatusCode
    {
        Success = 0,
        InvalidArgument = 1,
        FileNotFound = 2,
        JobFailed = 4
    }
}

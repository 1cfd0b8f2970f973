namespace Evviria.PdfCompressor
{
    public enum ProfileID
    {
        PROFILE_STANDARD_QUALITY,
        PROFILE_STANDARD_SIZE,
        PROFILE_MINIMUM_SIZE,
        PROFILE_PHOTO,
        PROFILE_BW
    }

    /// <summary>
    /// The properties of a job that the wizard sets; they override those of the settings file.
    /// </summary>
    public class JobProperties
    {
        public int quality = 6;
        public int profile = (int)ProfileID.PROFILE_STANDARD_QUALITY;
        public int textSens = 60;
    }

    public class JobData
    {
        public JobProperties Properties = new JobProperties();
    }
}

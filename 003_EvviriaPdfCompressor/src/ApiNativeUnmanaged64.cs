/*
 * Declares the same P/Invoke surface as ApiNativeUnmanaged32, bound to PDF_CompApi_64.dll instead,
 * as static extern stubs with no state of their own. Results come back as a StatusCode with data
 * in out or ref parameters, or as a raw pointer for the two string lookups. A config pointer
 * obtained from CreateJobConfigTemplate, LoadJobConfig or GetJobConfig is the input to the
 * property, language, password and zone stubs. CreateJob converts that config into a UInt32 job ID
 * that the job control and query stubs consume. Keeping both classes' signatures identical lets
 * managed callers treat the two interchangeably apart from the DLL they load.
 */
using System;
using System.Runtime.InteropServices;

namespace Evviria.PdfCompressor
{
    /// <summary>
    /// The last Win32 error is captured after every call because each stub declares SetLastError =
    /// true; Marshal.GetLastWin32Error returns it until another such call replaces it.
    /// </summary>
    internal class ApiNativeUnmanaged64
    {
        #region APIs
        [DllImport("PDF_CompApi_64.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr GetProcessStepString(int status);

        [DllImport("PDF_CompApi_64.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr GetJobStateString(int status);

        [DllImport("PDF_CompApi_64.dll", SetLastError = true)]
        public static extern StatusCode InitializeLibrary();

        [DllImport("PDF_CompApi_64.dll", SetLastError = true)]
        public static extern StatusCode ReleaseLibrary();

        /// <summary>
        /// ref forces the caller to assign all four ints before calling, and the values travel both
        /// in and out.
        /// </summary>
        [DllImport("PDF_CompApi_64.dll", SetLastError = true)]
        public static extern StatusCode GetCompressorVersion(ref int Major, ref int Minor, ref int Build, ref int Revision);

        [DllImport("PDF_CompApi_64.dll", SetLastError = true)]
        public static extern StatusCode GetActiveWorkerCount(ref int activeWorkerCount);

        [DllImport("PDF_CompApi_64.dll", SetLastError = true)]
        public static extern StatusCode CreateJobConfigTemplate(out IntPtr pJobConfig);

        [DllImport("PDF_CompApi_64.dll", SetLastError = true)]
        public static extern StatusCode DeleteJobConfig(IntPtr pJobConfig);

        /// <summary>
        /// With CharSet.Unicode the path is marshaled as a UTF-16 string, and the loaded config is
        /// returned in the same opaque pointer form as from CreateJobConfigTemplate.
        /// </summary>
        [DllImport("PDF_CompApi_64.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode LoadJobConfig(out IntPtr jobConfig, string path);

        [DllImport("PDF_CompApi_64.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode SaveJobConfig(IntPtr jobConfig, string path);

        /// <summary>
        /// reset travels as a plain int, so its effect depends entirely on the number the caller
        /// passes.
        /// </summary>
        [DllImport("PDF_CompApi_64.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode SetLanguageByName(IntPtr jobConfig, string language, int reset);

        [DllImport("PDF_CompApi_64.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode SetLanguageById(IntPtr jobConfig, int languageId, int reset);

        /// <summary>
        /// found is an int rather than a bool, so no boolean marshaling is applied to it.
        /// </summary>
        [DllImport("PDF_CompApi_64.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode GetLanguageByName(IntPtr jobConfig, string language, out int found);

        [DllImport("PDF_CompApi_64.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode GetLanguageById(IntPtr jobConfig, int languageId, out int found);

        // Property setters
        [DllImport("PDF_CompApi_64.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode SetIntProperty(IntPtr jobConfig, string key, int val);

        [DllImport("PDF_CompApi_64.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode SetInt64Property(IntPtr jobConfig, string key, Int64 val);

        [DllImport("PDF_CompApi_64.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode SetBoolProperty(IntPtr jobConfig, string key, int val);

        [DllImport("PDF_CompApi_64.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode SetStringProperty(IntPtr jobConfig, string key, string val);

        /// <summary>
        /// passType is a raw int and val is marshaled as UTF-16 like the property keys.
        /// </summary>
        [DllImport("PDF_CompApi_64.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode SetPasswd(IntPtr jobConfig, int passType, string val);

        // Barcode configurations
        [DllImport("PDF_CompApi_64.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode CreateBarcodeProfile(IntPtr jobConfig, out int numBarcodes);

        /// <summary>
        /// The barcode and OCR zone create and delete stubs return an int count through an out
        /// parameter, not a handle, so individual entries are reached only through the config
        /// pointer.
        /// </summary>
        [DllImport("PDF_CompApi_64.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode DeleteBarcodeProfile(IntPtr jobConfig, out int numBarcodes);

        [DllImport("PDF_CompApi_64.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode CreateOcrZone(IntPtr jobConfig, out int numOcrZones);

        [DllImport("PDF_CompApi_64.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode DeleteOcrZone(IntPtr jobConfig, out int numOcrZones);

        // Property getters
        [DllImport("PDF_CompApi_64.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode GetIntProperty(IntPtr jobConfig, string key, out int val);

        [DllImport("PDF_CompApi_64.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode GetInt64Property(IntPtr jobConfig, string key, out Int64 val);

        [DllImport("PDF_CompApi_64.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode GetBoolProperty(IntPtr jobConfig, string key, out int val);

        /// <summary>
        /// Returned as an out IntPtr, the value is not copied into a managed string by the
        /// marshaler; the caller converts it.
        /// </summary>
        [DllImport("PDF_CompApi_64.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode GetStringProperty(IntPtr jobConfig, string key, out IntPtr val);

        [DllImport("PDF_CompApi_64.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode GetPasswd(IntPtr jobConfig, int passType, out IntPtr val);

        [DllImport("PDF_CompApi_64.dll", SetLastError = true)]
        public static extern StatusCode CreateJob(IntPtr jobConfig, out UInt32 pJobID);

        [DllImport("PDF_CompApi_64.dll", SetLastError = true)]
        public static extern StatusCode GetJobConfig(out IntPtr jobConfig, UInt32 pJobID);

        /// <summary>
        /// pCallBack must be an unmanaged function pointer; a delegate used to produce it has to be
        /// kept alive while native code may still invoke it.
        /// </summary>
        [DllImport("PDF_CompApi_64.dll", SetLastError = true)]
        public static extern StatusCode RunJob(UInt32 pJobID, IntPtr pCallBack);

        /// <summary>
        /// Same signature as RunJob, so both accept the same job ID and callback pointer.
        /// </summary>
        [DllImport("PDF_CompApi_64.dll", SetLastError = true)]
        public static extern StatusCode BeginJob(UInt32 pJobID, IntPtr pCallBack);

        [DllImport("PDF_CompApi_64.dll", SetLastError = true)]
        public static extern StatusCode AbortJob(UInt32 pJobID);

        [DllImport("PDF_CompApi_64.dll", SetLastError = true)]
        public static extern StatusCode ReleaseJob(UInt32 pJobID);

        [DllImport("PDF_CompApi_64.dll", SetLastError = true)]
        public static extern StatusCode GetJobState(UInt32 pJobID, out int jobState);

        [DllImport("PDF_CompApi_64.dll", SetLastError = true)]
        public static extern StatusCode GetJobErrorMessage(UInt32 pJobID, out IntPtr errorMessagePtr);

        /// <summary>
        /// count tells how many entries sit behind outputFiles; reading them is left to the caller.
        /// </summary>
        [DllImport("PDF_CompApi_64.dll", SetLastError = true)]
        public static extern StatusCode GetJobOutputFiles(uint pJobID, out IntPtr outputFiles, out int count);

        [DllImport("PDF_CompApi_64.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode GetLicenseStatus(out int licenseState);

        [DllImport("PDF_CompApi_64.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode GetLicenseType(out int licenseType);

        /// <summary>
        /// The page count and the expiration date both arrive as 64-bit unsigned values through out
        /// parameters, with no conversion applied.
        /// </summary>
        [DllImport("PDF_CompApi_64.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode GetRemainingPages(out ulong pages);

        [DllImport("PDF_CompApi_64.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode GetExpirationDate(out ulong date);

        [DllImport("PDF_CompApi_64.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern void EnableDebugLogging(string logpath);
        #endregion APIs
    }
}

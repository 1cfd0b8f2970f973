/*
 * Declares P/Invoke stubs for the native library PDF_CompApi_32.dll. The class holds no state, and
 * each stub returns a StatusCode or a raw pointer. Stubs are linked by handles: the config pointer
 * from CreateJobConfigTemplate, LoadJobConfig or GetJobConfig feeds the property, language and
 * zone calls and CreateJob. CreateJob in turn yields the UInt32 job ID used by the run, state,
 * abort and release calls. Nothing here enforces the order of those calls. ApiNativeUnmanaged64
 * mirrors these declarations for the 64-bit DLL, since a process can load only a DLL built for its
 * own bitness.
 */
using System;
using System.Runtime.InteropServices;

namespace Evviria.PdfCompressor
{
    /// <summary>
    /// Every stub sets SetLastError = true, so the runtime saves the thread's last Win32 error
    /// after each call, readable through Marshal.GetLastWin32Error until the next call overwrites
    /// it.
    /// </summary>
    internal class ApiNativeUnmanaged32
    {
        #region APIs
        /// <summary>
        /// The return is an IntPtr, so the marshaler neither converts nor frees it, and
        /// CharSet.Unicode has no effect on a return of that type; the caller must read the text
        /// from the pointer.
        /// </summary>
        [DllImport("PDF_CompApi_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr GetProcessStepString(int status);

        [DllImport("PDF_CompApi_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr GetJobStateString(int status);

        /// <summary>
        /// No CharSet is given, but this stub and the other CharSet-less ones take no string
        /// arguments, so the default changes nothing for them.
        /// </summary>
        [DllImport("PDF_CompApi_32.dll", SetLastError = true)]
        public static extern StatusCode InitializeLibrary();

        [DllImport("PDF_CompApi_32.dll", SetLastError = true)]
        public static extern StatusCode ReleaseLibrary();

        /// <summary>
        /// The four numbers are ref, not out, so they must be initialised before the call and are
        /// marshaled in both directions.
        /// </summary>
        [DllImport("PDF_CompApi_32.dll", SetLastError = true)]
        public static extern StatusCode GetCompressorVersion(ref int Major, ref int Minor, ref int Build, ref int Revision);

        [DllImport("PDF_CompApi_32.dll", SetLastError = true)]
        public static extern StatusCode GetActiveWorkerCount(ref int activeWorkerCount);

        /// <summary>
        /// The config arrives as an opaque pointer that managed code never dereferences; it only
        /// hands it back to DeleteJobConfig, the accessors and CreateJob.
        /// </summary>
        [DllImport("PDF_CompApi_32.dll", SetLastError = true)]
        public static extern StatusCode CreateJobConfigTemplate(out IntPtr pJobConfig);

        [DllImport("PDF_CompApi_32.dll", SetLastError = true)]
        public static extern StatusCode DeleteJobConfig(IntPtr pJobConfig);

        [DllImport("PDF_CompApi_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode LoadJobConfig(out IntPtr jobConfig, string path);

        [DllImport("PDF_CompApi_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode SaveJobConfig(IntPtr jobConfig, string path);

        [DllImport("PDF_CompApi_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode SetLanguageByName(IntPtr jobConfig, string language, int reset);

        [DllImport("PDF_CompApi_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode SetLanguageById(IntPtr jobConfig, int languageId, int reset);

        [DllImport("PDF_CompApi_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode GetLanguageByName(IntPtr jobConfig, string language, out int found);

        [DllImport("PDF_CompApi_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode GetLanguageById(IntPtr jobConfig, int languageId, out int found);

        // Property setters
        [DllImport("PDF_CompApi_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode SetIntProperty(IntPtr jobConfig, string key, int val);

        [DllImport("PDF_CompApi_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode SetInt64Property(IntPtr jobConfig, string key, Int64 val);

        /// <summary>
        /// Boolean values cross as a 32-bit int here and in GetBoolProperty, which avoids choosing
        /// between the 1-byte and 4-byte bool marshaling forms.
        /// </summary>
        [DllImport("PDF_CompApi_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode SetBoolProperty(IntPtr jobConfig, string key, int val);

        [DllImport("PDF_CompApi_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode SetStringProperty(IntPtr jobConfig, string key, string val);

        [DllImport("PDF_CompApi_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode SetPasswd(IntPtr jobConfig, int passType, string val);

        // Barcode configurations
        [DllImport("PDF_CompApi_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode CreateBarcodeProfile(IntPtr jobConfig, out int numBarcodes);

        [DllImport("PDF_CompApi_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode DeleteBarcodeProfile(IntPtr jobConfig, out int numBarcodes);

        [DllImport("PDF_CompApi_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode CreateOcrZone(IntPtr jobConfig, out int numOcrZones);

        [DllImport("PDF_CompApi_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode DeleteOcrZone(IntPtr jobConfig, out int numOcrZones);

        // Property getters
        [DllImport("PDF_CompApi_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode GetIntProperty(IntPtr jobConfig, string key, out int val);

        [DllImport("PDF_CompApi_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode GetInt64Property(IntPtr jobConfig, string key, out Int64 val);

        [DllImport("PDF_CompApi_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode GetBoolProperty(IntPtr jobConfig, string key, out int val);

        /// <summary>
        /// Text read from a config comes back as an out IntPtr rather than a string, as in
        /// GetPasswd and GetJobErrorMessage, so no conversion or freeing is done by the runtime.
        /// </summary>
        [DllImport("PDF_CompApi_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode GetStringProperty(IntPtr jobConfig, string key, out IntPtr val);

        [DllImport("PDF_CompApi_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode GetPasswd(IntPtr jobConfig, int passType, out IntPtr val);

        /// <summary>
        /// The job is named by a 32-bit unsigned ID, not a pointer, and that number is what every
        /// later job call takes.
        /// </summary>
        [DllImport("PDF_CompApi_32.dll", SetLastError = true)]
        public static extern StatusCode CreateJob(IntPtr jobConfig, out UInt32 pJobID);

        [DllImport("PDF_CompApi_32.dll", SetLastError = true)]
        public static extern StatusCode GetJobConfig(out IntPtr jobConfig, UInt32 pJobID);

        /// <summary>
        /// If pCallBack comes from a delegate via Marshal.GetFunctionPointerForDelegate, that
        /// delegate must stay reachable for as long as native code may call it, or the garbage
        /// collector can reclaim it.
        /// </summary>
        [DllImport("PDF_CompApi_32.dll", SetLastError = true)]
        public static extern StatusCode RunJob(UInt32 pJobID, IntPtr pCallBack);

        [DllImport("PDF_CompApi_32.dll", SetLastError = true)]
        public static extern StatusCode BeginJob(UInt32 pJobID, IntPtr pCallBack);

        [DllImport("PDF_CompApi_32.dll", SetLastError = true)]
        public static extern StatusCode AbortJob(UInt32 pJobID);

        [DllImport("PDF_CompApi_32.dll", SetLastError = true)]
        public static extern StatusCode ReleaseJob(UInt32 pJobID);

        [DllImport("PDF_CompApi_32.dll", SetLastError = true)]
        public static extern StatusCode GetJobState(UInt32 pJobID, out int jobState);

        [DllImport("PDF_CompApi_32.dll", SetLastError = true)]
        public static extern StatusCode GetJobErrorMessage(UInt32 pJobID, out IntPtr errorMessagePtr);

        /// <summary>
        /// outputFiles is untyped, so the caller reads count entries from it; no element layout is
        /// fixed by this declaration.
        /// </summary>
        [DllImport("PDF_CompApi_32.dll", SetLastError = true)]
        public static extern StatusCode GetJobOutputFiles(uint pJobID, out IntPtr outputFiles, out int count);

        [DllImport("PDF_CompApi_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode GetLicenseStatus(out int licenseState);

        [DllImport("PDF_CompApi_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode GetLicenseType(out int licenseType);

        [DllImport("PDF_CompApi_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode GetRemainingPages(out ulong pages);

        [DllImport("PDF_CompApi_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern StatusCode GetExpirationDate(out ulong date);

        /// <summary>
        /// Returns void, so unlike the other stubs it yields no StatusCode to check.
        /// </summary>
        [DllImport("PDF_CompApi_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern void EnableDebugLogging(string logpath);
        #endregion APIs
    }
}

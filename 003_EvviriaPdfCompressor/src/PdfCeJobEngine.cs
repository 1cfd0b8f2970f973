/*
 * Runs a job through the native library in a fixed order: initialise it, load the settings file
 * into a config, set four integer properties, create the job, and run it with a progress callback.
 * If the run fails, the job's error text is read and thrown. Each native call goes to the 64-bit
 * or the 32-bit binding, chosen from the process. The finally block releases the job if one was
 * created, and deletes the loaded config whether the run succeeds or fails.
 */
using System;
using System.Runtime.InteropServices;

namespace Evviria.PdfCompressor
{
    /// <summary>
    /// Runs jobs through the native engine, 64-bit or 32-bit as the process is, and raises the
    /// engine's progress messages as JobProgressChanged.
    /// </summary>
    public class PdfCeJobEngine : IPdfCeJobEngine
    {
        /// <summary>
        /// The native side calls back with a core number and a UTF-16 message.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void ProgressCallback(int core, [MarshalAs(UnmanagedType.LPWStr)] string message);

        /// <summary>
        /// Read once, since a process keeps its bitness for its whole life.
        /// </summary>
        private static readonly bool x64 = Environment.Is64BitProcess;

        public event JobProgressChangedHandler JobProgressChanged;

        /// <summary>
        /// Starts at the logical processor count. It is read when a run begins, so a change made
        /// before RunJob applies to that run.
        /// </summary>
        public EngineSettings Settings { get; } = new EngineSettings { useCpu = Environment.ProcessorCount };

        /// <summary>
        /// Runs the job of a settings file with the job data's properties; a failure throws with
        /// the engine's message.
        /// </summary>
        public void RunJob(string settingsFile, JobData jobData)
        {
            Check(x64 ? ApiNativeUnmanaged64.InitializeLibrary() : ApiNativeUnmanaged32.InitializeLibrary(), "InitializeLibrary");
            IntPtr config;
            Check(x64 ? ApiNativeUnmanaged64.LoadJobConfig(out config, settingsFile) : ApiNativeUnmanaged32.LoadJobConfig(out config, settingsFile), "LoadJobConfig " + settingsFile);
            // Zero stands for no job; if CreateJob is never reached, the finally block uses it to
            // skip ReleaseJob.
            uint jobId = 0;
            try
            {
                SetIntProperty(config, "quality", jobData.Properties.quality);
                SetIntProperty(config, "profile", jobData.Properties.profile);
                SetIntProperty(config, "textSens", jobData.Properties.textSens);
                // These four calls override the settings file's values; a failure in any of them
                // skips job creation but still deletes the config.
                SetIntProperty(config, "useCpu", Settings.useCpu);
                Check(x64 ? ApiNativeUnmanaged64.CreateJob(config, out jobId) : ApiNativeUnmanaged32.CreateJob(config, out jobId), "CreateJob");

                // The delegate must stay alive while the engine can call it.
                ProgressCallback callback = (core, message) => JobProgressChanged?.Invoke(new JobProgressEventArgs(core, message));
                var pCallback = Marshal.GetFunctionPointerForDelegate(callback);
                var status = x64 ? ApiNativeUnmanaged64.RunJob(jobId, pCallback) : ApiNativeUnmanaged32.RunJob(jobId, pCallback);
                // Marks the delegate as in use until the native run has returned, so the collector
                // cannot reclaim it while the engine may still call it.
                GC.KeepAlive(callback);
                if (status != StatusCode.Success)
                {
                    IntPtr error;
                    if (x64)
                        ApiNativeUnmanaged64.GetJobErrorMessage(jobId, out error);
                    else
                        ApiNativeUnmanaged32.GetJobErrorMessage(jobId, out error);
                    // The engine's own text becomes the exception message, which Program shows in
                    // its error box.
                    throw new InvalidOperationException(Marshal.PtrToStringUni(error));
                }
            }
            finally
            {
                if (jobId != 0)
                {
                    if (x64) ApiNativeUnmanaged64.ReleaseJob(jobId); else ApiNativeUnmanaged32.ReleaseJob(jobId);
                }
                if (x64) ApiNativeUnmanaged64.DeleteJobConfig(config); else ApiNativeUnmanaged32.DeleteJobConfig(config);
            }
        }

        private static void SetIntProperty(IntPtr config, string key, int value)
        {
            Check(x64 ? ApiNativeUnmanaged64.SetIntProperty(config, key, value) : ApiNativeUnmanaged32.SetIntProperty(config, key, value), "SetIntProperty " + key);
        }

        /// <summary>
        /// For example, a failed CreateJob throws "CreateJob failed: " followed by the status name.
        /// </summary>
        private static void Check(StatusCode status, string call)
        {
            if (status != StatusCode.Success)
                throw new InvalidOperationException(call + " failed: " + status);
        }
    }
}

/*
 * Shows a window with the compression page docked at the top, a compress button at the bottom and
 * the progress view filling the space between. The job runs on a pool thread for the settings file
 * named as the only argument. The page loads its values from a new JobData before the window
 * opens, and writes them back on each click, so every run uses the choices shown at that moment.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Evviria.PdfCompressor.GUI.IntroWizard.Pages;

namespace Evviria.PdfCompressor.GUI
{
    /// <summary>
    /// Shows the compression page and the progress view, and runs the job of the settings file
    /// given on the command line with the page's choices.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            // Anything but one argument prints the usage to standard error and returns exit code 1
            // without opening a window.
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: EvviriaPdfCompressorGUI.exe SETTINGS.dat");
                return 1;
            }
            Application.EnableVisualStyles();
            var engine = new PdfCeJobEngine();
            var jobData = new JobData();
            var page = new CompressionForm { Dock = DockStyle.Top };
            page.UpdateDialogFromJobData(jobData);
            var progressView = new ProgressView { Dock = DockStyle.Fill, Engine = engine };
            var button = new Button { Text = Resources.Strings.CAP_COMPRESS, Dock = DockStyle.Bottom };
            var form = new Form { Text = "Evviria PDF Compressor", ClientSize = new System.Drawing.Size(page.Width, 560) };
            // Docking starts with the control added last, so the page and the button take their
            // edges first and the progress view fills what is left.
            form.Controls.Add(progressView);
            form.Controls.Add(button);
            form.Controls.Add(page);

            button.Click += (sender, e) =>
            {
                page.UpdateJobDataFromDialog(jobData);
                // A second job cannot start while this one runs; the button is enabled again on
                // the UI thread once the job ends.
                button.Enabled = false;
                ThreadPool.QueueUserWorkItem(state =>
                {
                    string error = null;
                    try
                    {
                        engine.RunJob(args[0], jobData);
                    }
                    catch (Exception ex)
                    {
                        error = ex.Message;
                    }
                    // BeginInvoke hands the result to the UI thread, because the button and the
                    // message box must not be touched from a pool thread.
                    form.BeginInvoke(new MethodInvoker(() =>
                    {
                        button.Enabled = true;
                        if (error != null)
                            MessageBox.Show(form, error, form.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }));
                });
            };
            Application.Run(form);
            // Returns 0 once the window closes, whether or not a job failed.
            return 0;
        }
    }
}

/*
 * Runs the job engine on a settings file exported by the legacy-settings converter. The tests
 * check the progress messages raised per core, the files written to the output folder, and the
 * exceptions for a missing input folder or settings file. WriteJob is shared with the GUI tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evviria.Compatibility;
using Evviria.PdfCompressor;
using Xunit;

namespace Evviria.Tests
{
    public class PdfCeJobEngineTests : IDisposable
    {
        private readonly TempFolder temp = new TempFolder();

        public void Dispose()
        {
            temp.Dispose();
        }

        /// <summary>
        /// A minimal page tree holding two page objects. The expected messages report 2 pages for
        /// it, and the written out/a.pdf must equal this exact text.
        /// </summary>
        public const string TwoPagePdf = "%PDF-1.4\n1 0 obj <</Type /Pages /Kids [2 0 R 3 0 R] /Count 2>> endobj\n" +
            "2 0 obj <</Type /Page /Parent 1 0 R>> endobj\n3 0 obj <</Type/Page /Parent 1 0 R>> endobj\n%%EOF\n";

        /// <summary>
        /// Exports the job of a legacy command whose input is a folder of a two-page PDF and an
        /// image, and returns the settings file.
        /// </summary>
        public static string WriteJob(TempFolder temp, string input)
        {
            // The input folder is always in, while the command points at the folder named by
            // input, so passing "missing" gives a job whose input folder does not exist.
            temp.Write("in/a.pdf", TwoPagePdf);
            temp.Write("in/b.tif", "II*\0");
            Directory.CreateDirectory(Path.Combine(temp.Root, "out"));
            var converter = new SettingsConverter();
            // With -dir the input is treated as a folder, so each file in it becomes one piece of
            // work. The job is named Job.
            converter.ImportCVBatchSettings("cvcompress.exe -in \"" + Path.Combine(temp.Root, input) + "\" -dir -out \"" + Path.Combine(temp.Root, "out") + "\"", "Job");
            var settings = Path.Combine(temp.Root, "job.dat");
            converter.ExportEvviriaSettings(settings, true);
            return settings;
        }

        [Fact]
        public void JobOfASettingsFileReportsEachFileOnItsCoreAndWritesTheOutput()
        {
            var engine = new PdfCeJobEngine();
            engine.Settings.useCpu = 2;
            var events = new List<Tuple<int, string>>();
            // Each event records the core index and the raw message.
            engine.JobProgressChanged += e => events.Add(Tuple.Create(e.Core, e.Message));

            // a.pdf runs on core 0 and b.tif on core 1.
            engine.RunJob(WriteJob(temp, "in"), new JobData());

            var a = Path.Combine(temp.Root, "in", "a.pdf");
            var b = Path.Combine(temp.Root, "in", "b.tif");
            var expected = new[]
            {
                Tuple.Create(0, "0|0|0|Job|" + a), Tuple.Create(0, "1|2|1|Job|" + a), Tuple.Create(0, "1|2|2|Job|" + a), Tuple.Create(0, "2|2|100|Job|" + a),
                Tuple.Create(1, "0|0|0|Job|" + b), Tuple.Create(1, "1|1|1|Job|" + b), Tuple.Create(1, "2|1|100|Job|" + b),
                Tuple.Create(0, ""), Tuple.Create(1, ""),
            };
            // Each message starts with the job id, the same for the whole job.
            var jobIds = events.Where(e => e.Item2.Length > 0).Select(e => e.Item2.Split('\x01')[0]).Distinct();
            Assert.Single(jobIds);
            // Messages are split on \x01, the job id is dropped, and the other fields are joined
            // with | for comparison. An empty message ends each core after the job.
            Assert.Equal(expected, events.Select(e => Tuple.Create(e.Item1, String.Join("|", e.Item2.Split('\x01').Skip(1)))));
            Assert.Equal(TwoPagePdf, File.ReadAllText(Path.Combine(temp.Root, "out", "a.pdf")));
            Assert.True(File.Exists(Path.Combine(temp.Root, "out", "b.pdf")));
        }

        [Fact]
        public void FailedJobEndsInTheEngineError()
        {
            var engine = new PdfCeJobEngine();
            var missing = Path.Combine(temp.Root, "missing");
            // A job whose input folder is missing raises InvalidOperationException naming that
            // folder.
            var error = Assert.Throws<InvalidOperationException>(() => engine.RunJob(WriteJob(temp, "missing"), new JobData()));
            Assert.Equal("Input folder not found: " + missing, error.Message);

            // A settings file that does not exist raises an InvalidOperationException whose
            // message carries the FileNotFound status name.
            error = Assert.Throws<InvalidOperationException>(() => engine.RunJob(Path.Combine(temp.Root, "none.dat"), new JobData()));
            Assert.Contains(StatusCode.FileNotFound.ToString(), error.Message);
        }
    }
}

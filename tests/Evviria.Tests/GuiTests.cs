/*
 * Drives the compression wizard page and the progress view inside a shown Form. The compression
 * page is loaded from a JobData and checked for its captions, its checked button and its quality
 * label, then written back into a fresh JobData. The progress view is attached to an engine, and
 * its rows and bars are sampled from a handler subscribed after the view's own. Each test gets its
 * own temp folder and form, and both are disposed after the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Evviria.PdfCompressor;
using Evviria.PdfCompressor.GUI;
using Evviria.PdfCompressor.GUI.IntroWizard.Pages;
using Evviria.PdfCompressor.GUI.Resources;
using Xunit;

namespace Evviria.Tests
{
    public class GuiTests : IDisposable
    {
        private readonly TempFolder temp = new TempFolder();
        private readonly Form form = new Form();

        public void Dispose()
        {
            form.Dispose();
            temp.Dispose();
        }

        /// <summary>
        /// The page is hosted in a shown form, so its controls are laid out and visible as they
        /// would be in the wizard.
        /// </summary>
        private CompressionForm ShowPage()
        {
            var page = new CompressionForm();
            form.Controls.Add(page);
            form.Show();
            return page;
        }

        /// <summary>
        /// The search is recursive, and Single throws when the name is missing or found twice, so a
        /// renamed or duplicated control fails the test here.
        /// </summary>
        private static T Find<T>(Control page, string name) where T : Control
        {
            return (T)page.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Flattens the control tree depth-first, with each parent listed before its children.
        /// </summary>
        private static IEnumerable<Control> AllControls(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));
        }

        [Fact]
        public void CompressionPageShowsAndSavesTheJobsQualityAndDocumentClass()
        {
            var page = ShowPage();
            var jobData = new JobData();
            jobData.Properties.quality = 3;
            jobData.Properties.profile = (int)ProfileID.PROFILE_MINIMUM_SIZE;
            page.UpdateDialogFromJobData(jobData);

            Assert.Equal(Strings.CAP_WIZARD_COMPRESSION, page.Title);
            Assert.Contains(AllControls(page), c => c.Text == Strings.CAP_WIZARD_COMPRESSION);
            Assert.Equal(Strings.CAP_GRP_DOCUMENT_CLASS, Find<GroupBox>(page, "groupBoxDocumentClass").Text);
            // Any text still starting with CAP_ is a caption key that was never turned into
            // display text.
            Assert.DoesNotContain(AllControls(page), c => c.Text.StartsWith("CAP_"));
            Assert.Contains("Document class", Find<RichTextBox>(page, "richTextBoxInstructions").Text);
            // A minimum-size profile is shown on the standard MRC button, and quality 3 is shown
            // as "[3]".
            Assert.True(Find<RadioButton>(page, "radioButtonMrcStandard").Checked);
            Assert.Equal("[3]", Find<Label>(page, "labelQualityValue").Text);

            Find<TrackBar>(page, "trackBarQuality").Value = 8;
            var saved = new JobData();
            page.UpdateJobDataFromDialog(saved);
            Assert.Equal(8, saved.Properties.quality);
            // Saving writes the minimum-size profile back as standard quality, with the moved
            // quality value of 8 and a text sensitivity of 60.
            Assert.Equal((int)ProfileID.PROFILE_STANDARD_QUALITY, saved.Properties.profile);
            Assert.Equal(60, saved.Properties.textSens);
        }

        /// <summary>
        /// Photo at quality 11 shows the lossless caption instead of "[11]", while photo at 10
        /// shows "[10]". Black and white disables the quality track bar and its label.
        /// </summary>
        [Theory]
        [InlineData(ProfileID.PROFILE_STANDARD_QUALITY, 11, "radioButtonMrcStandard", "[11]", true)]
        [InlineData(ProfileID.PROFILE_STANDARD_SIZE, 6, "radioButtonMrcStandard", "[6]", true)]
        [InlineData(ProfileID.PROFILE_PHOTO, 11, "radioButtonPhoto", "CAP_LOSSLESS", true)]
        [InlineData(ProfileID.PROFILE_PHOTO, 10, "radioButtonPhoto", "[10]", true)]
        [InlineData(ProfileID.PROFILE_BW, 4, "radioButtonBW", "[4]", false)]
        public void DocumentClassSelectsItsButtonQualityLabelAndControls(ProfileID profile, int quality, string button, string label, bool qualityEnabled)
        {
            var page = ShowPage();
            var jobData = new JobData();
            jobData.Properties.quality = quality;
            jobData.Properties.profile = (int)profile;
            page.UpdateDialogFromJobData(jobData);

            Assert.True(Find<RadioButton>(page, button).Checked);
            // The expected text goes through the same caption lookup, so the key CAP_LOSSLESS is
            // compared as its display text.
            Assert.Equal(Common.Utilities.UI.CaptionManager.GetCaption(label), Find<Label>(page, "labelQualityValue").Text);
            Assert.Equal(qualityEnabled, Find<TrackBar>(page, "trackBarQuality").Enabled);
            Assert.Equal(qualityEnabled, Find<Label>(page, "labelLow").Enabled);

            var saved = new JobData();
            page.UpdateJobDataFromDialog(saved);
            // The standard-size profile is saved back as standard quality. Every other profile is
            // saved unchanged.
            var written = profile == ProfileID.PROFILE_STANDARD_SIZE ? ProfileID.PROFILE_STANDARD_QUALITY : profile;
            Assert.Equal((int)written, saved.Properties.profile);
        }

        [Fact]
        public void ProgressViewShowsTheEnginesProgressPerCore()
        {
            var engine = new PdfCeJobEngine();
            // Two cores give the view two rows, one per core.
            engine.Settings.useCpu = 2;
            var view = new ProgressView { Dock = DockStyle.Fill, Engine = engine };
            form.Controls.Add(view);
            form.Show();
            Assert.Equal(2, view.Items.Count);

            // Seen right after the view has handled each message.
            var rows = new List<string>();
            engine.JobProgressChanged += e =>
            {
                var item = view.Items[e.Core];
                // Each row has its own progress bar, found by matching the bar's top to the row's
                // top.
                var bar = view.Controls.OfType<ProgressBar>().Single(p => p.Top == item.Bounds.Top);
                rows.Add(String.Join("|", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text)) + "|" + bar.Value + "/" + bar.Maximum);
            };
            var settings = PdfCeJobEngineTests.WriteJob(temp, "in");
            engine.RunJob(settings, new JobData());

            var a = Path.Combine(temp.Root, "in", "a.pdf");
            var b = Path.Combine(temp.Root, "in", "b.tif");
            // Rows read number, an empty column, job name, message and file, then bar
            // value/maximum. In these rows page n of N shows 2n-1 out of 2N, so page 2 of 2 is
            // 3/4. The save fills the bar to 100/100. The last two rows are the cores cleared
            // after the job.
            Assert.Equal(new[]
            {
                "# 1||Job|Starting|" + a + "|0/100",
                "# 1||Job|Reading page 1 of 2|" + a + "|1/4",
                "# 1||Job|Reading page 2 of 2|" + a + "|3/4",
                "# 1||Job|Saving PDF: 100% (2 pages)|" + a + "|100/100",
                "# 2||Job|Starting|" + b + "|0/100",
                "# 2||Job|Reading page 1 of 1|" + b + "|1/2",
                "# 2||Job|Saving PDF: 100% (1 pages)|" + b + "|100/100",
                "# 1||||" + "|0/100",
                "# 2||||" + "|0/100",
            }, rows);

            // A second run with three cores rebuilds the view to three rows and three bars.
            engine.Settings.useCpu = 3;
            rows.Clear();
            engine.RunJob(settings, new JobData());
            Assert.Equal(3, view.Items.Count);
            Assert.Equal(3, view.Controls.OfType<ProgressBar>().Count());
        }
    }
}

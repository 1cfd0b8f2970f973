using System;
using System.Windows.Forms;

namespace Evviria.PdfCompressor.GUI.Wizards
{
    /// <summary>
    /// The base of the intro wizard's pages: a title at the top, and the exchange of the page's
    /// values with the job data. The designer texts of a page are caption keys, shown as their
    /// captions when the page loads.
    /// </summary>
    public class BaseIntroWizardPage : UserControl
    {
        protected Label labelTitle;

        public BaseIntroWizardPage()
        {
            labelTitle = new Label
            {
                Location = new System.Drawing.Point(0, 0),
                Font = new System.Drawing.Font(Font.FontFamily, 12F, System.Drawing.FontStyle.Bold),
                Padding = new Padding(8, 6, 0, 0)
            };
            Controls.Add(labelTitle);
        }

        public string Title
        {
            get { return labelTitle.Text; }
            set { labelTitle.Text = value; }
        }

        public virtual void UpdateDialogFromJobData(JobData jobData)
        {
        }

        public virtual void UpdateJobDataFromDialog(JobData jobData)
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            ShowCaptions(this);
            base.OnLoad(e);
        }

        private static void ShowCaptions(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                var caption = Common.Utilities.UI.CaptionManager.GetCaption(control.Text);
                if (caption != control.Text)
                    control.Text = caption;
                ShowCaptions(control);
            }
        }
    }
}

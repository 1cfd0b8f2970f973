/*
 * Shows a wizard page where the user picks a document class (standard, photo or black-and-white)
 * and a quality level from 1 to 11, and copies both to and from a job's properties. The wizard
 * fills the controls with UpdateDialogFromJobData and reads them back with
 * UpdateJobDataFromDialog. A shared radio-button handler and the track bar handlers keep the
 * quality label and the enabled state of the quality controls in step with the current choice.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using Evviria.PdfCompressor;
using Evviria.PdfCompressor.GUI.Resources;

namespace Evviria.PdfCompressor.GUI.IntroWizard.Pages
{
    public class CompressionForm : Evviria.PdfCompressor.GUI.Wizards.BaseIntroWizardPage
    {
        public CompressionForm()
        {
            InitializeComponent();
            Title = Strings.CAP_WIZARD_COMPRESSION;
            this.richTextBoxInstructions.Rtf = RtfFiles.wizard_compression;
        }

        public override void UpdateDialogFromJobData(JobData jobData)
        {
            JobProperties properties = jobData.Properties;
            // A quality outside the bar's 1 to 11 range makes the TrackBar setter throw
            // ArgumentOutOfRangeException; the ValueChanged handler runs here while the radio
            // buttons still show the old class.
            trackBarQuality.Value = properties.quality;

            switch (properties.profile)
            {
            case (int)ProfileID.PROFILE_STANDARD_QUALITY:
            case (int)ProfileID.PROFILE_STANDARD_SIZE:
            case (int)ProfileID.PROFILE_MINIMUM_SIZE:
                radioButtonMrcStandard.Checked = true;
                break;
            case (int)ProfileID.PROFILE_PHOTO:
                radioButtonPhoto.Checked = true;
                break;
            case (int)ProfileID.PROFILE_BW:
                radioButtonBW.Checked = true;
                break;
            }

            // Called directly because a button's CheckedChanged does not fire when it was already
            // checked, so the label and enabled state would otherwise stay stale.
            radioButtonDocumentClass_CheckedChanged(null, null);
        }


        public override void UpdateJobDataFromDialog(JobData jobData)
        {
            JobProperties properties = jobData.Properties;
            properties.quality = trackBarQuality.Value;
            // The standard button always saves PROFILE_STANDARD_QUALITY, so a job loaded with the
            // size or minimum-size profile comes back as standard quality; with no button checked
            // the profile is left unchanged.
            if (radioButtonMrcStandard.Checked)
            {
                properties.profile = (int)ProfileID.PROFILE_STANDARD_QUALITY;
            }
            else if (radioButtonPhoto.Checked)
            {
                properties.profile = (int)ProfileID.PROFILE_PHOTO;
            }
            else if (radioButtonBW.Checked)
            {
                properties.profile = (int)ProfileID.PROFILE_BW;
            }
            properties.textSens = _textSens;
        }

        /// <summary>
        /// Written only by the document-class handler, which sets it to 60 for every class, and
        /// copied to the job on save.
        /// </summary>
        private int _textSens;

        /// <summary>
        /// Runs both for the button being unchecked and for the one being checked, so one click
        /// calls it twice; black-and-white disables the quality label, value, bar and low and high
        /// captions.
        /// </summary>
        private void radioButtonDocumentClass_CheckedChanged(object sender, EventArgs e)
        {
            _textSens = 60;
            bool qualityEnabled = true;

            if (radioButtonBW.Checked)
                qualityEnabled = false;

            UpdateQualityLabel();
            labelQuality.Enabled = labelQualityValue.Enabled = labelLow.Enabled = trackBarQuality.Enabled = labelHigh.Enabled = qualityEnabled;
        }

        private void trackBarQuality_Scroll(object sender, EventArgs e)
        {
            UpdateQualityLabel();
        }

        private void trackBarQuality_ValueChanged(object sender, EventArgs e)
        {
            UpdateQualityLabel();
        }

        private void trackBarQuality_MouseDown(object sender, MouseEventArgs e)
        {
            //All of this stuff because on mouse-click Trackbar does not change its value (feature)
            // Example: a click at X=159 on a 318-wide bar gives 0.5 of the range of 10, which is
            // 5, so the value becomes 6. The result is capped at Maximum.
            double steps = (e.X * 1.0) / trackBarQuality.Width * (trackBarQuality.Maximum - trackBarQuality.Minimum);
            // Convert.ToInt32 rounds ties to even, so 4.5 gives 4 and a value of 5; a click at X=0
            // gives the Minimum of 1, so only the upper end needs a cap.
            int value = Convert.ToInt32(steps) + 1;
            trackBarQuality.Value = (value > trackBarQuality.Maximum) ? trackBarQuality.Maximum : value;
        }

        private void UpdateQualityLabel()
        {
            // Only the photo class at the top value 11 reads as lossless; anything else shows the
            // number in brackets, such as [6].
            if (trackBarQuality.Value == trackBarQuality.Maximum && radioButtonPhoto.Checked)
            {
                labelQualityValue.Text = Strings.CAP_LOSSLESS;
            }
            else
            {
                labelQualityValue.Text = String.Format("[{0}]", trackBarQuality.Value);
            }
        }

        #region Designer-generated
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelQuality = new System.Windows.Forms.Label();
            this.labelInfoBW = new System.Windows.Forms.Label();
            this.labelInfoPhoto = new System.Windows.Forms.Label();
            this.groupBoxDocumentClass = new System.Windows.Forms.GroupBox();
            this.radioButtonBW = new System.Windows.Forms.RadioButton();
            this.radioButtonPhoto = new System.Windows.Forms.RadioButton();
            this.radioButtonMrcStandard = new System.Windows.Forms.RadioButton();
            this.labelInfoStandard = new System.Windows.Forms.Label();
            this.trackBarQuality = new System.Windows.Forms.TrackBar();
            this.labelLow = new System.Windows.Forms.Label();
            this.labelHigh = new System.Windows.Forms.Label();
            this.labelQualityValue = new System.Windows.Forms.Label();
            this.richTextBoxInstructions = new System.Windows.Forms.RichTextBox();
            this.labelSep = new System.Windows.Forms.Label();
            this.groupBoxDocumentClass.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarQuality)).BeginInit();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.Size = new System.Drawing.Size(450, 35);
            // 
            // labelQuality
            // 
            this.labelQuality.AutoSize = true;
            this.labelQuality.BackColor = System.Drawing.SystemColors.Control;
            this.labelQuality.Location = new System.Drawing.Point(12, 38);
            this.labelQuality.Name = "labelQuality";
            this.labelQuality.Size = new System.Drawing.Size(80, 13);
            this.labelQuality.TabIndex = 6;
            this.labelQuality.Text = "CAP_QUALITY";
            // 
            // labelInfoBW
            // 
            this.labelInfoBW.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                                                                             | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInfoBW.Location = new System.Drawing.Point(101, 97);
            this.labelInfoBW.Name = "labelInfoBW";
            this.labelInfoBW.Size = new System.Drawing.Size(319, 33);
            this.labelInfoBW.TabIndex = 7;
            this.labelInfoBW.Text = "CAP_INFO_DOC_CLASS_BW";
            // 
            // labelInfoPhoto
            // 
            this.labelInfoPhoto.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                                                                               | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInfoPhoto.Location = new System.Drawing.Point(101, 61);
            this.labelInfoPhoto.Name = "labelInfoPhoto";
            this.labelInfoPhoto.Size = new System.Drawing.Size(319, 33);
            this.labelInfoPhoto.TabIndex = 5;
            this.labelInfoPhoto.Text = "CAP_INFO_DOC_CLASS_PHOTO";
            // 
            // groupBoxDocumentClass
            // 
            this.groupBoxDocumentClass.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                                                                                      | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxDocumentClass.BackColor = System.Drawing.SystemColors.Control;
            this.groupBoxDocumentClass.Controls.Add(this.labelInfoBW);
            this.groupBoxDocumentClass.Controls.Add(this.labelInfoPhoto);
            this.groupBoxDocumentClass.Controls.Add(this.radioButtonBW);
            this.groupBoxDocumentClass.Controls.Add(this.radioButtonPhoto);
            this.groupBoxDocumentClass.Controls.Add(this.radioButtonMrcStandard);
            this.groupBoxDocumentClass.Controls.Add(this.labelInfoStandard);
            this.groupBoxDocumentClass.Location = new System.Drawing.Point(12, 101);
            this.groupBoxDocumentClass.Name = "groupBoxDocumentClass";
            this.groupBoxDocumentClass.Size = new System.Drawing.Size(426, 142);
            this.groupBoxDocumentClass.TabIndex = 10;
            this.groupBoxDocumentClass.TabStop = false;
            this.groupBoxDocumentClass.Text = "CAP_GRP_DOCUMENT_CLASS";
            // 
            // radioButtonBW
            // 
            this.radioButtonBW.AutoSize = true;
            this.radioButtonBW.Location = new System.Drawing.Point(6, 97);
            this.radioButtonBW.Name = "radioButtonBW";
            this.radioButtonBW.Size = new System.Drawing.Size(157, 17);
            this.radioButtonBW.TabIndex = 6;
            this.radioButtonBW.TabStop = true;
            this.radioButtonBW.Text = "CAP_BLACK_AND_WHITE";
            this.radioButtonBW.UseVisualStyleBackColor = true;
            this.radioButtonBW.CheckedChanged += new System.EventHandler(this.radioButtonDocumentClass_CheckedChanged);
            // 
            // radioButtonPhoto
            // 
            this.radioButtonPhoto.AutoSize = true;
            this.radioButtonPhoto.Location = new System.Drawing.Point(6, 61);
            this.radioButtonPhoto.Name = "radioButtonPhoto";
            this.radioButtonPhoto.Size = new System.Drawing.Size(90, 17);
            this.radioButtonPhoto.TabIndex = 4;
            this.radioButtonPhoto.TabStop = true;
            this.radioButtonPhoto.Text = "CAP_PHOTO";
            this.radioButtonPhoto.UseVisualStyleBackColor = true;
            this.radioButtonPhoto.CheckedChanged += new System.EventHandler(this.radioButtonDocumentClass_CheckedChanged);
            // 
            // radioButtonMrcStandard
            // 
            this.radioButtonMrcStandard.AutoSize = true;
            this.radioButtonMrcStandard.Location = new System.Drawing.Point(6, 25);
            this.radioButtonMrcStandard.Name = "radioButtonMrcStandard";
            this.radioButtonMrcStandard.Size = new System.Drawing.Size(76, 17);
            this.radioButtonMrcStandard.TabIndex = 0;
            this.radioButtonMrcStandard.TabStop = true;
            this.radioButtonMrcStandard.Text = "CAP_MRC";
            this.radioButtonMrcStandard.UseVisualStyleBackColor = true;
            this.radioButtonMrcStandard.CheckedChanged += new System.EventHandler(this.radioButtonDocumentClass_CheckedChanged);
            // 
            // labelInfoStandard
            // 
            this.labelInfoStandard.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                                                                                  | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInfoStandard.Location = new System.Drawing.Point(101, 25);
            this.labelInfoStandard.Name = "labelInfoStandard";
            this.labelInfoStandard.Size = new System.Drawing.Size(319, 32);
            this.labelInfoStandard.TabIndex = 1;
            this.labelInfoStandard.Text = "CAP_INFO_DOC_CLASS_STANDARD";
            // 
            // trackBarQuality
            // 
            this.trackBarQuality.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                                                                                | System.Windows.Forms.AnchorStyles.Right)));
            this.trackBarQuality.BackColor = System.Drawing.SystemColors.Control;
            this.trackBarQuality.Location = new System.Drawing.Point(114, 36);
            this.trackBarQuality.Maximum = 11;
            this.trackBarQuality.Minimum = 1;
            this.trackBarQuality.Name = "trackBarQuality";
            this.trackBarQuality.Size = new System.Drawing.Size(318, 45);
            this.trackBarQuality.TabIndex = 8;
            this.trackBarQuality.Value = 6;
            this.trackBarQuality.SmallChange = 0;
            this.trackBarQuality.LargeChange = 0;
            this.trackBarQuality.Scroll += new System.EventHandler(this.trackBarQuality_Scroll);
            this.trackBarQuality.ValueChanged += new System.EventHandler(this.trackBarQuality_ValueChanged);
            this.trackBarQuality.MouseDown += new System.Windows.Forms.MouseEventHandler(this.trackBarQuality_MouseDown);
            // 
            // labelLow
            // 
            this.labelLow.BackColor = System.Drawing.SystemColors.Control;
            this.labelLow.Location = new System.Drawing.Point(89, 68);
            this.labelLow.Name = "labelLow";
            this.labelLow.Size = new System.Drawing.Size(72, 13);
            this.labelLow.TabIndex = 7;
            this.labelLow.Text = "CAP_LOW";
            this.labelLow.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelHigh
            // 
            this.labelHigh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelHigh.AutoSize = true;
            this.labelHigh.BackColor = System.Drawing.SystemColors.Control;
            this.labelHigh.Location = new System.Drawing.Point(386, 61);
            this.labelHigh.Name = "labelHigh";
            this.labelHigh.Size = new System.Drawing.Size(61, 13);
            this.labelHigh.TabIndex = 9;
            this.labelHigh.Text = "CAP_HIGH";
            // 
            // labelQualityValue
            // 
            this.labelQualityValue.AutoSize = true;
            this.labelQualityValue.Location = new System.Drawing.Point(89, 38);
            this.labelQualityValue.Name = "labelQualityValue";
            this.labelQualityValue.Size = new System.Drawing.Size(19, 13);
            this.labelQualityValue.TabIndex = 11;
            this.labelQualityValue.Text = "[6]";
            this.labelQualityValue.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // richTextBoxInstructions
            // 
            this.richTextBoxInstructions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                                                                                          | System.Windows.Forms.AnchorStyles.Right))));
            this.richTextBoxInstructions.BackColor = System.Drawing.SystemColors.Control;
            this.richTextBoxInstructions.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBoxInstructions.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
                                                                        ((byte)(0)));
            this.richTextBoxInstructions.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.richTextBoxInstructions.Location = new System.Drawing.Point(12, 266);
            this.richTextBoxInstructions.Name = "richTextBoxInstructions";
            this.richTextBoxInstructions.ReadOnly = true;
            this.richTextBoxInstructions.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.richTextBoxInstructions.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.richTextBoxInstructions.Size = new System.Drawing.Size(426, 82);
            this.richTextBoxInstructions.TabIndex = 22;
            this.richTextBoxInstructions.Text = "Introduction Text";
            // 
            // labelSep
            // 
            this.labelSep.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                                                                          | System.Windows.Forms.AnchorStyles.Right))));
            this.labelSep.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelSep.Location = new System.Drawing.Point(2, 256);
            this.labelSep.Name = "labelSep";
            this.labelSep.Size = new System.Drawing.Size(448, 3);
            this.labelSep.TabIndex = 21;
            this.labelSep.Text = "label1";
            // 
            // CompressionForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(450, 360);
            this.Controls.Add(this.richTextBoxInstructions);
            this.Controls.Add(this.labelSep);
            this.Controls.Add(this.labelLow);
            this.Controls.Add(this.labelHigh);
            this.Controls.Add(this.labelQualityValue);
            this.Controls.Add(this.labelQuality);
            this.Controls.Add(this.groupBoxDocumentClass);
            this.Controls.Add(this.trackBarQuality);
            this.Name = "CompressionForm";
            this.Text = "InputOutputForm";
            this.Controls.SetChildIndex(this.labelTitle, 0);
            this.Controls.SetChildIndex(this.trackBarQuality, 0);
            this.Controls.SetChildIndex(this.groupBoxDocumentClass, 0);
            this.Controls.SetChildIndex(this.labelQuality, 0);
            this.Controls.SetChildIndex(this.labelQualityValue, 0);
            this.Controls.SetChildIndex(this.labelHigh, 0);
            this.Controls.SetChildIndex(this.labelLow, 0);
            this.Controls.SetChildIndex(this.labelSep, 0);
            this.Controls.SetChildIndex(this.richTextBoxInstructions, 0);
            this.groupBoxDocumentClass.ResumeLayout(false);
            this.groupBoxDocumentClass.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarQuality)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelQuality;
        private System.Windows.Forms.Label labelInfoBW;
        private System.Windows.Forms.Label labelInfoPhoto;
        private System.Windows.Forms.GroupBox groupBoxDocumentClass;
        private System.Windows.Forms.RadioButton radioButtonBW;
        private System.Windows.Forms.RadioButton radioButtonPhoto;
        private System.Windows.Forms.RadioButton radioButtonMrcStandard;
        private System.Windows.Forms.Label labelInfoStandard;
        private System.Windows.Forms.TrackBar trackBarQuality;
        private System.Windows.Forms.Label labelLow;
        private System.Windows.Forms.Label labelHigh;
        private System.Windows.Forms.Label labelQualityValue;
        private System.Windows.Forms.RichTextBox richTextBoxInstructions;
        private System.Windows.Forms.Label labelSep;
    }
}

/*
 * Shows one list row per CPU core the job engine uses, each with an embedded progress bar, and
 * updates the rows from the engine's progress events. Assigning Engine subscribes to
 * JobProgressChanged and builds the rows; each event is marshalled to the UI thread and handed to
 * UpdateView. UpdateView parses the message into JobProgressInfo and fills the entry, status and
 * document columns and that core's bar, under a lock that also guards the per-core arrays. The
 * rows are rebuilt whenever the engine's CPU count no longer matches them.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using System.Threading;

namespace Evviria.PdfCompressor.GUI
{
    public class ProgressView : Evviria.PdfCompressor.GUI.ListViewEx
    {
        public ProgressView()
        {
            this.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.Sorting = SortOrder.None;
            this.View = View.Details;
            this.GotFocus += new EventHandler(ProgressView_GotFocus);
            // Columns are fixed by index: the progress bar sits in column 1, and UpdateView writes
            // the entry to column 2, the status to 3 and the document to 4.
            this.Columns.Add(new System.Windows.Forms.ColumnHeader() { Text = Evviria.PdfCompressor.GUI.Resources.Strings.CAP_CORE, Width = 35 });
            this.Columns.Add(new System.Windows.Forms.ColumnHeader() { Text = Evviria.PdfCompressor.GUI.Resources.Strings.CAP_PROGRESS, Width = 140 });
            this.Columns.Add(new System.Windows.Forms.ColumnHeader() { Text = Evviria.PdfCompressor.GUI.Resources.Strings.CAP_ENTRY, Width = 100 });
            this.Columns.Add(new System.Windows.Forms.ColumnHeader() { Text = Evviria.PdfCompressor.GUI.Resources.Strings.CAP_STATUS, Width = 140 });
            this.Columns.Add(new System.Windows.Forms.ColumnHeader() { Text = Evviria.PdfCompressor.GUI.Resources.Strings.CAP_CURRENT_DOCUMENT, Width = 100 });
            _refreshTimer = new System.Threading.Timer(delegate(object state)
            {
            }, null, 0, 1000);
            // Stops the timer's callbacks once the window handle is gone.
            this.HandleDestroyed += (sender, e) => { _refreshTimer.Change(Timeout.Infinite, Timeout.Infinite); };
        }

        public IPdfCeJobEngine Engine
        {
            set
            {
                // The handler is detached from the previous engine so a swapped-out engine no
                // longer updates this view, and the same engine assigned again is not handled twice.
                if (_engine != null)
                {
                    // A new delegate instance removes the earlier one because delegates compare
                    // equal by target and method.
                    _engine.JobProgressChanged -= new JobProgressChangedHandler(_engine_JobProgressChanged);
                }
                _engine = value;
                if (_engine != null)
                {
                    _engine.JobProgressChanged += new JobProgressChangedHandler(_engine_JobProgressChanged);
                    UpdateUsedCpus();
                }
            }
        }

        /// <summary>
        /// Needs an engine to be set. With useCpu 2 the rows read "# 1" and "# 2" and row i gets
        /// bar i in column 1; with 0 no rows are made.
        /// </summary>
        private void UpdateUsedCpus()
        {
            this.Items.Clear();
            _progressStrings = new string[_engine.Settings.useCpu];
            _progressBars = new ProgressBar[_engine.Settings.useCpu];
            for (uint i = 0; i < _engine.Settings.useCpu; i++)
            {
                this.Items.Add(new ListViewItem(new String[] { "# " + (i + 1), "", "", "", "" }));
                _progressBars[i] = new ProgressBar() { Style = ProgressBarStyle.Continuous, Minimum = 0 };
                this.AddEmbeddedControl(_progressBars[i], 1, (int)i);
            }
        }

        /// <summary>
        /// The last column takes the width left after the others: at a client width of 600 the four
        /// fixed columns use 415, leaving 185 for the document column.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            int width = this.ClientSize.Width;
            for (int i = 0; i < this.Columns.Count - 1; i++)
                width -= this.Columns[i].Width;
            this.Columns[this.Columns.Count - 1].Width = width;
            base.OnResize(e);
        }


        /// <summary>
        /// Progress events may come from another thread; Invoke runs UpdateView on the UI thread
        /// and blocks the caller until it finishes.
        /// </summary>
        private void _engine_JobProgressChanged(JobProgressEventArgs progressEventArgs)
        {
            if (this.InvokeRequired)
                this.Invoke(new Action(delegate { UpdateView(progressEventArgs); }));
            else
                UpdateView(progressEventArgs);
        }

        /// <summary>
        /// GetNextControl with forward false gives the previous control in tab order, so when one
        /// exists focus moves back to it instead of staying on the list.
        /// </summary>
        private void ProgressView_GotFocus(object sender, EventArgs e)
        {
            if (Parent.GetNextControl(this, false) != null)
                Parent.GetNextControl(this, false).Focus();
        }

        /// <summary>
        /// BeginUpdate and SuspendLayout are undone in finally, so every early return still
        /// repaints.
        /// </summary>
        private void UpdateView(JobProgressEventArgs progressEventArgs)
        {
            this.SuspendLayout();
            this.BeginUpdate();
            try
            {
                lock (_theLock)
                {
                    // When the CPU setting has changed the rows are rebuilt and this message is
                    // dropped; its core shows data again only from the next event.
                    if (_progressBars.Length != _engine.Settings.useCpu)
                    {
                        UpdateUsedCpus();
                        return;
                    }

                    // A message equal to the last one for this core changes nothing in the row.
                    if (progressEventArgs.Message == _progressStrings[progressEventArgs.Core])
                        return;

                    _progressStrings[progressEventArgs.Core] = progressEventArgs.Message;

                    int core = progressEventArgs.Core;
                    var item = this.Items[core];
                    item.SubItems[2].Text = progressEventArgs.Message;

                    // An empty message clears the entry, status and document columns and empties
                    // the bar, leaving only the core label.
                    if (String.IsNullOrEmpty(progressEventArgs.Message))
                    {
                        for (int i = 2; i < item.SubItems.Count; i++)
                            item.SubItems[i].Text = string.Empty;

                        _progressBars[core].Value = 0;
                        return;
                    }

                    var progressInfo = new JobProgressInfo(progressEventArgs.Message);
                    item.SubItems[2].Text = progressInfo.JobEntry;
                    item.SubItems[4].Text = progressInfo.File;

                    switch (progressInfo.Type)
                    {
                        case 0: // Start file
                            _progressBars[core].Value = 0;
                            item.SubItems[3].Text = Common.Utilities.UI.CaptionManager.GetCaption("MSG_PROGRESS_START");
                            break;

                        case 1: // Pages reading
                            // Each page gets two bar steps and the bar stops halfway through the
                            // current one: page 3 of 10 gives Maximum 20 and Value 5.
                            _progressBars[core].Maximum = (int)progressInfo.NumPages * 2;
                            _progressBars[core].Value = (int)progressInfo.Count * 2 - 1;
                            string cap = Common.Utilities.UI.CaptionManager.GetCaption("MSG_PROGRESS_PAGE");
                            item.SubItems[3].Text = string.Format(cap, progressInfo.Count, progressInfo.NumPages);
                            break;

                        case 4: // OCR
                            _progressBars[core].Maximum = (int)progressInfo.NumPages * 2;
                            _progressBars[core].Value = (int)progressInfo.Count * 2 - 1;
                            cap = Common.Utilities.UI.CaptionManager.GetCaption("MSG_PROGRESS_OCR");
                            item.SubItems[3].Text = string.Format(cap, progressInfo.Count, progressInfo.NumPages);
                            break;

                        case 2: // PDF saving
                            // Here Count is a percentage against a fixed Maximum of 100.
                            _progressBars[core].Maximum = 100;
                            _progressBars[core].Value = (int)progressInfo.Count;
                            cap = Common.Utilities.UI.CaptionManager.GetCaption("MSG_PROGRESS_PDF");
                            item.SubItems[3].Text = string.Format(cap, progressInfo.Count, progressInfo.NumPages);
                            break;

                        case 3: // Images saving
                            _progressBars[core].Value = 0;
                            item.SubItems[3].Text = Common.Utilities.UI.CaptionManager.GetCaption("MSG_PROGRESS_FORMAT");
                            break;

                        case 5: //Job conversion
                            _progressBars[core].Maximum = 100;
                            _progressBars[core].Value = (int)progressInfo.Count;
                            item.SubItems[3].Text = Common.Utilities.UI.CaptionManager.GetCaption("MSG_PROGRESS_CONVERT");
                            break;
                        // Unknown types still update the entry and document columns but leave the
                        // status and bar as they were.
                        default:
                            break;
                    }
                }
            }
            finally
            {
                this.EndUpdate();
                this.ResumeLayout();
            }
        }

        /// <summary>
        /// Parses a progress message whose fields are separated by NUL or 0x01 characters, in
        /// order: id, type, page total, count, entry and file name.
        /// </summary>
        class JobProgressInfo
        {
            public Guid Id { get; set; }
            public int Type { get; set; }
            public uint NumPages { get; set; }
            public uint Count { get; set; }
            public string JobEntry { get; set; }
            public string File { get; set; }
            public JobProgressInfo(string progressMessage)
            {
                var parts = progressMessage.Split(new char[] { '\0', Convert.ToChar(0x01) });
                // An unreadable id becomes Guid.Empty and unreadable numbers keep their default 0;
                // a message with fewer than six fields throws IndexOutOfRangeException.
                try { this.Id = new Guid(parts[0]); }
                catch { this.Id = Guid.Empty; }
                int type; if (Int32.TryParse(parts[1], out type)) this.Type = type;
                uint count; if (UInt32.TryParse(parts[2], out count)) this.NumPages = count;
                if (UInt32.TryParse(parts[3], out count)) this.Count = count;
                this.JobEntry = parts[4];
                this.File = parts[5];
            }
        }

        private IPdfCeJobEngine _engine;
        private System.Threading.Timer _refreshTimer;
        /// <summary>
        /// Guards _progressStrings and _progressBars, which hold one entry per row.
        /// </summary>
        private object _theLock = new object();
        /// <summary>
        /// The last message seen per core, used to skip repeated messages.
        /// </summary>
        private string[] _progressStrings;
        private ProgressBar[] _progressBars;
    }

}

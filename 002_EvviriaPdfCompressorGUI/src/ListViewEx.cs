using System.Collections.Generic;
using System.Windows.Forms;

namespace Evviria.PdfCompressor.GUI
{
    /// <summary>
    /// A list view that shows controls over its cells. Each embedded control is laid over its
    /// cell again whenever the list is resized, scrolled or its columns change width.
    /// </summary>
    public class ListViewEx : ListView
    {
        private const int WM_PAINT = 0x000F, WM_HSCROLL = 0x0114, WM_VSCROLL = 0x0115, WM_MOUSEWHEEL = 0x020A;

        private class EmbeddedControl
        {
            public Control Control;
            public int Column, Row;
        }

        private readonly List<EmbeddedControl> embeddedControls = new List<EmbeddedControl>();

        /// <summary>
        /// Shows the control over the cell; a control already shown there is taken away.
        /// </summary>
        public void AddEmbeddedControl(Control control, int column, int row)
        {
            RemoveEmbeddedControls(e => e.Column == column && e.Row == row);
            embeddedControls.Add(new EmbeddedControl { Control = control, Column = column, Row = row });
            Controls.Add(control);
            control.BringToFront();
            PlaceEmbeddedControls();
        }

        private void PlaceEmbeddedControls()
        {
            RemoveEmbeddedControls(e => e.Row >= Items.Count);
            foreach (var e in embeddedControls)
            {
                var row = Items[e.Row].Bounds;
                int left = row.Left;
                for (int i = 0; i < e.Column; i++)
                    left += Columns[i].Width;
                e.Control.SetBounds(left, row.Top, Columns[e.Column].Width, row.Height);
            }
        }

        private void RemoveEmbeddedControls(System.Predicate<EmbeddedControl> match)
        {
            foreach (var e in embeddedControls.FindAll(match))
                Controls.Remove(e.Control);
            embeddedControls.RemoveAll(match);
        }

        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            PlaceEmbeddedControls();
        }

        protected override void OnColumnWidthChanged(ColumnWidthChangedEventArgs e)
        {
            base.OnColumnWidthChanged(e);
            PlaceEmbeddedControls();
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == WM_PAINT || m.Msg == WM_HSCROLL || m.Msg == WM_VSCROLL || m.Msg == WM_MOUSEWHEEL)
                PlaceEmbeddedControls();
        }
    }
}

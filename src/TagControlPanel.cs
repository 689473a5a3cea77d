using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TagBar.GUI
{
    /// <summary>
    /// The row of tag buttons of one category. Its background runs from BackColor on the left to
    /// FadeToColor on the right; with ShowSeparator a thin line stands between neighbouring
    /// buttons.
    /// </summary>
    public class TagControlPanel : Panel
    {
        private const int SeparatorWidth = 5;

        public TagControlPanel()
        {
            this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public Color FadeToColor { get; set; }

        public bool ShowSeparator { get; set; }

        /// <summary>
        /// Places the button after those added before it, now or at the next Redraw.
        /// </summary>
        public void AddTagControl(TagControl tagControl, bool redraw)
        {
            this.Controls.Add(tagControl);
            if (redraw)
            {
                this.Redraw();
            }
        }

        /// <summary>
        /// Lays the buttons out from left to right and repaints.
        /// </summary>
        public void Redraw()
        {
            int left = 0;
            foreach (Control tagControl in this.Controls)
            {
                tagControl.Location = new Point(left, 0);
                left += tagControl.Width + (this.ShowSeparator ? SeparatorWidth : 0);
            }

            this.Invalidate();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (this.Width > 0 && this.Height > 0)
            {
                using (LinearGradientBrush brush = new LinearGradientBrush(this.ClientRectangle,
                    this.BackColor, this.FadeToColor, LinearGradientMode.Horizontal))
                {
                    e.Graphics.FillRectangle(brush, this.ClientRectangle);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (this.ShowSeparator)
            {
                for (int i = 1; i < this.Controls.Count; i++)
                {
                    int x = this.Controls[i].Left - (SeparatorWidth / 2) - 1;
                    e.Graphics.DrawLine(SystemPens.ControlDark, x, 2, x, this.Height - 3);
                }
            }
        }
    }
}

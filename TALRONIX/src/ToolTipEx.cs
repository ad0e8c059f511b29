/*
 * Paints a tooltip by hand instead of leaving it to Windows Forms. The constructor turns on owner
 * drawing and hooks the Draw event, so every time the tip is shown DrawToolTip paints the
 * background, then the border, then the text onto the event's Graphics. The drawing rectangle
 * is the event bounds, the tip's own size, and the text is centred in it. A Radius of
 * zero gives square corners and any other value gives a rounded path. Colors are read from the
 * fields at draw time, so a property change shows on the next display.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace TALRONIX
{
    /// <summary>
    /// Class for tooltips with extended functionality.
    /// </summary>
    public class ToolTipEx : ToolTip
    {
        #region Protected methods
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The container is created in InitializeComponent, so after construction it is only
            // null if that call never ran.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The base call always runs, so the ToolTip releases its own resources even when
            // components is null.
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        #endregion // Protected methods

        #region Public properties

        /// <summary>
        /// Gets the border color.
        /// </summary>
        public Color BorderColor 
        {
            get { return borderColor; }
            set { borderColor = value; }
        }

        /// <summary>
        /// Gets the tooltip border radius.
        /// </summary>
        public int Radius
        {
            // Zero means square corners in both DrawBackground and DrawBorder; any other value is
            // passed to DrawHelper.DrawRoundRect.
            get { return this.radius; }
            set { this.radius = value; }
        }

        /// <summary>
        /// Gets the bottom highlight fill color.
        /// </summary>
        public Color BottomHighlightColor
        {
            get { return this.bottomHighlightColor; }
            set { this.bottomHighlightColor = value; }
        }

        /// <summary>
        /// Gets the top highlight fill color.
        /// </summary>
        public Color TopHighlightColor
        {
            get { return this.topHighlightColor; }
            set { this.topHighlightColor = value; }
        }
        #endregion

        #region Private data

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Color topHighlightColor = Color.White;
        private Color bottomHighlightColor = Color.White;
        private Color borderColor = Color.Gray;
        private int radius = 0;

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance
        /// </summary>
        public ToolTipEx()
        {
            // Windows Forms raises the Draw event only when OwnerDraw is true; otherwise the
            // ToolTip paints itself and DrawToolTip never runs.
            OwnerDraw = true;
            Draw += new DrawToolTipEventHandler(DrawToolTip);
            InitializeComponent();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Invoked when the tooltip is drawn.
        /// </summary>
        private void DrawToolTip(object sender, DrawToolTipEventArgs e)
        {
            Graphics g = e.Graphics;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // The event bounds are the tip's own size, so everything is drawn inside the tip.
            Rectangle r = e.Bounds;

            // The order matters: the background is filled first so the border and the text are
            // drawn on top of it.
            DrawBackground(r, g);
            DrawBorder(r, g);
            DrawString(r, g, e.ToolTipText, e.Font);
        }

        /// <summary>
        /// Draws the border of the tooltip.
        /// </summary>
        /// <param name="r">The position.</param>
        /// <param name="g">The graphics where to draw.</param>
        private void DrawBorder(Rectangle r, Graphics g)
        {
            using (Pen borderPen = new Pen(borderColor))
            {
                if (radius == 0)
                {
                    // DrawRectangle with a one-pixel pen covers one pixel more than the given
                    // size, so the outline ends at the last pixel inside the bounds.
                    g.DrawRectangle(borderPen, r.X, r.Y, r.Width - 1, r.Height - 1);
                }
                else
                {
                    using (GraphicsPath path = DrawHelper.DrawRoundRect(r.X, r.Y, r.Width - 1, r.Height - 1, radius))
                    {
                        g.DrawPath(borderPen, path);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the text of the tooltip.
        /// </summary>
        /// <param name="rectangle">The position</param>
        /// <param name="g">The graphics where to draw.</param>
        /// <param name="text">The tooltip text.</param>
        /// <param name="font">The font.</param>
        private void DrawString(Rectangle rectangle, Graphics g, string text, Font font)
        {
            // GenericTypographic draws the text without the extra padding that the default
            // StringFormat adds.
            StringFormat format = StringFormat.GenericTypographic;
            using (SolidBrush brush = new SolidBrush(ForeColor))
            {
                // The text is centred in the rectangle, so the whole text lies inside the tip.
                SizeF size = g.MeasureString(text, font, PointF.Empty, format);
                PointF pt = new PointF(rectangle.X + (rectangle.Width - size.Width) / 2, rectangle.Y + (rectangle.Height - size.Height) / 2);
                g.DrawString(text, font, brush, pt, format);
            }
        }

        /// <summary>
        /// Draws the background of the tooltip.
        /// </summary>
        /// <param name="r">The position.</param>
        /// <param name="g">The graphics where to draw.</param>
        private void DrawBackground(Rectangle r, Graphics g)
        {
            using (SolidBrush myBrush = new SolidBrush(base.BackColor))
            {
                if (radius == 0)
                {
                    // This is inset one pixel on every side so the fill stays inside the outline.
                    g.FillRectangle(myBrush, r.X + 1, r.Y + 1, r.Width - 2, r.Height - 2);
                }
                else 
                {
                    // The rounded fill is inset one pixel inside the outline on every side.
                    using (GraphicsPath path = DrawHelper.DrawRoundRect(r.X + 1, r.Y + 1, r.Width - 3, r.Height - 3, radius))
                    {
                        g.FillPath(myBrush, path);
                    }
                }
            }
        }
        #endregion
    }
}

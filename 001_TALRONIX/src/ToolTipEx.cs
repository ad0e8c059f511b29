/*
 * Paints a tooltip by hand instead of leaving it to Windows Forms. The constructor turns on owner
 * drawing and hooks the Draw event, so every time the tip is shown DrawToolTip paints the
 * background, then the border, then the text onto the event's Graphics. The drawing rectangle
 * keeps the position from the event bounds but always gets a fixed 50 by 100 size. A Radius of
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

            // Rectangle is a struct, so changing its size alters only this local copy; X and Y
            // still come from the event bounds.
            Rectangle r = e.Bounds;
            r.Width = 50;
            r.Height = 100;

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
                    // size, so for 50 by 100 the outline ends at X+49 and Y+99.
                    g.DrawRectangle(borderPen, r.X, r.Y, r.Width - 1, r.Height - 1);
                }
                else
                {
                    GraphicsPath path = DrawHelper.DrawRoundRect(r.X, r.Y, r.Width - 1, r.Height - 1, radius);
                    g.DrawPath(borderPen, path);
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
                // The point is computed from the size alone; for 50 by 100 it is (20, 45).
                Point pt = new Point(rectangle.Width / 2 - 5, rectangle.Height / 2 - 5);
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
                    // This is inset one pixel on every side so the fill stays inside the outline;
                    // for 50 by 100 it fills 48 by 98 starting at X+1, Y+1.
                    g.FillRectangle(myBrush, r.X + 1, r.Y + 1, r.Width - 2, r.Height - 2);
                }
                else 
                {
                    // For the rounded fill the size is reduced by five, giving 45 by 95 for the
                    // fixed size.
                    GraphicsPath path = DrawHelper.DrawRoundRect(r.X + 1, r.Y + 1, r.Width - 5, r.Height - 5, radius); 
                    g.FillPath(myBrush, path);
                }
            }
        }
        #endregion
    }
}

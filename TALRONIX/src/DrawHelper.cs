/*
 * Builds the path of a rectangle with rounded corners. ToolTipEx and ProgressBarEx fill and outline
 * this path for their rounded background and border.
 */
using System.Drawing.Drawing2D;

namespace TALRONIX
{
    /// <summary>
    /// Helper methods shared by the controls that draw themselves.
    /// </summary>
    public static class DrawHelper
    {
        #region Public methods
        /// <summary>
        /// Creates the closed path of a rectangle whose corners are rounded by radius.
        /// </summary>
        /// <param name="x">The left edge.</param>
        /// <param name="y">The top edge.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="radius">The corner radius.</param>
        /// <returns>The path; the caller disposes it.</returns>
        public static GraphicsPath DrawRoundRect(int x, int y, int width, int height, int radius)
        {
            GraphicsPath path = new GraphicsPath();
            int d = radius * 2;
            path.AddArc(x, y, d, d, 180, 90);
            path.AddArc(x + width - d, y, d, d, 270, 90);
            path.AddArc(x + width - d, y + height - d, d, d, 0, 90);
            path.AddArc(x, y + height - d, d, d, 90, 90);
            path.CloseFigure();
            return path;
        }
        #endregion
    }
}

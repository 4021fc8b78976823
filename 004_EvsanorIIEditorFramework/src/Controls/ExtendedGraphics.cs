/*
 * Fills or outlines rounded rectangles on the Graphics passed in. Both methods build the path with
 * RoundRectangle and dispose of it after drawing.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Evsanor.IIEditor.Framework.Controls
{
	/// <summary>
	/// Draws rectangles with rounded corners on a Graphics.
	/// </summary>
	public class ExtendedGraphics
	{
		private Graphics mGraphics;

		public ExtendedGraphics(Graphics graphics)
		{
			mGraphics = graphics;
		}

		public void FillRoundRectangle(Brush brush, int x, int y, int width, int height, int radius)
		{
			using (GraphicsPath path = RoundRectangle(x, y, width, height, radius))
				mGraphics.FillPath(brush, path);
		}

		public void DrawRoundRectangle(Pen pen, int x, int y, int width, int height, int radius)
		{
			using (GraphicsPath path = RoundRectangle(x, y, width, height, radius))
				mGraphics.DrawPath(pen, path);
		}

		private static GraphicsPath RoundRectangle(int x, int y, int width, int height, int radius)
		{
			// The corner diameter lies between 1 and the shorter side: 40 by 20 with radius 15
			// gives min(30, 20) = 20, so the short ends become half circles.
			int diameter = System.Math.Max(1, System.Math.Min(2 * radius, System.Math.Min(width, height)));
			GraphicsPath path = new GraphicsPath();
			path.AddArc(x, y, diameter, diameter, 180, 90);
			path.AddArc(x + width - diameter, y, diameter, diameter, 270, 90);
			path.AddArc(x + width - diameter, y + height - diameter, diameter, diameter, 0, 90);
			path.AddArc(x, y + height - diameter, diameter, diameter, 90, 90);
			// The arcs run clockwise from the top left and are joined by straight edges; closing
			// the figure adds the left edge.
			path.CloseFigure();
			return path;
		}
	}
}

/*
 * Places the row's visible ColumnControl children side by side from the left, each at the full
 * client height, on every Layout of the row. Height settings ask the parent to lay out again,
 * while Space lays out the row itself again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LayoutControl.Controls
{
	/// <summary>
	/// A row of a TableControl. The table gives it its height; the row lays out its columns
	/// side by side: columns with a pixel or percent width get it, the others share what is left.
	/// </summary>
	[ToolboxItem(false)]
	public class RowControl : System.Windows.Forms.Panel
	{
		public enum HeightMeasurement
		{
			AutoFill,
			Pixel,
			Percent
		}

		private HeightMeasurement _heightTyp = HeightMeasurement.AutoFill;
		private int _heightPixel = 0;
		private double _heightPercent = 0;
		private int _space = 0;

		public RowControl()
		{
			this.Layout += new LayoutEventHandler(RowControl_Layout);
		}

		[Category("Table Control")]
		[Description("How the height of the row is given")]
		public HeightMeasurement HeightTyp
		{
			get { return _heightTyp; }
			set { _heightTyp = value; PerformParentLayout(); }
		}

		[Category("Table Control")]
		[Description("Height in pixels, when the height is given in pixels")]
		public int HeightPixel
		{
			get { return _heightPixel; }
			set { _heightPixel = value; PerformParentLayout(); }
		}

		[Category("Table Control")]
		[Description("Height in percent of the table, when the height is given in percent")]
		public double HeightPercent
		{
			get { return _heightPercent; }
			set { _heightPercent = value; PerformParentLayout(); }
		}

		[Category("Table Control")]
		[Description("Space between each column")]
		public int Space
		{
			get { return _space; }
			set { _space = value; PerformLayout(); }
		}

		private void PerformParentLayout()
		{
			if (Parent != null)
				Parent.PerformLayout();
		}

		private void RowControl_Layout(object sender, LayoutEventArgs e)
		{
			// First pass: sums the widths the columns fix and counts the columns that fix none,
			// which share what is left.
			int fixedWidth = 0, autoFill = 0, count = 0;
			foreach (Control c in Controls)
			{
				ColumnControl column = c as ColumnControl;
				if (column == null || !column.Visible)
					continue;
				count++;
				int width = FixedWidth(column);
				if (width > 0)
					fixedWidth += width;
				else
					autoFill++;
			}
			if (count == 0)
				return;

			// Free width for the sharing columns, never below zero. With width 500, Space 10 and
			// columns of 100 pixels, 20 percent and neither, this gives 500 - 200 - 20 = 280, and
			// the columns are placed at x 0, 110 and 220.
			int free = Math.Max(0, ClientSize.Width - fixedWidth - (count - 1) * Space);
			int x = 0;
			foreach (Control c in Controls)
			{
				ColumnControl column = c as ColumnControl;
				if (column == null || !column.Visible)
					continue;
				int width = FixedWidth(column);
				// autoFill is above zero here, since this column was counted in it by the first
				// pass. Integer division leaves any remainder unused at the right.
				if (width <= 0)
					width = free / autoFill;
				column.Bounds = new Rectangle(x, 0, width, ClientSize.Height);
				x += width + Space;
			}
		}

		private int FixedWidth(ColumnControl column)
		{
			// A pixel width wins over a percent width; zero from both makes the column share the
			// free width.
			if (column.WidthPixel > 0)
				return column.WidthPixel;
			return (int)(column.WidthPercent / 100.0 * ClientSize.Width);
		}
	}
}

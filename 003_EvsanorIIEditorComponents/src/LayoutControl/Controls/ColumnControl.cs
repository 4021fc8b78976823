using System.ComponentModel;
using System.Windows.Forms;

namespace LayoutControl.Controls
{
	/// <summary>
	/// A column of a RowControl, holding the controls placed in it. A column with neither a
	/// pixel nor a percent width shares the row's free width with the other such columns.
	/// </summary>
	[ToolboxItem(false)]
	public class ColumnControl : System.Windows.Forms.Panel
	{
		private int _widthPercent = 0;
		private int _widthPixel = 0;
		private int _space = 0;

		[Category("Table Control")]
		[Description("Width in percent of the row")]
		public int WidthPercent
		{
			get { return _widthPercent; }
			set { _widthPercent = value; PerformParentLayout(); }
		}

		[Category("Table Control")]
		[Description("Width in pixels")]
		public int WidthPixel
		{
			get { return _widthPixel; }
			set { _widthPixel = value; PerformParentLayout(); }
		}

		[Category("Table Control")]
		[Description("Space around the controls of the column")]
		public int Space
		{
			get { return _space; }
			set { _space = value; Padding = new Padding(value); }
		}

		private void PerformParentLayout()
		{
			if (Parent != null)
				Parent.PerformLayout();
		}
	}
}

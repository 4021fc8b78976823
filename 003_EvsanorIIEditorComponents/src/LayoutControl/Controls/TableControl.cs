/*
 * A panel that stacks RowControl children from top to bottom, each stretched to the panel's width.
 * Its Layout handler sizes each visible row by its HeightTyp: fixed pixels, a percentage, or for
 * AutoFill rows an equal share of what the percentages leave. Percentages and shares apply to the
 * height left over after the pixel rows. Space is taken from the height of each non-pixel row and
 * added as a gap after it. Adding anything other than a RowControl throws.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

// base classes
using LayoutControl.Controls;

// collections
using LayoutControl.Collections;

namespace LayoutControl.Controls
{
	/// <summary>
	/// TableControl builds the basis for this layout control.
	/// It is rather straight forward.
	/// </summary>
	[ToolboxItem(true)]
	public class TableControl : System.Windows.Forms.Panel
	{
		#region Private vars
		private System.ComponentModel.Container components;
		private int _space=0;
		private RowCollection rows;
		#endregion

		#region Constructor
		public TableControl()
		{
			InitializeComponent();
			this.Layout+=new LayoutEventHandler(TableControl_Layout);
			this.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.Dock = DockStyle.None;
		}
		#endregion

		/// <summary>
		/// The rows of the table
		/// </summary>
		[Category("Table Control")]
		[Editor(typeof(System.ComponentModel.Design.CollectionEditor),typeof(System.Drawing.Design.UITypeEditor))]
		[Description("Rows in this table")]
		public RowCollection Rows
		{
			get
			{
				if(rows==null)
				{
					// Created lazily with this table as its owner.
					rows = new RowCollection(this);
				}
				return rows;
			}
		}

		/// <summary>
		/// How much space between the rows
		/// </summary>
		[Description("Space between each row")]
		[Category("Table Control")]
		public int Space
		{
			get
			{ return _space; }
			set
			{
				_space=value;
				// Lays the rows out again so the new spacing takes effect at once.
				this.PerformLayout();
				this.Invalidate();}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{

			this.components = new System.ComponentModel.Container();
		}
		#endregion

		protected override void OnControlAdded(ControlEventArgs e)
		{
			if(e.Control is RowControl)
			{
				base.OnControlAdded(e);
			}
			else
			{
				// Other controls must be placed inside a RowControl.
				throw new ArgumentException("You cannot add a Control directly to a table. Please insert a row first.");
			}
		}

		/// <summary>
		/// Layout all the controls
		/// </summary>
		private void TableControl_Layout(object sender, LayoutEventArgs e)
		{
			int count=0;
			double usedheight=0;
			double multiply=1;
			int calculated=0,allocated = 0;
			//Find how many available rows there are to use
			foreach(RowControl rc in this.Rows)
			{
				if(rc.Visible)
				{
					count++;
					if(rc.HeightTyp==RowControl.HeightMeasurement.AutoFill)
					{
						calculated++;
					}
					else if(rc.HeightTyp==RowControl.HeightMeasurement.Pixel)
					{
						allocated+=rc.HeightPixel;
					}
					else
					{
						usedheight+=rc.HeightPercent;
					}
				}
			}
			int y=0;
			//Fix the percentages so its seemless.
			if(count>0)
			{
				if(usedheight>0 && calculated==0)
				{
					// With no AutoFill rows, percentages are scaled to fill 100 percent: rows at
					// 30 and 20 get multiply 2 and so take 60 and 40 percent.
					multiply=100/usedheight;
				}
				double leftover = (100-usedheight)/calculated;
				y=0;

				// Example: height 400, one 100 pixel row, one 50 percent row, one AutoFill row and
				// Space 0 give canUse 300 and leftover 50. The percent row and the AutoFill row
				// each get 150 pixels, and the three rows fill the 400.
				int canUse = Math.Max(0,this.ClientSize.Height-allocated);


				foreach(RowControl rc in this.Rows)
				{
					if(rc.Visible)
					{
						rc.Width=this.ClientSize.Width;
						if(rc.HeightTyp==RowControl.HeightMeasurement.AutoFill)
						{
							rc.Height=(int)(leftover/100*canUse)-this.Space;
						}
						else if(rc.HeightTyp==RowControl.HeightMeasurement.Pixel)
						{
							rc.Height=rc.HeightPixel;
						}
						else
						{
							rc.Height=(int)(rc.HeightPercent/100*multiply*canUse)-this.Space;
						}
						rc.Location=new Point(0, y);
						// Pixel rows get no gap after them, since Space was never taken from their
						// height.
						if(rc.HeightTyp==RowControl.HeightMeasurement.Pixel)
							y+=rc.Height;
						else
							y+=rc.Height+this.Space;
					}
				}
			}

		}

	}
}

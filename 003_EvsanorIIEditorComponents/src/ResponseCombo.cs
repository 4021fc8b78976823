/*
 * Binds a combo box to a ResponseItemCollection, showing each item's Label, using its ID as the
 * value, and allowing selection by ID.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Evsanor.IIEditor.Framework;

namespace Evsanor.IIEditor.Components
{
	#region ResponseCombo Class Definition
	/// <summary>
	/// A class to represent a list item that is a control pseudo template control.
	/// Supports all basic control functions of a list. The ui is built in a helper
	/// class and so overriding the UI would be easy.
	/// </summary>
	public class ResponseCombo : System.Windows.Forms.ComboBox
	{
		public string SelectedID
		{
			get {return (string) this.SelectedValue;}
			// Selects the first item whose ID compares equal; an ID with no match leaves the
			// selection unchanged.
			set { FindItemByID(value);  }
		}
		private void FindItemByID(string itemID)
		{
			for( int i=0; i<this.Items.Count; i++)
			{
				ResponseItem item = (ResponseItem)this.Items[i];
				if (item.ID.CompareTo(itemID) == 0)
				{
					this.SelectedIndex = i;
					break;
				}
			}
		}
   
		public ResponseCombo(string labelText, ResponseItemCollection responseItems, Color parentBackColor)
		{
			this.BackColor = parentBackColor;				
			this.Text = labelText;
			this.DataSource = responseItems;
			this.DisplayMember = "Label";
			this.ValueMember = "ID";
		}
	}
	#endregion  
}

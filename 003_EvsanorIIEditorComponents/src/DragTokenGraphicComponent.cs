/*
 * A picture with drop targets on it, edited with DragDropDesigner: a right-click in the designer
 * adds a target at that point.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Evsanor.IIEditor.Framework;
using Evsanor.IIEditor.Framework.Attribute;

namespace Evsanor.IIEditor.Components
{
	[Designer(typeof(DragDropDesigner))]
	[SerializableProperties("BackgroundImage")]
	[BrowsableProperties("BackgroundImage")]
	[TypeConverter(typeof(Evsanor.IIEditor.Framework.Serialization.ComponentConverter))]
	public class DragTokenGraphicComponent : ComponentBase
	{
		public DragTokenGraphicComponent()
		{
			this.Size = new Size(300, 200);
		}

		/// <summary>
		/// Adds a drop target with its top left corner at the given client point.
		/// </summary>
		public void AddComponent(Point clientPt)
		{
			DragTargetButton target = new DragTargetButton();
			target.BorderStyle = BorderStyle.FixedSingle;
			target.Size = new Size(80, 24);
			target.Location = clientPt;
			target.Name = string.Format("target{0}", Controls.Count + 1);
			Controls.Add(target);
		}

		/// <summary>
		/// Called by the designer when its selection changes; the targets are redrawn.
		/// </summary>
		public void OnSelectionChanged()
		{
			Invalidate(true);
		}
	}
}

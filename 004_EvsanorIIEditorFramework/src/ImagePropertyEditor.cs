/*
 * Edits the value in a modal dialog: cancelling gives back the old value unchanged, and a chosen
 * file becomes a new GraphicResponse holding the picture loaded from it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Evsanor.IIEditor.Framework
{
	/// <summary>
	/// Edits a GraphicResponse in the property grid: the author picks a picture file.
	/// </summary>
	public class ImagePropertyEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// Modal makes the property grid show a button that opens EditValue.
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider sp, object value)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = "Pictures|*.bmp;*.gif;*.jpg;*.jpeg;*.png|All files|*.*";
				if (dialog.ShowDialog() != DialogResult.OK)
					return value;
				GraphicResponse response = new GraphicResponse();
				response.Image = Image.FromFile(dialog.FileName);
				return response;
			}
		}
	}
}

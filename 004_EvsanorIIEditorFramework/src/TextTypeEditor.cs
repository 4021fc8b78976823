using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;

namespace Evsanor.IIEditor.Framework
{
	public class TextTypeEditor : UITypeEditor
	{
		public TextTypeEditor()
		{
		}

		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, 
			IServiceProvider sp, 
			object value)
		{ 
			IWindowsFormsEditorService svc = (IWindowsFormsEditorService)sp.GetService(typeof(IWindowsFormsEditorService));
			//Checked to ensure service is available
			if(svc == null)
				return value;
			using (TextEditorForm editorForm = new TextEditorForm((string)value))
			{
				if(svc.ShowDialog(editorForm) == DialogResult.OK)
				{
					//Setting the value to new value in form
					return editorForm.TextString; 
				}
			}
			//If cancelled returned old value
			return value; 
		} 
		
		//Indicating that this Editor does not support painting
		public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context) 
		{ 
			return false; 
		} 
     
		//Returning the edit by the button.
		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context) 
		{ 
			if (context != null && context.Instance != null) 
				return UITypeEditorEditStyle.Modal;
			else
			{ 
				return base.GetEditStyle(context); 
			} 
		} 
	}
}

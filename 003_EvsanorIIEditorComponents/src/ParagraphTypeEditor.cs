/*
 * Edits a TextSourceResponse property in the designer through a modal ParagraphEditorForm.
 * EditValue gets the editor service and passes the value to a form that is reused while it is
 * hidden. It wraps the dialog in a designer transaction, so accepted changes commit as one undo
 * unit and cancelled ones roll back. While the dialog is open it listens to the component change
 * service and forwards change notifications for other components through the stored context.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace Evsanor.IIEditor.Components
{
	public class ParagraphTypeEditor : UITypeEditor
	{
		/// <summary>
		/// Set at the start of each EditValue call; GetService and both change handlers read it
		/// through Context.
		/// </summary>
		private ITypeDescriptorContext _internalContext;
		private ParagraphEditorForm _editorForm;
		private TextSourceResponse _internalValue;
		public ITypeDescriptorContext Context { get { return _internalContext; } }
		public ParagraphTypeEditor()
		{
		}

		private ParagraphEditorForm CreateEditorForm()
		{
			return new ParagraphEditorForm(this);
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object inputValue)
		{
			_internalContext = context;
			_internalValue = inputValue as TextSourceResponse;
			if(provider != null)
			{
				IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				if (edSvc == null)
				{
					return inputValue;
				}

				// A form that is still showing belongs to an edit already in progress, so a new
				// form is created instead of reusing it.
				if (_editorForm == null || _editorForm.Visible)
				{
					_editorForm = CreateEditorForm();
				}
				ParagraphEditorForm editor = _editorForm;
				editor.EditValue = _internalValue;

				DesignerTransaction transaction = null;
				bool commitTransaction = true;
				IComponentChangeService cs = null;
				IDesignerHost host = (IDesignerHost) GetService(typeof(IDesignerHost));

				try
				{
					try
					{
						if(host != null)
						{
							// Establish a transaction here so the user can undo their changes as a bundle.
							transaction = host.CreateTransaction(
								"CollectionEditorUndoBatchDesc: " + typeof(TextSourceResponse));
						}

					}
					catch (CheckoutException checkoutException)
					{
						// A cancelled checkout returns the value unchanged; any other checkout
						// failure is passed on to the caller.
						if (checkoutException == CheckoutException.Canceled)
						{
							return inputValue;
						}
						throw checkoutException;
					}

					cs = host != null ? (IComponentChangeService) host.GetService(typeof(IComponentChangeService)) : null;
					if (cs != null)
					{
						// We'll just blanket hook these components for changes.
						cs.ComponentChanged += new ComponentChangedEventHandler(OnComponentChanged);
						cs.ComponentChanging += new ComponentChangingEventHandler(OnComponentChanging);
					}

					// Returning from inside the try still runs the finally block with
					// commitTransaction left true, so an accepted edit is committed.
					if (editor.ShowEditorDialog(edSvc) == DialogResult.OK)
					{
						inputValue = editor.EditValue;
						return inputValue;
					}
					commitTransaction = false;
				}
				finally
				{
					// Clears the reused form's reference so it does not hold on to the edited
					// object between calls.
					editor.EditValue = null;
					if (transaction != null)
					{
						if (commitTransaction)
						{
							transaction.Commit();
						}
						else
						{
							transaction.Cancel();
						}
					}
					if (cs != null)
					{
						cs.ComponentChanged -= new ComponentChangedEventHandler(OnComponentChanged);
						cs.ComponentChanging -= new ComponentChangingEventHandler(OnComponentChanging);
					}
				}
			}
			return inputValue;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) { return UITypeEditorEditStyle.Modal; }

		/// <summary>
		/// With no context there is no designer host, so EditValue runs without a transaction or
		/// change hooks.
		/// </summary>
		protected object GetService(Type serviceType)
		{
			if (Context != null)
			{
				return Context.GetService(serviceType);
			}
			return null;
		}

		private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			// Changes to the instance being edited are skipped; changes to any other component are
			// raised through the context.
			if (e.Component != Context.Instance)
			{
				Context.OnComponentChanged();
			}
		}

		private void OnComponentChanging(object sender, ComponentChangingEventArgs e)
		{
			if (e.Component != Context.Instance)
			{
				Context.OnComponentChanging();
			}
		}
	}
}

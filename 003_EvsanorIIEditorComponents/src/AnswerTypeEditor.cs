/*
 * Edits a TextSourceResponse property value in a modal AnswerEditorForm opened from the property
 * grid. EditValue stores the context, gets the Windows Forms editor service and loads the value
 * into a cached or new form. It then shows the form inside a designer transaction, so the edit is
 * committed or rolled back as one unit. While the dialog is open, change events for components
 * other than the edited instance are passed on to the context. Context is set only by EditValue,
 * and GetService and the change handlers read it.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;

namespace Evsanor.IIEditor.Components
{
    public class AnswerTypeEditor : UITypeEditor
    {
        #region members
        /// <summary>
        /// Context of the current EditValue call, read back through the Context property by
        /// GetService and the change handlers.
        /// </summary>
        private ITypeDescriptorContext _internalContext;
        private AnswerEditorForm _editorForm;
        /// <summary>
        /// Input value cast to TextSourceResponse; null when the input is null or of another type.
        /// </summary>
        private TextSourceResponse _internalValue;
        #endregion

        #region properties
        public ITypeDescriptorContext Context
        {
            get { return _internalContext; }
        }
		#endregion

        #region Constructors
        public AnswerTypeEditor()
        {
        }
        #endregion

        #region private methods
        private AnswerEditorForm CreateEditorForm()
        {
            return new AnswerEditorForm(this);
        }
        #endregion

        #region public voids
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object inputValue)
        {
            _internalContext = context;
            _internalValue = inputValue as TextSourceResponse;
            
            if(provider != null)
            {
                IWindowsFormsEditorService service = (IWindowsFormsEditorService)
                    provider.GetService(typeof(IWindowsFormsEditorService));

                if(service == null)
                    return inputValue;

                // The cached form is reused across edits, but a new one is built when none exists
                // yet or the cached one is still shown, so an open dialog is never reloaded.
                if (_editorForm == null || _editorForm.Visible)
                    _editorForm = CreateEditorForm();
                
                AnswerEditorForm ef = _editorForm;
                ef.EditValue = _internalValue;
            
 
                DesignerTransaction transaction = null;
                bool commitTransaction = true;
                IComponentChangeService changeService = null;
                // Resolved through the context, so with no context there is no host, and then no
                // transaction or change service either.
                IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));

                try 
                {
                    try 
                    {
                        if (host != null) 
                        {
                            transaction = host.CreateTransaction ("CollectionEditorUndoBatchDesc: " + typeof(TextSourceResponse));
                        }
                    }
                    catch (CheckoutException ce)
                    {
                        // A cancelled checkout abandons the edit and returns the untouched value;
                        // any other checkout failure propagates.
                        if (ce == CheckoutException.Canceled)
                        {
                            return inputValue;
                        } 

                        throw ce;
                    }

                    changeService = host != null ? (IComponentChangeService)host.GetService(typeof(IComponentChangeService)) : null;
                    if (changeService != null)
                    {
                        changeService.ComponentChanged += new ComponentChangedEventHandler(OnComponentChanged);
                        changeService.ComponentChanging += new ComponentChangingEventHandler(OnComponentChanging);
                    }

                    //Open dialog for editing
                    if (ef.ShowEditorDialog(service) == DialogResult.OK)
                    {
                        // Only OK returns the form's value; commitTransaction is still true here,
                        // so the finally block commits.
                        inputValue = ef.EditValue;
                        return inputValue;
                    }

                    // Any other dialog result cancels the transaction and falls through to return
                    // the original value.
                    commitTransaction = false;
                    
                }
                finally
                {
                    // Clears the form's reference to the value so a reused form holds nothing
                    // between edits.
                    ef.EditValue = null;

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

                    if (changeService != null)
                    {
                        // Removing with a new delegate instance works because delegates compare
                        // equal by target and method.
                        changeService.ComponentChanged -= new ComponentChangedEventHandler(OnComponentChanged);
                        changeService.ComponentChanging -= new ComponentChangingEventHandler(OnComponentChanging);
                    }
                }             
            }                       
            return inputValue;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        protected object GetService (Type serviceType)
        {
            if (Context != null)
                return Context.GetService(serviceType);

            return null;
        }

        /// <summary>
        /// Passes change notifications raised for other components on to the context; changes on
        /// the edited instance itself are not passed on.
        /// </summary>
        void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            if (e.Component != Context.Instance)
                Context.OnComponentChanged();
        }

        void OnComponentChanging(object sender, ComponentChangingEventArgs e)
        {
            if (e.Component != Context.Instance)
                Context.OnComponentChanging();
        }

        #endregion
    }
}

/*
 * Lets the author type comments directly onto an AuthoringCommentComponent in the designer. A left
 * click places a TextEditor over the component, inside the control's grandparent so it sits above
 * the design surface. Move and size messages keep the overlay aligned with the component. Each
 * change to the text is copied into the component's Comments and reported as a component change.
 * Losing focus saves the comments to file and removes the overlay until the next click.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Diagnostics;


namespace Evsanor.IIEditor.Components
{
    /// <summary>
    /// Designer for the AuthoringCommentComponent
    /// </summary>
    public class AuthoringComponentDesigner : ComponentPartsDesigner
    {
        /// <summary>
        /// Win32 message ids checked in WndProc.
        /// </summary>
        private const int WM_MOVE = 0x0003;
        private const int WM_SIZE = 0x0005;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_SIZING = 0x0214;
        private const int WM_MOVING = 0x0216;

        public AuthoringComponentDesigner() {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Editor != null)
                Editor.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Created on the first click and reused after that; removed from its parent on focus loss
        /// and added again on each click.
        /// </summary>
        private AuthoringComponentDesigner.TextEditor Editor;
        private void SetEditorBounds()
        {
            // Control.Bounds is in the parent's coordinates, so it is converted to screen
            // coordinates and then into the client area of the grandparent that holds the editor.
            Control cParent = this.Control.Parent.Parent;
            Rectangle r = this.Control.Parent.RectangleToScreen(this.Control.Bounds);
            this.Editor.Bounds = cParent.RectangleToClient(r);
        }

        protected override void WndProc(ref System.Windows.Forms.Message m) {
            // The base handles the message first, so normal designer processing of the click
            // happens before the overlay appears.
            base.WndProc (ref m);
            if ((m.Msg == WM_LBUTTONDOWN)) {
                if ((this.Editor == null))
                    this.Editor = new AuthoringComponentDesigner.TextEditor(this);

                this.Editor.Text = (this.Control as AuthoringCommentComponent).Comments;
                Control newParent = this.Control.Parent.Parent;
                newParent.Controls.Add(this.Editor);

                this.Editor.BackColor = this.Control.BackColor;
                SetEditorBounds();
                this.Editor.Text = (this.Control as AuthoringCommentComponent).Comments;
                this.Editor.Visible = true;
                this.Editor.BringToFront();
                this.Editor.Focus();
            }
            else if ((WM_SIZE == m.Msg || WM_MOVE == m.Msg || WM_SIZING == m.Msg || WM_MOVING == m.Msg) && this.Editor != null) {
                SetEditorBounds();
            }
        }

        protected class TextEditor : TextBox {

            public TextEditor(AuthoringComponentDesigner owner)
            {
                this.mOwner = owner;
                this.Multiline = true;
                this.Font = (owner.Control as AuthoringCommentComponent).Font;
                this.ForeColor = (owner.Control as AuthoringCommentComponent).ForeColor;
                this.Text = (owner.Control as AuthoringCommentComponent).Comments;
            }

            private AuthoringComponentDesigner mOwner;

            protected override void OnTextChanged(EventArgs e)
            {
                try
                {
                    if (mOwner.Control != null)
                    {
                        (mOwner.Control as AuthoringCommentComponent).Comments = this.Text;
                        // Null arguments report a change to the component as a whole rather than
                        // to one member.
                        mOwner.RaiseComponentChanged(null, null, null);
                    }
                } catch (Exception exc) {
                    Trace.WriteLine(exc.Message);
                }

                base.OnTextChanged(e);
            }
            protected override void OnLostFocus(EventArgs e)
            {
                try 
                {
                    // Only in design mode does focus loss save and dismiss the editor; otherwise
                    // it stays in place.
                    if (mOwner.Component.Site.DesignMode)
                    {
                        if ((mOwner.Control as AuthoringCommentComponent).Comments != this.Text)
                        {
                            (mOwner.Control as AuthoringCommentComponent).Comments = this.Text;
                            mOwner.RaiseComponentChanged(null, null, null);
                        }
                        (mOwner.Control as AuthoringCommentComponent).Writecomments();
                        this.Visible = false;
                        // Detaching the editor lets the next click add it again on top.
                        this.Parent.Controls.Remove(this); 
                    }
                } catch (Exception exc) {
                    Trace.WriteLine(exc.Message);
                }
                base.OnLostFocus(e);
            }
        }
    }
}

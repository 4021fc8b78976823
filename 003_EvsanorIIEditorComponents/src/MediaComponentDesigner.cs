/*
 * Designer that shows a "Play"/"Stop" button over the designed control when the control receives a
 * left mouse press. WndProc creates one MediaPlayer button on first use, adds it to the control's
 * grandparent, and places it over the control with SetEditorBounds. The button toggles playback
 * through its MediaControl using the control's FilePath, and removes itself again when it loses
 * focus. The designer holds the button across clicks and disposes it with itself.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Evsanor.IIEditor.Components
{
    public class MediaComponentDesigner : ComponentPartsDesigner
    {
        private MediaPlayer Editor;

        public MediaComponentDesigner()
            : base()
        {
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && this.Editor != null)
            {
                this.Editor.Dispose();
            }
            base.Dispose(disposing);
        }


        private void SetEditorBounds()
        {

            // The control's bounds are in its parent's client coordinates, but the button lives in
            // the grandparent, so the rectangle goes to screen space and then into the
            // grandparent's client space. For example, bounds at (10,20) in a parent whose client
            // area starts at (5,5) inside the grandparent become (15,25).
            Control topParent = this.Control.Parent.Parent as Control;
            Rectangle contentRectangle =
              this.Control.Parent.RectangleToScreen(this.Control.Bounds);

            this.Editor.Bounds = topParent.RectangleToClient(contentRectangle);
        }
        // Handle mouse clicks in our parent UserControl.
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // 0x201 is the Win32 WM_LBUTTONDOWN message; base.WndProc runs first, so the
            // designer's normal handling of the press is kept.
            if (m.Msg == 0x201)
            {
                // The button is created once and then reused; OnLostFocus removes it from its
                // parent, so it is added again on every press.
                if (this.Editor == null)
                {
                    this.Editor = new MediaPlayer(this);
                }

                Control topParent = this.Control.Parent.Parent as Control;
                topParent.Controls.Add(this.Editor);
                // Matching the back colour and calling BringToFront after positioning makes the
                // button draw over the control it covers.
                this.Editor.BackColor = this.Control.BackColor;
                this.SetEditorBounds();
                this.Editor.Visible = true;
                this.Editor.BringToFront();

            }
        }

        // Class representing the preview button.
        protected class MediaPlayer : Button
        {
            private MediaComponentDesigner mOwner;
            private MediaControl media = new MediaControl();

            public MediaPlayer(MediaComponentDesigner owner)
            {
                this.mOwner = owner;
                this.Text = "Play";
            }

            // Hide the preview button and stop playback when it loses focus.
            protected override void OnLostFocus(System.EventArgs e)
            {
                // Failures while hiding, stopping or detaching are only traced, so
                // base.OnLostFocus still runs.
                try
                {
                    this.Visible = false;
                    this.media.StopAudioFile();
                    this.Text = "Play";
                    this.Parent.Controls.Remove(this);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
                base.OnLostFocus(e);
            }

            // Mono gives a button in the designer's view no focus when it is pressed, as Windows does
            protected override void OnMouseDown(MouseEventArgs e)
            {
                Focus();
                base.OnMouseDown(e);
            }

            protected override void OnClick(EventArgs e)
            {

                AudioPlaybackComponent audio = this.mOwner.Control as AudioPlaybackComponent;
                if (audio != null)
                {
                    // The caption is the only record of playback state; OnLostFocus resets it to
                    // "Play", so the next click starts again. If the control is not an
                    // AudioPlaybackComponent, only base.OnClick runs.
                    if (Text == "Play")
                    {
                        this.media.PlayAudioFile(audio.FilePath);
                        Text = "Stop";
                    }
                    else
                    {
                        this.media.StopAudioFile();
                        Text = "Play";
                    }
                }
                base.OnClick(e);
            }
        }

    }
}

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Evsanor.IIEditor.Components
{
	public class DragDropDesigner : ControlDesigner
	{
		bool NeedMouseDown;
		//
		//	CONTROL's DESIGNER (EXTENDER)
		//
		internal DragTokenGraphicComponent MyControl;

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);

			MyControl = component as DragTokenGraphicComponent;
			// get services
			ISelectionService selectionService = (ISelectionService)GetService(typeof(ISelectionService));
			IComponentChangeService changeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));

			// sign up events
			selectionService.SelectionChanged += new EventHandler(this.OnSelectionChanged);
			changeService.ComponentRemoving += new ComponentEventHandler(this.OnComponentRemoving);
		}

		private void OnSelectionChanged(Object sender, EventArgs e)
		{
			if (MyControl != null)
				MyControl.OnSelectionChanged();
		}
		private void OnComponentRemoving(Object sender, ComponentEventArgs e)
		{
			IComponentChangeService changeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
			IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));

			IComponent component = e.Component;
			DragTokenGraphicComponent graphic = MyControl;

		}

		protected override void Dispose(bool disposing)
		{
			ISelectionService selectionService = (ISelectionService)GetService(typeof(ISelectionService));
			IComponentChangeService changeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));

			// unsign bounded events
			selectionService.SelectionChanged -= new EventHandler(this.OnSelectionChanged);
			changeService.ComponentRemoving -= new ComponentEventHandler(this.OnComponentRemoving);

			base.Dispose(disposing);
		}

		protected override bool GetHitTest(System.Drawing.Point point)
		{
			// this function checks if "point" is within component body.
			if (NeedMouseDown && MyControl != null)
			{
				// where the pointer is: Mono passes a client point here, Windows a screen point
				point = MyControl.PointToClient(System.Windows.Forms.Control.MousePosition);
				((DragTokenGraphicComponent)Control).AddComponent(point);
				// the designer still takes the button's release: Mono's designer starts a drag at
				// the next move of the pointer until it has seen it
				return false;
			}
			return false;
		}

		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);

			if (m.Msg == 0x0204)		// WM_RBUTTONDOWN:
			{
				NeedMouseDown = true;
			}
			else
			{
				NeedMouseDown=false;
			}

		}

		public override SelectionRules SelectionRules
		{
			get 
			{
				return(SelectionRules.Visible | 
					SelectionRules.Moveable | 
					SelectionRules.TopSizeable |
					SelectionRules.LeftSizeable |
					SelectionRules.RightSizeable |
					SelectionRules.BottomSizeable);
			}
		}
	}
}

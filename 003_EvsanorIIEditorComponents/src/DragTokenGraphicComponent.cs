/*
 * A picture with drop targets and drag tokens on it, edited with DragDropDesigner: a right-click in
 * the designer adds a target at that point; the Targets and Tokens collections are edited with
 * TargetItemsEditor and TokenItemsEditor.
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
	[SerializableProperties("BackgroundImage,Targets,Tokens")]
	[BrowsableProperties("BackgroundImage,Targets,Tokens")]
	[TypeConverter(typeof(Evsanor.IIEditor.Framework.Serialization.ComponentConverter))]
	public class DragTokenGraphicComponent : ComponentBase
	{
		private TargetItemCollection _targets;
		private TokenItemCollection _tokens;

		public DragTokenGraphicComponent()
		{
			this.Size = new Size(300, 200);
			this.Targets = new TargetItemCollection();
			this.Tokens = new TokenItemCollection();
		}

		public TargetItemCollection Targets
		{
			get { return _targets; }
			set
			{
				_targets = value;
				_targets.SetCallback(new CollectionChangeEventHandler(Items_Changed));
				this.DrawControl();
			}
		}

		public TokenItemCollection Tokens
		{
			get { return _tokens; }
			set
			{
				_tokens = value;
				_tokens.SetCallback(new CollectionChangeEventHandler(Items_Changed));
				this.DrawControl();
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// the serializer adds the loaded items to the collections themselves
			this.DrawControl();
		}

		private void Items_Changed(object sender, CollectionChangeEventArgs e)
		{
			this.DrawControl();
		}

		/// <summary>
		/// Adds a drop target with its top left corner at the given client point.
		/// </summary>
		public void AddComponent(Point clientPt)
		{
			TargetItem target = new TargetItem();
			target.ID = (_targets.Count + 1).ToString("00");
			target.Name = string.Format("target{0}", _targets.Count + 1);
			target.Left = clientPt.X;
			target.Top = clientPt.Y;
			target.Border = BorderStyle.FixedSingle;
			_targets.Add(target);
			// set through its descriptor, so that the designer hears of the change
			TypeDescriptor.GetProperties(this)["Targets"].SetValue(this, _targets);
		}

		/// <summary>
		/// Called by the designer when its selection changes; the targets are redrawn.
		/// </summary>
		public void OnSelectionChanged()
		{
			Invalidate(true);
		}

		/// <summary>
		/// Shows each target as a DragTargetButton and each token as a TokenLabelRich at its place.
		/// </summary>
		private void DrawControl()
		{
			if (_targets == null || _tokens == null)
				return;
			while (this.Controls.Count > 0)
				this.Controls[0].Dispose();
			foreach (TargetItem item in _targets)
			{
				DragTargetButton target = new DragTargetButton();
				target.Name = item.Name;
				target.Bounds = new Rectangle(item.Left, item.Top, item.Width, item.Height);
				target.BorderStyle = item.Border;
				target.BackColor = item.TargetColor;
				this.Controls.Add(target);
			}
			foreach (TokenItem item in _tokens)
			{
				TokenLabelRich token = new TokenLabelRich();
				token.Item = item;
				token.Name = item.ID;
				token.Bounds = new Rectangle(item.Left, item.Top, item.Width, item.Height);
				token.ReadOnly = true;
				token.ScrollBars = RichTextBoxScrollBars.None;
				token.BackColor = item.TokenColor;
				token.Enabled = item.Enabled;
				if (item.RtfAnswer != null && item.RtfAnswer.StartsWith(@"{\rtf"))
					token.Rtf = item.RtfAnswer;
				else
					token.Text = item.ToString();
				token.SelectAll();
				token.SelectionAlignment = item.Alignment;
				this.Controls.Add(token);
				token.SetOriginalLocation();
			}
		}
	}
}

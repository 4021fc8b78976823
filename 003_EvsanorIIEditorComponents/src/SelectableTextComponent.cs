/*
 * Provides a designer-editable paragraph whose words the candidate selects at run time, plus the
 * helper types that support it. TextSourceResponse holds the ResponseItems and rebuilds its
 * SourceText when they change; through SetChangeCallback it tells SelectableTextComponent to
 * redraw. SelectableTextComponent lays out one ResponseLabel per item in a scrolling panel, tracks
 * how many are selected against the minimum and maximum, and derives its DisplayStatus and score
 * from the selected labels. TextComponentDesigner overlays a RichTextBox on a text component in
 * the designer and writes its RTF back on every change. TokenStore stores a string array edited as
 * comma-separated text.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Text;
using System.Collections.Specialized;
using Evsanor.IIEditor.Framework;
using Evsanor.IIEditor.Framework.Attribute;
using Evsanor.IIEditor.Framework.Scoring;
using Evsanor.IIEditor.Components;

#region Helping classes
internal class TokenLabel : System.Windows.Forms.Label
{
	/// <summary>
	/// Stores a location captured by SetOriginalLocation so SetToOriginalLocation can move the
	/// label back to it later.
	/// </summary>
	private Point _originalPlacement;
	public Point OriginalLocation
	{
		get
		{
			return _originalPlacement;
		}
	}

	public void SetOriginalLocation()
	{
		_originalPlacement = this.Location;
	}
	public void SetToOriginalLocation()
	{
		this.Location = _originalPlacement;
	}
}

internal class TokenLabelRich :Evsanor.IIEditor.Framework.FormattedTextBox
{
	private Point _originalPlacement;
	private string _ID;
	private TokenItem _Item;
	public TokenItem Item
	{
		get { return _Item; }
		set { _Item = value; }
	}
	public Point OriginalLocation
	{
		get
		{
			return _originalPlacement;
		}
	}

	public void SetOriginalLocation()
	{
		_originalPlacement = this.Location;
	}
	public void SetToOriginalLocation()
	{
		this.Location = _originalPlacement;
	}
}

internal class TargetLabel : System.Windows.Forms.Label
{
	/// <summary>
	/// Fixed in the constructor; the label has no setter to retarget it to another item.
	/// </summary>
	private ResponseItem _responseItem;

	public ResponseItem Item
	{
		get
		{
			return _responseItem;
		}
	}

	public TargetLabel(ResponseItem item)
	{
		_responseItem = item;
	}
}

internal class GraphicTargetLabel : System.Windows.Forms.Label
{
	private string _ID;
	public string ID
	{
		get
		{
			return _ID;
		}
		set
		{
			_ID = value;
		}
	}
}
#endregion

#region TokenStore
[Serializable]
[Editor(typeof(TokenStore.TokenEditor), typeof(System.Drawing.Design.UITypeEditor))]
public class TokenStore
{
	internal class TokenEditor : System.ComponentModel.Design.ArrayEditor
	{
		public TokenEditor(Type type) : base(type)
		{}


		public override object EditValue(ITypeDescriptorContext context, IServiceProvider sp, object value)
		{
			TokenStore store = value as TokenStore;
			// The form is filled from the current Items; on Cancel the same store is returned
			// unchanged.
			TokenEditorForm tokenEditor = new TokenEditorForm(store.Items);
			tokenEditor.ShowDialog();

			if (tokenEditor.DialogResult == DialogResult.OK)
			{
				// Accepting builds a new TokenStore instead of changing the old one, so the
				// property receives a different object.
				store = new TokenStore();
				store.Items = tokenEditor.Tokens;
			}

			value = store;
			return store;
		}

		private class TokenEditorForm : Form
		{
			public string[] Tokens
			{
				get
				{
					// An empty box gives an empty array; otherwise Split returns one entry per
					// comma-separated piece, empty pieces included.
					if (tb.Text.Length == 0)
					{
						return new string [] {};
					}
					return tb.Text.Split(',');
				}
			}
			private Button okButton = new Button();
			private Button cancelButton = new Button();
			private Label lbl = new Label();
			private TextBox tb = new TextBox();
			public TokenEditorForm(string[] inputTokens)
			{
				okButton.Text = "OK";
				cancelButton.Text = "Cancel";
				this.CancelButton = cancelButton;
				this.Controls.Add(okButton);
				this.Controls.Add(cancelButton);
				this.Controls.Add(lbl);
				this.Controls.Add(tb);
				cancelButton.Top = okButton.Top = 50;
				okButton.Left = 0;
				cancelButton.Left = okButton.Width + 10;
				lbl.Text = "Enter a comma separated list of token strings";
				lbl.Dock = DockStyle.Top;
				tb.Dock = DockStyle.Top;
				okButton.Click+=new EventHandler(okButton_Click);
				cancelButton.Click+=new EventHandler(cancelButton_Click);
				tb.TextChanged += new EventHandler(Text_Changed);
				// Joins the incoming tokens with commas, for example {"a","b"} becomes "a,b" with
				// no trailing comma.
				for (int i = 0;i < inputTokens.Length;i++)
				{
					tb.Text += inputTokens[i];
					if (i < inputTokens.Length - 1)
					{
						tb.Text += ",";
					}
				}
			}

			private void okButton_Click(object sender, EventArgs e)
			{
				DialogResult = DialogResult.OK;
			}

			private void cancelButton_Click(object sender, EventArgs e)
			{
				DialogResult = DialogResult.Cancel;
			}

			private void Text_Changed(object sender, EventArgs e)
			{
				// Only the last token is checked: typing a 16th character into it removes the
				// final character of the text and moves the caret to the end.
				string[] tokens = tb.Text.Split(',');
				int lastLength = tokens[tokens.GetLength(0)-1].Length;
				if (lastLength > 15)
				{
					tb.Text = tb.Text.Substring(0,tb.Text.Length -1);
					tb.Select(tb.Text.Length,1);
				}
			}
		}

	}

	public string[] Items = new string[] {};

	#region Text
	public override string ToString()
	{
		return string.Format("{0} Tokens", Items.Length);
	}
	#endregion

}
#endregion

namespace Evsanor.IIEditor.Components
{
	#region TextSourceResponse
	[Serializable]
	[Editor(typeof(ParagraphTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public class TextSourceResponse
	{
		/// <summary>
		/// Marked NonSerialized so the callback does not travel with the object when it is
		/// serialized.
		/// </summary>
		[NonSerialized]RefreshEventHandler _callback;
		public string SourceText 
		{ 
			get
			{
				// Returns an empty string instead of null, so callers can compare against
				// string.Empty.
				if (_sourceText != null)
				{
					return _sourceText;
				}
				return string.Empty;
			}
			set 
			{ 
				_sourceText = value;
			}
		}

		public ResponseItemCollection ResponseItems
		{
			get
			{
				return _responseItems;
			}
			set
			{
				_responseItems = value;
			}
		}
		string _sourceText = string.Empty;
		ResponseItemCollection _responseItems = new ResponseItemCollection();

		#region Text
		public override string ToString()
		{
			// Counts every response item, whatever its type.
			return string.Format("{0} words total", _responseItems.Count);
		}

		/// <summary>
		/// Runs whenever the item collection changes once SetChangeCallback has been called,
		/// rebuilding SourceText before the owner is told.
		/// </summary>
		private void Responses_OnResponseItemCollection_Changed(object sender, CollectionChangeEventArgs e)
		{
			BuildSourceText();
			if (_callback != null)
			{
				_callback(new RefreshEventArgs(this));
			}

		}

		/// <summary>
		/// Text items are written padded with spaces and other items in braces, so a text item
		/// "cat" followed by another item "dog" gives " cat  {dog} ".
		/// </summary>
		private void BuildSourceText()
		{
			StringBuilder sb = new StringBuilder();

			for (int i = 0; i < _responseItems.Count; i++)
			{
				if (_responseItems[i].Type == RESPONSE_TYPE.TEXT)
				{
					sb.AppendFormat(" {0} ",_responseItems[i]);
				} else {
					sb.AppendFormat(" {{{0}}} ",_responseItems[i]);
				}
			}
			_sourceText = sb.ToString();
		}

		#endregion


		/// <summary>
		/// Has to be called again for each new collection, since it hooks the collection that is
		/// current at the time of the call.
		/// </summary>
		public void SetChangeCallback(RefreshEventHandler callback)
		{
			_callback = callback;
			_responseItems.SetCallback(new CollectionChangeEventHandler(Responses_OnResponseItemCollection_Changed));
		}
	}
	#endregion

	#region TextComponentDesigner
	public class TextComponentDesigner : ComponentPartsDesigner
	{ 
		protected class TextEditor : RichTextBox 
		{ 
			TextComponentDesigner mOwner; 
			Crownwood.Magic.Menus.PopupMenu popup;
			
			public TextEditor(TextComponentDesigner owner) 
			{ 
				mOwner = owner; 
				// Starts from the component's current RTF; the font is then set to Arial 11.
				this.Rtf = ((ITextComponent)owner.Control).Rtf; 
				this.SelectionFont = this.Font = new Font("Arial", 11f); 
				CreatePopupMenu();
			} 
			/// <summary>
			/// Each keystroke copies the RTF to the component and raises a change so the designer
			/// records the edit; any error is only traced, so typing continues.
			/// </summary>
			protected override void OnTextChanged(EventArgs e) 
			{ 
				try 
				{ 
					if (mOwner.Control != null) 
					{
						((ITextComponent)mOwner.Control).Rtf = this.Rtf; 
						mOwner.RaiseComponentChanged(null, null, null); 
					} 
				} 
				catch (Exception ex) 
				{ 
					System.Diagnostics.Trace.WriteLine(ex.Message); 
				} 
				base.OnTextChanged(e); 
			} 
			/// <summary>
			/// When focus leaves, any RTF still out of sync is written back, then the overlay hides
			/// and removes itself from its parent.
			/// </summary>
			protected override void OnLostFocus(EventArgs e) 
			{ 
				try 
				{ 
					if (((ITextComponent)mOwner.Control).Rtf != this.Rtf) 
					{ 
						((ITextComponent)mOwner.Control).Rtf = this.Rtf; 
						mOwner.RaiseComponentChanged(null, null, null); 
					} 
					this.Visible = false; 
					if (Parent != null) 
					{
						Parent.Controls.Remove(this); 
					} 
				} 
				catch (Exception ex) 
				{ 
					System.Diagnostics.Trace.WriteLine(ex.Message); 
				} 
				base.OnLostFocus(e); 
			} 

			private void CreatePopupMenu()
			{
				popup = new Crownwood.Magic.Menus.PopupMenu();
				Crownwood.Magic.Menus.MenuCommand fontCommand = new Crownwood.Magic.Menus.MenuCommand("Font", new EventHandler(OnFontClick));
				Crownwood.Magic.Menus.MenuCommand superscriptCommand = new Crownwood.Magic.Menus.MenuCommand("Superscript", new EventHandler(OnSuperScript));
				Crownwood.Magic.Menus.MenuCommand subscriptCommand = new Crownwood.Magic.Menus.MenuCommand("Subscript", new EventHandler(OnSuperScript));
				Crownwood.Magic.Menus.MenuCommand normalCommand = new Crownwood.Magic.Menus.MenuCommand("Normal", new EventHandler(OnSuperScript));
				Crownwood.Magic.Menus.MenuCommand alignCommand = new Crownwood.Magic.Menus.MenuCommand("Align");
				Crownwood.Magic.Menus.MenuCommand leftCommand = new Crownwood.Magic.Menus.MenuCommand("Left", new EventHandler(OnAlign));
				Crownwood.Magic.Menus.MenuCommand centerCommand = new Crownwood.Magic.Menus.MenuCommand("Center", new EventHandler(OnAlign));
				Crownwood.Magic.Menus.MenuCommand rightCommand = new Crownwood.Magic.Menus.MenuCommand("Right", new EventHandler(OnAlign));
				alignCommand.MenuCommands.AddRange(new Crownwood.Magic.Menus.MenuCommand[] { leftCommand, centerCommand, rightCommand });
				popup.MenuCommands.AddRange(new Crownwood.Magic.Menus.MenuCommand[] { fontCommand, superscriptCommand, subscriptCommand, normalCommand, alignCommand });
			}

			private void OnAlign(object sender, EventArgs e)
			{
				Crownwood.Magic.Menus.MenuCommand command = (Crownwood.Magic.Menus.MenuCommand)sender;
				HorizontalAlignment alignment;
				// Any text other than Right or Center falls back to Left.
				switch (command.Text)
				{
					case "Right":
						alignment = HorizontalAlignment.Right;
						break;
					case "Center":
						alignment = HorizontalAlignment.Center;
						break;
					default:
						alignment = HorizontalAlignment.Left;
						break;
				}
				this.SelectionAlignment = alignment;
				((FormattedTextComponent)mOwner.Control).Rtf = this.Rtf;
			}

			private void OnSuperScript(object sender, EventArgs e)
			{
				Crownwood.Magic.Menus.MenuCommand command = (Crownwood.Magic.Menus.MenuCommand)sender;
				if (command.Text == "Superscript")
				{
					// Raises the selection by half the font height, for example 9 pixels for an
					// 18-pixel font; Subscript lowers it by the same amount.
					this.SelectionCharOffset = this.SelectionFont.Height / 2;
				}
				else if (command.Text == "Subscript")
				{
					this.SelectionCharOffset = -this.SelectionFont.Height / 2;
				}
				if (command.Text == "Normal")
				{
					this.SelectionCharOffset = 0;
				}
				((FormattedTextComponent)mOwner.Control).Rtf = this.Rtf;
			}

			private void OnFontClick(object sender, EventArgs e)
			{
				FontDialog dialog = new FontDialog();
				dialog.Font = this.SelectionFont;
				dialog.Color = this.SelectionColor;
				dialog.ShowColor = true;
				dialog.ShowEffects = true;
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					this.SelectionFont = dialog.Font;
					this.SelectionColor = dialog.Color;
				}
				((FormattedTextComponent)mOwner.Control).Rtf = this.Rtf;
			}

			protected override void OnMouseUp(MouseEventArgs e)
			{
				// A right click opens the formatting menu and is not passed to the base handler.
				if (popup != null && e.Button == MouseButtons.Right)
				{
					popup.TrackPopup(this.PointToScreen(new Point(e.X, e.Y)));
					return;
				}
				base.OnMouseUp(e);
			}
		} 
		TextEditor Editor; 
		
		public TextComponentDesigner() : base() 
		{ 
		} 
		
		protected override void Dispose(bool disposing) 
		{ 
			if (disposing && Editor != null) 
			{ 
				Editor.Dispose(); 
			} 
			base.Dispose(disposing); 
		} 
		
		private void SetEditorBounds() 
		{ 
			// Control.Bounds is in the parent's coordinates; it is turned into screen coordinates
			// and then into the grandparent's, where the overlay is placed.
			Control c = Control.Parent.Parent; 
			Rectangle r = Control.Parent.RectangleToScreen(Control.Bounds); 
			Editor.Bounds = c.RectangleToClient(r); 
		} 
		
		protected override void WndProc(ref System.Windows.Forms.Message m) 
		{ 
			base.WndProc (ref m); 
			const int WM_LBUTTONDOWN = 0x0201; 
			
			const int WM_MOVE = 0x3; 
			const int WM_SIZE = 0x5; 
			const int WM_SIZING = 0x214; 
			const int WM_MOVING = 0x216; 

			switch (m.Msg) 
			{ 
				// A left click in the designer creates the overlay once, adds it to the
				// grandparent, sizes it over the component and gives it focus for editing.
				case WM_LBUTTONDOWN: 
					if (Editor == null) 
					{
						Editor = new TextEditor(this); 
					} 
					Editor.Rtf = ((ITextComponent)Control).Rtf; 
					Control c = Control.Parent.Parent; 
					c.Controls.Add(Editor); 
					Editor.BackColor = Control.BackColor; 
					SetEditorBounds(); 
					Editor.Rtf = ((ITextComponent)Control).Rtf; 
					Editor.Visible = true; 
					Editor.BringToFront(); 
					Editor.Focus(); 
					break;

				case WM_MOVE: 
				case WM_SIZE: 
				case WM_SIZING: 
				case WM_MOVING: 
					// Move and size messages keep an existing overlay aligned with the component.
					if (Editor != null) 
					{
						SetEditorBounds(); 
					} 
					break; 
			} 
		} 
	} 
	#endregion 
	
	#region SelectableTextComponent
	[SerializableProperties("Source,MinimumResponses,MaximumResponses,HighlightColor,MinimumScore,MaximumScore,WeightedScoring")]
	[BrowsableProperties("Source,Font,Responses,MinimumResponses,MaximumResponses,HighlightColor,MinimumScore,MaximumScore,WeightedScoring")]
	public class SelectableTextComponent : ComponentBase, IScoringComponent
	{
		private const int WM_LBUTTONUP = 0x0202;
		private bool _inEditor;
		private bool _showCorrect;
		/// <summary>
		/// Int32.MaxValue and 0 both mean unset; ProcessUpdate then replaces them with the item
		/// count.
		/// </summary>
		private int _maximumResponses = Int32.MaxValue;
		private int _minimumResponses;
		/// <summary>
		/// Number of labels currently selected; Label_Click and SetCurrentState keep it up to date
		/// and compare it to the two limits.
		/// </summary>
		private int _currentResponses;
		private string lastSelected = string.Empty;
		private DisplayStatus _status = DisplayStatus.Viewed;
		/// <summary>
		/// Once true, ProcessUpdate returns at once, so the labels and the candidate's selections
		/// are never rebuilt.
		/// </summary>
		private bool _hasSelected;
		private Color _HighlightColor = Color.Yellow;


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public TextSourceResponse Source
		{
			get
			{
				return _responses;
			}
			set
			{
				// In design mode the new source is hooked so later item edits redraw the control;
				// the labels are then rebuilt from it.
				_responses = value;
				if (this.DesignMode)
				{
					_responses.SetChangeCallback(new RefreshEventHandler(Responses_OnSourceText_Changed));
				}
				ProcessUpdate();
			}
		}

		public Color HighlightColor
		{
			get
			{ 
				return _HighlightColor;
			}
			set 
			{ 
				_HighlightColor = value;
			}
		}

		TextSourceResponse _responses = new TextSourceResponse();

		private Panel panel1;

		public override Color BackColor
		{
			set 
			{
				// Rebuilds because each label takes the back color when it is created.
				base.BackColor = value;
				ProcessUpdate();
			}
		}

	#region Scoring
		private int _minimumScore;
		private int _maximumScore = 1;
		private ScoreInfo _scoreInfo = new ScoreInfo();
		private bool _weightedScoring;

		public int MinimumResponses
		{
			get{return _minimumResponses;}
			set{_minimumResponses = value;}
		}

		public int MaximumResponses
		{
			get{return _maximumResponses;}
			set{_maximumResponses = value;}
		}

		public ResponseItemCollection Responses
		{
			get{return _responses.ResponseItems;}
		}

		public bool IsCorrect
		{
			// Both strings list IDs in item order, since labels are added in that order, so they
			// are equal only when exactly the correct items are selected.
			get{return (GetCandidateResponse() == GetCorrectResponse());}
		}

		#region IScoringComponent Members

		public bool IsScored{get{return true;}}

		[IsBrowsable]
		[System.ComponentModel.Description("The correct response to the item")]
		public string CorrectResponse{get{return GetCorrectResponse();}}

		public int MinimumScore
		{
			get{return _minimumScore;}
			set{_minimumScore = value;}
		}

		public int MaximumScore
		{
			get{return _maximumScore;}
			set{_maximumScore = value;}
		}

		public bool WeightedScoring
		{
			get{return _weightedScoring;}
			set{_weightedScoring = value;}
		}
		#endregion
	#endregion


		public SelectableTextComponent()
		{
			InitializeComponent();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			if (this.DesignMode)
			{
				// In design mode, hooks the default or deserialized source so edits made in the
				// designer redraw the labels.
				_responses.SetChangeCallback(new RefreshEventHandler(Responses_OnSourceText_Changed));
			}
		}

		#region Resizing SelectableText
		bool isresized = false;
		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			// Only sets a flag; the labels are rebuilt once, when mouse capture changes at the end
			// of the resize, not on every size step.
			isresized = true;

		}

		protected override void WndProc(ref System.Windows.Forms.Message m) 
		{
			const int WM_CAPTURECHANGED = 0x0215;
			if(m.Msg == WM_CAPTURECHANGED && isresized)
			{
				isresized = false;
				ProcessUpdate();
			}
			base.WndProc(ref m);
		}
		#endregion

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel1.AutoScroll = true;
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Name = "panel1";
			this.Font = new System.Drawing.Font("Arial", 12F);
			this.Controls.Add(this.panel1);
			this.Name = "SelectableTextComponent";
			this.Size = new System.Drawing.Size(400, 200);
			this.ResumeLayout(false);
		}



		private void Label_Click(object sender, EventArgs e)
		{
			if (!this.DesignMode)
			{
				ResponseLabel label = (ResponseLabel)sender;
				// With the maximum already selected, a click on an unselected label only shows a
				// message; any other click toggles the label and adjusts the count.
				if (!label.Selected && _currentResponses == _maximumResponses)
				{
					_Parent.ShowMessage(string.Format("You are allowed to select a maximum of {0} responses.",_maximumResponses), default(VTSExternalItem.vtsMsgBoxStyle),"Too many responses");
				}
				else
				{
					label.Select();
					_currentResponses = (label.Selected) ? _currentResponses + 1 : _currentResponses - 1;
				}

				// The status follows the count: none selected is Viewed, at least MinimumResponses
				// is Completed_100, anything between is Browsed. With a minimum of 2, one
				// selection gives Browsed.
				if (_currentResponses == 0)
				{
					_status = DisplayStatus.Viewed;
				}
				else if (_currentResponses >= _minimumResponses)
				{
					_status = DisplayStatus.Completed_100;
				}
				else
				{
					_status = DisplayStatus.Browsed;
				}
				_hasSelected = true;
				return;
			}
		}

		private void Responses_OnSourceText_Changed(RefreshEventArgs e)
		{
			ProcessUpdate();
			// Lowers the maximum to the number of items if it is higher, for example 10 becomes 4
			// when only four items exist.
			if (_maximumResponses > _responses.ResponseItems.Count)
			{
				_maximumResponses = _responses.ResponseItems.Count;
			}
		}

		public override void UpdateControl()
		{
			ProcessUpdate();
		}

		private void ProcessUpdate()
		{
			if (panel1 == null || _hasSelected)
			{
				return;
			}
			// Old labels are disposed in reverse order before the panel is cleared, then a new set
			// is built.
			for (int i = panel1.Controls.Count - 1; i >= 0; i--)
			{
				panel1.Controls[i].Dispose();
			}
			panel1.Controls.Clear();
			panel1.Height = this.Height;
			panel1.Width = this.Width;
			if (_responses.SourceText == string.Empty)
			{
				Label l = new Label();
				l.AutoSize = true;
				l.Text = "No source text entered.";
				panel1.Controls.Add(l);
			}
			else
			{
				int left = 10;
				int top = 10;
				foreach (ResponseItem item in _responses.ResponseItems)
				{
					// Labels flow left to right from (10,10) with 3 pixels between them.
					ResponseLabel label = new ResponseLabel(item, BackColor, _HighlightColor);
					label.AutoSize = true;
					label.Left = left;
					label.Top = top;
					if (item.Correct)
					{
						// Correct items are shown selected in the designer, or when InitState
						// turned on the Scoring option.
						if (this.DesignMode || _showCorrect)
						{
							label.Select();
						}
					}
					if (!this.DesignMode)
					{
						label.Click += new EventHandler(Label_Click);
					}
					panel1.Controls.Add(label);
					// A label that would end past Width-5 wraps: with Width 400, a 30-wide label
					// at left 380 reaches 410, so it moves to x 10 one row down, 2 pixels below
					// its old row.
					if (label.Left  + label.Width > this.Width - 5)
					{
						label.Left = 10;
						left = 10 + label.Width + 3;
						top = label.Top = label.Top + label.Height + 2;
					}
					else
					{
						left += label.Width + 3;
					}
					if (item.Type == RESPONSE_TYPE.TEXT && item.TextAnswer.EndsWith(Environment.NewLine))
					{
						top += label.Height + 10;
						left = 10;
					}
				}
			}
			if (_maximumResponses == Int32.MaxValue || _maximumResponses == 0)
			{
				_maximumResponses = _responses.ResponseItems.Count;
			}
		}

		public override bool Validate(ArrayList errors)
		{
			// An empty paragraph gives a warning and fails without checking the items.
			if (_responses.SourceText == string.Empty)
			{
				errors.Add(new ErrorReport(this.DisplayName, string.Format("Warning: No paragraph text has been entered for control {0}", Name),ERROR_LEVEL.ERROR_WARNING));
				return false;
			}
			return _responses.ResponseItems.Validate(errors);

		}

		#region Public methods
		public decimal GetCandidateScore()
		{
			// Sums the Weight of every selected label; unselected labels add nothing.
			decimal d = new decimal(0);
			foreach(Control c in this.panel1.Controls)
			{
				ResponseLabel l = c as ResponseLabel;
				if (l != null)
				{
					if (l.Selected)
					{
						d += l.Weight;
					}
				}
			}
			return d;
		}

		/// <summary>
		/// Sums the Weight of all items marked correct, whether or not they are selected.
		/// </summary>
		public decimal GetMaximumScore()
		{
			decimal d = new decimal(0);
			foreach(ResponseItem item in _responses.ResponseItems)
			{
				if (item.Correct)
				{
					d += item.Weight;
				}
			}
			return d;

		}
		/// <summary>
		/// Joins the IDs of correct items with '*', so IDs 3 and 7 give "3*7"; the trailing
		/// separator is removed.
		/// </summary>
		public string GetCorrectResponse()
		{
			StringBuilder sb = new StringBuilder();
			foreach(ResponseItem item in _responses.ResponseItems)
			{
				if (item.Correct)
				{
					sb.AppendFormat("{0}*", item.ID);
				}
			}
			if (sb.Length > 1)
			{
				sb.Remove(sb.Length - 1, 1);
			}
			return sb.ToString();
		}

		public void SetCorrectResponse(string responseString)
		{
			StringCollection sc = new StringCollection();
			// Items whose ID appears among the '*'-separated parts become correct and all others
			// are cleared, then the labels are redrawn.
			sc.AddRange(responseString.Split('*'));
			foreach(ResponseItem item in _responses.ResponseItems)
			{
				if (sc.Contains(item.ID))
				{
					item.Correct = true;
				}
				else
				{
					item.Correct = false;
				}
			}
			ProcessUpdate();
		}

		public void InitState(ItemOptions options, bool showInTestDriver)
		{
			// ShowSolution sets _inEditor and Scoring sets _showCorrect; each is checked as its
			// own bit of the options.
			_inEditor = (options & ItemOptions.ShowSolution) == ItemOptions.ShowSolution;
			_showCorrect = (options & ItemOptions.Scoring) == ItemOptions.Scoring;
		}

		/// <summary>
		/// Same format as GetCorrectResponse, but built from the labels now selected, in panel
		/// order.
		/// </summary>
		public string GetCandidateResponse()
		{
			StringBuilder sb = new StringBuilder();
			foreach (Control c in this.panel1.Controls)
			{
				ResponseLabel l = c as ResponseLabel;
				if (l != null && l.Selected)
				{
					sb.AppendFormat("{0}*",l.ID);
				}
			}
			if (sb.Length > 0)
			{
				sb.Remove(sb.Length - 1,1);
			}
			return sb.ToString();
		}
		
		public void SetCandidateResponse(string reponseString)
		{
		}


		public string GetCurrentState()
		{
			return GetCandidateResponse();
		}

		/// <summary>
		/// Selects labels whose ID is in the saved string, then counts every selected label, so
		/// selections made earlier are kept and counted too.
		/// </summary>
		public void SetCurrentState(string state)
		{
			StringCollection sc = new StringCollection();
			sc.AddRange(state.Split('*'));
			_currentResponses = 0;
			foreach (Control c in this.panel1.Controls)
			{
				ResponseLabel l = c as ResponseLabel;
				if (l != null)
				{
					if (sc.Contains(l.ID))
					{
						l.Select(true);
					}
					if (l.Selected) _currentResponses++;
				}
			}
			// Uses the same status rule as Label_Click, and sets _hasSelected so a later update
			// cannot rebuild the labels and lose the restored state.
			_status = _currentResponses == 0 ? DisplayStatus.Viewed : (_currentResponses >= _minimumResponses ? DisplayStatus.Completed_100 : DisplayStatus.Browsed);
			_hasSelected = true;
		}
		#endregion

		#region IStandaloneItem Members
		public virtual DisplayStatus DisplayStatus
		{
			get{return _status;}
		}

		public ScoreInfo ScoreInfo
		{
			// Copies the current scoring settings and items into the shared ScoreInfo on each
			// read, with one point per response.
			get
			{
				_scoreInfo.IsWeighted = _weightedScoring;
				_scoreInfo.MaximumScore = _maximumScore;
				_scoreInfo.MinimumScore = _minimumScore;
				_scoreInfo.Responses = _responses.ResponseItems;
				_scoreInfo.ScorePerResponse = 1;
				return _scoreInfo;
			}
		}
		#endregion
	}
	#endregion
}

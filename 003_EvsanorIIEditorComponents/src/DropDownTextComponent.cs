/*
 * Renders a paragraph as flowing labels with a drop-down list for each answer item, and scores the
 * candidate's choices. ProcessUpdate rebuilds the panel from Source: ProcessItems first turns
 * brace-wrapped text items into choice lists, and then the controls are laid out left to right,
 * wrapping near the right edge. Correctness, score, completion status and saved answers are all
 * read from the combo boxes currently in panel1, so they reflect the last rebuild. After
 * SetCurrentState restores answers, _hasSelected blocks further rebuilds so the restored choices
 * are not cleared. In design mode the response source calls back on each change to redraw.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VTSExternalItem;
using Evsanor.IIEditor.Framework;
using Evsanor.IIEditor.Framework.Attribute;
using Evsanor.IIEditor.Framework.Serialization;
using System.Text;

namespace Evsanor.IIEditor.Components
{
	/// <summary>
	/// Paragraph of text with drop-down lists for the responses.
	/// </summary>
	[BrowsableProperties("Source,Font,Responses,MinimumResponses,MaximumResponses,MinimumScore,MaximumScore,WeightedScoring")]
	[SerializableProperties("Source,MinimumResponses,MaximumResponses,MinimumScore,MaximumScore,WeightedScoring")]
	public class DropDownTextComponent : ComponentBase,IScoringComponent
	{
		private bool _inEditor = false;

		private bool _showCorrect = false;

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		public TextSourceResponse Source
		{
			get{ return this._responses; }
			set
			{ 
				// In design mode the new source gets the refresh callback, and every assignment
				// rebuilds the controls.
				this._responses = value;
				if (this.DesignMode)
					_responses.SetChangeCallback( new RefreshEventHandler( Responses_OnSourceText_Changed ) );
				ProcessUpdate(); 
			}
        }   

		private int _minimumResponses = 0;
		public int MinimumResponses
		{
			get{ return this._minimumResponses; }
			set
			{ this._minimumResponses = value; }
		}

		/// <summary>
		/// int.MaxValue means the number of answers has no practical limit.
		/// </summary>
		private int _maximumResponses = int.MaxValue;
		public int MaximumResponses
		{
			get{ return this._maximumResponses; }
			set
			{ this._maximumResponses = value; }
		}

		public ResponseItemCollection Responses
		{
			// Returns the live collection of the current Source, so edits to it apply to the
			// component.
			get	{	return this._responses.ResponseItems;	}
		}

		public bool IsCorrect
		{
			get	{	return GetIsCorrect(); } 
		}

		[IsBrowsable]  
		[Description("The correct response to the item")]
		public string CorrectResponse
		{
			get{	return GetCorrectResponse(); } 
		}

		public override Font Font
		{
			get
			{
				return base.Font;
			}
			set
			{       
				// Combo widths are measured with this font, so a change rebuilds the layout.
				base.Font = value;
				ProcessUpdate();
			}
		}

		public bool IsScored
		{
			get { return true; }
		}

		/// <summary>
		/// Minimum Score that can be achieved.
		/// </summary>
		public int MinimumScore
		{
			get { return _minimumScore; }
			set { _minimumScore = value; }
		}

		/// <summary>
		/// Maximum Score that can be achieved.
		/// </summary>
		public int MaximumScore
		{
			get { return _maximumScore; }
			set { _maximumScore = value; }
		}

		/// <summary>
		/// Indicates if scoring weights will be applied to response scoring.
		/// </summary>
		public bool WeightedScoring
		{
			get { return _weightedScoring; }
			set { _weightedScoring = value; }
		}

		#region Private Members
		private Panel panel1;
		private int _minimumScore = 0;
		private int _maximumScore = 1;
		private bool _weightedScoring = true;
		private DisplayStatus _status = DisplayStatus.Empty;
		private Color _fontColor = Color.Black;
		private TextSourceResponse _responses = new TextSourceResponse();
		private Evsanor.IIEditor.Framework.Scoring.ScoreInfo _scoreInfo = new Evsanor.IIEditor.Framework.Scoring.ScoreInfo();
		#endregion


		public DropDownTextComponent()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Set once answers are restored; from then on ProcessUpdate returns without rebuilding.
		/// </summary>
		private bool _hasSelected = false;

		/// <summary>
		/// Initializes the component and its sub-components.
		/// </summary>
		/// <returns>No returns.</returns>
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			this.panel1.AutoScroll = true;
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(424, 256);
			this.panel1.TabIndex = 0;
			this.Controls.Add(panel1);
			this.Font = new Font("Arial",12);
			this.ForeColor = Color.Black;
			this.Name = "DropDownTextComponent";
			this.Size = new System.Drawing.Size(424, 256);
			this.ResumeLayout(false);

		}
		#endregion

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout (levent);
			// Only in design mode does a relayout rebuild, so at run time a resize does not rewrap
			// the controls.
			if (panel1 != null && this.DesignMode)
				this.ProcessUpdate();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			if (this.DesignMode)
				_responses.SetChangeCallback( new RefreshEventHandler( Responses_OnSourceText_Changed ) );
		}

		private void Responses_OnSourceText_Changed(RefreshEventArgs e)
		{
			if (this.DesignMode)
				ProcessUpdate();
		}

		private void cb_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Counts the combos whose SelectedIndex is above 0, because index 0 is the blank
			// entry.
			int count = 0;

			foreach(Control c in panel1.Controls)
			{
				ComboBox cb = c as ComboBox;

				if (cb != null && cb.SelectedIndex >0)
					count += 1;
			}

			if ( count > _maximumResponses)
			{
				// With a maximum of 2, choosing a third answer gives a count of 3. The message is
				// shown and the sender is reset to the blank entry, which raises this handler
				// again; that pass counts 2 and sets the status.
				_Parent.ShowMessage(string.Format("You only allowed to answer {0} text boxes",
					_maximumResponses),VTSExternalItem.vtsMsgBoxStyle.vtsMsgInformation,"Maximum Responses Exceeded");
				((ComboBox)sender).SelectedIndex = 0;
				return;
			}

			// With a minimum of 3 and two answers chosen, the status is Partial; with the default
			// minimum of 0, any answer makes it Complete.
			if ( count == 0)
				_status = DisplayStatus.Empty;
			else if ( count >= _minimumResponses )
				_status = DisplayStatus.Complete;
			else
				_status = DisplayStatus.Partial;
		}



		public override void UpdateControl()
		{
			ProcessUpdate();
		}

		private void ProcessUpdate()
		{
			if (panel1 == null || _hasSelected) return;
				
			// ProcessItems changes the response items before they are laid out.
			ProcessItems();

			panel1.Controls.Clear();
			panel1.Height = Height;
			panel1.Width = Width;

			// An empty source produces only a placeholder label.
			if (_responses.SourceText == string.Empty)
			{
				Label label = new Label();
				label.AutoSize = true;
				label.Text = "No source text entered.";
				panel1.Controls.Add( label);
				return;
			}

			int left = 10;
			int top = 10;

			foreach(ResponseItem ri in _responses.ResponseItems)
			{
				if (ri.Type == RESPONSE_TYPE.TEXT)				
				{
					Label label = new Label();
					label.AutoSize = true;
					label.Font = ri.Font;
					label.Left = left;
					label.Top = top;
					label.Text = ri.TextAnswer;
					panel1.Controls.Add( label);

					// If the control's right edge passes Width-15, it moves to a new row at x=10.
					// For example, with Width 424, a label at left 380 and width 50 reaches 430,
					// which is over 409, so it moves to x=10 and the next item starts at 62.
					left += label.Width + 2;
					if (label.Left+label.Width > Width-15)
					{
						label.Left = 10;
						left = 10 + label.Width + 2;
						top = label.Top = label.Top + label.Height+10;
					}

					// A text item ending in a newline forces the next item onto a new row.
					if (ri.TextAnswer.EndsWith(System.Environment.NewLine))
					{
						top += label.Height + 10;
						left = 10;
					}

				}
				else if (ri.Type == RESPONSE_TYPE.ANSWER)
				{
					// The Graphics object is used only to measure option text for the combo width.
					Graphics g = Graphics.FromHwnd(this.Handle);

					ComboBox cb = new ComboBox();
					// The blank first entry has an empty ID; FindIndexOfItem falls back to index 0
					// for unknown IDs.
					ResponseItem emptyItem = new ResponseItem();
					emptyItem.ID = string.Empty;
	
					// The combo's name is the response ID, and it is the key in saved answer
					// strings.
					cb.Name = ri.ID;
					cb.Left = left;
					cb.Top = top - 3;
					cb.ValueMember = "ID";
					cb.DisplayMember = "TextAnswer";
					
					cb.ContextMenu = new ContextMenu();
					cb.DropDownStyle = ComboBoxStyle.DropDownList;
					cb.Items.Add(emptyItem);
					foreach(ResponseItem i in ri.CollectionAnswer)
					{
						int index = cb.Items.Add(i);
						// MaxLength holds the widest option width measured so far in pixels,
						// truncated to an int. A widest option of 84.6 gives 84, so the combo is
						// 114 wide.
						cb.MaxLength = (int)Math.Max(g.MeasureString(i.TextAnswer, this.Font).Width,cb.MaxLength);
						cb.Width = cb.MaxLength + 30;
						// In design mode the correct option is preselected; at run time no item is
						// selected until the candidate chooses one.
						if (i.Correct && this.DesignMode)
							cb.SelectedIndex = index;
					}

					// The handler is attached after any preselection, so the design-time
					// preselection does not change the status.
					cb.SelectedIndexChanged+=new EventHandler(this.cb_SelectedIndexChanged);
					panel1.Controls.Add( cb);

					left += cb.Width + 2;
					if (cb.Left+cb.Width > Width-15)
					{
						cb.Left = 10;
						left = 10 + cb.Width + 2;
						top = cb.Top = cb.Top + cb.Height+10;
					}

				}
			}
		}


		private void ProcessItems()
		{
			foreach( ResponseItem ri in _responses.ResponseItems )
			{
				if (ri.Type == RESPONSE_TYPE.TEXT &&
					ri.TextAnswer.StartsWith("{") &&
					ri.TextAnswer.EndsWith("}"))
				{
					// For example, "{red,green,blue}" splits into "red", "green" and "blue";
					// spaces are not trimmed, so "{a, b}" yields " b".
					string[] alternatives = ri.TextAnswer.Substring(1, ri.TextAnswer.Length-2).Split( new char[] { ',' } );
					ri.CollectionAnswer = new  ResponseItemCollection();
					ri.CollectionAnswer.AddRange( alternatives );
					ri.Correct = true;
				}
			}
		}

		/// <summary>
		/// Validates the component to insure that the display properties are correctly formatted.
		/// Called on test Save.
		/// </summary>
		public override bool Validate(ArrayList errors)
		{
           
			// An empty source stops with a warning and returns false without checking the response
			// items.
			if (_responses.SourceText == string.Empty)
			{
				errors.Add(new ErrorReport(this.DisplayName, string.Format("Warning: No paragraph text has been entered for control {0}", this.Name), ERROR_LEVEL.WARNING));
				return false;
			}
		
			return _responses.ResponseItems.Validate( errors );
		}

		private bool GetIsCorrect()
		{
			// Every combo must hold a selected item marked Correct; with no combos the result is
			// true.
			foreach(Control c in panel1.Controls)
			{
				ComboBox cb = c as ComboBox;

				if ( cb != null)
				{
					ResponseItem ri = cb.SelectedItem as ResponseItem;
					if ( ri == null || !ri.Correct)
						return false;
				}

			}
			return true; 
		}

		public decimal GetCandidateScore()
		{
			decimal score = 0;
			// Adds the Weight of each selected item, whether it is correct or not.
			foreach(Control c in panel1.Controls)
			{
				ComboBox cb = c as ComboBox;

				if ( cb != null)
				{
					ResponseItem ri = cb.SelectedItem as ResponseItem;
					if ( ri != null)
						score += ri.Weight;
				}

			}
			return score;
		}

		public decimal GetMaximumScore()
		{
			decimal score = 0;
			// Adds, for each answer item, the largest weight among its options marked Correct: the
			// most that the one option picked in its list can add to GetCandidateScore.
			foreach(ResponseItem ri in  _responses.ResponseItems )
			{
				if (ri.Type == RESPONSE_TYPE.ANSWER)
					score += ri.CollectionAnswer.GetMaximumCorrectWeight();
			}
			return score;
		}

	   

		/// <summary>
		/// returns the itemid(s) of the item that is correct. Format is itemid1:responseid1*itemid2:responseid2*...
		/// </summary>
		public string GetCorrectResponse()
		{
			bool found = false;
			StringBuilder sb = new StringBuilder();
			// If answer A has correct option 2 and answer B has none, the builder holds "A:2*B:*",
			// and the trailing star is removed to give "A:2*B:". The found flag is reset for each
			// answer.
			foreach( ResponseItem ri in _responses.ResponseItems )
			{
				if (ri.Type == RESPONSE_TYPE.ANSWER)
				{
					foreach(ResponseItem i in ri.CollectionAnswer)
					{
						if (i.Correct)
						{
							sb.AppendFormat("{0}:{1}*", ri.ID, i.ID);
							found = true;
						}
					}
					if (!found)
						sb.AppendFormat("{0}:*", ri.ID);
					else	
						found = false;

				}
			}
			if (sb.Length > 1)
			{
				sb.Remove(sb.Length-1, 1);
			}
			return sb.ToString();
		}

		public void SetCorrectResponse(string responseString)
		{
			StringCollection responses = new StringCollection();
			// Marks correct the options whose "answerID:optionID" equals a whole star-separated
			// token, the form GetCorrectResponse gives, and the others not, then rebuilds the
			// controls.
			responses.AddRange( responseString.Split(new char[] {'*'} ));
			foreach( ResponseItem ri in _responses.ResponseItems )
			{
				if (ri.Type == RESPONSE_TYPE.ANSWER)
					ri.CollectionAnswer.SetCorrect(responses, ri.ID + ":");
			}
			ProcessUpdate();
		}

		public void InitState(ItemOptions options, bool showInTestDriver)
		{
			_inEditor = ((ItemOptions.RUB_CONTENTARTICLES & options) == ItemOptions.RUB_CONTENTARTICLES);
			_showCorrect = ((ItemOptions.ATTACHMENTS & options) == ItemOptions.ATTACHMENTS);
		}

		/// <summary>
		/// gets the object that represents the state of the item - Answer or other information - needed to be able to 
		/// backup and restore this control
		/// </summary>
		public string GetCandidateResponse()
		{
			StringBuilder sb = new StringBuilder();
			// Uses the same format keyed by combo name: a selected answer gives "name:id" and a
			// combo with nothing selected gives "name:".
			foreach(Control c in panel1.Controls)
			{
				ComboBox cb = c as ComboBox;

				if ( cb != null)
				{
					ResponseItem ri = cb.SelectedItem as ResponseItem;
					if ( ri != null)
						sb.AppendFormat("{0}:{1}*", cb.Name, ri.ID);
					else
						sb.AppendFormat("{0}:*", cb.Name);
				}

			}
			if (sb.Length > 0)
			sb.Remove(sb.Length-1, 1);
			return sb.ToString();
		}

		public void SetCandidateResponse(string reponseString)
		{
		} 

		public string GetCurrentState()
		{
			// The saved state is the same string as the candidate response.
			return GetCandidateResponse();
		}

		private Hashtable GetValuesFromString(string inputString)
		{
			// "A:2*B:" becomes {A:"2", B:""}; tokens without a colon are skipped, and a repeated
			// key makes Hashtable.Add throw ArgumentException.
			Hashtable htSetValues = new Hashtable();
			StringCollection collection = new StringCollection();
			collection.AddRange( inputString.Split(new char[] {'*'} ) );
			foreach(string s in collection)
			{
				string[] splitIndv = s.Split(new char[] { ':' } );
				if (splitIndv.Length > 1)
					htSetValues.Add( splitIndv[0], splitIndv[1] );
			}
			return htSetValues;
		}

		public void SetCurrentState(string state)
		{
			Hashtable htSetValues = GetValuesFromString(state);

			foreach(Control c in panel1.Controls)
			{
				ComboBox cb = c as ComboBox;

				// Combos whose names are not in the string keep their current selection.
				if ( cb != null && htSetValues.ContainsKey(cb.Name))
				{
					//If no selection default on the item.
					cb.SelectedIndex = FindIndexOfItem( cb.Items, (string)htSetValues[cb.Name]);
				}

			}
			// Blocks later rebuilds so the restored selections survive layout or source updates.
			_hasSelected = true; 
		} 

		private int FindIndexOfItem( ComboBox.ObjectCollection items, string itemID )
		{
			for(int i =0; i <items.Count; i ++)
			{
				if ( ((ResponseItem)items[i]).ID == itemID)
					return i;
			}
			return 0;
		}

		public virtual DisplayStatus DisplayStatus
		{
			get
			{
				return _status;
			}
		}


		public Evsanor.IIEditor.Framework.Scoring.ScoreInfo ScoreInfo
		{
			get
			{
				// Each read refreshes and returns the same ScoreInfo instance from the current
				// property values.
				this._scoreInfo.IsWeighted = _weightedScoring;
				this._scoreInfo.MaximumScore = _maximumScore;
				this._scoreInfo.MinimumScore = _minimumScore;
				this._scoreInfo.Responses = _responses.ResponseItems;
				this._scoreInfo.ScorePerResponse = 1;
				return this._scoreInfo;
			}
		}

	}
}

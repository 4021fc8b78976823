/*
 * Lays out passage text as wrapping labels with one answer TextBox per blank inside a scrolling
 * panel, naming each box with its blank's ID so responses, saved state and scoring can map text
 * back to the blank. ProcessUpdate rebuilds the panel from Source, first turning brace-wrapped
 * paragraph text into answer lists. SetCurrentState freezes that layout so restored answers
 * survive later updates. A static low-level keyboard hook, installed with the handle outside
 * design mode and removed on Dispose, swallows Tab and cycles focus among the boxes. EssayTextBox
 * separately gives a TextBox its own context menu and private clip copy.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;

using Evsanor.IIEditor.Framework;
using Evsanor.IIEditor.Framework.Attribute;
using Evsanor.IIEditor.Framework.Scoring;

namespace Evsanor.IIEditor.Components
{
	[BrowsablePropertiesAttribute("Source,Font,Responses,InputLength,InputBoxColor,MinimumScore,MaximumScore,WeightedScoring")]
	[SerializablePropertiesAttribute("Source,InputLength,InputBoxColor,MinimumScore,MaximumScore,WeightedScoring")]
	public class FillInBlankComponent : ComponentBase, IScoringComponent
	{
		#region Other Properties

		/// <summary>
		/// Characters allowed per answer box; ProcessUpdate also sizes each box at 8 pixels per
		/// character, so the default 15 gives 120 pixels. Changing it does not rebuild the panel by
		/// itself.
		/// </summary>
		private int _InputLength = 15;
		
		public int InputLength
		{
			get
			{
				return _InputLength;
			}
			set
			{
				_InputLength = value;
			}
		}

		/// <summary>
		/// Back colour given to every answer box; the panel is rebuilt on change only in design
		/// mode.
		/// </summary>
		private Color _InputBoxColor = Color.White;
		public Color InputBoxColor
		{
			get
			{
				return _InputBoxColor;
			}
			set
			{
				_InputBoxColor = value;
				if (DesignMode)
					ProcessUpdate();
			}
		}

		#endregion
		#region Font Properties
		public override Font Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				// Any font change rebuilds the layout, since label and box sizes depend on it.
				base.Font = value;
				ProcessUpdate();
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Always false, whatever the scoring properties hold.
		/// </summary>
		public bool IsScored
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Set by tb_TextChanged to viewed once any box holds text, and back to notAttempted when
		/// all are empty.
		/// </summary>
		DisplayStatus _status = DisplayStatus.notAttempted;


		private TextSourceResponse _responses = new TextSourceResponse(); 
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public TextSourceResponse Source
		{
			get {return _responses;}
			set
			{
				// The change callback is hooked only in design mode, so live edits to the source
				// text redraw the editor view but not a delivered item.
				_responses = value;
				if (DesignMode)
					_responses.SetChangeCallback(new RefreshEventHandler(Responses_OnSourceText_Changed));
				ProcessUpdate();
			}
		}

		[IsBrowsableAttribute()]
		[Description("The correct response to the item")]
		public string CorrectResponse
		{
			get
			{
				return GetCorrectResponse();
			}
		}

		public bool IsCorrect
		{
			get
			{
				return GetIsCorrect();
			}
		}
		
		/// <summary>
		/// Exposes the same collection ProcessUpdate lays out and the scoring methods read.
		/// </summary>
		public ResponseItemCollection Responses
		{
			get
			{
				return _responses.ResponseItems;
			}
		}

		#endregion //Properties

		#region Scoring Properties
		/// <summary>
		/// This property returns the minimum score for the component. A candidate sees the minimum score for
		/// a component as the least amount of points he can receive (Performance may be considered)
		/// </summary>
		private int _minimumScore = 0;
		public int MinimumScore
		{
			get
			{
				return _minimumScore;
			}
			
			set
			{
				_minimumScore = value;
			}
		}

		/// <summary>
		/// This property returns the maximum score for the component. A candidate sees the maximum score for
		/// a component as the most amount of points he can receive (Performance may be considered)
		/// </summary>
		private int _maximumScore = 1;
		public int MaximumScore
		{
			get
			{
				return _maximumScore;
			}

			set
			{
				_maximumScore = value;
			}
		}

		/// <summary>
		/// This property returns true if this component requires scoring by way of a formula, or scoring component expects
		/// item scoring to score it. Otherwise it returns false. It should return true for most objective components (like FIB),
		/// otherwise false for subjective components (like MSWord)
		/// </summary>
		private bool _weightedScoring = false;
		public bool WeightedScoring
		{
			get
			{
				return _weightedScoring;
			}

			set
			{
				_weightedScoring = value;
			}
		}
		#endregion

		#region Fields
		/// <summary>
		/// One shared object, refreshed on every read of the ScoreInfo property.
		/// </summary>
		private ScoreInfo _scoreInfo = new ScoreInfo();
		private bool _inEditor;
		/// <summary>
		/// Set by InitState from the OPT_DISPLAY_CORRECT flag; when true, correct answers are
		/// written into the boxes.
		/// </summary>
		private bool _showCorrect;
		/// <summary>
		/// Once SetCurrentState runs this is true and ProcessUpdate returns at once, so restored
		/// answers are never wiped by a rebuild.
		/// </summary>
		private bool _hasSelected = false;
		private Panel panel1;
		/// <summary>
		/// Reset to zero on each rebuild so boxes take TabIndex 0, 1, 2 in passage order.
		/// </summary>
		private int tabCounter;
		#endregion
		
		public FillInBlankComponent()
		{
			// required for windows form designer
			InitializeComponent();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Also registered here because the Source setter only runs when a new value is
			// assigned, not for the default object.
			if (DesignMode)
				_responses.SetChangeCallback(new RefreshEventHandler(Responses_OnSourceText_Changed));
		}

		#region Tab Protection

		#region extern calls
		[DllImport("user32.dll",CharSet= CharSet.Auto,CallingConvention=CallingConvention.StdCall)]
		public static extern IntPtr SetWindowsHookEx(int hookid, HookProc pfnhook, HandleRef hinst, int threadid);

		[DllImport("user32.dll",CharSet= CharSet.Auto,ExactSpelling=true,CallingConvention=CallingConvention.StdCall)]
		public static extern short GetAsyncKeyState(int vkey);

		[DllImport("user32.dll", CharSet=CharSet.Auto, ExactSpelling=true, CallingConvention=CallingConvention.StdCall)]
		public static extern IntPtr CallNextHookEx(HandleRef hhook, int code, IntPtr wparam, IntPtr lparam);

		[DllImport("user32.dll", CharSet=CharSet.Auto, ExactSpelling=true, CallingConvention=CallingConvention.StdCall)]
		public static extern bool UnhookWindowsHookEx(HandleRef hhook);

		[DllImport("kernel32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr GetModuleHandle(string modName);
	#endregion
		
		/// <summary>
		/// Managed signature the native hook calls for each keyboard event.
		/// </summary>
		public delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

		private const int WH_KEYBOARD = 2;
		private const int WH_KEYBOARD_LL = 13;
		private const int HC_ACTION = 0;
		private const int VK_RETURN = 0x0d;
		/// <summary>
		/// Static, so only one hook exists per process; it is held here so the delegate stays
		/// reachable while native code may call it, and it is bound to whichever instance installed
		/// it.
		/// </summary>
		static HookProc hook;
		static IntPtr hhook = IntPtr.Zero;

		/// <summary>
		/// Layout that Callback reads from the hook's lparam; its first field is compared against
		/// Keys values.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public class EVENTMSG 
		{
			public int    message = 0;
			public IntPtr  paramL = IntPtr.Zero;
			public IntPtr  paramH = IntPtr.Zero;
			public int    time    = 0;
			public IntPtr hwnd    = IntPtr.Zero;
		};

		protected override void CreateHandle()
		{
			// Installed before the base handle is created; a failed install throws, so handle
			// creation fails too.
			if (!DesignMode)
				InstallHook();
			base.CreateHandle ();
		}

		protected override void DestroyHandle ()
		{
			// Leaves an empty string on the clipboard when the control's handle goes away.
			Clipboard.SetDataObject(string.Empty);
			base.DestroyHandle ();
		}


		protected override void Dispose( bool disposing )
		{
			// Any instance disposing outside design mode removes the shared hook, even if another
			// instance installed it.
			if (!DesignMode)
				UninstallHook();
			if( disposing )
			{
				if (panel1 != null)
					panel1.Dispose();
			}
			base.Dispose( disposing );
		}
		
		/// <summary>
		/// Outside design mode every Tab the hook sees is swallowed by returning 1, whether or not
		/// a box here has focus. Only when paramH is zero does it move focus, and only if a panel
		/// box is focused, stepping backwards with Shift held; SelectNextControl wraps, so focus
		/// cycles within the panel.
		/// </summary>
		public virtual IntPtr Callback(int code, IntPtr wparam, IntPtr lparam)
		{
			if (code == HC_ACTION)
			{
				EVENTMSG msg;
				msg = (EVENTMSG) PtrToStructure(lparam, typeof(EVENTMSG));
				switch   ((Keys) msg.message)
				{
					case Keys.Tab :   
						if (!DesignMode)
						{
							if (msg.paramH.ToInt32() == 0)
							{
								foreach (Control c in panel1.Controls)
								{
									if (c.Focused)
									{
										if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
										{
											// Arguments are forward false, tabStopOnly false,
											// nested true, wrap true, so Shift+Tab from the first
											// box goes to the last.
											panel1.SelectNextControl(c, false, false, true, true);
											break;
										}
										else
										{
											panel1.SelectNextControl(c, true, false, true, true);
											break;
										}
									}
								}
							}
							return new IntPtr(1);
						}
						break;
					default :
						break;
				}
			}
				
			// Every other key goes on to the next hook in the chain.
			return CallNextHookEx(new HandleRef(null, hhook), code, wparam, lparam);
		}

		/// <summary>
		/// A negative lparam yields an empty EVENTMSG whose message is 0, which matches no case in
		/// Callback, so the event passes through.
		/// </summary>
		public static object PtrToStructure( IntPtr lparam, Type cls)
		{
			// if the high bit of the lparam is set, the lparam is >int.maxvalue and PtrToStructure will throw an exception.
			// so return a dummy value instead.
			if (lparam.ToInt32() < 0)
				return new EVENTMSG();

			return Marshal.PtrToStructure(lparam, cls);
		}

		private void UninstallHook()
		{
			// Resetting to zero lets a later CreateHandle install a fresh hook.
			if (hhook != IntPtr.Zero)
			{
				UnhookWindowsHookEx(new HandleRef(null, hhook));
				hhook = IntPtr.Zero;
			}
		}

		private void InstallHook()
		{
			if (hhook == IntPtr.Zero)
			{
				hook = new HookProc(this.Callback);
				// Thread id 0 with the current module handle makes it a process-wide low-level
				// hook.
				hhook = SetWindowsHookEx(WH_KEYBOARD_LL, hook, new HandleRef(null, GetModuleHandle(null)), 0);
				if (hhook == IntPtr.Zero)
					throw new Exception("SendKeysHookFailed");
			}
		}
		#endregion Tab Protection
		
		#region Misc Code



		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new Panel();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.AutoScroll = true;
			this.panel1.Dock = DockStyle.Fill;
			this.panel1.Location = new Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(424, 256);
			this.panel1.TabIndex = 0;
			// 
			// FillInBlankComponent
			// 
			this.Controls.Add(this.panel1);
			this.Font = new Font("Arial", 12F);
			this.ForeColor = Color.Black;
			this.Name = "FillInBlankComponent";
			this.Size = new Size(424, 256);
			this.ResumeLayout(false);
		}


		#region Data binding
		public override void UpdateControl() //This is called from the IngredientForm control when updating
		{
			ProcessUpdate();
		}


		private void ProcessUpdate()
		{
			// panel1 is null while the base constructor runs, before InitializeComponent creates
			// it.
			if (panel1 == null) return;
			if (_hasSelected) return;
			SuspendLayout();

			// Runs first so brace-wrapped paragraphs already have answer lists when blanks are
			// drawn.
			ProcessItems();

			for (int i = panel1.Controls.Count - 1; i >= 0; i--)
				panel1.Controls[i].Dispose();
			if (panel1.Controls.Count > 0)
				panel1.Controls.Clear();
			panel1.Height = this.Height;
			panel1.Width = this.Width;
			tabCounter = 0;
			// Layout cursor starting at a 10-pixel margin; x moves right after each control plus a
			// 2-pixel gap.
			int x = 10;
			int y = 10;

			if (_responses.SourceText == string.Empty)
			{
				Label notext = new Label();
				notext.AutoSize = true;
				notext.Text = ("No source text entered.");
				panel1.Controls.Add(notext);
			}
			else
			{
				foreach (ResponseItem ri in _responses.ResponseItems)
				{
					if (ri.Type == RESPONSE_TYPE.PARAGRAPH)
					{
						Label control = new Label();
						control.AutoSize = true;
						control.Font = ri.Font;
						control.Left = x;
						control.Top = y;
						control.Text = ri.TextAnswer;
						
						panel1.Controls.Add(control); 
						x += control.Width + 2;
						// Wraps when the right edge passes Width - 15. With Width 424, a label at
						// x 300 and width 150 ends at 450 > 409, so it moves to x 10 and next x
						// becomes 162, one row lower by its height plus 10.
						if ((control.Left + control.Width) > this.Width - 15)
						{
							control.Left = 10;
							x = 10 + control.Width + 2;
							y = control.Top = control.Top + control.Height + 10;
						}
						// Text ending in CRLF forces the next item onto a new row even when there
						// is room.
						if (ri.TextAnswer.EndsWith("\r\n"))
						{
							y += control.Height + 10;
							x = 10;
						}
					}

					else if (ri.Type == RESPONSE_TYPE.FILL_IN_BLANK)
					{
						TextBox control = new TextBox();
						control.TextChanged += new EventHandler(tb_TextChanged);
						if (ri.Correct)
							if (DesignMode || _showCorrect)
							{
								// In design mode or with show-correct on, the whole answer list's
								// ToString fills the box; the later Width and MaxLength
								// assignments still replace the sizes set here.
								string show = ri.CollectionAnswer.ToString();
								control.MaxLength = show.Length;
								control.Text = show;
								control.Width = show.Length * 8;
							}
						control.BackColor = this._InputBoxColor;
						control.Width = _InputLength * 8;
						// The ID is the key GetCandidateResponse, SetCurrentState and
						// GetCandidateScore use to find this blank.
						control.Name = ri.ID;
						control.AutoSize = true;
						control.Left = x;
						// Raised 3 pixels against the labels on the same row.
						control.Top = y - 3;
						control.MaxLength = _InputLength;
						control.TabStop = true;
						control.TabIndex = this.tabCounter++;
						// An empty ContextMenu replaces the default right-click menu, so the box
						// offers no cut, copy or paste menu.
						control.ContextMenu = new ContextMenu();

						panel1.Controls.Add(control);
						x += control.Width + 2;

						if ((control.Left + control.Width) > this.Width - 15)
						{
							control.Left = 10;
							x = 10 + control.Width + 2;
							y = control.Top = control.Top + control.Height + 10;
						}
					}
				}
			}
			ResumeLayout(false);
		}

		/// <summary>
		/// A paragraph whose text is wrapped in braces, such as "{red,blue}", gets an answer list
		/// of "red" and "blue" and is marked correct. Splitting is on bare commas with no trimming,
		/// and the list is rebuilt on every update.
		/// </summary>
		private void ProcessItems()
		{
			foreach (ResponseItem ri in _responses.ResponseItems)
			{
				if (ri.Type == RESPONSE_TYPE.PARAGRAPH)
				{
					if (ri.TextAnswer.StartsWith("{") && ri.TextAnswer.EndsWith("}"))
					{
						string answers = ri.TextAnswer.Substring(1, ri.TextAnswer.Length-2);
						string[] alternatives = answers.Split(',');
						ri.CollectionAnswer = new ResponseItemCollection();
						ri.CollectionAnswer.AddRange(alternatives);
						ri.Correct = true;
					}
				}
			}
		}

		/// <summary>
		/// This method is called when every scorable component is created. 
		/// </summary>
		/// <param name="options"> </param>
		/// <param name="showInTestDriver"></param>
		public void InitState(ItemOptions options, bool showInTestDriver)
		{
			// Both flags are read from the options bit mask; a flag counts only when its bit is
			// fully set.
			_inEditor = (ItemOptions.OPT_SHOW_IN_TESTDRIVER == (ItemOptions.OPT_SHOW_IN_TESTDRIVER & options));
			_showCorrect = (ItemOptions.OPT_DISPLAY_CORRECT == (ItemOptions.OPT_DISPLAY_CORRECT & options));
		}

		// Returns a string containing the candidate's answers in the format "id:answer*id:answer"
		public string GetCandidateResponse()
		{
			// Builds "id:text" pairs in panel order joined by '*'; boxes "b1" with "cat" and "b2"
			// empty give "b1:cat*b2:". An empty panel gives an empty string.
			StringBuilder strbuf = new StringBuilder();

			foreach(Control t in panel1.Controls)
			{
				TextBox box = t as TextBox;
				if (box != null)
					strbuf.AppendFormat("{0}:{1}*", box.Name, box.Text);
			}
			if (strbuf.Length > 0)
				strbuf.Remove(strbuf.Length - 1, 1);
			return strbuf.ToString();
		}

		public void SetCandidateResponse(string reponseString)
		{
		}

		/// <summary>
		/// This method returns a string containing the correct responses in the format "id:answer*id:answer"
		/// </summary>
		public string GetCorrectResponse()
		{
			// Tracks whether the current blank had any correct answer; reset after each blank so
			// the next starts fresh.
			bool found = false;
			StringBuilder strbuf = new StringBuilder();

			foreach(ResponseItem ri in _responses.ResponseItems)
			{
				if (ri.Type == RESPONSE_TYPE.FILL_IN_BLANK)
				{
					foreach (ResponseItem ci in ri.CollectionAnswer)
					{
						if (ci.Correct)
						{
							strbuf.AppendFormat("{0}:{1}*", ri.ID, ci.TextAnswer);
							found = true;
						}
					}
					// A blank with no correct answer still contributes "id:" so every blank
					// appears. Blank b1 with correct "cat" and "dog" and b2 with none gives
					// "b1:cat*b1:dog*b2:".
					if (!found)
						strbuf.AppendFormat("{0}:*", ri.ID);
					else found = false;
				}
			}
			if (strbuf.Length > 1)
				strbuf.Remove(strbuf.Length-1, 1);
			return strbuf.ToString();
		}


		public void SetCorrectResponse(string responseString)
		{
			// Marks an item correct only when a '*'-separated piece equals its ID exactly; flags
			// are only ever set here, never cleared, and the layout is then rebuilt.
			StringCollection responseItems = new StringCollection();
			responseItems.AddRange(responseString.Split('*'));
			foreach (ResponseItem ri in _responses.ResponseItems)
				if (responseItems.Contains(ri.ID))
					ri.Correct = true;
			ProcessUpdate();
		}

		/// <summary>
		/// Returns the actual score in the 7.5 format
		/// </summary>
		/// <returns></returns>
		public decimal GetCandidateScore()
		{
			// Each box adds the weight of the first accepted answer it matches after trimming; an
			// empty or unmatched box adds nothing. Any exception is logged through _Parent and the
			// score summed so far is returned.
			TextBox tb;
			ResponseItem cri;
			decimal score = 0;
			object[] garbage; 
			try
			{
				foreach (Control c in panel1.Controls)
				{
					if ((tb = c as TextBox) != null)
						if ((cri = FindAnswerByToken(_responses.ResponseItems.FindByID(tb.Name), tb.Text)) != null)
							score = score + cri.Weight;
				}
			}
			catch (Exception x)
			{
				garbage = new object [0];
				_Parent.LogError(0, "FIB - GetCandidateScore: "+x.Message, "", "", "", 0, ref garbage);
			}
			return score;
		}

		private ResponseItem FindAnswerByToken(ResponseItem item, string answerText)
		{
			// Compares trimmed strings with String.CompareTo, a culture-aware and case-sensitive
			// comparison, so " Paris " matches "Paris" but "paris" does not.
			foreach (ResponseItem i in item.CollectionAnswer)
			{
				string testString = i.TextAnswer.Trim();
				if (testString.CompareTo(answerText.Trim()) == 0)
					return i;
			}
			return null;
		}



		/// <summary>
		/// Returns the maximum score in the 7.5 format
		/// </summary>
		/// <returns></returns>
		public decimal GetMaximumScore()
		{
			// Sums Weight over top-level items flagged Correct, which includes brace-wrapped
			// paragraphs marked by ProcessItems, not the answers inside each blank.
			decimal value = 0;
			foreach (ResponseItem ri in _responses.ResponseItems)
			{
				if (ri.Correct)
					value += ri.Weight;
			}
			return value;
		}

		public virtual DisplayStatus DisplayStatus
		{
			get
			{
				return this._status;
			}
		}

		public ScoreInfo ScoreInfo
		{
			get
			{
				// IsWeighted is always set true here regardless of the WeightedScoring property,
				// and ScorePerResponse is fixed at 1.
				_scoreInfo.IsWeighted = true;
				_scoreInfo.MaximumScore = this._maximumScore;
				_scoreInfo.MinimumScore = this._minimumScore;
				_scoreInfo.Responses = this._responses.ResponseItems;
				_scoreInfo.ScorePerResponse = 1;
				return _scoreInfo;
			}
		}

		private bool GetIsCorrect()
		{
			// True when every box holds one of its blank's answers, as GetCandidateScore matches
			// them, and also when there are no boxes.
			foreach(Control c in panel1.Controls)
			{
				TextBox tb = c as TextBox;
				if (tb != null)
					if (tb.Text == string.Empty || FindAnswerByToken(_responses.ResponseItems.FindByID(tb.Name), tb.Text) == null)
						return false;
			}
			return true;
		}

		//Saves the candidate's answers. 
		public string GetCurrentState()
		{
			// Saved state uses the same "id:text*id:text" string as GetCandidateResponse, and
			// SetCurrentState reads it back.
			return GetCandidateResponse();
		}
       
		private Hashtable GetValuesFromString(string inputString)
		{
			string[] toSplit;
			Hashtable ret = new Hashtable();
			StringCollection mainSplit = new StringCollection();
			mainSplit.AddRange(inputString.Split('*'));
			foreach (string pair in mainSplit)
			{
				// Splits only on the first ':', so an answer containing a colon survives, while a
				// '*' inside an answer splits it into another pair. Pieces without a colon are
				// skipped, and a repeated ID makes Hashtable.Add throw.
				toSplit = pair.Split(new char[] {':'}, 2);
				if (toSplit.Length < 2)
					continue;
				ret.Add(toSplit[0], toSplit[1]);
			}
			return ret;
		}
		//Restore the saved user state.
		public void SetCurrentState(string state)
		{
			TextBox tb;
			Hashtable responseValues = this.GetValuesFromString(state);
			foreach (Control c in panel1.Controls)
			{
				// Boxes whose name is absent from the state keep their current text.
				if ((tb = c as TextBox) != null)
					if (responseValues.ContainsKey(tb.Name))
						if (tb != null)
							tb.Text = (string)responseValues[tb.Name];
			}
			// Set even if nothing matched, which freezes the layout from now on.
			this._hasSelected = true;

		}	


		/// <summary>
		/// Also fires when ProcessUpdate writes answers into boxes, so showing correct answers
		/// marks the item viewed.
		/// </summary>
		private void tb_TextChanged(object sender, EventArgs e)
		{
			int filled = 0;
			foreach (Control c in this.panel1.Controls)
			{
				TextBox tb = c as TextBox;
				if (tb != null)
					if (tb.Text.Length > 0)
						filled++;
			}
			if (filled > 0)
				this._status = DisplayStatus.viewed;
			else
				this._status = DisplayStatus.notAttempted;
		}


		#endregion
		#region Painting Code
		protected System.Drawing.Size MeasureItem(ListOption item, Graphics gr)
		{	
			string strText = item.Text;
			int nWidth = this.ClientSize.Width;
			StringFormat sf = new StringFormat();
			sf.FormatFlags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
			SizeF textsize = gr.MeasureString(strText,Font,nWidth - 5, sf);
			// Adds one and a half lines of spacing below the measured text: measured height 40
			// with Font.Height 19 gives 40 + 28.5, truncated to 68.
			int nHeight = (int)(textsize.Height + 1.5 * Font.Height);
			return new Size(nWidth, nHeight);
		}

		private void Responses_OnSourceText_Changed(RefreshEventArgs e)
		{
			if (DesignMode)
				ProcessUpdate();
		}


		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			// In design mode every layout pass rebuilds the panel so it follows resizing.
			if (panel1 != null && DesignMode)
				ProcessUpdate();
			
		}

		#endregion
		#region Validation

		/// <summary>
		/// Validate all controls and sub-controls. Called from ValidateControl in the IngredientForm
		/// </summary>
		/// <returns> true if all controls have acceptable values </returns>
		public override bool Validate(ArrayList errors)
		{
			// Checks stop at the first failure: missing text, then duplicate answers, then the
			// collection's own validation.
			if (_responses.SourceText == string.Empty)
			{
				errors.Add(new ErrorReport(DisplayName, string.Format("Warning: No paragraph text has been entered for control {0}", Name), ERROR_LEVEL.WARNING ));
				return false;
			}

			if (CheckDuplicates())
			{
				errors.Add(new ErrorReport(DisplayName, string.Format("Warning: Duplicate entries for Correct and Partial Lists {0}", Name), ERROR_LEVEL.WARNING ));
				return false;
			}

			return (_responses.ResponseItems.Validate(errors));
		}

		/// <summary>
		/// Compares each pair of answers within one blank, ignoring case but not spaces, so "Cat"
		/// and "cat" count as duplicates while "cat " and "cat" do not. It stops at the first
		/// duplicate found.
		/// </summary>
		private bool CheckDuplicates()
		{
			bool retValue = false;
			foreach (ResponseItem ri in this._responses.ResponseItems)
			{
				if (ri.Type == RESPONSE_TYPE.FILL_IN_BLANK)
				{
					for (int i = 0; i < ri.CollectionAnswer.Count - 1; i++)
					{
						ResponseItem currentItem = ri.CollectionAnswer[i];
						string currentAnswer = currentItem.TextAnswer;
						for (int j = i+1; j < ri.CollectionAnswer.Count; j++)
						{
							ResponseItem checkItem = ri.CollectionAnswer[j];
							string checkAnswer = checkItem.TextAnswer;
							if (checkAnswer.ToLower() == currentAnswer.ToLower())
							{
								retValue = true;
								break;
							}
						}
						if (retValue) break;
					}
				}
				if (retValue) break;
			}
			return retValue;
		}

		#endregion
		#endregion

		#endregion
	}

	#region EssayTextBox
	/// <summary>
	/// The menu enables items on right-click and popup dispatches on the clicked item's text, so
	/// renaming an item's Text breaks its action.
	/// </summary>
	public class EssayTextBox : TextBox
	{
		MenuItem menuItem1;
		MenuItem menuItem2;
		MenuItem menuItem3;
		MenuItem menuItem4;
		MenuItem menuItem5;
		MenuItem menuItem6;
		MenuItem menuItem7;
		MenuItem menuItem8;

		public EssayTextBox()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.menuItem1 = new MenuItem();
			this.menuItem2 = new MenuItem();
			this.menuItem3 = new MenuItem();
			this.menuItem4 = new MenuItem();
			this.menuItem5 = new MenuItem();
			this.menuItem6 = new MenuItem();
			this.menuItem7 = new MenuItem();
			this.menuItem8 = new MenuItem();
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.EssayTextBox_MouseDown);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.Text = "Undo";
			this.menuItem1.Click += new System.EventHandler(this.popup);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.Text = "-";
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 2;
			this.menuItem3.Text = "Cut";
			this.menuItem3.Click += new System.EventHandler(this.popup);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 3;
			this.menuItem4.Text = "Copy";
			this.menuItem4.Click += new System.EventHandler(this.popup);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 4;
			this.menuItem5.Text = "Paste";
			this.menuItem5.Click += new System.EventHandler(this.popup);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 5;
			this.menuItem6.Text = "Delete";
			this.menuItem6.Click += new System.EventHandler(this.popup);
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 6;
			this.menuItem7.Text = "-";
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 7;
			this.menuItem8.Text = "Select All";
			this.menuItem8.Click += new System.EventHandler(this.popup);
			// 
			this.ContextMenu = new System.Windows.Forms.ContextMenu();
			this.ContextMenu.MenuItems.AddRange(new MenuItem[]{			
				menuItem1,
				menuItem2,
				menuItem3,
				menuItem4,
				menuItem5,
				menuItem6,
				menuItem7,
				menuItem8});
		}

		/// <summary>
		/// Last text cut or copied through this menu, used for Paste when the clipboard holds no
		/// string.
		/// </summary>
		private string _currentClip = string.Empty;
		private string _saveClip = string.Empty;
		/// <summary>
		/// Set by Delete so the next Undo restores _saveClip at savePosition instead of calling
		/// TextBox.Undo.
		/// </summary>
		private bool saveDeleted = false;
		int savePosition = 0;
		
		private void EssayTextBox_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				// Cut, Copy and Delete need a selection; Paste needs an earlier Cut or Copy here;
				// Select All needs some text.
				if (this.SelectionLength == 0)
				{
					menuItem3.Enabled = false;
					menuItem4.Enabled = false;
					menuItem6.Enabled = false;
				}
				else
				{
					menuItem3.Enabled = true;
					menuItem4.Enabled = true;
					menuItem6.Enabled = true;
				}

				if (this._currentClip == string.Empty)
				{
					menuItem5.Enabled = false;
				}
				else
				{
					menuItem5.Enabled = true;				
				}
				if (this.Text.Length > 0)
					menuItem8.Enabled = true;
				else
					menuItem8.Enabled = false;
				
			}
		}

		private void popup(object sender, EventArgs e) 
		{
			MenuItem m = (MenuItem) sender;
			string menuText = m.Text;

			if (menuText == "Undo")
			{
				// Undo after Delete reinserts the deleted text at its old position once, then the
				// flag clears.
				if (saveDeleted)
				{
					this.SelectionStart = savePosition;
					this.SelectedText = _saveClip;
					saveDeleted = false;
				}
				else
					this.Undo();
			}

			if (menuText == "Cut")
			{
				_currentClip = this.SelectedText;
				this.Cut();
			}

			if (menuText == "Copy")
			{
				_currentClip = this.SelectedText;
				this.Copy();
			}

			if (menuText == "Paste")
			{
				// Clipboard string data goes through the standard Paste; otherwise the locally
				// kept copy is inserted.
				IDataObject iData = Clipboard.GetDataObject();
				if (iData.GetDataPresent(typeof(String)) )
				{
					string contents = (String)iData.GetData(typeof(System.String));
					base.Paste();
				}
				else
					InsertClip(_currentClip);
			}

			if (menuText == "Delete")
			{
				// Delete keeps its text only in this control, not on the clipboard, so Undo can
				// put it back.
				saveDeleted = true;
				_saveClip = this.SelectedText;
				savePosition = this.SelectionStart;
				this.SelectedText = string.Empty;
			}

			if (menuText == "Select All")
			{
				this.SelectAll();
			}
		}

		/// <summary>
		/// Inserts at the caret without removing any selection, then puts the caret after the
		/// inserted text and scrolls to it.
		/// </summary>
		private void InsertClip(string clipText)
		{
			int position = this.SelectionStart;
			this.Text = this.Text.Insert(this.SelectionStart, clipText);
			this.SelectionStart = position + clipText.Length;
			this.ScrollToCaret();
		}
	}
	#endregion
}

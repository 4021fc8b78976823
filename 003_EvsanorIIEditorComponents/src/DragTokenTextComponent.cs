/*
 * Shows a passage of text with gaps that a candidate fills by dragging word tokens from a lower
 * panel, then reports and scores the placements. ProcessUpdate rebuilds both panels from the
 * response items: static text becomes labels, each gap becomes a TargetLabel named by its item ID,
 * and each token string becomes a draggable TokenLabel. A mouse-down on a token stores it in
 * mDragItem, and the drop handlers move that same label between the token panel and the gaps while
 * keeping a count of filled gaps that drives DisplayStatus. Responses are exchanged as strings of
 * "gapID:answerID" entries joined by '*', which GetCandidateResponse and GetCorrectResponse
 * produce and SetCurrentState and SetCorrectResponse read back. Once SetCurrentState has run,
 * later property changes no longer rebuild the panels, so restored placements survive.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using VTSExternalItem;

using Evsanor.IIEditor.Framework;
using Evsanor.IIEditor.Framework.Attribute;
using Evsanor.IIEditor.Framework.Scoring;
using Evsanor.IIEditor.Framework.Designer.TypeEditors;

namespace Evsanor.IIEditor.Components
{
    /// <summary>
    /// Both attribute lists name properties by string, so renaming a property needs the matching
    /// edit here; Responses appears only in the browsable list.
    /// </summary>
    [SerializablePropertiesAttribute("Source,Tokens,Font,FontColor,DropTargetColor,DropTokenColor,DropTokenLength,DropTargetLength,MinimumResponses,MaximumResponses,MinimumScore,MaximumScore,WeightedScoring")]
    [BrowsablePropertiesAttribute("Source,FontColor,Font,Tokens,Responses,DropTargetColor,DropTokenColor,DropTokenLength,DropTargetLength,MinimumResponses,MaximumResponses,MinimumScore,MaximumScore,WeightedScoring")]
    public class DragTokenTextComponent : ComponentBase, IScoringComponent
    {
        #region Variable Declarations
        /// <summary>
        /// This flag and the next are set only from ItemOptions bits in InitState.
        /// </summary>
        private bool _inEditor;
        private bool _showCorrect;
        private int _minimumResponses = 0;
        /// <summary>
        /// Neither response bound is enforced by this class; they are only stored and exposed.
        /// </summary>
        private int _maximumResponses = int.MaxValue;
        /// <summary>
        /// Counts of characters, not pixels: a gap or token is as wide as this many 'A's measured
        /// in Font, so 15 gives the width of "AAAAAAAAAAAAAAA".
        /// </summary>
        private int _DropTokenLength = 15;
        private int _DropTargetLength = 15;
        /// <summary>
        /// Becomes Answered on any drop into a gap or restored placement, and returns to Unanswered
        /// only when a drop on a panel brings the filled-gap count to zero.
        /// </summary>
        private DisplayStatus _status = DisplayStatus.Unanswered;

        private Color _DropTargetColor = SystemColors.Window;
        private Color _DropTokenColor = SystemColors.Window;

        /// <summary>
        /// Holds both the static text pieces and the gaps, in display order; Source and Responses
        /// expose this same object.
        /// </summary>
        private TextSourceResponse _responses = new TextSourceResponse();
        private TokenStore _tokens = new TokenStore();

        /// <summary>
        /// Set once SetCurrentState has placed tokens; ProcessUpdate then returns at once so a
        /// property change cannot clear the placed tokens.
        /// </summary>
        private bool _hasSelected = false;
        /// <summary>
        /// Number of filled gaps, kept by the drop handlers and SetCurrentState.
        /// </summary>
        private int _numberRepsonses = 0;

        private Panel panelText;
        private Panel panelTokens;
        /// <summary>
        /// The label being dragged; DoDragDrop carries only its text, so the drop handlers read the
        /// control itself from here.
        /// </summary>
        private Label mDragItem;

        /// <summary>
        /// One instance reused; the ScoreInfo getter overwrites its fields on every read.
        /// </summary>
        private ScoreInfo _scoreInfo = new ScoreInfo();
        private int _minimumScore = 0;
        private int _maximumScore = 1;
        private bool _weightedScoring = false;
        #endregion

        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public TextSourceResponse Source
        {
            get { return _responses; }
            set
            {
                _responses = value;
                // Replacing the source rebuilds both panels, unless ProcessUpdate's guard stops
                // it.
                ProcessUpdate();
            }
        }

        public int DropTokenLength
        {
            get
            {
                return this._DropTokenLength;
            }
            set
            {
                this._DropTokenLength = value;
                ProcessUpdate();
            }
        }

        public int DropTargetLength
        {
            get
            {
                return this._DropTargetLength;
            }
            set
            {
                this._DropTargetLength = value;
                ProcessUpdate();
            }
        }

        public Color DropTargetColor
        {
            get
            {
                return this._DropTargetColor;
            }
            set
            {
                this._DropTargetColor = value;
                ProcessUpdate();
            }
        }

        public Color DropTokenColor
        {
            get
            {
                return this._DropTokenColor;
            }
            set
            {
                this._DropTokenColor = value;
                ProcessUpdate();
            }
        }

        /// <summary>
        /// Overridden so a colour change rebuilds the labels, because static text labels copy
        /// ForeColor when they are created.
        /// </summary>
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set
            {
                base.ForeColor = value;
                ProcessUpdate();
            }
        }

        public override Font Font
        {
            get { return base.Font; }
            set
            {
                base.Font = value;
                ProcessUpdate();
            }
        }

        public int MinimumResponses
        {
            get
            {
                return _minimumResponses;
            }
            set
            {
                _minimumResponses = value;
            }
        }

        public int MaximumResponses
        {
            get
            {
                return _maximumResponses;
            }
            set
            {
                _maximumResponses = value;
            }
        }

        /// <summary>
        /// The strings shown as draggable tokens; replacing them rebuilds both panels.
        /// </summary>
        public TokenStore Tokens
        {
            get
            {
                return _tokens;
            }
            set
            {
                _tokens = value;
                ProcessUpdate();
            }
        }

        public ResponseItemCollection Responses
        {
            get { return _responses.ResponseItems; }
        }

        [Description("The correct response to the item"), IsBrowsable()]
        public string CorrectResponse
        {
            get { return GetCorrectResponse(); }
        }

        /// <summary>
        /// True only when the two strings match exactly: each gap must hold the token for its
        /// single correct answer, and a gap with no correct answer must be empty. A gap with two
        /// correct answers never matches, since the correct string lists it twice and the candidate
        /// string once.
        /// </summary>
        public bool IsCorrect
        {
            get
            {
                return GetCandidateResponse() == GetCorrectResponse();
            }
        }

        #region IScoringComponent Members

        public bool IsScored
        {
            get { return true; }
        }

        public int MinimumScore
        {
            get
            {
                return this._minimumScore;
            }
            set
            {
                this._minimumScore = value;
            }
        }

        public int MaximumScore
        {
            get
            {
                return this._maximumScore;
            }
            set
            {
                this._maximumScore = value;
            }
        }

        public bool WeightedScoring
        {
            get
            {
                return this._weightedScoring;
            }
            set
            {
                this._weightedScoring = value;
            }
        }

        public ScoreInfo ScoreInfo
        {
            get
            {
                // Copies the current settings on each read, so later changes to the score fields
                // are seen; each response is worth 1.
                this._scoreInfo.IsWeighted = this._weightedScoring;
                this._scoreInfo.MaximumScore = this._maximumScore;
                this._scoreInfo.MinimumScore = this._minimumScore;
                this._scoreInfo.Responses = this._responses.ResponseItems;
                this._scoreInfo.ScorePerResponse = 1;

                return this._scoreInfo;
            }
        }

        #endregion

        public DragTokenTextComponent()
        {
            InitializeComponent();
        }

        #region Designer generated code
        private void InitializeComponent()
        {
            this.panelText = new System.Windows.Forms.Panel();
            this.panelTokens = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // panelText
            // 
            this.panelText.AllowDrop = true;
            this.panelText.AutoScroll = true;
            this.panelText.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelText.Location = new System.Drawing.Point(0, 0);
            this.panelText.Name = "panelText";
            this.panelText.Size = new System.Drawing.Size(424, 360);
            this.panelText.TabIndex = 0;
            this.panelText.DragEnter += new System.Windows.Forms.DragEventHandler(this.dropTarget_DragEnter);
            this.panelText.DragLeave += new System.EventHandler(this.paragraphPanel_DragLeave);
            this.panelText.DragDrop += new System.Windows.Forms.DragEventHandler(this.panelTokens_DrapDrop);
            this.panelText.DragOver += new System.Windows.Forms.DragEventHandler(this.paragraphPanel_DragOver);
            // 
            // panelTokens
            // 
            this.panelTokens.AllowDrop = true;
            this.panelTokens.AutoScroll = true;
            this.panelTokens.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.panelTokens.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelTokens.Location = new System.Drawing.Point(0, 360);
            this.panelTokens.Name = "panelTokens";
            this.panelTokens.Size = new System.Drawing.Size(424, 96);
            this.panelTokens.TabIndex = 1;
            this.panelTokens.DragEnter += new System.Windows.Forms.DragEventHandler(this.dropTarget_DragEnter);
            this.panelTokens.DragDrop += new System.Windows.Forms.DragEventHandler(this.panelTokens_DrapDrop);
            // 
            // DragTokenTextComponent
            // 
            this.Controls.Add(this.panelTokens);
            this.Controls.Add(this.panelText);
            this.ForeColor = System.Drawing.Color.Black;
            this.Name = "DragTokenTextComponent";
            this.Size = new System.Drawing.Size(424, 456);
            this.DragLeave += new System.EventHandler(this.component_DragLeave);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Keeps the text panel at 70% of the height, so a 456-pixel component gives 319 (456 × 0.7
        /// = 319.2, truncated); the token panel fills the rest.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout (levent);
            if (panelText != null)
            {
                panelText.Height = (int)(this.Height * 0.7);
                if (DesignMode)
                {
                    // In design mode the callback is registered on every layout pass so that
                    // editing the source text rebuilds the preview.
                    _responses.SetChangeCallback(new RefreshEventHandler(Responses_OnSourceText_Changed));
                }
            }
        }

        private void Responses_OnSourceText_Changed(RefreshEventArgs e)
        {
            ProcessUpdate();
        }

        /// <summary>
        /// Collects the distinct, non-null answer texts of all gaps in first-seen order and makes
        /// them the token list.
        /// </summary>
        private void ResetTokens()
        {
            StringCollection sc = new StringCollection();
            // build token list
            foreach (ResponseItem ri in _responses.ResponseItems)
            {
                if (ri.Type == RESPONSE_TYPE.Target)
                {
                    foreach (ResponseItem item in ri.CollectionAnswer)
                    {
                        if (item.TextAnswer != null && !sc.Contains(item.TextAnswer))
                        {
                            sc.Add(item.TextAnswer);
                        }
                    }
                }
            }

            string[] items = new string[sc.Count];
            sc.CopyTo(items, 0);

            _tokens.Items = items;
        }

        /// <summary>
        /// Truncates to tokenLength or centres the text with spaces. For "cat" and 8: 5 spaces
        /// remain, the left gets floor(2.5)=2 and the right ceil(2.5)=3, giving "  cat   "; decimal
        /// division keeps the half that integer division would drop.
        /// </summary>
        private string GetTokenLengthString(string inputString, int tokenLength)
        {
            if (inputString.Length > tokenLength)
            {
                return inputString.Substring(0, tokenLength);
            }
            else
            {
                int whiteSpaceLength = tokenLength - inputString.Length;
                inputString = inputString.PadLeft(inputString.Length + (int)Math.Floor(whiteSpaceLength / new decimal(2)), ' ');
                return inputString.PadRight(inputString.Length + (int)Math.Ceiling(whiteSpaceLength / new decimal(2)), ' ');
            }
        }

        /// <summary>
        /// Builds the run of repeated characters used to measure gap and token widths.
        /// </summary>
        private string GetStringOfChar(char inputChar, int stringLength)
        {
            string returnString = string.Empty;
            for (int i = 0; i < stringLength; i++)
            {
                returnString += inputChar;
            }

            return returnString;
        }

        private void ProcessUpdate()
        {
            // panelTokens is null until InitializeComponent has run, so setters called earlier do
            // nothing here.
            if (_hasSelected == true || panelTokens == null)
            {
                return;
            }

            // Expands "{...}" text items into answer lists before the labels are built.
            ProcessItems();

            // clear the panels
            panelTokens.Controls.Clear();
            panelText.Controls.Clear();

            // no sourcee text 
            if (_responses.SourceText == string.Empty)
            {
                Label emptyText = new Label();
                emptyText.AutoSize = true;
                emptyText.Text = "No source text entered.";
                panelText.Controls.Add(emptyText);
            }
            else
            {
                int left = 10;
                int top = 10;

                // Reading Handle makes sure the window exists before measuring; one width serves
                // every gap.
                System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(this.Handle);
                System.Drawing.SizeF stringSize = g.MeasureString(GetStringOfChar('A', _DropTargetLength), Font);


                // Items flow left to right from a cursor at (10,10), 2 pixels apart.
                foreach (ResponseItem ri in _responses.ResponseItems)
                {
                    // static text
                    Label label;
                    if (ri.Type == RESPONSE_TYPE.Text)
                    {
                        label = new Label();
                        label.ForeColor = ForeColor;
                        label.Left = left;
                        label.Top = top;
                        // Static text keeps each item's own font, while gaps use the component
                        // Font.
                        label.Font = ri.Font;
                        label.Text = ri.TextAnswer;
                        label.AutoSize = true;
                        panelText.Controls.Add(label);
                    }
                    else // drop target
                    {
                        TargetLabel drop = new TargetLabel(ri);
                        // The gap's name is its item ID; scoring and state code find the
                        // ResponseItem and write entries through this name.
                        drop.Name = ri.ID;
                        drop.Left = left;
                        drop.Top = top;
                        drop.AutoSize = false;
                        drop.Font = Font;
                        drop.Width = (int)stringSize.Width;
                        drop.Height = (int)stringSize.Height + 2; // room for the border: Mono draws no text in a label lower than a line
                        drop.BackColor = _DropTargetColor;
                        drop.BorderStyle = BorderStyle.FixedSingle;

                        // In the designer gaps get no drag handlers, so they cannot be filled
                        // there.
                        if (!DesignMode)
                        {
                            drop.DragDrop += new DragEventHandler(this.dropTarget_DragDrop);
                            drop.DragEnter += new DragEventHandler(this.dropTarget_DragEnter);
                            drop.DragOver += new DragEventHandler(this.dropTarget_DragOver);
                            drop.DragLeave += new EventHandler(this.dropTarget_DragLeave);
                            drop.AllowDrop = true;
                        }
                        panelText.Controls.Add(drop);
                        label = drop;
                    }

                    // calculate next top and left
                    left += label.Width + 2;

                    // Wraps a label that would end past the width minus 15. With width 424 the
                    // limit is 409: a label at 350 that is 80 wide ends at 430, so it moves to
                    // left 10, down by its height plus 5, and the cursor continues at 92.
                    if (label.Left + label.Width > base.Width - 15)
                    {
                        label.Left = 10;
                        left = 10 + label.Width + 2;

                        label.Top = label.Top + label.Height + 5;
                        top = label.Top;
                    }

                    // Text ending with a newline forces the next item onto a new line.
                    if (ri.Type == RESPONSE_TYPE.Text && ri.TextAnswer.EndsWith(System.Environment.NewLine))
                    {
                        top = top + label.Height + 5;
                        left = 10;
                    }

                }
            }
            BuildTokenPanel();
        }

        /// <summary>
        /// Lays out the tokens in rows, all as wide as DropTokenLength 'A's, 5 pixels apart and 10
        /// pixels between rows, wrapping at the panel's full width.
        /// </summary>
        private void BuildTokenPanel()
        {
            int left = 10;
            int top = 10;

            System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(this.Handle);
            System.Drawing.SizeF stringSize = g.MeasureString(GetStringOfChar('A', _DropTokenLength), Font);

            panelTokens.Controls.Clear();

            // build token list
            foreach (string item in _tokens.Items)
            {
                TokenLabel token = CreateToken(item);

                token.Left = left;
                token.Top = top;
                token.Width = (int)stringSize.Width;
                token.Height = (int)stringSize.Height + 2; // room for the border: Mono draws no text in a label lower than a line

                if (token.Left + token.Width > panelTokens.Width)
                {
                    token.Left = left = 10;
                    token.Top = top = top + (token.Height + 10);
                }

                left = left + token.Width + 5;
                // Records the slot so the token can be put back there when it returns from a gap.
                token.SetOriginalLocation();

                panelTokens.Controls.Add(token);
            }
        }

        /// <summary>
        /// Adding the label to panelTokens also takes it out of the gap it was in, since a control
        /// has only one parent; plain Labels keep their current position.
        /// </summary>
        private void ReturnTokenToPanel(Label tokenLabel)
        {
            panelTokens.Controls.Add(tokenLabel);
            if (tokenLabel is TokenLabel)
            {
                ((TokenLabel)tokenLabel).SetToOriginalLocation();
            }
        }

        private bool IsOverlapped(Rectangle rec1, Rectangle rec2)
        {
            if (rec1.X >= rec2.X && rec1.X <= rec2.X + rec2.Height &&
                rec1.Y >= rec2.Y && rec1.Y <= rec2.Y + rec2.Width)
                return true;

            if (rec2.X >= rec1.X && rec2.X <= rec1.X + rec1.Height &&
                rec2.Y >= rec1.Y && rec2.Y <= rec1.Y + rec1.Width)
                return true;
            return false;
        }

        /// <summary>
        /// Tokens always draw black, centred text; in the designer they get no MouseDown handler
        /// and so cannot be dragged.
        /// </summary>
        private TokenLabel CreateToken(string tokenText)
        {
            TokenLabel drag = new TokenLabel();
            drag.Font = Font;
            drag.ForeColor = Color.Black;
            drag.AutoSize = false;
            drag.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            drag.Text = tokenText;
            drag.BackColor = _DropTokenColor;
            drag.BorderStyle = BorderStyle.FixedSingle;
            if (!DesignMode)
            {
                drag.MouseDown += new MouseEventHandler(this.answerToken_MouseDown);
            }
            return drag;
        }

        /// <summary>
        /// Turns a text item written as "{red,blue}" into an answer list: the text between the
        /// braces is split on commas, each piece becomes an answer, and the item is marked correct.
        /// Pieces are not trimmed, so "{red, blue}" gives " blue", and the list is replaced on
        /// every rebuild.
        /// </summary>
        private void ProcessItems()
        {
            StringCollection sc = new StringCollection();
            string[] items;
            foreach (ResponseItem item in _responses.ResponseItems)
            {
                if (item.Type == RESPONSE_TYPE.Text && item.TextAnswer.StartsWith("{") && item.TextAnswer.EndsWith("}"))
                {
                    string tokenString = item.TextAnswer.Substring(1, item.TextAnswer.Length - 2);
                    items = tokenString.Split(',');
                    sc.AddRange(items);

                    item.CollectionAnswer = new ResponseItemCollection();
                    item.CollectionAnswer.AddRange(items);
                    item.Correct = true;
                }
            }
        }

        public override void UpdateControl()
        {
            ProcessUpdate();
        }

        public override bool Validate(ArrayList errors)
        {
            // An empty source returns false with a medium-level warning and skips validating the
            // items.
            if (_responses.SourceText == string.Empty)
            {
                errors.Add(
                    new ErrorReport(DisplayName,
                        string.Format("Warning: No paragraph text has been entered for control {0}", Name),
                        ERROR_LEVEL.Medium));
                return false;
            }

            return _responses.ResponseItems.Validate(errors);
        }

        private bool GetIsCorrect()
        {
            bool retVal = true;

            foreach (Control c in panelText.Controls)
            {
                Panel tempPanel = c as Panel;
                if (tempPanel != null)
                {
                    ResponseLabel tempLabel = tempPanel.Controls[0] as ResponseLabel;
                    if (tempLabel == null)
                    {
                        retVal = false;
                        break;
                    }
                }
            }

            return retVal;
        }

        #region IScoringComponent support

        /// <summary>
        /// Adds the Weight of each placed token whose matching answer is marked correct; empty gaps
        /// and unmatched tokens add nothing. With correct answers weighted 1 and 2 and only the
        /// second placed, the score is 2.
        /// </summary>
        public decimal GetCandidateScore()
        {
            decimal retVal = 0;
            ResponseItem correctAnswer;
            
            foreach(Control c in panelText.Controls)
            {
                TargetLabel target = c as TargetLabel;

                if (target != null && target.Controls.Count > 0)
                {
                    // Only dragged TokenLabels are ever added to a gap, so its first child is the
                    // token.
                    TokenLabel token = (TokenLabel)target.Controls[0];

                    if ((correctAnswer = FindAnswerByToken(target, token)) != null && correctAnswer.Correct)
                    {
                        retVal += correctAnswer.Weight;
                    }
                }
            }

            return retVal;
        }

        public decimal GetMaximumScore()
        {
            decimal retVal = 0;
            foreach (ResponseItem item in _responses.ResponseItems)
            {
                // a gap holds one token: the most it scores is its best correct answer
                if (item.Type == RESPONSE_TYPE.Target)
                {
                    retVal += item.CollectionAnswer.GetMaximumCorrectWeight();
                }
            }

            return retVal;
        }

        /// <summary>
        /// Lists each correct answer as "gapID:answerID*", so a gap with two correct answers
        /// appears twice, and a gap with none as "gapID:*". For g1 with correct a2 and g2 with none
        /// this gives "g1:a2*g2:" once the last '*' is removed.
        /// </summary>
        public string GetCorrectResponse()
        {
            bool hasCorrect = false;
            StringBuilder sb = new StringBuilder();
            foreach (ResponseItem item in _responses.ResponseItems)
            {
                if (item.Type == RESPONSE_TYPE.Target)
                {
                    foreach (ResponseItem correctAnswer in item.CollectionAnswer)
                    {
                        if (correctAnswer.Correct)
                        {
                            sb.AppendFormat("{0}:{1}*", item.ID, correctAnswer.ID);
                            hasCorrect = true;
                        }
                    }
                    if (!hasCorrect)
                    {
                        sb.AppendFormat("{0}:*", item.ID);
                    }
                    else
                    {
                        // Resets the flag so the next gap starts with no correct answer seen.
                        hasCorrect = false;
                    }
                }
            }
            if (sb.Length > 1)
            {
                sb.Remove(sb.Length - 1, 1);
            }

            return sb.ToString();
        }

        /// <summary>
        /// One entry per gap in layout order: the matched answer ID, otherwise the token text
        /// itself, or "gapID:" for an empty gap, with the final '*' removed.
        /// </summary>
        public string GetCandidateResponse()
        {
            TargetLabel target;
            ResponseItem correctAnswer;
            StringBuilder sb = new StringBuilder();

            foreach (Control c in panelText.Controls)
            {
                target = c as TargetLabel;
                if (target != null)
                {
                    if (target.Controls.Count > 0)
                    {
                        TokenLabel token = (TokenLabel)target.Controls[0];
                        if ((correctAnswer = FindAnswerByToken(target, token)) != null)
                        {
                            sb.AppendFormat("{0}:{1}*", target.Name, correctAnswer.ID);
                        }
                        else
                        {
                            sb.AppendFormat("{0}:{1}*", target.Name, token.Text);
                        }
                    }
                    else
                    {
                        sb.AppendFormat("{0}:*", target.Name);
                    }
                }
            }
            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }
            return sb.ToString();
        }

        public void SetCandidateResponse(string reponseString)
        {
        }


        /// <summary>
        /// Finds the gap's item by the gap's name and returns the first answer whose trimmed text
        /// equals the trimmed token text under CompareTo's culture-sensitive comparison, or null.
        /// </summary>
        private ResponseItem FindAnswerByToken(TargetLabel target, TokenLabel token)
        {
            ResponseItem item = _responses.ResponseItems.FindByID(target.Name);

            foreach (ResponseItem answer in item.CollectionAnswer)
            {
                string s = answer.TextAnswer.Trim();
                if (s.CompareTo(token.Text.Trim()) == 0)
                {
                    return answer;
                }
            }

            return null;
        }


        /// <summary>
        /// Splits the string on '*' and lets each gap pick its own entries by the "gapID:" prefix,
        /// then rebuilds.
        /// </summary>
        public void SetCorrectResponse(string responseString)
        {
            StringCollection correctResponses = new StringCollection();
            correctResponses.AddRange(responseString.Split('*'));
            foreach (ResponseItem item in _responses.ResponseItems)
            {
                if (item.Type == RESPONSE_TYPE.Target)
                {
                    // "gapID:answerID", as GetCorrectResponse gives it
                    item.CollectionAnswer.SetCorrect(correctResponses, item.ID + ":");
                }
            }

            ProcessUpdate();
        }

        #endregion

        #region IState Members

        public void InitState(ItemOptions options, bool showInTestDriver)
        {
            // Each flag is true only when its bit is set in options.
            this._inEditor = (ItemOptions.InEditor == (ItemOptions.InEditor & options));
            this._showCorrect = (ItemOptions.ShowCorrect == (ItemOptions.ShowCorrect & options));
        }

        public string GetCurrentState()
        {
            return GetCandidateResponse();
        }

        /// <summary>
        /// Parses the state string and, for each gap named in it, moves the first token in the
        /// token panel with the same trimmed text into that gap. The break after the move is
        /// needed, because adding the token to the gap removes it from the collection being
        /// enumerated.
        /// </summary>
        public void SetCurrentState(string state)
        {
            StringBuilder sb = new StringBuilder();
            Hashtable ht = GetValuesFromString(state);
            foreach (Control c in panelText.Controls)
            {
                TargetLabel gap = c as TargetLabel;
                if (gap != null && ht.ContainsKey(gap.Name))
                {
                    // the value is the ID of the gap's answer, or the text of a token that is none
                    ResponseItem answer = gap.Item.CollectionAnswer.FindByID((string)ht[gap.Name]);
                    // For "g1:a2*g2:", g1 resolves a2 to that answer's text, while g2 gets an
                    // empty value, so the text is empty and g2 stays empty.
                    string text = (answer != null ? answer.TextAnswer : (string)ht[gap.Name]).Trim();
                    foreach (Control token in panelTokens.Controls)
                    {
                        if (text != string.Empty && token.Text.Trim() == text)
                        {
                            gap.Controls.Add(token);
                            token.Top = token.Left = 0;
                            _numberRepsonses++;
                            _status = DisplayStatus.Answered;
                            break;
                        }
                    }
                }
            }
            // Set even when nothing matched, which still freezes later rebuilds.
            _hasSelected = true;
        }

        private int FindIndexOfItem(ComboBox.ObjectCollection items, string itemID)
        {
            for (int i = 0; i < items.Count; i++)
            {
                ResponseItem item = (ResponseItem)items[i];
                if (item.ID == itemID)
                {
                    return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// Maps gap ID to value. Entries without ':' are skipped, "g2:" stores an empty value, text
        /// after a second ':' is ignored, and Hashtable.Add throws on a repeated gap ID.
        /// </summary>
        private Hashtable GetValuesFromString(string inputString)
        {
            Hashtable retVal = new Hashtable();
            StringCollection scAnswerChoices = new StringCollection();
            scAnswerChoices.AddRange(inputString.Split('*'));

            foreach (string aString in scAnswerChoices)
            {
                string[] answers = aString.Split(':');
                if (answers.Length > 1)
                    retVal.Add(answers[0], answers[1]);
            }

            return retVal;
        }
        #endregion

        #region IStatus Members


        public virtual DisplayStatus DisplayStatus
        {
            get
            {
                return _status;
            }
        }
        #endregion

        private void answerToken_MouseDown(object sender, MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                // Set the thing to get dragged
                mDragItem = (sender as Label);
                // DoDragDrop returns only when the drag ends; the data is plain text, which is
                // what DragEnter checks for.
                this.DoDragDrop(mDragItem.Text, DragDropEffects.Copy | DragDropEffects.Move);
            }
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            drgevent.Data.GetData(typeof(Label));
            base.OnDragDrop(drgevent);
        }

        private void dropTarget_DragDrop(object sender, DragEventArgs e)
        {
            Control gap = (Control)sender;
            // Read before any reparenting, since returning a gap's previous token to the panel
            // would change mDragItem.Parent when it is that same token.
            bool fromGap = mDragItem.Parent is TargetLabel;

            // An occupied gap gives its token back to the panel. The count drops unless that token
            // is the one being dropped, and rises only for a token coming from the panel. Moving a
            // token from filled gap A to filled gap B takes the count from 2 to 1, leaving A
            // empty.
            if (gap.Controls.Count > 0)
            {
                Label previous = gap.Controls[0] as Label;
                gap.Controls.Remove(previous);
                ReturnTokenToPanel(previous);
                if (previous != mDragItem)
                    _numberRepsonses--;
            }
            if (!fromGap)
                _numberRepsonses++;
            _status = DisplayStatus.Answered;
            ((Control)sender).Controls.Add(mDragItem);
            ((Control)sender).BackColor = _DropTargetColor;
            mDragItem.Top = mDragItem.Left = 0;
        }

        /// <summary>
        /// Wired to both panels, so a drop anywhere outside a gap sends the token back to its
        /// original slot; the count drops only when the token was taken from a gap.
        /// </summary>
        private void panelTokens_DrapDrop(object sender, DragEventArgs e)
        {
            mDragItem.Top = mDragItem.Left = 0;
            if (mDragItem.Parent is TargetLabel)
                _numberRepsonses--;
            ReturnTokenToPanel(mDragItem);
            if (_numberRepsonses == 0)
            {
                _status = DisplayStatus.Unanswered;
            }
        }

        /// <summary>
        /// Accepts only text drags and always offers Copy, even though the label itself is moved.
        /// </summary>
        private void dropTarget_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.Text))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void dropTarget_DragOver(object sender, DragEventArgs e)
        {
            // Only empty gaps are highlighted while a token hovers over them.
            if (((Control)sender).Controls.Count == 0)
            {
                ((Control)sender).BackColor = Color.RoyalBlue;
            }
        }

        private void dropTarget_DragLeave(object sender, EventArgs e)
        {
            ((Control)sender).BackColor = _DropTargetColor;
        }

        private void paragraphPanel_DragOver(object sender, DragEventArgs e)
        {
            // do nothing
        }

        /// <summary>
        /// Resets the text panel to the component's own background when a drag leaves it.
        /// </summary>
        private void paragraphPanel_DragLeave(object sender, EventArgs e)
        {
            ((Control)sender).BackColor = this.BackColor;
        }


        /// <summary>
        /// When a drag leaves the whole component, the dragged token goes back to its original slot
        /// in the token panel.
        /// </summary>
        private void component_DragLeave(object sender, EventArgs e)
        {
            ReturnTokenToPanel(mDragItem);
        }
    }
}

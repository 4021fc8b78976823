/*
 * Presents a multiple-choice question as one MultipleSelectOption check control per ResponseItem
 * inside a filling panel, and scores the candidate's ticks. DrawControl rebuilds every option from
 * the collection and SizeControl lays them out. The ListItems setter, collection changes,
 * SetCorrectResponse and InitState all lead back to DrawControl. Responses travel as option IDs
 * joined by '*', and both the candidate and correct strings list IDs in collection order, so they
 * can be compared directly. Scoring is all-or-nothing: the candidate earns the summed weights of
 * the correct options, capped at MaximumScore, only when the ticked set matches the correct set
 * exactly.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Collections.Specialized;
using Evsanor.IIEditor.Framework;
using Evsanor.IIEditor.Framework.Attribute;
using Evsanor.IIEditor.Framework.Scoring;

namespace Evsanor.IIEditor.Components
{
	/// <summary>
	/// Summary description for MultipleChoiceComponent.
	/// </summary>
	[BrowsablePropertiesAttribute("ListItems,Font,MinimumResponses,MaximumResponses,HighlightColor,MinimumScore,MaximumScore,WeightedScoring")]
    [SerializablePropertiesAttribute("HasItems,MinimumResponses,MaximumResponses,ListItems,HighlightColor,MinimumScore,MaximumScore,WeightedScoring")]
    public class MultipleChoiceComponent : ComponentBase, IScoringComponent
	{
        /// <summary>
        /// Set by InitState from the ShowInEditor flag.
        /// </summary>
        private bool _inEditor = false;
        /// <summary>
        /// Set by InitState from ShowCorrectIfWrong and handed to each option on every redraw.
        /// </summary>
        private bool _showCorrect = false;
        private int _minimumResponses = 0;
        /// <summary>
        /// Reset to 0 by each DrawControl.
        /// </summary>
        public int _currentResponses = 0;

        private int _minimumScore = 0;
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Panel panelOptions;

        /// <summary>
        /// Exposed read-only through DisplayStatus.
        /// </summary>
        public DisplayStatus _status = DisplayStatus.NoAnswerAvailable;
        /// <summary>
        /// Int32.MaxValue or 0 means no limit has been chosen; DrawControl replaces either value
        /// with the option count.
        /// </summary>
        private int _maximumResponses = Int32.MaxValue;
        private System.Drawing.Color _HighlightColor = System.Drawing.Color.Yellow;
        /// <summary>
        /// Replaced wholesale by the ListItems setter; the Load handler registers the change
        /// callback on whichever collection is current at that moment.
        /// </summary>
        private ResponseItemCollection _responses = new ResponseItemCollection();
        /// <summary>
        /// One shared instance; the ScoreInfo getter refreshes it and returns it.
        /// </summary>
        private ScoreInfo _scoreInfo = new ScoreInfo();
        /// <summary>
        /// Caps both the candidate score and the maximum score, so with the default of 1 a correct
        /// answer scores at most 1.
        /// </summary>
        private int _maximumScore = 1;
        private bool _weightedScoring = true;

        // **************************************************************
        /// <summary>
        /// Constructor
        /// </summary>
        // **************************************************************
        public MultipleChoiceComponent()
        {
            InitializeComponent();

            if (this._minimumResponses > 0) _status = DisplayStatus.NoAnswerAvailable;
        }

        // **************************************************************
        /// <summary>
        /// Initialize various components of the MultipleChoiceComponent
        /// </summary>
        // **************************************************************
        private void InitializeComponent()
        {
            this.panelOptions = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // panelOptions
            // 
            this.panelOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelOptions.Location = new System.Drawing.Point(0, 0);
            this.panelOptions.Name = "panelOptions";
            this.panelOptions.Size = new System.Drawing.Size(415, 140);
            this.panelOptions.TabIndex = 0;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.panelOptions);
            this.Name = "MultipleChoiceComponent";
            this.Size = new System.Drawing.Size(415, 140);
            this.Load += new System.EventHandler(this.MultipleChoiceComponent_Load);
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// HighlightColor is colored of the selected choice 
        /// </summary>
        public Color HighlightColor
        {
            get { return _HighlightColor; }
            // Read only when options are created, so a new colour takes effect on the next
            // DrawControl.
            set { _HighlightColor = value; }
        }
        public override System.Drawing.Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                base.BackColor = value;
            }
        }
        /// <summary>
        /// List of answer choices.
        /// </summary>
        [Description("The possible answers"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), IsBrowsableAttribute()]
        public ResponseItemCollection ListItems
        {
            get { return _responses; }
            set
            {
                // Redraws at once; this setter does not move the change callback, registered in
                // the Load handler, onto the new collection.
                _responses = value;
                this.DrawControl();
            }
        }
        public bool IsCorrect
        {
            // Exact string comparison: if A and C are the correct options and exactly A and C are
            // ticked, both sides read "A*C"; any extra or missing tick makes it false.
            get { return (this.GetCandidateResponse() == this.GetCorrectResponse()); }
        }
        public bool IsScored
        {
            get { return true; }
        }
        [
        Description("The correct response to the item"),
        IsBrowsableAttribute()
        ]
        public string CorrectResponse
        {
            get
            {
                return this.GetCorrectResponse();
            }
        }
        /// <summary>
        /// This value indicates the minimum allowed number of possible answers. If the candidate does 
        /// not select this many possible answers, we need to warn them before they transition away from 
        /// the item.
        /// </summary>
        public int MinimumResponses
        {
            get { return this._minimumResponses; }
            set { this._minimumResponses = value; }
        }
        /// <summary>
        /// Some questions may only allow the candidate to select a limited number of options; this
        /// property indicates the maximum number of allowable options for the question.
        /// </summary>
        public int MaximumResponses
        {
            get { return this._maximumResponses; }
            set { this._maximumResponses = value; }
        }
        public DisplayStatus DisplayStatus
        {
            get { return this._status; }
        }
        private void MultipleChoiceComponent_Load(object sender, EventArgs e)
        {
            if (this.DesignMode)
            {
                // A new component in the designer gets four placeholder options, "Option 0" to
                // "Option 3"; at run time an empty list stays empty.
                if (this._responses.Count == 0)
                {
                    string[] responses = new string[4];
                    for (int i = 0; i < 4; i++) responses[i] = String.Format("Option {0}", i);

                    this._responses.AddRange(responses);
                }
            }

            // From here on, every change to the collection redraws the options.
            this._responses.SetCallback(new CollectionChangeEventHandler(Responses_OnResponseItemCollection_Changed));
            this.DrawControl();
        }
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.SizeControl();
        }

        private void Responses_OnResponseItemCollection_Changed(object sender, CollectionChangeEventArgs e)
        {
            // Warns on every change that leaves fewer than two choices, and still redraws.
            if (((ResponseItemCollection)sender).Count < 2)
            {
                MessageBox.Show("This item is no longer valid because it allows fewer than two response choices.");
            }
            this.DrawControl();
        }

        public void SelectControl(System.EventArgs e)
        {
            // Needs a designer site that offers ISelectionService; makes this component the sole
            // selection, as if it had been clicked.
            System.ComponentModel.Design.ISelectionService s = (System.ComponentModel.Design.ISelectionService)this.Site.GetService(typeof(System.ComponentModel.Design.ISelectionService));

            System.ComponentModel.IComponent[] c = new System.ComponentModel.IComponent[1];
            c.SetValue(this, 0);
            s.SetSelectedComponents(c, System.ComponentModel.Design.SelectionTypes.Click);
        }
        public override bool Validate(ArrayList errors)
        {
            if (_responses.Count < 2)
            {
                // Records a critical error but does not decide the result; the return value comes
                // solely from the collection's own validation.
                errors.Add(new ErrorReport(this.DisplayName, "There are fewer than 2 possible responses in the multiple choice components", ERROR_LEVEL.Critical));
            }
            return _responses.Validate(errors);
        }

        // **************************************************************
        /// <summary>
        /// Procedure draws the Multiple Choice Component
        /// </summary>
        // **************************************************************
        private void DrawControl()
        {
            // Removes the previous option controls before building new ones.
            this.panelOptions.Controls.Clear();

            this._currentResponses = 0;  
            

            // Options are added in reverse, so panel index 0 holds the last response and
            // GetCandidateResponse walks the panel backwards to restore collection order. With
            // DockStyle.Top the highest-indexed control docks first, which puts the first response
            // at the top.
            for (int i = this._responses.Count - 1; i >= 0; i--)
            {
                ResponseItem ri = _responses[i];

                MultipleSelectOption cb = new MultipleSelectOption(ri, this.BackColor, this._HighlightColor);

                cb.InDesigner = this.DesignMode;
                cb.ShowCorrect = this._showCorrect;
                cb.Font = ri.Font;
                cb.Dock = DockStyle.Top;
                // The name carries the response ID, which GetCandidateResponse and SetCurrentState
                // use to identify each option.
                cb.Name = ri.ID;
                // With AutoCheck off, a click does not change Checked by itself.
                cb.AutoCheck = false;
                cb.ParentPanel = panelOptions;
                cb.Left = 10;

                this.panelOptions.Controls.Add(cb);
            }

            this.SizeControl();
            // Resolves the no-limit values to the current option count. The stored value is then
            // an ordinary number, so later redraws with more options keep the earlier count.
            if(this._maximumResponses == Int32.MaxValue || this._maximumResponses == 0)
                this._maximumResponses = this._responses.Count;
        }

        private void SizeControl()
        {

            if (panelOptions != null && panelOptions.Controls.Count > 0)
            {
                MultipleSelectOption mso;
                int optionsWithImages = panelOptions.Controls.Count;
                // The usable height leaves 10 pixels above and 10 below the options.
                int height = this.Height - 20; // Assuming 10 pixels on the top and bottom of the panel are needed for padding 
               
                //Pass 1 to get the total height of the images
                for (int i = 0; i < panelOptions.Controls.Count; i++)
                {
                    mso = panelOptions.Controls[i] as MultipleSelectOption;
                    if (mso.Image != null)
                    {
                        // An option with an image gets the image's height plus 5 pixels and is
                        // removed from the share of the free height.
                        mso.Height =  mso.Image.Height + 5;
                        mso.Width = this.Width - 15;
                        height -= mso.Image.Height + 5;
                        optionsWithImages --;
                    }
                }

                // Tops and widths are set only in pass 2, so when every option has an image their
                // positions are left to docking.
                int top = 10;
                //
                // Pass 2 to evenly distribute those choices not containing images
                //
                if (optionsWithImages > 0)
                {
                    // Integer division shares the remaining height among text-only options.
                    // Example: a Height of 140 gives 120; one 40-pixel image takes 45, leaving 75,
                    // so three text options get 25 each. With the image option first, the tops run
                    // 10, 55, 80 and 105.
                    height = height / optionsWithImages;

                    for (int i = 0; i < panelOptions.Controls.Count; i++)
                    {
                        mso = panelOptions.Controls[i] as MultipleSelectOption;
                        if (mso.Image == null)
                        {
                            mso.Height = height;
                        }
                        mso.Top = top;
                        mso.Width = this.Width - 15;
                        top += mso.Height;
                    }
                }

            }

        }

        public int GetCandidateResponseCount()
        {
            int i = 0;
            foreach (Control c in panelOptions.Controls)
            {
                CheckBox mo = c as CheckBox;
                // Counts checked options only; other kinds of control in the panel are ignored.
                if (mo != null && mo.Checked) i++;
            }
            return i;
        }
        public void SendParentMessage(string strMsg, VTSExternalItem.vtsMsgBoxStyle style, string title)
        {
            // Passes the message, style and title unchanged to _Parent.ShowMessage.
            this._Parent.ShowMessage(strMsg, style, title);
        }
        public decimal GetCandidateScore()
        {
            decimal score = 0;

            foreach (ResponseItem ri in this._responses)
            {
                // Sums the weights of the correct options before the exactness check, so ticked
                // wrong options never add to the sum.
                if (ri.Correct) score += ri.Weight;
            }
            // Any mismatch scores 0; there is no partial credit.
            if (!this.IsCorrect) return 0;

            // Example: correct options weighted 2 and 1 yield 1 when MaximumScore is 1, and 3 when
            // MaximumScore is 5.
            if (score > this._maximumScore) return this._maximumScore;

            return score;
        }
        public decimal GetMaximumScore()
        {
            decimal score = 0;
            foreach (ResponseItem ri in this._responses)
            {
                if (ri.Correct) score += ri.Weight;
            }

            // Uses the same sum and cap as the candidate score but without the correctness test,
            // so a full match earns exactly this value.
            if (score > this._maximumScore) return this._maximumScore;
            
            return score;
        }
        
        public void SetCorrectResponse(string responseString)
        {
            StringCollection strings = new StringCollection();
            // A string such as "A*C" splits into A and C; these IDs go to the collection's
            // SetCorrect, and the options are then redrawn.
            strings.AddRange(responseString.Split('*'));

            this._responses.SetCorrect(strings, "");
            
            this.DrawControl();
        }

        public string GetCandidateResponse()
        {
            StringBuilder sb = new StringBuilder();
            // Walking the panel from its last control back to index 0 yields IDs in collection
            // order, matching GetCorrectResponse.
            for (int i = panelOptions.Controls.Count - 1; i >= 0; i--)
            {
                CheckBox mo = panelOptions.Controls[i] as CheckBox;
                if (mo != null && mo.Checked)
                {
                    sb.AppendFormat("{0}*", mo.Name);
                }
            }
            // Drops the trailing '*'; when nothing is ticked the result is an empty string.
            if (sb.Length > 0) sb.Remove(sb.Length - 1, 1);
   
            return sb.ToString();
        }

        public void SetCandidateResponse(string reponseString)
        {
            
        }
        public string GetCorrectResponse()
        {
            StringBuilder sb = new StringBuilder();
            foreach (ResponseItem ri in this._responses)
            {
                if (ri.Correct)
                {
                    sb.AppendFormat("{0}*", ri.ID);
                }
            }
            // Same joining rule as the candidate response; IDs follow collection order.
            if (sb.Length > 0) sb.Remove(sb.Length - 1, 1);
            
            return sb.ToString();
        }
        public void InitState(ItemOptions options, bool showInTestDriver)
        {
            // Each flag is tested by masking: it counts as on only when all of its bits are
            // present in options.
            _inEditor = (long)ItemOptions.ShowInEditor == ((long)ItemOptions.ShowInEditor & (long)options);
            _showCorrect = (long)ItemOptions.ShowCorrectIfWrong == ((long)ItemOptions.ShowCorrectIfWrong & (long)options);

            // Redraws so the options pick up the new show-correct setting.
            DrawControl();
        }
        public string GetCurrentState()
        {
            // The saved state is the same '*'-joined ID string as the candidate response, so
            // SetCurrentState can restore it.
            return GetCandidateResponse();
        }
        public void SetCurrentState(string state)
        {
            StringCollection strings = new StringCollection();
            strings.AddRange(state.Split('*'));

            foreach (CheckBox cb in this.panelOptions.Controls)
            {
                // Each option is ticked exactly when its name is among the tokens, so options
                // absent from the state are unticked; the loop's cast needs every panel control to
                // be a CheckBox.
                cb.Checked = strings.Contains(cb.Name);
            }
        }
        public int MinimumScore
        {
            get { return _minimumScore; }
            set { this._minimumScore = value; }
        }
        public int MaximumScore
        {
            get { return _maximumScore; }
            set { this._maximumScore = value; }
        }
        public bool WeightedScoring
        {
            get { return _weightedScoring; }
            set { this._weightedScoring = value; }
        }
        public ScoreInfo ScoreInfo
        {
            get
            {
                // The shared object is refilled from the current settings on every read. Its
                // Responses refers to the live collection, and every response is worth 1.
                this._scoreInfo.IsWeighted = this.WeightedScoring;
                this._scoreInfo.MaximumScore = this.MaximumScore;
                this._scoreInfo.MinimumScore = this.MinimumScore;
                this._scoreInfo.Responses = this._responses;
                this._scoreInfo.ScorePerResponse = 1;

                return this._scoreInfo;
            }
        }
    }
}

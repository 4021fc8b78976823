/*
 * A Windows Forms control that shows a single-choice question as one option control per response
 * item, stacked in a docked panel, and reports which one the candidate picked. DrawControl
 * rebuilds all options from _responses whenever the list, the display flags or the correct answer
 * change, and SizeControl then shares out the height. Each option's Name is its item ID, so the
 * candidate answer, the correct answer and the saved state are all plain ID strings that can be
 * compared directly. Load attaches the collection's change callback and gives designers four
 * starter options. Scoring reads the correct item's Weight and hands the scorer a ScoreInfo built
 * from the current properties.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Design;
using Evsanor.IIEditor.Framework;
using Evsanor.IIEditor.Framework.Attribute;
using Evsanor.IIEditor.Framework.Scoring;

namespace Evsanor.IIEditor.Components
{
    /// <summary>
    /// The SingleResponse Component.
    /// </summary>
    [SerializablePropertiesAttribute("HasItems,ListItems,HighlightColor,MinimumScore,MaximumScore,WeightedScoring")]
    [BrowsablePropertiesAttribute("ListItems,Font,HighlightColor,MinimumScore,MaximumScore,WeightedScoring")]
    public class SingleResponseComponent : ComponentBase, IScoringComponent
    {
        bool _inEditor = false;
        /// <summary>
        /// Set by InitState and copied onto every option in DrawControl, so it only reaches the
        /// screen after a redraw.
        /// </summary>
        bool _showCorrect = false;
        /// <summary>
        /// Passed to each option when it is created; the property setter does not redraw, so a new
        /// color shows from the next DrawControl.
        /// </summary>
        Color _HighlightColor = Color.Yellow;

        private int _minimumScore = 0;
        /// <summary>
        /// Cached answer state, written by the DisplayStatus getter, the click handler and
        /// GetCandidateResponse.
        /// </summary>
        private DisplayStatus _status = DisplayStatus.NotAnswered;
        private ResponseItemCollection _responses = new ResponseItemCollection();
        private ScoreInfo _scoreInfo = new ScoreInfo();
        /// <summary>
        /// Default maximum score of 1.
        /// </summary>
        private int _maximumScore = 1;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private bool _weightedScoring;
        private System.Windows.Forms.Panel panelOptions;
        /// <summary>
        /// Read and reset to false in radioButton_Click; while it is false, every click toggles the
        /// clicked option.
        /// </summary>
        bool checkChanged;

        public SingleResponseComponent()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelOptions = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // panelOptions
            // 
            this.panelOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelOptions.Location = new System.Drawing.Point(45, 0);
            this.panelOptions.Name = "panelAnswers";
            this.panelOptions.Size = new System.Drawing.Size(415, 140);
            this.panelOptions.TabIndex = 0;
            // 
            // SingleResponseComponent
            // 
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.panelOptions);
            this.Name = "SingleResponseComponent";
            this.Size = new System.Drawing.Size(415, 140);
            this.Load += new System.EventHandler(this.Event_Load);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region PropertiesAreaControl API

        public Color HighlightColor
        {
            get { return _HighlightColor; }
            set { _HighlightColor = value; }
        }
        /// <summary>
        /// The background color of this component.
        /// </summary>
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
            }
        }
        /// <summary>
        /// The response options.
        /// </summary>
        [IsBrowsable]
        [Description("The possible answers")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ResponseItemCollection ListItems
        {
            set
            {
                // Redraws at once. The change callback is attached only in Event_Load, so a
                // collection assigned here gets it only if Load runs afterwards.
                _responses = value;
                DrawControl();
            }
            get
            {
                return (_responses);
            }
        }
        /// <summary>
        /// returns the correct responses for this components
        /// </summary>
        
        [Description("The correct response to the item")]
        [IsBrowsable]
        public string CorrectResponse
        {
            get { return (GetCorrectResponse()); }
        }
        /// <summary>
        /// returns true if the candidate has chose the correct response
        /// </summary>
        public bool IsCorrect
        {
            get
            {
                // Compares item IDs, because option Names are item IDs. With nothing checked and
                // no item marked correct, both sides are empty strings and this is true.
                return (GetCandidateResponse() == GetCorrectResponse());
            }
        }
        /// <summary>
        /// true if the component reported a score
        /// </summary>
        public bool IsScored
        {
            get
            {
                return (true);
            }
        }
        /// <summary>
        /// returns the display status of the control
        /// </summary>
        public DisplayStatus DisplayStatus
        {
            get
            {
                // Recomputed from the buttons on every read, overwriting whatever the click
                // handler cached.
                _status = DisplayStatus.NotAnswered;
                foreach (Control ctrl in panelOptions.Controls)
                {
                    RadioButton rb = ctrl as RadioButton;
                    if (rb != null && rb.Checked == true)
                    {
                        _status = DisplayStatus.Answered;
                        break;
                    }
                }
                return (_status);
            }
        }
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

        /// <summary>
        /// scorer needs shortcuts to score this component
        /// </summary>
        public ScoreInfo ScoreInfo
        {
            get
            {
                // Refreshed from the current properties on every read. Responses is the same
                // collection instance the control uses, not a copy, and ScorePerResponse is fixed
                // at 1.
                _scoreInfo.IsWeighted = WeightedScoring;
                _scoreInfo.MaximumScore = MaximumScore;
                _scoreInfo.MinimumScore = MinimumScore;
                _scoreInfo.Responses = _responses;
                _scoreInfo.ScorePerResponse = 1;
                return (_scoreInfo);
            }
        }


        #endregion
        #region Event handling
        /// <summary>
        /// re-draws the control
        /// </summary>
        private void Event_Load(object sender, System.EventArgs e)
        {
            // Give a default set of options.
            if (this.DesignMode == true && _responses.Count == 0)
            {
                // Only in the designer and only for an empty list: four items named "Option 0" to
                // "Option 3".
                string[] defaultoptions = new string[4];
                for (int i = 0; i < 4; i++)
                {
                    defaultoptions[i] = String.Format("Option {0}", i);
                }
                _responses.AddRange(defaultoptions);
            }
            // Registered after the defaults are added; the explicit DrawControl below renders
            // them.
            _responses.SetCallback(new CollectionChangeEventHandler(Responses_OnResponseItemCollection_Changed));
            DrawControl();
        }
        /// <summary>
        /// rearranges the control when the panel is re-sized
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            // Runs after the base resize, so SizeControl sees the new Height.
            SizeControl();
        }

        void radioButton_Click(object sender, System.EventArgs e)
        {
            // The cast requires the sender to be a RadioButton.
            RadioButton rb = (RadioButton)sender;
            // This is a workaround to make the radio button accessibility-friendly.
            if (checkChanged == false)
            {
                // DrawControl sets AutoCheck to false, so a click does not change the button by
                // itself. Here it is flipped instead, which also lets a second click uncheck it;
                // other options are not unchecked by this handler.
                rb.Checked = !rb.Checked;
            }
            checkChanged = false;

            _status = DisplayStatus.Answered;
        }

        /// <summary>
        /// Callback when the responses items have changed 
        /// </summary>
        private void Responses_OnResponseItemCollection_Changed(System.Object sender, System.ComponentModel.CollectionChangeEventArgs e)
        {
            // Update display.
            if (((ResponseItemCollection)sender).Count < 2)
            {
                // Only warns, with a modal box; the redraw still happens so the display matches
                // the shortened list.
                MessageBox.Show("This item is no longer valid because it allows fewer than two response choices.");
            }
            DrawControl();
        }
        /// <summary>
        /// "Select" the control in the UI.
        /// </summary>
        public void SelectControl(System.EventArgs e)
        {
            // Needs a Site providing ISelectionService, as in a designer.
            ISelectionService s = (ISelectionService)this.Site.GetService(typeof(ISelectionService));
            IComponent[] c = new IComponent[1];
            // Makes this control the whole selection, as if it had been clicked.
            c.SetValue(this, 0);
            s.SetSelectedComponents(c, SelectionTypes.Click);
        }

        #endregion

        public override bool Validate(ArrayList errors)
        {
            // Records the error but keeps going, so item-level problems are reported too; the
            // return value comes only from the collection's Validate.
            if (_responses.Count < 2)
                errors.Add(new ErrorReport(DisplayName, "There are fewer than 2 possible responses in the single choice components", ERROR_LEVEL.ERROR));

            return (_responses.Validate(errors));
        }

        /// <summary>
        /// This control is a little taller than that actual hit area of the controls.
        /// This forces the animation of the buttons below them.  To get around this
        /// then manually size the RadioButtons so they fill the available area.
        /// </summary>
        private void DrawControl()
        {
            try
            {
                if (this.panelOptions != null)
                {
                    // Every rebuild throws away the old options, so check state lives only in the
                    // option controls.
                    this.panelOptions.Controls.Clear();
                    // Adds the items in reverse because top-docked controls added later are laid
                    // out below earlier ones in z-order terms. With items A, B, C, adding C, B, A
                    // puts A at the top, so the screen order matches the list.
                    for (int i = _responses.Count - 1; i >= 0; --i)
                    {
                        ResponseItem r = _responses[i];
                        SingleListOption rb = new SingleListOption(r, BackColor, _HighlightColor);
                        rb.InDesigner = this.DesignMode;
                        rb.ShowCorrect = this._showCorrect;
                        rb.Font = r.Font;
                        rb.Dock = DockStyle.Top;
                        // Item ID as Name is what GetCandidateResponse returns and what
                        // SetCurrentState matches.
                        rb.Name = rb.Item.ID;
                        rb.AutoCheck = false;
                        rb.ParentPanel = this.panelOptions;
                        this.panelOptions.Controls.Add(rb);
                    }

                    SizeControl();
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }
        }

        private void SizeControl()
        {
            if (this.panelOptions != null && this.panelOptions.Controls.Count > 0)
            {
                int count = 0;
                // Starts from the control's own Height. Anchor items keep their height, and the
                // rest is split evenly with integer division. For example, Height 140, one anchor
                // of 20 and four others gives (140-20)/4 = 30 each; 140 over three others gives 46
                // each, leaving 2 px unused.
                int remainingHeight = this.Height;
                // The foreach casts every panel child to SingleListOption, which holds because
                // DrawControl adds only those.
                foreach (SingleListOption option in this.panelOptions.Controls)
                {
                    if (option.Item.Type != RESPONSE_TYPE.ANCHOR_ITEM)
                        count++;
                    else
                        remainingHeight -= option.Height;
                }
                // If every item is an anchor, heights stay unchanged and the division by zero is
                // avoided.
                if (count > 0)
                {
                    remainingHeight /= count;
                    foreach (SingleListOption option in this.panelOptions.Controls)
                    {
                        if (option.Item.Type != RESPONSE_TYPE.ANCHOR_ITEM)
                            option.Height = remainingHeight;
                    }
                }
            }
        }

        /// <summary>
        /// gets the score of the currently selected response.
        /// </summary>
        /// <returns></returns>
        public decimal GetCandidateScore()
        {
            // Takes the weight of the first correct item. IsCorrect compares against that same
            // item's ID, so a match scores its weight: a checked correct item of weight 2 gives 2,
            // and any other choice gives 0.
            decimal maxScore = 0;
            foreach (ResponseItem r in _responses)
            {
                if (r.Correct)
                {
                    maxScore = r.Weight;
                    break;
                }
            }

            if (IsCorrect == false) return (0);

            return (maxScore);
        }

        /// <summary>
        /// gets the maximum score for this item
        /// </summary>
        /// <returns></returns>
        public decimal GetMaximumScore()
        {
            // Largest weight among the correct items, or 0 when none is marked correct.
            return (_responses.GetMaximumCorrectWeight());
        }

        /// <summary>
        /// sets the correct response
        /// </summary>
        public void SetCorrectResponse(string responseString)
        {
            // Marks the items whose IDs are in the '*'-separated list correct, and the rest not,
            // then redraws them.
            StringCollection list = new StringCollection();
            list.AddRange(responseString.Split('*'));
            _responses.SetCorrect(list, "");
            DrawControl();
        }


        /// <summary>
        /// returns the currently selected response.  returns EMPTY_STRING if none are checked.
        /// </summary>
        /// <returns></returns>
        public string GetCandidateResponse()
        {
            // Panel order is the reverse of list order, since DrawControl adds items backwards. If
            // more than one option is checked, the one latest in the list is returned.
            foreach (Control ctrl in panelOptions.Controls)
            {
                RadioButton rb = ctrl as RadioButton;

                if (rb != null && rb.Checked == true)
                {
                    _status = DisplayStatus.Answered;
                    return (rb.Name);
                }
            }
            // No option checked: this reports an empty string and records NotAnswered.
            _status = DisplayStatus.NotAnswered;
            return (String.Empty);
        }


        /// <summary>
        /// sets the candidate response to the this componenet
        /// </summary>
        public void SetCandidateResponse(string reponseString)
        {
            return;
        }

        /// <summary>
        /// returns the correct responses to this component.
        /// </summary>
        /// <returns></returns>
        public string GetCorrectResponse()
        {
            // First item flagged correct wins; empty string when none is flagged.
            foreach (ResponseItem r in _responses)
                if (r.Correct == true) return(r.ID);

            return (String.Empty);
        }

        /// <summary>
        /// set the initial state of the options when this component is rendered in various contexts.
        /// </summary>
        /// <param name="options"></param>
        /// <param name="showInTestDriver"></param>
        public void InitState(ItemOptions options, bool showInTestDriver)
        {

            // Decodes the two bit flags; the redraw applies _showCorrect to fresh options.
            _inEditor = ((options & ItemOptions.InEditor) == ItemOptions.InEditor);
            _showCorrect = ((options & ItemOptions.ShowCorrect) == ItemOptions.ShowCorrect);
            DrawControl();
        }

        /// <summary>
        /// returns the state of the output.
        /// </summary>
        /// <returns></returns>
        public string GetCurrentState()
        {
            // The saved state is just the checked item's ID, or empty. A single ID contains no
            // '*', so SetCurrentState splits it back to itself.
            return (GetCandidateResponse());
        }
        /// <summary>
        /// takes a '*'-separated list of response ids and inits the output with this state.
        /// </summary>
        /// <param name="state"></param>
        public void SetCurrentState(string state)
        {
            // Checks only the first panel option whose Name is in the list and stops. Other
            // options are not unchecked, and IDs that match no option are ignored.
            StringCollection list = new StringCollection();
            list.AddRange(state.Split('*'));
            // The foreach casts each panel child to RadioButton.
            foreach (RadioButton rb in this.panelOptions.Controls)
                if (list.Contains(rb.Name))
                {
                    rb.Checked = true;
                    break;
                }
        }
        /// <summary>
        /// returns the currently selected response.  returns EMPTY_STRING if none are checked.
        /// </summary>
        /// <returns></returns>
        public string getCandidateResponse()
        {
            // Lower-case aliases that only forward to the methods above.
            return (GetCandidateResponse());
        }
        /// <summary>
        /// returns the correct responses to this component.
        /// </summary>
        /// <returns></returns>
        public string getCorrectResponse()
        {
            return (GetCorrectResponse());
        }
        /// <summary>
        /// scorer needs shortcuts to score this component
        /// </summary>
        public ScoreInfo getScoreInfo()
        {
            return (ScoreInfo);
        }
    }
}

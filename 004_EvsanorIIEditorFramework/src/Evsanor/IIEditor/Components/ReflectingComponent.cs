/*
 * A test panel that sits inside a TestQuestion and exercises the item's host and scoring calls
 * from buttons. Buttons for navigation, info requests, messages, logging and closing call the
 * inherited _Parent object. Buttons for status, score, state, response and resizing go through
 * public pass-through methods to mItem, the containing TestQuestion. Results appear in the
 * read-only txtResult box. mItem is only set when Load runs, so every mItem-based method needs
 * Load to have run first, with a TestQuestion as the parent.
 */
using System;
using System.Collections;
using Evsanor.IIEditor.Framework;
using Evsanor.IIEditor.Framework.Attribute;


namespace Evsanor.IIEditor.Components
{
    using Evsanor.IIEditor.Framework;

    [BrowsableProperties("Image,SizeMode")]
    [SerializableProperties("Image,SizeMode")]
    [System.ComponentModel.ToolboxItem(true)]
    [System.ComponentModel.TypeConverter(typeof(Evsanor.IIEditor.Framework.Serialization.ComponentConverter))]
    public class ReflectingComponent : Evsanor.IIEditor.Framework.ComponentBase
    {
        System.Windows.Forms.ComboBox cmbInfoRequest;
        System.Windows.Forms.Button btnNext;
        System.Windows.Forms.Button btnPrev;
        System.Windows.Forms.Button btnStatus;
        System.Windows.Forms.Button button1;
        System.Windows.Forms.Button button2;
        System.Windows.Forms.Button buttonSetState;
        System.Windows.Forms.TextBox txtState;
        System.Windows.Forms.TextBox txtResult;
        System.Windows.Forms.Button button3;
        System.Windows.Forms.Button buttonShowMessage;
        System.Windows.Forms.Button buttonLogError;
        System.Windows.Forms.Button buttonLogWarning;
        System.Windows.Forms.Button btnScoreInfo;
        System.Windows.Forms.Button btnClose;
        System.Windows.Forms.Button btnResize;
        System.Windows.Forms.Button btnShow;
        /// <summary>
        /// Set in the Load handler. It stays null until then, and also when the parent is not a
        /// TestQuestion.
        /// </summary>
        TestQuestion mItem;

        /// <summary>
        /// Designer layout with three areas: a left button column at x=0, a middle column at x=120,
        /// and the result box at x=288. The Load handler that fills the combo and sets mItem is
        /// also attached here.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnShow = new System.Windows.Forms.Button();
            this.cmbInfoRequest = new System.Windows.Forms.ComboBox();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnPrev = new System.Windows.Forms.Button();
            this.btnStatus = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.txtResult = new System.Windows.Forms.TextBox();
            this.button2 = new System.Windows.Forms.Button();
            this.buttonSetState = new System.Windows.Forms.Button();
            this.txtState = new System.Windows.Forms.TextBox();
            this.button3 = new System.Windows.Forms.Button();
            this.buttonShowMessage = new System.Windows.Forms.Button();
            this.buttonLogError = new System.Windows.Forms.Button();
            this.buttonLogWarning = new System.Windows.Forms.Button();
            this.btnScoreInfo = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnResize = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnShow
            // 
            this.btnShow.Location = new System.Drawing.Point(0, 72);
            this.btnShow.Name = "btnShow";
            this.btnShow.Size = new System.Drawing.Size(112, 24);
            this.btnShow.TabIndex = 0;
            this.btnShow.Text = "Info Request";
            this.btnShow.Click += new System.EventHandler(this.btnShow_Click);
            // 
            // cmbInfoRequest
            // 
            this.cmbInfoRequest.Location = new System.Drawing.Point(0, 40);
            this.cmbInfoRequest.Name = "cmbInfoRequest";
            this.cmbInfoRequest.Size = new System.Drawing.Size(176, 26);
            this.cmbInfoRequest.TabIndex = 1;
            this.cmbInfoRequest.Text = "[Choose a Value]";
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point(88, 8);
            this.btnNext.Name = "btnNext";
            this.btnNext.TabIndex = 2;
            this.btnNext.Text = "Next";
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnPrev
            // 
            this.btnPrev.Location = new System.Drawing.Point(8, 8);
            this.btnPrev.Name = "btnPrev";
            this.btnPrev.TabIndex = 3;
            this.btnPrev.Text = "Prev";
            this.btnPrev.Click += new System.EventHandler(this.btnPrev_Click);
            // 
            // btnStatus
            // 
            this.btnStatus.Location = new System.Drawing.Point(0, 104);
            this.btnStatus.Name = "btnStatus";
            this.btnStatus.Size = new System.Drawing.Size(112, 23);
            this.btnStatus.TabIndex = 6;
            this.btnStatus.Text = "Get Status";
            this.btnStatus.Click += new System.EventHandler(this.btnStatus_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(0, 136);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(112, 23);
            this.button1.TabIndex = 9;
            this.button1.Text = "Get Score";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // txtResult
            // 
            this.txtResult.Location = new System.Drawing.Point(288, 8);
            this.txtResult.Multiline = true;
            this.txtResult.Name = "txtResult";
            this.txtResult.ReadOnly = true;
            this.txtResult.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtResult.Size = new System.Drawing.Size(288, 240);
            this.txtResult.TabIndex = 10;
            this.txtResult.Text = "";
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(0, 168);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(112, 23);
            this.button2.TabIndex = 11;
            this.button2.Text = "Get State";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // buttonSetState
            // 
            this.buttonSetState.Location = new System.Drawing.Point(0, 200);
            this.buttonSetState.Name = "buttonSetState";
            this.buttonSetState.Size = new System.Drawing.Size(112, 23);
            this.buttonSetState.TabIndex = 12;
            this.buttonSetState.Text = "Set State";
            this.buttonSetState.Click += new System.EventHandler(this.buttonSetState_Click);
            // 
            // txtState
            // 
            this.txtState.Location = new System.Drawing.Point(120, 200);
            this.txtState.Name = "txtState";
            this.txtState.Size = new System.Drawing.Size(152, 26);
            this.txtState.TabIndex = 13;
            this.txtState.Text = "Complete|02*01";
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(120, 72);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(128, 23);
            this.button3.TabIndex = 14;
            this.button3.Text = "Get Response";
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // buttonShowMessage
            // 
            this.buttonShowMessage.Location = new System.Drawing.Point(120, 104);
            this.buttonShowMessage.Name = "buttonShowMessage";
            this.buttonShowMessage.Size = new System.Drawing.Size(128, 23);
            this.buttonShowMessage.TabIndex = 15;
            this.buttonShowMessage.Text = "Show Message";
            this.buttonShowMessage.Click += new System.EventHandler(this.buttonShowMessage_Click);
            // 
            // buttonLogError
            // 
            this.buttonLogError.Location = new System.Drawing.Point(120, 136);
            this.buttonLogError.Name = "buttonLogError";
            this.buttonLogError.Size = new System.Drawing.Size(128, 23);
            this.buttonLogError.TabIndex = 16;
            this.buttonLogError.Text = "Log Error";
            this.buttonLogError.Click += new System.EventHandler(this.buttonLogError_Click);
            // 
            // buttonLogWarning
            // 
            this.buttonLogWarning.Location = new System.Drawing.Point(120, 168);
            this.buttonLogWarning.Name = "buttonLogWarning";
            this.buttonLogWarning.Size = new System.Drawing.Size(128, 23);
            this.buttonLogWarning.TabIndex = 17;
            this.buttonLogWarning.Text = "Log Warning";
            this.buttonLogWarning.Click += new System.EventHandler(this.buttonLogWarning_Click);
            // 
            // btnScoreInfo
            // 
            this.btnScoreInfo.Location = new System.Drawing.Point(0, 232);
            this.btnScoreInfo.Name = "btnScoreInfo";
            this.btnScoreInfo.Size = new System.Drawing.Size(112, 23);
            this.btnScoreInfo.TabIndex = 18;
            this.btnScoreInfo.Text = "Score Info";
            this.btnScoreInfo.Click += new System.EventHandler(this.btnScoreInfo_Click);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(120, 232);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(128, 23);
            this.btnClose.TabIndex = 19;
            this.btnClose.Text = "Close";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnResize
            // 
            this.btnResize.Location = new System.Drawing.Point(168, 8);
            this.btnResize.Name = "btnResize";
            this.btnResize.Size = new System.Drawing.Size(112, 23);
            this.btnResize.TabIndex = 20;
            this.btnResize.Text = "Resize+25%";
            this.btnResize.Click += new System.EventHandler(this.btnResize_Click);
            // 
            // ReflectingComponent
            // 
            this.Controls.Add(this.btnResize);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnScoreInfo);
            this.Controls.Add(this.buttonLogWarning);
            this.Controls.Add(this.buttonLogError);
            this.Controls.Add(this.buttonShowMessage);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.txtState);
            this.Controls.Add(this.buttonSetState);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.txtResult);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.btnStatus);
            this.Controls.Add(this.btnPrev);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.cmbInfoRequest);
            this.Controls.Add(this.btnShow);
            this.Name = "ReflectingComponent";
            this.Size = new System.Drawing.Size(592, 280);
            this.Load += new System.EventHandler(this.ReflectingComponent_Load);
            this.ResumeLayout(false);

        }

        public ReflectingComponent()
        {
            this.Name = "ReflectingComponent";
            this.Visible = true;
            // InitializeComponent runs after Name and Visible are set, and it assigns the same
            // Name again.
            InitializeComponent();
        }

        /// <summary>
        /// Nothing here depends on model data, so there is nothing to refresh.
        /// </summary>
        public override void UpdateControl()
        {
        }

        /// <summary>
        /// Collects the Request enum's member names as strings for the combo box. Any exception is
        /// swallowed, and whatever was collected up to that point is returned, possibly an empty
        /// list.
        /// </summary>
        ArrayList GetRequestNames()
        {
            ArrayList names = new ArrayList();
            try
            {
                foreach (VTSExternalItem.Request req in Enum.GetValues(typeof(VTSExternalItem.Request)))
                {
                    names.Add(req.ToString());
                }
            }
            catch { }
            return names;
        }

        private void btnShow_Click(object sender, System.EventArgs e)
        {
            // A SelectedIndex of -1 means nothing is chosen, so no request is sent.
            if (cmbInfoRequest.SelectedIndex > -1)
            {
                object data = null;
                object requestedInfo = null;
                // The chosen name is parsed back to the enum, ignoring case. data goes in as null,
                // and the answer comes back through requestedInfo.
                _Parent.InfoRequest((VTSExternalItem.Request)Enum.Parse(typeof(VTSExternalItem.Request), cmbInfoRequest.SelectedItem.ToString(), true), ref data, ref requestedInfo);
                if (requestedInfo == null) { txtResult.Text = "Null response received"; }
                else { txtResult.Text = requestedInfo.ToString(); }
            }
        }

        private void ReflectingComponent_Load(object sender, System.EventArgs e)
        {
            // Binding to the name list fills the combo. Before Load runs, the combo holds only its
            // placeholder text.
            cmbInfoRequest.DataSource = this.GetRequestNames();
            // An as-cast is used, so a non-TestQuestion parent leaves mItem null instead of
            // throwing.
            mItem = this.Parent as TestQuestion;
        }

        private void btnNext_Click(object sender, System.EventArgs e)
        {
            _Parent.Navigate(VTSExternalItem.NavigationCommand.vtsNavCmdNext);
        }

        private void btnPrev_Click(object sender, System.EventArgs e)
        {
            _Parent.Navigate(VTSExternalItem.NavigationCommand.vtsNavCmdBack);
        }

        private void btnStatus_Click(object sender, System.EventArgs e)
        {
            int state = 0;
            bool viewedAll = false;
            string stateMsg = string.Empty;
            GetExternalDisplayStatus(ref state, ref viewedAll, ref stateMsg);
            // The int goes through short before the enum cast. A value with no named DisplayStatus
            // member prints as its number.
            txtResult.Text = ((DisplayStatus)(short)state).ToString();
        }

        private void button1_Click(object sender, System.EventArgs e)
        {
            // The -1 values remain, and are displayed, when ScoreExternalDisplay catches an
            // exception, because it then returns without writing the refs.
            short correct = -1;
            short incorrect = -1;
            short noAttempt = -1;
            short noScore = -1;
            float rawScore = -1;
            ScoreExternalDisplay(ref correct, ref incorrect, ref noAttempt, ref noScore, ref rawScore);
            txtResult.Text = String.Format("Correct: {0} Incorrect{1} No Attempt: {2} No Score {3} Raw Score {4}",
                correct, incorrect, noAttempt, noScore, rawScore);
        }

        private void button2_Click(object sender, System.EventArgs e)
        {
            txtResult.Text = GetExternalStateArray();
        }

        private void buttonSetState_Click(object sender, System.EventArgs e)
        {
            SetExternalStateArray(txtState.Text);
        }

        public bool ScoreExternalDisplay(ref short nCorrect, ref short nIncorrect, ref short nNotAttempted,
            ref short nNotScored, ref float fRawScore)
        {
            // mItem fills locals first, and the caller's refs are copied only after the call
            // returns. On an exception the caller's values stay untouched and false is returned.
            short correct = -1;
            short incorrect = -1;
            short noattempt = -1;
            short noscore = -1;
            float raw = -1;
            try
            {
                bool result = mItem.ScoreExternalDisplay(ref correct, ref incorrect, ref noattempt, ref noscore, ref raw);
                nCorrect = correct;
                nIncorrect = incorrect;
                nNotAttempted = noattempt;
                nNotScored = noscore;
                fRawScore = raw;
                return result;
            }
            catch { return false; }
        }

        /// <summary>
        /// Asks for the correct response first. The candidate response is requested only if that
        /// first call succeeds. Both byte arrays are decoded as UTF-16. If the first call fails,
        /// "Failed" is returned; if only the second fails, just the "Correct: ..." part is
        /// returned.
        /// </summary>
        public string GetResponse()
        {
            int responseType = (int)ResponseType.CorrectResponse;
            byte[] responseBytes = null;
            int lRespBytes = 0;
            string resp = "Failed";

            if (mItem.GetResponse(responseType, ref responseBytes, lRespBytes))
            {
                resp = string.Format("Correct: {0}", System.Text.UnicodeEncoding.Unicode.GetString(responseBytes));
                responseType = (int)ResponseType.CandidateResponse;
                if (mItem.GetResponse(responseType, ref responseBytes, lRespBytes))
                {
                    resp += string.Format("Candidate: {0}", System.Text.UnicodeEncoding.Unicode.GetString(responseBytes));
                }
            }
            return resp;
        }

        /// <summary>
        /// This pass-through and the ones below it need mItem, so they depend on Load having run.
        /// </summary>
        public int GetExternalStateBytes()
        {
            return mItem.GetExternalStateBytes();
        }

        public bool RescoreExternalDisplay(ref byte[] arResponse, int lRespBytes, ref short nCorrect,
            ref short nIncorrect, ref short nNotAttempted, ref short nNotScored, ref float fRawScore)
        {
            return mItem.RescoreExternalDisplay(ref arResponse, lRespBytes, ref nCorrect, ref nIncorrect,
                ref nNotAttempted, ref nNotScored, ref fRawScore);
        }

        public void GetExternalDisplayStatus(ref int lDispState, ref bool bViewedAll, ref string sStateMsg)
        {
            mItem.GetExternalDisplayStatus(ref lDispState, ref bViewedAll, ref sStateMsg);
        }

        public int GetResponseBytes(int lRespType, ref bool bIsASCII)
        {
            return mItem.GetResponseBytes(lRespType, ref bIsASCII);
        }

        public void SetExternalStateArray(string state)
        {
            // The text is encoded as UTF-16, so the length is twice the character count. For
            // example, the default "Complete|02*01" has 14 characters and gives 28 bytes.
            byte[] stateBytes = System.Text.UnicodeEncoding.Unicode.GetBytes(state);
            mItem.SetExternalStateArray(ref stateBytes, stateBytes.Length);
        }

        public string GetExternalStateArray()
        {
            byte[] stateBytes = null;
            int stateLength = 0;
            // The array comes back through the ref argument and is decoded as UTF-16.
            mItem.GetExternalStateArray(ref stateBytes, stateLength);
            return System.Text.UnicodeEncoding.Unicode.GetString(stateBytes);
        }

        public bool GetScoreInfo(ref short nItems, ref float fMaxScore, ref float fMinScore)
        {
            return mItem.GetScoreInfo(ref nItems, ref fMaxScore, ref fMinScore);
        }

        private void buttonShowMessage_Click(object sender, System.EventArgs e)
        {
            _Parent.ShowMessage("Sample message test", VTSExternalItem.vtsMsgBoxStyle.vtsMsgOK, "Title Text Provided");
        }

        private void buttonLogError_Click(object sender, System.EventArgs e)
        {
            object[] moreStuff = { "Test param" };
            // The extra argument array goes by ref, matching the host's signature, together with a
            // fixed sample code, text and location.
            _Parent.LogError(120, "Sample Error Log 120", "Param2", "Module", "Method", 22, ref moreStuff);
        }

        private void buttonLogWarning_Click(object sender, System.EventArgs e)
        {
            object[] moreStuff = { "Test param" };
            _Parent.LogWarning("Sample Warning", "Module", ref moreStuff);
        }

        private void button3_Click(object sender, System.EventArgs e)
        {
            txtResult.Text = GetResponse();
        }

        private void btnScoreInfo_Click(object sender, System.EventArgs e)
        {
            short items = 0; float max = 0; float min = 0;
            // The text box changes only when the call reports success. Otherwise the earlier text
            // stays.
            if (GetScoreInfo(ref items, ref max, ref min))
            {
                txtResult.Text = string.Format("Items: {0} Max: {1} Min: {2}", items, max, min);
            }
        }

        private void btnClose_Click(object sender, System.EventArgs e)
        {
            _Parent.CloseMessage();
        }

        private void btnResize_Click(object sender, System.EventArgs e)
        {
            // Pixel values from the item are converted to twips. Width and height are then scaled
            // by 1.25, so a width of 1000 twips becomes 1250. The resize call is given 0,0 as its
            // position.
            int left = Evsanor.IIEditor.Framework.Utility.Gdi32.PixelToTwipsX(mItem.Left);
            int width = (int)(Evsanor.IIEditor.Framework.Utility.Gdi32.PixelToTwipsX(mItem.Width) * 1.25);
            int top = Evsanor.IIEditor.Framework.Utility.Gdi32.PixelToTwipsY(mItem.Top);
            int height = (int)(Evsanor.IIEditor.Framework.Utility.Gdi32.PixelToTwipsY(mItem.Height) * 1.25);
            txtResult.Text = String.Format("Resized: {0}", mItem.ResizeExternalDisplay(0, 0, width, height));
        }
    }
}

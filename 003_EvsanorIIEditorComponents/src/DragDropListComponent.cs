/*
 * A WinForms user control for an ordering item. It shows two DragDropList boxes: the source holds
 * the authored options, and the target holds the candidate's chosen sequence. Items move between
 * or within the lists through buttons, double-clicks or drag-and-drop. Each move goes through
 * MoveItem, which then rebuilds _CandidateResponse as a comma-separated string of item IDs.
 * Scoring compares that string exactly with the correct-response string. InitState reads
 * ItemOptions flags to choose captions and locking and to decide which response to lay out; every
 * layout starts from ResetComponent. A nested UITypeEditor opens a second instance of this control
 * in a dialog to author the correct order.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;

namespace Evsanor.IIEditor.Components
{
	using Evsanor.IIEditor.Framework;
	using Evsanor.IIEditor.Framework.Scoring;
	using Evsanor.IIEditor.Framework.Attribute;
	using LayoutControl;
	using LayoutControl.Controls;

	/// <summary>
	/// Summary description for DragDropListComponent.
	/// </summary>
	[SerializablePropertiesAttribute("BoundsWidth,BoundsColor,MinResponses,MaxResponses,ListItems,LabelSource,LabelTarget,CorrectResponse,CandidateResponse,MinimumScore,MaximumScore")]
	public class DragDropListComponent : ComponentBase, IScoringComponent
	{
		#region Designer members
		private System.Windows.Forms.Panel panel1;
		private LayoutControl.Controls.ColumnControl column1;
		private LayoutControl.Controls.RowControl row1;
		private LayoutControl.Controls.TableControl tableControl1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Button btnLeft;
		private System.Windows.Forms.Button btnRight;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// mDragSource is set when a drag starts (ListBox_DragStarted) and read when the drop
		/// arrives; mDropTarget is overwritten on each drop.
		/// </summary>
		private DragDropList mDropTarget;
		private DragDropList mDragSource;
		#endregion
		/// <summary>
		/// Flags last applied by InitState. InitState does nothing when it is handed the same value
		/// again. The CandidateResponse setter and SetResponse read these flags to choose a layout.
		/// </summary>
		private ItemOptions _Options;
		private DisplayStatus _status = DisplayStatus.Unanswered;
		/// <summary>
		/// Comma-separated IDs of the target items in display order, for example "C,A". Each
		/// MoveItem call rebuilds it.
		/// </summary>
		private string _CandidateResponse = string.Empty;
		/// <summary>
		/// Same format as _CandidateResponse. While it is empty, the CorrectResponse getter fills
		/// it with every source ID in authored order; GetCorrectResponse returns it without that
		/// fill.
		/// </summary>
		private string _correctResponse = string.Empty;
		private ScoreInfo _scoreInfo = new ScoreInfo();
		private int _MinResponses;
		private int _MaxResponses; 
		private int _maximumScore = 1;
		private int _minimumScore;
		/// <summary>
		/// SetResponse sets this and passes it to MoveItem as the remove flag. When false, items
		/// are copied into the target and also stay in the source.
		/// </summary>
		private bool _blnRemoveItemFromList;
		private LayoutControl.Controls.ColumnControl column3;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnUp;
		private System.Windows.Forms.Button btnDown;

		/// <summary>
		/// These are created as field initializers, which run before the constructor body, so
		/// InitializeComponent can add them to panel3 and panel4.
		/// </summary>
		private DragDropList source = new DragDropList();
		private DragDropList target = new DragDropList();
		private System.Windows.Forms.ImageList imageList1;
		private CheckBox checkBoxShowCorrectAnswer;
		private Label lblKey;

		public DragDropListComponent()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// The Font setter pushes the font to both lists and calls UpdateControl, so it must
			// run after InitializeComponent has created lblKey and the lists.
			Font = new System.Drawing.Font("Tahoma", 12);

			//Configure the target list
			target.IsSource = false;
			// The designer marks target as a source too, so the line above flips it back;
			// same-list reordering in MoveItem only works on a list whose IsSource is false.
			// EnableControls then starts with left and right disabled because nothing is selected.
			AttachToEvents();
			EnableControls();
		}

		#region Designer Code
		/// <summary>
		/// Designer layout: two 450-pixel columns, each holding a list panel and a 64-pixel button
		/// strip docked right. Double-clicking a source item acts like btnRight, and
		/// double-clicking a target item acts like btnLeft. Buttons take images 0 to 3 from
		/// imageList1.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DragDropListComponent));
            this.components = new System.ComponentModel.Container();
            this.tableControl1 = new LayoutControl.Controls.TableControl();
            this.row1 = new LayoutControl.Controls.RowControl();
            this.column1 = new LayoutControl.Controls.ColumnControl();
            this.panel3 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblKey = new System.Windows.Forms.Label();
            this.checkBoxShowCorrectAnswer = new System.Windows.Forms.CheckBox();
            this.btnRight = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.btnLeft = new System.Windows.Forms.Button();
            this.column3 = new LayoutControl.Controls.ColumnControl();
            this.panel4 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btnUp = new System.Windows.Forms.Button();
            this.btnDown = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.tableControl1.SuspendLayout();
            this.row1.SuspendLayout();
            this.column1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel1.SuspendLayout();
            this.column3.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableControl1
            // 
            this.tableControl1.Controls.Add(this.row1);
            this.tableControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableControl1.Location = new System.Drawing.Point(0, 0);
            this.tableControl1.Name = "tableControl1";
            this.tableControl1.Size = new System.Drawing.Size(900, 531);
            this.tableControl1.Space = 0;
            this.tableControl1.TabIndex = 0;
            // 
            // row1
            // 
            this.row1.AllowDrop = true;
            this.row1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.row1.Controls.Add(this.column1);
            this.row1.Controls.Add(this.column3);
            this.row1.HeightPercent = 0;
            this.row1.HeightPixel = 0;
            this.row1.Location = new System.Drawing.Point(0, 0);
            this.row1.Name = "row1";
            this.row1.Size = new System.Drawing.Size(900, 531);
            this.row1.Space = 0;
            this.row1.TabIndex = 0;
            // 
            // column1
            // 
            this.column1.AllowDrop = true;
            this.column1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.column1.Controls.Add(this.panel3);
            this.column1.Controls.Add(this.panel1);
            this.column1.Location = new System.Drawing.Point(0, 0);
            this.column1.Name = "column1";
            this.column1.Size = new System.Drawing.Size(450, 531);
            this.column1.Space = 0;
            this.column1.TabIndex = 0;
            this.column1.WidthPercent = 0;
            this.column1.WidthPixel = 0;
            // 
            // panel3
            // 
            this.panel3.AllowDrop = true;
            this.panel3.Controls.Add(this.source);
            this.panel3.Controls.Add(this.label1);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(386, 531);
            this.panel3.TabIndex = 3;
            // 
            // source
            // 
            this.source.AllowDrop = true;
            this.source.BoundsColor = System.Drawing.Color.Black;
            this.source.BoundsWidth = 3;
            this.source.Dock = System.Windows.Forms.DockStyle.Fill;
            this.source.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.source.Font = new System.Drawing.Font("Tahoma", 12F);
            this.source.IsSource = true;
            this.source.ItemHeight = 38;
            this.source.Location = new System.Drawing.Point(0, 32);
            this.source.Name = "source";
            this.source.Size = new System.Drawing.Size(386, 499);
            this.source.TabIndex = 1;
            this.source.DoubleClick += new System.EventHandler(this.btnRight_Click);
            this.source.SelectedIndexChanged += new System.EventHandler(this.List_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.SystemColors.Window;
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(386, 32);
            this.label1.TabIndex = 0;
            this.label1.Text = "Source";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel1
            // 
            this.panel1.AllowDrop = true;
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.Controls.Add(this.lblKey);
            this.panel1.Controls.Add(this.checkBoxShowCorrectAnswer);
            this.panel1.Controls.Add(this.btnRight);
            this.panel1.Controls.Add(this.btnLeft);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel1.Location = new System.Drawing.Point(386, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(64, 531);
            this.panel1.TabIndex = 2;
            // 
            // lblKey
            // 
            this.lblKey.Location = new System.Drawing.Point(8, 257);
            this.lblKey.Name = "lblKey";
            this.lblKey.Size = new System.Drawing.Size(48, 19);
            this.lblKey.TabIndex = 4;
            this.lblKey.Text = "Key";
            this.lblKey.Visible = false;
            // 
            // checkBoxShowCorrectAnswer
            // 
            this.checkBoxShowCorrectAnswer.Location = new System.Drawing.Point(26, 240);
            this.checkBoxShowCorrectAnswer.Name = "checkBoxShowCorrectAnswer";
            this.checkBoxShowCorrectAnswer.Size = new System.Drawing.Size(15, 13);
            this.checkBoxShowCorrectAnswer.TabIndex = 3;
            this.checkBoxShowCorrectAnswer.Visible = false;
            this.checkBoxShowCorrectAnswer.CheckedChanged += new System.EventHandler(this.checkBoxShowCorrectAnswer_CheckedChanged);
            // 
            // btnRight
            // 
            this.btnRight.BackColor = System.Drawing.SystemColors.Window;
            this.btnRight.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRight.ForeColor = System.Drawing.SystemColors.Window;
            this.btnRight.ImageIndex = 1;
            this.btnRight.ImageList = this.imageList1;
            this.btnRight.Location = new System.Drawing.Point(32, 207);
            this.btnRight.Name = "btnRight";
            this.btnRight.Size = new System.Drawing.Size(26, 27);
            this.btnRight.TabIndex = 2;
            this.btnRight.Click += new System.EventHandler(this.btnRight_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageSize = new System.Drawing.Size(20, 20);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // btnLeft
            // 
            this.btnLeft.BackColor = System.Drawing.SystemColors.Window;
            this.btnLeft.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnLeft.ForeColor = System.Drawing.SystemColors.Window;
            this.btnLeft.ImageIndex = 0;
            this.btnLeft.ImageList = this.imageList1;
            this.btnLeft.Location = new System.Drawing.Point(6, 207);
            this.btnLeft.Name = "btnLeft";
            this.btnLeft.Size = new System.Drawing.Size(26, 27);
            this.btnLeft.TabIndex = 1;
            this.btnLeft.Click += new System.EventHandler(this.btnLeft_Click);
            // 
            // column3
            // 
            this.column3.AllowDrop = true;
            this.column3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.column3.Controls.Add(this.panel4);
            this.column3.Controls.Add(this.panel2);
            this.column3.Location = new System.Drawing.Point(450, 0);
            this.column3.Name = "column3";
            this.column3.Size = new System.Drawing.Size(450, 531);
            this.column3.Space = 0;
            this.column3.TabIndex = 2;
            this.column3.WidthPercent = 0;
            this.column3.WidthPixel = 0;
            // 
            // panel4
            // 
            this.panel4.AllowDrop = true;
            this.panel4.Controls.Add(this.target);
            this.panel4.Controls.Add(this.label2);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel4.Location = new System.Drawing.Point(0, 0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(386, 531);
            this.panel4.TabIndex = 3;
            // 
            // target
            // 
            this.target.AllowDrop = true;
            this.target.BoundsColor = System.Drawing.Color.Black;
            this.target.BoundsWidth = 3;
            this.target.Dock = System.Windows.Forms.DockStyle.Fill;
            this.target.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.target.Font = new System.Drawing.Font("Tahoma", 12F);
            this.target.IsSource = true;
            this.target.ItemHeight = 38;
            this.target.Location = new System.Drawing.Point(0, 32);
            this.target.Name = "target";
            this.target.Size = new System.Drawing.Size(386, 499);
            this.target.TabIndex = 3;
            this.target.DoubleClick += new System.EventHandler(this.btnLeft_Click);
            this.target.SelectedIndexChanged += new System.EventHandler(this.List_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.SystemColors.Window;
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(386, 32);
            this.label2.TabIndex = 0;
            this.label2.Text = "Target";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel2
            // 
            this.panel2.AllowDrop = true;
            this.panel2.BackColor = System.Drawing.SystemColors.Window;
            this.panel2.Controls.Add(this.btnUp);
            this.panel2.Controls.Add(this.btnDown);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel2.Location = new System.Drawing.Point(386, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(64, 531);
            this.panel2.TabIndex = 2;
            // 
            // btnUp
            // 
            this.btnUp.BackColor = System.Drawing.SystemColors.Window;
            this.btnUp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnUp.ForeColor = System.Drawing.SystemColors.Window;
            this.btnUp.ImageIndex = 2;
            this.btnUp.ImageList = this.imageList1;
            this.btnUp.Location = new System.Drawing.Point(16, 192);
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new System.Drawing.Size(28, 26);
            this.btnUp.TabIndex = 4;
            this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
            // 
            // btnDown
            // 
            this.btnDown.BackColor = System.Drawing.SystemColors.Window;
            this.btnDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnDown.ForeColor = System.Drawing.SystemColors.Window;
            this.btnDown.ImageIndex = 3;
            this.btnDown.ImageList = this.imageList1;
            this.btnDown.Location = new System.Drawing.Point(16, 216);
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new System.Drawing.Size(28, 26);
            this.btnDown.TabIndex = 5;
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(0, 0);
            this.button1.Name = "button1";
            this.button1.TabIndex = 0;
            // 
            // DragDropListComponent
            // 
            this.Controls.Add(this.tableControl1);
            this.Name = "DragDropListComponent";
            this.Size = new System.Drawing.Size(900, 531);
            this.tableControl1.ResumeLayout(false);
            this.row1.ResumeLayout(false);
            this.column1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.column3.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		
		#endregion

		#region IScoreableComponent Member section
		/// <summary>
		/// Returns the source's master option collection, not its displayed Items. ResetComponent
		/// refills the display from this collection. Content serialization makes the designer write
		/// out its members.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[IsBrowsableAttribute()]
		[Description("The list of items that will appear in the source list")]
		public Items ListItems 
		{
			get { return source.ListItems;}
		}

		//indicates if the candidate's responses are correct
		public bool IsCorrect
		{
			// Exact string comparison, so order matters: "A,B" against "B,A" is false. It reads
			// the field directly, so the getter's default order is not applied here.
			get {return (_CandidateResponse == _correctResponse);}
		}

		//indicates if the item is scorable
		public bool IsScored
		{
			get {return true;}
		}
		[IsBrowsableAttribute()]
		[Description("The minimum number of items that the candidate can select")]
		public int MinResponses
		{
			// Plain stored values, persisted through the SerializablePropertiesAttribute list on
			// the class.
			get{return _MinResponses;}
			set{_MinResponses=value;}
		}
		[DefaultValue(0)]
		[IsBrowsableAttribute()]
		[Description("The maximum number of items that the candidate can select")]
		public int MaxResponses
		{
			get{return _MaxResponses;}
			set{_MaxResponses=value;}
		}
		#endregion

		#region IScoreableComponent Member section
		[IsBrowsableAttribute()]
		[Description("Width of the drag and drop item in pixels")]
		public int BoundsWidth 
		{
			// The getter reads only the source list; the setter keeps both lists in step.
			get{ return source.BoundsWidth;}
			set
			{
				 source.BoundsWidth = value;
				 target.BoundsWidth = value;
			}
		}
		[IsBrowsableAttribute()]
		[Description("Color of the drag and drop item's list item boundary")]
		public System.Drawing.Color BoundsColor
		{
			get {return source.BoundsColor;}
			set
			{
				source.BoundsColor = value;
				target.BoundsColor = value;
			}
		}
		#endregion
		#region Font acommodation
		public override System.Drawing.Font Font 
		{
			get{ return base.Font;}
			set
			{
				// The lists receive the font that was just stored on the base control.
				// FontAccomodation is set only when IsAccessible is true. UpdateControl then
				// redoes sizing and layout.
				base.Font = value;
				source.Font = Font;
				target.Font = Font;
				if(IsAccessible)
				{
					source.FontAccomodation = value;
					target.FontAccomodation = value;
				}
				UpdateControl();
			}
		}
		#endregion
		[IsBrowsableAttribute()]
		[Description("This text will appear on the source list")]
		public System.Windows.Forms.Label LabelSource 
		{
			// Exposes the Label control itself so its text and style can be edited. InitState
			// overwrites its Text whenever the option flags change.
			get{ return label1;}
			set{ label1 = value;}
		}
		[IsBrowsableAttribute()]
		[Description("This text will appear on the target list")]
		public System.Windows.Forms.Label LabelTarget
		{
			get{ return label2;}
			set{ label2 = value;}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DisplayStatus DisplayStatus
		{
			get
			{
				// Derived purely from the target contents: the item counts as answered as soon as
				// one entry sits in the target.
				if (target.Items.Count>0)
					return DisplayStatus.Answered;
				else
					return DisplayStatus.Unanswered;
			}
		}

		#region Responses
		[IsBrowsableAttribute()]
		[Description("Candidate's Response to the item")]
		public string CandidateResponse
		{
			get 
			{
				return _CandidateResponse;
			}
			set 
			{
				// restore commas that were stored as asterisks
				_CandidateResponse = value.Replace('*', ',');

				// if unordered list, update candidate response and display it.
				if((this._Options & ItemOptions.UnorderedList) == ItemOptions.UnorderedList)
					SetResponse(this._CandidateResponse);
			}
		}
		[IsBrowsableAttribute()]
		[Description("The correct response to the item")]
		[Editor(typeof(ListAnswerEditor),typeof(System.Drawing.Design.UITypeEditor))]
		public string CorrectResponse
		{
			get 
			{
				// if no correct answer, put list items into answer
				if(_correctResponse == string.Empty)
				{
					if(source.ListItems.Count > 0)
					{
						for(int i=0; i<(source.ListItems.Count - 1); i++)
							_correctResponse+=(source.ListItems[i].ID+",");

						_correctResponse+=source.ListItems[source.ListItems.Count - 1].ID;
					}
				}
				return _correctResponse;
			}
			set 
			{
				// restore commas that were stored as asterisks
				_correctResponse = value.Replace('*', ',');
			}
		}
		#endregion
		#region ComponentBase members
		/// <summary>
		/// Write-only switch that shows or hides all four move buttons together; InitState hides
		/// them for random layout.
		/// </summary>
		public bool ReorderButtonsVisible
		{
			set
			{
				btnDown.Visible = value;
				btnUp.Visible = value;
				btnLeft.Visible = value;
				btnRight.Visible = value;
			}
		}
		#endregion
		#region IScoreableComponent
		[IsBrowsableAttribute()]
		[Description("Candidate's Minimum Score")]
		public int MinimumScore
		{
			get{return _minimumScore;}
			set{_minimumScore = value;}
		}

		[IsBrowsableAttribute()]
		[Description("Candidate's Maximum Score")]
		public int MaximumScore
		{
			get{return _maximumScore;}
			set{_maximumScore = value;}
		}

		public ScoreInfo ScoreInfo
		{
			// The same ScoreInfo instance is refilled and returned on each read, so callers that
			// hold it see later changes. Scoring is unweighted, with 1 per response and no
			// response list.
			get
			{
				_scoreInfo.IsWeighted = false;
				_scoreInfo.MaximumScore = _maximumScore;
				_scoreInfo.MinimumScore = _minimumScore;
				_scoreInfo.Responses = null;
				_scoreInfo.ScorePerResponse = 1;
				return _scoreInfo;
			}
		}

		#endregion

		#region IExchangeable
		/// <summary>
		/// Writes only for the "QTI" format. Presentation output is a response_lid with Ordered
		/// cardinality, and the component's DisplayName serves as its ident. The other branch
		/// writes the "Correct" respcondition with one varequal per key ID.
		/// </summary>
		public override void ExportXml(string exportFormat, bool isPresentation, System.Xml.XmlTextWriter itemWriter)
		{
			if(exportFormat == "QTI")
			{
				if(isPresentation)
				{
					itemWriter.WriteStartElement("response_lid");
					//<response_lid ident=”RESPONSE_Q1” rcardinality=”Ordered”>
					itemWriter.WriteAttributeString("ident",this.DisplayName);
					itemWriter.WriteAttributeString("rcardinality","Ordered");
					//<render_choice>
					itemWriter.WriteStartElement("render_choice");
																
						// Iterates the authored ListItems, not the displayed Items, so the export
						// does not depend on how the lists are arranged right now.
						foreach(ListOption option in source.ListItems)
						{
							//<response_label ident=”QUE_ORGANS_OPTION1”>
							itemWriter.WriteStartElement("response_label");
							itemWriter.WriteAttributeString("ident",option.ID);
							
							itemWriter.WriteStartElement("material");
							itemWriter.WriteStartElement("mattext");
							itemWriter.WriteString(option.Text);
							itemWriter.WriteEndElement();
							itemWriter.WriteEndElement();

							itemWriter.WriteEndElement();
						}
					itemWriter.WriteEndElement();
					itemWriter.WriteEndElement();
				}
				else
				{
					int i=0;
					//<respcondition title=”Correct”>
					itemWriter.WriteStartElement("respcondition");
					itemWriter.WriteAttributeString("title","Correct");
					

					//<conditionvar>
					itemWriter.WriteStartElement("conditionvar");

					// Uses the getter, so an unset key exports the default order. Empty entries
					// are dropped and index counts from 1: "A,,B" writes A at index 1 and B at
					// index 2.
					foreach(string id in CorrectResponse.Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries))
					{
						//<varequal respident=”RESPONSE_Q1” index=”1”>
						//center</varequal>
						itemWriter.WriteStartElement("varequal");
						itemWriter.WriteAttributeString("respident",this.DisplayName);
						itemWriter.WriteAttributeString("index",(++i).ToString());
						itemWriter.WriteString(id);
						itemWriter.WriteEndElement();
					}
					itemWriter.WriteEndElement();
					itemWriter.WriteEndElement();
					

					
				}
				
			}
		}
		#endregion

		#region Methods


		/// <summary>
		/// When the source reports ItemTooLarge, the layout switches to a fixed 1200-pixel parent
		/// width: the control sits at Left 20 and is 1160 wide, and the parent height is
		/// TestQuestion.DefaultHeight minus a scroll bar. Both lists are then refreshed.
		/// </summary>
		public override void UpdateControl()
		{
			int desiredWidth;
			int desiredHeight;

			bool shouldAdjustSizing = source.ItemTooLarge;
			if (shouldAdjustSizing)
			{
				desiredWidth = 1200; 
				desiredHeight = TestQuestion.DefaultHeight - SystemInformation.HorizontalScrollBarHeight;
                             
				Left = 20;
				Width = desiredWidth - 40;
				// For some reason, tuning this bit makes everything work out properly.
				Height -= SystemInformation.HorizontalScrollBarHeight;
				
				if(Parent != null)
					Parent.Size = new System.Drawing.Size(desiredWidth, desiredHeight);
			}

			if(Parent != null) 
				Parent.PerformLayout();

			// refresh source and target list to fix problems with images, etc.
			source.UpdateControl();
			target.UpdateControl();

			// Make key bigger so L/R arrows are readable in the stem
			if(lblKey != null)
				lblKey.Font = new System.Drawing.Font("Arial", 11);
		}

		/// <summary>
		/// Returns false and adds reports when the stored key is empty (a warning) or when IDs
		/// repeat (severe). GetCorrectResponse does not apply the default order. IDs A, B, A
		/// produce one severe report for A.
		/// </summary>
		public override bool Validate(System.Collections.ArrayList errors)
		{
			bool Success = true; 
			StringCollection IDList = new StringCollection();

			if(GetCorrectResponse() == String.Empty)
			{
				Success = false;
				errors.Add(new ErrorReport(this.DisplayName, "Correct Response is empty", ERROR_LEVEL.WARN));
			}

			for(int i = 0; i < this.ListItems.Count; i++)
			{
				ListOption li = this.ListItems[i];
				if(IDList.Contains(li.ID))
				{
					Success = false;
					errors.Add(new ErrorReport(this.DisplayName, "Multiple items have ID of " + li.ID, ERROR_LEVEL.SEVERE));
				}
				else
				{
					IDList.Add(li.ID);
				}
			}

			return Success;
		}
		#endregion


		#region Event Handlers
		/// <summary>
		/// Both lists share the same handlers. DragStarted records where the drag began, and
		/// DragDrop uses that to perform the move.
		/// </summary>
		protected void AttachToEvents()
		{
			// List items events
			source.DragDrop += new DragEventHandler(ListBox_DragDrop);
			source.DragStarted += new EventHandler(ListBox_DragStarted);
			target.DragDrop += new DragEventHandler(ListBox_DragDrop);
			target.DragStarted += new EventHandler(ListBox_DragStarted);
		}
		/// <summary>
		/// Central move routine that all buttons, drops and response layouts use. A move inside one
		/// list happens only when that list's IsSource is false. After a move the item is selected,
		/// the buttons are refreshed, _CandidateResponse is rebuilt and the parent is told to exit
		/// the active item. Any exception is traced and the lists are reset to their initial state.
		/// </summary>
		private void MoveItem(DragDropList src, DragDropList trg, ListOption item, int toIndex, bool remove)
		{
			try
			{
				//to avoid flickering
				trg.BeginUpdate();
				src.BeginUpdate();
				
				// By default, remove the item from the source list
				if (src == trg)
				{
					// Only move items around the target list
					if (!trg.IsSource)
					{
						if (remove)
							src.Items.Remove(item);
							
						// Here toIndex equal to Count still goes to Insert, which is valid at the
						// end. The cross-list branch sends Count to Add instead; both put the item
						// last.
						if (toIndex < 0 || toIndex > trg.Items.Count) 
							trg.Items.Add(item);
						else
							trg.Items.Insert(toIndex, item);
					}
				}
				else
				{
					// Remove from the source
					if (remove)
						src.Items.Remove(item);
					
					// If this is the source list, match the index with the list items
					if (trg.IsSource) 
						toIndex = trg.ListItems.IndexOf(item);
					
					// Add the item to the destination list at the given index
					if (toIndex < 0 || toIndex >= trg.Items.Count) 
						trg.Items.Add(item);
					else
						trg.Items.Insert(toIndex, item);
				}
				// Select the item in the destination list
				trg.SelectedItem = item;
				
				// Finish the updates
				trg.EndUpdate();
				src.EndUpdate();
				
				// Control the buttons' state
				EnableControls();

				// Set the candidate response
				SetCandidateResponse();

				// Tell the parent that we released the item
				if(_Parent != null)
				{
					// Tracer logs the new response only when a parent is attached.
					_Parent.Navigate(VTSExternalItem.NavigationCommand.ExitActiveItem);
						
					if(Tracer != null)
					{
						Tracer.WriteLine(_CandidateResponse,"Response Updated");
					}
				}
			}
			catch(Exception x)
			{
				System.Diagnostics.Trace.WriteLine(x.Message,"MoveItem");
				// Reset the component
				ResetComponent();		
			}
		}
		/// <summary>
		/// Converts the screen drop point to list coordinates and takes the item index under it. If
		/// the pointer is below that item's rectangle, the index is bumped so the drop goes after
		/// it. Drops across lists always move the item. Drops within the same list move it only in
		/// the target. Data of another type leaves ddropItem null; reading ddropItem.Item then
		/// throws into the catch, which resets the lists.
		/// </summary>
		private void ListBox_DragDrop(object sender, DragEventArgs e)
		{
			try
			{
				mDropTarget = sender as DragDropList;
				if (mDropTarget==null) return;

				// Accept data of the right type
				DragDropList.DragDropItem ddropItem = e.Data.GetData(typeof(DragDropList.DragDropItem)) as DragDropList.DragDropItem;
				ListOption item = ddropItem.Item;
				
				// Find the drop item's index
				// Get the drop target point withing the parent control
				Point pt = new Point(e.X,e.Y);
				
				// Transform the point into the client coordinates
				Point client = mDropTarget.PointToClient(pt);
				
				// Find the drop index
				int destinationIndex = mDropTarget.IndexFromPoint(client);
				if (destinationIndex >= 0 && destinationIndex < mDropTarget.Items.Count)
					if (mDropTarget.GetItemRectangle(destinationIndex).Bottom < client.Y) destinationIndex++;
				
				
				// Handle different types of moves
				if (mDropTarget != mDragSource)
				{
					if (mDropTarget.IsSource) 
					{
						// Adjust the image location
						Point imagePt;
						int sourceIndex = source.ListItems.IndexOf(item);
						if (sourceIndex < 0 || sourceIndex >= source.Items.Count)
							imagePt = source.PointToScreen(new Point(0,source.Items.Count * source.ItemHeight));
						else 
							imagePt = source.PointToScreen(new Point(0,sourceIndex * source.ItemHeight));
						imagePt.X += target.ImageListDrag.XOffset;
					}
					// remove: under Mono DoDragDrop can return before the drop, and the drag source then
					// has already put the item back (MoveItemBack)
					MoveItem(mDragSource,mDropTarget,item,destinationIndex,true);
				}
				else if (!mDropTarget.IsSource)
				{
					// DropCompleted marks that a same-list reorder finished at the drop.
					MoveItem(mDragSource,mDropTarget,item,destinationIndex,true);
					DragDropList.DropCompleted = true;
				}
				mDropTarget.SelectedItem = item;
			}
			catch(Exception x)
			{
				System.Diagnostics.Trace.WriteLine(x.Message,"ListBox_DragDrop");
				// Reset the component
				ResetComponent();
			}
			
		}
		private void ListBox_DragStarted(object sender, EventArgs e)
		{
			mDragSource = sender as DragDropList;
		}

		// These layout methods accommodate the fact that the list itself does not change
		//  size when the layout changes
		protected override void OnLayout(LayoutEventArgs e)
		{
			// Example for a height of 531: halfHeight is 265, so left and right get top 252, up
			// 239 and down 266. The checkbox then sits at 284 and lblKey at 302.
			base.OnLayout (e);

			// Reacts only to this control's own Bounds change, and skips the pass while btnRight
			// is not yet assigned.
			if((btnRight != null) && e.AffectedProperty == "Bounds" && e.AffectedControl == this) 
			{
				int halfHeight = this.Height / 2;

				btnRight.Top = btnLeft.Top = halfHeight - btnLeft.Height / 2;

				btnDown.Top = halfHeight + 1;

				btnUp.Top = halfHeight - btnUp.Height;

				
				checkBoxShowCorrectAnswer.Top = btnRight.Bottom + 5;

				lblKey.Top = checkBoxShowCorrectAnswer.Bottom + 5;
			}
		}
		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			
		}
		#endregion

		#region Buttons
		/// <summary>
		/// Index -1 makes MoveItem append the selected source item to the end of the target.
		/// </summary>
		private void btnRight_Click(object sender, EventArgs e)
		{
			ListOption item = (ListOption)source.SelectedItem;
			if (item!=null) MoveItem(source,target,item,-1,true);
		}
		private void btnLeft_Click(object sender, EventArgs e)
		{
			ListOption item = (ListOption)target.SelectedItem;
			// MoveItem positions the item in the source by its ListItems order, so -1 is ignored
			// there.
			if (item!=null) MoveItem(target,source,item,-1,true);
		}
		private void btnUp_Click(object sender, EventArgs e)
		{
			ListOption item = (ListOption)target.SelectedItem;
			if (item!=null) 
			{
				int selIndex = target.SelectedIndex;
				// Example: the item at index 2 is removed and inserted again at 1.
				if (selIndex>0) MoveItem(target,target,item,selIndex-1,true);
			}
		}
		private void btnDown_Click(object sender, EventArgs e)
		{
			ListOption item = (ListOption)target.SelectedItem;
			if (item!=null) 
			{
				int selIndex = target.SelectedIndex;
				// Example with three items: index 1 is removed, leaving two, and inserted at 2, so
				// it ends up last.
				if (selIndex<target.Items.Count-1) MoveItem(target,target,item,selIndex+1,true);
			}
		}
		#endregion

		#region Keep stuff consistent
		/// <summary>
		/// Up needs a selected index above 0; down needs one before the last item. With nothing
		/// selected SelectedIndex is -1, so down stays enabled whenever the target has items, but
		/// btnDown_Click returns because SelectedItem is null.
		/// </summary>
		public void EnableControls()
		{
			try
			{
				btnLeft.Enabled = !(target.SelectedItem==null);
				btnRight.Enabled = !(source.SelectedItem==null);
				btnUp.Enabled = target.SelectedIndex>0;
				btnDown.Enabled = target.SelectedIndex<target.Items.Count-1;
			}
			catch(Exception x)
			{
				System.Diagnostics.Trace.WriteLine(x.Message,"EnableControls");	
			}
		}
		private void List_SelectedIndexChanged(object sender, EventArgs e)
		{
			EnableControls();
		}
		#endregion

		#region remove at interactive item final xml creation
		// allows the one item removal in interactive item building		
		public bool RemoveItemFromList
		{
			get{return _blnRemoveItemFromList;}
			set{_blnRemoveItemFromList=value;}
		}
		#endregion 

		#region Properties
		/// <summary>
		/// Write-only. It turns both lists and all four buttons on or off together; InitState ties
		/// it to RandomLayout.
		/// </summary>
		public bool Locked
		{
			set 
			{
				target.Enabled = !value;
				source.Enabled = !value;

				btnLeft.Enabled = !value;
				btnRight.Enabled = !value;
				btnUp.Enabled = !value;
				btnDown.Enabled = !value;
			}
		}
		#endregion

		#region Misc Methods
		/// <summary>
		/// Rebuilds the lists from a comma-separated ID string. In authoring mode with a forced,
		/// non-empty saved response, random layout and ordered response, it shows the response
		/// beside the correct answer and stops. Otherwise it resets and moves each matching ID from
		/// source to target, in string order. For "C,A" the target shows C then A; IDs with no
		/// matching option are skipped.
		/// </summary>
		private void SetResponse(string responseString)
		{
			bool IsAuthoredMode = ((this._Options & ItemOptions.WorkSet) == ItemOptions.WorkSet);
			bool IsRandomLayout = ((this._Options & ItemOptions.RandomLayout) == ItemOptions.RandomLayout);
			bool IsUnorderedResponse = ((this._Options & ItemOptions.UnorderedList) == ItemOptions.UnorderedList);
			bool IsForceSavedResponse = ((this._Options & ItemOptions.ForceSavedResponse) == ItemOptions.ForceSavedResponse);
			bool ForceShowCorrectAnswer = false;

			if(IsAuthoredMode && IsForceSavedResponse && this.CandidateResponse != null && this.CandidateResponse != String.Empty && IsRandomLayout && !IsUnorderedResponse)
			{
				RemoveItemFromList = false;
				ShowResponseAndAnswer(responseString);

				ForceShowCorrectAnswer = true;
			}
			else
			{
				if(IsAuthoredMode && IsForceSavedResponse && (this.CandidateResponse == null || this.CandidateResponse == String.Empty) && IsRandomLayout && !IsUnorderedResponse)
					RemoveItemFromList = false;
				else
					RemoveItemFromList = true;
			}

			if(!ForceShowCorrectAnswer)
			{
				ResetComponent();

				if(responseString != null)
				{
					string[] responses = responseString.Split(',');
					foreach(string responseID in responses)
					{
						foreach(ListOption item in source.ListItems)
						{
							if(item.ID == responseID)
							{
								MoveItem(source, target, item, -1, RemoveItemFromList);
								break;
							}
						}
					}
				}
			}
		}

		
		/// <summary>
		/// Runs only when the flags differ from _Options. It shows the key checkbox for ordered
		/// authoring with fixed layout, and it locks the control and hides reordering for random
		/// layout. Captions are then chosen. Finally it lays out the saved candidate response
		/// beside the key, the key alone, or the candidate response.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]

		public void InitState(ItemOptions options, bool showInTestDriver)
		{
			bool IsAuthoredMode = ((options & ItemOptions.WorkSet) == ItemOptions.WorkSet);
			bool IsRandomLayout = ((options & ItemOptions.RandomLayout) == ItemOptions.RandomLayout);
			bool IsUnorderedResponse = ((options & ItemOptions.UnorderedList) == ItemOptions.UnorderedList);
			bool IsForceSavedResponse = ((options & ItemOptions.ForceSavedResponse) == ItemOptions.ForceSavedResponse);

			if(options != _Options) 
			{
				_Options = options;

				// For dynamic correct answer key update
				bool IsKeyUpdate = (IsAuthoredMode && !IsRandomLayout && !IsUnorderedResponse);

				// perform update of correct answer key if dynamic update conditions are present
				if(IsKeyUpdate)
				{
					// dynamic update - show correct and enable/disable on click.
					checkBoxShowCorrectAnswer.Visible = true;
					// If the box was checked, clearing it here raises CheckedChanged, which lays
					// out an empty response.
					checkBoxShowCorrectAnswer.Checked = false;
					checkBoxShowCorrectAnswer.Enabled = true;
					lblKey.Visible = true;
				}
				else
				{
					// not dynamically created after first creation - hide key option.
					checkBoxShowCorrectAnswer.Visible = false;
					lblKey.Visible = false;
				}

				// An unlocked control gets all four buttons enabled, whatever is selected.
				Locked = IsRandomLayout;
				ReorderButtonsVisible = !IsRandomLayout;
		
				// A saved candidate response goes to the target, and the source is rebuilt in
				// correct-answer order.
				if(IsAuthoredMode && IsForceSavedResponse && this.CandidateResponse != null && this.CandidateResponse != String.Empty)  
				{
					if (IsUnorderedResponse)
					{
						label1.Text = "Unordered Options";
						label2.Text = "Candidate Response";
					}
					else
					{
						label1.Text = "Correct Answer";
						label2.Text = "Candidate Response";
					}

					ShowResponseAndAnswer(this.CandidateResponse);
				}
				else
				{
					if(IsAuthoredMode && IsForceSavedResponse && (this.CandidateResponse == null || this.CandidateResponse == String.Empty))
					{
						if (IsUnorderedResponse)
						{
							label1.Text = "Unordered Options";
							label2.Text = "Correct Answer";
						}
						else
						{
							label1.Text = "Unordered Options";
							label2.Text = "Correct Answer";
						}

						// The getter supplies the authored order when no key is stored yet.
						SetResponse(CorrectResponse);
					}
					else if(IsAuthoredMode)   
					{
						// Authoring 
						if (IsUnorderedResponse)
						{
							label1.Text = "Unordered Options";
							label2.Text = "Correct Answer";
						}
						else
						{
							label1.Text = "Unordered Options";
							label2.Text = "Correct Answer";
						}

						// The checkbox was just cleared, so authoring with key update opens with
						// an empty response.
						if(IsKeyUpdate)
							// dynamic update - call correct answer key handler
							this.SetResponse(checkBoxShowCorrectAnswer.Checked ? CorrectResponse : "");
						else
							// no dynamic update - if first creation does initialization, otherwise show saved answer.
							this.SetResponse(CorrectResponse);
					}
					else if(IsForceSavedResponse)
					{
						if (IsUnorderedResponse)
						{
							label1.Text = "Unordered Options";
							label2.Text = "Candidate Response";
						}
						else
						{
							label1.Text = "Correct Answer";
							label2.Text = "Candidate Response";
						}
						SetResponse(CandidateResponse);
					}
				} 

				label1.Visible = true;
				label2.Visible = true;
			}
		}
		/// <summary>
		/// Refills the source with every authored option in ListItems order and empties the target.
		/// It does not touch _CandidateResponse.
		/// </summary>
		public void ResetComponent()
		{
			target.Items.Clear();
			source.Items.Clear();			
			source.BeginUpdate();			
			foreach(ListOption li in source.ListItems)
			{
				source.Items.Add(li);
			}
			source.EndUpdate();           
		}
		/// <summary>
		/// First the given response is moved into the target in its own order. The source is then
		/// cleared and refilled in correct-answer order. Setting IsSource to false for that phase
		/// lets MoveItem insert at an index within the same list; remove is false because nothing
		/// is left in source.Items after clearing. For the key "B,A,C" the items land at indices 0,
		/// 1 and 2.
		/// </summary>
		private void ShowResponseAndAnswer(string RightSideList)
		{
			string CorrectAnswer = this.CorrectResponse;
			int index = 0; 

			ResetComponent();

			if(RightSideList != null)
			{
				string[] responses = RightSideList.Split(',');
				foreach(string responseID in responses)
				{
					foreach(ListOption item in source.ListItems)
					{
						if(item.ID == responseID)
						{
							MoveItem(source, target, item, -1, true);
							break;
						}
					}
				}
			}
			source.Items.Clear();

			if(CorrectAnswer != null)
			{
				string[] responses = CorrectAnswer.Split(',');
				
				source.BeginUpdate();
				source.IsSource = false;
			
				foreach(string responseID in responses)
				{
					if(source.ListItems.Count>0)
					{
						foreach(ListOption item in source.ListItems)
						{
							if(item.ID == responseID)
							{
								MoveItem(source, source, item, index, false);
								break;
							}
						}
					}
					// The index advances even for unmatched IDs, so a later item may get an index
					// past Count and be appended instead.
					index++;
				}
				source.IsSource = true;
				source.EndUpdate();
			}
		}

		/// <summary>
		/// Moves the items of the stored key into the target at their key positions. Remove is
		/// false, so the source keeps every option. It reads the field through GetCorrectResponse,
		/// not the defaulting getter.
		/// </summary>
		private void ShowCorrectResponse() 
		{
			// takes saved list of candidate items from union of source and target lists and
			//  puts them in the target list, puts the remainder in the source list.
			int index = 0; 

			string CorrectAnswer = this.GetCorrectResponse();

			if(CorrectAnswer != null)
			{
				string[] responses = CorrectAnswer.Split(',');
				
				source.BeginUpdate();
				source.IsSource = false;
				foreach(string responseID in responses)
				{
					if(source.ListItems.Count>0)
					{
						foreach(ListOption item in source.ListItems)
						{
							if(item.ID == responseID)
							{
								MoveItem(source, target, item, index, false);
								break;
							}
						}
					}
					index++;
				}
				source.IsSource = true;
				source.EndUpdate();
			}
		}
		
		private void checkBoxShowCorrectAnswer_CheckedChanged(object sender, System.EventArgs e)
		{
			// toggles display from candidate to correct answer based on checkbox value
			if(checkBoxShowCorrectAnswer.Checked)
			{
				// Checked: the target shows the key while the source stays full. Unchecked: the
				// display is rebuilt from an empty response.
				ResetComponent();
				ShowCorrectResponse();		
			}
			else
				this.SetResponse("");
		}
		#endregion
        #region QTI Methods
		public decimal GetCandidateScore() {
			// All or nothing: 1 when IsCorrect holds, otherwise 0; MaximumScore plays no part.
			return (this.IsCorrect ? 1 : 0);
		}

		public decimal GetMaximumScore() {
			return this._maximumScore;
		}

		public void SetCorrectResponse(string responseString) {
			this._correctResponse = responseString;
		}

		public string GetCorrectResponse() {
			return _correctResponse;
		}

		public string GetCandidateResponse() {
			return this._CandidateResponse;
		}

		/// <summary>
		/// Joins target IDs in display order, with commas only between entries: [C, A] gives "C,A"
		/// and an empty target gives "".
		/// </summary>
		private void SetCandidateResponse()
		{
			System.Text.StringBuilder responses = new System.Text.StringBuilder();
			for ( int i = 0; i < target.Items.Count; i++ ) 
			{
				ListOption item = (ListOption)target.Items[i];
				responses.Append(item.ID);
				if ( i != target.Items.Count - 1 )
				{
					responses.Append(",");

				}
			}
			_CandidateResponse = responses.ToString();
		}

		// added so we can reset response when navigating through the Windows Test Driver.
		public void SetCandidateResponse(string responseString) {
			// Stores the string as given, without turning asterisks into commas and without
			// redrawing the lists.
			_CandidateResponse = responseString;
		}
		#endregion

		#region DATML-Related Methods

		public string GetCurrentState()
		{
			return this.GetCandidateResponse();
		}

		public void SetCurrentState(string state) 
		{
			// SetResponse lays the state out, and each MoveItem call rebuilds _CandidateResponse
			// from the target.
			this.SetResponse(state);
			if(state.Length>0) // fix for Ajax displaystatus
			_status = DisplayStatus.Answered;
		}
		#endregion DATML-Related Methods

		/// <summary>
		/// Helper class to show a different editor for the list components
		/// </summary>
		internal class ListAnswerEditor : System.Drawing.Design.UITypeEditor
		{
			public ListAnswerEditor(Type type)
			{
			}
			public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
			{		
				return System.Drawing.Design.UITypeEditorEditStyle.Modal;
			}
			/// <summary>
			/// The CorrectResponse getter fills in the default order, so the empty-key message
			/// appears only when there are no options. OK returns the order arranged in the
			/// dialog's target list; any other result returns the current key.
			/// </summary>
			public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider sp, object value)
			{
				DragDropListComponent obj = context.Instance as DragDropListComponent;
				if (obj.CorrectResponse==string.Empty)
				{
					MessageBox.Show("Please define possible answers first","Step violation",MessageBoxButtons.OK);
					return string.Empty;
				}
				ListAnswerEditorForm form = new ListAnswerEditorForm(obj.ListItems,obj.CorrectResponse,obj.Size);
				if(form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					return form.CorrectResponse;
				}
				// No change
				return obj.CorrectResponse;
			}
			/// <summary>
			/// Form to show in the dialog
			/// </summary>
			private class ListAnswerEditorForm : Form
			{
				#region public properties
				// Put response here
				public string CorrectResponse 
				{
					get
					{
						// The dialog control's candidate response, rebuilt by MoveItem as the user
						// arranges its target list.
						return _inputControl.GetCandidateResponse();
					}
				}
				#endregion
				// Dialog buttons
				private System.Windows.Forms.Button okButton = new System.Windows.Forms.Button();
				private System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
				/// <summary>
				/// A separate instance whose _Options are never set by InitState. SetResponse
				/// therefore takes its plain branch and opens with the current key already in the
				/// target.
				/// </summary>
				private DragDropListComponent _inputControl = new DragDropListComponent();
				/// <summary>
				/// Form constructor. Layout dialog controls in a form.
				/// </summary>
				public ListAnswerEditorForm(Items inputOptions, string correctResponse, Size pSize)
				{
					// Setup up dialog buttons
					okButton.Text = "OK";          
					cancelButton.Text = "Cancel";

					this.CancelButton = cancelButton;

					// Set the form's properties
					this.Height = pSize.Height + 80;
					// The extra 80 pixels leave room for the button row above the control, which
					// is docked to the bottom.
					this.Width = pSize.Width;
					this.Controls.Add(okButton);
					this.Controls.Add(cancelButton);
					this.Controls.Add(_inputControl);
					cancelButton.Top = okButton.Top = 0;
					okButton.Left = 0;
					cancelButton.Left = okButton.Width + 10;
					_inputControl.Size = pSize;
					_inputControl.Dock = DockStyle.Bottom;

					// Layout list options
					foreach(ListOption option in inputOptions)
					{
						// Copies each option so rearranging in the dialog does not move the
						// editor's own ListOption objects.
						ListOption newOption = new ListOption(option.Text,option.ID);
						_inputControl.ListItems.Add(newOption);
					}
					// Add event to dialog buttons
					okButton.Click += new System.EventHandler(okButton_Click);
					_inputControl.Height = this.Height - 80;
					// The options must be added first, because SetResponse matches these IDs
					// against ListItems.
					_inputControl.CorrectResponse = correctResponse;
					_inputControl.SetCurrentState(correctResponse);
				}

				protected override void OnResize(EventArgs e)
				{
					base.OnResize(e);
					// Keeps the control 80 pixels shorter than the form so the buttons stay
					// visible.
					_inputControl.Height = this.Height - 80;
				}

				private void okButton_Click(object sender, System.EventArgs e)
				{
					// Setting DialogResult on a modal form closes it, and ShowDialog returns OK.
					// The Cancel button is wired through CancelButton.
					this.DialogResult = DialogResult.OK;
				}
			}
		}
	}

}

/*
 * A Windows Forms user control that records a spoken answer to an audio file and can play it back.
 * A single one-second Forms timer drives it. Its Tick handler is swapped among Media_Start
 * (countdown to recording), Media_Stop (recording progress), Media_Play (playback progress) and
 * Media_Break (waiting to restart after the control stops being focusable). Record builds a unique
 * file path through host InfoRequest calls and sets mixer volumes and sidetone. It then runs
 * OrdinateAudioRecorder on a worker thread, which fills the _results object that the timer polls.
 * StopRecording and StopPlayback reset the buttons and volumes, and Dispose archives the recorded
 * file with the host when encryption is on.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Threading;
using System.Windows.Forms;
using Evsanor.IIEditor.Framework;
using Evsanor.IIEditor.Framework.Attribute;
using Evsanor.IIEditor.Framework.Scoring;


namespace Evsanor.IIEditor.Components
{
	/// <summary>
	/// The two attribute lists name the same properties, so each property listed is both shown in
	/// the editor and persisted; FileLocation, UseEncryption and MediaStatus appear in neither
	/// list.
	/// </summary>
	[BrowsablePropertiesAttribute("TitleText,MediaStartTime,MediaLength,ShowCountdown,ShowControls,AllowPlayback,Rubric,PlayAudioPrompt,AudioPromptFile,InitTimeOut,SilenceTimeOut,ShowRecordTimer,ShowStopButton,AllowMultipleRecord,SidetoneVolumeActive,SidetoneVolumeStandBy,AutoCalibrate")]
	[SerializablePropertiesAttribute("TitleText,MediaStartTime,MediaLength,ShowCountdown,ShowControls,AllowPlayback,Rubric,PlayAudioPrompt,AudioPromptFile,InitTimeOut,SilenceTimeOut,ShowRecordTimer,ShowStopButton,AllowMultipleRecord,SidetoneVolumeActive,SidetoneVolumeStandBy,AutoCalibrate")]
    /// <summary>
	/// Implements the reusable Audio Recording Component for Item Infrastructure.
	/// </summary>
	public class AudioRecordingComponent : ComponentBase, IScoringComponent, IMediaComponent
	{
		//Added for Volume Control
        private const int MAX_VOLUME = 65535;
		//Volume Constants
        private const int micVolumeControl = 0x50030001;
        /// <summary>
        /// These values and the component identifiers below are the control and component
        /// identifiers passed to SynchronizedVolumeControl.MM; a volume or mute control is always
        /// looked up as a component/control pair.
        /// </summary>
        private const int spkrVolumeControl = 0x50030001;
        private const int waveVolumeControl = 0x50030001;
        private const int micMuteControl = 0x20010002;
        private const int spkrMuteControl = 0x20010002;
        private const int waveMuteControl = 0x20010002;
        /// <summary>
        /// accession and regID keep these defaults when the host returns null, and they then become
        /// the first two parts of the recorded file name.
        /// </summary>
        private string accession = "unknown";
        private string regID = "person";
        /// <summary>
        /// The uniqueness suffix for the file name is never reset, so each later Record call starts
        /// probing from the last index that was free.
        /// </summary>
        private int increment;
        private string fileName = "";
        /// <summary>
        /// Holds the file name restored by SetCurrentState; Dispose compares it with fileName to
        /// decide whether to archive the new file, swap the old one for it, or do nothing.
        /// </summary>
        private string previousFileName = "";
        private string tempDir;

		//Member Variables
		private string _fileLocation = "";
		private string _rubricString = String.Empty;
		/// <summary>
		/// Shared second counter: Media_Start counts it down to the start of recording, and
		/// Media_Stop counts it up from zero while recording.
		/// </summary>
		private int _countdownTime;
		private int _mediaStart = 10;
		private int _mediaLength = 100;
		/// <summary>
		/// Set from PlayAudioFile's return value and used as the divisor in Media_Play; a value of
		/// zero makes Media_Play stop playback on its next tick.
		/// </summary>
		private int _mediaPlayLength;
		private bool _showCountdown = true;
		private bool _playing = false;
		private bool _recording = false;
		private bool _showControls = false;
		private bool _allowPlayback = false;		
		private string _titleText = String.Empty;
		/// <summary>
		/// Only tested for null in StopRecording, so the recorder is told to stop only after at
		/// least one recording thread has been created.
		/// </summary>
		private Thread _recordingThread;
		private int percentComplete = 0;
		/// <summary>
		/// Replaced by Record before each take and filled by the recorder on the worker thread;
		/// Media_Stop reads stopcondition from it on the UI thread.
		/// </summary>
		private OrdinateAudioRecorderResults _results;
		/// <summary>
		/// One timer serves every phase, so each phase change first detaches the other handlers
		/// before attaching its own, to avoid two handlers running on one tick.
		/// </summary>
		private System.Windows.Forms.Timer _timerMedia = new System.Windows.Forms.Timer();
		private MediaControl _media;
		private DisplayStatus _displayStatus= DisplayStatus.NoFile;
		private string _audioPromptFile = String.Empty;
		private bool _playAudioPrompt = false;
		private bool _showStopButton = true;
		private bool _allowMultipleRecord = true;
		private bool _showRecordTimer = false;
        /// <summary>
        /// Request codes cast to VTSExternalItem.Request for host calls to archive, unarchive,
        /// check a file name's availability, and set the item type.
        /// </summary>
        private const int vtsArchiveResponse = 31;
		private const int vtsUnArchiveResponse = 32; 
		private const int vtsIsNameAvailable = 33;
		private const int vtsSetItemType = 34;
		//Recording Settings
		private double _sidetoneVolActive = 1.0;
		private double _sidetoneVolStandBy = 0.0;
		/// <summary>
		/// Passed unchanged to createParamStruct as the header value of each recording.
		/// </summary>
		private int audioheader_satid = 3333;
		/// <summary>
		/// Timeouts in seconds, passed to the recorder as its initial and end timeouts; InitTimeOut
		/// and SilenceTimeOut expose them.
		/// </summary>
		private double endpoint_inittimeoutsec = 5;
		private double endpoint_endtimeoutsec = 3;
		private bool _autoCalibrate = false;
		private MediaStatus _mediaStatus = MediaStatus.Waiting;
        private bool _mediaEncrypt = false;
        private ScoreInfo _scoreInfo = new ScoreInfo();
        /// <summary>
        /// Both are captured once when the type is first used; StartRecordingThread subtracts them
        /// from local time to get whole seconds since the Unix epoch.
        /// </summary>
        private static DateTime s_unixEpoch = new DateTime(1970, 1, 1);
        private static TimeSpan s_offset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
        //Declared to set SidetoneVolume to 0 and restore it when done
        //(Sidetone produced the echo effect when Microphone was already on - SN# 61824)
        private int initialSpeakerVolume;

		//Declared for Volume Control
        private int micComponent = 0x1003;
        private int spkrComponent = 0x4;
        private int waveComponent = 0x1008;
		
		
		/// <summary>
		/// A value of -1 means the control was not found; every volume method checks for a value of
		/// zero or more before reading or writing that line.
		/// </summary>
		private int micVolumeControlID = -1;
		private int micMuteControlID = -1;
		private int spkrVolumeControlID = -1;
		private int spkrMuteControlID = -1;
		private int waveVolumeControlID = -1;
		private int waveMuteControlID = -1;
		/// <summary>
		/// Levels captured by InitializeVolumeControls and written back by RestoreVolumeLevels;
		/// waveVol keeps its default only when no wave volume control is found.
		/// </summary>
		private int micVol = 0;
		private int spkrVol = 0;
		private int waveVol = 32767;


		/// <summary>
		/// Gets a value indicating whether the component should be scored.
		/// </summary>
		public bool IsScored
		{
			// Always false, regardless of any property value.
			get { return false; }
		}

		[Editor(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor)), Description("The location of the output file during non-delivery scenarios")]
		public string FileLocation
		{
			get { return _fileLocation; }
			set { _fileLocation = value; }
		}

		/// <summary>
		/// The amount of time (in seconds) from the start of the question to the start of the recording
		/// </summary>
		[Description("The length of time (in seconds) from the question being displayed to the start of the recording")]
		public int MediaStartTime
		{
			get { return _mediaStart; }
			set
			{
				// Negative values become 0; with 0, Media_Start decrements the counter to -1 on
				// its first tick and starts recording about one second after load.
				if (value < 0)
					_mediaStart = 0;
				else
					_mediaStart = value;
			}
		}

		/// <summary>
		/// The rubric of the item.
		/// </summary>
		[Description("The rubric of the item")]
		[IsBrowsableAttribute]
		public string CorrectResponse
		{
			get { return GetCorrectResponse(); }
		}
		/// <summary>
		/// The amount of time to record
		/// </summary>
		[Description("The length of time (in seconds) to record")]
		public int MediaLength
		{
			get { return _mediaLength; }
			set
			{
				// Values below one become one, which keeps the division in Media_Stop away from
				// zero; for example, 0 is stored as 1.
				if (value < 1)
					_mediaLength = 1;
				else
					_mediaLength = value;
			}
		}
		/// <summary>
		/// The title of the media area.
		/// </summary>
		[Description("The title of the media area")]
		public string TitleText
		{
			get { return _titleText; }
			// Also sets the group box caption, so it requires InitializeComponent to have created
			// groupaudio.
			set { _titleText = groupaudio.Text = value; }
		}
		/// <summary>
		/// Indicates wether to show a countdown of seconds until the recording begins
		/// </summary>
		[Description("If true, show the test taker a timed countdown to the start of the media")]
		public bool ShowCountdown
		{
			get { return _showCountdown; }
			set { _showCountdown = value; }
		}
		[Description("If true, show the controls to Record and Stop within media")]
		public bool ShowControls
		{
			get { return _showControls; }
			// Button visibility is recomputed at once, so a change made in the designer shows
			// without waiting for Load.
			set { _showControls = value; 
				  SetControlVisibility();
			}
		}
		[Description("If true, show the Playback button enabled once sound has been recorded")]
		public bool AllowPlayback
		{
			get { return _allowPlayback; }
			set { _allowPlayback = value; 
				  SetControlVisibility();
			}
		}

		public bool IsCorrect
		{
			// True as soon as any file location is set, whether or not a recording exists at that
			// path.
			get { return this._fileLocation.Length > 0; }
		}

		public bool PlayAudioPrompt
		{
			get { return _playAudioPrompt; }
			set { _playAudioPrompt = value; }
		}

		public string AudioPromptFile
		{
			// The getter returns only the file name part; the setter stores whatever path
			// FindAudioFile resolves, or the given value if it resolves nothing.
			get { return System.IO.Path.GetFileName(_audioPromptFile); }
			set { _audioPromptFile = FindAudioFile(value); }
		}
		public double InitTimeOut
		{
			get { return this.endpoint_inittimeoutsec; }
			set { this.endpoint_inittimeoutsec = value; }
		}
		public double SilenceTimeOut
		{
			get { return this.endpoint_endtimeoutsec; }
			set { this.endpoint_endtimeoutsec = value; }
		}

		public bool ShowRecordTimer
		{
			get { return this._showRecordTimer; }
			set { this._showRecordTimer = value; }
		}
		
		/// <summary>
		/// Flag to indicate if stop button should be displayed
		/// </summary>
		public bool ShowStopButton
		{
			get { return this._showStopButton; }
			set { this._showStopButton = value; 
				  SetControlVisibility();}
		}
		public bool AllowMultipleRecord
		{
			get { return this._allowMultipleRecord; }
			set { this._allowMultipleRecord = value; }
		}

		public double SidetoneVolumeActive
		{
			get { return this._sidetoneVolActive; }
			set {
				// Clamped to the range 0 to 1; for example, 1.5 is stored as 1.0 and -0.2 as 0.0.
				this._sidetoneVolActive = value;
				if(this._sidetoneVolActive<0.0) {
					this._sidetoneVolActive = 0.0;
				}
				if(this._sidetoneVolActive>1.0) {
					this._sidetoneVolActive = 1.0;
				}
			}
		}
		public double SidetoneVolumeStandBy
		{
			get { return this._sidetoneVolStandBy; }
		}

		public bool AutoCalibrate
		{
			get { return this._autoCalibrate; }
			set { _autoCalibrate = value; }
		}

		/// <summary>
		/// The worker thread sets this to Complete in its finally block, whether the recording
		/// succeeded or failed.
		/// </summary>
		public MediaStatus MediaStatus
		{
			get { return this._mediaStatus; }
			set { this._mediaStatus = value; }
		}

		public bool UseEncryption
		{
			get { return this._mediaEncrypt; }
			set 
			{ 
				// Turning encryption on while a parent exists tells the host the item type "ar";
				// the host's reply is ignored.
				this._mediaEncrypt = value;
				if (this._mediaEncrypt && this._Parent != null)
				{
					object strOut = null;
					object strIn = "itemType=ar";
					_Parent.InfoRequest((VTSExternalItem.Request)vtsSetItemType, ref strIn, ref strOut);
				}
			}
		}

		public AudioRecordingComponent()
		{
			try
			{
				// The speaker volume must be read before InitializeComponent, because
				// InitializeComponent ends by calling restoreInitialSpeakerVolume, which uses it.
				// Any exception during construction is swallowed.
				_minimumHeight = 104;
				_minimumWidth = 296;
				initialSpeakerVolume = GetSpkrVolume();
				InitializeComponent();
			}
			catch (Exception)
			{
			}
		}

		public decimal GetCandidateScore()
		{
			// One point when a file location is set, otherwise zero, against a maximum of one.
			return new Decimal(this._fileLocation != String.Empty ? 1 : 0);
		}

		public decimal GetMaximumScore()
		{
			return new decimal(1);
		}

		public void SetCandidateResponse(string reponseString)
		{
			//Not able to set the file name
		}

		public string GetCorrectResponse()
		{
			//Not able to set the file name
			return String.Empty;
		}

		public void InitState(ItemOptions options, bool showInTestDriver)
		{
		}

		public string GetCandidateResponse()
		{
			// An empty location is returned as is; otherwise only the name is returned, for
			// example "C:\tmp\A1-p-0.au" becomes "A1-p-0.au".
			if (this._fileLocation == String.Empty)
				return this._fileLocation;
			return System.IO.Path.GetFileName(this._fileLocation);
		}

		public string GetCurrentState()
		{
			// Returns the bare file name that ComputeFileLocation set, which SetCurrentState takes
			// back as its input in encrypted mode.
			return this.fileName;
		}

         /// <summary>
        ///  Get the display status of the file.
        /// </summary>
        public DisplayStatus DisplayStatus
        {
            get { return this._displayStatus; }
        }


		public void SetCorrectResponse(string responseString)
		{
			//Not able to set the file name
		}

		public void SetCurrentState(string stateString)
		{
			// In encrypted mode the state is a bare file name, rebuilt under the examinee temp
			// directory; otherwise the state string is taken as the full location.
			if (UseEncryption)
			{
				object strOut = String.Empty;
				object strIn = String.Empty;

				// Find the user's temp directory
				this.previousFileName = stateString;
				// Recording the restored name in both fields lets Dispose tell whether a new
				// recording later replaced it.
				this.fileName = stateString;
				// An empty name leaves the previous location and the Playback button unchanged.
				if (this.fileName != "")
				{
					_Parent.InfoRequest(VTSExternalItem.Request.ExamineeTempDirectory, ref strIn, ref strOut);
					if (strOut != null)
						tempDir = strOut.ToString();
					this._fileLocation = System.IO.Path.Combine(this.tempDir, this.fileName);

					this.btnPlayback.Enabled = true;
				}
			}
			else
				this._fileLocation = stateString;

            // The display status follows only whether a location string is present, not whether
            // the file exists.
            if (this._fileLocation.Length > 0)
                this._displayStatus = DisplayStatus.ValidFile;
            else
                this._displayStatus = DisplayStatus.NoFile;

		}

        /// <summary>
        /// Indicates the scoring options for this component.
        /// </summary>
        public ScoreInfo ScoreInfo
        {
            get { return this._scoreInfo;  }
        }

        /// <summary>
        /// Required by IMediaComponent
        /// </summary>
        public void AddFileReference(string uriRef)
        {
            this.FileLocation = uriRef;
        }

		/// <summary>
		/// The order matters: an active recording is stopped first, so the recorder ends and the
		/// volume levels are restored before the file is archived and the timer is disposed.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
          //Ends the recording for the case where the pop-up is cancelled
			if (disposing)
			{
				if (_recording)
					StopRecording(true);

				if (UseEncryption && _Parent != null && System.IO.File.Exists(this._fileLocation))
				{
					// No restored name means this is a first answer, so only the new file is
					// archived.
					if (this.previousFileName == "")
					{
						object strOut = null;
						object strIn = String.Format(@"fileNamePath={0};fileType=Audio-Response;contentType=Audio/Au",this.fileName);
						_Parent.InfoRequest((VTSExternalItem.Request)vtsArchiveResponse, ref strIn, ref strOut);
					}
					else if (this.previousFileName != this.fileName)
					{
						object strOut = null;
						object strIn = String.Format(@"fileNamePath={0}",this.previousFileName);
						_Parent.InfoRequest((VTSExternalItem.Request)vtsUnArchiveResponse, ref strIn, ref strOut);

						strIn = String.Format(@"fileNamePath={0};fileType=Audio-Response;contentType=Audio/Au",this.fileName);
						_Parent.InfoRequest((VTSExternalItem.Request)vtsArchiveResponse, ref strIn, ref strOut);
					}
				}

                //Prevent Timer to invoke the events after the form has been closed
                this._timerMedia.Dispose();

				// Sidetone is silenced and the standby level is reset after the timer is gone, so
				// no tick can set them again.
				OrdinateAudioRecorder.setActiveSidetoneVol(0.0);

                //Restore Speaker volume to its initial value
				restoreInitialSpeakerVolume();

				if (components != null)
				{
					components.Dispose();
				}

			}
			base.Dispose( disposing );
		}

		//Set width and height to static values
		protected override void OnResize(EventArgs e)
		{
            // Any requested size is replaced by a fixed 296 by 192.
            Width = 296;
			Height = 192;
		}

        /// <summary>
        /// Obtain Current Speaker Volume before changing for recording (produced the echo effect - SN #61824)
        /// </summary>
        /// <returns></returns>
		private int GetSpkrVolume()
		{
            // The local variable shadows the field of the same name, so the field is not set here.
            // With no speaker control, 0 is returned, and restoreInitialSpeakerVolume then sets
            // standby sidetone to 0.
            int spkrVolumeControlID = SynchronizedVolumeControl.MM.GetControlID(spkrComponent, spkrVolumeControl);
            if (spkrVolumeControlID >= 0)
            {
                return SynchronizedVolumeControl.MM.GetVolume(spkrVolumeControl, spkrComponent);
            }
            return 0;

		}
		private int GetWaveVolume()
		{
            // Same lookup-then-read pattern as GetSpkrVolume, for the wave line; it returns 0 when
            // no control is found.
            int waveVolumeControlID = SynchronizedVolumeControl.MM.GetControlID(waveComponent, waveVolumeControl);
            if (waveVolumeControlID >= 0)
            {
                return SynchronizedVolumeControl.MM.GetVolume(waveVolumeControl, waveComponent);
            }
            return 0;

		}
		#region Component Designer generated code
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.GroupBox groupaudio;
		private System.Windows.Forms.ProgressBar progressBarAudio1;
		private System.Windows.Forms.Label label_StatusTitle;
		private System.Windows.Forms.Label label_StatusDescription;
		private System.Windows.Forms.Label label_RecordedAnswer;
		private System.Windows.Forms.Button btnStop;
		private System.Windows.Forms.Button btnPlayback;
		private System.Windows.Forms.Button btnRecord;
		
		/// <summary>
		/// Designer layout, followed by audio setup in this order: the recorder is initialised,
		/// standby sidetone is set to zero, and then InitializeVolumeControls captures the mixer's
		/// original levels.
		/// </summary>
		private void InitializeComponent()
		{
            this.label_StatusTitle = new System.Windows.Forms.Label();
            this.label_StatusDescription = new System.Windows.Forms.Label();
            this.label_RecordedAnswer = new System.Windows.Forms.Label();
            this.groupaudio = new System.Windows.Forms.GroupBox();
            this.btnStop = new System.Windows.Forms.Button();
            this.btnRecord = new System.Windows.Forms.Button();
            this.progressBarAudio1 = new System.Windows.Forms.ProgressBar();
            this.btnPlayback = new System.Windows.Forms.Button();
            this.groupaudio.SuspendLayout();
            this.SuspendLayout();
            // 
            // label_StatusTitle
            // 
            this.label_StatusTitle.AutoSize = true;
            this.label_StatusTitle.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label_StatusTitle.Location = new System.Drawing.Point(8, 72);
            this.label_StatusTitle.Name = "label_StatusTitle";
            this.label_StatusTitle.Size = new System.Drawing.Size(109, 22);
            this.label_StatusTitle.TabIndex = 1;
            this.label_StatusTitle.Text = "Current Status:";
            // 
            // label_StatusDescription
            // 
            this.label_StatusDescription.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label_StatusDescription.Location = new System.Drawing.Point(8, 96);
            this.label_StatusDescription.Name = "label_StatusDescription";
            this.label_StatusDescription.Size = new System.Drawing.Size(256, 24);
            this.label_StatusDescription.TabIndex = 2;
            this.label_StatusDescription.Text = "Stopped";
            // 
            // label_RecordedAnswer
            // 
            this.label_RecordedAnswer.Dock = System.Windows.Forms.DockStyle.Top;
            this.label_RecordedAnswer.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label_RecordedAnswer.Location = new System.Drawing.Point(3, 22);
            this.label_RecordedAnswer.Name = "label_RecordedAnswer";
            this.label_RecordedAnswer.Size = new System.Drawing.Size(274, 23);
            this.label_RecordedAnswer.TabIndex = 12;
            this.label_RecordedAnswer.Text = "Recorded Answer";
            this.label_RecordedAnswer.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // groupaudio
            // 
            this.groupaudio.Controls.Add(this.label_RecordedAnswer);
            this.groupaudio.Controls.Add(this.btnPlayback);
            this.groupaudio.Controls.Add(this.btnStop);
            this.groupaudio.Controls.Add(this.btnRecord);
            this.groupaudio.Controls.Add(this.progressBarAudio1);
            this.groupaudio.Controls.Add(this.label_StatusTitle);
            this.groupaudio.Controls.Add(this.label_StatusDescription);
            this.groupaudio.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupaudio.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.groupaudio.Location = new System.Drawing.Point(0, 0);
            this.groupaudio.Name = "groupaudio";
            this.groupaudio.Size = new System.Drawing.Size(296, 192);
            this.groupaudio.TabIndex = 3;
            this.groupaudio.TabStop = false;
            // 
            // btnStop
            // 
            this.btnStop.Enabled = false;
            this.btnStop.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.btnStop.Location = new System.Drawing.Point(200, 152);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(72, 24);
            this.btnStop.TabIndex = 8;
            this.btnStop.Text = "Stop";
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // btnRecord
            // 
            this.btnRecord.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.btnRecord.Location = new System.Drawing.Point(8, 152);
            this.btnRecord.Name = "btnRecord";
            this.btnRecord.Size = new System.Drawing.Size(72, 24);
            this.btnRecord.TabIndex = 7;
            this.btnRecord.Text = "Record";
            this.btnRecord.Click += new System.EventHandler(this.btnRecord_Click);
            // 
            // progressBarAudio1
            // 
            this.progressBarAudio1.Location = new System.Drawing.Point(8, 128);
            this.progressBarAudio1.Name = "progressBarAudio1";
            this.progressBarAudio1.Size = new System.Drawing.Size(264, 16);
            this.progressBarAudio1.TabIndex = 5;
            // 
            // btnPlayback
            // 
            this.btnPlayback.Enabled = false;
            this.btnPlayback.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.btnPlayback.Location = new System.Drawing.Point(96, 152);
            this.btnPlayback.Name = "btnPlayback";
            this.btnPlayback.Size = new System.Drawing.Size(80, 24);
            this.btnPlayback.TabIndex = 11;
            this.btnPlayback.Text = "Playback";
            this.btnPlayback.Click += new System.EventHandler(this.btnPlayback_Click);
            // 
            // AudioRecordingComponent
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(231)), ((System.Byte)(239)), ((System.Byte)(250)));
            this.Controls.Add(this.groupaudio);
            this.Name = "AudioRecordingComponent";
            this.Size = new System.Drawing.Size(296, 192);
            this.Load += new System.EventHandler(this.Event_Load);
            this.groupaudio.ResumeLayout(false);
            this.ResumeLayout(false);
            OrdinateAudioRecorder.init();
            OrdinateAudioRecorder.setStandbySidetoneVol(0.0);
            InitializeVolumeControls();
		}

        /// <summary>
        /// Set Initial Speaker Volume back
        /// </summary>
		private void restoreInitialSpeakerVolume()
		{
			// Sets the standby sidetone level from the saved speaker volume, scaled to the range 0
			// to 1 by MAX_VOLUME; for example, 32767 gives about 0.5, and zero or less gives 0.0.
			if (initialSpeakerVolume <= 0)
			{
				OrdinateAudioRecorder.setStandbySidetoneVol(0.0);
				return;
			}
			OrdinateAudioRecorder.setStandbySidetoneVol((double)initialSpeakerVolume/MAX_VOLUME);
		}

		private void btnRecord_Click(object sender, System.EventArgs e)
		{
			Record();
		}
		
		private void btnStop_Click(object sender, System.EventArgs e)
		{
			// One Stop button serves both modes: during playback it ends playback, and otherwise
			// it ends the recording immediately.
			if (_playing)
				StopPlayback(true);
			else
				StopRecording(true);
		}
		private void btnPlayback_Click(object sender, System.EventArgs e)
		{
			Play();         
		}

		/// <summary>
		/// The event that is raised when the component is Loaded
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Event_Load(object sender, System.EventArgs e)
		{
            // Applied before the design-mode check, so the button layout matches in the designer
            // too.
            SetControlVisibility();

			if (DesignMode == false)
			{
				_timerMedia.Interval = 1000;

				// There are three start modes: a visible countdown; controls only, where nothing
				// starts until Record is clicked; or a hidden wait that starts recording
				// automatically after MediaStartTime seconds.
				if (_showCountdown)
				{
					label_StatusDescription.Text = string.Format("Beginning in {0} seconds.", _mediaStart);
					_countdownTime = _mediaStart;
					_timerMedia.Tick += new EventHandler(this.Media_Start);
					_timerMedia.Start();
				}
				else if (_showControls)
					label_StatusDescription.Text = "Click Record to Begin";
				else
				{
					label_StatusDescription.Text = "Waiting";
					_countdownTime = _mediaStart;
					_timerMedia.Tick += new EventHandler(this.Media_Start);
					_timerMedia.Start();
				}
			}
		}

		/// <summary>
		/// Tracks the progress of the recording
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Media_Stop(object sender, System.EventArgs e)
		{
			// Counts elapsed seconds of recording; the file is marked valid on the first tick.
			_countdownTime++;
			_displayStatus = DisplayStatus.ValidFile;
			if (this.CanFocus)
			{
				// Integer percent of MediaLength; for example, with a length of 3, ticks 1 to 3
				// give 33, 66 and 100, and tick 4 gives 133, which ends the recording as
				// completed.
				percentComplete = 100 * _countdownTime / _mediaLength;
				// A positive stopcondition reported by the recorder also ends the take early as
				// completed, without telling the recorder to stop.
				if (_results.stopcondition > 0 || percentComplete > 100) 
				{
					StopRecording(false);
				}
				else
				{
					progressBarAudio1.Value =  percentComplete;
					if (_showRecordTimer)
					{
						// For example, with a length of 100 on tick 37, this shows "63 seconds
						// remaining."
						label_StatusDescription.Text = String.Format("{0} seconds remaining.",_mediaLength - _countdownTime);
					}
				}
			}
			else
				StopRecording(true);
		}

		private void Media_Start(object sender, System.EventArgs e)
		{
			// The counter is decremented before the check; for example, with a start time of 3,
			// ticks give 2, 1 and 0, and Record runs on the third tick.
			_countdownTime--;
			if (this.CanFocus)
			{
				if (_countdownTime <= 0)
				{
					_timerMedia.Stop();

					Record();
					_countdownTime = 0;
				}
				else
				{
					if (_showCountdown)
						label_StatusDescription.Text = string.Format("Beginning in {0} seconds.", _countdownTime);
				}
			}
			else //(component was disposed due to a break)
			{
				// When the control cannot take focus, the countdown halts and the timer switches
				// to Media_Break, which polls every second until the control can take focus again;
				// sidetone is silenced meanwhile.
				_timerMedia.Stop();

				if (UnscheduledBreak())
				{
					_timerMedia.Tick -= new EventHandler(this.Media_Start);
					_timerMedia.Tick += new EventHandler(this.Media_Break);
					_timerMedia.Start();
					//Set Sidetone volume to 0(produced echo effect in record mode)
					OrdinateAudioRecorder.setActiveSidetoneVol(0.0);
					OrdinateAudioRecorder.setStandbySidetoneVol(0.0);
				}
			}
		}

		//for counting off the duration of the audio file being played.
		private void Media_Play(object sender, System.EventArgs e)
		{
			// Progress is the position as a percentage of the play length; for example, a position
			// of 2000 with a length of 8000 gives 25.
			if (this.CanFocus && _mediaPlayLength > 0)
			{
				long position = _media.GetPosition();
				percentComplete = (int)((100 * position) / _mediaPlayLength);
				progressBarAudio1.Value =  percentComplete;
			}
			else
			{
				// Either the control cannot take focus or no play length is known, so playback and
				// its timer end.
				_timerMedia.Stop();
				_media.StopAudioFile();
			}
		}

		private void Media_Break(object sender, System.EventArgs e)
		{
			// Waits until the control can take focus and no valid file exists; until then each
			// tick does nothing. It then restores sidetone and repeats the same start sequence as
			// Event_Load.
			if (this.CanFocus && (this._displayStatus != DisplayStatus.ValidFile))
			{
				//Restore Sidetone volume ( was produced the echo effect in Media_Start - SN #61824)
				OrdinateAudioRecorder.setActiveSidetoneVol(_sidetoneVolActive);
				OrdinateAudioRecorder.setStandbySidetoneVol(this._sidetoneVolStandBy);
				_timerMedia.Stop();
			
				if (_showCountdown)
				{
					label_StatusDescription.Text = string.Format("Beginning in {0} seconds.", _mediaStart);
					_countdownTime = _mediaStart;
					_timerMedia.Tick -= new EventHandler(this.Media_Break);
					_timerMedia.Tick += new EventHandler(this.Media_Start);
					_timerMedia.Start();
				}
				else if (_showControls)
					label_StatusDescription.Text = "Click Record to Begin";
				else
				{
					label_StatusDescription.Text = "Waiting";
					_countdownTime = _mediaStart;
					_timerMedia.Tick -= new EventHandler(this.Media_Break);
					_timerMedia.Tick += new EventHandler(this.Media_Start);
					_timerMedia.Start();
				}
			}
		}

		private bool UnscheduledBreak()
		{
			// Always true, so Media_Start treats every loss of focus as a break.
			return true;
		}

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
			// The MCI notify message reaches this control because each MediaControl is created
			// with this control's handle. During playback it marks the end of the file; during
			// recording it marks the end of the prompt, so the recording volume levels are then
			// applied.
			if (m.Msg == MediaControl.MM_MCINOTIFY)
			{
				if (_playing)
					StopPlayback(false);
				else if (_recording)
				{
					StopPrompt();
                    //Increase Speaker Volume level - SN 61824
					SetVolumeLevelRecord();
				}
			}
            // The base handler runs for every message, including the notify message.
            base.WndProc(ref m);
        }

		/// <summary>
		/// Not used in Scored State
		/// </summary>
		public override void UpdateControl() { }

		/// <summary>
		/// Stops playback
		/// - Stop Playback of last item
		/// - Reset Control
		/// </summary>
		/// <param name="StopNow"></param>
		public void StopPlayback(bool StopNow)
		{
            object[] objArgs;
			try
			{
				// A user stop resets progress to zero and turns the countdown off for any later
				// Load or break; a natural end shows 100 percent.
				if (StopNow)
				{
					percentComplete = 0;
					_media.StopAudioFile();
					_timerMedia.Stop();
					_showCountdown = false;
					label_StatusDescription.Text = "Stopped";
					_playing = false;
				}
				else
				{
					percentComplete = 100;
					label_StatusDescription.Text = "Complete";

					progressBarAudio1.Value = percentComplete;

					_media.StopAudioFile();

					_timerMedia.Stop();
					// Overwrites the "Complete" text set above, so "Completed" is what remains.
					label_StatusDescription.Text = "Completed";
					_playing = false;
				}
				btnPlayback.Enabled = true;
				// After playback, Playback is enabled again, but Record is enabled only if
				// multiple recordings are allowed.
				btnRecord.Enabled = _allowMultipleRecord;
				btnStop.Enabled = false;
				progressBarAudio1.Value = percentComplete;
			}
			catch (Exception ex)
			{
				objArgs = new object[1];
				objArgs.SetValue(ex.Message, 0);
				// Logging assumes a parent; with none, this catch block itself throws.
				this._Parent.LogNote("AudioRecordingComponent",
					"StopPlayback threw and error", ref objArgs);
			}
		}

		/// <summary>
		/// Stops prompt playback
		/// </summary>
		public void StopPrompt()
		{
			try
			{
				_media.StopAudioFile();
			}
			catch (Exception ex)
			{
                object[] objArgs = new object[1];
				objArgs.SetValue(ex.Message, 0);
				this._Parent.LogNote("AudioRecordingComponent",
					"StopPrompt threw and error", ref objArgs);
			}
		}

		/// <summary>
		/// Stops the recording
		/// - Tells the service to stop recording
		/// - Resets control
		/// </summary>
		/// <param name="StopNow"></param>
		public void StopRecording(bool StopNow)
		{
            object[] objArgs;
			try
			{
				// Record is only ever re-enabled here, never disabled, so a single-recording item
				// keeps the state that Record set.
				if (_allowMultipleRecord)
				{
					btnRecord.Enabled = true;
				}

				btnStop.Enabled = false;
				// Playback becomes available once a location string exists.
				btnPlayback.Enabled = (_fileLocation != String.Empty);

				if (StopNow)
				{
					percentComplete = 0;
					label_StatusDescription.Text = "Stopped";
					// Only a user stop tells the recorder to stop; a completed take is assumed to
					// have ended on its own.
					if (_recordingThread != null)
						OrdinateAudioRecorder.stop();
				}
				else
				{
					percentComplete = 100;
					label_StatusDescription.Text = "Completed";
				}
				progressBarAudio1.Value = percentComplete;

				_timerMedia.Stop();
				// Detaching Media_Stop keeps a later timer start from resuming the recording
				// count.
				_timerMedia.Tick -= new EventHandler(this.Media_Stop);
				_recording = false;

                //Recursion occurs at UnExpectedBreak
                //When StopRecording is called it should restore 
                //initial Speaker setting.
                RestoreVolumeLevels();
                // The mixer levels are restored first, and then the standby sidetone is set from
                // the saved speaker volume.
                restoreInitialSpeakerVolume();
			}
			catch (Exception ex)
			{
				objArgs = new object[1];
				objArgs.SetValue(ex.Message, 0);
				this._Parent.LogNote("AudioRecordingComponent",
					"StopRecording threw and error", ref objArgs);
			}
		}

		/// <summary>
		/// Calls the MediaControl to playback the last recorded item
		/// </summary>
		public void Play()
		{
			object[] objArgs = new object[0];
			// Playback requires both a location string and an existing file; each failure path is
			// logged through the parent rather than thrown.
			if (this._fileLocation != String.Empty)
			{
				try
				{
					if (System.IO.File.Exists(this._fileLocation))
					{
						this.btnPlayback.Enabled = this.btnRecord.Enabled = false;
						this.btnStop.Enabled = true;
						_playing = true;
						// Removing a handler that is not attached does nothing, so removing all
						// three before adding Media_Play leaves exactly one handler on the timer.
						_timerMedia.Tick -= new EventHandler(this.Media_Start);
						_timerMedia.Tick -= new EventHandler(this.Media_Stop);		
						_timerMedia.Tick -= new EventHandler(this.Media_Play);
						_timerMedia.Tick += new EventHandler(this.Media_Play);
						_timerMedia.Start();

						//used to overcome issues with graphic artifacts in WMP from screen updates to IIE
						this._media = new MediaControl(this.Handle); 
							
						// The returned length becomes the divisor for progress in Media_Play.
						_mediaPlayLength = this._media.PlayAudioFile(_fileLocation);
						MediaControl.SetVolume(1000);
						label_StatusDescription.Text = "Playing";										

					}
					else
						this._Parent.LogError(0, "Play: File does not exist ", this._fileLocation, "", "", 0, ref objArgs);
				}
				catch (Exception ex)
				{
					this._Parent.LogError(0, "Play: " + ex.Message, this._fileLocation, "", "", 0, ref objArgs);
				}
			}
			else
				this._Parent.LogError(0, "Play: File location is empty", this._fileLocation, "", "", 0, ref objArgs);
		}

        /// <summary>
        /// Computes the file location
        /// </summary>
		private void ComputeFileLocation()
		{
			// Records how far the host queries got, so the logged error shows which step failed.
			string where = "Start";
			// Find my file name
            object strIn, strOut;
            object[] objArgs;
			try
			{
				// Without a parent, the location is left unchanged, so recording goes to the
				// previous or preset FileLocation.
				if (this._Parent != null)
				{
					strIn = String.Empty;
					strOut = String.Empty;
					this._Parent.InfoRequest(VTSExternalItem.Request.AccessionNumber, ref strIn, ref strOut);
					where = "first question";
					if (strOut != null)
						this.accession = strOut.ToString();

					this._Parent.InfoRequest(VTSExternalItem.Request.RegistrationID, ref strIn, ref strOut);
					where = "second question";
					if (strOut != null)
						this.regID = strOut.ToString();

					where = "all questions answered";

					_Parent.InfoRequest(VTSExternalItem.Request.ExamineeTempDirectory, ref strIn, ref strOut);
					where = "third question";
					if (strOut != null)
						this.tempDir = strOut.ToString();

					// Filename: [accession#]-[registrationID]-[seqID].au
					// And an increment to make unique.
					fileName = String.Format(@"{0}-{1}-{2}.au", this.accession, this.regID, this.increment);
                    strOut = null;
                    strIn = String.Format("fileName={0}", fileName);
					// The host is asked whether each candidate name is free, and the suffix is
					// raised until it answers "true"; for example, A1-p-0.au, then A1-p-1.au. A
					// null reply also counts as not free.
					this._Parent.InfoRequest((VTSExternalItem.Request)vtsIsNameAvailable, ref strIn, ref strOut);
					while ((string)strOut != "true")
					{
						// incrementing to 2 billion is possible in many seconds.
						if (this.increment == int.MaxValue)
							break;
						++this.increment;

						fileName = String.Format(@"{0}-{1}-{2}.au", this.accession, this.regID, this.increment);
						strIn = String.Format("fileName={0}", fileName);
						this._Parent.InfoRequest((VTSExternalItem.Request)vtsIsNameAvailable, ref strIn, ref strOut);
					}

					this._fileLocation = System.IO.Path.Combine(this.tempDir, fileName);
					where = "location = " + this._fileLocation;
				}
			}
			catch (Exception ex)
			{
				label_StatusDescription.Text = "An error occured during recording.";
				objArgs = new object[0];
				this._Parent.LogError(0, "Compute: " + where + " " + ex.Message, this._fileLocation, "", "", 0, ref objArgs);
			}
		}

		/// <summary>
		/// This method initiated the teading of the recording
		/// 
		/// - Hides the Record button
		/// - Computes the file name
		/// - Starts the reponse thread
		/// </summary>
		private void Record()
		{
            // The order matters: the file location is computed before the parent updates its state
            // and before the worker thread reads _fileLocation. The parent must be a TestQuestion
            // for the cast to succeed.
            object[] objArgs;
            string activeNote, standbyNote;
            object[] errorArgs;
			try
			{
				btnRecord.Enabled = btnPlayback.Enabled = false;
				btnStop.Enabled = true;
				// Runs on the UI thread, so the new file name is in place before any timer tick or
				// worker thread uses it.
				this.ComputeFileLocation();
				((TestQuestion)this.Parent).UpdateState();
				_recording = true;
				_countdownTime = 0;
				progressBarAudio1.Value = 0;
				label_StatusDescription.Text = "Recording";
				// The timer is switched to Media_Stop only, so its ticks now count recording
				// seconds instead of the countdown or playback.
				_timerMedia.Tick -= new EventHandler(this.Media_Start);
				_timerMedia.Tick -= new EventHandler(this.Media_Play);
				_timerMedia.Tick += new EventHandler(this.Media_Stop);
				_timerMedia.Start();

				// With a prompt, the prompt plays at the playback level, and WndProc raises the
				// levels to recording values when the prompt ends; without one, the recording
				// levels apply at once.
				if (_playAudioPrompt)
				{
					this._media = new MediaControl(this.Handle);
					_audioPromptFile = FindAudioFile(_audioPromptFile);
					//Added for Volume Management
					SetVolumeLevelPlay();
					this._media.PlayAudioFile(_audioPromptFile);
				}
				else
				{
					// SetVolume to the Max value for the recording
					SetVolumeLevelRecord();
				}
					
				OrdinateAudioRecorder.setActiveSidetoneVol(this._sidetoneVolActive);
				OrdinateAudioRecorder.setStandbySidetoneVol(this._sidetoneVolStandBy);

				// The chosen sidetone levels are logged only when a parent exists.
				if (this._Parent != null)
				{
					objArgs = new object[0];
					activeNote = "Sidetone Active Volume=" + this._sidetoneVolActive;
					standbyNote = "Sidetone Standby Volume=" + this._sidetoneVolStandBy;
					this._Parent.LogNote("IIE:Audio Recording Component", activeNote, ref objArgs);
					this._Parent.LogNote("IIE:Audio Recording Component", standbyNote, ref objArgs);
				}

				// A fresh results object for each take keeps a stopcondition left over from the
				// previous take from ending this one on its first tick.
				_results = new OrdinateAudioRecorderResults();
				_recordingThread = new Thread(new ThreadStart(StartRecordingThread)); 
				_recordingThread.Start();
			}
			catch (ThreadAbortException) {}
			catch (Exception ex)
			{
				label_StatusDescription.Text = "An error occured during recording.";
				errorArgs = new object[0];
				this._Parent.LogError(0, "Record: " + ex.Message, this._fileLocation, "", "", 0, ref errorArgs);
			}
		}

        /// <summary>
        /// Converts the accession string into the needed pieces
        /// </summary>
		private void getParametersFromAccession(string accessionLabel,
			out int groupID, out int itemID, out string callID)
		{
			// The first character is dropped and the rest is split on dots; for example, "A12.7"
			// gives group 12 and item 7, "A12" gives item 0, and the default "unknown" gives group
			// 0 and item 0. An empty accession makes Substring throw.
			callID = this.regID;
			string answerParams = accessionLabel.Substring(1);
			string[] parts = answerParams.Split('.');
			try
			{
				groupID = int.Parse(parts[0]);
			}
			catch
			{
				groupID = 0;
			}
			if (parts.Length > 1)
			{ 
				try
				{
					itemID = int.Parse(parts[1]);
				}
				catch
				{
					itemID = 0;
				}
			}
			else itemID = 0;
		}

		/// <summary>
		/// This method dispatches a thread that controls the reponse service
		/// </summary>
		private void StartRecordingThread()
		{
			// Runs on the worker thread; any exception other than a thread abort is logged and
			// tells the recorder to stop.
			try
			{
				//Get Accession
				int groupID;
				int itemID;
				string callID;
				this.getParametersFromAccession(this.accession,
					out groupID, out itemID, out callID);

				//Get Time Stamp
				TimeSpan span = DateTime.Now - s_unixEpoch - s_offset;
				// Whole seconds since the Unix epoch in UTC, rounded.
				double seconds = System.Math.Round(span.TotalSeconds, 0);

				int calibrate = 0;
				if (_autoCalibrate)
					calibrate = 1;

                // Converted callID into an int, 0 when it is not a number
                int mCallID;
                // A registration ID that is not numeric, such as the default "person", becomes 0.
                Int32.TryParse(callID, out mCallID);
                
                OrdinateAudioRecorderParams parameters = OrdinateAudioRecorder.createParamStruct(
                    this._fileLocation, this.audioheader_satid, mCallID, groupID, itemID,
                    this.endpoint_inittimeoutsec, this.endpoint_endtimeoutsec,
                   this._mediaLength, calibrate);

				parameters.soundlevel_clipthreshold = 0.8;

				// _results is passed by reference, so the recorder fills the same object that
				// Media_Stop polls on the UI thread.
				OrdinateAudioRecorder.start(ref parameters, ref _results);
			}
			catch (ThreadAbortException) {}
			catch (Exception ex)
			{
				// The label belongs to the UI thread, so the update is posted to it with
				// BeginInvoke rather than set here.
				this.BeginInvoke(new MethodInvoker(delegate { label_StatusDescription.Text = "An error occured during recording."; }));
                object[] errorArgs = new object[0];
                this._Parent.LogError(0, "Start Thread: " + ex.Message, this._fileLocation, "", "", 0, ref errorArgs);
				OrdinateAudioRecorder.stop();
			}
			finally
			{
				// Set on every exit path, including failure, so a caller watching MediaStatus
				// always sees the take end.
				_mediaStatus = MediaStatus.Complete;
			}
		}

		/// <summary>
		/// Stop and Playback are shown only when ShowControls is on and their own flag is also set.
		/// </summary>
		private void SetControlVisibility()
		{
			//Hide for invisible
			btnStop.Visible = (this._showControls && this._showStopButton);
			btnRecord.Visible = this._showControls;
			//Special case where the Play is disabled
			btnPlayback.Visible = (this._showControls && this._allowPlayback);
		}

		public override bool Validate(ArrayList errors)
		{
			// Validation stops at the first problem, so at most one report is added for each call.
			if (_showControls && _showCountdown)
			{
				errors.Add(new ErrorReport(DisplayName, String.Format("Warning: You have both controls and a countdown selected {0}", base.Name), ERROR_LEVEL.Warning));
				return false;
			}

			// check sidetone levels
			if (_sidetoneVolActive > 1.0 || _sidetoneVolActive < 0.0)
			{
				errors.Add(new ErrorReport(DisplayName, String.Format("Error: Active Sidetone volume levels must be a decimal value between 0 an 1 {0}", base.Name), ERROR_LEVEL.Error));
				return false;
			}

			// check sidetone levels
			if (_sidetoneVolStandBy > 1.0 || _sidetoneVolStandBy < 0.0)
			{
				errors.Add(new ErrorReport(DisplayName, String.Format("Error: Standby Sidetone volume levels must be a decimal value between 0 an 1 {0}", base.Name), ERROR_LEVEL.Error));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Gets rid of some obvious duplicated code.
		/// </summary>
		/// <param name="initialLocation"></param>
		/// <returns></returns>
		private string FindAudioFile(string initialLocation)
		{
            object[] objArgs;
			// Resolves a media path through the host. When encrypted, the host's reply to
			// QueryForResponse is the key for FindEncryptedMediaFile; otherwise the package series
			// and library path feed FindMediaFile. A missing parent, a null reply or a lookup
			// error returns the input unchanged.
			if (this._Parent != null)
			{
                string fileName;
                object strOut, strIn;
                if (this.UseEncryption)
				{
					fileName = System.IO.Path.GetFileName(initialLocation);

					// Get the Decryption key
					strOut = null;
					strIn = fileName;
					this._Parent.InfoRequest(VTSExternalItem.Request.QueryForResponse, ref strIn, ref strOut);

					// Get some defaults
					if (strOut != null)
					{
						try
						{
							return MediaControl.FindEncryptedMediaFile(initialLocation, (string)strOut);
						}
						catch (Exception ex)
						{
							objArgs = new object[0];
							this._Parent.LogError(0, "Error with encrypted media file at this location: ", this._fileLocation, ex.Message, "", 0, ref objArgs);
						}
					}
				}
				else
				{
					// Get some defaults
					strIn = null;
					strOut = null;

					string strSeries = string.Empty;
					this._Parent.InfoRequest(VTSExternalItem.Request.PackageSeries, ref strIn, ref strOut);
					// The series reply is kept before strOut is reused for the library path
					// request.
					strSeries = strOut as string;

					this._Parent.InfoRequest(VTSExternalItem.Request.LibraryPath, ref strIn, ref strOut);

					if (strOut != null)
					{
						try
						{
							return MediaControl.FindMediaFile(initialLocation, (string)strOut, strSeries);
						}
						catch (Exception ex)
						{
							objArgs = new object[0];
							this._Parent.LogError(0, "Error with media file at this location for series: "+strSeries, this._fileLocation, ex.Message, "", 0, ref objArgs);
						}
					}
				}
			}
			return initialLocation;
		}
		#endregion

		#region Volume Control Methods

		private void InitializeVolumeControls()
		{
			//Restore Speaker settings set from the record method - SN #61824 
			restoreInitialSpeakerVolume();

			// Nothing is looked up unless the mixer check returns 0, so all control identifiers
			// stay at -1 and every volume method does nothing.
			if(SynchronizedVolumeControl.MM.CheckMixer() == 0)
			{
				//Get Mute Controls
				this.micMuteControlID = SynchronizedVolumeControl.MM.GetControlID(this.micComponent, micMuteControl);
				this.spkrMuteControlID = SynchronizedVolumeControl.MM.GetControlID(this.spkrComponent, spkrMuteControl);
				this.waveMuteControlID = SynchronizedVolumeControl.MM.GetControlID(this.waveComponent, waveMuteControl);

				//Unmute
				if(this.micMuteControlID >= 0)
				{
					int micMute = SynchronizedVolumeControl.MM.GetVolume(micMuteControl, this.micComponent);
					// A mute control reading 1 is set to 0, so the microphone, speaker and wave
					// lines are unmuted before recording.
					if(micMute == 1)
						SynchronizedVolumeControl.MM.SetVolume(micMuteControl, this.micComponent, 0);
				}
				//Unmute
				if(this.spkrMuteControlID >= 0)
				{
					int spkrMute = SynchronizedVolumeControl.MM.GetVolume(spkrMuteControl, this.spkrComponent);
					if(spkrMute == 1)
						SynchronizedVolumeControl.MM.SetVolume(spkrMuteControl, this.spkrComponent, 0);
				}
				//This exists only in vista
				//Unmute
				if(this.waveMuteControlID >= 0)
				{
					int waveMute = SynchronizedVolumeControl.MM.GetVolume(waveMuteControl, this.waveComponent);
					if(waveMute == 1)
						SynchronizedVolumeControl.MM.SetVolume(waveMuteControl, this.waveComponent, 0);
				}

				//Get Volume Controls
				this.micVolumeControlID = SynchronizedVolumeControl.MM.GetControlID(this.micComponent, micVolumeControl);
				this.spkrVolumeControlID = SynchronizedVolumeControl.MM.GetControlID(this.spkrComponent, spkrVolumeControl);
				this.waveVolumeControlID = SynchronizedVolumeControl.MM.GetControlID(this.waveComponent, waveVolumeControl);

				//Get original volume levels
				//(To Sync between Local playback & In Player Playback/Recording)
				if(this.micVolumeControlID >= 0)
				{
					this.micVol = SynchronizedVolumeControl.MM.GetVolume(micVolumeControl, this.micComponent);
				}
				if(this.spkrVolumeControlID >= 0)
				{
					this.spkrVol = SynchronizedVolumeControl.MM.GetVolume(spkrVolumeControl, this.spkrComponent);
				}
				if(this.waveVolumeControlID >= 0)
				{
					this.waveVol = SynchronizedVolumeControl.MM.GetVolume(waveVolumeControl, this.waveComponent);
				}
			}

		}

		//Sets Volume Level for Recording
		private void SetVolumeLevelRecord()
		{
			//Volume procedures change based for testing
			if(this.micVolumeControlID >= 0)
			{
				// The microphone is set to 32767, about half of MAX_VOLUME, while the speaker and
				// wave lines go to MAX_VOLUME.
				SynchronizedVolumeControl.MM.SetVolume(micVolumeControl, this.micComponent, 32767);
			}
			if(this.spkrVolumeControlID >= 0)
			{
				SynchronizedVolumeControl.MM.SetVolume(spkrVolumeControl, this.spkrComponent, MAX_VOLUME);
			}
			if(this.waveVolumeControlID >= 0)
			{
				SynchronizedVolumeControl.MM.SetVolume(waveVolumeControl, this.waveComponent, MAX_VOLUME);
			}
		}

		//Sets Volume Level for Playback
		private void SetVolumeLevelPlay()
		{
			float fVol = MediaControl.GetVolume();
			// The saved speaker level is scaled by the MediaControl volume divided by 1000; for
			// example, a level of 40000 with a volume of 500 gives 20000.
			int vol = (int)((this.spkrVol * fVol)/1000d);
			if(this.spkrVolumeControlID >= 0)
			{
				SynchronizedVolumeControl.MM.SetVolume(spkrVolumeControl, this.spkrComponent, vol);
			}
        }

		//Restore Volume to the Original Position
		private void RestoreVolumeLevels()
		{
			// Levels are written back only when the mixer check passes and each control was found
			// when the levels were captured.
			if(SynchronizedVolumeControl.MM.CheckMixer() == 0)
			{
				//Restore volume levels retrieved in InitializeVolumeControls
				if(this.micVolumeControlID >= 0)
				{
					SynchronizedVolumeControl.MM.SetVolume(micVolumeControl, this.micComponent, this.micVol);
				}
				if(this.spkrVolumeControlID >= 0)
				{
					SynchronizedVolumeControl.MM.SetVolume(spkrVolumeControl, this.spkrComponent, this.spkrVol);
				}
				if(this.waveVolumeControlID >= 0)
				{
					SynchronizedVolumeControl.MM.SetVolume(waveVolumeControl, this.waveComponent, this.waveVol);
				}
			}
		}

		#endregion

    }
}

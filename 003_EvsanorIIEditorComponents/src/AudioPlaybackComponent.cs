/*
 * Plays one audio file inside a question form, with a volume slider, a progress bar, optional
 * Play/Stop buttons and a status label, and it also provides a radio-button option that shows one
 * response item. At load, a non-empty file path starts either a visible per-second countdown, a
 * single delayed start, or a wait for the Play button. One WinForms timer drives all of these
 * phases by swapping its Tick handlers: Media_Start, then Media_Break while the control cannot
 * take focus, then _timerMedia_Tick once playback begins. Playback ends through Stop(true) for a
 * forced stop, or Stop(false) when WndProc receives the native end-of-media notification. File
 * paths are resolved through the parent's InfoRequest before MediaControl plays them.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using Evsanor.IIEditor.Framework;
using Evsanor.IIEditor.Framework.Attribute;


namespace Evsanor.IIEditor.Components
{
	/// <summary>
	/// MediaLength is browsable but not serialized: it is read-only and is recomputed in design
	/// mode by SetControlVisibility.
	/// </summary>
	[BrowsableProperties("TitleText,FileLocation,MediaStartTime,ShowCountdown,ShowControls,ShowStop,MediaLength")]
	[SerializablePropertiesAttribute("TitleText,FileLocation,MediaStartTime,ShowCountdown,ShowControls,ShowStop")]
	[Designer(typeof(MediaComponentDesigner))]
	public class AudioPlaybackComponent : ComponentBase, IMediaComponent
	{
		/// <summary>
		/// Static, so every instance shares the last slider position on the 0-100 track bar; 50 is
		/// both the designer default and the value Play treats as "not changed".
		/// </summary>
		private static int _iTrack = 50;
		/// <summary>
		/// Delay in seconds before playback starts; the setter clamps negative values to 0.
		/// </summary>
		private int _mediaStart = 10;
		/// <summary>
		/// Seconds left in the visible countdown; Media_Start decrements it once per tick.
		/// </summary>
		private int _countdownTime;
		private bool _showCountdown = true;
		private string _fileLocation = string.Empty;
		/// <summary>
		/// Length reported by MediaControl; dividing by 1000 gives the seconds exposed through
		/// MediaLength.
		/// </summary>
		private long _mediaLength;
		private double _fmediaLength;
		/// <summary>
		/// A single timer serves the countdown, the wait for focus and the progress polling; which
		/// phase it runs depends on the Tick handler attached at the moment.
		/// </summary>
		private System.Windows.Forms.Timer _timerMedia = new System.Windows.Forms.Timer();
        private MediaStatus _mediaStatus = MediaStatus.FILE_READY;

		private string _titleText = string.Empty;
		private bool _stopped = false;
		private bool _showStop = false;
		private MediaControl _media;
		private int percentComplete = 0;
		private bool _showControls = false;
		private bool _playing = false;
		private bool _mediaEncrypt = false;
		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Playback is stopped before the timer is disposed, so no tick can reach a
				// disposed timer or a stale media handle.
				if( _playing )
					Stop(true);
				_timerMedia.Dispose();

				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		
		private System.Windows.Forms.Label label_StatusTitle;
		private System.Windows.Forms.Label label_StatusDescription;
		private System.Windows.Forms.Label label_Volume;
		private System.Windows.Forms.Label label_AudioFile;
		private System.Windows.Forms.GroupBox groupAudio;
		private System.Windows.Forms.TrackBar trackBar;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Button button_Play;
		private System.Windows.Forms.Button button_Stop;
		private System.Windows.Forms.PictureBox pictureBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		[Description("The media file to play")]
		[IsBrowsable]
		[Editor(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string FileLocation
		{
			// Only the file name is exposed; FilePath returns the resolved full path.
			get { return System.IO.Path.GetFileName(_fileLocation); }
			set 
			{ 
				// The value is resolved through the parent's item path, so the stored location can
				// differ from the value assigned.
				_fileLocation = FindAudioFile(value);
				if(_fileLocation != string.Empty)
				{
					label_StatusDescription.Text = "Ready";
					// Outside design mode the file name label is cleared, so the file name is
					// never shown at run time.
					label_AudioFile.Text = (this.DesignMode) ? System.IO.Path.GetFileName(_fileLocation) : string.Empty;
				}
				else 
				{
					label_StatusDescription.Text = "File Empty";
					// An empty location marks the status as not found; assigning a non-empty file
					// later does not reset this status.
					_mediaStatus = MediaStatus.FILE_NOT_FOUND;
				}
				SetControlVisibility();
			}
		}
		/// <summary>
		/// The media file with its path, as it is played.
		/// </summary>
		internal string FilePath
		{
			get { return _fileLocation; }
		}

		[Description("The length of time (in seconds) from the question being displayed to the start of the media stream")]
		[IsBrowsable]

		public int MediaStartTime
		{
			get { return _mediaStart; }
			set { _mediaStart = (value < 0) ? 0 : value; }
		}
		[IsBrowsable]
		[Description("The title of the media area")]

		public string TitleText
		{
			get { return _titleText; }
			// Also becomes the caption of the group box that frames every visual part.
			set { _titleText = groupAudio.Text = value; }
		}
		
		[Description("If true, show the test taker a timed countdown to the start of the media")]
		[IsBrowsable]
		public bool ShowCountdown
		{
			get { return _showCountdown; }
			set { _showCountdown = value; }
		}
		
		[Description("If true, when controls are shown, the stop button will be visible")]
		[IsBrowsable]
		public bool ShowStop
		{
			get { return _showStop; }
			set 
			{
				_showStop = value;
				SetControlVisibility();
			}
		}

		[Description("If true, show the controls to Play and Stop within media")]
		[IsBrowsable]
		public bool ShowControls
		{
			get { return _showControls; }
			set 
			{ 
				_showControls = value; 
				SetControlVisibility();
			}
		}

		// <summary>
		// Media Status for Control
		// </summary>
		public MediaStatus MediaStatus
		{
			get { return _mediaStatus; }
			set { _mediaStatus = value; }
		}

		// <summary>
		// returns if the media associated with the control will be encoded
		// </summary>
		public bool UseEncryption
		{
			get { return _mediaEncrypt; }
			set { _mediaEncrypt = value; }
		}
		[IsBrowsable]
		[Description("The length media (in seconds)")]
		public double MediaLength
		{
			get 
			{
				return _fmediaLength;
			}
		}

		public AudioPlaybackComponent() : base()
		{
			try
			{
				// Minimum size fields are set before InitializeComponent so they are already in
				// place when the base class lays out the control.
				_minimumHeight = 104;
				_minimumWidth = 296;
				//
				// Required for Windows.Forms Class Composition Designer support
				//
				InitializeComponent();

				// load the disabled icon
				System.IO.Stream imagestream = base.GetType().Assembly.GetManifestResourceStream("Evsanor.IIEditor.Components.Resources.audio.png");
				// If the embedded resource is missing, the null stream makes FromStream throw; the
				// catch below discards it and construction continues without the icon.
				_Bitmap = (Bitmap)Bitmap.FromStream(imagestream);

			}
			catch(COMException cex)
			{
				string sec = cex.Message;
			}
			catch(Exception ex)
			{
				string s = ex.Message;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// The status label text acts as saved state: a repaint restarts playback when it reads
			// "Playing" but nothing is playing, and restarts the timer during a "Beginning in..."
			// countdown.
			if(label_StatusDescription.Text == "Playing" && !_playing)
			{
				Play();
			}
			else if(label_StatusDescription.Text.StartsWith("Begin") && !_timerMedia.Enabled)
			{
				_timerMedia.Start();
			}
		}
		
		protected override void OnResize(EventArgs e)
		{
			// Every resize request is overridden with the fixed 296x192 size used by the layout in
			// InitializeComponent.
			base.Width = 296;
			base.Height = 192;
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupAudio = new System.Windows.Forms.GroupBox();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.trackBar = new System.Windows.Forms.TrackBar();
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.label_StatusTitle = new System.Windows.Forms.Label();
			this.label_StatusDescription = new System.Windows.Forms.Label();
			this.label_AudioFile = new System.Windows.Forms.Label();
			this.label_Volume = new System.Windows.Forms.Label();
			this.button_Stop = new System.Windows.Forms.Button();
			this.button_Play = new System.Windows.Forms.Button();
			this.groupAudio.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// label_StatusTitle
			// 
			this.label_StatusTitle.AutoSize = true;
            this.label_StatusTitle.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label_StatusTitle.Location = new System.Drawing.Point(8, 22);
			this.label_StatusTitle.Name = "labelAudio1";
			this.label_StatusTitle.Size = new System.Drawing.Size(54, 18);
			this.label_StatusTitle.TabIndex = 1;
			this.label_StatusTitle.Text = "Status:";
			// 
			// label_StatusDescription
			// 
			this.label_StatusDescription.AllowDrop = true;
            this.label_StatusDescription.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.label_StatusDescription.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label_StatusDescription.Location = new System.Drawing.Point(72, 22);
			this.label_StatusDescription.Name = "lblAudioStatus";
			this.label_StatusDescription.Size = new System.Drawing.Size(216, 56);
			this.label_StatusDescription.TabIndex = 2;
			this.label_StatusDescription.Text = "Stopped";
			// 
			// groupAudio
			// 
			this.groupAudio.Controls.Add(this.label_AudioFile);
			this.groupAudio.Controls.Add(this.button_Stop);
			this.groupAudio.Controls.Add(this.button_Play);
			this.groupAudio.Controls.Add(this.progressBar);
			this.groupAudio.Controls.Add(this.trackBar);
			this.groupAudio.Controls.Add(this.label_StatusTitle);
			this.groupAudio.Controls.Add(this.label_StatusDescription);
			this.groupAudio.Controls.Add(this.label_Volume);
			this.groupAudio.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupAudio.Location = new System.Drawing.Point(0, 0);
			this.groupAudio.Name = "groupaudio";
			this.groupAudio.Size = new System.Drawing.Size(296, 192);
			this.groupAudio.TabIndex = 3;
			this.groupAudio.TabStop = false;
			// 
			// label_AudioFile
			// 
			this.label_AudioFile.AutoSize = true;
			this.label_AudioFile.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label_AudioFile.Location = new System.Drawing.Point(8, 48);
			this.label_AudioFile.Name = "label_AudioFile";
			this.label_AudioFile.Size = new System.Drawing.Size(0, 18);
			this.label_AudioFile.TabIndex = 9;
			this.label_AudioFile.Text = "";
			// 
			// button_Stop
			// 
			this.button_Stop.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.button_Stop.Location = new System.Drawing.Point(224, 160);
			this.button_Stop.Name = "button2";
			this.button_Stop.Size = new System.Drawing.Size(56, 24);
			this.button_Stop.TabIndex = 8;
			this.button_Stop.Text = "Stop";
			this.button_Stop.Click += new System.EventHandler(this.button2_Click);
			// 
			// button_Play
			// 
			this.button_Play.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.button_Play.Location = new System.Drawing.Point(8, 160);
			this.button_Play.Name = "button1";
			this.button_Play.Size = new System.Drawing.Size(56, 24);
			this.button_Play.TabIndex = 7;
			this.button_Play.Text = "Play";
			this.button_Play.Click += new System.EventHandler(this.button1_Click);
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(8, 136);
			this.progressBar.Name = "progressBarAudio1";
			this.progressBar.Size = new System.Drawing.Size(276, 16);
			this.progressBar.TabIndex = 5;
			// 
			// trackBar
			// 
			this.trackBar.Location = new System.Drawing.Point(64, 88);
			this.trackBar.Maximum = 100;
			this.trackBar.Name = "trackBarAudio1";
			this.trackBar.Size = new System.Drawing.Size(224, 45);
			this.trackBar.TabIndex = 4;
			this.trackBar.TickFrequency = 10;
			this.trackBar.Value = _iTrack;
			this.trackBar.Scroll += new System.EventHandler(this.trackBar1_Scroll);

			// 
			// label_Volume
			// 
			this.label_Volume.AutoSize = true;
            this.label_Volume.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label_Volume.Location = new System.Drawing.Point(8, 96);
			this.label_Volume.Name = "labelAudio2";
			this.label_Volume.Size = new System.Drawing.Size(56, 18);
			this.label_Volume.TabIndex = 6;
			this.label_Volume.Text = "Volume";
			// 
			// pictureBox
			// 
			this.pictureBox.Location = new System.Drawing.Point(320, 16);
			this.pictureBox.Name = "pictureBox1";
			this.pictureBox.Size = new System.Drawing.Size(120, 56);
			this.pictureBox.TabIndex = 4;
			this.pictureBox.TabStop = false;
			// 
			// AudioPlaybackComponent
			// 
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.pictureBox);
			this.Controls.Add(this.groupAudio);
			this.Name = "AudioPlaybackComponent";
			this.Size = new System.Drawing.Size(296, 192);
			this.Load += new System.EventHandler(this.Event_Load);
			this.FontChanged += new System.EventHandler(this.AudioPlaybackComponent_FontChanged);
			this.groupAudio.ResumeLayout(false);
            this.groupAudio.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBar)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Copies the control's font to each label and button so a single font change on the
		/// component restyles all of its text.
		/// </summary>
		private void AudioPlaybackComponent_FontChanged(object sender, EventArgs e)
		{
			if(label_StatusTitle != null)
				label_StatusTitle.Font = this.Font;
			if(label_StatusDescription != null)
				label_StatusDescription.Font = this.Font;
			if(label_AudioFile != null)
				label_AudioFile.Font = this.Font;
			if(label_Volume != null)
				label_Volume.Font = this.Font;
			if(button_Stop != null)
				button_Stop.Font = this.Font;

			if(button_Play != null)
				button_Play.Font = this.Font;
		}

		public void Play()
		{
			try
			{
				// A new MediaControl bound to this window's handle is created on each call, so
				// native notifications reach this control's WndProc.
				_media = new MediaControl(this.Handle);
				if(UseEncryption)
				{
					_fileLocation = FindEncryptedAudioFile(_fileLocation);
				}
				else
				{
					_fileLocation = FindAudioFile(_fileLocation);
				}
				if(_fileLocation != string.Empty)
				{
					if(System.IO.File.Exists(_fileLocation)) 
					{
						// Restores the volume of a previous stop, which is saved in the shared
						// static, unless it is still the default.
						if(_iTrack != 50)
						{
							trackBar.Value = _iTrack;
						}
						_timerMedia.Interval = 1000;

						// Both handlers are removed before the progress handler is added. Removing
						// a handler that is not attached does nothing, so after this the timer
						// carries exactly one handler and ticks once per second instead of firing
						// the countdown or a second progress update.
						_timerMedia.Tick -= new EventHandler(Media_Start);
						_timerMedia.Tick -= new EventHandler(_timerMedia_Tick);
						_timerMedia.Tick += new EventHandler(_timerMedia_Tick);
						
						_mediaLength = _media.PlayAudioFile(_fileLocation);
						// A length of zero or less means the file could not be played, so the
						// timer never starts.
						if(_mediaLength > 0)
						{
							// Maps the 0-100 slider to the value passed to SetVolume; a slider at
							// 50 gives 500.
							MediaControl.SetVolume((float)(trackBar.Value * 10));
							_timerMedia.Start();
							label_StatusDescription.Text = "Playing";
							_playing = true;
						}
						else
						{
							label_StatusDescription.Text = "Bad audio file";
						}
					}
					else
					{
						label_StatusDescription.Text = "Media clip not found\nin specified location";
						object[] additional = new object[0];
						_Parent.LogError(0, "Media file was not found at this location", _fileLocation, "Critical", "", 0, ref additional);
						_mediaStatus = MediaStatus.FILE_NOT_FOUND;
					}		
				}
				else
				{
					label_AudioFile.Text = "No audio file has been selected";
				}
			}
			catch(Exception e) 
			{
				if(_Parent != null)
				{
					object[] additional = new object[0];
					_Parent.LogError(0, "Error with media file at this location", _fileLocation, e.Message, "", 0, ref additional);
				}
				// Going through the FileLocation setter also sets the status to not found and
				// updates the labels and buttons.
				FileLocation = string.Empty;
			}
			// Reset on every call, including failures, so the Stop button works again after each
			// Play attempt.
			_stopped = false;
		}

		/// <summary>
		/// StopNow true is a forced stop from the user, a timer check or Dispose; false is the
		/// natural end reported by WndProc, which fills the bar and marks the file completed.
		/// </summary>
		public void Stop(bool StopNow)
		{
			try 
			{
				if(StopNow)
				{
					percentComplete = 0;
					if(_media != null)
						_mediaLength = _media.StopAudioFile();
					_timerMedia.Stop();
					// Turns off the countdown setting, so a later Media_Break waits or shows
					// "Click Play" instead of counting down again.
					_showCountdown = false;

					// The label is only updated while the control can take focus; a hidden control
					// keeps its last text.
					if(base.CanFocus)
						label_StatusDescription.Text = "Stopped";

					_playing = false;
					_stopped = true;
					// Saves the slider position in the shared static so the next Play, in this or
					// another instance, restores it.
					_iTrack = trackBar.Value;
				}
				else
				{
					percentComplete = 100;
					_mediaLength = _media.StopAudioFile();
					_timerMedia.Stop();
					label_StatusDescription.Text = "Completed";
					_playing = false;
					_iTrack = trackBar.Value;
					_mediaStatus = MediaStatus.FILE_COMPLETED;
				}
				progressBar.Value = percentComplete;
			}
			catch(Exception e) 
			{
				object[] additional = new object[1]{e.Message};
				_Parent.LogNote("AudioPlaybackComponent","Stop threw and error", ref additional);
			}
		}

		private void trackBar1_Scroll(object sender, System.EventArgs e)
		{
			try
			{
				if(_media != null)
				{
					_iTrack = trackBar.Value;
					// The volume changes only when a MediaControl exists; before the first Play,
					// moving the slider only reports that no media is loaded.
					MediaControl.SetVolume((float)(trackBar.Value * 10));
				}
				else
				{
					label_StatusDescription.Text = "No Media Loaded";
				}
			}
			catch(Exception ex)
			{
				object[] additional = new object[1]{ex.Message};
				_Parent.LogNote("AudioPlaybackComponent","trackBar1_Scroll threw and error", ref additional);
			}
		}

		private void _timerMedia_Tick(object sender, EventArgs e)
		{
			((TestQuestion)Parent).UpdateState();
			if(base.CanFocus && _mediaLength > 0)
			{
				long pos = _media.GetPosition();
				// Both values come from MediaControl in the same units; for example, position
				// 30000 of length 120000 gives 25 percent.
				percentComplete = (int)((100*pos)/_mediaLength);			
				progressBar.Value = percentComplete;
			}
			else
			{
				// Playback stops once the control loses the ability to take focus or the length is
				// unknown.
				Stop(true);
			}
		}

		private void Media_Start(object sender, EventArgs e)
		{
			// Decrements before checking. With a start time of 3, ticks show 2 and then 1, and the
			// third tick reaches 0 and calls Play, which replaces this handler with the progress
			// handler.
			_countdownTime--;
			if(base.CanFocus)
			{
				if(_countdownTime <= 0)
				{
					_timerMedia.Stop();
					Play();
				}
				else
				{
					label_StatusDescription.Text = string.Format("Beginning in {0} seconds.", _countdownTime);
				}
			}
			else
			{
				// While the control cannot take focus, the countdown is suspended by swapping to
				// Media_Break, which polls every tick until focus is possible.
				_timerMedia.Stop();
				_timerMedia.Tick -= new EventHandler(Media_Start);
				_timerMedia.Tick += new EventHandler(Media_Break);
				_timerMedia.Start();
			}
		}

		/// <summary>
		/// Resumes the delayed start once the control can take focus again. It follows the same
		/// three cases as Event_Load: countdown, click-to-play, or waiting. In the first and last
		/// cases it restarts the countdown from the full start time.
		/// </summary>
		private void Media_Break(object sender, EventArgs e)
		{
			if(base.CanFocus)
			{
				_timerMedia.Stop();
                if (_showCountdown)
                {
                    label_StatusDescription.Text = string.Format("Beginning in {0} seconds.", _mediaStart);
                    _countdownTime = _mediaStart;

                    _timerMedia.Tick -= new EventHandler(Media_Break);
                    _timerMedia.Tick += new EventHandler(Media_Start);
                    _timerMedia.Start();
                }
                else
                {
                    if (_showControls)
                    {
                        label_StatusDescription.Text = "Click Play to Begin";
                    }
                    else
                    {
                        label_StatusDescription.Text = "Waiting";
                        _countdownTime = _mediaStart;

                        _timerMedia.Tick -= new EventHandler(Media_Break);
                        _timerMedia.Tick += new EventHandler(Media_Start);
                        _timerMedia.Start();
                    }
                }
			}
		}

		private void Event_Load(object sender, System.EventArgs e)
		{
			SetControlVisibility();
			// Automatic start happens only at run time and only when a file is set; in design mode
			// the control stays idle.
			if(_fileLocation != string.Empty && !this.DesignMode)
			{
				if(_showCountdown)
				{
					label_StatusDescription.Text = string.Format("Beginning in {0} seconds.", _mediaStart);
					_countdownTime = _mediaStart;
					_timerMedia.Interval = 1000;
					_timerMedia.Tick += new EventHandler(Media_Start);
					_timerMedia.Start();
				}
				else
				{
					if(_showControls)
					{
						label_StatusDescription.Text = "Click Play to Begin";
					}
					else
					{
						label_StatusDescription.Text = "Waiting";
						// In wait mode the whole delay is one tick. For example, 10 seconds gives
						// 10000 ms, and since _countdownTime is still 0 that tick drops it below 0
						// and calls Play. Math.Max keeps the interval at least 1 ms when the start
						// time is 0.
						_timerMedia.Interval = Math.Max(1, _mediaStart * 1000);
						_timerMedia.Tick += new EventHandler(Media_Start);
						_timerMedia.Start();
					}
				}
			}
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			// Guards against starting a second MediaControl while one is already playing.
			if(!_playing)
				Play();
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			if(!_stopped)
				Stop(true);
		}

		public override void UpdateControl()
		{
		}

		private void SetControlVisibility()
		{
			// Play needs ShowControls and a file; Stop also needs ShowStop.
			button_Play.Visible = (_showControls && _fileLocation != string.Empty);
			button_Stop.Visible = (_showControls && _showStop && _fileLocation != string.Empty);
			// In design mode the file is opened only to measure its length, so the MediaLength
			// property can show seconds; for example, 125000 becomes 125.0.
			if(base.DesignMode)
			{
				_media = new MediaControl(this.Handle);
				string fileloc = MediaControl.FindMediaFile(_fileLocation, Environment.SystemDirectory, "IIE");
				_mediaLength = _media.GetLength(fileloc);
				_fmediaLength = (double)_mediaLength/1000;
			}
			
			if(_fileLocation == string.Empty)
				label_AudioFile.Text = "No audio file has been selected.";
		}

		protected override void WndProc(ref Message m)
		{
			if(m.Msg == MediaControl.MM_MCINOTIFY)		// Native media notification (end of media)
			{
				// Only a WParam of 1 ends playback as completed; any other notification code is
				// passed on without stopping.
				if(m.WParam.ToInt32() == 1)
				{
					Stop(false);
				}
			}
			// Every message, including media notifications, still reaches the base handler.
			base.WndProc (ref m);
		}

		/// <summary>
		/// Reports at most one warning and returns false for it. A missing file is checked first,
		/// then the conflicting combination of Play controls and an automatic countdown.
		/// </summary>
		public override bool Validate(System.Collections.ArrayList errors)
		{
			if(_fileLocation == null || _fileLocation.Length == 0)
			{
				errors.Add(new ErrorReport(this.DisplayName, string.Format("Warning: No audio file has been specified for control {0}", this.Name), ERROR_LEVEL.LIGHT));
				return false;
			}
            else if (_showControls && _showCountdown)
            {
                errors.Add(new ErrorReport(this.DisplayName, string.Format("Warning: You have both controls and a countdown selected {0}", this.Name), ERROR_LEVEL.LIGHT));
                return false;
            }

			return true;
		}
		
		private string FindAudioFile(string initialLocation)
		{
			if(_Parent != null)
			{
				object inforeq = null;
				object outinfo = null;
				string seriesname = string.Empty;
				// Both requests share the same output variable: the first supplies the series name
				// and the second the base path used for the lookup.
				_Parent.InfoRequest(VTSExternalItem.Request.ITEM_NAME, ref inforeq, ref outinfo);
				seriesname = outinfo as string;

				_Parent.InfoRequest(VTSExternalItem.Request.ITEM_PATH, ref inforeq, ref outinfo);
				if(outinfo != null)
				{
					try{
						// Any failure while resolving is logged with the series name, and the code
						// falls back to returning the location unchanged.
						return MediaControl.FindMediaFile(initialLocation, (string)outinfo, seriesname);
					}
					catch(Exception e) 
					{
						object[] additional = new object[0];
						_Parent.LogError(0, "Error with media file at this location for series: " + seriesname, _fileLocation, e.Message, "", 0, ref additional);
					}
				}
			}
			return initialLocation;
		}

		private string FindEncryptedAudioFile(string initialLocation)
		{
			if(_Parent != null)
			{
				//	Get the directory where media files are stored
				string mediaFilename = Path.GetFileName(initialLocation);
				object res = null;
				object req = mediaFilename;
				_Parent.InfoRequest(VTSExternalItem.Request.MEDIA_URL, ref req, ref res);
				if(res != null)
				{
					try{
						return MediaControl.FindEncryptedMediaFile(initialLocation, (string)res);
					}
					catch(Exception e) 
					{
						object[] additional = new object[0];
						_Parent.LogError(0, "Error with encrypted media file at this location: ", _fileLocation, e.Message, "", 0, ref additional);
					}
				}
			}
			return initialLocation;
		}

		/// <summary>
		/// Routed through the FileLocation setter, so the reference is resolved and the labels and
		/// buttons update just as when the property is set.
		/// </summary>
		public void AddFileReference(string uriRef)
		{
			FileLocation = uriRef;
		}
	}
	/// <summary>
	/// Control for a single list option
	/// </summary>
	public class SingleListOption : RadioButton
	{
		/// <summary>
		/// When true, clicks are forwarded to the containing SingleResponseComponent for selection
		/// in the editor instead of toggling the answer.
		/// </summary>
		private bool _inDesigner;
		private bool _showCorrect;
		/// <summary>
		/// Inner panel that holds the rendered answer to the right of the radio glyph; it is
		/// created lazily on the first resize.
		/// </summary>
		Panel associatedPanel;
		private Panel _parentPanel;
		private Framework.ResponseItem _item;
		private System.Drawing.Color _backColor = System.Drawing.Color.White;
		private System.Drawing.Color _hightlightColor = System.Drawing.Color.Yellow;

		public Panel ParentPanel
		{
			get {return _parentPanel;}
			set {_parentPanel = value;}
		}

		public bool InDesigner
		{
			get {return _inDesigner;}
			set {_inDesigner = value;}
		}
		
		public Framework.ResponseItem Item
		{
			get { return _item; }
		}
		
		public override string

			Text
		{
			// The displayed text comes from the response item, and setting it writes the item's
			// text answer, so the item must be set before Text is used.
			get { return _item.ToString(); }
			set { _item.TextAnswer = value; }
		}

		public bool ShowCorrect
		{
			get { return _showCorrect; }
			set { _showCorrect = value; }
		}

		public SingleListOption(Framework.ResponseItem item, Color backcolor, Color hightlight)
		{
			_item = item;
			_hightlightColor = hightlight;
			_backColor = backcolor;
			InitializeComponent();
		}

		protected override void OnCheckedChanged(EventArgs e)
		{   
			// Turn on the appropriate BackColor for the Selected RadioButton.
			this.BackColor = associatedPanel.Controls[0].BackColor =  ((Checked) ? _hightlightColor : _backColor);
			if(_item.Type == Framework.RESPONSE_TYPE.RICH_TEXT)
			{
				// Rich text boxes paint their own background, so each one is recolored separately
				// to match the option.
				foreach (Control c in associatedPanel.Controls)
				{
					if(c is RichTextBox)
					{
						c.BackColor = BackColor;
					}
				}
			}
		}
		
	     

		protected override void SetBoundsCore(int x, int y, int width, int height, System.Windows.Forms.BoundsSpecified specified)
		{
			base.SetBoundsCore (x, y, width, height, specified);
		}

		protected override void OnClick(EventArgs e)
		{
			if(!_inDesigner)
			{	
				// Handles radio behavior by hand across all radio buttons in the parent panel: the
				// clicked one toggles and every other one is cleared. Clicking an option that is
				// already checked therefore leaves no option selected.
				foreach(Control c in _parentPanel.Controls)
				{
					if(c is RadioButton)
					{
						RadioButton rb = (RadioButton)c;
						// Window handles are compared to find this button among its siblings.
						rb.Checked = (rb.Handle == Handle) ? !rb.Checked : false;
					}
				}
			}
			else
			{
				// The container must be a SingleResponseComponent, because the cast is unchecked.
				SingleResponseComponent src = (SingleResponseComponent)_parentPanel.GetContainerControl();
				src.SelectControl(e);
			}
		}
	
		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			if(associatedPanel == null)
			{
				associatedPanel = new Panel();
				// The 15-pixel offset leaves room for the radio glyph, and the 25 pixels taken
				// from the width keep the panel inside the button.
				associatedPanel.Left = 15;
				Controls.Add(associatedPanel);
				associatedPanel.Height = this.Height;
				associatedPanel.Width = this.Width - 25;
				associatedPanel.Click += new EventHandler(associatedPanel_Click);

			}
			else
			{
				associatedPanel.Height = this.Height;
				associatedPanel.Width = this.Width - 25;
			}
			// The answer content is rebuilt on every resize so its size follows the new bounds.
			SetResponseDisplay();
		}

		private void SetResponseDisplay()
		{
			// Children are disposed from the end, because disposing a control removes it from the
			// collection and shifts the later indexes.
			for (int i = associatedPanel.Controls.Count - 1; i >= 0; i--)
				associatedPanel.Controls[i].Dispose();
			associatedPanel.Controls.Clear();
			if(_item.Type == Framework.RESPONSE_TYPE.IMAGE)
			{
				GraphicComponent image = new GraphicComponent();
				image.Image = _item.ImageAnswer.Image;
				associatedPanel.Size = image.Size = _item.ImageAnswer.Size;
				image.SizeMode = _item.ImageAnswer.SizeMode;
				associatedPanel.Controls.Add(image);
				associatedPanel.Top = 5;
				// The button grows to the image height plus 10 pixels, which triggers another
				// resize and rebuild.
				this.Height = associatedPanel.Height + 10;
				image.Click += new EventHandler(associatedPanel_Click);
			}
			else if(_item.Type == Framework.RESPONSE_TYPE.RICH_TEXT)
			{
				Framework.FormattedTextBox rtfBox = new Framework.FormattedTextBox();
				associatedPanel.Controls.Add(rtfBox);
				rtfBox.BorderStyle = BorderStyle.None;
				rtfBox.Rtf = _item.RtfAnswer;
				rtfBox.SelectAll();
				rtfBox.SelectionAlignment = HorizontalAlignment.Left;
				rtfBox.Top = 5;
				rtfBox.Width = associatedPanel.Width;
				rtfBox.Height = associatedPanel.Height - 10;
				rtfBox.ReadOnly = true;
				// A transparent panel docked over the read-only rich text box receives the clicks
				// and forwards them as selection.
				Framework.GlassPanel gp = new Evsanor.IIEditor.Framework.GlassPanel();
				associatedPanel.Controls.Add(gp);
				gp.Dock = DockStyle.Fill;
				gp.BringToFront();
				gp.Click += new EventHandler(associatedPanel_Click);
			}
			else
			{
				Label textLabel = new Label();
				associatedPanel.Controls.Add(textLabel);
				textLabel.Font = this.Font;
				textLabel.Height = associatedPanel.Height - 5;
				textLabel.Top = 5;
				textLabel.Width = associatedPanel.Width;
				textLabel.Text = _item.ToString();
				textLabel.TextAlign = ContentAlignment.MiddleLeft;
				textLabel.Click += new EventHandler(associatedPanel_Click);
			}

			// If we are in design mode, and the item is correct, show it, otherwise hide it.
			// Also show the state at runtime
			if(_inDesigner || _showCorrect)
			{
				// In the designer, or when correct answers are shown, the checked state is driven
				// by the item's Correct flag instead of by user clicks.
				Checked = _item.Correct;
				this.BackColor = associatedPanel.Controls[0].BackColor =  ((Checked) ? _hightlightColor : _backColor);
				if(_item.Type == Framework.RESPONSE_TYPE.RICH_TEXT)
				{
					foreach (Control c in associatedPanel.Controls)
					{
						if(c is RichTextBox)
						{
							c.BackColor = BackColor;
						}
					}
				}
			}
		}

		/// <summary>
		/// Lets a click on the answer content (label, image or overlay) act like a click on the
		/// radio button itself.
		/// </summary>
		private void associatedPanel_Click(object sender, EventArgs e)
		{
			OnClick(e);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.SuspendLayout();

			this.ResumeLayout(false);

		}
		#endregion
	}
}

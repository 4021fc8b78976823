/*
 * A Windows Forms control that plays one media file through the Windows Media Player ActiveX
 * control, with a title, status label, volume slider, progress bar and optional Play and Stop
 * buttons. Outside design mode, with a file set, loading starts a per-second countdown, waits the
 * whole start delay in one timer tick, or waits for a Play click. The single _timerMedia is shared
 * across these phases: Media_Start drives the countdown, then Play detaches it and attaches
 * _timerMedia_Tick to update progress every second. Player events and Stop set the status label
 * and MediaStatus. File paths are resolved through the parent's InfoRequest before playback.
 */
namespace Evsanor.IIEditor.Components
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Evsanor.IIEditor.Framework;
	using System.IO;
	using Evsanor.IIEditor.Framework.Attribute;
	using AxWMPLib;
	using VTSExternalItem;

	[SerializablePropertiesAttribute("TitleText,FileLocation,MediaStartTime,ShowCountdown,VideoWidth,VideoHeight,ShowControls")]
	[BrowsablePropertiesAttribute("TitleText,FileLocation,MediaStartTime,ShowCountdown,VideoWidth,VideoHeight,ShowControls")]
	public class VideoComponent : ComponentBase, IMediaComponent
	{
		/// <summary>
		/// Baseline video size; SetControlSize measures extra width and height against these values
		/// to shift the controls below and beside the player.
		/// </summary>
		private const int _initialVideoWidth = 224;
		private const int _initialVideoHeight = 192;

		/// <summary>
		/// Set only after Play has loaded media and cleared by Stop; OnPaint compares it with the
		/// status label to decide whether to call Play again.
		/// </summary>
		private bool _playing;
		/// <summary>
		/// Seconds left in the visible countdown, decremented once per Media_Start tick.
		/// </summary>
		private int _countdownTime;

		private bool _showControls = false;

		private System.ComponentModel.Container components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupvideo;
		private System.Windows.Forms.ProgressBar progressBar1;
		private AxWMPLib.AxWindowsMediaPlayer axWindowsMediaPlayer1;
		private System.Windows.Forms.Button btnStop;
		private System.Windows.Forms.Label lblVideoFile;
		private System.Windows.Forms.Label lblVolume;
		private System.Windows.Forms.Label lblVideoStatus;
		private System.Windows.Forms.TrackBar trackBarVideo1;
		private System.Windows.Forms.Button btnPlay;

		[
			Editor(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor)),
			Description("The media file to play"),
			IsBrowsable()
		]
		public string FileLocation
		{
			// Returns only the file name, while the field keeps the full path resolved by the
			// setter.
			get { return Path.GetFileName(_fileLocation); }
			set 
			{
				_fileLocation = FindVideoFile(value);
				lblVideoStatus.Text = "Ready";

				// The file name is shown in the designer only; at run time the label is cleared.
				if (DesignMode == true)
					this.lblVideoFile.Text = Path.GetFileName(_fileLocation);
				else
					this.lblVideoFile.Text = string.Empty;
			}
		}

		[
			IsBrowsable(),
			Description("The width of the video window")
		]
		public int VideoWidth
		{
			get { return _videoWidth; }
			set 
			{ 
				// Values under 10 are clamped, so setting 5 stores 10 and still resizes the
				// layout.
				if (value < 10)
					_videoWidth = 10;
				else
					_videoWidth = value;
				SetControlSize();
			}
		}

		[
			Description("The height of the video window"),
			IsBrowsable()
		]
		public int VideoHeight
		{
			get { return _videoHeight; }
			set 
			{
				if (value < 10)
					_videoHeight = 10;
				else
					_videoHeight = value;			
				SetControlSize();
			}
		}

		[
		Description("The length of time (in seconds) from the question being displayed to the start of the media stream"),
		IsBrowsable()
		]
		public int MediaStartTime
		{
			get { return _mediaStart; }
			set 
			{ 
				// Negative delays are stored as 0.
				if (value < 0)
					_mediaStart = 0;
				else
					_mediaStart = value;			
			}
		}

		private int _mediaStart = 10;
		[
		IsBrowsable(),
			Description("The title of the media area")]
		public string TitleText
		{
			get { return _titleText; }
			set
			{
				// Stores the title and shows it as the group box caption in one assignment.
				groupvideo.Text = _titleText = value;
			}
		}

		[
		Description("If true, show the test taker a timed countdown to the start of the media"),
		IsBrowsable()
		]
		public bool ShowCountdown
		{
			get { return this._showCountdown; }
			set { this._showCountdown = value; }
		}
		private bool _showCountdown = true;

		[
		Description("If true, show the controls to Play and Stop within media"),
		IsBrowsable()]
		public bool ShowControls
		{
			get { return this._showControls; }
			set 
			{
				this._showControls = value;
				// Changing this flag immediately shows or hides the Play and Stop buttons.
				SetControlVisibility();
			}
		}


		private string _fileLocation = string.Empty;
		private string _titleText = string.Empty;
		private Timer _timerMedia = new Timer();
		private int _videoWidth = VideoComponent._initialVideoWidth;
		private int _videoHeight = VideoComponent._initialVideoHeight;

		private MediaStatus _mediaStatus = MediaStatus.Waiting;

		public MediaStatus MediaStatus
		{
			get { return _mediaStatus; } 
			set { _mediaStatus = value; } 
		}

		/// <summary>
		/// Static, so every instance shares the last volume chosen; Play treats the initial 50 as
		/// "not changed" and applies the volume only when it differs.
		/// </summary>
		private static int _iTrack = 50;

		private bool _mediaEncrypt = false;
		public bool UseEncryption
		{
			get { return _mediaEncrypt; } 
			set { _mediaEncrypt = value; } 
		}
		
		public VideoComponent()
		{
			try
			{
				InitializeComponent();
				// The slider starts at the player's own volume, replacing the _iTrack value set in
				// InitializeComponent.
				trackBarVideo1.Value = axWindowsMediaPlayer1.settings.volume;
				this.axWindowsMediaPlayer1.enableContextMenu = false; 
				this.axWindowsMediaPlayer1.uiMode = "none"; 
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				string TestStop = ex.Message;
				return;
			}
			catch (System.Exception ex)
			{
				string TestStop = ex.Message;
				return;
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The timer is not registered in components, so it is disposed here explicitly.
				_timerMedia.Dispose();
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(VideoComponent));
			this.btnPlay = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.lblVideoStatus = new System.Windows.Forms.Label();
			this.groupvideo = new System.Windows.Forms.GroupBox();
			this.lblVideoFile = new System.Windows.Forms.Label();
			this.btnStop = new System.Windows.Forms.Button();
			this.axWindowsMediaPlayer1 = new AxWMPLib.AxWindowsMediaPlayer();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.trackBarVideo1 = new System.Windows.Forms.TrackBar();
			this.lblVolume = new System.Windows.Forms.Label();
			this.groupvideo.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.axWindowsMediaPlayer1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarVideo1)).BeginInit();
			this.SuspendLayout();
			// 
			// btnPlay
			// 
			this.btnPlay.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnPlay.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnPlay.Location = new System.Drawing.Point(8, 352);
			this.btnPlay.Name = "btnPlay";
			this.btnPlay.TabIndex = 0;
			this.btnPlay.Text = "Play";
			this.btnPlay.Click += new System.EventHandler(this.Play_Click);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(112, 24);
			this.label1.TabIndex = 1;
			this.label1.Text = "Status:";
			// 
			// lblVideoStatus
			// 
			this.lblVideoStatus.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblVideoStatus.Location = new System.Drawing.Point(120, 16);
			this.lblVideoStatus.Name = "lblVideoStatus";
			this.lblVideoStatus.Size = new System.Drawing.Size(186, 24);
			this.lblVideoStatus.TabIndex = 2;
			this.lblVideoStatus.Text = "Stopped";
			// 
			// groupvideo
			// 
			this.groupvideo.Controls.Add(this.lblVideoFile);
			this.groupvideo.Controls.Add(this.btnStop);
			this.groupvideo.Controls.Add(this.axWindowsMediaPlayer1);
			this.groupvideo.Controls.Add(this.progressBar1);
			this.groupvideo.Controls.Add(this.trackBarVideo1);
			this.groupvideo.Controls.Add(this.btnPlay);
			this.groupvideo.Controls.Add(this.label1);
			this.groupvideo.Controls.Add(this.lblVideoStatus);
			this.groupvideo.Controls.Add(this.lblVolume);
			this.groupvideo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupvideo.Location = new System.Drawing.Point(0, 0);
			this.groupvideo.Name = "groupvideo";
			this.groupvideo.Size = new System.Drawing.Size(312, 384);
			this.groupvideo.TabIndex = 3;
			this.groupvideo.TabStop = false;
			// 
			// lblVideoFile
			// 
			this.lblVideoFile.Location = new System.Drawing.Point(8, 48);
			this.lblVideoFile.Name = "lblVideoFile";
			this.lblVideoFile.Size = new System.Drawing.Size(300, 23);
			this.lblVideoFile.TabIndex = 9;
			// 
			// btnStop
			// 
			this.btnStop.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnStop.Location = new System.Drawing.Point(232, 352);
			this.btnStop.Name = "btnStop";
			this.btnStop.TabIndex = 8;
			this.btnStop.Text = "Stop";
			this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
			// 
			// axWindowsMediaPlayer1
			// 
			this.axWindowsMediaPlayer1.ContainingControl = this;
			this.axWindowsMediaPlayer1.Enabled = true;
			this.axWindowsMediaPlayer1.Location = new System.Drawing.Point(40, 80);
			this.axWindowsMediaPlayer1.Name = "axWindowsMediaPlayer1";
			this.axWindowsMediaPlayer1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWindowsMediaPlayer1.OcxState")));
			this.axWindowsMediaPlayer1.Size = new System.Drawing.Size(232, 192);
			this.axWindowsMediaPlayer1.TabIndex = 7;
			this.axWindowsMediaPlayer1.PlayStateChange += new AxWMPLib._WMPOCXEvents_PlayStateChangeEventHandler(this.axWindowsMediaPlayer1_PlayStateChange);
			this.axWindowsMediaPlayer1.MediaError += new AxWMPLib._WMPOCXEvents_MediaErrorEventHandler(this.axWindowsMediaPlayer1_MediaError);
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(8, 328);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(296, 16);
			this.progressBar1.TabIndex = 5;
			// 
			// trackBarVideo1
			// 
			this.trackBarVideo1.Location = new System.Drawing.Point(80, 280);
			this.trackBarVideo1.Maximum = 100;
			this.trackBarVideo1.Name = "trackBarVideo1";
			this.trackBarVideo1.Size = new System.Drawing.Size(224, 45);
			this.trackBarVideo1.TabIndex = 4;
			this.trackBarVideo1.TickFrequency = 10;
			this.trackBarVideo1.Value = VideoComponent._iTrack;
			this.trackBarVideo1.Scroll += new System.EventHandler(this.trackBar1_Scroll);
			// 
			// lblVolume
			// 
			this.lblVolume.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblVolume.Location = new System.Drawing.Point(8, 296);
			this.lblVolume.Name = "lblVolume";
			this.lblVolume.Size = new System.Drawing.Size(64, 16);
			this.lblVolume.TabIndex = 6;
			this.lblVolume.Text = "Volume";
			// 
			// VideoComponent
			// 
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.groupvideo);
			this.Name = "VideoComponent";
			this.Size = new System.Drawing.Size(312, 384);
			this.Load += new System.EventHandler(this.VideoComponent_Load);
			this.groupvideo.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.axWindowsMediaPlayer1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarVideo1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void Play_Click(object sender, System.EventArgs e)
		{		
			Play();
		}

		private void axWindowsMediaPlayer1_PlayStateChange(object sender, AxWMPLib._WMPOCXEvents_PlayStateChangeEvent e)
		{
			string sStatus = string.Empty;

			switch(e.newState)
			{
				// A stopped player counts as finished: the progress bar is filled and MediaStatus
				// becomes Complete.
				case (int)WMPLib.WMPPlayState.wmppsStopped:
					sStatus = "Completed";
					this.progressBar1.Value = 100;
					_mediaStatus = MediaStatus.Complete;
					break;
				case (int)WMPLib.WMPPlayState.wmppsPlaying:
					sStatus = "Playing";
					break;
				// Both media-ended and transitioning show "Starting"; any other state leaves
				// sStatus empty and so blanks the label.
				case (int)WMPLib.WMPPlayState.wmppsMediaEnded:
				case (int)WMPLib.WMPPlayState.wmppsTransitioning:
					sStatus = "Starting";
					break;
				default:
					break;
			}

			lblVideoStatus.Text = sStatus;
		}

		private void axWindowsMediaPlayer1_MediaError(object sender, AxWMPLib._WMPOCXEvents_MediaErrorEvent e)
		{
			lblVideoStatus.Text = "An error has occurred";
			_mediaStatus = MediaStatus.Error;
		}

		protected override void OnResize(System.EventArgs e)
		{
			SetControlSize();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// A repaint restarts playback when the label says "Playing" but Stop has cleared
			// _playing, and restarts the timer when a "Beginning in" countdown is shown but the
			// timer is not running.
			if (this.lblVideoStatus.Text == "Playing" && _playing == false)
			{
				Play();
			}
			else if ((this.lblVideoStatus.Text.StartsWith("Begin") == true) && (this._timerMedia.Enabled == false))
			{
				_timerMedia.Start();
			}
		}

		private void trackBar1_Scroll(object sender, System.EventArgs e)
		{
			// Saved in the static field so Stop, Play and other instances reuse this volume.
			_iTrack = trackBarVideo1.Value;
			axWindowsMediaPlayer1.settings.volume = trackBarVideo1.Value;
		}

		/// <summary>
		/// Updates the progress bar with the amount of media that has played.
		/// </summary>
		private void _timerMedia_Tick(object sender, EventArgs e)
		{
			try
			{
				// CanFocus is false when the control is hidden or disabled, and in that case
				// playback is stopped instead of updated.
				if(base.CanFocus)
				{
					double iDuration = axWindowsMediaPlayer1.currentMedia.duration;
					double iCurrentPosition = axWindowsMediaPlayer1.Ctlcontrols.currentPosition;

					if (iDuration > 0 && iCurrentPosition > 0)
					{
						// For example, position 30 of duration 120 gives 25; Math.Min keeps the
						// value within the bar's range of 0 to 100.
						int iPercent = (int)Math.Min(100, 100 * (iCurrentPosition / iDuration));
						this.progressBar1.Value = iPercent;
					}
				}
				else
					Stop(true);

				// Full-screen mode is turned off again on every tick.
				if (axWindowsMediaPlayer1.fullScreen == true)
					axWindowsMediaPlayer1.fullScreen = false;
			}
			catch
			{
				// Any failure while reading the player's state stops playback.
				Stop(true);
			}
		}

		///<summary>
		///Counts down to the start of the media and starts playing when the countdown ends.
		///</summary>
		private void Media_Start(object sender, EventArgs e)
		{
			// With MediaStartTime 10, the label shows 9 down to 1 on successive ticks, and the
			// tenth tick starts playback.
			_countdownTime -= 1;

			if(_countdownTime <= 0)
			{
				// The timer is stopped first; Play switches its handler to progress updates and
				// starts it again.
				_timerMedia.Stop();
				Play_Click(sender, e);
			}
			else
			{
				this.lblVideoStatus.Text = string.Format("Beginning in {0} seconds.", _countdownTime);
			}
		}

		private void VideoComponent_Load(object sender, System.EventArgs e)
		{
			SetControlVisibility();

			// Nothing is scheduled in the designer or when no file has been set.
			if (_fileLocation != string.Empty && DesignMode == false)
			{
				if (this._showCountdown == true)
				{
					lblVideoStatus.Text = string.Format("Beginning in {0} seconds.", this._mediaStart);
					_countdownTime = this._mediaStart;
					this._timerMedia.Interval = 1000;
					this._timerMedia.Tick += new EventHandler(Media_Start);
					this._timerMedia.Start();
				}
				else if (_showControls == true)
				{
					lblVideoStatus.Text = "Click Play to Begin";
				}
				else
				{
					lblVideoStatus.Text = "Waiting";
					// In this path _countdownTime is still 0, so the first tick takes it to -1 and
					// plays at once, after MediaStartTime seconds; Math.Max keeps the interval at
					// least 1 ms when the delay is 0.
					this._timerMedia.Interval = Math.Max(1, _mediaStart*1000);
					this._timerMedia.Tick += new EventHandler(Media_Start);
					this._timerMedia.Start();
				}
				
			}
		}

		private void btnStop_Click(object sender, System.EventArgs e)
		{
			Stop(true);
		}

		private void SetControlVisibility()
		{
			// The buttons appear only when ShowControls is on and there is a file to play, or in
			// the designer.
			this.btnPlay.Visible = this._showControls && (DesignMode || _fileLocation != string.Empty);
			this.btnStop.Visible = this._showControls && (DesignMode || _fileLocation != string.Empty);
			
			if (this._fileLocation == string.Empty)
				this.lblVideoFile.Text = "No video file has been selected.";
		}

		private void SetControlSize()
		{
			// For example, VideoWidth 300 gives an extra width of 76: control width 300 + 88 =
			// 388, progress bar width 372, Stop button at left 308.
			int iExtraHeight = _videoHeight - _initialVideoHeight;
			int iExtraWidth = _videoWidth - _initialVideoWidth;
			
			axWindowsMediaPlayer1.Height = _videoHeight;
			axWindowsMediaPlayer1.Width = _videoWidth;
			
			// The control is the video height plus 192 pixels for the labels, slider, progress bar
			// and buttons.
			this.Height	 = _videoHeight + _initialVideoHeight;
			this.Width = _videoWidth + (VideoComponent._initialVideoWidth - 136);

			groupvideo.Height = Height;
			groupvideo.Width = Width;
			progressBar1.Top = iExtraHeight + 328;
			progressBar1.Width = 296 + iExtraWidth;
			trackBarVideo1.Top = iExtraHeight + 280;
			trackBarVideo1.Width = _initialVideoWidth + iExtraWidth;

			btnPlay.Top = iExtraHeight + 352;
			btnStop.Top = iExtraHeight + 352;
			btnStop.Left = iExtraWidth + 232;
			lblVolume.Top = 296 + iExtraHeight;
		}

		private void Play()
		{
			try
			{
				// The path is resolved again on every Play, through the encrypted-media source or
				// the series and game paths.
				if (this.UseEncryption == true)
				{
					this._fileLocation = FindEncryptedVideoFile(this._fileLocation);
				}
				else
				{
					this._fileLocation = FindVideoFile(this._fileLocation);
				}
			
				if (this._fileLocation != string.Empty)
				{
					if (System.IO.File.Exists(_fileLocation) == true)
					{
						// Only a volume changed from the initial 50 is pushed back to the slider
						// and the player.
						if (_iTrack != 50)
						{
							trackBarVideo1.Value = _iTrack;
							axWindowsMediaPlayer1.settings.volume = _iTrack;
						}

						_timerMedia.Interval = 1000; 
						// Removing Media_Start ends the countdown handler before the progress
						// handler is attached to the same timer.
						_timerMedia.Tick -= new EventHandler(Media_Start);
						_timerMedia.Tick += new EventHandler(_timerMedia_Tick);
				
						// Loading a new media item into the player begins playback of the file.
						axWindowsMediaPlayer1.currentMedia = axWindowsMediaPlayer1.newMedia(_fileLocation);
						axWindowsMediaPlayer1.stretchToFit = true;
			
						_timerMedia.Start();
						_playing = true;
						lblVideoStatus.Text = "Playing";
					}
					else
					{
						lblVideoStatus.Text = "File Not Found";
						object[] oRefList = new object[0];
						// A missing file is logged as critical and marks MediaStatus as Error.
						_Parent.LogError(0, "Media file was not found at this location", this._fileLocation, "Critical", string.Empty, 0, ref oRefList);
						_timerMedia.Stop();
						_mediaStatus = MediaStatus.Error;
					}
				}
				else
				{
					lblVideoFile.Text = "No Video file has been selected";
				}
			}
			catch(System.Exception ex)
			{
				lblVideoStatus.Text = "Bad Video file";
				lblVideoFile.Text = ex.Message;
				// The parent is checked here because the error may come from code that runs
				// without one.
				if (_Parent != null)
				{
					object[] oRefList = new object[0];
					_Parent.LogError(0, "Error with media file at this location", this._fileLocation, ex.Message, string.Empty, 0, ref oRefList);
				}
			}
		}

		public void Stop(bool StopNow)
		{
			try
			{
				// True is a forced stop: it cancels the countdown and stops the player. False
				// records a natural completion without calling the player.
				if (StopNow == true)
				{
					this._timerMedia.Stop();
					// Clearing this prevents a later load from starting another countdown.
					_showCountdown = false;
					if (base.CanFocus == true)
					{
						lblVideoStatus.Text = "Stopped";
						axWindowsMediaPlayer1.Ctlcontrols.stop();
					}

					// Remembers the current slider position so the next Play reapplies it.
					_iTrack = trackBarVideo1.Value;
				}
				else
				{
					this.progressBar1.Value = 100;
					_mediaStatus = MediaStatus.Complete;
					this._timerMedia.Stop();
					if (base.CanFocus == true)
						lblVideoStatus.Text = "Completed";

					_iTrack = trackBarVideo1.Value;
				}
				_playing = false;
			}
			catch (Exception ex)
			{
					object[] oArgList = new object[] { ex.Message };
					_Parent.LogNote("VideoComponent", "Stop threw and error", ref oArgList);
			}
		}

		/// <summary>
		/// Reports a warning when no video file has been specified.
		/// </summary>
		public override bool Validate(ArrayList errors)
		{
			// A missing file only adds a warning, but the method still returns false.
			if (_fileLocation == null || _fileLocation.Length == 0)
			{
				errors.Add(new Evsanor.IIEditor.Framework.ErrorReport(this.DisplayName, string.Format("Warning: No video file has been specified for control {0}", this.Name), ERROR_LEVEL.Warning));
				return false;
			}

			return true;
		}

		public override void UpdateControl()
		{

		}

		/// <summary>
		/// Queries the parent for the series folder and then the game path; with no parent, no game
		/// path, or a lookup that throws, the original location is returned unchanged.
		/// </summary>
		private string FindVideoFile(string initialLocation)
		{
			if (_Parent != null)
			{
				object oReceive = null;
				object oSend = null;
				string sSeries = string.Empty;

				//Get series folder
				_Parent.InfoRequest(Request.CompletePathName, ref oSend, ref oReceive);
				sSeries = oReceive as string;

				//Get <fileRef>/ path
				_Parent.InfoRequest(Request.GamePath, ref oSend, ref oReceive);

				if (oReceive != null)
				{
					try
					{
						return MediaControl.FindMediaFile(initialLocation, (string) oReceive, sSeries);
					}
					catch(System.Exception ex)
					{
						object[] oRefList = new object[0];
						_Parent.LogError(0, string.Format("Error with media file at this location for series: {0}", sSeries), this._fileLocation, ex.Message, string.Empty, 0, ref oRefList);
					}
				}
			}
	
			return initialLocation;
		}

		/// <summary>
		/// Sends only the file name to the parent to obtain the encrypted-media source; returns the
		/// original location when there is no parent, no source, or the lookup fails.
		/// </summary>
		private string FindEncryptedVideoFile(string initialLocation)
		{
			if (_Parent != null)
			{
				//Need just the name of the file
				string sFileLocation = Path.GetFileName(initialLocation);

				object oReceive = null;
				object oSend = sFileLocation;

				//Get FMPath
				_Parent.InfoRequest(Request.FlashMediaSource, ref oSend, ref oReceive);

				if (oReceive != null)
				{
					try
					{
						return MediaControl.FindEncryptedMediaFile(initialLocation, (string) oReceive);
					}
					catch(System.Exception ex)
					{
						object[] oRefList = new object[0];
						_Parent.LogError(0, "Error with encrypted media file at this location: ", this._fileLocation, ex.Message, string.Empty, 0, ref oRefList);
					}
				}
			}
	
			return initialLocation;
		}

		/// <summary>
		/// Goes through the FileLocation setter, so the path is resolved and the status and file
		/// labels are updated.
		/// </summary>
		public void AddFileReference(string uriRef)
		{
			FileLocation = uriRef;
		}
	}
}

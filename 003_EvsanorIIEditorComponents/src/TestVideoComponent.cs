/*
 * Plays a chosen video file once the item has been on screen for MediaStartTime seconds. On Load,
 * if a file is set, a Windows Forms timer is armed. With ShowCountdown it ticks once a second, and
 * Media_Start counts the remaining seconds down to zero. Without it, a single tick fires after the
 * whole delay. In both cases the tick handler stops the timer and passes the file path and this
 * control's window handle to MediaControl.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using Evsanor.IIEditor.Framework;
using Evsanor.IIEditor.Framework.Attribute;
using AxWMPLib;

namespace Evsanor.IIEditor.Components
{ 
	/// <summary> 
	/// Test Video 
	/// </summary>
	[SerializableProperties("TitleText,FileLocation,MediaStartTime,ShowCountdown")]
	[BrowsableProperties("TitleText,FileLocation,MediaStartTime,ShowCountdown")]
	public class TestVideoComponent : ComponentBase
	{
		/// <summary>
		/// The default delay is 2 seconds; it becomes the tick count in countdown mode or is
		/// multiplied into one interval otherwise.
		/// </summary>
		private int _mediaStart = 2;
		private bool _showCountdown = true;
		/// <summary>
		/// Seconds left before playback; it is set only in countdown mode, otherwise it stays 0, so
		/// the first tick plays.
		/// </summary>
		private int _countdownTime = 0;
		private string _fileLocation = string.Empty;
		private string _titleText = string.Empty;
		/// <summary>
		/// A Windows Forms timer raises Tick on the UI thread, so the handler can use this
		/// control's Handle.
		/// </summary>
		private System.Windows.Forms.Timer _timerMedia = new System.Windows.Forms.Timer();
		private MediaControl _media = new MediaControl();	
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#region Public Properties

		[Description("The media file to play")]
		[IsBrowsable()]
		[Editor(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string FileLocation
		{
			get{ return _fileLocation;}
			set{ _fileLocation = value;}
		}//end property FileLocation

		[IsBrowsable()]
		[Description("The length of time (in seconds) from the question being displayed to the start of the media stream")]
		public int MediaStartTime
		{
			get { return _mediaStart; }
			set { _mediaStart = value; }
		}//end property MediaStartTime

		[Description("The title of the media area")]
		[IsBrowsable()]
		public string TitleText
		{
			get{ return _titleText;} 
			set{ _titleText = value;}
		}//end property TitleText

		[IsBrowsable()]
		[Description("If true, show the test taker a timed countdown to the start of the media")]
		public bool ShowCountdown
		{
			get { return _showCountdown; }
			set { _showCountdown = value; }
		}//end property ShowCountdown

		#endregion

		public TestVideoComponent()
		{
			try
			{
				//This call is required by the Windows.Forms Designer
				InitializeComponent();
			}
		    catch ( System.Runtime.InteropServices.COMException ex1 )
			{ 
				// The message is read into a local and dropped, so construction continues after a
				// COM or other failure.
				string s = ex1.Message;
			}
			catch ( Exception ex2 )
			{ 
				string s = ex2.Message;
			}
		}


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				_timerMedia.Dispose();
				if (components != null)  components.Dispose();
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
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Name = "TestVideoComponent";
			this.Size = new System.Drawing.Size( 488,368 );
			this.Load += new System.EventHandler(TestVideoComponent_Load);

		}
		#endregion
		#region Public Abstract implementations

		public override void UpdateControl()
		{

		}
		
		#endregion

		#region overrides
	
		protected override void OnResize( EventArgs e )
		{

		}

		#endregion

		private void Play_Click(object sender, EventArgs e)
		{
            try 
			{
				// Turns the timer off before playback, so no further tick starts the file again.
				_timerMedia.Enabled = false;
				_media.PlayVideoFile(_fileLocation, this.Handle);
			}
			catch (Exception ex1)
			{
				string s = ex1.Message;
			}
        }

		private void Media_Start(object sender, System.EventArgs e)
		{
            // Example: MediaStartTime 3 with countdown goes 3, 2, 1, 0 at one-second ticks, so
            // playback starts after three seconds; without countdown the single delayed tick takes
            // 0 to -1.
            _countdownTime--;
            if (_countdownTime <= 0)
            {
                _timerMedia.Stop();
                Play_Click(sender, e);
            }
		}

		private void TestVideoComponent_Load(object sender, System.EventArgs e)
		{
			// Nothing is scheduled when no file has been chosen.
			if (_fileLocation != string.Empty)
			{
				if (_showCountdown)
				{
					_countdownTime = _mediaStart;
					_timerMedia.Interval = 1000;
				}
				else
				{
					// Example: 2 seconds gives one 2000 ms interval; Timer.Interval rejects values
					// below 1, so a MediaStartTime of 0 or less gives 1 ms.
					_timerMedia.Interval = Math.Max(1, _mediaStart * 1000);
				}
				_timerMedia.Tick += new System.EventHandler(Media_Start);
				_timerMedia.Start();
			}
		}
	}
}

/*
 * Plays, stops and records media in Driver windows, and checks status labels, progress, media
 * status, files, log lines and what is printed when the item is left. Each test gets its own
 * random temporary directory. Start writes a settings file there that points the media requests at
 * the data directory or a given one, and names the temp directory for recordings and the state
 * file. Until pumps messages while polling a condition, optionally noting each status text seen.
 * Variant writes a copy of an item file with some property values changed, and Dispose closes the
 * driver and deletes the whole directory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Evsanor.IIEditor.Components;
using Evsanor.IIEditor.Framework;
using TestDriver;
using Xunit;

namespace IIEditor.Tests
{
	/// <summary>
	/// The media components in the driver: playing, recording and the media status the item reports.
	/// The driver's settings point the encrypted media requests at the media directory.
	/// </summary>
	public class MediaDeliveryTests : IDisposable
	{
		private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
		/// <summary>
		/// A fresh directory for each test instance, created by the constructor and deleted with
		/// its contents by Dispose.
		/// </summary>
		private readonly string mTemp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		private Driver mDriver;
		private StringWriter mOutput = new StringWriter();
		private StringWriter mLog = new StringWriter();

		public MediaDeliveryTests()
		{
			Directory.CreateDirectory(mTemp);
		}

		public void Dispose()
		{
			if (mDriver != null && !mDriver.IsDisposed)
				mDriver.Dispose();
			Directory.Delete(mTemp, true);
		}

		/// <summary>Shows the item with the media found in mediaDir; the examinee temp directory is mTemp.</summary>
		private Control Start(string item, string component, string mediaDir = null, string registration = "5678")
		{
			string settings = Path.Combine(mTemp, "settings.xml");
			// The three media requests get the same directory, mediaDir or the data directory. The
			// accession number and registration ID become part of a recording's file name, as in
			// X12.34-5678-0.au.
			File.WriteAllText(settings, string.Format("<Settings><Request name=\"MEDIA_URL\">{0}</Request>"
				+ "<Request name=\"FlashMediaSource\">{0}</Request><Request name=\"QueryForResponse\">{0}</Request>"
				+ "<Request name=\"AccessionNumber\">X12.34</Request><Request name=\"RegistrationID\">{2}</Request>"
				+ "<Request name=\"ExamineeTempDirectory\">{1}</Request><Request name=\"33\">true</Request></Settings>",
				mediaDir ?? Data, mTemp, registration));
			// Path.Combine returns a rooted item path unchanged, so a Variant copy loads from
			// mTemp while a bare file name loads from Data.
			mDriver = new Driver(Path.Combine(Data, item), 0, Path.Combine(mTemp, "state.bin"), settings, mLog);
			mDriver.Output = mOutput;
			mDriver.Show();
			Application.DoEvents();
			// The named component, or null if the item has none.
			return ((TestQuestion)mDriver.Item).GetControlByDisplayName(component);
		}

		/// <summary>Runs the window's events until done, at most ms; notes the label's texts on the way.</summary>
		private static bool Until(Func<bool> done, int ms = 8000, Control label = null, ICollection<string> seen = null)
		{
			Stopwatch clock = Stopwatch.StartNew();
			// Polls every 10 ms until the condition holds or the time runs out. A text is noted
			// only after messages are pumped, and only once, so seen holds the distinct texts in
			// the order they first appeared; a non-null seen needs a non-null label.
			while (!done() && clock.ElapsedMilliseconds < ms)
			{
				Application.DoEvents();
				Thread.Sleep(10);
				if (seen != null && !seen.Contains(label.Text))
					seen.Add(label.Text);
			}
			// The condition is checked once more, so one met just at the deadline still counts.
			return done();
		}

		/// <summary>A copy of the item in mTemp with the given properties ("Name=value").</summary>
		private string Variant(string item, params string[] properties)
		{
			string xml = File.ReadAllText(Path.Combine(Data, item));
			foreach (string property in properties)
			{
				string[] pair = property.Split('=');
				// Replaces the text of every element with that name; for example, MediaStartTime=0
				// turns <MediaStartTime>x< into <MediaStartTime>0<.
				xml = Regex.Replace(xml, "<" + pair[0] + ">[^<]*<", "<" + pair[0] + ">" + pair[1] + "<");
			}
			string path = Path.Combine(mTemp, item);
			File.WriteAllText(path, xml);
			return path;
		}

		private static T Find<T>(Control parent, string text) where T : Control
		{
			foreach (Control c in parent.Controls)
			{
				// Matches by text or by Name, depth-first, so buttons are found by caption and
				// labels and bars by their field names.
				if (c is T && (c.Text == text || c.Name == text))
					return (T)c;
				T inner = Find<T>(c, text);
				if (inner != null)
					return inner;
			}
			return null;
		}

		private string Leave()
		{
			mDriver.LeaveItem();
			// Returns all output so far, including anything printed before leaving.
			return mOutput.ToString();
		}

		/// <summary>
		/// Waits for the media to count down, play with its progress bar moving, and complete.
		/// </summary>
		private void CountsDownAndPlaysToCompletion(Label status, ProgressBar progress)
		{
			List<string> seen = new List<string>();
			int midway = 0;
			Assert.True(Until(delegate
			{
				// Keeps the last progress value strictly between 0 and 100, which shows the bar
				// moved during play rather than jumping to the end.
				if (progress.Value > 0 && progress.Value < 100)
					midway = progress.Value;
				return status.Text == "Completed";
			}, 8000, status, seen));
			// The exact list of distinct texts: two countdown steps, Playing, Completed, and
			// nothing else in between.
			Assert.Equal(new[] { "Beginning in 2 seconds.", "Beginning in 1 seconds.", "Playing", "Completed" }, seen);
			Assert.InRange(midway, 1, 99);
		}

		[Fact]
		public void The_audio_counts_down_plays_with_progress_and_completes()
		{
			AudioPlaybackComponent audio = (AudioPlaybackComponent)Start("audioplayback.xml", "Audio");
			Label status = Find<Label>(audio, "lblAudioStatus");
			ProgressBar progress = Find<ProgressBar>(audio, "progressBarAudio1");
			CountsDownAndPlaysToCompletion(status, progress);
			Assert.Equal(100, progress.Value);
			Assert.Equal(MediaStatus.Complete, audio.MediaStatus);
			// The media URL was requested and answered with the data directory.
			Assert.Contains("InfoRequest MEDIA_URL: " + Data, mLog.ToString());
			Assert.Contains("display status: 3, viewed all: True", Leave());
			Assert.Contains("state: Complete", mOutput.ToString());
		}

		[Fact]
		public void Stop_stops_the_audio_and_the_volume_bar_sets_its_volume()
		{
			AudioPlaybackComponent audio = (AudioPlaybackComponent)Start("audioplayback.xml", "Audio");
			Find<Button>(audio, "Stop").PerformClick();	// during the countdown: it does not play
			// Until returning false means the status never left Stopped within 2.5 seconds.
			Assert.False(Until(() => Find<Label>(audio, "lblAudioStatus").Text != "Stopped", 2500));
			Find<Button>(audio, "Play").PerformClick();
			TrackBar volume = Find<TrackBar>(audio, "trackBarAudio1");
			volume.Value = 80;	// and the Scroll event that dragging it raises
			typeof(TrackBar).GetMethod("OnScroll", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(volume, new object[] { EventArgs.Empty });
			StringBuilder reply = new StringBuilder(100);
			// mciSendString is reached through MediaControl's private declaration. The first
			// command gives the name of the first open digitalvideo device, and the second reads
			// that device's volume into the same buffer.
			MethodInfo mci = typeof(MediaControl).GetMethod("mciSendString", BindingFlags.NonPublic | BindingFlags.Static);
			mci.Invoke(null, new object[] { "sysinfo digitalvideo name 1 open", reply, 100, IntPtr.Zero });
			mci.Invoke(null, new object[] { "status " + reply + " volume", reply, 100, IntPtr.Zero });
			// The bar value 80 shows as 800 on the device, ten times the bar value.
			Assert.Equal("800", reply.ToString());

			Find<Button>(audio, "Stop").PerformClick();
			Assert.Equal("Stopped", Find<Label>(audio, "lblAudioStatus").Text);
			Assert.False(Until(() => Find<Label>(audio, "lblAudioStatus").Text != "Stopped", 2000));
			// After a stop the media is waiting again, so leaving reports the item as not viewed
			// all.
			Assert.Equal(MediaStatus.Waiting, audio.MediaStatus);
			Assert.Contains("viewed all: False", Leave());
		}

		[Fact]
		public void The_audio_without_a_delay_countdown_or_controls_plays_at_once()
		{
			// With no start delay, countdown or controls, play starts within a second.
			Control audio = Start(Variant("audioplayback.xml", "MediaStartTime=0", "ShowCountdown=False", "ShowControls=False"), "Audio");
			Assert.True(Until(() => Find<Label>(audio, "lblAudioStatus").Text == "Playing", 1000));
			Leave();
		}

		[Theory]
		[InlineData("audioplayback.xml", "Audio", "tone.wav")]
		[InlineData("video.xml", "Video", "clip.avi")]
		public void A_missing_media_file_reports_an_unknown_display(string item, string component, string file)
		{
			// The media directory is the empty temp directory, so the file is not found at mTemp.
			Control media = Start(item, component, mTemp);
			Find<Button>(media, "Play").PerformClick();
			Assert.Equal(MediaStatus.Error, ((IMediaComponent)media).MediaStatus);
			Assert.Contains("LogError 0 Critical. (0): Media file was not found at this location " + Path.Combine(mTemp, file), mLog.ToString());
			// The error gives display status 0, not viewed all, and an Error state.
			Assert.Contains("display status: 0, viewed all: False, message: There is no record of an answer.", Leave());
			Assert.Contains("state: Error", mOutput.ToString());
		}

		[Fact]
		public void The_recording_counts_down_records_with_the_prompt_plays_back_records_again_and_is_archived()
		{
			Control recording = Start("audiorecording.xml", "Recording");
			Label status = Find<Label>(recording, "label_StatusDescription");
			List<string> seen = new List<string>();
			Assert.True(Until(() => status.Text == "Completed", 8000, status, seen));
			Assert.Equal(new[] { "Beginning in 2 seconds.", "Beginning in 1 seconds.", "Recording", "1 seconds remaining." }, seen.GetRange(0, 4));
			Assert.Contains("InfoRequest QueryForResponse: " + Data, mLog.ToString());
			// MediaLength 2 s of the recorder's 8000 Hz 16-bit samples
			Assert.InRange(new FileInfo(Path.Combine(mTemp, "X12.34-5678-0.au")).Length, 30000, 34000);

			// Playback shows Playing at once and runs to Completed. A second playback is stopped
			// at once, leaving Playback and Record enabled and Stop disabled.
			Find<Button>(recording, "Playback").PerformClick();
			Assert.Equal("Playing", status.Text);
			Assert.True(Until(() => status.Text == "Completed"));
			Find<Button>(recording, "Playback").PerformClick();
			Find<Button>(recording, "Stop").PerformClick();
			Assert.Equal("Stopped", status.Text);
			Assert.True(Find<Button>(recording, "Playback").Enabled && Find<Button>(recording, "Record").Enabled);
			Assert.False(Find<Button>(recording, "Stop").Enabled);
			Find<Button>(recording, "Record").PerformClick();
			// After Record is pressed again, the media timer's Tick must hold exactly one handler,
			// Media_Stop; the handler list is read from a private field by reflection.
			object timer = typeof(AudioRecordingComponent).GetField("_timerMedia", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(recording);
			Delegate tick = (Delegate)typeof(System.Windows.Forms.Timer).GetField("Tick", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(timer);
			Assert.Equal("Media_Stop", Assert.Single(tick.GetInvocationList()).Method.Name);
			string printed = Leave();
			Assert.Contains("viewed all: True", printed);
			// The state and the response both carry the recording's file name, built from the
			// accession number, the registration ID and index 0.
			Assert.Contains("state: Complete|X12.34-5678-0.au", printed);
			Assert.Contains("candidate response: X12.34-5678-0.au", printed);
			Assert.Contains("InfoRequest 31", mLog.ToString());
		}

		[Fact]
		public void A_registration_ID_that_is_not_a_number_is_recorded()
		{
			// A registration ID with a letter goes into the file name unchanged, and no error is
			// logged.
			Control recording = Start("audiorecording.xml", "Recording", null, "R5678");
			Assert.True(Until(() => Find<Label>(recording, "label_StatusDescription").Text == "Completed"));
			Assert.True(File.Exists(Path.Combine(mTemp, "X12.34-R5678-0.au")));
			Assert.DoesNotContain("LogError", mLog.ToString());
		}

		[Fact]
		public void An_item_left_before_anything_is_recorded_is_not_viewed_all()
		{
			Start("audiorecording.xml", "Recording");
			string printed = Leave();
			Assert.Contains("viewed all: False", printed);
			// Nothing recorded leaves the state Waiting, with an empty file part after the bar.
			Assert.Contains("state: Waiting|", printed);
		}

		[Theory]
		[InlineData("Complete", true)]
		[InlineData("Recording", false)]
		public void The_state_restores_the_media_status_and_the_recording(string media, bool viewedAll)
		{
			// An empty recording with index 3 and a state naming it are written before Start, so
			// the item restores from them.
			File.WriteAllBytes(Path.Combine(mTemp, "X12.34-5678-3.au"), new byte[0]);
			File.WriteAllBytes(Path.Combine(mTemp, "state.bin"), Encoding.Unicode.GetBytes(media + "|X12.34-5678-3.au"));
			Control recording = Start("audiorecording.xml", "Recording");
			Assert.True(Find<Button>(recording, "Playback").Enabled);
			// The display status is 3 either way; viewed all follows the restored media status,
			// true for Complete and false for Recording.
			Assert.Contains(string.Format("display status: 3, viewed all: {0}, message: X12.34-5678-3.au", viewedAll), Leave());
			Assert.Contains("state: " + media + "|X12.34-5678-3.au", mOutput.ToString());
		}

		[Fact]
		public void The_speaker_level_sets_the_standby_sidetone_in_proportion()
		{
			// 49151 is three quarters of 65535 (65535 × 0.75 = 49151.25), and the standby sidetone
			// must follow it as 0.75.
			SynchronizedVolumeControl.MM.SetVolume(0x50030001, 0x4, 49151);
			try
			{
				// A recording component is created and disposed first, before the sidetone is
				// read.
				using (new AudioRecordingComponent())
					Assert.Equal(0.75, OrdinateAudioRecorder.getStandbySidetoneVol(), 2);
			}
			finally
			{
				// Sets the level to 32767 afterwards, whether or not the assertion passed.
				SynchronizedVolumeControl.MM.SetVolume(0x50030001, 0x4, 32767);
			}
		}

		[Fact]
		public void The_video_counts_down_plays_with_progress_and_completes()
		{
			VideoComponent video = (VideoComponent)Start("video.xml", "Video");
			Label status = Find<Label>(video, "lblVideoStatus");
			ProgressBar progress = Find<ProgressBar>(video, "progressBar1");
			CountsDownAndPlaysToCompletion(status, progress);
			Assert.Equal(MediaStatus.Complete, video.MediaStatus);
			Assert.Contains("display status: 3, viewed all: True", Leave());
		}

		[Fact]
		public void Stopping_the_video_completes_its_media()
		{
			VideoComponent video = (VideoComponent)Start("video.xml", "Video");
			Find<Button>(video, "Play").PerformClick();
			Assert.Equal("Playing", Find<Label>(video, "lblVideoStatus").Text);
			// Unlike the audio, the video is marked Completed when stopped, and its media status
			// is complete.
			Find<Button>(video, "Stop").PerformClick();
			Assert.Equal("Completed", Find<Label>(video, "lblVideoStatus").Text);
			Assert.Equal(MediaStatus.Complete, video.MediaStatus);
		}

		[Theory]
		[InlineData("MediaStartTime=2", "ShowCountdown=True", 1800, 4000)]
		[InlineData("MediaStartTime=0", "ShowCountdown=False", 0, 1000)]
		public void The_test_video_opens_its_video_window_after_its_delay(string delay, string countdown, int from, int to)
		{
			Control video = Start(Variant("testvideo.xml", delay, countdown), "TestVideo");
			// Dark means the pixel at the centre of a screen copy of the component's area has
			// brightness under 0.1.
			Func<bool> dark = delegate
			{
				using (Bitmap shot = new Bitmap(video.Width, video.Height))
				{
					using (Graphics g = Graphics.FromImage(shot))
						g.CopyFromScreen(video.PointToScreen(Point.Empty), Point.Empty, video.Size);
					return shot.GetPixel(video.Width / 2, video.Height / 2).GetBrightness() < 0.1;
				}
			};
			Stopwatch clock = Stopwatch.StartNew();
			// With a delay, the centre must not be dark at first. It must then turn dark inside
			// the given window: 1800 to 4000 ms for a 2 s delay, under 1000 ms with none.
			if (from > 0)
				Assert.False(dark());
			Assert.True(Until(dark));
			Assert.InRange(clock.ElapsedMilliseconds, from, to);
		}
	}
}

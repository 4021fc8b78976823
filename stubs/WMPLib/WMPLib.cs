/*
 * Stand-in for the Windows Media Player ActiveX control (the AxWMPLib wrapper and the WMPLib
 * types it uses), which the video component shows. The real control is not available here, and
 * Mono's AxHost cannot host ActiveX controls, so this is a plain control with the members the
 * callers use. It draws a black area and renders nothing: it reads the media file's header for
 * its duration (WAV, AVI, Sun .au), and on playing it reports the play states and the position
 * as the time passes, as the real player would.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace WMPLib
{
	public enum WMPPlayState
	{
		wmppsUndefined = 0,
		wmppsStopped = 1,
		wmppsPaused = 2,
		wmppsPlaying = 3,
		wmppsScanForward = 4,
		wmppsScanReverse = 5,
		wmppsBuffering = 6,
		wmppsWaiting = 7,
		wmppsMediaEnded = 8,
		wmppsTransitioning = 9,
		wmppsReady = 10,
		wmppsReconnecting = 11
	}

	public interface IWMPMedia
	{
		/// <summary>The length in seconds; 0 when it is not known.</summary>
		double duration { get; }
	}

	public interface IWMPControls
	{
		/// <summary>Seconds played since playback began; 0 when not playing.</summary>
		double currentPosition { get; }
		void stop();
	}

	public interface IWMPSettings
	{
		/// <summary>0..100.</summary>
		int volume { get; set; }
	}
}

namespace AxWMPLib
{
	using WMPLib;

	public class _WMPOCXEvents_PlayStateChangeEvent
	{
		public int newState;

		public _WMPOCXEvents_PlayStateChangeEvent(int newState)
		{
			this.newState = newState;
		}
	}

	public delegate void _WMPOCXEvents_PlayStateChangeEventHandler(object sender, _WMPOCXEvents_PlayStateChangeEvent e);

	/// <summary>Named by the caller's MediaError handler, which nothing raises here.</summary>
	public class _WMPOCXEvents_MediaErrorEvent
	{
	}

	public delegate void _WMPOCXEvents_MediaErrorEventHandler(object sender, _WMPOCXEvents_MediaErrorEvent e);

	public class AxWindowsMediaPlayer : Control, ISupportInitialize
	{
		private Player mPlayer;

		public AxWindowsMediaPlayer()
		{
			BackColor = Color.Black;
			mPlayer = new Player(this);
		}

		public event _WMPOCXEvents_PlayStateChangeEventHandler PlayStateChange;

		/// <summary>Not raised here: media that cannot be read is not played, with no state (see Play).</summary>
		public event _WMPOCXEvents_MediaErrorEventHandler MediaError
		{
			add { }
			remove { }
		}

		public ContainerControl ContainingControl { get; set; }

		/// <summary>Kept, not used: there is no ActiveX state to restore. May be null.</summary>
		public AxHost.State OcxState { get; set; }

		public bool enableContextMenu { get; set; }
		public string uiMode { get; set; }
		public bool fullScreen { get; set; }
		public bool stretchToFit { get; set; }

		public IWMPSettings settings
		{
			get { return mPlayer; }
		}

		public IWMPControls Ctlcontrols
		{
			get { return mPlayer; }
		}

		/// <summary>Setting it starts playing it (the player starts on its own, as WMP does by default).</summary>
		public IWMPMedia currentMedia
		{
			get { return mPlayer.CurrentMedia; }
			set { mPlayer.Play(value); }
		}

		/// <summary>A media object for the file; its duration is read from the file's header.</summary>
		public IWMPMedia newMedia(string url)
		{
			return new Media(MediaFile.Duration(url));
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		internal void RaisePlayStateChange(WMPPlayState state)
		{
			if (PlayStateChange != null)
				PlayStateChange(this, new _WMPOCXEvents_PlayStateChangeEvent((int)state));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				mPlayer.Dispose();
			base.Dispose(disposing);
		}

		private class Media : IWMPMedia
		{
			private double mDuration;

			public Media(double duration)
			{
				mDuration = duration;
			}

			public double duration
			{
				get { return mDuration; }
			}
		}

		/// <summary>The play state and clock; ends playback on the UI thread when the duration has passed.</summary>
		private class Player : IWMPControls, IWMPSettings, IDisposable
		{
			private AxWindowsMediaPlayer mOwner;
			private Timer mTimer = new Timer();
			private Stopwatch mClock = new Stopwatch();
			private WMPPlayState mState = WMPPlayState.wmppsUndefined;
			private int mVolume = 50;

			public IWMPMedia CurrentMedia;

			public Player(AxWindowsMediaPlayer owner)
			{
				mOwner = owner;
				mTimer.Interval = 50;
				mTimer.Tick += delegate { if (position >= CurrentMedia.duration) End(); };
			}

			public int volume
			{
				get { return mVolume; }
				set { mVolume = Math.Max(0, Math.Min(100, value)); }
			}

			private double position
			{
				get { return Math.Min(mClock.Elapsed.TotalSeconds, CurrentMedia.duration); }
			}

			public double currentPosition
			{
				get { return mState == WMPPlayState.wmppsPlaying ? position : 0; }
			}

			/// <summary>
			/// Plays the media from the start. Media whose duration could not be read (a missing,
			/// unreadable or unknown file) is not played, and no state is reported for it.
			/// </summary>
			public void Play(IWMPMedia media)
			{
				Halt();
				mState = WMPPlayState.wmppsStopped;
				CurrentMedia = media;
				if (media == null || media.duration <= 0)
					return;
				SetState(WMPPlayState.wmppsTransitioning);
				mClock.Restart();
				SetState(WMPPlayState.wmppsPlaying);
				mTimer.Start();
			}

			public void stop()
			{
				if (mState == WMPPlayState.wmppsPlaying || mState == WMPPlayState.wmppsTransitioning)
				{
					Halt();
					SetState(WMPPlayState.wmppsStopped);
				}
			}

			private void End()
			{
				Halt();
				SetState(WMPPlayState.wmppsMediaEnded);
				SetState(WMPPlayState.wmppsStopped);
			}

			private void Halt()
			{
				mTimer.Stop();
				mClock.Reset();
			}

			private void SetState(WMPPlayState state)
			{
				mState = state;
				mOwner.RaisePlayStateChange(state);
			}

			public void Dispose()
			{
				mTimer.Dispose();
			}
		}
	}

	/// <summary>Reads a media file's duration from its header.</summary>
	internal static class MediaFile
	{
		/// <summary>The duration in seconds of a WAV, AVI or Sun .au file; 0 for any other or unreadable file.</summary>
		public static double Duration(string path)
		{
			try
			{
				using (BinaryReader reader = new BinaryReader(File.OpenRead(path), Encoding.ASCII))
				{
					string magic = new string(reader.ReadChars(4));
					if (magic == "RIFF")
						return RiffDuration(reader);
					if (magic == ".snd")
						return AuDuration(reader);
				}
			}
			catch (Exception)
			{
			}
			return 0;
		}

		private static double RiffDuration(BinaryReader reader)
		{
			reader.ReadUInt32();
			string form = new string(reader.ReadChars(4));
			long end = reader.BaseStream.Length;
			if (form == "WAVE")
			{
				long fmt = FindChunk(reader, 12, end, "fmt ");
				long data = FindChunk(reader, 12, end, "data");
				if (fmt < 0 || data < 0)
					return 0;
				reader.BaseStream.Position = fmt + 8 + 8;
				uint byteRate = reader.ReadUInt32();
				reader.BaseStream.Position = data + 4;
				long size = Math.Min(reader.ReadUInt32(), end - data - 8);
				return byteRate == 0 ? 0 : (double)size / byteRate;
			}
			if (form == "AVI ")
			{
				long avih = FindChunk(reader, 12, end, "avih");
				if (avih < 0)
					return 0;
				reader.BaseStream.Position = avih + 8;
				uint microSecPerFrame = reader.ReadUInt32();
				reader.BaseStream.Position = avih + 8 + 16;
				uint totalFrames = reader.ReadUInt32();
				return (double)microSecPerFrame * totalFrames / 1000000;
			}
			return 0;
		}

		/// <summary>The offset of the first chunk with the id in [start, end), looking into LIST chunks; -1 if none.</summary>
		private static long FindChunk(BinaryReader reader, long start, long end, string id)
		{
			long pos = start;
			while (pos + 8 <= end)
			{
				reader.BaseStream.Position = pos;
				string chunkId = new string(reader.ReadChars(4));
				long size = reader.ReadUInt32();
				if (chunkId == id)
					return pos;
				if (chunkId == "LIST")
				{
					long found = FindChunk(reader, pos + 12, Math.Min(end, pos + 8 + size), id);
					if (found >= 0)
						return found;
				}
				pos += 8 + size + (size & 1);
			}
			return -1;
		}

		private static double AuDuration(BinaryReader reader)
		{
			long offset = ReadBigEndian(reader);
			long size = ReadBigEndian(reader);
			long encoding = ReadBigEndian(reader);
			long rate = ReadBigEndian(reader);
			long channels = ReadBigEndian(reader);
			long available = reader.BaseStream.Length - offset;
			if (size == 0xFFFFFFFF || size > available)
				size = available;
			int bytesPerSample;
			switch (encoding)
			{
				case 1:		// 8-bit mu-law
				case 2:		// 8-bit linear
				case 27:	// 8-bit A-law
					bytesPerSample = 1;
					break;
				case 3:		// 16-bit linear
					bytesPerSample = 2;
					break;
				case 4:		// 24-bit linear
					bytesPerSample = 3;
					break;
				case 5:		// 32-bit linear
				case 6:		// 32-bit float
					bytesPerSample = 4;
					break;
				case 7:		// 64-bit float
					bytesPerSample = 8;
					break;
				default:
					return 0;
			}
			if (rate <= 0 || channels <= 0 || size <= 0)
				return 0;
			return (double)size / (rate * channels * bytesPerSample);
		}

		private static long ReadBigEndian(BinaryReader reader)
		{
			byte[] b = reader.ReadBytes(4);
			return ((long)b[0] << 24) | ((long)b[1] << 16) | ((long)b[2] << 8) | b[3];
		}
	}
}

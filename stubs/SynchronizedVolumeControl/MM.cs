/*
 * Stand-in for SynchronizedVolumeControl, the library through which the audio recording
 * component reads and sets the Windows audio mixer's volume and mute controls. The real library
 * (and the Windows mixer) are not available here, so this keeps the levels in memory: the mixer
 * is always present, the standard controls exist, and what is set is what is read back.
 */
using System.Collections.Generic;

namespace SynchronizedVolumeControl
{
	public static class MM
	{
		private const int VolumeControl = 0x50030001;	// MIXERCONTROL_CONTROLTYPE_VOLUME
		private const int MuteControl = 0x20010002;	// MIXERCONTROL_CONTROLTYPE_MUTE
		private const int MaxVolume = 65535;

		private static readonly object sLock = new object();
		private static readonly Dictionary<long, int> sIds = new Dictionary<long, int>();
		private static readonly Dictionary<long, int> sLevels = new Dictionary<long, int>();

		static MM()
		{
			// Microphone (source line), speakers (destination) and wave out (source line).
			foreach (int component in new int[] { 0x1003, 0x4, 0x1008 })
			{
				Add(component, VolumeControl, MaxVolume / 2);
				Add(component, MuteControl, 0);
			}
		}

		private static void Add(int component, int control, int level)
		{
			sIds[Key(component, control)] = sIds.Count;
			sLevels[Key(component, control)] = level;
		}

		private static long Key(int component, int control)
		{
			return ((long)component << 32) | (uint)control;
		}

		/// <summary>Returns 0: the mixer is present.</summary>
		public static int CheckMixer()
		{
			return 0;
		}

		/// <summary>The id of the control of the given type on the component's line, or -1 if it has none.</summary>
		public static int GetControlID(int component, int control)
		{
			lock (sLock)
			{
				int id;
				return sIds.TryGetValue(Key(component, control), out id) ? id : -1;
			}
		}

		/// <summary>The control's level: 0..65535 for a volume, 0 or 1 for a mute; 0 if there is no such control.</summary>
		public static int GetVolume(int control, int component)
		{
			lock (sLock)
			{
				int level;
				return sLevels.TryGetValue(Key(component, control), out level) ? level : 0;
			}
		}

		/// <summary>Sets the control's level, clamped to its range; does nothing if there is no such control.</summary>
		public static void SetVolume(int control, int component, int value)
		{
			lock (sLock)
			{
				long key = Key(component, control);
				if (!sLevels.ContainsKey(key))
					return;
				if (control == MuteControl)
					value = value != 0 ? 1 : 0;
				else
					value = value < 0 ? 0 : value > MaxVolume ? MaxVolume : value;
				sLevels[key] = value;
			}
		}
	}
}

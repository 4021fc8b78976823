/*
 * Lets managed code call user32 to read a window's scroll range and position, convert a client
 * point to screen coordinates, and get and release a window's device context.
 */
using System;
using System.Runtime.InteropServices;

namespace Evsanor.IIEditor.Framework.Utility
{
	/// <summary>
	/// The Win32 SCROLLINFO structure.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct SCROLLINFOSTRUCT
	{
		/// <summary>
		/// Win32 requires this to hold the structure's byte size before GetScrollInfo is called.
		/// </summary>
		public int cbSize;
		public int fMask;
		public int nMin;
		public int nMax;
		public int nPage;
		public int nPos;
		public int nTrackPos;
	}

	/// <summary>
	/// The Win32 POINT structure.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct POINT
	{
		public int x;
		public int y;
	}

	public sealed class User32
	{
		public const int SB_HORZ = 0;
		public const int SB_VERT = 1;

		/// <summary>
		/// Combined into fMask to choose which fields GetScrollInfo fills.
		/// </summary>
		[Flags]
		public enum ScollInfoMask
		{
			SIF_RANGE = 0x1,
			SIF_POS = 0x4,
			SIF_TRACKPOS = 0x10
		}

		[DllImport("user32.dll")]
		public static extern IntPtr GetDesktopWindow();

		/// <summary>
		/// Each DC obtained here goes back through ReleaseDC with the same window handle.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern IntPtr GetWindowDC(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		[DllImport("user32.dll")]
		public static extern bool GetScrollInfo(IntPtr hWnd, int fnBar, ref SCROLLINFOSTRUCT si);

		[DllImport("user32.dll")]
		public static extern bool ClientToScreen(IntPtr hWnd, ref POINT pt);
	}
}

using System;
using System.Runtime.InteropServices;


namespace Evsanor.IIEditor.Framework.Utility
{
	public sealed class Gdi32
	{
		[DllImport("Gdi32.dll", CharSet=CharSet.Auto)]
		public static extern int GetDeviceCaps( 
			IntPtr hdc,  // handle to DC
			int nIndex   // index of capability
			);	
	
		// device-index values for GetDeviceCaps 
		const int LOGPIXELSX=88;
		const int LOGPIXELSY=90;

		static double mTwipsPerPixelX;
		static double mTwipsPerPixelY;

		/// <summary>
		/// Private utility function which determines the number of twips per
		/// pixel, depending on whether we want to specify x or y dimensions.
		/// </summary>
		static double TwipsPerPixel(int direction)
		{
			double twipsPerPixel;
			IntPtr hDesktop = User32.GetDesktopWindow();
			IntPtr hDC = User32.GetWindowDC(hDesktop);
			int pixelsPerInch = GetDeviceCaps(hDC,(direction==0)?LOGPIXELSX:LOGPIXELSY);
			int twipsPerInch = 1440;
			twipsPerPixel = (double)twipsPerInch/pixelsPerInch;
			User32.ReleaseDC(hDesktop,hDC);
			return twipsPerPixel;
		}

		/// <summary>
		/// Converts a twips X dimension into an integral number of desktop pixels.
		/// </summary>
		public static int TwipsToPixelX(int twipsX)
		{
			if (mTwipsPerPixelX==0)
			{
				mTwipsPerPixelX=TwipsPerPixel(0);
			}
			return (int)(twipsX/mTwipsPerPixelX);
		}
		
		/// <summary>
		/// Converts a twips Y dimension into an integral number of desktop pixels.
		/// </summary>
		public static int TwipsToPixelY(int twipsY)
		{
			if (mTwipsPerPixelY==0)
			{
				mTwipsPerPixelY=TwipsPerPixel(1);
			}
			return (int)(twipsY/mTwipsPerPixelY);
		}

		/// <summary>
		/// Converts a pixel y value to twips.
		/// </summary>
		public static int PixelToTwipsY(int pixelY)
		{
			if (mTwipsPerPixelY==0)
			{
				mTwipsPerPixelY=TwipsPerPixel(1);
			}
			return (int)(pixelY*mTwipsPerPixelY);
		}

		/// <summary>
		/// Converts a pixel x value to twips.
		/// </summary>
		public static int PixelToTwipsX(int pixelX)
		{
			if (mTwipsPerPixelX==0)
			{
				mTwipsPerPixelX=TwipsPerPixel(0);
			}
			return (int)(pixelX*mTwipsPerPixelX);
		}
	}
}

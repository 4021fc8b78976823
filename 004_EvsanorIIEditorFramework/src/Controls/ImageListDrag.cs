/*
 * Shows a bitmap under the mouse pointer during a drag by passing it to the comctl32 image-list
 * drag functions. CreateDragImage must run first to build a one-image list. StartDrag then begins
 * dragging that image with a hotspot offset, DragEnter locks a window and draws the image,
 * DoDragMove moves it, and CompleteDrag ends the drag and unlocks the window. The list handle and
 * the last locked window are native state kept between calls, and Dispose ends any drag and
 * destroys the list.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using DllInvoke = System.Runtime.InteropServices;

namespace Evsanor.IIEditor.Framework.Controls
{
	/// <summary>
	/// Drag imagery via an ImageList
	/// </summary>

	public class ImageListDrag : IDisposable
	{
		/// <summary>
		/// Window passed to the last DragEnter, kept so CompleteDrag can unlock that same window;
		/// zero when none is locked.
		/// </summary>
		IntPtr m_hWndLast = IntPtr.Zero;
		IntPtr m_hIml = IntPtr.Zero;
		bool m_inDrag = false;
		int m_xOffset;
		int m_yOffset;
		Control m_owner;

		#region DLL lib functions
		[DllInvoke.DllImportAttribute("comctl32", EntryPoint="ImageList_Create")]   
		private static extern IntPtr ImageList_Create( int cx, int cy, int flags, int cInitial, int cGrow);
  
		[DllInvoke.DllImportAttribute("comctl32", EntryPoint="ImageList_Destroy")]   
		private static extern int ImageList_Destroy(IntPtr himl);

		[DllInvoke.DllImportAttribute("comctl32", EntryPoint="ImageList_AddMasked")]   
		private static extern int ImageList_AddMasked(IntPtr himl, IntPtr hbmImage, int crMask);

		[DllInvoke.DllImportAttribute("comctl32", EntryPoint="ImageList_SetBkColor" )]   
		private static extern int ImageList_SetBkColor(IntPtr himl, int clrBk);

		[DllInvoke.DllImportAttribute("comctl32", EntryPoint="ImageList_BeginDrag")]   
		private static extern int ImageList_BeginDrag(IntPtr himlTrack, int iTrack, int dxHotspot, int dyHotspot);

		[DllInvoke.DllImportAttribute("comctl32", EntryPoint="ImageList_EndDrag")]   
		private static extern void ImageList_EndDrag();

		[DllInvoke.DllImportAttribute("comctl32", EntryPoint="ImageList_DragEnter")]   
		private static extern int ImageList_DragEnter(IntPtr hwndLock, int X, int Y);

		[DllInvoke.DllImportAttribute("comctl32", EntryPoint="ImageList_DragLeave")]   
		private static extern int ImageList_DragLeave(IntPtr hwndLock);

		[DllInvoke.DllImportAttribute("comctl32", EntryPoint="ImageList_DragMove")]   
		private static extern int ImageList_DragMove(int X, int Y);

		[DllInvoke.DllImportAttribute("comctl32", EntryPoint="ImageList_DragShowNolock")]   
		private static extern int ImageList_DragShowNolock(int fShow);

		[DllInvoke.DllImportAttribute("gdi32", EntryPoint="DeleteObject")]   
		private static extern int DeleteObject(IntPtr hObject);
		#endregion
 
		private static int ILC_COLOR = 0;
		private static int ILC_MASK = 1;
		private static int CLR_NONE = -1;

		public void StartDrag(int imageIndex, int xOffset, int yOffset)
		{
			int liRtn = 0;

			// Any drag still running is ended first, so a second StartDrag never begins over an
			// unfinished one.
			CompleteDrag();
			
			liRtn = ImageList_BeginDrag(m_hIml, imageIndex, xOffset, yOffset);                    // mouse is "attached" to the image at the point where you first pressed the mouse button. 
			
			// BeginDrag returns nonzero on success; only then are the offsets kept and the drag
			// marked active, so a failed start leaves CompleteDrag nothing to end.
			if (liRtn != 0)
			{
				m_xOffset = xOffset;
				m_yOffset = yOffset;
				m_inDrag = true;
			}
		}

		public void DragEnter(IntPtr hwnd, int x, int y)
		{
			ImageList_DragEnter(hwnd, x, y);
			m_hWndLast = hwnd;
		}

		public int XOffset
		{
			get { return m_xOffset; }

		}
		public int YOffset
		{
			get { return m_yOffset; }

		}
		public Control Owner
		{
			get { return m_owner; }
			set { m_owner = value; }
		}

		public void DoDragMove(IntPtr window, Point dst)
		{
			ImageList_DragMove(dst.X, dst.Y);
		}
	  
		//This function ends the drag operation.
		public void CompleteDrag()
		{
 
			// The flag keeps EndDrag and DragLeave from running when no drag began, for example
			// when Dispose follows a failed StartDrag.
			if (m_inDrag == true){
				ImageList_EndDrag();
				ImageList_DragLeave(m_hWndLast);
				m_hWndLast = IntPtr.Zero;
				m_inDrag = false;
			}
		}
	  
		//This shows or hides the drag image.
		public void ShowDragImage(bool show)
		{
			ImageList_DragShowNolock(show ? 1 : 0);
		}

		public void CreateDragImage(Bitmap image)
		{
			// Replacing the image goes through Dispose, which ends any running drag and destroys
			// the old list first.
			if (m_hIml != IntPtr.Zero)
				Dispose();

			// A list sized to the bitmap, with room for one image. ILC_COLOR is zero and adds
			// nothing, so the flags are just ILC_MASK, which lets AddMasked build a transparency
			// mask.
			m_hIml = ImageList_Create(image.Width, image.Height, ILC_COLOR | ILC_MASK, 1, 1);
			//No background color, so the masked pixels are drawn transparent. ImageList.TransparentColor MSDN
			ImageList_SetBkColor(m_hIml, CLR_NONE);
			//The image list keeps a copy of the bitmap
			IntPtr hBitmap = image.GetHbitmap();
			ImageList_AddMasked(m_hIml, hBitmap, Color.Transparent.ToArgb());
			// GetHbitmap creates a new GDI bitmap that the caller owns, so it is deleted once it
			// has been added.
			DeleteObject(hBitmap);
		}

		public void Dispose()
		{
			// The drag ends and its window is unlocked before the list is destroyed; the handle is
			// then zeroed, so a second Dispose leaves it alone.
			CompleteDrag();
			if (m_hIml != IntPtr.Zero){
				ImageList_Destroy(m_hIml);
				m_hIml = IntPtr.Zero;
			}
			GC.SuppressFinalize(this);
		}
	}
}

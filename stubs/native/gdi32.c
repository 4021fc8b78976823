/* Stand-in for the Windows DLL gdi32.dll, used so that the program's
   P/Invokes run under Mono on Linux. */
#include <dlfcn.h>
#include <stdint.h>
#include <stdlib.h>
#include <X11/Xlib.h>

#define LOGPIXELSX 88
#define LOGPIXELSY 90

/* Answers only the screen resolution: the X resource Xft.dpi, or 96 without it,
   which is the setting Mono's System.Drawing reads for Graphics.DpiX/DpiY; so
   the two agree, as both follow the one display setting on Windows. */
int GetDeviceCaps(intptr_t hdc, int index)
{
	static int dpi;

	if (index != LOGPIXELSX && index != LOGPIXELSY)
		return 0;
	if (!dpi) {
		Display *d = XOpenDisplay(NULL);
		if (d) {
			char *value = XGetDefault(d, "Xft", "dpi");
			if (value)
				dpi = (int)(atof(value) + 0.5);
			XCloseDisplay(d);
		}
		if (dpi <= 0)
			dpi = 96;
	}
	return dpi;
}

/* Frees a bitmap handle that Bitmap.GetHbitmap made: under Mono it is a
   libgdiplus bitmap of its own, as on Windows it is a GDI bitmap. */
int DeleteObject(intptr_t object)
{
	static int (*dispose)(void *);

	if (!dispose) {
		void *gdiplus = dlopen("libgdiplus.so.0", RTLD_LAZY);
		if (gdiplus)
			dispose = (int (*)(void *))dlsym(gdiplus, "GdipDisposeImage");
	}
	return object && dispose && dispose((void *)object) == 0;
}

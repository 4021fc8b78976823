/* Stand-in for the Windows DLL gdi32.dll, used so that the program's
   P/Invokes run under Mono on Linux. */
#include <stdint.h>
#include <X11/Xlib.h>

#define LOGPIXELSX 88
#define LOGPIXELSY 90

static int per_inch(int px, int mm)
{
	return mm > 0 ? (int)(px * 25.4 / mm + 0.5) : 0;
}

/* Answers only the screen resolution, from the X display (96 if unknown). */
int GetDeviceCaps(intptr_t hdc, int index)
{
	static int dpi_x, dpi_y;

	if (index != LOGPIXELSX && index != LOGPIXELSY)
		return 0;
	if (!dpi_x) {
		Display *d = XOpenDisplay(NULL);
		if (d) {
			int s = DefaultScreen(d);
			dpi_x = per_inch(DisplayWidth(d, s), DisplayWidthMM(d, s));
			dpi_y = per_inch(DisplayHeight(d, s), DisplayHeightMM(d, s));
			XCloseDisplay(d);
		}
		if (!dpi_x)
			dpi_x = 96;
		if (!dpi_y)
			dpi_y = 96;
	}
	return index == LOGPIXELSX ? dpi_x : dpi_y;
}

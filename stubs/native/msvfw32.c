/* Stand-in for the Windows DLL msvfw32.dll, used so that the program's
   P/Invokes run under Mono on Linux. There is no video renderer: the MCI
   video window is a plain black X child window of the parent, filling it. */
#include <pthread.h>
#include "xwin.h"

static Display *dpy;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* Returns a window inside another, both black, as Mono's handles are (a
   client window inside a "whole" one), so that user32's ShowWindow and
   SetParent treat it like a control's. The windows live as long as their
   parent (or this library's connection). dwStyle is a DWORD, as in Windows. */
intptr_t MCIWndCreate(intptr_t parent, intptr_t instance, uint32_t style, const uint16_t *file)
{
	XWindowAttributes a;
	XEvent ev;
	Window whole, w = 0;

	pthread_mutex_lock(&lock);
	if (parent && (dpy || (dpy = xwin_open()))) {
		while (XPending(dpy))  /* messages sent to our windows: nothing reads them */
			XNextEvent(dpy, &ev);
		xwin_error = 0;
		if (XGetWindowAttributes(dpy, parent, &a) && !xwin_error) {
			whole = XCreateSimpleWindow(dpy, parent, 0, 0, a.width, a.height, 0, 0,
				BlackPixelOfScreen(a.screen));
			w = XCreateSimpleWindow(dpy, whole, 0, 0, a.width, a.height, 0, 0,
				BlackPixelOfScreen(a.screen));
			XMapWindow(dpy, w);
			XMapWindow(dpy, whole);
			XSync(dpy, False);
			if (xwin_error)
				w = 0;
		}
	}
	pthread_mutex_unlock(&lock);
	return w;
}

/* Shared by the stand-ins that talk to Mono's X11 windows: X connections of
   their own whose X errors (a bad handle) are ignored, and posting a window
   message the way Mono does. Each library gets its own copy. */
#include <stdint.h>
#include <X11/Xlib.h>

static Display *xwin_own[4];
static XErrorHandler xwin_prev;
static int xwin_error;

/* Errors on our own connections are noted in xwin_error; the others go on to
   the handler that was there before (Mono's). */
static int xwin_on_error(Display *d, XErrorEvent *e)
{
	int i;

	for (i = 0; i < 4; i++)
		if (xwin_own[i] == d) {
			xwin_error = e->error_code;
			return 0;
		}
	return xwin_prev ? xwin_prev(d, e) : 0;
}

/* Opens a connection of the library's own (at most 4). */
static inline Display *xwin_open(void)
{
	static int installed;
	Display *d;
	int i;

	for (i = 0; i < 4 && xwin_own[i]; i++)
		;
	if (i == 4 || !(d = XOpenDisplay(NULL)))
		return NULL;
	xwin_own[i] = d;
	if (!installed) {
		installed = 1;
		xwin_prev = XSetErrorHandler(xwin_on_error);
	}
	return d;
}

/* Mono posts a message to a window as a _SWF_PostMessageAtom ClientMessage
   holding {hwnd, msg, wParam, lParam}; its event loop hands it to WndProc. */
static inline void xwin_post(Display *d, intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
	XEvent ev = {0};

	ev.xclient.type = ClientMessage;
	ev.xclient.window = hwnd;
	ev.xclient.message_type = XInternAtom(d, "_SWF_PostMessageAtom", False);
	ev.xclient.format = 32;
	ev.xclient.data.l[0] = hwnd;
	ev.xclient.data.l[1] = msg;
	ev.xclient.data.l[2] = wparam;
	ev.xclient.data.l[3] = lparam;
	XSendEvent(d, hwnd, False, NoEventMask, &ev);
}

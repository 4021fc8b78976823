/* Stand-in for the Windows DLL user32.dll, used so that the program's
   P/Invokes run under Mono on Linux. Mono's X11 WinForms driver gives each
   Control two X windows: a "whole" window and, inside it, a "client" window,
   and Control.Handle is the client window. */
#include <stdint.h>
#include <X11/Xlib.h>

typedef struct { int x, y; } POINT;

static Display *dpy;
static XErrorHandler old_handler;

static int ignore_error(Display *d, XErrorEvent *e)
{
	return 0;
}

/* Opens the connection once and ignores X errors (a bad handle) until end(). */
static Display *begin(void)
{
	if (!dpy)
		dpy = XOpenDisplay(NULL);
	if (dpy)
		old_handler = XSetErrorHandler(ignore_error);
	return dpy;
}

static void end(void)
{
	XSync(dpy, False);
	XSetErrorHandler(old_handler);
}

static Window parent_of(Window w)
{
	Window root, parent = 0, *children = NULL;
	unsigned int n;

	if (!XQueryTree(dpy, w, &root, &parent, &children, &n))
		return 0;
	if (children)
		XFree(children);
	return parent;
}

/* Mono's whole window around a handle: its X parent, unless that is the root. */
static Window whole_of(Window w)
{
	Window parent = parent_of(w);

	return parent && parent != DefaultRootWindow(dpy) ? parent : w;
}

/* Moves the child's whole window into the new parent's client window (its
   Handle) at (0,0); returns the previous parent. As on Windows, this does not
   change whether the child is shown. */
intptr_t SetParent(intptr_t child, intptr_t new_parent)
{
	Window whole, old;

	if (!child || !begin())
		return 0;
	whole = whole_of(child);
	old = parent_of(whole);
	if (old && new_parent != 0 && new_parent != 1)
		XReparentWindow(dpy, whole, new_parent, 0, 0);
	end();
	return old;
}

/* Posts the message the way Mono does: a _SWF_PostMessageAtom ClientMessage. */
static void post(intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
	XEvent ev = {0};

	if (!hwnd || !begin())
		return;
	ev.xclient.type = ClientMessage;
	ev.xclient.window = hwnd;
	ev.xclient.message_type = XInternAtom(dpy, "_SWF_PostMessageAtom", False);
	ev.xclient.format = 32;
	ev.xclient.data.l[0] = hwnd;
	ev.xclient.data.l[1] = msg;
	ev.xclient.data.l[2] = wparam;
	ev.xclient.data.l[3] = lparam;
	XSendEvent(dpy, hwnd, False, NoEventMask, &ev);
	end();
}

intptr_t SendMessage(intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
	post(hwnd, msg, wparam, lparam);
	return 0;
}

int PostMessage(intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
	post(hwnd, msg, wparam, lparam);
	return 1;
}

intptr_t GetDesktopWindow(void)
{
	intptr_t root;

	if (!begin())
		return 0;
	root = DefaultRootWindow(dpy);
	end();
	return root;
}

intptr_t GetWindowDC(intptr_t hwnd)
{
	return hwnd ? hwnd : 1;
}

int ReleaseDC(intptr_t hwnd, intptr_t hdc)
{
	return 1;
}

/* Mono draws its scroll bars as managed controls: there is none to read. */
int GetScrollInfo(intptr_t hwnd, int bar, int *si)
{
	return 0;
}

/* Shows or hides the whole window, so that nothing of the control stays. */
int ShowWindow(intptr_t hwnd, int cmd)
{
	if (!hwnd || !begin())
		return 1;
	if (cmd == 0)
		XUnmapWindow(dpy, whole_of(hwnd));
	else
		XMapWindow(dpy, whole_of(hwnd));
	end();
	return 1;
}

int ClientToScreen(intptr_t hwnd, POINT *pt)
{
	Window child;
	int x = 0, y = 0;

	if (!hwnd || !pt || !begin())
		return 0;
	if (XTranslateCoordinates(dpy, hwnd, DefaultRootWindow(dpy), 0, 0, &x, &y, &child)) {
		pt->x += x;
		pt->y += y;
	}
	end();
	return 1;
}

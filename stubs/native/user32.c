/* Stand-in for the Windows DLL user32.dll, used so that the program's
   P/Invokes run under Mono on Linux. Mono's X11 WinForms driver gives each
   Control two X windows: a "whole" window and, inside it, a "client" window,
   and Control.Handle is the client window. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <poll.h>
#include <pthread.h>
#include <sys/mman.h>
#include <time.h>
#include <X11/keysym.h>
#include "xwin.h"

typedef struct { int x, y; } POINT;

static Display *dpy;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* Opens the connection once; X errors on it (a bad handle) are ignored.
   Calls are serialized until end(). */
static Display *begin(void)
{
	pthread_mutex_lock(&lock);
	if (!dpy)
		dpy = xwin_open();
	if (!dpy)
		pthread_mutex_unlock(&lock);
	return dpy;
}

static void end(void)
{
	XSync(dpy, False);
	pthread_mutex_unlock(&lock);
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
	if (!hwnd || !begin())
		return;
	xwin_post(dpy, hwnd, msg, wparam, lparam);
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

/* The low-level keyboard hook (WH_KEYBOARD_LL), for the Tab key only. A thread
   with a connection of its own grabs Tab (alone and with Shift, Lock, NumLock)
   on the root window, so every Tab press comes to it and to no other client;
   the grab freezes the keyboard until the press is dealt with, so that keys
   typed after Tab reach the control the procedure moved the focus to.
   For a press the procedure runs on the UI thread of the Mono control that has
   the keyboard, as Windows runs it on the thread that set the hook: a
   short-lived thread attaches to Mono and wraps the call as Control.BeginInvoke
   does, through Mono's embedding API, and the call goes to Mono as an X11
   ClientMessage, so that Mono runs it after the events that came before the
   Tab (Shift pressed, keys typed). Outside a Mono control, that thread calls
   the procedure itself. If the procedure returns 0, or has not returned within
   a second (as Windows gives up on a slow hook), the press and then its
   release are sent on (XSendEvent) to the window that has the keyboard, and
   Mono hands them to its focused control as usual; else both are swallowed.
   Releases are not shown to the procedure. Other keys that come while Tab is
   down (the grab holds the keyboard) are sent on. */
#define WH_KEYBOARD_LL 13
#define HC_ACTION 0
#define WM_KEYDOWN 0x100
#define VK_TAB 9
#define HOOK 0x4B1D  /* the handle of the one hook */

typedef struct {
	uint32_t vkCode, scanCode, flags, time;
	uintptr_t dwExtraInfo;
} KBDLLHOOKSTRUCT;
typedef intptr_t (*HookProc)(int code, intptr_t wparam, intptr_t lparam);

static Display *kdpy;
static HookProc volatile hook_proc;
static KBDLLHOOKSTRUCT *kb;
static KeyCode tab;

/* The call of the procedure: the n-th is wanted, started and finished when
   call_n, call_started and call_finished are n. */
static pthread_mutex_t call_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t call_done = PTHREAD_COND_INITIALIZER;
static unsigned call_n, call_started, call_finished;
static HookProc call_proc;
static intptr_t call_result;

/* Mono's embedding API, found in the running process. */
static struct {
	void *(*root_domain)(void);
	void *(*attach)(void *domain);
	void (*detach)(void *thread);
	void *(*image)(const char *name);
	void *(*corlib)(void);
	void *(*klass)(void *image, const char *ns, const char *name);
	void *(*method)(void *klass, const char *name, int params);
	void *(*invoke)(void *method, void *obj, void **params, void **exc);
	void *(*class_type)(void *klass);
	void *(*type_object)(void *domain, void *type);
	void *(*object_new)(void *domain, void *klass);
	void (*object_init)(void *obj);
	void *(*field)(void *klass, const char *name);
	void (*field_set)(void *obj, void *field, void *value);
	uint32_t (*gchandle_new)(void *obj, int pinned);
} mono;

/* The deepest window under the pointer, within the focus window unless the
   focus follows the pointer: where the X server would have sent the key. */
static Window key_target(void)
{
	Window w, root, child;
	int revert, x, y, wx, wy;
	unsigned m;

	XGetInputFocus(kdpy, &w, &revert);
	if (w == None || w == PointerRoot)
		w = DefaultRootWindow(kdpy);
	while (XQueryPointer(kdpy, w, &root, &child, &x, &y, &wx, &wy, &m) && child)
		w = child;
	return w;
}

static void forward(XEvent *ev)
{
	ev->xkey.window = key_target();
	ev->xkey.subwindow = None;
	XSendEvent(kdpy, ev->xkey.window, True,
		ev->type == KeyPress ? KeyPressMask : KeyReleaseMask, ev);
	XFlush(kdpy);
}

/* Runs the wanted call, unless it was started already or given up. */
static void run_call(void)
{
	unsigned n;
	intptr_t r;

	pthread_mutex_lock(&call_lock);
	n = call_n;
	if (call_started == n) {
		pthread_mutex_unlock(&call_lock);
		return;
	}
	call_started = n;
	pthread_mutex_unlock(&call_lock);
	r = call_proc(HC_ACTION, WM_KEYDOWN, (intptr_t)kb);
	pthread_mutex_lock(&call_lock);
	call_result = r;
	call_finished = n;
	pthread_cond_broadcast(&call_done);
	pthread_mutex_unlock(&call_lock);
}

/* Wraps run_call the way Mono's X11 driver wraps a Control.BeginInvoke:
   an AsyncMethodData whose Method is a MethodInvoker delegate for run_call
   (from Marshal.GetDelegateForFunctionPointer), under a GC handle, which a
   _SWF_AsyncAtom ClientMessage to one of Mono's windows carries. Returns the
   handle; 0 if window w is no Mono control's (Control.FromChildHandle) or this
   is not Mono. */
static uint32_t async_call(Window w)
{
	static const char *names[] = { "mono_get_root_domain", "mono_thread_attach",
		"mono_thread_detach", "mono_image_loaded", "mono_get_corlib",
		"mono_class_from_name", "mono_class_get_method_from_name",
		"mono_runtime_invoke", "mono_class_get_type", "mono_type_get_object",
		"mono_object_new", "mono_runtime_object_init", "mono_class_get_field_from_name",
		"mono_field_set_value", "mono_gchandle_new" };
	static void *from_child, *for_pointer, *invoker, *data_class, *method_field;
	void **f = (void **)&mono, *domain, *thread, *swf, *ctl, *del, *data, *exc = NULL, *args[2];
	void (*fn)(void) = run_call;
	intptr_t handle = w;
	uint32_t h = 0;
	int i;

	for (i = 0; i < 15 && !mono.gchandle_new; i++)
		if (!(f[i] = dlsym(RTLD_DEFAULT, names[i])))
			return 0;
	if (!(domain = mono.root_domain()))
		return 0;
	thread = mono.attach(domain);
	if (!from_child && (swf = mono.image("System.Windows.Forms"))
			&& (invoker = mono.klass(swf, "System.Windows.Forms", "MethodInvoker"))
			&& (data_class = mono.klass(swf, "System.Windows.Forms", "AsyncMethodData"))
			&& (method_field = mono.field(data_class, "Method"))) {
		for_pointer = mono.method(mono.klass(mono.corlib(), "System.Runtime.InteropServices",
			"Marshal"), "GetDelegateForFunctionPointer", 2);
		from_child = mono.method(mono.klass(swf, "System.Windows.Forms", "Control"), "FromChildHandle", 1);
	}
	if (from_child && for_pointer) {
		args[0] = &handle;
		if ((ctl = mono.invoke(from_child, NULL, args, &exc)) && !exc) {
			args[0] = &fn;
			args[1] = mono.type_object(domain, mono.class_type(invoker));
			if ((del = mono.invoke(for_pointer, NULL, args, &exc)) && !exc
					&& (data = mono.object_new(domain, data_class))) {
				mono.object_init(data);
				mono.field_set(data, method_field, del);
				h = mono.gchandle_new(data, 0);
			}
		}
	}
	mono.detach(thread);
	return h;
}

static void *prepare_call(void *target)
{
	uint32_t h = async_call((Window)target);

	if (!h)
		run_call();  /* here: Mono attaches this thread for the call */
	return (void *)(uintptr_t)h;
}

static void on_tab(XEvent *ev)
{
	static int swallowed;  /* the press was swallowed, and so is its release */
	struct timespec t;
	pthread_t th;
	void *h = NULL;
	unsigned n;
	Window w;

	if (ev->type == KeyPress) {
		swallowed = 0;
		pthread_mutex_lock(&call_lock);
		if ((call_proc = hook_proc)) {
			n = ++call_n;
			kb->vkCode = VK_TAB;
			kb->scanCode = ev->xkey.keycode - 8;
			kb->flags = 0;
			kb->time = ev->xkey.time;
			kb->dwExtraInfo = 0;
			pthread_mutex_unlock(&call_lock);
			w = key_target();
			if (pthread_create(&th, NULL, prepare_call, (void *)w) == 0
					&& pthread_join(th, &h) == 0 && h) {
				XEvent m = { .xclient = { .type = ClientMessage, .window = w, .format = 32,
					.message_type = XInternAtom(kdpy, "_SWF_AsyncAtom", False) } };
				m.xclient.data.l[0] = (uintptr_t)h;
				XSendEvent(kdpy, w, False, NoEventMask, &m);
				XFlush(kdpy);
			}
			clock_gettime(CLOCK_REALTIME, &t);
			t.tv_sec += 1;
			pthread_mutex_lock(&call_lock);
			while (call_finished != n && pthread_cond_timedwait(&call_done, &call_lock, &t) == 0)
				;
			if (call_finished == n)
				swallowed = call_result != 0;
			else
				call_started = n;  /* given up */
		}
		pthread_mutex_unlock(&call_lock);
	}
	if (!swallowed)
		forward(ev);
	if (ev->type == KeyPress)  /* the keys typed meanwhile now go to the new focus */
		XAllowEvents(kdpy, AsyncKeyboard, CurrentTime);
}

static void *hook_loop(void *arg)
{
	struct pollfd p = { ConnectionNumber(kdpy), POLLIN, 0 };
	XEvent ev;

	for (;;) {
		while (XPending(kdpy)) {
			XNextEvent(kdpy, &ev);
			if (ev.type == KeyPress || ev.type == KeyRelease) {
				if (ev.xkey.keycode == tab)
					on_tab(&ev);
				else
					forward(&ev);
			}
		}
		poll(&p, 1, 50);  /* also wakes for events another thread's XSync read in */
	}
	return NULL;
}

/* Grabs or lets go of Tab with each mix of Shift, Lock and NumLock; returns
   0 if Tab alone is grabbed by another client already. */
static int grab(int on)
{
	Window root = DefaultRootWindow(kdpy);
	int i, ok = 1;

	for (i = 7; i >= 0; i--) {
		unsigned m = (i & 1 ? ShiftMask : 0) | (i & 2 ? LockMask : 0) | (i & 4 ? Mod2Mask : 0);
		xwin_error = 0;
		if (on)
			XGrabKey(kdpy, tab, m, root, False, GrabModeAsync, GrabModeSync);
		else
			XUngrabKey(kdpy, tab, m, root);
		XSync(kdpy, False);
		if (!m)
			ok = xwin_error != BadAccess;
	}
	return ok;
}

/* Starts the hook thread once; the hook struct is put in the low 2 GB since
   callers read lParam with IntPtr.ToInt32(). */
static int start(void)
{
	static int state;  /* 1 running, -1 failed */
	pthread_t t;

	if (state)
		return state > 0;
	state = -1;
	XInitThreads();
	kb = mmap(NULL, sizeof *kb, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS | MAP_32BIT, -1, 0);
	if (kb == MAP_FAILED || !(kdpy = xwin_open()) || !(tab = XKeysymToKeycode(kdpy, XK_Tab)))
		return 0;
	if (pthread_create(&t, NULL, hook_loop, NULL))
		return 0;
	state = 1;
	return 1;
}

/* One hook at a time: a second call replaces the procedure. */
intptr_t SetWindowsHookEx(int id, HookProc proc, intptr_t instance, int thread)
{
	intptr_t h = 0;

	if (id != WH_KEYBOARD_LL || !proc)
		return 0;
	pthread_mutex_lock(&lock);
	if (start() && (hook_proc || grab(1))) {
		hook_proc = proc;
		h = HOOK;
	}
	pthread_mutex_unlock(&lock);
	return h;
}

int UnhookWindowsHookEx(intptr_t hook)
{
	int r = 0;

	pthread_mutex_lock(&lock);
	if (hook == HOOK && hook_proc) {
		hook_proc = NULL;
		grab(0);
		r = 1;
	}
	pthread_mutex_unlock(&lock);
	return r;
}

intptr_t CallNextHookEx(intptr_t hook, int code, intptr_t wparam, intptr_t lparam)
{
	return 0;
}

static KeySym vk_keysym(int vk, int right)
{
	if (vk >= '0' && vk <= '9')
		return XK_0 + vk - '0';
	if (vk >= 'A' && vk <= 'Z')
		return XK_a + vk - 'A';
	if (vk >= 0x70 && vk <= 0x7B)
		return XK_F1 + vk - 0x70;
	switch (vk) {
	case 0x08: return XK_BackSpace;
	case 0x09: return XK_Tab;
	case 0x0D: return XK_Return;
	case 0x10: return right ? XK_Shift_R : XK_Shift_L;
	case 0x11: return right ? XK_Control_R : XK_Control_L;
	case 0x12: return right ? XK_Alt_R : XK_Alt_L;
	case 0x1B: return XK_Escape;
	case 0x20: return XK_space;
	case 0x25: return XK_Left;
	case 0x26: return XK_Up;
	case 0x27: return XK_Right;
	case 0x28: return XK_Down;
	case 0x2E: return XK_Delete;
	case 0xA0: case 0xA1: return vk & 1 ? XK_Shift_R : XK_Shift_L;
	case 0xA2: case 0xA3: return vk & 1 ? XK_Control_R : XK_Control_L;
	case 0xA4: case 0xA5: return vk & 1 ? XK_Alt_R : XK_Alt_L;
	}
	return NoSymbol;
}

/* High bit set while the key is down, from the X server's keymap. */
short GetAsyncKeyState(int vk)
{
	char keys[32];
	KeyCode c;
	int i, down = 0;

	if (!begin())
		return 0;
	XQueryKeymap(dpy, keys);
	for (i = 0; i < 2; i++)
		if ((c = XKeysymToKeycode(dpy, vk_keysym(vk, i))) && keys[c / 8] & 1 << c % 8)
			down = 1;
	end();
	return down ? (short)0x8000 : 0;
}

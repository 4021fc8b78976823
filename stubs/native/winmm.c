/* Stand-in for the Windows DLL winmm.dll, used so that the program's
   P/Invokes run under Mono on Linux: an interpreter of the MCI command
   strings the program sends. There is no audio device and no sound: an open
   "device" reads the media file's length from its header (WAV, Sun .au, AVI)
   and keeps time like a player, and "play ... notify" posts MM_MCINOTIFY to
   the callback window when the length has elapsed. Mono looks the functions
   up by their plain names and passes CharSet.Auto strings as UTF-8. */
#include <ctype.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>
#include "xwin.h"

#define MM_MCINOTIFY 0x3B9
#define MCI_NOTIFY_SUCCESSFUL 1
#define MAXDEV 32
#define MAXTOK 16

enum {
	UNRECOGNIZED_KEYWORD = 259, UNRECOGNIZED_COMMAND = 261, INVALID_DEVICE_NAME = 263,
	OUT_OF_MEMORY = 264, MISSING_PARAMETER = 273, FILE_NOT_FOUND = 275, OUTOFRANGE = 282,
	DUPLICATE_ALIAS = 289, BAD_TIME_FORMAT = 293, NO_CLOSING_QUOTE = 294, INVALID_FILE = 296,
	BAD_INTEGER = 270, WAVE_INPUTSUNSUITABLE = 328
};

static const struct { int code; const char *text; } errors[] = {
	{UNRECOGNIZED_KEYWORD, "The driver cannot recognize the specified command parameter."},
	{UNRECOGNIZED_COMMAND, "Unknown command."},
	{INVALID_DEVICE_NAME, "The specified device is not open or is not recognized by MCI."},
	{OUT_OF_MEMORY, "Not enough memory for the requested operation."},
	{MISSING_PARAMETER, "The specified command requires a parameter. Please supply one."},
	{FILE_NOT_FOUND, "Cannot find the specified file. Make sure the path and filename are correct."},
	{OUTOFRANGE, "The specified parameter is out of range for the specified command."},
	{DUPLICATE_ALIAS, "The specified alias is already being used in this application."},
	{BAD_TIME_FORMAT, "The specified MCI time format is invalid."},
	{NO_CLOSING_QUOTE, "A closing quotation mark is missing."},
	{INVALID_FILE, "The specified file cannot be played on the specified MCI device. "
		"The file may be corrupt, or not in the correct format."},
	{BAD_INTEGER, "The specified integer is invalid for this command."},
	{WAVE_INPUTSUNSUITABLE, "No wave device that can record files in the current format is installed."},
};

typedef struct {
	int id;               /* 0: slot free */
	char alias[64];
	int video;            /* an AVI file */
	long length, volume;  /* ms; 0..1000 */
	long pos, end;        /* where it stopped; where play stops (ms) */
	long long start;      /* while playing: the clock (ms) at position 0 */
	int playing;
	unsigned notify;      /* the pending notify's number, 0 if none */
	intptr_t hwnd;        /* its callback window */
} Device;

static Device devs[MAXDEV];
static int next_id = 1;
static unsigned notifies;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t changed;
static pthread_mutex_t post_lock = PTHREAD_MUTEX_INITIALIZER;
static Display *xdpy;

__attribute__((constructor)) static void init(void)
{
	pthread_condattr_t a;

	pthread_condattr_init(&a);
	pthread_condattr_setclock(&a, CLOCK_MONOTONIC);
	pthread_cond_init(&changed, &a);
}

static long long now_ms(void)
{
	struct timespec t;

	clock_gettime(CLOCK_MONOTONIC, &t);
	return t.tv_sec * 1000LL + t.tv_nsec / 1000000;
}

/* Waits on `changed` (lock held) at most until the clock reads `until` ms. */
static void wait_until(long long until)
{
	struct timespec t = { until / 1000, until % 1000 * 1000000 };

	pthread_cond_timedwait(&changed, &lock, &t);
}

static uint32_t le32(const unsigned char *p)
{
	return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24;
}

static uint32_t be32(const unsigned char *p)
{
	return (uint32_t)p[0] << 24 | p[1] << 16 | p[2] << 8 | p[3];
}

/* Length in ms from the file's header; -1 if not a WAV, .au or AVI file. */
static long media_length(FILE *f, int *video)
{
	static const int au_bytes[] = {0, 1, 1, 2, 3, 4, 4, 8};
	unsigned char h[24], c[8], b[20];
	long long size, pos, len, rate = 0;

	fseek(f, 0, SEEK_END);
	size = ftell(f);
	rewind(f);
	if (fread(h, 1, 24, f) != 24)
		return -1;
	if (!memcmp(h, ".snd", 4)) {  /* offset, size, encoding, rate, channels */
		uint32_t enc = be32(h + 12), n = enc < 8 ? au_bytes[enc] : enc == 27 ? 1 : 0;
		len = be32(h + 8);
		if (len == 0xffffffff || be32(h + 4) + len > size)
			len = size - be32(h + 4);
		rate = (long long)be32(h + 16) * be32(h + 20) * n;
		return rate > 0 && len >= 0 ? len * 1000 / rate : -1;
	}
	if (memcmp(h, "RIFF", 4) || (memcmp(h + 8, "WAVE", 4) && memcmp(h + 8, "AVI ", 4)))
		return -1;
	*video = !memcmp(h + 8, "AVI ", 4);
	for (pos = 12; pos + 8 <= size; pos += 8 + len + (len & 1)) {
		fseek(f, pos, SEEK_SET);
		if (fread(c, 1, 8, f) != 8)
			break;
		len = le32(c + 4);
		if (!memcmp(c, "LIST", 4) && fread(b, 1, 4, f) == 4 && !memcmp(b, "hdrl", 4))
			len = 4;  /* step into the AVI header list */
		else if (!memcmp(c, "fmt ", 4) && fread(b, 1, 16, f) == 16)
			rate = le32(b + 8);  /* bytes per second */
		else if (!memcmp(c, "data", 4) && rate > 0)
			return (len < size - pos - 8 ? len : size - pos - 8) * 1000 / rate;
		else if (!memcmp(c, "avih", 4) && fread(b, 1, 20, f) == 20)
			return (long long)le32(b) * le32(b + 16) / 1000;  /* us per frame * frames */
	}
	return -1;
}

static Device *find(const char *alias)
{
	int i;

	for (i = 0; i < MAXDEV; i++)
		if (devs[i].id && !strcasecmp(devs[i].alias, alias))
			return &devs[i];
	return NULL;
}

static long position(Device *d)
{
	long long t;

	if (!d->playing)
		return d->pos;
	t = now_ms() - d->start;
	return t < d->end ? t : d->end;
}

/* Stops play where it is and drops a pending notify (lock held). */
static void halt(Device *d)
{
	d->pos = position(d);
	d->playing = 0;
	d->notify = 0;
	pthread_cond_broadcast(&changed);
}

typedef struct { Device *d; unsigned n; } Notify;

/* Posts MM_MCINOTIFY when play reaches its end, unless the notify is dropped. */
static void *notifier(void *arg)
{
	Notify *a = arg;
	Device *d = a->d;
	intptr_t hwnd = 0;
	int id = 0;

	pthread_mutex_lock(&lock);
	while (d->notify == a->n && now_ms() < d->start + d->end)
		wait_until(d->start + d->end);
	if (d->notify == a->n) {
		d->pos = d->end;
		d->playing = d->notify = 0;
		hwnd = d->hwnd;
		id = d->id;
	}
	pthread_mutex_unlock(&lock);
	free(a);
	if (hwnd) {
		pthread_mutex_lock(&post_lock);
		if (xdpy || (xdpy = xwin_open())) {
			xwin_post(xdpy, hwnd, MM_MCINOTIFY, MCI_NOTIFY_SUCCESSFUL, id);
			XSync(xdpy, False);
		}
		pthread_mutex_unlock(&post_lock);
	}
	return NULL;
}

/* Splits the command into words; a word may be "quoted". Returns the count. */
static int split(char *s, char **tok)
{
	int n = 0;

	for (;;) {
		while (isspace((unsigned char)*s))
			s++;
		if (!*s || n == MAXTOK)
			return n;
		if (*s == '"') {
			tok[n++] = ++s;
			if (!(s = strchr(s, '"')))
				return -1;
		} else {
			tok[n++] = s;
			while (*s && !isspace((unsigned char)*s))
				s++;
		}
		if (*s)
			*s++ = 0;
	}
}

/* Reads the word after keyword `key` (e.g. "alias"), or NULL. */
static const char *value(char **tok, int n, int from, const char *key)
{
	int i;

	for (i = from; i < n - 1; i++)
		if (!strcasecmp(tok[i], key))
			return tok[i + 1];
	return NULL;
}

static int has(char **tok, int n, int from, const char *word)
{
	int i;

	for (i = from; i < n; i++)
		if (!strcasecmp(tok[i], word))
			return 1;
	return 0;
}

static int number(const char *s, long *v)
{
	char *e;
	double d = s ? strtod(s, &e) : 0;

	if (!s || e == s || *e)
		return 0;
	*v = (long)d;
	return 1;
}

static int open_device(char **tok, int n, char *reply)
{
	const char *alias = value(tok, n, 2, "alias"), *type = value(tok, n, 2, "type");
	Device *d = NULL;
	FILE *f;
	long len;
	int i, video = 0;

	if (n < 2)
		return MISSING_PARAMETER;
	if (!strcasecmp(tok[1], "new"))  /* recording: there is no wave input */
		return type && !strcasecmp(type, "waveaudio") ? WAVE_INPUTSUNSUITABLE : INVALID_FILE;
	if (!alias)
		alias = tok[1];
	if (strlen(alias) >= sizeof d->alias)
		return OUTOFRANGE;
	if (find(alias))
		return DUPLICATE_ALIAS;
	for (i = 0; i < MAXDEV && !d; i++)
		if (!devs[i].id)
			d = &devs[i];
	if (!d)
		return OUT_OF_MEMORY;
	if (!(f = fopen(tok[1], "rb")))
		return FILE_NOT_FOUND;
	len = media_length(f, &video);
	fclose(f);
	if (len < 0)
		return INVALID_FILE;
	memset(d, 0, sizeof *d);
	d->id = next_id++;
	strcpy(d->alias, alias);
	d->video = video;
	d->length = d->end = len;
	d->volume = 1000;
	sprintf(reply, "%d", d->id);
	return 0;
}

static int status(Device *d, char **tok, int n, char *reply)
{
	const char *item = n > 2 ? tok[2] : "";

	if (!strcasecmp(item, "length"))
		sprintf(reply, "%ld", d->length);
	else if (!strcasecmp(item, "position"))
		sprintf(reply, "%ld", position(d));
	else if (!strcasecmp(item, "mode"))
		strcpy(reply, d->playing && position(d) < d->end ? "playing" : "stopped");
	else if (!strcasecmp(item, "volume"))
		sprintf(reply, "%ld", d->volume);
	else if (!strcasecmp(item, "ready"))
		strcpy(reply, "true");
	else if (!strcasecmp(item, "time") && has(tok, n, 3, "format"))
		strcpy(reply, "milliseconds");
	else
		return n > 2 ? UNRECOGNIZED_KEYWORD : MISSING_PARAMETER;
	return 0;
}

static int play(Device *d, char **tok, int n, intptr_t callback)
{
	long from = d->playing ? position(d) : d->pos, to = d->length;
	const char *s;
	Notify *a;
	pthread_t t;

	if (((s = value(tok, n, 2, "from")) && !number(s, &from)) || ((s = value(tok, n, 2, "to")) && !number(s, &to)))
		return BAD_INTEGER;
	if (from < 0 || to > d->length || from > to)
		return OUTOFRANGE;
	if (from == d->length && !value(tok, n, 2, "from"))
		from = 0;  /* played to the end: play again from the start */
	halt(d);
	d->start = now_ms() - from;
	d->end = to;
	d->playing = 1;
	if (has(tok, n, 2, "notify") && callback && (a = malloc(sizeof *a))) {
		a->d = d;
		a->n = d->notify = ++notifies;
		d->hwnd = callback;
		if (pthread_create(&t, NULL, notifier, a) == 0)
			pthread_detach(t);
		else
			free(a), d->notify = 0;
	}
	if (has(tok, n, 2, "wait")) {
		long long started = d->start;
		while (d->playing && d->start == started && now_ms() < d->start + d->end)
			wait_until(d->start + d->end);
	}
	return 0;
}

/* Answers for the open devices (of types digitalvideo, mpegvideo or all),
   numbered in the order they were opened. */
static int sysinfo(char **tok, int n, char *reply)
{
	int i, k, last, want, open = has(tok, n, 2, "open");
	int ours = !strcasecmp(tok[1], "all") || !strcasecmp(tok[1], "digitalvideo") || !strcasecmp(tok[1], "mpegvideo");
	Device *d = NULL;

	if (n < 3)
		return MISSING_PARAMETER;
	if (!strcasecmp(tok[2], "quantity")) {
		for (i = k = 0; i < MAXDEV; i++)
			k += ours && devs[i].id;
		sprintf(reply, "%d", open ? k : ours);
		return 0;
	}
	if (strcasecmp(tok[2], "name"))
		return UNRECOGNIZED_KEYWORD;
	if (n < 4)
		return MISSING_PARAMETER;
	if ((want = atoi(tok[3])) < 1 || !ours)
		return OUTOFRANGE;
	if (!open) {
		strcpy(reply, "mpegvideo");
		return want == 1 ? 0 : OUTOFRANGE;
	}
	for (k = last = 0; k < want; k++, last = d->id) {
		for (i = 0, d = NULL; i < MAXDEV; i++)
			if (devs[i].id > last && (!d || devs[i].id < d->id))
				d = &devs[i];
		if (!d)
			return OUTOFRANGE;
	}
	strcpy(reply, d->alias);
	return 0;
}

static int capability(Device *d, char **tok, int n, char *reply)
{
	const char *item = n > 2 ? tok[2] : "", *next = n > 3 ? tok[3] : "";

	if (!strcasecmp(item, "device") && !strcasecmp(next, "type"))
		strcpy(reply, "digitalvideo");
	else if (!strcasecmp(item, "can") || !strcasecmp(item, "has"))
		strcpy(reply, !strcasecmp(next, "play") || !strcasecmp(next, "audio")
			|| (!strcasecmp(next, "video") && d->video) ? "true" : "false");
	else
		return n > 2 ? UNRECOGNIZED_KEYWORD : MISSING_PARAMETER;
	return 0;
}

static int command(char *cmd, char *reply, intptr_t callback)
{
	char *tok[MAXTOK];
	int i, n = split(cmd, tok);
	Device *d;

	if (n < 0)
		return NO_CLOSING_QUOTE;
	if (n == 0)
		return UNRECOGNIZED_COMMAND;
	if (!strcasecmp(tok[0], "open"))
		return open_device(tok, n, reply);
	if (!strcasecmp(tok[0], "sysinfo"))
		return sysinfo(tok, n, reply);
	if (n < 2)
		return MISSING_PARAMETER;
	if (!strcasecmp(tok[0], "close") && !strcasecmp(tok[1], "all")) {
		for (i = 0; i < MAXDEV; i++)
			if (devs[i].id)
				halt(&devs[i]), devs[i].id = 0;
		return 0;
	}
	if (!(d = find(tok[1])))
		return INVALID_DEVICE_NAME;
	if (!strcasecmp(tok[0], "close")) {
		halt(d);
		d->id = 0;
	} else if (!strcasecmp(tok[0], "stop") || !strcasecmp(tok[0], "pause")) {
		halt(d);
	} else if (!strcasecmp(tok[0], "play")) {
		return play(d, tok, n, callback);
	} else if (!strcasecmp(tok[0], "status")) {
		return status(d, tok, n, reply);
	} else if (!strcasecmp(tok[0], "capability")) {
		return capability(d, tok, n, reply);
	} else if (!strcasecmp(tok[0], "set")) {
		const char *f = value(tok, n, 2, "format");
		if (!f || !has(tok, n, 2, "time"))
			return f ? UNRECOGNIZED_KEYWORD : MISSING_PARAMETER;
		return strcasecmp(f, "ms") && strcasecmp(f, "milliseconds") ? BAD_TIME_FORMAT : 0;
	} else if (!strcasecmp(tok[0], "setaudio")) {
		long v;
		if (!has(tok, n, 2, "volume"))
			return has(tok, n, 2, "on") || has(tok, n, 2, "off") ? 0 : UNRECOGNIZED_KEYWORD;
		if (!number(value(tok, n, 2, "to"), &v))
			return BAD_INTEGER;
		if (v < 0 || v > 1000)
			return OUTOFRANGE;
		d->volume = v;
	} else {
		return UNRECOGNIZED_COMMAND;
	}
	return 0;
}

/* The reply goes into the caller's buffer, cut to its size. Only the reply
   and its terminator are written. */
int mciSendString(const char *cmd, char *buffer, int size, intptr_t callback)
{
	char copy[1024], reply[128] = "";
	int r;

	if (!cmd || strlen(cmd) >= sizeof copy)
		return UNRECOGNIZED_COMMAND;
	strcpy(copy, cmd);
	pthread_mutex_lock(&lock);
	r = command(copy, reply, callback);
	pthread_mutex_unlock(&lock);
	if (r)
		reply[0] = 0;
	if (buffer && size > 0)
		snprintf(buffer, size, "%s", reply);
	return r;
}

int mciGetErrorString(int code, char *text, int size)
{
	size_t i;

	for (i = 0; i < sizeof errors / sizeof *errors; i++)
		if (errors[i].code == code) {
			if (text && size > 0)
				snprintf(text, size, "%s", errors[i].text);
			return 1;
		}
	if (text && size > 0)
		text[0] = 0;
	return 0;
}

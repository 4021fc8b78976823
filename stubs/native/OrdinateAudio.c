/* Stand-in for OrdinateAudio.dll, the speech recorder, used so that the
   program's P/Invokes run under Mono on Linux. Its microphone hears silence:
   Start waits as a recording would, with no speech ever coming, and writes
   that many seconds of silence as a Sun .au file (16-bit linear PCM, 8000 Hz,
   mono). The result codes are the ones of the C# OrdinateAudioRecorderResults:
   stopcondition 1 INIT_TIMEOUT (no speech within endpoint_inittimeoutsec),
   3 MAX_TIMEOUT (endpoint_maxtimeoutsec reached), 4 ABORTED (Stop was called),
   5 ERROR_OCCURRED (the file could not be written; error_info tells why);
   soundquality 1 SILENT. END_TIMEOUT (2) needs speech, so never comes. */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <time.h>

#define FORMAT "au:8000:16:1"  /* Sun .au, rate, bits, channels */
#define RATE 8000
#define INIT_TIMEOUT 1
#define MAX_TIMEOUT 3
#define ABORTED 4
#define ERROR_OCCURRED 5
#define SILENT 1

/* As the C# structs are laid out (sequential; strings are char *). */
typedef struct {
	const char *response_file;
	int audioheader_satid, audioheader_localcallid, audioheader_grpid, audioheader_itemid;
	double endpoint_inittimeoutsec, endpoint_endtimeoutsec, endpoint_maxtimeoutsec;
	double endpoint_speech_threshold;
	const char *audioheader_format;
	int apply_telephone_filter, soundlevel_numclipsamples;
	double soundlevel_clipthreshold;
	int soundlevel_calibrate;
} Params;

typedef struct {
	int stopcondition, soundquality, numclippedsamples;
	double maxrmslevel, snr, volumelevelbefore, volumelevelafter;
	char error_info[1000];
} Results;

#if UINTPTR_MAX > 0xffffffff
_Static_assert(sizeof(Params) == 88 && sizeof(Results) == 1048, "layout of the C# structs");
#endif

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t changed;
static int recording, stopped;
static double active_vol = 0.5, standby_vol;

__attribute__((constructor)) static void init(void)
{
	pthread_condattr_t a;

	pthread_condattr_init(&a);
	pthread_condattr_setclock(&a, CLOCK_MONOTONIC);
	pthread_cond_init(&changed, &a);
}

static double now(void)
{
	struct timespec t;

	clock_gettime(CLOCK_MONOTONIC, &t);
	return t.tv_sec + t.tv_nsec / 1e9;
}

int OrdinateAudioRecorder_GetDefaultApplyTelephoneFilter(void) { return 0; }
int OrdinateAudioRecorder_GetDefaultAutocalibrate(void) { return 0; }
double OrdinateAudioRecorder_GetDefaultClipThreshold(void) { return 0.99; }
int OrdinateAudioRecorder_GetDefaultNumClippedSamples(void) { return 10; }
double OrdinateAudioRecorder_GetDefaultSpeechThreshold(void) { return 0.02; }
int OrdinateAudioRecorder_GetMaxFormatStringLength(void) { return 32; }
double OrdinateAudioRecorder_getDefaultActiveSidetoneVol(void) { return 0.5; }
double OrdinateAudioRecorder_getDefaultStandbySidetoneVol(void) { return 0.0; }
double OrdinateAudioRecorder_getActiveSidetoneVol(void) { return active_vol; }
double OrdinateAudioRecorder_getStandbySidetoneVol(void) { return standby_vol; }
void OrdinateAudioRecorder_SetActiveSidetoneVol(double v) { active_vol = v; }
void OrdinateAudioRecorder_SetStandbySidetoneVol(double v) { standby_vol = v; }

void OrdinateAudioRecorder_GetDefaultFormat(char *format)
{
	if (format)
		strcpy(format, FORMAT);
}

void OrdinateAudioRecorder_Init(void)
{
	active_vol = 0.5;
	standby_vol = 0.0;
}

/* Ends the recording in progress; does nothing when none is. */
void OrdinateAudioRecorder_Stop(void)
{
	pthread_mutex_lock(&lock);
	if (recording) {
		stopped = 1;
		pthread_cond_broadcast(&changed);
	}
	pthread_mutex_unlock(&lock);
}

static void put32(unsigned char *p, uint32_t v)
{
	p[0] = v >> 24, p[1] = v >> 16, p[2] = v >> 8, p[3] = v;
}

/* Writes `samples` of silence; the header's note names the item. */
static int write_au(const Params *p, long samples)
{
	unsigned char h[64] = ".snd", zero[4096] = {0};
	FILE *f;
	long left = samples * 2, n;

	errno = ENOENT;
	if (!p->response_file || !*p->response_file || !(f = fopen(p->response_file, "wb")))
		return 0;
	snprintf((char *)h + 24, 40, "satid=%d call=%d grp=%d item=%d", p->audioheader_satid,
		p->audioheader_localcallid, p->audioheader_grpid, p->audioheader_itemid);
	put32(h + 4, sizeof h);
	put32(h + 8, left);
	put32(h + 12, 3);  /* 16-bit linear PCM */
	put32(h + 16, RATE);
	put32(h + 20, 1);
	fwrite(h, 1, sizeof h, f);
	for (; left > 0; left -= n)
		fwrite(zero, 1, n = left < (long)sizeof zero ? left : (long)sizeof zero, f);
	return !ferror(f) & !fclose(f);
}

/* Blocks until Stop, or no speech for endpoint_inittimeoutsec, or
   endpoint_maxtimeoutsec in all (0 or less: no limit), then writes the file. */
void OrdinateAudioRecorder_Start(Params *p, Results *r)
{
	double init = p->endpoint_inittimeoutsec, max = p->endpoint_maxtimeoutsec;
	double limit = init > 0 && (max <= 0 || init <= max) ? init : max, t0 = now(), t;
	int cond;

	pthread_mutex_lock(&lock);
	recording = 1;
	stopped = 0;
	while (!stopped && (limit <= 0 || now() - t0 < limit)) {
		t = limit > 0 ? t0 + limit : now() + 3600;
		pthread_cond_timedwait(&changed, &lock, &(struct timespec){ (time_t)t, (long)((t - (time_t)t) * 1e9) });
	}
	cond = stopped ? ABORTED : limit == init ? INIT_TIMEOUT : MAX_TIMEOUT;
	recording = 0;
	pthread_mutex_unlock(&lock);
	t = now() - t0;
	if (limit > 0 && t > limit)
		t = limit;
	memset(r, 0, sizeof *r);
	r->stopcondition = cond;
	r->soundquality = SILENT;
	if (!write_au(p, (long)(t * RATE))) {
		r->stopcondition = ERROR_OCCURRED;
		snprintf(r->error_info, sizeof r->error_info, "cannot write the response file \"%s\": %s",
			p->response_file ? p->response_file : "", strerror(errno));
	}
}

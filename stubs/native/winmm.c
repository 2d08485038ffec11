/* Stand-in for winmm.dll under Mono on Linux: the sound output calls (waveOut*) of NiVE2's WavePlayer and syreMex's
   WaveOutPlayer, and mmioStringToFOURCCA. There is no sound device: an opened "device" takes the buffers written to it,
   plays each for as long as it would last at the format's byte rate (nothing is heard), then, on its own thread, marks
   it WHDR_DONE and sends WOM_DONE to a CALLBACK_FUNCTION, as a device does. Pause, reset and close as in Windows. */
#include <ctype.h>
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define MMSYSERR_INVALHANDLE 5u
#define MMSYSERR_NOMEM 7u
#define WAVERR_BADFORMAT 32u
#define WAVERR_STILLPLAYING 33u
#define WAVERR_UNPREPARED 34u
#define WHDR_DONE 1u
#define WHDR_PREPARED 2u
#define WHDR_INQUEUE 0x10u
#define WOM_OPEN 0x3BBu
#define WOM_CLOSE 0x3BCu
#define WOM_DONE 0x3BDu
#define CALLBACK_TYPEMASK 0x70000u
#define CALLBACK_FUNCTION 0x30000u
#define WAVE_FORMAT_QUERY 1u

typedef struct { /* WAVEHDR */
	char *lpData;
	uint32_t dwBufferLength, dwBytesRecorded;
	uintptr_t dwUser;
	uint32_t dwFlags, dwLoops;
	void *lpNext;
	uintptr_t reserved;
} WAVEHDR;

typedef void (*WaveOutProc)(void *hwo, uint32_t msg, uintptr_t instance, uintptr_t param1, uintptr_t param2);

/* A buffer in the device: its header and data pointer (the data pointer tells a header again, see done()). */
typedef struct Node { WAVEHDR *h; char *data; double left; struct Node *next; } Node;

typedef struct {
	pthread_mutex_t m;
	pthread_cond_t c;
	pthread_t thread;
	double bytesPerSec;
	WaveOutProc callback;
	uintptr_t instance;
	Node *queue;
	int paused, closing;
} Device;

static double now(void)
{
	struct timespec t;
	clock_gettime(CLOCK_MONOTONIC, &t);
	return t.tv_sec + t.tv_nsec / 1e9;
}

static void notify(Device *d, uint32_t msg, uintptr_t param)
{
	if (d->callback != NULL) d->callback(d, msg, d->instance, param, 0);
}

/* Marks a buffer done and tells the callback; called with the lock held, which the callback does not get. A header in
   managed memory may have been moved by the GC since it was written: it is marked only where it still holds its data. */
static void done(Device *d, Node *n)
{
	if (n->h->lpData == n->data) n->h->dwFlags = (n->h->dwFlags & ~WHDR_INQUEUE) | WHDR_DONE;
	pthread_mutex_unlock(&d->m);
	notify(d, WOM_DONE, (uintptr_t)n->h);
	pthread_mutex_lock(&d->m);
	free(n);
}

static Node *queued(Device *d, const WAVEHDR *h)
{
	Node *n = d->queue;
	while (n != NULL && n->data != h->lpData) n = n->next;
	return n;
}

/* The device: plays the first buffer of the queue for the time it has left, unless paused. */
static void *play(void *arg)
{
	Device *d = arg;
	pthread_mutex_lock(&d->m);
	while (!d->closing) {
		Node *n = d->queue;
		if (n == NULL || d->paused) {
			pthread_cond_wait(&d->c, &d->m);
		} else {
			double start = now(), end = start + n->left;
			struct timespec until = { (time_t)end, (long)((end - (time_t)end) * 1e9) };
			int r = pthread_cond_timedwait(&d->c, &d->m, &until);
			if (d->queue != n) continue; /* reset */
			n->left -= now() - start;
			if (r == ETIMEDOUT || n->left <= 0) {
				d->queue = n->next;
				done(d, n);
			}
		}
	}
	pthread_mutex_unlock(&d->m);
	return NULL;
}

uint32_t waveOutOpen(Device **phwo, uint32_t deviceId, const uint8_t *format, void *callback, uintptr_t instance, uint32_t flags)
{
	uint32_t avgBytesPerSec;
	Device *d;
	pthread_condattr_t attr;
	(void)deviceId;
	memcpy(&avgBytesPerSec, format + 8, 4); /* WAVEFORMATEX.nAvgBytesPerSec */
	if (avgBytesPerSec == 0) return WAVERR_BADFORMAT;
	if (flags & WAVE_FORMAT_QUERY) return 0;
	if ((d = calloc(1, sizeof *d)) == NULL) return MMSYSERR_NOMEM;
	d->bytesPerSec = avgBytesPerSec;
	d->callback = (flags & CALLBACK_TYPEMASK) == CALLBACK_FUNCTION ? (WaveOutProc)callback : NULL;
	d->instance = instance;
	pthread_mutex_init(&d->m, NULL);
	pthread_condattr_init(&attr);
	pthread_condattr_setclock(&attr, CLOCK_MONOTONIC);
	pthread_cond_init(&d->c, &attr);
	pthread_condattr_destroy(&attr);
	if (pthread_create(&d->thread, NULL, play, d) != 0) { free(d); return MMSYSERR_NOMEM; }
	*phwo = d;
	notify(d, WOM_OPEN, 0);
	return 0;
}

uint32_t waveOutPrepareHeader(Device *d, WAVEHDR *h, uint32_t size)
{
	(void)size;
	if (d == NULL) return MMSYSERR_INVALHANDLE;
	h->dwFlags |= WHDR_PREPARED;
	return 0;
}

uint32_t waveOutUnprepareHeader(Device *d, WAVEHDR *h, uint32_t size)
{
	uint32_t r = 0;
	(void)size;
	if (d == NULL) return MMSYSERR_INVALHANDLE;
	pthread_mutex_lock(&d->m);
	if (queued(d, h)) r = WAVERR_STILLPLAYING;
	else h->dwFlags &= ~WHDR_PREPARED;
	pthread_mutex_unlock(&d->m);
	return r;
}

uint32_t waveOutWrite(Device *d, WAVEHDR *h, uint32_t size)
{
	Node *n, **end;
	(void)size;
	if (d == NULL) return MMSYSERR_INVALHANDLE;
	if (!(h->dwFlags & WHDR_PREPARED)) return WAVERR_UNPREPARED;
	pthread_mutex_lock(&d->m);
	if (queued(d, h)) { pthread_mutex_unlock(&d->m); return WAVERR_STILLPLAYING; }
	if ((n = calloc(1, sizeof *n)) == NULL) { pthread_mutex_unlock(&d->m); return MMSYSERR_NOMEM; }
	n->h = h;
	n->data = h->lpData;
	n->left = h->dwBufferLength / d->bytesPerSec;
	h->dwFlags = (h->dwFlags & ~WHDR_DONE) | WHDR_INQUEUE;
	for (end = &d->queue; *end != NULL; end = &(*end)->next) {}
	*end = n;
	pthread_cond_signal(&d->c);
	pthread_mutex_unlock(&d->m);
	return 0;
}

uint32_t waveOutPause(Device *d)
{
	if (d == NULL) return MMSYSERR_INVALHANDLE;
	pthread_mutex_lock(&d->m);
	d->paused = 1;
	pthread_cond_signal(&d->c);
	pthread_mutex_unlock(&d->m);
	return 0;
}

/* Stops: every buffer still queued is done now, and the device is no longer paused. */
uint32_t waveOutReset(Device *d)
{
	if (d == NULL) return MMSYSERR_INVALHANDLE;
	pthread_mutex_lock(&d->m);
	while (d->queue != NULL) {
		Node *n = d->queue;
		d->queue = n->next;
		done(d, n);
	}
	d->paused = 0;
	pthread_cond_signal(&d->c);
	pthread_mutex_unlock(&d->m);
	return 0;
}

uint32_t waveOutClose(Device *d)
{
	if (d == NULL) return MMSYSERR_INVALHANDLE;
	pthread_mutex_lock(&d->m);
	if (d->queue != NULL) { pthread_mutex_unlock(&d->m); return WAVERR_STILLPLAYING; }
	d->closing = 1;
	pthread_cond_signal(&d->c);
	pthread_mutex_unlock(&d->m);
	pthread_join(d->thread, NULL);
	notify(d, WOM_CLOSE, 0);
	pthread_cond_destroy(&d->c);
	pthread_mutex_destroy(&d->m);
	free(d);
	return 0;
}

/* The first four characters (padded with blanks) as a FOURCC; MMIO_TOUPPER (0x10) makes them upper case. */
uint32_t mmioStringToFOURCCA(const char *s, uint32_t flags)
{
	uint32_t fcc = 0;
	for (int i = 0; i < 4; i++) {
		unsigned char ch = *s ? (unsigned char)*s++ : ' ';
		fcc |= (uint32_t)((flags & 0x10) ? toupper(ch) : ch) << (8 * i);
	}
	return fcc;
}

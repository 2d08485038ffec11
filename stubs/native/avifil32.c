/* Stand-in for avifil32.dll (Video for Windows, AVIFile) under Mono on Linux: the calls syreMex's AviManager/AviLoader
   (VFWInput, VFWOutput, AudioManager) make. It reads and writes uncompressed AVI files for real: RIFF 'AVI ' with
   hdrl (avih, strl: strh + strf), movi and idx1; DIB video (BI_RGB, 16/24/32 bit) and PCM audio. There are no codecs:
   AVISaveOptions answers as if the user picked "full frames (uncompressed)" and AVIMakeCompressedStream passes the
   stream through. Structures are the Win32 ones as Mono marshals the C# declarations; files are little-endian. */
#define _FILE_OFFSET_BITS 64
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define AVIERR_OK 0u
#define AVIERR_BADFORMAT 0x80044066u
#define AVIERR_MEMORY 0x80044067u
#define AVIERR_BADHANDLE 0x8004406Cu
#define AVIERR_FILEWRITE 0x8004406Eu
#define AVIERR_FILEOPEN 0x8004406Fu
#define AVIERR_READONLY 0x80044072u
#define AVIERR_NODATA 0x80044073u
#define AVIERR_BUFFERTOOSMALL 0x80044074u
#define OF_CREATE 0x1000u
#define FCC(a, b, c, d) ((uint32_t)(a) | (uint32_t)(b) << 8 | (uint32_t)(c) << 16 | (uint32_t)(d) << 24)
#define VIDS FCC('v', 'i', 'd', 's')
#define AUDS FCC('a', 'u', 'd', 's')
#define MOVI_LIST 4084 /* 'LIST' size 'movi' of a written file; its first chunk starts at 4096 */
#define MAXSTREAMS 16

typedef struct { /* AVISTREAMINFOW, 204 bytes */
	uint32_t fccType, fccHandler, dwFlags, dwCaps;
	uint16_t wPriority, wLanguage;
	uint32_t dwScale, dwRate, dwStart, dwLength, dwInitialFrames, dwSuggestedBufferSize, dwQuality, dwSampleSize;
	int32_t left, top, right, bottom;
	uint32_t dwEditCount, dwFormatChangeCount;
	uint16_t szName[64];
} AVISTREAMINFOW;

typedef struct { /* AVIFILEINFOW, 172 bytes */
	uint32_t dwMaxBytesPerSec, dwFlags, dwCaps, dwStreams, dwSuggestedBufferSize, dwWidth, dwHeight, dwScale, dwRate,
		dwLength, dwEditCount;
	uint16_t szFileType[64];
} AVIFILEINFOW;

typedef struct { int64_t pos; uint32_t size; } Chunk; /* pos: where the data of a chunk starts */
typedef struct { uint32_t ckid, flags, offset, size; } IndexEntry;
typedef struct AviFile AviFile;

typedef struct {
	AviFile *file;
	int num, refs;
	AVISTREAMINFOW info;
	uint8_t *fmt;
	int32_t cbfmt;
	Chunk *chunks;
	int32_t nchunks;
	int64_t bytes;
} Stream;

struct AviFile {
	FILE *fp;
	int writing, refs, nstreams;
	Stream *streams[MAXSTREAMS];
	uint32_t avih[14]; /* MainAVIHeader */
	int64_t end; /* writing: where the next movi chunk goes */
	IndexEntry *index;
	int32_t nindex;
};

typedef struct { Stream *s; uint8_t *dib; uint32_t size; } GetFrame;

static uint32_t rd32(const uint8_t *p) { uint32_t v; memcpy(&v, p, 4); return v; }
static uint16_t rd16(const uint8_t *p) { uint16_t v; memcpy(&v, p, 2); return v; }
static void wr32(FILE *fp, uint32_t v) { fwrite(&v, 4, 1, fp); }

/* Room for item n of an array that doubles when full (its capacity is the next power of two). */
static int grow(void **arr, int32_t n, size_t item)
{
	void *p;
	if (n > 0 && (n & (n - 1)) != 0) return 1;
	if ((p = realloc(*arr, (size_t)(n ? 2 * n : 1) * item)) == NULL) return 0;
	*arr = p;
	return 1;
}

static void add_chunk(Stream *s, int64_t pos, uint32_t size)
{
	if (!grow((void **)&s->chunks, s->nchunks, sizeof(Chunk))) return;
	s->chunks[s->nchunks].pos = pos;
	s->chunks[s->nchunks++].size = size;
	s->bytes += size;
	if (size > s->info.dwSuggestedBufferSize) s->info.dwSuggestedBufferSize = size;
	/* length in samples: one a chunk, or the bytes over the sample size (audio) */
	s->info.dwLength = s->info.dwSampleSize ? (uint32_t)(s->bytes / s->info.dwSampleSize) : (uint32_t)s->nchunks;
}

static Stream *new_stream(AviFile *f)
{
	Stream *s;
	if (f->nstreams == MAXSTREAMS || (s = calloc(1, sizeof *s)) == NULL) return NULL;
	s->file = f;
	s->num = f->nstreams;
	f->streams[f->nstreams++] = s;
	return s;
}

/* ---- reading ---- */

static void read_strl(AviFile *f, int64_t pos, int64_t end)
{
	uint8_t h[64];
	Stream *s = NULL;
	while (pos + 8 <= end && fseeko(f->fp, pos, SEEK_SET) == 0 && fread(h, 1, 8, f->fp) == 8) {
		uint32_t id = rd32(h), size = rd32(h + 4);
		if (id == FCC('s', 't', 'r', 'h') && (s = new_stream(f)) != NULL) {
			memset(h, 0, sizeof h);
			if (fread(h, 1, size < 56 ? size : 56, f->fp) == 0) return;
			s->info.fccType = rd32(h);
			s->info.fccHandler = rd32(h + 4);
			s->info.dwFlags = rd32(h + 8);
			s->info.wPriority = rd16(h + 12);
			s->info.wLanguage = rd16(h + 14);
			s->info.dwInitialFrames = rd32(h + 16);
			s->info.dwScale = rd32(h + 20);
			s->info.dwRate = rd32(h + 24);
			s->info.dwStart = rd32(h + 28);
			s->info.dwQuality = rd32(h + 40);
			s->info.dwSampleSize = rd32(h + 44);
			s->info.left = (int16_t)rd16(h + 48);
			s->info.top = (int16_t)rd16(h + 50);
			s->info.right = (int16_t)rd16(h + 52);
			s->info.bottom = (int16_t)rd16(h + 54);
		} else if (id == FCC('s', 't', 'r', 'f') && s != NULL && s->fmt == NULL && (s->fmt = malloc(size + 1)) != NULL) {
			s->cbfmt = (int32_t)fread(s->fmt, 1, size, f->fp);
			/* PCM audio is read in blocks even where the header gives no sample size */
			if (s->info.fccType == AUDS && s->info.dwSampleSize == 0 && s->cbfmt >= 14) s->info.dwSampleSize = rd16(s->fmt + 12);
		}
		pos += 8 + (int64_t)size + (size & 1);
	}
}

/* Every chunk '##xx' of movi (also inside LIST 'rec ') goes to stream ##, in file order. */
static void read_movi(AviFile *f, int64_t pos, int64_t end)
{
	uint8_t h[12];
	while (pos + 8 <= end && fseeko(f->fp, pos, SEEK_SET) == 0 && fread(h, 1, 12, f->fp) >= 8) {
		uint32_t size = rd32(h + 4);
		int n = (h[0] - '0') * 10 + (h[1] - '0');
		if (rd32(h) == FCC('L', 'I', 'S', 'T')) { pos += 12; continue; }
		if (h[0] >= '0' && h[0] <= '9' && h[1] >= '0' && h[1] <= '9' && n < f->nstreams && !(h[2] == 'p' && h[3] == 'c'))
			add_chunk(f->streams[n], pos + 8, size);
		pos += 8 + (int64_t)size + (size & 1);
	}
}

static uint32_t open_read(AviFile *f)
{
	uint8_t h[12];
	int64_t pos = 12, end;
	if (fread(h, 1, 12, f->fp) != 12 || rd32(h) != FCC('R', 'I', 'F', 'F') || rd32(h + 8) != FCC('A', 'V', 'I', ' '))
		return AVIERR_BADFORMAT;
	end = 8 + (int64_t)rd32(h + 4);
	while (pos + 8 <= end && fseeko(f->fp, pos, SEEK_SET) == 0 && fread(h, 1, 12, f->fp) >= 8) {
		uint32_t id = rd32(h), size = rd32(h + 4), list = rd32(h + 8);
		if (id == FCC('L', 'I', 'S', 'T') && list == FCC('h', 'd', 'r', 'l')) {
			int64_t p = pos + 12, e = pos + 8 + size;
			while (p + 8 <= e && fseeko(f->fp, p, SEEK_SET) == 0 && fread(h, 1, 12, f->fp) >= 8) {
				uint32_t cs = rd32(h + 4);
				if (rd32(h) == FCC('a', 'v', 'i', 'h') && fseeko(f->fp, p + 8, SEEK_SET) == 0)
					(void)!fread(f->avih, 1, cs < 56 ? cs : 56, f->fp);
				else if (rd32(h) == FCC('L', 'I', 'S', 'T') && rd32(h + 8) == FCC('s', 't', 'r', 'l'))
					read_strl(f, p + 12, p + 8 + cs);
				p += 8 + (int64_t)cs + (cs & 1);
			}
		} else if (id == FCC('L', 'I', 'S', 'T') && list == FCC('m', 'o', 'v', 'i')) {
			read_movi(f, pos + 12, pos + 8 + size);
		}
		pos += 8 + (int64_t)size + (size & 1);
	}
	return f->nstreams ? AVIERR_OK : AVIERR_BADFORMAT;
}

/* ---- writing ---- */

static Stream *first_video(AviFile *f)
{
	for (int i = 0; i < f->nstreams; i++)
		if (f->streams[i]->info.fccType == VIDS) return f->streams[i];
	return NULL;
}

/* The main header of a file being written, from its streams. */
static void make_avih(AviFile *f)
{
	Stream *v = first_video(f);
	memset(f->avih, 0, sizeof f->avih);
	for (int i = 0; i < f->nstreams; i++) {
		AVISTREAMINFOW *in = &f->streams[i]->info;
		if (in->dwScale) f->avih[1] += (uint32_t)((double)f->streams[i]->bytes / (in->dwLength ? in->dwLength : 1) * in->dwRate / in->dwScale);
		if (in->dwSuggestedBufferSize > f->avih[7]) f->avih[7] = in->dwSuggestedBufferSize;
	}
	f->avih[3] = 0x10; /* AVIF_HASINDEX */
	f->avih[6] = (uint32_t)f->nstreams;
	if (v != NULL) {
		if (v->info.dwRate) f->avih[0] = (uint32_t)(1000000.0 * v->info.dwScale / v->info.dwRate + 0.5);
		f->avih[4] = v->info.dwLength;
		f->avih[8] = (uint32_t)(v->info.right - v->info.left);
		f->avih[9] = (uint32_t)(v->info.bottom - v->info.top);
		if (v->cbfmt >= 12) {
			int32_t h = (int32_t)rd32(v->fmt + 8);
			f->avih[8] = rd32(v->fmt + 4);
			f->avih[9] = (uint32_t)(h < 0 ? -h : h);
		}
	}
}

/* Headers, JUNK up to movi, the movi LIST header and idx1 after the chunks. */
static void finish_write(AviFile *f)
{
	FILE *fp = f->fp;
	uint32_t hdrl = 4 + 8 + 56;
	int64_t pos;
	if (f->end == 0) f->end = MOVI_LIST + 12;
	make_avih(f);
	for (int i = 0; i < f->nstreams; i++) hdrl += 12 + 8 + 56 + 8 + ((uint32_t)f->streams[i]->cbfmt + 1) / 2 * 2;
	if (12 + 8 + hdrl + 8 > MOVI_LIST) return; /* headers larger than the reserved room: not written */
	fseeko(fp, 0, SEEK_SET);
	fwrite("RIFF\0\0\0\0AVI LIST", 1, 16, fp);
	wr32(fp, hdrl);
	fwrite("hdrlavih", 1, 8, fp);
	wr32(fp, 56);
	fwrite(f->avih, 4, 14, fp);
	for (int i = 0; i < f->nstreams; i++) {
		Stream *s = f->streams[i];
		AVISTREAMINFOW *in = &s->info;
		uint32_t strh[12] = { in->fccType, in->fccHandler, in->dwFlags, (uint32_t)in->wPriority | (uint32_t)in->wLanguage << 16,
			in->dwInitialFrames, in->dwScale, in->dwRate, in->dwStart, in->dwLength, in->dwSuggestedBufferSize, in->dwQuality,
			in->dwSampleSize };
		int16_t rc[4] = { (int16_t)in->left, (int16_t)in->top, (int16_t)in->right, (int16_t)in->bottom };
		fwrite("LIST", 1, 4, fp);
		wr32(fp, 4 + 8 + 56 + 8 + ((uint32_t)s->cbfmt + 1) / 2 * 2);
		fwrite("strlstrh", 1, 8, fp);
		wr32(fp, 56);
		fwrite(strh, 4, 12, fp);
		fwrite(rc, 2, 4, fp);
		fwrite("strf", 1, 4, fp);
		wr32(fp, (uint32_t)s->cbfmt);
		if (s->cbfmt) fwrite(s->fmt, 1, (size_t)s->cbfmt, fp);
		if (s->cbfmt & 1) fputc(0, fp);
	}
	pos = ftello(fp);
	fwrite("JUNK", 1, 4, fp);
	wr32(fp, (uint32_t)(MOVI_LIST - pos - 8));
	for (pos += 8; pos < MOVI_LIST; pos++) fputc(0, fp);
	fwrite("LIST", 1, 4, fp);
	wr32(fp, (uint32_t)(f->end - (MOVI_LIST + 8)));
	fwrite("movi", 1, 4, fp);
	fseeko(fp, f->end, SEEK_SET);
	fwrite("idx1", 1, 4, fp);
	wr32(fp, (uint32_t)f->nindex * 16);
	fwrite(f->index, sizeof(IndexEntry), (size_t)f->nindex, fp);
	pos = ftello(fp);
	fseeko(fp, 4, SEEK_SET);
	wr32(fp, (uint32_t)(pos - 8));
}

/* ---- AVIFile ---- */

void AVIFileInit(void) {}
void AVIFileExit(void) {}

uint32_t AVIFileOpen(AviFile **ppfile, const char *name, uint32_t mode, void *handler)
{
	AviFile *f = calloc(1, sizeof *f);
	uint32_t r;
	(void)handler;
	*ppfile = NULL;
	if (f == NULL) return AVIERR_MEMORY;
	f->refs = 1;
	f->writing = (mode & OF_CREATE) != 0;
	if ((f->fp = fopen(name, f->writing ? "w+b" : "rb")) == NULL) { free(f); return AVIERR_FILEOPEN; }
	if (!f->writing && (r = open_read(f)) != AVIERR_OK) {
		fclose(f->fp);
		for (int i = 0; i < f->nstreams; i++) { free(f->streams[i]->fmt); free(f->streams[i]->chunks); free(f->streams[i]); }
		free(f);
		return r;
	}
	*ppfile = f;
	return AVIERR_OK;
}

uint32_t AVIFileRelease(AviFile *f)
{
	if (f == NULL || --f->refs > 0) return f ? (uint32_t)f->refs : 0;
	if (f->writing) finish_write(f);
	fclose(f->fp);
	for (int i = 0; i < f->nstreams; i++) { free(f->streams[i]->fmt); free(f->streams[i]->chunks); free(f->streams[i]); }
	free(f->index);
	free(f);
	return 0;
}

int32_t AVIFileInfo(AviFile *f, AVIFILEINFOW *fi, int32_t size)
{
	AVIFILEINFOW info;
	if (f == NULL) return (int32_t)AVIERR_BADHANDLE;
	if (f->writing) make_avih(f);
	memset(&info, 0, sizeof info);
	info.dwMaxBytesPerSec = f->avih[1];
	info.dwFlags = f->avih[3];
	info.dwCaps = 0x301 | (f->writing ? 2 : 0); /* CANREAD, ALLKEYFRAMES, NOCOMPRESSION (, CANWRITE) */
	info.dwStreams = (uint32_t)f->nstreams;
	info.dwSuggestedBufferSize = f->avih[7];
	info.dwWidth = f->avih[8];
	info.dwHeight = f->avih[9];
	info.dwScale = f->avih[0];
	info.dwRate = 1000000;
	info.dwLength = f->avih[4];
	memcpy(fi, &info, size < (int32_t)sizeof info ? (size_t)(size > 0 ? size : 0) : sizeof info);
	return 0;
}

/* lParam: which stream of the type (of any type when fccType is 0) */
uint32_t AVIFileGetStream(AviFile *f, Stream **pps, uint32_t fccType, int32_t lParam)
{
	*pps = NULL;
	if (f == NULL) return AVIERR_BADHANDLE;
	for (int i = 0; i < f->nstreams; i++) {
		Stream *s = f->streams[i];
		if ((fccType == 0 || s->info.fccType == fccType) && lParam-- == 0) {
			s->refs++;
			f->refs++;
			*pps = s;
			return AVIERR_OK;
		}
	}
	return AVIERR_NODATA;
}

int32_t AVIFileCreateStream(AviFile *f, Stream **pps, const AVISTREAMINFOW *info)
{
	Stream *s;
	*pps = NULL;
	if (f == NULL) return (int32_t)AVIERR_BADHANDLE;
	if (!f->writing) return (int32_t)AVIERR_READONLY;
	if ((s = new_stream(f)) == NULL) return (int32_t)AVIERR_MEMORY;
	s->info = *info;
	s->info.dwLength = 0; /* the length and buffer size come from what is written */
	s->info.dwSuggestedBufferSize = 0;
	s->refs = 1;
	f->refs++;
	*pps = s;
	return 0;
}

/* ---- AVIStream ---- */

uint32_t AVIStreamRelease(Stream *s)
{
	int refs;
	if (s == NULL) return 0;
	refs = --s->refs;
	AVIFileRelease(s->file); /* the stream itself is freed with its file */
	return (uint32_t)(refs > 0 ? refs : 0);
}

int32_t AVIStreamInfo(Stream *s, AVISTREAMINFOW *info, int32_t size)
{
	if (s == NULL) return (int32_t)AVIERR_BADHANDLE;
	memcpy(info, &s->info, size < (int32_t)sizeof s->info ? (size_t)(size > 0 ? size : 0) : sizeof s->info);
	return 0;
}

int32_t AVIStreamStart(Stream *s) { return s ? (int32_t)s->info.dwStart : -1; }
int32_t AVIStreamLength(Stream *s) { return s ? (int32_t)s->info.dwLength : -1; }

int32_t AVIStreamReadFormat(Stream *s, int32_t pos, void *format, int32_t *size)
{
	(void)pos;
	if (s == NULL) return (int32_t)AVIERR_BADHANDLE;
	if (format != NULL) memcpy(format, s->fmt, (size_t)(*size < s->cbfmt ? (*size > 0 ? *size : 0) : s->cbfmt));
	*size = s->cbfmt;
	return 0;
}

int32_t AVIStreamSetFormat(Stream *s, int32_t pos, const void *format, int32_t size)
{
	uint8_t *p;
	(void)pos;
	if (s == NULL) return (int32_t)AVIERR_BADHANDLE;
	if (!s->file->writing) return (int32_t)AVIERR_READONLY;
	if (size < 0 || (p = malloc((size_t)size + 1)) == NULL) return (int32_t)AVIERR_MEMORY;
	memcpy(p, format, (size_t)size);
	free(s->fmt);
	s->fmt = p;
	s->cbfmt = size;
	return 0;
}

/* Reads samples from start: one chunk for a stream without sample size (video), else blocks of dwSampleSize bytes.
   buffer NULL: only tells the bytes and samples that would be read. */
int32_t AVIStreamRead(Stream *s, int32_t start, int32_t samples, void *buffer, int32_t cb, int32_t *bytes, int32_t *read)
{
	int64_t first, count, done = 0, at = 0;
	uint32_t ss;
	if (bytes) *bytes = 0;
	if (read) *read = 0;
	if (s == NULL) return (int32_t)AVIERR_BADHANDLE;
	ss = s->info.dwSampleSize;
	start -= (int32_t)s->info.dwStart;
	if (start < 0 || (uint32_t)start >= s->info.dwLength || samples <= 0) return 0;
	if (ss == 0) {
		Chunk *c = &s->chunks[start];
		if (buffer != NULL) {
			if ((uint32_t)cb < c->size) return (int32_t)AVIERR_BUFFERTOOSMALL;
			if (fseeko(s->file->fp, c->pos, SEEK_SET) != 0 || fread(buffer, 1, c->size, s->file->fp) != c->size) return (int32_t)AVIERR_BADFORMAT;
		}
		if (bytes) *bytes = (int32_t)c->size;
		if (read) *read = 1;
		return 0;
	}
	first = (int64_t)start * ss;
	count = (int64_t)(samples < (int32_t)(s->info.dwLength - start) ? samples : (int32_t)(s->info.dwLength - start)) * ss;
	if (buffer != NULL) {
		if (count > cb) count = cb / ss * ss;
		for (int32_t i = 0; i < s->nchunks && done < count; at += s->chunks[i++].size) {
			Chunk *c = &s->chunks[i];
			int64_t from = first + done - at, n;
			if (from >= c->size) continue;
			n = c->size - from < count - done ? c->size - from : count - done;
			if (fseeko(s->file->fp, c->pos + from, SEEK_SET) != 0 || fread((uint8_t *)buffer + done, 1, (size_t)n, s->file->fp) != (size_t)n)
				return (int32_t)AVIERR_BADFORMAT;
			done += n;
		}
	}
	if (bytes) *bytes = (int32_t)count;
	if (read) *read = (int32_t)(count / ss);
	return 0;
}

/* plSampWritten, plBytesWritten: declared int (not pointers) by the C# code, and always 0. Every frame is a key frame. */
int32_t AVIStreamWrite(Stream *s, int32_t start, int32_t samples, const void *buffer, int32_t cb, int32_t flags, int32_t plSamples, int32_t plBytes)
{
	AviFile *f;
	uint32_t ckid;
	(void)start; (void)samples; (void)flags; (void)plSamples; (void)plBytes;
	if (s == NULL) return (int32_t)AVIERR_BADHANDLE;
	f = s->file;
	if (!f->writing) return (int32_t)AVIERR_READONLY;
	if (f->end == 0) f->end = MOVI_LIST + 12;
	ckid = FCC('0' + s->num / 10, '0' + s->num % 10, 0, 0) |
		(s->info.fccType == AUDS ? FCC(0, 0, 'w', 'b') : s->info.fccType == VIDS ? FCC(0, 0, 'd', 'b') : FCC(0, 0, 'd', 'c'));
	if (!grow((void **)&f->index, f->nindex, sizeof(IndexEntry))) return (int32_t)AVIERR_MEMORY;
	if (fseeko(f->fp, f->end, SEEK_SET) != 0) return (int32_t)AVIERR_FILEWRITE;
	wr32(f->fp, ckid);
	wr32(f->fp, (uint32_t)cb);
	if (fwrite(buffer, 1, (size_t)cb, f->fp) != (size_t)cb || ((cb & 1) && fputc(0, f->fp) == EOF)) return (int32_t)AVIERR_FILEWRITE;
	f->index[f->nindex++] = (IndexEntry){ ckid, 0x10 /* AVIIF_KEYFRAME */, (uint32_t)(f->end - (MOVI_LIST + 8)), (uint32_t)cb };
	add_chunk(s, f->end + 8, (uint32_t)cb);
	f->end += 8 + (int64_t)cb + (cb & 1);
	return 0;
}

/* ---- frames ---- */

/* lpbiWanted: declared uint by the C# code (1 = AVIGETFRAMEF_BESTDISPLAYFMT); frames come in the stream's own DIB format. */
GetFrame *AVIStreamGetFrameOpen(Stream *s, uint32_t wanted)
{
	GetFrame *g;
	int32_t w, h;
	uint16_t bits;
	(void)wanted;
	if (s == NULL || s->info.fccType != VIDS || s->cbfmt < 40 || rd32(s->fmt + 16) != 0) return NULL; /* BI_RGB only */
	w = (int32_t)rd32(s->fmt + 4);
	h = (int32_t)rd32(s->fmt + 8);
	bits = rd16(s->fmt + 14);
	if ((bits != 16 && bits != 24 && bits != 32) || w <= 0 || h == 0 || (g = calloc(1, sizeof *g)) == NULL) return NULL;
	g->s = s;
	g->size = (uint32_t)((w * bits + 31) / 32 * 4) * (uint32_t)(h < 0 ? -h : h);
	if ((g->dib = calloc(1, 40 + (size_t)g->size)) == NULL) { free(g); return NULL; }
	memcpy(g->dib, s->fmt, 40);
	memcpy(g->dib, &(uint32_t){ 40 }, 4);
	memcpy(g->dib + 20, &g->size, 4); /* biSizeImage */
	return g;
}

/* A packed DIB (BITMAPINFOHEADER and the bits) of the frame, valid until the next call; an empty chunk repeats the
   frame before it. */
void *AVIStreamGetFrame(GetFrame *g, uint32_t pos)
{
	Stream *s;
	int64_t i;
	if (g == NULL) return NULL;
	s = g->s;
	i = (int64_t)pos - s->info.dwStart;
	if (i < 0 || i >= s->nchunks) return NULL;
	while (i > 0 && s->chunks[i].size == 0) i--;
	memset(g->dib + 40, 0, g->size);
	if (fseeko(s->file->fp, s->chunks[i].pos, SEEK_SET) != 0) return NULL;
	(void)!fread(g->dib + 40, 1, s->chunks[i].size < g->size ? s->chunks[i].size : g->size, s->file->fp);
	return g->dib;
}

void AVIStreamGetFrameClose(GetFrame *g)
{
	if (g == NULL) return;
	free(g->dib);
	free(g);
}

/* ---- "compression" ---- */

/* As if the user chose "full frames (uncompressed)" and OK. Nothing is written to plpOptions: the C# code passes it as
   `ref` of a class, which Mono 6 does not marshal (the pointer it passes leads to the wrapper's stack, not to the
   options); with no compressor there is nothing to choose, and AVIMakeCompressedStream does not read the options. */
int32_t AVISaveOptions(void *hwnd, uint32_t flags, int32_t nStreams, Stream **ppavi, void **plpOptions)
{
	(void)hwnd; (void)flags; (void)nStreams; (void)ppavi; (void)plpOptions;
	return 1;
}

/* No compressor: the "compressed" stream is the stream itself (one more reference); video is stored as full frames. */
int32_t AVIMakeCompressedStream(Stream **ppsCompressed, Stream *source, const void *options, void *handler)
{
	(void)options; (void)handler;
	*ppsCompressed = NULL;
	if (source == NULL) return (int32_t)AVIERR_BADHANDLE;
	if (source->info.fccType == VIDS) source->info.fccHandler = FCC('D', 'I', 'B', ' ');
	source->refs++;
	source->file->refs++;
	*ppsCompressed = source;
	return 0;
}

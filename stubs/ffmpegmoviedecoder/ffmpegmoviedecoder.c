/* Stand-in for the native movie decoder library "ffmpegmoviedecoder", written for this repository:
   it reads a WebM file's video size and duration from its EBML header and keeps the play time; it
   decodes and draws nothing. */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define DECODERS 8

typedef struct {
	int used, width, height, playing, started, loop;
	uint64_t scale;
	double duration, time;
	void *y, *u, *v;
} Decoder;

static Decoder decoders[DECODERS];

static uint64_t be(const unsigned char *p, uint64_t n)
{
	uint64_t v = 0;
	while (n--)
		v = v << 8 | *p++;
	return v;
}

/* An EBML variable-length number: ids keep their length marker, sizes drop it. */
static int vint(const unsigned char *p, const unsigned char *end, int id, uint64_t *value)
{
	int len = 1;
	while (len <= 8 && p < end && !(p[0] & (0x100 >> len)))
		len++;
	if (p >= end || len > 8 || end - p < len)
		return 0;
	*value = be(p, len) & (id ? ~0ULL : (1ULL << 7 * len) - 1);
	return len;
}

/* Walks the elements in [p, end), descending into Segment, Info, Tracks, TrackEntry and Video. */
static void walk(const unsigned char *p, const unsigned char *end, Decoder *d)
{
	uint64_t id, size, bits;
	int n, m;
	while ((n = vint(p, end, 1, &id)) && (m = vint(p + n, end, 0, &size))) {
		p += n + m;
		if (size > (uint64_t)(end - p))
			size = end - p;
		bits = size <= 8 ? be(p, size) : 0;
		switch (id) {
		case 0x18538067: case 0x1549A966: case 0x1654AE6B: case 0xAE: case 0xE0:
			walk(p, p + size, d);
			break;
		case 0xB0: d->width = (int)bits; break;
		case 0xBA: d->height = (int)bits; break;
		case 0x2AD7B1: d->scale = bits; break;
		case 0x4489:
			if (size == 4) {
				uint32_t b = (uint32_t)bits;
				float f;
				memcpy(&f, &b, 4);
				d->duration = f;
			} else if (size == 8) {
				memcpy(&d->duration, &bits, 8);
			}
			break;
		}
		p += size;
	}
}

static Decoder *get(int id)
{
	return id >= 0 && id < DECODERS && decoders[id].used ? &decoders[id] : NULL;
}

int _DecoderCreate(const char *filepath)
{
	static unsigned char head[1 << 16];
	Decoder d = { 1, 0, 0, 0, 0, 0, 1000000 };
	FILE *f = fopen(filepath, "rb");
	if (!f)
		return -1;
	size_t len = fread(head, 1, sizeof head, f);
	fclose(f);
	if (len < 4 || be(head, 4) != 0x1A45DFA3)
		return -1;
	walk(head, head + len, &d);
	d.duration *= d.scale / 1e9;
	for (int id = 0; id < DECODERS && d.width > 0 && d.height > 0; id++) {
		if (!decoders[id].used) {
			decoders[id] = d;
			return id;
		}
	}
	return -1;
}

int _DecoderRelease(int id)
{
	Decoder *d = get(id);
	if (!d)
		return -1;
	memset(d, 0, sizeof *d);
	return 0;
}

int _Play(int id)
{
	Decoder *d = get(id);
	if (!d)
		return -1;
	d->playing = d->started = 1;
	return 0;
}

int _Pause(int id)
{
	Decoder *d = get(id);
	if (!d)
		return -1;
	d->playing = 0;
	return 0;
}

int _GetVideoInfo(int id, int *width, int *height)
{
	Decoder *d = get(id);
	if (!d)
		return -1;
	*width = d->width;
	*height = d->height;
	return 0;
}

int _GetStartRendering(int id)
{
	Decoder *d = get(id);
	return d ? d->started : -1;
}

/* A file without a duration never ends. */
int _GetEndRendering(int id)
{
	Decoder *d = get(id);
	return d ? !d->loop && d->duration > 0 && d->time >= d->duration : -1;
}

int _SetTexture(int id, void *y, void *u, void *v)
{
	Decoder *d = get(id);
	if (!d)
		return -1;
	d->y = y;
	d->u = u;
	d->v = v;
	return 0;
}

int _SetLoop(int id, int loop)
{
	Decoder *d = get(id);
	if (!d)
		return -1;
	d->loop = loop;
	return 0;
}

int _SetDeltaTime(int id, float dt)
{
	Decoder *d = get(id);
	if (!d)
		return -1;
	if (d->playing)
		d->time += dt;
	if (d->loop && d->duration > 0 && d->time >= d->duration)
		d->time -= d->duration * (long)(d->time / d->duration);
	return 0;
}

/* Stand-in for gdi32.dll under Mono on Linux: only the calls syreMex's RenderingContext makes to set up an off-screen
   OpenGL surface the Windows way (a memory DC with a 32-bit DIB section and a pixel format). The DIB is plain memory;
   opengl32.c (wgl*) renders into it with OSMesa. Nothing else of GDI is here. */
#include <stdint.h>
#include <stdlib.h>
#include "gdi32.h"

void *CreateCompatibleDC(void *hdc)
{
	(void)hdc;
	return calloc(1, sizeof(struct standin_dc));
}

int DeleteDC(void *hdc)
{
	free(hdc);
	return 1;
}

/* bmi: BITMAPINFOHEADER (biSize, biWidth, biHeight, biPlanes, biBitCount, ...); only 32-bit DIBs are made. */
void *CreateDIBSection(void *hdc, const void *bmi, unsigned usage, void **bits, void *section, unsigned offset)
{
	const unsigned char *h = bmi;
	int32_t w = *(const int32_t *)(h + 4), ht = *(const int32_t *)(h + 8);
	uint16_t bpp = *(const uint16_t *)(h + 14);
	struct standin_dib *dib;
	(void)hdc; (void)usage; (void)section; (void)offset;
	if (bpp != 32 || w <= 0 || ht == 0) return NULL;
	dib = calloc(1, sizeof *dib);
	dib->width = w;
	dib->height = ht < 0 ? -ht : ht;
	dib->top_down = ht < 0;
	dib->bits = calloc((size_t)dib->width * dib->height, 4);
	if (bits) *bits = dib->bits;
	return dib;
}

void *SelectObject(void *hdc, void *obj)
{
	struct standin_dc *dc = hdc;
	void *old = dc->dib;
	dc->dib = obj;
	return old;
}

int DeleteObject(void *obj)
{
	struct standin_dib *dib = obj;
	if (!dib) return 0;
	free(dib->bits);
	free(dib);
	return 1;
}

/* pfd: PIXELFORMATDESCRIPTOR. There is one format (RGBA, drawn to the bitmap); it takes the asked depth and stencil bits. */
int ChoosePixelFormat(void *hdc, const void *pfd)
{
	(void)hdc; (void)pfd;
	return 1;
}

int SetPixelFormat(void *hdc, int format, const void *pfd)
{
	struct standin_dc *dc = hdc;
	const unsigned char *p = pfd;
	if (format != 1) return 0;
	dc->depth_bits = p[23];
	dc->stencil_bits = p[24];
	return 1;
}

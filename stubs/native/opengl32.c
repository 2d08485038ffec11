/* Stand-in for the Windows context calls of opengl32.dll (wglCreateContext, wglMakeCurrent, wglDeleteContext) under Mono
   on Linux. The gl* calls of opengl32.dll go to Mesa's libOSMesa.so.8 itself (dllmap); these three make an OSMesa context
   and bind it to the DIB section selected into the memory DC of the gdi32.dll stand-in (gdi32.c). */
#include <dlfcn.h>
#include "gdi32.h"

typedef struct osmesa_context *OSMesaContext;
OSMesaContext OSMesaCreateContextExt(unsigned format, int depthBits, int stencilBits, int accumBits, OSMesaContext share);
unsigned char OSMesaMakeCurrent(OSMesaContext ctx, void *buffer, unsigned type, int width, int height);
void OSMesaDestroyContext(OSMesaContext ctx);
void OSMesaPixelStore(int pname, int value);
void glFlush(void);

#define OSMESA_BGRA 0x1
#define OSMESA_Y_UP 0x11
#define GL_UNSIGNED_BYTE 0x1401

static OSMesaContext current;

/* libGLU (glu32.dll) resolves its gl* calls through the global scope: put OSMesa there so they reach the current context. */
__attribute__((constructor)) static void global_osmesa(void)
{
	dlopen("libOSMesa.so.8", RTLD_NOW | RTLD_NOLOAD | RTLD_GLOBAL);
}

void *wglCreateContext(void *hdc)
{
	struct standin_dc *dc = hdc;
	if (!dc || !dc->dib) return 0;
	return OSMesaCreateContextExt(OSMESA_BGRA, dc->depth_bits, dc->stencil_bits, 0, 0);
}

/* As on Windows, the context that was current is flushed first; a null context releases it. */
int wglMakeCurrent(void *hdc, void *hglrc)
{
	struct standin_dc *dc = hdc;
	if (current) glFlush();
	if (!hglrc) {
		current = 0;
		return OSMesaMakeCurrent(0, 0, 0, 0, 0);
	}
	if (!dc || !dc->dib || !OSMesaMakeCurrent(hglrc, dc->dib->bits, GL_UNSIGNED_BYTE, dc->dib->width, dc->dib->height)) return 0;
	OSMesaPixelStore(OSMESA_Y_UP, !dc->dib->top_down);
	current = hglrc;
	return 1;
}

int wglDeleteContext(void *hglrc)
{
	if (hglrc == (void *)current) wglMakeCurrent(0, 0);
	OSMesaDestroyContext(hglrc);
	return 1;
}

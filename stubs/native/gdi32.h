/* Shared by the gdi32.dll and opengl32.dll (wgl*) stand-ins: what a memory DC holds in them. */
#ifndef GDI32_STANDIN_H
#define GDI32_STANDIN_H

/* A DIB section: 32-bit BGRA pixels, bottom-up unless top_down. */
struct standin_dib {
	int width, height, top_down;
	unsigned char *bits;
};

/* A memory DC: the DIB selected into it and the depth/stencil bits of its pixel format. */
struct standin_dc {
	struct standin_dib *dib;
	int depth_bits, stencil_bits;
};

#endif

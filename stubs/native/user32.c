/* Stand-in for user32.dll under Mono on Linux: the calls NiVE2 makes directly (Mono's WinForms has no Win32 windows
   underneath, so these reach nothing). SendMessage (NativeMethod, used by GeneralUtils to send WM_CLEAR to a text box)
   does nothing and returns 0; SetCapture/ReleaseCapture (AboutDialog) only remember the window that has the capture. */
#include <stdint.h>

static void *capture;

intptr_t SendMessage(void *hwnd, int32_t msg, intptr_t wParam, intptr_t lParam)
{
	(void)hwnd; (void)msg; (void)wParam; (void)lParam;
	return 0;
}

void *SetCapture(void *hwnd)
{
	void *previous = capture;
	capture = hwnd;
	return previous;
}

int32_t ReleaseCapture(void)
{
	capture = 0;
	return 1;
}

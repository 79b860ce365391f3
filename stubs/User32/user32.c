/*
 * Stand-in for the two entry points of Windows' user32.dll that LpDotNetProxy imports, built into
 * libUSER32.DLL.so so that Mono finds them. There is no Win32 window manager under Mono's X11
 * Windows Forms, so a window keeps its own place: SetParent re-parents nothing and reports no
 * previous parent, SendMessage delivers nothing and answers 0.
 */
#include <stdint.h>

void *SetParent(void *hWndChild, void *hWndNewParent)
{
    (void)hWndChild;
    (void)hWndNewParent;
    return 0;
}

intptr_t SendMessage(void *hWnd, int uiMsg, int wParam, int lParam)
{
    (void)hWnd;
    (void)uiMsg;
    (void)wParam;
    (void)lParam;
    return 0;
}

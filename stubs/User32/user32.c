/*
 * Stand-in for the two entry points of Windows' user32.dll that LpDotNetProxy imports, built into
 * libUSER32.DLL.so (with -lX11) so that Mono finds them. Under Mono's X11 Windows Forms a window
 * handle is an X window, so SetParent re-parents the child's X window into the new parent at 0,0
 * through Xlib (its own Display, opened once from DISPLAY), maps it and returns the previous
 * parent, as user32 does. SendMessage delivers nothing and answers 0.
 */
#include <stdint.h>
#include <X11/Xlib.h>

static Display *mDisplay;

void *SetParent(void *hWndChild, void *hWndNewParent)
{
    Window root, parent, *children;
    unsigned int count;
    if (mDisplay == NULL)
    {
        mDisplay = XOpenDisplay(NULL);
        if (mDisplay == NULL)
        {
            return 0;
        }
    }
    if (!XQueryTree(mDisplay, (Window)hWndChild, &root, &parent, &children, &count))
    {
        return 0;
    }
    if (children != NULL)
    {
        XFree(children);
    }
    XReparentWindow(mDisplay, (Window)hWndChild, hWndNewParent == NULL ? root : (Window)hWndNewParent, 0, 0);
    XMapWindow(mDisplay, (Window)hWndChild);
    XFlush(mDisplay);
    return (void *)parent;
}

intptr_t SendMessage(void *hWnd, int uiMsg, int wParam, int lParam)
{
    (void)hWnd;
    (void)uiMsg;
    (void)wParam;
    (void)lParam;
    return 0;
}

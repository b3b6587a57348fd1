/*
 * Stand-in for the Windows user32.dll functions that 006_Fenvivia imports (Tools.cs, UI.cs):
 * FindWindow, GetWindowRect, GetForegroundWindow, SetForegroundWindow, GetActiveWindow,
 * SetWindowPos. Mono on Linux has no user32; Fenvivia.exe.config maps "user32.dll" here.
 *
 * Under Mono the program's windows are X11 windows behind Mono's own handles, not Win32
 * windows, so this library answers as a desktop on which no Win32 window exists: no window
 * of any class or title is found (there is no taskbar "Shell_TrayWnd"), no window is active
 * or in the foreground, and calls on a window handle fail because none is a window here.
 * Callers then take their own fallbacks (Tools.TaskbarRect's strip along the bottom).
 */
#include <stddef.h>
#include <stdint.h>

typedef struct { int32_t Left, Top, Right, Bottom; } RECT;

/* Returns the first top-level window of that class and title: there is none. */
void *FindWindow(const char *lpClassName, const char *lpWindowName)
{
    (void)lpClassName; (void)lpWindowName;
    return NULL;
}

/* Fails (FALSE) for every handle, since no handle is a window here; lpRect is left as it is. */
int GetWindowRect(void *hWnd, RECT *lpRect)
{
    (void)hWnd; (void)lpRect;
    return 0;
}

/* No window is in the foreground. */
void *GetForegroundWindow(void)
{
    return NULL;
}

/* The window was not brought to the foreground (FALSE). */
int SetForegroundWindow(void *hWnd)
{
    (void)hWnd;
    return 0;
}

/* The calling thread has no active window. */
void *GetActiveWindow(void)
{
    return NULL;
}

/* The handle is no window here, so nothing is moved or reordered (FALSE). */
int SetWindowPos(void *hWnd, void *hWndInsertAfter, int X, int Y, int cx, int cy, unsigned int uFlags)
{
    (void)hWnd; (void)hWndInsertAfter; (void)X; (void)Y; (void)cx; (void)cy; (void)uFlags;
    return 0;
}

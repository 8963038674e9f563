/*
 * Stand-in for the Windows User32 entry points that the program calls through P/Invoke. There is
 * no Windows window manager here: the window joins no clipboard viewer chain (so it has no next
 * viewer to forward to), and restoring or raising another program's window does nothing.
 */
#include <stdint.h>

void *SetClipboardViewer(void *hWnd) { (void)hWnd; return 0; }

int32_t ChangeClipboardChain(void *hWndRemove, void *hWndNewNext) { (void)hWndRemove; (void)hWndNewNext; return 1; }

int32_t SendMessage(void *hWnd, int32_t msg, void *wParam, void *lParam)
{
    (void)hWnd; (void)msg; (void)wParam; (void)lParam;
    return 0;
}

int32_t SendMessageW(void *hWnd, int32_t msg, void *wParam, void *lParam) { return SendMessage(hWnd, msg, wParam, lParam); }

int32_t ShowWindowAsync(void *hWnd, int32_t nCmdShow) { (void)hWnd; (void)nCmdShow; return 1; }

int32_t SetForegroundWindow(void *hWnd) { (void)hWnd; return 1; }

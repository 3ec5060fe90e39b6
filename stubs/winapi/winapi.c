/*
 * Stand-in for the Windows API (user32, kernel32, shell32), which Mono on Linux does not have.
 * It holds only the functions the program and the shell extension import, built into the
 * library names Mono probes: libUser32.so, libKernel32.so, libuser32.so, libshell32.so.
 * It is plain: it has no window system behind it and delivers no messages.
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

typedef void *HANDLE;

/* The clipboard viewer chain: there is no other viewer, so the next one is none. */
HANDLE SetClipboardViewer(HANDLE hWndNewViewer) { return 0; }
int ChangeClipboardChain(HANDLE hWndRemove, HANDLE hWndNewNext) { return 1; }
intptr_t SendMessage(HANDLE hwnd, int msg, intptr_t wParam, intptr_t lParam) { return 0; }

/* Hot keys are accepted; no key press ever reaches them. */
int RegisterHotKey(HANDLE hWnd, int id, unsigned int modifiers, unsigned int vk) { return 1; }
int UnregisterHotKey(HANDLE hWnd, int id) { return 1; }

/* Every call gives a new atom in the string-atom range, as GlobalAddAtom does for a new name. */
static uint16_t next_atom = 0xC000;
uint16_t GlobalAddAtom(const char *name) { return next_atom < 0xFFFF ? next_atom++ : 0; }
uint16_t GlobalDeleteAtom(uint16_t atom) { return 0; }

/* The DROPFILES header that leads an HDROP block; the names follow at pFiles. */
typedef struct { uint32_t pFiles; int32_t x, y; int32_t fNC; int32_t fWide; } DROPFILES;

/* Index 0xFFFFFFFF gives the count of files; with no buffer, the length of the i-th name;
   otherwise the i-th name is copied (ANSI) and its length returned. */
unsigned int DragQueryFile(HANDLE hDrop, unsigned int index, char *buffer, unsigned int cch)
{
    const DROPFILES *drop = (const DROPFILES *)hDrop;
    const char *p = (const char *)hDrop + drop->pFiles;
    size_t unit = drop->fWide ? 2 : 1;
    unsigned int i = 0;
    for (;;) {
        size_t len = 0;
        while (p[len * unit] || (unit == 2 && p[len * unit + 1])) len++;
        if (len == 0) break;
        if (i == index) {
            if (buffer == NULL || cch == 0) return (unsigned int)len;
            size_t n = len < cch - 1 ? len : cch - 1;
            for (size_t k = 0; k < n; k++) buffer[k] = p[k * unit];
            buffer[n] = 0;
            return (unsigned int)n;
        }
        p += (len + 1) * unit;
        i++;
    }
    return index == 0xFFFFFFFFu ? i : 0;
}

/* The native MENUITEMINFO layout; only the item text is read. */
typedef struct {
    uint32_t cbSize, fMask, fType, fState, wID;
    HANDLE hSubMenu, hbmpChecked, hbmpUnchecked;
    uintptr_t dwItemData;
    char *dwTypeData;
    uint32_t cch;
    HANDLE hbmpItem;
} MENUITEMINFO;

/* There is no menu to draw: the item is printed, one line each. A menu handle is taken to point
   at a MENU: the count of its items, and the id and check-mark bitmap of the last one. */
typedef struct { int count; unsigned int id; HANDLE bitmap; } MENU;

int InsertMenuItem(HANDLE hMenu, unsigned int item, int byPosition, MENUITEMINFO *mii)
{
    MENU *menu = (MENU *)hMenu;
    if (menu) {
        menu->count++;
        menu->id = mii->wID;
        menu->bitmap = mii->hbmpChecked;
    }
    printf("menu item %u: %s\n", mii->wID, mii->dwTypeData ? mii->dwTypeData : "");
    fflush(stdout);
    return 1;
}

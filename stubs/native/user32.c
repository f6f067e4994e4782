/*
 * Stand-in for the parts of Windows' user32.dll that ElvoFen calls, doing the work on the X display
 * through Xlib and XTest: the active top-level window (EWMH _NET_ACTIVE_WINDOW, else the X focus
 * or, with PointerRoot focus, the window under the pointer), window titles, activation, synthetic
 * key events, ancestors, registered messages, and global hot keys. A hot key is delivered to its
 * window the way Mono's own PostMessage does it: an X ClientMessage of type _SWF_PostMessageAtom
 * carrying hwnd, WM_HOTKEY, the id and the key.
 */
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/keysym.h>
#include <X11/extensions/XTest.h>
#include <pthread.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define WM_HOTKEY 0x0312

static int ignore_errors(Display *d, XErrorEvent *e) { return 0; }

/* Each call opens its own connection, so calls from any thread are safe; X errors on windows that
 * have gone are ignored while it is open. */
static Display *open_display(XErrorHandler *old)
{
    Display *d = XOpenDisplay(NULL);
    if (d) *old = XSetErrorHandler(ignore_errors);
    return d;
}

static void close_display(Display *d, XErrorHandler old)
{
    XSync(d, False);
    XSetErrorHandler(old);
    XCloseDisplay(d);
}

static Window window_property(Display *d, Window w, const char *name)
{
    Atom type; int format; unsigned long n, left; unsigned char *data = NULL;
    Window result = 0;
    if (XGetWindowProperty(d, w, XInternAtom(d, name, False), 0, 1, False, XA_WINDOW, &type, &format,
                           &n, &left, &data) == Success && data && n == 1 && format == 32)
        result = *(Window *)data;
    if (data) XFree(data);
    return result;
}

static int has_property(Display *d, Window w, const char *name)
{
    int n = 0, i, found = 0;
    Atom atom = XInternAtom(d, name, False), *atoms = XListProperties(d, w, &n);
    for (i = 0; i < n; i++) found |= atoms[i] == atom;
    if (atoms) XFree(atoms);
    return found;
}

static Window parent_of(Display *d, Window w)
{
    Window root = 0, parent = 0, *children = NULL; unsigned int n;
    if (!XQueryTree(d, w, &root, &parent, &children, &n)) return 0;
    if (children) XFree(children);
    return parent;
}

/* The top-level window holding w: the first with WM_STATE (set by a window manager on its clients),
 * else the child of the root. */
static Window top_level(Display *d, Window w)
{
    Window root = DefaultRootWindow(d), parent;
    while (w && w != root && !has_property(d, w, "WM_STATE")) {
        parent = parent_of(d, w);
        if (parent == root || !parent) break;
        w = parent;
    }
    return w == root ? 0 : w;
}

/* The client inside a window manager frame: the first descendant with WM_STATE, or w itself. */
static Window client_of(Display *d, Window w)
{
    Window root, parent, *children = NULL, found = 0; unsigned int n, i;
    if (!w || has_property(d, w, "WM_STATE")) return w;
    if (XQueryTree(d, w, &root, &parent, &children, &n)) {
        for (i = 0; i < n && !found; i++)
            if (client_of(d, children[i]) != children[i] || has_property(d, children[i], "WM_STATE"))
                found = client_of(d, children[i]);
        if (children) XFree(children);
    }
    return found ? found : w;
}

void *GetForegroundWindow(void)
{
    XErrorHandler old;
    Display *d = open_display(&old);
    Window w = 0, root, child, focus; int x, y, wx, wy, revert; unsigned int mask;
    if (!d) return 0;
    root = DefaultRootWindow(d);
    if (window_property(d, root, "_NET_SUPPORTING_WM_CHECK"))
        w = window_property(d, root, "_NET_ACTIVE_WINDOW");
    if (!w) {
        XGetInputFocus(d, &focus, &revert);
        if (focus == PointerRoot || focus == None) {
            if (XQueryPointer(d, root, &root, &child, &x, &y, &wx, &wy, &mask)) focus = client_of(d, child);
            else focus = 0;
        }
        w = top_level(d, focus);
    }
    close_display(d, old);
    return (void *)w;
}

int GetWindowText(void *hWnd, char *text, int count)
{
    XErrorHandler old;
    Display *d;
    Atom type; int format, n = 0; unsigned long items, left;
    unsigned char *data = NULL; char *name = NULL;
    if (!hWnd || count <= 0 || !(d = open_display(&old))) return 0;
    if (XGetWindowProperty(d, (Window)hWnd, XInternAtom(d, "_NET_WM_NAME", False), 0, 1024, False,
                           XInternAtom(d, "UTF8_STRING", False), &type, &format, &items, &left, &data) == Success
        && data && items > 0)
        name = (char *)data;
    else if (XFetchName(d, (Window)hWnd, &name) && name)
        data = (unsigned char *)name;
    if (name) {
        n = strlen(name);
        if (n > count - 1) n = count - 1;
        memcpy(text, name, n);
    }
    text[n] = 0;
    if (data) XFree(data);
    close_display(d, old);
    return n;
}

int SetForegroundWindow(void *hWnd)
{
    XErrorHandler old;
    Display *d;
    Window root;
    XEvent ev;
    if (!hWnd || !(d = open_display(&old))) return 0;
    root = DefaultRootWindow(d);
    if (window_property(d, root, "_NET_SUPPORTING_WM_CHECK")) {
        memset(&ev, 0, sizeof(ev));
        ev.xclient.type = ClientMessage;
        ev.xclient.window = (Window)hWnd;
        ev.xclient.message_type = XInternAtom(d, "_NET_ACTIVE_WINDOW", False);
        ev.xclient.format = 32;
        ev.xclient.data.l[0] = 2;
        ev.xclient.data.l[1] = CurrentTime;
        XSendEvent(d, root, False, SubstructureRedirectMask | SubstructureNotifyMask, &ev);
    }
    XRaiseWindow(d, (Window)hWnd);
    XSetInputFocus(d, (Window)hWnd, RevertToParent, CurrentTime);
    close_display(d, old);
    return 1;
}

static KeySym keysym_of(unsigned char vk)
{
    if (vk >= 'A' && vk <= 'Z') return XK_a + (vk - 'A');
    if (vk >= '0' && vk <= '9') return XK_0 + (vk - '0');
    if (vk >= 0x70 && vk <= 0x7B) return XK_F1 + (vk - 0x70);
    switch (vk) {
    case 0x08: return XK_BackSpace;
    case 0x09: return XK_Tab;
    case 0x0D: return XK_Return;
    case 0x10: return XK_Shift_L;
    case 0x11: return XK_Control_L;
    case 0x12: return XK_Alt_L;
    case 0x1B: return XK_Escape;
    case 0x20: return XK_space;
    case 0x25: return XK_Left;
    case 0x26: return XK_Up;
    case 0x27: return XK_Right;
    case 0x28: return XK_Down;
    case 0x2E: return XK_Delete;
    case 0x5B: return XK_Super_L;
    }
    return NoSymbol;
}

/* flags bit 2 (KEYEVENTF_KEYUP) releases the key, otherwise it is pressed. */
void keybd_event(unsigned char vk, unsigned char scan, int flags, int extra)
{
    XErrorHandler old;
    Display *d = open_display(&old);
    KeyCode code;
    if (!d) return;
    code = XKeysymToKeycode(d, keysym_of(vk));
    if (code) XTestFakeKeyEvent(d, code, (flags & 2) ? False : True, CurrentTime);
    close_display(d, old);
}

void *GetAncestor(void *hWnd, int flags)
{
    XErrorHandler old;
    Display *d;
    Window w;
    if (!hWnd || !(d = open_display(&old))) return 0;
    w = flags == 1 ? parent_of(d, (Window)hWnd) : top_level(d, (Window)hWnd);
    close_display(d, old);
    return (void *)w;
}

/* A message number shared by every program on the display for the same name. */
unsigned int RegisterWindowMessage(const char *name)
{
    XErrorHandler old;
    Display *d = open_display(&old);
    unsigned int id = 0;
    if (!d) return 0;
    id = 0xC000 + (XInternAtom(d, name, False) & 0x3FFF);
    close_display(d, old);
    return id;
}

#define MAX_HOTKEYS 32
static struct { Window hwnd; int id; unsigned int mods; unsigned int vk; KeyCode code; unsigned int mask; } hotkeys[MAX_HOTKEYS];
static int hotkey_count;
static Display *hk_display;
static pthread_t hk_thread;
static pthread_mutex_t hk_lock = PTHREAD_MUTEX_INITIALIZER;
static const unsigned int lock_variants[] = { 0, LockMask, Mod2Mask, LockMask | Mod2Mask };

static void *hotkey_loop(void *unused)
{
    XEvent ev, post;
    int i;
    for (;;) {
        pthread_mutex_lock(&hk_lock);
        while (XPending(hk_display)) {
            XNextEvent(hk_display, &ev);
            if (ev.type != KeyPress) continue;
            for (i = 0; i < hotkey_count; i++) {
                if (hotkeys[i].code != ev.xkey.keycode ||
                    hotkeys[i].mask != (ev.xkey.state & (ShiftMask | ControlMask | Mod1Mask | Mod4Mask)))
                    continue;
                memset(&post, 0, sizeof(post));
                post.xclient.type = ClientMessage;
                post.xclient.window = hotkeys[i].hwnd;
                post.xclient.message_type = XInternAtom(hk_display, "_SWF_PostMessageAtom", False);
                post.xclient.format = 32;
                post.xclient.data.l[0] = hotkeys[i].hwnd;
                post.xclient.data.l[1] = WM_HOTKEY;
                post.xclient.data.l[2] = hotkeys[i].id;
                post.xclient.data.l[3] = (hotkeys[i].vk << 16) | hotkeys[i].mods;
                XSendEvent(hk_display, hotkeys[i].hwnd, False, NoEventMask, &post);
                XFlush(hk_display);
            }
        }
        pthread_mutex_unlock(&hk_lock);
        usleep(20000);
    }
    return NULL;
}

static int grab_error;
static int note_error(Display *d, XErrorEvent *e) { grab_error = 1; return 0; }

/* fsModifiers: 1 Alt, 2 Control, 4 Shift, 8 Windows, as RegisterHotKey takes them. */
int RegisterHotKey(void *hWnd, int id, unsigned int fsModifiers, unsigned int vk)
{
    XErrorHandler old;
    unsigned int mask = 0, i;
    KeyCode code;
    int ok;
    pthread_mutex_lock(&hk_lock);
    if (!hk_display && (hk_display = XOpenDisplay(NULL)))
        pthread_create(&hk_thread, NULL, hotkey_loop, NULL);
    if (!hk_display || hotkey_count == MAX_HOTKEYS ||
        !(code = XKeysymToKeycode(hk_display, keysym_of((unsigned char)vk)))) {
        pthread_mutex_unlock(&hk_lock);
        return 0;
    }
    if (fsModifiers & 1) mask |= Mod1Mask;
    if (fsModifiers & 2) mask |= ControlMask;
    if (fsModifiers & 4) mask |= ShiftMask;
    if (fsModifiers & 8) mask |= Mod4Mask;
    grab_error = 0;
    old = XSetErrorHandler(note_error);
    for (i = 0; i < 4; i++)
        XGrabKey(hk_display, code, mask | lock_variants[i], DefaultRootWindow(hk_display), True,
                 GrabModeAsync, GrabModeAsync);
    XSync(hk_display, False);
    XSetErrorHandler(old);
    ok = !grab_error;
    if (ok) {
        hotkeys[hotkey_count].hwnd = (Window)hWnd;
        hotkeys[hotkey_count].id = id;
        hotkeys[hotkey_count].mods = fsModifiers;
        hotkeys[hotkey_count].vk = vk;
        hotkeys[hotkey_count].code = code;
        hotkeys[hotkey_count++].mask = mask;
    }
    pthread_mutex_unlock(&hk_lock);
    return ok;
}

int UnregisterHotKey(void *hWnd, int id)
{
    int i, j, found = 0;
    pthread_mutex_lock(&hk_lock);
    for (i = 0; i < hotkey_count; i++) {
        if (hotkeys[i].hwnd != (Window)hWnd || hotkeys[i].id != id) continue;
        for (j = 0; j < 4; j++)
            XUngrabKey(hk_display, hotkeys[i].code, hotkeys[i].mask | lock_variants[j], DefaultRootWindow(hk_display));
        XSync(hk_display, False);
        hotkeys[i] = hotkeys[--hotkey_count];
        found = 1;
        break;
    }
    pthread_mutex_unlock(&hk_lock);
    return found;
}

/*
 * Stand-in for the Win32 functions (user32.dll, kernel32.dll, shell32.dll, ...) that NativeMethods
 * declares, built as libuser32.so (and libkernel32.so, libshell32.so, ..., the same file) for Mono,
 * which loads it when this folder is on LD_LIBRARY_PATH. It does the work on the X display:
 *  - RegisterHotKey / UnregisterHotKey grab the key on the root window and deliver WM_HOTKEY to the
 *    window through the ClientMessage that Mono's Windows Forms takes for PostMessage.
 *  - SetWindowsHookEx(WH_KEYBOARD_LL) calls the hook procedure for every key pressed on the display,
 *    seen through the X RECORD extension; CallNextHookEx calls the next hook of the chain. As on
 *    Windows, a registered hotkey's press goes through the hooks first, once, and becomes WM_HOTKEY
 *    only when the chain answers 0.
 *  - GetAsyncKeyState reports the keys held, as the hook has seen them.
 *  - SetWindowsHookEx(WH_MOUSE_LL) does the same for the mouse's moves and clicks.
 *  - The clipboard keeps what is set in this process (GlobalAlloc memory handed over by
 *    SetClipboardData), so that it can be read back. From EmptyClipboard on, this process owns the
 *    display's CLIPBOARD selection and answers other programs from what it holds: TARGETS, text
 *    (UTF8_STRING, STRING, text/plain), image/png from the "PNG" format, text/uri-list from
 *    CF_HDROP. Another program that takes the selection ends what this process held.
 *  - CopyStgMedium (urlmon.dll) copies an HGLOBAL medium; ReleaseStgMedium (ole32.dll) frees it.
 *  - CoCreateInstance (ole32.dll) makes the shell's drag image helper, which keeps the image it is
 *    given and the drag's position but shows nothing.
 *  - shell32.dll: a shell item of an existing file gives a data object offering CF_HDROP with its
 *    path; SHCreateStdEnumFmtEtc enumerates formats; CreateStreamOnHGlobal (ole32.dll) streams
 *    over global memory; SHGetStockIconInfo gives blank placeholder icons (GDI+ bitmaps), which
 *    DestroyIcon frees.
 *  - Foreground window, DPI awareness and monitor DPI (for shcore.dll) answer from the X display, as
 *    Windows does on a machine with one monitor; AttachConsole attaches the terminal the process was
 *    started from.
 *  - SetProcessWorkingSetSize hands the unused heap back to the system.
 */
#include <X11/Xlib.h>
#include <X11/XKBlib.h>
#include <X11/Xatom.h>
#include <X11/keysym.h>
#include <X11/Xproto.h>
#include <X11/extensions/record.h>
#include <ctype.h>
#include <dlfcn.h>
#include <errno.h>
#include <malloc.h>
#include <poll.h>
#include <pthread.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>
#include <wctype.h>

typedef int WINBOOL;
typedef intptr_t (*HOOKPROC)(int code, intptr_t wParam, intptr_t lParam);

#define WM_KEYDOWN 0x0100
#define WM_KEYUP 0x0101
#define WM_HOTKEY 0x0312
#define WM_MOUSEMOVE 0x0200
#define WM_LBUTTONDOWN 0x0201
#define WM_LBUTTONUP 0x0202
#define WM_RBUTTONDOWN 0x0204
#define WM_RBUTTONUP 0x0205
#define WH_KEYBOARD_LL 13
#define WH_MOUSE_LL 14
#define MOD_ALT 1
#define MOD_CONTROL 2
#define MOD_SHIFT 4
#define MOD_WIN 8
#define ERROR_INVALID_HOOK_HANDLE 1404
#define ERROR_HOTKEY_ALREADY_REGISTERED 1409
#define ERROR_HOTKEY_NOT_REGISTERED 1419

typedef struct { uint32_t vkCode, scanCode, flags, time; uintptr_t dwExtraInfo; } KBDLLHOOKSTRUCT;
typedef struct { int32_t x, y; uint32_t mouseData, flags, time; uintptr_t dwExtraInfo; } MSLLHOOKSTRUCT;

/* Windows virtual-key codes and the X keysyms they stand for. */
static const struct { int vk; KeySym sym; } keymap[] = {
    {0x08, XK_BackSpace}, {0x09, XK_Tab}, {0x0D, XK_Return}, {0x13, XK_Pause}, {0x14, XK_Caps_Lock},
    {0x1B, XK_Escape}, {0x20, XK_space}, {0x21, XK_Prior}, {0x22, XK_Next}, {0x23, XK_End},
    {0x24, XK_Home}, {0x25, XK_Left}, {0x26, XK_Up}, {0x27, XK_Right}, {0x28, XK_Down},
    {0x2C, XK_Print}, {0x2D, XK_Insert}, {0x2E, XK_Delete}, {0x5B, XK_Super_L}, {0x5C, XK_Super_R},
    {0x5D, XK_Menu}, {0x6A, XK_KP_Multiply}, {0x6B, XK_KP_Add}, {0x6D, XK_KP_Subtract},
    {0x6E, XK_KP_Decimal}, {0x6F, XK_KP_Divide}, {0x90, XK_Num_Lock}, {0x91, XK_Scroll_Lock},
    {0xA0, XK_Shift_L}, {0xA1, XK_Shift_R}, {0xA2, XK_Control_L}, {0xA3, XK_Control_R},
    {0xA4, XK_Alt_L}, {0xA5, XK_Alt_R}, {0xBA, XK_semicolon}, {0xBB, XK_equal}, {0xBC, XK_comma},
    {0xBD, XK_minus}, {0xBE, XK_period}, {0xBF, XK_slash}, {0xC0, XK_grave}, {0xDB, XK_bracketleft},
    {0xDC, XK_backslash}, {0xDD, XK_bracketright}, {0xDE, XK_apostrophe},
};

static KeySym vk_to_keysym(int vk)
{
    if ((vk >= '0' && vk <= '9'))
        return XK_0 + (vk - '0');
    if (vk >= 'A' && vk <= 'Z')
        return XK_a + (vk - 'A');
    if (vk >= 0x60 && vk <= 0x69)
        return XK_KP_0 + (vk - 0x60);
    if (vk >= 0x70 && vk <= 0x87)
        return XK_F1 + (vk - 0x70);
    for (size_t i = 0; i < sizeof keymap / sizeof keymap[0]; i++)
        if (keymap[i].vk == vk)
            return keymap[i].sym;
    return NoSymbol;
}

static int keysym_to_vk(KeySym sym)
{
    if (sym >= XK_a && sym <= XK_z)
        return 'A' + (int)(sym - XK_a);
    if (sym >= XK_A && sym <= XK_Z)
        return 'A' + (int)(sym - XK_A);
    for (int vk = 1; vk < 256; vk++)
        if (vk_to_keysym(vk) == sym)
            return vk;
    return 0;
}

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_once_t once = PTHREAD_ONCE_INIT;
static Display *display;
static Atom post_message_atom;

/* ---- RegisterHotKey ---- */

typedef struct { intptr_t hwnd; int id; unsigned mods; int vk; KeyCode keycode; unsigned xmods; } hotkey;
static hotkey hotkeys[256];
static int hotkey_count;
static int grab_failed;
static XErrorHandler previous_handler;

static int grab_error_handler(Display *d, XErrorEvent *e)
{
    if (d == display) {
        grab_failed = 1;
        return 0;
    }
    return previous_handler ? previous_handler(d, e) : 0;
}

/* Runs X calls with errors caught instead of ending the process; true when one failed. Call
   with the lock held. */
static void trap_errors(void)
{
    grab_failed = 0;
    previous_handler = XSetErrorHandler(grab_error_handler);
}

static int trapped_error(void)
{
    XSync(display, False);
    XSetErrorHandler(previous_handler);
    return grab_failed;
}

/* The modifier states a grab must cover, so that Caps Lock or Num Lock do not stop a shortcut. */
static const unsigned lock_variants[] = {0, LockMask, Mod2Mask, LockMask | Mod2Mask};

static volatile int record_running;
static Window clipboard_window;         /* owns the CLIPBOARD selection from EmptyClipboard on */
static Atom clipboard_atom;
static void serve_selection(XSelectionRequestEvent *request);
static void selection_lost(void);

/* The hotkey that a press of this key with these modifiers sets off, or NULL. Call with the lock held. */
static hotkey *find_hotkey(unsigned keycode, unsigned state)
{
    state &= ShiftMask | ControlMask | Mod1Mask | Mod4Mask;
    for (int i = 0; i < hotkey_count; i++)
        if (hotkeys[i].keycode == keycode && hotkeys[i].xmods == state)
            return &hotkeys[i];
    return NULL;
}

/* Posts WM_HOTKEY to the hotkey's window. Call with the lock held. */
static void post_hotkey(const hotkey *key)
{
    XEvent message;
    memset(&message, 0, sizeof message);
    message.xclient.type = ClientMessage;
    message.xclient.window = (Window)key->hwnd;
    message.xclient.message_type = post_message_atom;
    message.xclient.format = 32;
    message.xclient.data.l[0] = key->hwnd;
    message.xclient.data.l[1] = WM_HOTKEY;
    message.xclient.data.l[2] = key->id;
    message.xclient.data.l[3] = (long)(key->mods | (key->vk << 16));
    XSendEvent(display, (Window)key->hwnd, False, NoEventMask, &message);
    XFlush(display);
}

static void *hotkey_loop(void *unused)
{
    struct pollfd fd = {ConnectionNumber(display), POLLIN, 0};
    for (;;) {
        poll(&fd, 1, 100);
        pthread_mutex_lock(&lock);
        while (XPending(display)) {
            XEvent event;
            XNextEvent(display, &event);
            if (event.type == SelectionRequest)
                serve_selection(&event.xselectionrequest);
            else if (event.type == SelectionClear)
                selection_lost();
            if (event.type != KeyPress)
                continue;
            /* While the keyboard hooks watch the display, they see the press first (record_callback). */
            hotkey *key = record_running ? NULL : find_hotkey(event.xkey.keycode, event.xkey.state);
            if (key)
                post_hotkey(key);
        }
        pthread_mutex_unlock(&lock);
    }
    return unused;
}

static void open_display(void)
{
    XInitThreads();
    display = XOpenDisplay(NULL);
    if (display == NULL)
        return;
    post_message_atom = XInternAtom(display, "_SWF_PostMessageAtom", False);
    clipboard_atom = XInternAtom(display, "CLIPBOARD", False);
    clipboard_window = XCreateSimpleWindow(display, DefaultRootWindow(display), 0, 0, 1, 1, 0, 0, 0);
    pthread_t thread;
    pthread_create(&thread, NULL, hotkey_loop, NULL);
}

static void grab(hotkey *key, int on)
{
    Window root = DefaultRootWindow(display);
    for (size_t i = 0; i < sizeof lock_variants / sizeof lock_variants[0]; i++) {
        if (on)
            XGrabKey(display, key->keycode, key->xmods | lock_variants[i], root, True, GrabModeAsync, GrabModeAsync);
        else
            XUngrabKey(display, key->keycode, key->xmods | lock_variants[i], root);
    }
}

WINBOOL RegisterHotKey(intptr_t hwnd, int id, unsigned mods, unsigned vk)
{
    pthread_once(&once, open_display);
    KeySym sym = vk_to_keysym((int)vk);
    if (display == NULL || sym == NoSymbol || hotkey_count == 256) {
        errno = ERROR_HOTKEY_ALREADY_REGISTERED;
        return 0;
    }
    hotkey key = {hwnd, id, mods & 0xF, (int)vk, XKeysymToKeycode(display, sym), 0};
    key.xmods = (mods & MOD_ALT ? Mod1Mask : 0) | (mods & MOD_CONTROL ? ControlMask : 0)
        | (mods & MOD_SHIFT ? ShiftMask : 0) | (mods & MOD_WIN ? Mod4Mask : 0);
    pthread_mutex_lock(&lock);
    int taken = key.keycode == 0;
    for (int i = 0; i < hotkey_count && !taken; i++)
        taken = hotkeys[i].keycode == key.keycode && hotkeys[i].xmods == key.xmods;
    if (!taken) {
        /* A key grabbed by another X client answers BadAccess: Windows refuses it too. */
        trap_errors();
        grab(&key, 1);
        taken = trapped_error();
        if (taken)
            grab(&key, 0);
        else
            hotkeys[hotkey_count++] = key;
        XFlush(display);
    }
    pthread_mutex_unlock(&lock);
    if (taken)
        errno = ERROR_HOTKEY_ALREADY_REGISTERED;
    return !taken;
}

WINBOOL UnregisterHotKey(intptr_t hwnd, int id)
{
    WINBOOL found = 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < hotkey_count && !found; i++) {
        if (hotkeys[i].hwnd == hwnd && hotkeys[i].id == id) {
            grab(&hotkeys[i], 0);
            XFlush(display);
            hotkeys[i] = hotkeys[--hotkey_count];
            found = 1;
        }
    }
    pthread_mutex_unlock(&lock);
    if (!found)
        errno = ERROR_HOTKEY_NOT_REGISTERED;
    return found;
}

/* ---- Low-level keyboard hook ---- */

typedef struct hook { int id; HOOKPROC proc; struct hook *next; } hook;
static hook *hooks;                     /* the newest first, as Windows calls them */
static pthread_once_t record_once = PTHREAD_ONCE_INIT;
static Display *record_display;
static volatile unsigned char key_down[256];
static __thread hook **chain;            /* the hooks of the key being dispatched, and where it is */
static __thread int chain_position;

static __thread int chain_id;

static intptr_t call_chain(int code, intptr_t wParam, intptr_t lParam)
{
    while (chain && chain[chain_position]) {
        hook *h = chain[chain_position++];
        if (h->id == chain_id)
            return h->proc(code, wParam, lParam);
    }
    return 0;
}

typedef struct { hook **hooks; int id; intptr_t message; void *data; intptr_t result; } hook_event;

static void *run_hooks(void *argument)
{
    hook_event *event = argument;
    chain = event->hooks;
    chain_position = 0;
    chain_id = event->id;
    event->result = call_chain(0, event->message, (intptr_t)event->data);
    return NULL;
}

/* Hands one event to the hooks of its kind, newest first. Mono waits at exit for every thread that
   has run managed code and not ended: each event runs on a thread of its own, which ends with it.
   Answers what the chain answers: nonzero when a hook handled the event. */
static intptr_t run_hook_chain(int id, intptr_t message, void *data)
{
    hook *snapshot[64];
    int n = 0;
    pthread_mutex_lock(&lock);
    for (hook *h = hooks; h && n < 63; h = h->next)
        if (h->id == id)
            snapshot[n++] = h;
    pthread_mutex_unlock(&lock);
    snapshot[n] = NULL;

    hook_event event = {snapshot, id, message, data, 0};
    pthread_t thread;
    if (n > 0 && pthread_create(&thread, NULL, run_hooks, &event) == 0)
        pthread_join(thread, NULL);
    return event.result;
}

static intptr_t dispatch(int vk, int down, uint32_t scan, uint32_t time)
{
    key_down[vk] = (unsigned char)down;
    /* The generic Shift, Control and Alt keys follow their left and right keys. */
    if (vk >= 0xA0 && vk <= 0xA5)
        key_down[0x10 + (vk - 0xA0) / 2] = key_down[vk & ~1] || key_down[vk | 1];

    KBDLLHOOKSTRUCT data = {(uint32_t)vk, scan, down ? 0 : 0x80, time, 0};
    return run_hook_chain(WH_KEYBOARD_LL, down ? WM_KEYDOWN : WM_KEYUP, &data);
}

static void dispatch_mouse(int type, int button, int x, int y, uint32_t time)
{
    intptr_t message = WM_MOUSEMOVE;
    if (type == ButtonPress && (button == 1 || button == 3))
        message = button == 1 ? WM_LBUTTONDOWN : WM_RBUTTONDOWN;
    else if (type == ButtonRelease && (button == 1 || button == 3))
        message = button == 1 ? WM_LBUTTONUP : WM_RBUTTONUP;
    else if (type != MotionNotify)
        return;
    MSLLHOOKSTRUCT data = {x, y, 0, 0, time, 0};
    run_hook_chain(WH_MOUSE_LL, message, &data);
}

static void record_callback(XPointer closure, XRecordInterceptData *data)
{
    if (data->category == XRecordFromServer) {
        xEvent *event = (xEvent *)data->data;
        int type = event->u.u.type;
        if (type == KeyPress || type == KeyRelease) {
            KeyCode keycode = event->u.u.detail;
            int vk = keysym_to_vk(XkbKeycodeToKeysym((Display *)closure, keycode, 0, 0));
            intptr_t handled = vk ? dispatch(vk, type == KeyPress, keycode, (uint32_t)data->server_time) : 0;
            /* As on Windows, a hotkey's press reaches WM_HOTKEY only when no hook handled it. */
            pthread_mutex_lock(&lock);
            hotkey *key = type == KeyPress && !handled ? find_hotkey(keycode, event->u.keyButtonPointer.state) : NULL;
            if (key)
                post_hotkey(key);
            pthread_mutex_unlock(&lock);
        } else if (type == ButtonPress || type == ButtonRelease || type == MotionNotify) {
            dispatch_mouse(type, event->u.u.detail, event->u.keyButtonPointer.rootX, event->u.keyButtonPointer.rootY, (uint32_t)data->server_time);
        }
    }
    XRecordFreeData(data);
}

static void *record_loop(void *unused)
{
    Display *data_display = XOpenDisplay(NULL);
    XRecordClientSpec clients = XRecordAllClients;
    XRecordRange *range = XRecordAllocRange();
    range->device_events.first = KeyPress;
    range->device_events.last = MotionNotify;
    XRecordContext context = XRecordCreateContext(record_display, 0, &clients, 1, &range, 1);
    XSync(record_display, False);
    record_running = context != 0;
    XRecordEnableContext(data_display, context, record_callback, (XPointer)record_display);
    return unused;
}

static void start_record(void)
{
    XInitThreads();
    record_display = XOpenDisplay(NULL);
    int major, minor;
    if (record_display == NULL || !XRecordQueryVersion(record_display, &major, &minor))
        return;
    pthread_t thread;
    pthread_create(&thread, NULL, record_loop, NULL);
}

intptr_t SetWindowsHookEx(int id, HOOKPROC proc, intptr_t module, unsigned thread)
{
    (void)module;
    (void)thread;
    if (id == WH_KEYBOARD_LL || id == WH_MOUSE_LL)
        pthread_once(&record_once, start_record);
    hook *h = malloc(sizeof *h);
    h->id = id;
    h->proc = proc;
    pthread_mutex_lock(&lock);
    h->next = hooks;
    hooks = h;
    pthread_mutex_unlock(&lock);
    return (intptr_t)h;
}

WINBOOL UnhookWindowsHookEx(intptr_t handle)
{
    WINBOOL found = 0;
    pthread_mutex_lock(&lock);
    for (hook **h = &hooks; *h; h = &(*h)->next) {
        if ((intptr_t)*h == handle) {
            /* Freed never: a dispatch on another thread may still hold it. */
            *h = (*h)->next;
            found = 1;
            break;
        }
    }
    pthread_mutex_unlock(&lock);
    if (!found)
        errno = ERROR_INVALID_HOOK_HANDLE;
    return found;
}

intptr_t CallNextHookEx(intptr_t handle, int code, intptr_t wParam, intptr_t lParam)
{
    (void)handle;
    return call_chain(code, wParam, lParam);
}

short GetAsyncKeyState(int vk)
{
    return (vk >= 0 && vk < 256 && key_down[vk]) ? (short)0x8000 : 0;
}

/* ---- Windows and screens ---- */

static Display *query_display(void)
{
    pthread_once(&once, open_display);
    return display;
}

/* A window that the root window names under this property, or 0. Call with the lock held. */
static Window root_window_property(Display *d, const char *name)
{
    Window window = 0;
    Atom type;
    int format;
    unsigned long count, after;
    unsigned char *value = NULL;
    if (XGetWindowProperty(d, DefaultRootWindow(d), XInternAtom(d, name, False), 0, 1, False, XA_WINDOW, &type, &format, &count, &after, &value) == Success && value && count == 1)
        window = *(Window *)value;
    if (value)
        XFree(value);
    return window;
}

/* The window manager's active window while one runs: one that has gone leaves its root
   properties behind, but not its check window. Else the window with the input focus. */
static Window active_window(void)
{
    Display *d = query_display();
    Window window = 0;
    if (d == NULL)
        return 0;
    pthread_mutex_lock(&lock);
    Window check = root_window_property(d, "_NET_SUPPORTING_WM_CHECK");
    if (check != 0) {
        XWindowAttributes attributes;
        trap_errors();
        XGetWindowAttributes(d, check, &attributes);
        if (!trapped_error())
            window = root_window_property(d, "_NET_ACTIVE_WINDOW");
    }
    if (window == 0) {
        int revert;
        XGetInputFocus(d, &window, &revert);
        if (window == PointerRoot || window == None)
            window = 0;
    }
    pthread_mutex_unlock(&lock);
    return window;
}

/* Messages are not carried between windows here: SendMessage answers 0, as for a message the
   window leaves to DefWindowProc. */
intptr_t SendMessage(intptr_t hwnd, unsigned message, intptr_t wParam, intptr_t lParam)
{
    (void)hwnd;
    (void)message;
    (void)wParam;
    (void)lParam;
    return 0;
}

/* Only SPI_GETACTIVEWINDOWTRACKING is asked: focus does not follow the mouse here. */
WINBOOL SystemParametersInfo(unsigned action, unsigned parameter, int *value, unsigned update)
{
    (void)parameter;
    (void)update;
    if (action != 0x1000) {
        errno = 87; /* ERROR_INVALID_PARAMETER */
        return 0;
    }
    *value = 0;
    return 1;
}

intptr_t GetForegroundWindow(void)
{
    return (intptr_t)active_window();
}

WINBOOL SetForegroundWindow(intptr_t hwnd)
{
    Display *d = query_display();
    if (d == NULL || hwnd == 0)
        return 0;
    pthread_mutex_lock(&lock);
    trap_errors();
    XRaiseWindow(d, (Window)hwnd);
    XSetInputFocus(d, (Window)hwnd, RevertToParent, CurrentTime);
    int failed = trapped_error();
    pthread_mutex_unlock(&lock);
    if (failed)
        errno = 1400; /* ERROR_INVALID_WINDOW_HANDLE */
    return !failed;
}

/* The process of a window is its _NET_WM_PID; a window without one is taken as this process'. */
unsigned GetWindowThreadProcessId(intptr_t hwnd, unsigned *process_id)
{
    Display *d = query_display();
    unsigned pid = (unsigned)getpid();
    Atom type;
    int format;
    unsigned long count, after;
    unsigned char *value = NULL;
    if (d != NULL && hwnd != 0) {
        pthread_mutex_lock(&lock);
        trap_errors();
        Atom wm_pid = XInternAtom(d, "_NET_WM_PID", False);
        if (XGetWindowProperty(d, (Window)hwnd, wm_pid, 0, 1, False, XA_CARDINAL, &type, &format, &count, &after, &value) == Success && value && count == 1)
            pid = (unsigned)*(unsigned long *)value;
        if (value)
            XFree(value);
        trapped_error();
        pthread_mutex_unlock(&lock);
    }
    if (process_id)
        *process_id = pid;
    return pid;
}

WINBOOL AttachThreadInput(unsigned attach, unsigned attach_to, WINBOOL on)
{
    (void)attach;
    (void)attach_to;
    (void)on;
    return 1;
}

/* DPI awareness of each thread, as the predefined DPI_AWARENESS_CONTEXT values (-1 to -4). */
static __thread intptr_t dpi_context = -1;

intptr_t GetThreadDpiAwarenessContext(void)
{
    return dpi_context;
}

intptr_t SetThreadDpiAwarenessContext(intptr_t context)
{
    if (context > -1 || context < -4) {
        errno = 87; /* ERROR_INVALID_PARAMETER */
        return 0;
    }
    intptr_t previous = dpi_context;
    dpi_context = context;
    return previous;
}

int GetAwarenessFromDpiAwarenessContext(intptr_t context)
{
    switch (context) {
    case -1: return 0;
    case -2: return 1;
    case -3:
    case -4: return 2;
    default: return -1;
    }
}

/* One X screen is one monitor. */
intptr_t MonitorFromPoint(int64_t point, unsigned flags)
{
    (void)point;
    (void)flags;
    return 1;
}

int GetDpiForMonitor(intptr_t monitor, int type, unsigned *dpi_x, unsigned *dpi_y)
{
    Display *d = query_display();
    (void)monitor;
    (void)type;
    if (d == NULL)
        return (int)0x80004005; /* E_FAIL */
    int screen = DefaultScreen(d);
    *dpi_x = (unsigned)(DisplayWidth(d, screen) * 25.4 / DisplayWidthMM(d, screen) + 0.5);
    *dpi_y = (unsigned)(DisplayHeight(d, screen) * 25.4 / DisplayHeightMM(d, screen) + 0.5);
    return 0;
}

/* ---- Clipboard and global memory ---- */

/* A handle to movable memory: the memory may move as it grows, the handle stays. */
typedef struct { size_t size; int locks; unsigned char *data; } global_header;

intptr_t GlobalAlloc(unsigned flags, size_t size)
{
    global_header *block = malloc(sizeof(global_header));
    unsigned char *data = (flags & 0x40) ? calloc(1, size + 1) : malloc(size + 1);
    if (block == NULL || data == NULL) {
        free(block);
        free(data);
        errno = 8; /* ERROR_NOT_ENOUGH_MEMORY */
        return 0;
    }
    block->size = size;
    block->locks = 0;
    block->data = data;
    return (intptr_t)block;
}

/* Grows or shrinks the memory of a handle, zeroing what is added, as GlobalReAlloc does. */
static int global_resize(intptr_t handle, size_t size)
{
    global_header *block = (global_header *)handle;
    unsigned char *data = realloc(block->data, size + 1);
    if (data == NULL)
        return 0;
    if (size > block->size)
        memset(data + block->size, 0, size - block->size);
    block->data = data;
    block->size = size;
    return 1;
}

void *GlobalLock(intptr_t handle)
{
    if (handle == 0) {
        errno = 6; /* ERROR_INVALID_HANDLE */
        return NULL;
    }
    ((global_header *)handle)->locks++;
    return ((global_header *)handle)->data;
}

WINBOOL GlobalUnlock(intptr_t handle)
{
    if (handle == 0 || ((global_header *)handle)->locks == 0) {
        errno = 158; /* ERROR_NOT_LOCKED */
        return 0;
    }
    errno = 0;
    return --((global_header *)handle)->locks > 0;
}

size_t GlobalSize(intptr_t handle)
{
    return handle ? ((global_header *)handle)->size : 0;
}

intptr_t GlobalFree(intptr_t handle)
{
    if (handle)
        free(((global_header *)handle)->data);
    free((void *)handle);
    return 0;
}

typedef struct { unsigned format; intptr_t data; } clip_entry;
static clip_entry clipboard[64];
static int clip_count;
static int clip_open;
static intptr_t clip_window;
static uint16_t *format_names[256];
static int format_count;

WINBOOL OpenClipboard(intptr_t hwnd)
{
    pthread_mutex_lock(&lock);
    WINBOOL opened = !clip_open;
    if (opened) {
        clip_open = 1;
        clip_window = hwnd;
    }
    pthread_mutex_unlock(&lock);
    if (!opened)
        errno = 5; /* ERROR_ACCESS_DENIED */
    return opened;
}

WINBOOL CloseClipboard(void)
{
    pthread_mutex_lock(&lock);
    WINBOOL was_open = clip_open;
    clip_open = 0;
    clip_window = 0;
    pthread_mutex_unlock(&lock);
    if (!was_open)
        errno = 1418; /* ERROR_CLIPBOARD_NOT_OPEN */
    return was_open;
}

/* Frees what the clipboard holds. Call with the lock held. */
static void clear_clipboard(void)
{
    for (int i = 0; i < clip_count; i++)
        if (clipboard[i].format != 2) /* CF_BITMAP holds a GDI handle, not global memory */
            GlobalFree(clipboard[i].data);
    clip_count = 0;
}

/* As on Windows, emptying the clipboard takes it from every other program: this process owns the
   display's CLIPBOARD selection from then on, until another program takes it. */
WINBOOL EmptyClipboard(void)
{
    pthread_once(&once, open_display);
    pthread_mutex_lock(&lock);
    WINBOOL was_open = clip_open;
    if (was_open) {
        clear_clipboard();
        if (display != NULL) {
            XSetSelectionOwner(display, clipboard_atom, clipboard_window, CurrentTime);
            XFlush(display);
        }
    }
    pthread_mutex_unlock(&lock);
    if (!was_open)
        errno = 1418;
    return was_open;
}

intptr_t SetClipboardData(unsigned format, intptr_t data)
{
    intptr_t result = 0;
    pthread_mutex_lock(&lock);
    if (clip_open && data != 0) {
        int i = 0;
        while (i < clip_count && clipboard[i].format != format)
            i++;
        if (i < 64) {
            if (i == clip_count)
                clip_count++;
            else if (format != 2)
                GlobalFree(clipboard[i].data);
            clipboard[i].format = format;
            clipboard[i].data = data;
            result = data;
        }
    }
    pthread_mutex_unlock(&lock);
    if (!result)
        errno = clip_open ? 87 : 1418;
    return result;
}

intptr_t GetClipboardData(unsigned format)
{
    intptr_t result = 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < clip_count; i++)
        if (clipboard[i].format == format)
            result = clipboard[i].data;
    pthread_mutex_unlock(&lock);
    return result;
}

intptr_t GetOpenClipboardWindow(void)
{
    return clip_open ? clip_window : 0;
}

/* Registered formats count from 0xC000; a name, compared without case, keeps its number. */
unsigned RegisterClipboardFormat(const uint16_t *name)
{
    size_t length = 0;
    while (name[length])
        length++;
    pthread_mutex_lock(&lock);
    unsigned id = 0;
    for (int i = 0; i < format_count && !id; i++) {
        size_t j = 0;
        while (j <= length && towlower(format_names[i][j]) == towlower(name[j]))
            j++;
        if (j > length)
            id = 0xC000 + (unsigned)i;
    }
    if (!id && format_count < 256) {
        format_names[format_count] = malloc((length + 1) * sizeof(uint16_t));
        memcpy(format_names[format_count], name, (length + 1) * sizeof(uint16_t));
        id = 0xC000 + (unsigned)format_count++;
    }
    pthread_mutex_unlock(&lock);
    return id;
}

/* ---- The clipboard for other programs: the CLIPBOARD selection, served by hotkey_loop ---- */

/* What the clipboard holds in this format, and its size; NULL when it holds none. Call with the
   lock held. */
static const unsigned char *clip_bytes(unsigned format, size_t *size)
{
    intptr_t data = 0;
    for (int i = 0; i < clip_count; i++)
        if (clipboard[i].format == format && format != 2)
            data = clipboard[i].data;
    *size = GlobalSize(data);
    return data ? ((global_header *)data)->data : NULL;
}

/* The number of a registered format, 0 when none has this name. Call with the lock held. */
static unsigned registered_format(const char *name)
{
    for (int i = 0; i < format_count; i++) {
        size_t j = 0;
        while (name[j] && towlower(format_names[i][j]) == (wint_t)tolower((unsigned char)name[j]))
            j++;
        if (!name[j] && !format_names[i][j])
            return 0xC000 + (unsigned)i;
    }
    return 0;
}

/* Reads one character of a NUL-ended UTF-16 (wide) or UTF-8 string, moving on; 0 at its end. */
static uint32_t next_char(const unsigned char **p, int wide)
{
    uint32_t c;
    if (wide) {
        c = (*p)[0] | (*p)[1] << 8;
        *p += 2;
        if (c >= 0xD800 && c < 0xDC00) {
            c = 0x10000 + ((c - 0xD800) << 10) + (((*p)[0] | (*p)[1] << 8) - 0xDC00);
            *p += 2;
        }
        return c;
    }
    c = *(*p)++;
    int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
    if (more)
        c &= 0x3F >> more;
    while (more-- && (**p & 0xC0) == 0x80)
        c = c << 6 | (*(*p)++ & 0x3F);
    return c;
}

/* Writes a character as UTF-8, or as Latin-1 ('?' past it); answers how many bytes. */
static size_t put_char(unsigned char *out, uint32_t c, int latin1)
{
    if (latin1 || c < 0x80) {
        out[0] = (unsigned char)(latin1 && c > 0xFF ? '?' : c);
        return 1;
    }
    int n = c < 0x800 ? 2 : c < 0x10000 ? 3 : 4;
    for (int i = n - 1; i > 0; i--, c >>= 6)
        out[i] = (unsigned char)(0x80 | (c & 0x3F));
    out[0] = (unsigned char)((0xF00 >> n) | c);
    return (size_t)n;
}

/* The clipboard's text (CF_UNICODETEXT, else CF_TEXT, read as UTF-8)
   as UTF-8, or as Latin-1 for STRING; malloc'd, NULL when it holds none. Call with the lock held. */
static unsigned char *clip_text(int latin1, size_t *length)
{
    size_t size;
    int wide = 1;
    const unsigned char *p = clip_bytes(13, &size);
    if (p == NULL) {
        wide = 0;
        p = clip_bytes(1, &size);
    }
    if (p == NULL)
        return NULL;
    const unsigned char *end = p + size;
    unsigned char *text = malloc(size * 2 + 1);
    *length = 0;
    uint32_t c;
    while (p < end && (c = next_char(&p, wide)) != 0)
        *length += put_char(text + *length, c, latin1);
    return text;
}

/* The files of CF_HDROP as text/uri-list: a file:// URI a line, its bytes outside the unreserved
   ones and '/' escaped; malloc'd, NULL when it holds none. Call with the lock held. */
static unsigned char *clip_uri_list(size_t *length)
{
    size_t size;
    const unsigned char *drop = clip_bytes(15, &size);
    if (drop == NULL || size < 20)
        return NULL;
    int wide = drop[16] != 0; /* DROPFILES: pFiles, pt, fNC, fWide */
    const unsigned char *p = drop + (drop[0] | drop[1] << 8 | drop[2] << 16 | (uint32_t)drop[3] << 24);
    const unsigned char *end = drop + size;
    unsigned char *list = malloc(size * 12 + 1), utf8[4];
    *length = 0;
    uint32_t c;
    while (p < end && (c = next_char(&p, wide)) != 0) {
        *length += (size_t)sprintf((char *)list + *length, "file://");
        do {
            size_t n = put_char(utf8, c, 0);
            for (size_t i = 0; i < n; i++)
                *length += (size_t)(isalnum(utf8[i]) || strchr("-._~/", utf8[i])
                    ? sprintf((char *)list + *length, "%c", utf8[i]) : sprintf((char *)list + *length, "%%%02X", utf8[i]));
        } while (p < end && (c = next_char(&p, wide)) != 0);
        *length += (size_t)sprintf((char *)list + *length, "\r\n");
    }
    return list;
}

/* Answers another program's request for the CLIPBOARD selection from what the clipboard holds:
   TARGETS, text (UTF8_STRING, STRING, text/plain), image/png and text/uri-list. Called by
   hotkey_loop with the lock held. */
static void serve_selection(XSelectionRequestEvent *request)
{
    const char *names[] = {"TARGETS", "UTF8_STRING", "STRING", "text/plain", "text/plain;charset=utf-8", "image/png", "text/uri-list"};
    Atom atoms[7];
    XInternAtoms(display, (char **)names, 7, False, atoms);
    Atom property = request->property != None ? request->property : request->target;
    unsigned char *data = NULL;
    size_t length = 0, image_size = 0;
    const unsigned char *image = clip_bytes(registered_format("PNG"), &image_size);
    if (request->selection == clipboard_atom && request->target == atoms[0]) {
        size_t text_length, uri_length;
        unsigned char *text = clip_text(0, &text_length), *uris = clip_uri_list(&uri_length);
        Atom targets[7];
        int count = 0;
        for (int i = 0; i < 7; i++)
            if (i == 0 || (i <= 4 && text) || (i == 5 && image) || (i == 6 && uris))
                targets[count++] = atoms[i];
        free(text);
        free(uris);
        XChangeProperty(display, request->requestor, property, XA_ATOM, 32, PropModeReplace, (unsigned char *)targets, count);
    } else if (request->selection == clipboard_atom) {
        if (request->target == atoms[5] && image) {
            data = malloc(image_size);
            memcpy(data, image, image_size);
            length = image_size;
        } else if (request->target == atoms[6])
            data = clip_uri_list(&length);
        else if (request->target == atoms[1] || request->target == atoms[2] || request->target == atoms[3] || request->target == atoms[4])
            data = clip_text(request->target == atoms[2], &length);
        if (data)
            XChangeProperty(display, request->requestor, property, request->target, 8, PropModeReplace, data, (int)length);
        else
            property = None;
        free(data);
    } else
        property = None;

    XEvent reply;
    memset(&reply, 0, sizeof reply);
    reply.xselection.type = SelectionNotify;
    reply.xselection.requestor = request->requestor;
    reply.xselection.selection = request->selection;
    reply.xselection.target = request->target;
    reply.xselection.property = property;
    reply.xselection.time = request->time;
    XSendEvent(display, request->requestor, False, NoEventMask, &reply);
    XFlush(display);
}

/* Another program took the selection: as when another program empties the clipboard on Windows,
   what this process held is gone. A notice that comes after this process took it back is stale.
   Called by hotkey_loop with the lock held. */
static void selection_lost(void)
{
    if (XGetSelectionOwner(display, clipboard_atom) != clipboard_window)
        clear_clipboard();
}

/* ---- gdi32: bitmap handles stay owned by the runtime that made them ---- */

intptr_t CopyImage(intptr_t image, unsigned type, int cx, int cy, unsigned flags)
{
    (void)type;
    (void)cx;
    (void)cy;
    (void)flags;
    return image;
}

WINBOOL DeleteObject(intptr_t handle)
{
    return handle != 0;
}

/* ---- urlmon ---- */

/* STGMEDIUM as Mono lays out System.Runtime.InteropServices.ComTypes.STGMEDIUM, which puts
   pUnkForRelease first (Windows has tymed, the handle, then pUnkForRelease). */
typedef struct { void *release; int tymed; void *data; } STGMEDIUM;

/* Copies an HGLOBAL medium. The runtime's Marshal.AllocHGlobal blocks are malloc blocks here, so
   the copy takes the block's whole usable size. */
int CopyStgMedium(const STGMEDIUM *source, STGMEDIUM *target)
{
    if (source->tymed != 1 || source->data == NULL)
        return (int)0x80040069; /* DV_E_TYMED */
    size_t size = malloc_usable_size(source->data);
    void *copy = malloc(size);
    if (copy == NULL)
        return (int)0x8007000E; /* E_OUTOFMEMORY */
    memcpy(copy, source->data, size);
    target->tymed = 1;
    target->data = copy;
    target->release = NULL;
    return 0;
}

/* ---- ole32: the shell's drag image helper (CLSID_DragDropHelper) ---- */

typedef struct { uint32_t a; uint16_t b, c; uint8_t d[8]; } GUID;

static const GUID CLSID_DragDropHelper = {0x4657278A, 0x411B, 0x11D2, {0x83, 0x9A, 0x00, 0xC0, 0x4F, 0xD9, 0x18, 0xD0}};
static const GUID IID_IUnknown = {0x00000000, 0x0000, 0x0000, {0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46}};
static const GUID IID_IDropTargetHelper = {0x4657278B, 0x411B, 0x11D2, {0x83, 0x9A, 0x00, 0xC0, 0x4F, 0xD9, 0x18, 0xD0}};
static const GUID IID_IDragSourceHelper = {0xDE5BF786, 0x477A, 0x11D2, {0x83, 0x9D, 0x00, 0xC0, 0x4F, 0xD9, 0x18, 0xD0}};

/* The helper shows no drag image here: it keeps the image it is given and where the drag over
   a target stands. Both interfaces live in one object, as in the shell. */
typedef struct {
    const void *source_vtable;
    const void *target_vtable;
    int references;
    intptr_t image;
    intptr_t target;
    int x, y, effect;
} drag_helper;

#define HELPER_OF(self, field) ((drag_helper *)((char *)(self) - offsetof(drag_helper, field)))

static int helper_query(drag_helper *helper, const GUID *iid, void **object)
{
    if (!memcmp(iid, &IID_IUnknown, sizeof(GUID)) || !memcmp(iid, &IID_IDragSourceHelper, sizeof(GUID)))
        *object = &helper->source_vtable;
    else if (!memcmp(iid, &IID_IDropTargetHelper, sizeof(GUID)))
        *object = &helper->target_vtable;
    else {
        *object = NULL;
        return (int)0x80004002; /* E_NOINTERFACE */
    }
    __atomic_add_fetch(&helper->references, 1, __ATOMIC_SEQ_CST);
    return 0;
}

static unsigned helper_release(drag_helper *helper)
{
    int left = __atomic_sub_fetch(&helper->references, 1, __ATOMIC_SEQ_CST);
    if (left == 0)
        free(helper);
    return (unsigned)left;
}

static int source_query(void *self, const GUID *iid, void **object) { return helper_query(HELPER_OF(self, source_vtable), iid, object); }
static unsigned source_add_ref(void *self) { return (unsigned)__atomic_add_fetch(&HELPER_OF(self, source_vtable)->references, 1, __ATOMIC_SEQ_CST); }
static unsigned source_release(void *self) { return helper_release(HELPER_OF(self, source_vtable)); }
static int target_query(void *self, const GUID *iid, void **object) { return helper_query(HELPER_OF(self, target_vtable), iid, object); }
static unsigned target_add_ref(void *self) { return (unsigned)__atomic_add_fetch(&HELPER_OF(self, target_vtable)->references, 1, __ATOMIC_SEQ_CST); }
static unsigned target_release(void *self) { return helper_release(HELPER_OF(self, target_vtable)); }

typedef struct { int32_t cx, cy; int32_t x, y; intptr_t bitmap; int32_t color_key; } SHDRAGIMAGE;

static int initialize_from_bitmap(void *self, SHDRAGIMAGE *image, void *data_object)
{
    (void)data_object;
    HELPER_OF(self, source_vtable)->image = image->bitmap;
    return 0;
}

static int initialize_from_window(void *self, intptr_t window, void *point, void *data_object)
{
    (void)self;
    (void)window;
    (void)point;
    (void)data_object;
    return (int)0x80004001; /* E_NOTIMPL */
}

static int drag_enter(void *self, intptr_t target, void *data_object, const int32_t *point, int effect)
{
    drag_helper *helper = HELPER_OF(self, target_vtable);
    (void)data_object;
    helper->target = target;
    helper->x = point[0];
    helper->y = point[1];
    helper->effect = effect;
    return 0;
}

static int drag_leave(void *self)
{
    HELPER_OF(self, target_vtable)->target = 0;
    return 0;
}

static int drag_over(void *self, const int32_t *point, int effect)
{
    drag_helper *helper = HELPER_OF(self, target_vtable);
    helper->x = point[0];
    helper->y = point[1];
    helper->effect = effect;
    return 0;
}

static int drop(void *self, void *data_object, const int32_t *point, int effect)
{
    (void)data_object;
    drag_over(self, point, effect);
    return drag_leave(self);
}

static int show(void *self, int on)
{
    (void)self;
    (void)on;
    return 0;
}

static const void *source_vtable[] = {source_query, source_add_ref, source_release, initialize_from_bitmap, initialize_from_window};
static const void *target_vtable[] = {target_query, target_add_ref, target_release, drag_enter, drag_leave, drag_over, drop, show};

int CoCreateInstance(const GUID *clsid, void *outer, unsigned context, const GUID *iid, void **object)
{
    (void)outer;
    (void)context;
    *object = NULL;
    if (memcmp(clsid, &CLSID_DragDropHelper, sizeof(GUID)))
        return (int)0x80040154; /* REGDB_E_CLASSNOTREG */
    drag_helper *helper = calloc(1, sizeof *helper);
    helper->source_vtable = source_vtable;
    helper->target_vtable = target_vtable;
    int result = helper_query(helper, iid, object);
    if (result != 0)
        free(helper);
    return result;
}

/* Frees an HGLOBAL medium (a malloc block here, see CopyStgMedium). */
void ReleaseStgMedium(STGMEDIUM *medium)
{
    if (medium->tymed == 1)
        free(medium->data);
    medium->data = NULL;
    medium->tymed = 0;
}

/* ---- shell32 and ole32: shell items, data objects, format lists and streams on global memory ---- */

#define E_NOTIMPL ((int)0x80004001)
#define E_INVALIDARG ((int)0x80070057)
#define E_OUTOFMEMORY ((int)0x8007000E)

static const GUID IID_IShellItem = {0x43826D1E, 0xE718, 0x42EE, {0xBC, 0x55, 0xA1, 0xE2, 0x61, 0xC3, 0x7B, 0xFE}};
static const GUID IID_IDataObject = {0x0000010E, 0x0000, 0x0000, {0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46}};
static const GUID IID_IEnumFORMATETC = {0x00000103, 0x0000, 0x0000, {0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46}};
static const GUID IID_IStream = {0x0000000C, 0x0000, 0x0000, {0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46}};
static const GUID BHID_DataObject = {0xB8C0BD9F, 0xED24, 0x455C, {0x83, 0xE6, 0xD5, 0x39, 0x0C, 0x4F, 0xE8, 0xC4}};

/* A COM object of one interface (and IUnknown); objects of the kinds below start with it. */
typedef struct com_object {
    const void *const *vtable;
    int references;
    const GUID *iid;
    void (*destroy)(struct com_object *self);
} com_object;

static int com_query(com_object *self, const GUID *iid, void **object)
{
    if (memcmp(iid, &IID_IUnknown, sizeof(GUID)) && memcmp(iid, self->iid, sizeof(GUID))) {
        *object = NULL;
        return (int)0x80004002; /* E_NOINTERFACE */
    }
    *object = self;
    __atomic_add_fetch(&self->references, 1, __ATOMIC_SEQ_CST);
    return 0;
}

static unsigned com_add_ref(com_object *self)
{
    return (unsigned)__atomic_add_fetch(&self->references, 1, __ATOMIC_SEQ_CST);
}

static unsigned com_release(com_object *self)
{
    int left = __atomic_sub_fetch(&self->references, 1, __ATOMIC_SEQ_CST);
    if (left == 0) {
        if (self->destroy)
            self->destroy(self);
        free(self);
    }
    return (unsigned)left;
}

static void *com_new(size_t size, const void *const *vtable, const GUID *iid, void (*destroy)(com_object *))
{
    com_object *object = calloc(1, size);
    if (object != NULL)
        *object = (com_object){vtable, 1, iid, destroy};
    return object;
}

/* What the members that no caller here uses answer. */
static int not_implemented(void *self)
{
    (void)self;
    return E_NOTIMPL;
}

/* FORMATETC, IDataObject and IEnumFORMATETC as Mono lays out System.Runtime.InteropServices.ComTypes'
   ones: fields and methods in the order of its metadata (FORMATETC puts ptd after lindex; the
   interfaces' methods come in alphabetical order). IStream keeps Windows' order. */
typedef struct { uint16_t format; int32_t aspect, index; void *target_device; int32_t tymed; } FORMATETC;

/* IEnumFORMATETC over a copy of the formats given (SHCreateStdEnumFmtEtc). */
typedef struct { com_object com; unsigned count, position; FORMATETC formats[]; } format_list;

static int format_list_next(format_list *self, unsigned wanted, FORMATETC *formats, unsigned *fetched)
{
    unsigned n = 0;
    while (n < wanted && self->position < self->count)
        formats[n++] = self->formats[self->position++];
    if (fetched)
        *fetched = n;
    return n == wanted ? 0 : 1; /* S_OK, S_FALSE */
}

/* Clone, Next, Reset, Skip: only Next is called here. */
static const void *const format_list_vtable[] = {com_query, com_add_ref, com_release, not_implemented, format_list_next};

int SHCreateStdEnumFmtEtc(unsigned count, const FORMATETC *formats, void **list)
{
    format_list *self = com_new(sizeof(format_list) + count * sizeof(FORMATETC), format_list_vtable, &IID_IEnumFORMATETC, NULL);
    *list = self;
    if (self == NULL)
        return E_OUTOFMEMORY;
    self->count = count;
    memcpy(self->formats, formats, count * sizeof(FORMATETC));
    return 0;
}

/* The data object of one file or folder (IShellItem::BindToHandler with BHID_DataObject): it offers
   CF_HDROP naming its path. */
typedef struct { com_object com; size_t size; unsigned char drop[]; } file_data_object;

static int file_data_query_get_data(file_data_object *self, const FORMATETC *format)
{
    (void)self;
    if (format->format != 15) /* CF_HDROP */
        return (int)0x80040064; /* DV_E_FORMATETC */
    if (!(format->tymed & 1)) /* TYMED_HGLOBAL */
        return (int)0x80040069; /* DV_E_TYMED */
    return format->aspect == 1 ? 0 : (int)0x8004006A; /* DVASPECT_CONTENT, else DV_E_DVASPECT */
}

/* The medium is the caller's: an HGLOBAL medium is a malloc block here (see CopyStgMedium). */
static int file_data_get_data(file_data_object *self, const FORMATETC *format, STGMEDIUM *medium)
{
    int result = file_data_query_get_data(self, format);
    if (result != 0)
        return result;
    medium->data = malloc(self->size);
    if (medium->data == NULL)
        return E_OUTOFMEMORY;
    memcpy(medium->data, self->drop, self->size);
    medium->tymed = 1;
    medium->release = NULL;
    return 0;
}

/* DAdvise, DUnadvise, EnumDAdvise, EnumFormatEtc, GetCanonicalFormatEtc, GetData, GetDataHere, QueryGetData, SetData */
static const void *const file_data_vtable[] = {com_query, com_add_ref, com_release, not_implemented, not_implemented, not_implemented,
    not_implemented, not_implemented, file_data_get_data, not_implemented, file_data_query_get_data};

/* A shell item of an existing file or folder (SHCreateItemFromParsingName). */
typedef struct { com_object com; size_t length; uint16_t path[]; } shell_item;

static int shell_item_bind(shell_item *self, void *bind_context, const GUID *handler, const GUID *iid, void **object)
{
    (void)bind_context;
    *object = NULL;
    if (memcmp(handler, &BHID_DataObject, sizeof(GUID)))
        return (int)0x800401EF; /* MK_E_NOOBJECT */
    if (memcmp(iid, &IID_IDataObject, sizeof(GUID)) && memcmp(iid, &IID_IUnknown, sizeof(GUID)))
        return (int)0x80004002; /* E_NOINTERFACE */
    /* DROPFILES (pFiles, pt, fNC, fWide), then the path and two terminating NULs. */
    size_t size = 20 + (self->length + 2) * sizeof(uint16_t);
    file_data_object *data = com_new(sizeof(file_data_object) + size, file_data_vtable, &IID_IDataObject, NULL);
    if (data == NULL)
        return E_OUTOFMEMORY;
    data->size = size;
    data->drop[0] = 20;
    data->drop[16] = 1;
    memcpy(data->drop + 20, self->path, self->length * sizeof(uint16_t));
    *object = data;
    return 0;
}

static const void *const shell_item_vtable[] = {com_query, com_add_ref, com_release, shell_item_bind};

int SHCreateItemFromParsingName(const uint16_t *path, void *bind_context, const GUID *iid, void **item)
{
    (void)bind_context;
    *item = NULL;
    size_t length = 0;
    while (path[length])
        length++;
    unsigned char *utf8 = malloc(length * 3 + 1), *end = utf8;
    for (const unsigned char *p = (const unsigned char *)path; *(const uint16_t *)p;)
        end += put_char(end, next_char(&p, 1), 0);
    *end = 0;
    struct stat status;
    int exists = stat((char *)utf8, &status) == 0;
    free(utf8);
    if (!exists)
        return (int)0x80070002; /* HRESULT_FROM_WIN32(ERROR_FILE_NOT_FOUND) */
    if (memcmp(iid, &IID_IShellItem, sizeof(GUID)) && memcmp(iid, &IID_IUnknown, sizeof(GUID)))
        return (int)0x80004002; /* E_NOINTERFACE */
    shell_item *self = com_new(sizeof(shell_item) + length * sizeof(uint16_t), shell_item_vtable, &IID_IShellItem, NULL);
    if (self == NULL)
        return E_OUTOFMEMORY;
    self->length = length;
    memcpy(self->path, path, length * sizeof(uint16_t));
    *item = self;
    return 0;
}

/* IStream over global memory (CreateStreamOnHGlobal): writes grow the memory, reads and seeks
   stay within it. */
typedef struct { com_object com; intptr_t memory; int free_on_release; uint64_t position; } memory_stream;

static void memory_stream_destroy(com_object *self)
{
    if (((memory_stream *)self)->free_on_release)
        GlobalFree(((memory_stream *)self)->memory);
}

static int memory_stream_read(memory_stream *self, void *buffer, unsigned count, unsigned *done)
{
    uint64_t size = GlobalSize(self->memory);
    unsigned n = self->position >= size ? 0 : (unsigned)(size - self->position < count ? size - self->position : count);
    memcpy(buffer, ((global_header *)self->memory)->data + self->position, n);
    self->position += n;
    if (done)
        *done = n;
    return n == count ? 0 : 1; /* S_OK, S_FALSE at the end */
}

static int memory_stream_write(memory_stream *self, const void *buffer, unsigned count, unsigned *done)
{
    if (self->position + count > GlobalSize(self->memory) && !global_resize(self->memory, (size_t)(self->position + count)))
        return (int)0x80030008; /* STG_E_INSUFFICIENTMEMORY */
    memcpy(((global_header *)self->memory)->data + self->position, buffer, count);
    self->position += count;
    if (done)
        *done = count;
    return 0;
}

static int memory_stream_seek(memory_stream *self, int64_t move, unsigned origin, uint64_t *position)
{
    int64_t from = origin == 0 ? 0 : origin == 1 ? (int64_t)self->position : (int64_t)GlobalSize(self->memory);
    if (origin > 2 || from + move < 0)
        return (int)0x80030001; /* STG_E_INVALIDFUNCTION */
    self->position = (uint64_t)(from + move);
    if (position)
        *position = self->position;
    return 0;
}

/* STATSTG: pwcsName, type, cbSize, three FILETIMEs, grfMode, grfLocksSupported, clsid, grfStateBits. */
typedef struct { void *name; uint32_t type; uint64_t size; uint64_t times[3]; uint32_t mode, locks; GUID clsid; uint32_t state, reserved; } STATSTG;

static int memory_stream_stat(memory_stream *self, STATSTG *status, unsigned flags)
{
    (void)flags;
    memset(status, 0, sizeof *status);
    status->type = 2; /* STGTY_STREAM; a memory stream has no name */
    status->size = GlobalSize(self->memory);
    status->mode = 2; /* STGM_READWRITE */
    return 0;
}

/* Read, Write, Seek, SetSize, CopyTo, Commit, Revert, LockRegion, UnlockRegion, Stat, Clone */
static const void *const memory_stream_vtable[] = {com_query, com_add_ref, com_release, memory_stream_read, memory_stream_write,
    memory_stream_seek, not_implemented, not_implemented, not_implemented, not_implemented, not_implemented,
    not_implemented, memory_stream_stat};

/* Mono calls this declaration (PreserveSig = false) without its HRESULT: the stream is the return
   value, NULL when there is no memory for it. */
void *CreateStreamOnHGlobal(intptr_t memory, WINBOOL free_on_release)
{
    memory_stream *self = com_new(sizeof(memory_stream), memory_stream_vtable, &IID_IStream, memory_stream_destroy);
    if (self == NULL || (memory == 0 && (memory = GlobalAlloc(0x42, 0)) == 0)) { /* GMEM_MOVEABLE | GMEM_ZEROINIT */
        free(self);
        return NULL;
    }
    self->memory = memory;
    self->free_on_release = free_on_release;
    return self;
}

/* The stock icons' art is the system's and isn't here: each is a blank placeholder of the size
   asked, a GDI+ bitmap as Mono's Icon.FromHandle takes it. */
typedef struct { uint32_t size; intptr_t icon; int32_t system_index, index; uint16_t path[260]; } SHSTOCKICONINFO;

int SHGetStockIconInfo(unsigned id, unsigned flags, SHSTOCKICONINFO *info)
{
    if (info->size != sizeof *info || id >= 181) /* SIID_MAX_ICONS */
        return E_INVALIDARG;
    if (flags & 0x100) { /* SHGSI_ICON */
        void *gdiplus = dlopen("libgdiplus.so.0", RTLD_LAZY);
        int (*create)(int, int, int, int, void *, intptr_t *) = gdiplus ? (int (*)(int, int, int, int, void *, intptr_t *))dlsym(gdiplus, "GdipCreateBitmapFromScan0") : NULL;
        int side = (flags & 0x1) ? 16 : 32; /* SHGSI_SMALLICON */
        if (create == NULL || create(side, side, 0, 0x26200A, NULL, &info->icon) != 0) /* PixelFormat32bppARGB */
            return (int)0x80004005; /* E_FAIL */
    }
    return 0;
}

WINBOOL DestroyIcon(intptr_t icon)
{
    void *gdiplus = dlopen("libgdiplus.so.0", RTLD_LAZY);
    int (*dispose)(intptr_t) = gdiplus ? (int (*)(intptr_t))dlsym(gdiplus, "GdipDisposeImage") : NULL;
    return icon != 0 && dispose != NULL && dispose(icon) == 0;
}

/* ---- kernel32 ---- */

/* The console of the parent process is the terminal this process was started from: one can be
   attached while standard output or error is a terminal, and once at a time. */
static int console_attached;

WINBOOL AttachConsole(int process_id)
{
    (void)process_id;
    if (console_attached || (!isatty(1) && !isatty(2))) {
        errno = console_attached ? 5 : 6; /* ERROR_ACCESS_DENIED, ERROR_INVALID_HANDLE */
        return 0;
    }
    console_attached = 1;
    return 1;
}

WINBOOL FreeConsole(void)
{
    console_attached = 0;
    return 1;
}


intptr_t GetModuleHandle(const void *name)
{
    static char module;
    (void)name;
    return (intptr_t)&module;
}

intptr_t GetCurrentProcess(void)
{
    return -1;
}

WINBOOL SetProcessWorkingSetSize(intptr_t process, intptr_t minimum, intptr_t maximum)
{
    (void)process;
    (void)minimum;
    (void)maximum;
    malloc_trim(0);
    return 1;
}

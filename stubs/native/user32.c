/*
 * Stand-in for the Win32 functions (user32.dll, kernel32.dll) that NativeMethods declares, built as
 * libuser32.so (and libkernel32.so, the same file) for Mono, which loads it when this folder is on
 * LD_LIBRARY_PATH. It does the work on the X display:
 *  - RegisterHotKey / UnregisterHotKey grab the key on the root window and deliver WM_HOTKEY to the
 *    window through the ClientMessage that Mono's Windows Forms takes for PostMessage.
 *  - SetWindowsHookEx(WH_KEYBOARD_LL) calls the hook procedure for every key pressed on the display,
 *    seen through the X RECORD extension; CallNextHookEx calls the next hook of the chain.
 *  - GetKeyState reports the keys held, as the hook has seen them.
 *  - SetProcessWorkingSetSize hands the unused heap back to the system.
 */
#include <X11/Xlib.h>
#include <X11/XKBlib.h>
#include <X11/keysym.h>
#include <X11/Xproto.h>
#include <X11/extensions/record.h>
#include <errno.h>
#include <malloc.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef int WINBOOL;
typedef intptr_t (*HOOKPROC)(int code, intptr_t wParam, intptr_t lParam);

#define WM_KEYDOWN 0x0100
#define WM_KEYUP 0x0101
#define WM_HOTKEY 0x0312
#define WH_KEYBOARD_LL 13
#define MOD_ALT 1
#define MOD_CONTROL 2
#define MOD_SHIFT 4
#define MOD_WIN 8
#define ERROR_INVALID_HOOK_HANDLE 1404
#define ERROR_HOTKEY_ALREADY_REGISTERED 1409
#define ERROR_HOTKEY_NOT_REGISTERED 1419

typedef struct { uint32_t vkCode, scanCode, flags, time; uintptr_t dwExtraInfo; } KBDLLHOOKSTRUCT;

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

/* The modifier states a grab must cover, so that Caps Lock or Num Lock do not stop a shortcut. */
static const unsigned lock_variants[] = {0, LockMask, Mod2Mask, LockMask | Mod2Mask};

static void *hotkey_loop(void *unused)
{
    struct pollfd fd = {ConnectionNumber(display), POLLIN, 0};
    for (;;) {
        poll(&fd, 1, 100);
        pthread_mutex_lock(&lock);
        while (XPending(display)) {
            XEvent event;
            XNextEvent(display, &event);
            if (event.type != KeyPress)
                continue;
            unsigned state = event.xkey.state & (ShiftMask | ControlMask | Mod1Mask | Mod4Mask);
            for (int i = 0; i < hotkey_count; i++) {
                if (hotkeys[i].keycode == event.xkey.keycode && hotkeys[i].xmods == state) {
                    XEvent message;
                    memset(&message, 0, sizeof message);
                    message.xclient.type = ClientMessage;
                    message.xclient.window = (Window)hotkeys[i].hwnd;
                    message.xclient.message_type = post_message_atom;
                    message.xclient.format = 32;
                    message.xclient.data.l[0] = hotkeys[i].hwnd;
                    message.xclient.data.l[1] = WM_HOTKEY;
                    message.xclient.data.l[2] = hotkeys[i].id;
                    message.xclient.data.l[3] = (long)(hotkeys[i].mods | (hotkeys[i].vk << 16));
                    XSendEvent(display, (Window)hotkeys[i].hwnd, False, NoEventMask, &message);
                    XFlush(display);
                }
            }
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
        grab_failed = 0;
        previous_handler = XSetErrorHandler(grab_error_handler);
        grab(&key, 1);
        XSync(display, False);
        XSetErrorHandler(previous_handler);
        taken = grab_failed;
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

static intptr_t call_chain(int code, intptr_t wParam, intptr_t lParam)
{
    while (chain && chain[chain_position]) {
        hook *h = chain[chain_position++];
        if (h->id == WH_KEYBOARD_LL)
            return h->proc(code, wParam, lParam);
    }
    return 0;
}

typedef struct { hook **hooks; intptr_t message; KBDLLHOOKSTRUCT *data; } key_event;

static void *run_hooks(void *argument)
{
    key_event *event = argument;
    chain = event->hooks;
    chain_position = 0;
    call_chain(0, event->message, (intptr_t)event->data);
    return NULL;
}

static void dispatch(int vk, int down, uint32_t scan, uint32_t time)
{
    key_down[vk] = (unsigned char)down;
    /* The generic Shift, Control and Alt keys follow their left and right keys. */
    if (vk >= 0xA0 && vk <= 0xA5)
        key_down[0x10 + (vk - 0xA0) / 2] = key_down[vk & ~1] || key_down[vk | 1];

    hook *snapshot[64];
    int n = 0;
    pthread_mutex_lock(&lock);
    for (hook *h = hooks; h && n < 63; h = h->next)
        snapshot[n++] = h;
    pthread_mutex_unlock(&lock);
    snapshot[n] = NULL;

    KBDLLHOOKSTRUCT data = {(uint32_t)vk, scan, down ? 0 : 0x80, time, 0};
    key_event event = {snapshot, down ? WM_KEYDOWN : WM_KEYUP, &data};
    /* Mono waits at exit for every thread that has run managed code and not ended: each key is
       handed to the hooks on a thread of its own, which ends with it. */
    pthread_t thread;
    if (n > 0 && pthread_create(&thread, NULL, run_hooks, &event) == 0)
        pthread_join(thread, NULL);
}

static void record_callback(XPointer closure, XRecordInterceptData *data)
{
    if (data->category == XRecordFromServer) {
        xEvent *event = (xEvent *)data->data;
        int type = event->u.u.type;
        if (type == KeyPress || type == KeyRelease) {
            KeyCode keycode = event->u.u.detail;
            int vk = keysym_to_vk(XkbKeycodeToKeysym((Display *)closure, keycode, 0, 0));
            if (vk)
                dispatch(vk, type == KeyPress, keycode, (uint32_t)data->server_time);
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
    range->device_events.last = KeyRelease;
    XRecordContext context = XRecordCreateContext(record_display, 0, &clients, 1, &range, 1);
    XSync(record_display, False);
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
    if (id == WH_KEYBOARD_LL)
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

short GetKeyState(int vk)
{
    return (vk >= 0 && vk < 256 && key_down[vk]) ? (short)0x8000 : 0;
}

/* ---- kernel32 ---- */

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

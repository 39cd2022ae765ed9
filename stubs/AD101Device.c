/* Stand-in for AD101Device.dll, the driver of the AD101 USB caller-ID box, which
 * is not here. It reports one device, and each line typed on standard input is an
 * incoming call on line 0 with that caller number: it keeps the number for
 * AD101_GetCallerID and posts WM_USBLINEMSG to the window that Mono's Windows
 * Forms gave to AD101_InitDevice, as an X ClientMessage. */
#include <X11/Xlib.h>
#include <pthread.h>
#include <stdio.h>
#include <string.h>

#define WM_USBLINEMSG (0x0400 + 180)
#define MCU_BACKCID 9
#define QUEUE 16

static Display *display;
static Window window;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static char numbers[QUEUE][128];
static unsigned first, count;

/* An incoming call on nLine from number. */
void AD101_Ring(int nLine, const char *number)
{
    XEvent event;

    pthread_mutex_lock(&lock);
    if (display && count < QUEUE) {
        snprintf(numbers[(first + count++) % QUEUE], sizeof numbers[0], "%s", number);
        memset(&event, 0, sizeof event);
        event.xclient.type = ClientMessage;
        event.xclient.window = window;
        event.xclient.message_type = XInternAtom(display, "_SWF_PostMessageAtom", False);
        event.xclient.format = 32;
        event.xclient.data.l[0] = window;
        event.xclient.data.l[1] = WM_USBLINEMSG;
        event.xclient.data.l[2] = nLine * 0x10000 + MCU_BACKCID;
        XSendEvent(display, window, False, NoEventMask, &event);
        XFlush(display);
    }
    pthread_mutex_unlock(&lock);
}

static void *ReadCalls(void *unused)
{
    char line[128];

    while (fgets(line, sizeof line, stdin)) {
        line[strcspn(line, "\r\n")] = 0;
        if (line[0])
            AD101_Ring(0, line);
    }
    return NULL;
}

int AD101_InitDevice(int hWnd)
{
    pthread_t reader;

    pthread_mutex_lock(&lock);
    window = hWnd;
    display = XOpenDisplay(NULL);
    pthread_mutex_unlock(&lock);
    if (!display)
        return 0;
    pthread_create(&reader, NULL, ReadCalls, NULL);
    pthread_detach(reader);
    return 1;
}

int AD101_GetDevice(void) { return 1; }
int AD101_SetDialOutStartTalkingTime(int nSecond) { return 1; }
int AD101_SetRingOffTime(int nSecond) { return 1; }
int AD101_GetRingIndex(int nLine) { return 1; }

int AD101_GetCallerID(int nLine, char *szCallerIDBuffer, char *szName, char *szTime)
{
    int length = 0;

    pthread_mutex_lock(&lock);
    if (count) {
        strcpy(szCallerIDBuffer, numbers[first]);
        length = strlen(szCallerIDBuffer);
        first = (first + 1) % QUEUE;
        count--;
    }
    pthread_mutex_unlock(&lock);
    return length;
}

void AD101_FreeDevice(void)
{
    pthread_mutex_lock(&lock);
    if (display)
        XCloseDisplay(display);
    display = NULL;
    count = 0;
    pthread_mutex_unlock(&lock);
}
